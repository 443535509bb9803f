/*
 * Holds one work-log row for display; tapping it shows an alert whose text depends on whether the
 * command parameter reads "1".
 */
namespace Elmevo.Models

{
    public class EconomicWorkModel
    {
        public string Lp { get; set; }
        public string ExecutionDate { get; set; }
        public string ExecutedTasks { get; set; }
        public string Hours { get; set; }
        public string Executor { get; set; }
        public string EntryDate { get; set; }
        public ImageSource? Status { get; set; }
        public string StatusString { get; set; }
        public string Approved { get; set; } 



        /// <summary>
        /// A new Command is built on every read of this property, and its parameter must be
        /// non-null because ToString is called on it.
        /// </summary>
        public Command ItemTappedCommand => new(async (status) =>
        {
            await Application.Current.MainPage.DisplayAlert("", status.ToString() =="1" ? "Praca zatwierdzona!" : "Oczekuje na zatwierdzenie.", "OK");

        });
    }
}

/*
 * Backs a report form bound to one SzkodaLowieckaModel. SendForm checks, in order, the district
 * number, the place, the name, and that the date is not in the future. It stops at the first
 * failure with an alert. If all checks pass, it sends the model through ZapiszSzkode. On success
 * it replaces the flyout Detail with a new list page inside a new NavigationPage.
 */
using System;
using Elmevo.Models;

namespace Elmevo.ViewModels
{
    public class SzkodyLowieckieViewModel : BaseViewModel
    {
        private SzkodaLowieckaModel _model;
        

        public SzkodaLowieckaModel Model { get => _model; set { _model = value; RaisePropertyChanged("Model"); } }

        public SzkodyLowieckieViewModel()
        {
            Model = new SzkodaLowieckaModel();
        }


        /// <summary>
        /// A new Command is built on every read of the property.
        /// </summary>
        public Command SendForm => new Command(async () =>
        {

            if (string.IsNullOrEmpty(Model.Obwod))
            {
                await Application.Current.MainPage.DisplayAlert("Błąd!", "Uzupełnij numer obwodu", "OK");
                return;
            }

            if (string.IsNullOrEmpty(Model.MiejsceSzkody))
            {
                await Application.Current.MainPage.DisplayAlert("Błąd!", "Uzupełnij miejsce wystąpienia szkody", "OK");
                return;
            }

            if (string.IsNullOrEmpty(Model.ImieNazwisko))
            {
                await Application.Current.MainPage.DisplayAlert("Błąd!", "Uzupełnij imię i nazwisko", "OK");
                return;
            }

            // The comparison includes the time of day, so any moment up to now is accepted.
            if (Model.DataZgloszenia > DateTime.Now)
            {
                await Application.Current.MainPage.DisplayAlert("Błąd!", "Maksymalna data zgłoszenia do dnia dzisiejszego", "OK");
                return;
            }

            // A false result shows nothing and leaves the form as it is.
            var result = await GardaNor.App.ApiService.ZapiszSzkode(Model);
            if (result)
            {
                await Application.Current.MainPage.DisplayAlert("Sukces", "Szkoda łowiecka zapisana poprawnie!", "OK");
                FlyoutPage page = Application.Current.MainPage as FlyoutPage;
                // Setting a new Detail drops the form's whole navigation stack, so Back cannot
                // return to the submitted form.
                page.Detail = new NavigationPage(new GardaNor.Views.SzkodyLowieckieList())
                {
                    BarBackgroundColor = Color.FromArgb("#336633"),
                    BarTextColor = Colors.White
                };
            }

            
        });
    }
}

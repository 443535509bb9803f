/*
 * Holds plan entries from a status-plus-tab response and lets each entry act on itself. Its two
 * commands call App.ApiService, show a result alert, and on success pop the current page from the
 * flyout's Detail navigation stack. BgColor and MojeUwagi are not part of the response shape; they
 * travel with the server fields.
 */
using GardaNor;
using System.Text.Json;

namespace Elmevo.Models
{
    public class PlanPracResponse
    {
        public string status { get; set; }
        public PlanPracResponseValues[] tab { get; set; }
    }

    public class PlanPracResponseValues
    {
        public string IdPlanu { get; set; }
        public string NrObwodu { get; set; }
        public string OpisPracy { get; set; }
        public string DataPracy { get; set; }
        public string MaxIloscOsob { get; set; }
        public string IloscPracownikow { get; set; }
        public string Uwagi { get; set; }
        public string sezon { get; set; }
        public Color BgColor { get; set; }
        public string MojeUwagi { get; set; }
        /// <summary>
        /// Passes this whole entry to ZapiszPracownika, and pops the page only when that call
        /// returns true, so a failed save leaves the user on the page.
        /// </summary>
        public Command ZapiszPracownikaCommand => new(async () =>
        {
            var result  = await App.ApiService.ZapiszPracownika(this);
            if (result)
            {
                await Application.Current!.MainPage!.DisplayAlert("Gratulacje!", "Potwierdziłeś(aś) obecność na pracy gospodarczej!", "OK");
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PopAsync();
            }
            else
            {
                await Application.Current!.MainPage!.DisplayAlert("Błąd", "Wystąpił błąd podczas zapisu", "OK");
            }
        });

        /// <summary>
        /// Unlike the save command, this one sends App.PracId rather than anything from this entry,
        /// so that shared value must already point at the intended record.
        /// </summary>
        public Command KasujPracownikaCommand => new(async () =>
        {
            var result = await App.ApiService.KasujPracownika(App.PracId);
            if(result)
            {
                await Application.Current!.MainPage!.DisplayAlert("Szkoda...!", "Rezygnacja z tej pracy została poprawnie zapisana.", "OK");
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PopAsync();
            }
            else
            {
                await Application.Current!.MainPage!.DisplayAlert("Błąd", "Wystąpił błąd podczas zapisu", "OK");
            }
            
        });
    }
}

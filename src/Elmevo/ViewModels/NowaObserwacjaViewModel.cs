/*
 * Collects a new observation. The user adds species and count pairs one at a time into Gatunki,
 * then picks a ground from Lowiska, a date and remarks. SaveItem then sends one request per pair.
 * Init must run first so that Lowiska is filled from the districts API. Each pair is removed from
 * Gatunki once it is saved, and the page is popped only after every pair succeeds.
 */
using System;
using System.Collections.ObjectModel;
using Elmevo.Models;
using Elmevo.ViewModels;
using GardaNor;

namespace Elmevo.ViewModels;

public class NowaObserwacjaViewModel : BaseViewModel
{
    private DateTime _dataObserwacji;
    private object _wybranyGatunek;
    private String _ilosc;
    private string _uwagi;
    private object _selectedLowisko;

    public DateTime DataObserwacji { get => _dataObserwacji; set { _dataObserwacji = value; RaisePropertyChanged("DataObserwacji"); } }
    public object WybranyGatunek { get => _wybranyGatunek; set { _wybranyGatunek = value; RaisePropertyChanged("WybranyGatunek"); } }
    public String Ilosc { get => _ilosc; set { _ilosc = value; RaisePropertyChanged("Ilosc"); } }

    public string Uwagi { get => _uwagi; set { _uwagi = value; RaisePropertyChanged("Uwagi"); } }

    public object SelectedLowisko { get => _selectedLowisko; set { _selectedLowisko = value; RaisePropertyChanged("SelectedLowisko"); } }

    /// <summary>
    /// The property builds a new Command on every read. A species must be chosen, and Ilosc must be
    /// non-empty and not the text "0"; the count stays text and is never parsed.
    /// </summary>
    public Command DodajObserwacjeCommand => new Command(async () =>
    {
        if (WybranyGatunek == null)
        {
            await Application.Current.MainPage.DisplayAlert("Alert", "Wybierz gatunek", "OK");
            return;
        }

        if (Ilosc == "0" || String.IsNullOrEmpty(Ilosc))
        {
            await Application.Current.MainPage.DisplayAlert("Alert", "Wprowadz ilosc", "OK");
            return;
        }

        // The same species may be added more than once, and each entry becomes its own request.
        Gatunki.Add(new ObserwacjaGatunku()
        {
            Gatunek = WybranyGatunek.ToString(),
            Ilosc = Ilosc
        });

        // Clearing both fields readies the pickers for the next pair.
        WybranyGatunek = null;
        Ilosc = "";
        return;
    });

    public ObservableCollection<ObserwacjaGatunku> Gatunki { get; set; }

    public ObservableCollection<string> Lowiska { get; set; }

    /// <summary>
    /// Appends to Lowiska without clearing it, so a second call would duplicate the list;
    /// NowaObserwacjaPage calls it only while Lowiska is empty.
    /// </summary>
    public async Task Init()
    {
        IsBusy = true;
        var districts = await App.ApiService.GetDistricts(Constants.Settings.Districts, Constants.Settings.Address);


        if (districts == null)
        {
            IsBusy = false;
            await Application.Current.MainPage.DisplayAlert("Błąd", "Niepowodzenie autoryzacji lub błąd API - 0001", "OK");
            return;
        }

        foreach (var item in districts.tab)
        {
            // Each district's nazwa_low is cast to string before it is added.
            Lowiska.Add((string) item.nazwa_low);
        }

        IsBusy = false;
    }

    public Command SaveItem => new Command( async () =>
    {
        IsBusy = true;
        if (Gatunki.Count == 0)
        {
            IsBusy = false;
            await Application.Current.MainPage.DisplayAlert("Błąd", "Wprowadź obserwacje", "OK");
            return;
        }

        // The check includes the time of day. The default set in the constructor passes, because
        // it is earlier than the moment of saving.
        if (DataObserwacji > DateTime.Now)
        {
            IsBusy = false;
            await Application.Current.MainPage.DisplayAlert("Błąd", "Data obserwacji większa od obecnej", "OK");
            return;
        }
        if (SelectedLowisko == null)
        {
            IsBusy = false;
            await Application.Current.MainPage.DisplayAlert("Błąd", "Wybierz łowisko", "OK");
            return;
        }
        

        // One request per species entry; they share remarks, place and date. If one fails, the
        // loop stops, and the entries already saved are gone from the list, so a retry sends
        // only the rest.
        foreach (ObserwacjaGatunku item in Gatunki.ToList())
        {
            // The yyyy-MM-dd format drops the time part of DataObserwacji.
            var dane = new ObserwacjaRequestModel()
            {
                nr_obw = Constants.Settings.Districts,
                uwagi = Uwagi,
                miejsce_obserwacji = SelectedLowisko.ToString(),
                gatunek_zwierzyny = item.Gatunek,
                ilosc_zwierzyny = item.Ilosc,
                data_obserwacji = DataObserwacji.ToString("yyyy-MM-dd"),
            };

            var result = await App.ApiService.ZapiszObserwacje(dane);
            if (!result)
            {
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Błąd", "Błąd podczas komunikacji z serwerem. Spróbuj ponownie", "OK");
                return;
            }
            // Looping over the ToList copy lets items be removed from Gatunki without breaking the
            // enumeration.
            Gatunki.Remove(item);
        }

        IsBusy = false;
        await Application.Current.MainPage.DisplayAlert("Sukces", "Dodano obserwacje", "OK");
        // Goes back by popping the Detail navigation stack of the FlyoutPage that serves as the
        // main page.
        await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PopAsync();



    });

    /// <summary>
    /// The collections are created here because Init, the commands and the bindings all add to them
    /// directly.
    /// </summary>
    public NowaObserwacjaViewModel()
    {
        Lowiska = new ObservableCollection<string>();
        Gatunki = new ObservableCollection<ObserwacjaGatunku>();
        DataObserwacji = DateTime.Now;
    }
}
public class ObserwacjaGatunku
{
    public string Gatunek { get; set; }
    public string Ilosc { get; set; }
}

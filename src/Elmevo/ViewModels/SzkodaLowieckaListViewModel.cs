/*
 * Shows the reports that PokazSzkody returns for the district saved in Preferences under
 * "district". AddEntity pushes the entry form onto the FlyoutPage detail stack. Init is async
 * void, so callers cannot await it or catch its exceptions.
 */
using System;
using System.Collections.ObjectModel;
using Elmevo.Models;
using Elmevo.Services;
using Microsoft.Maui.Storage;

namespace Elmevo.ViewModels
{
    public class SzkodaLowieckaListViewModel : BaseViewModel
    {
        private ObservableCollection<SzkodaModel> _items;

        public ObservableCollection<SzkodaModel> Items { get => _items; set { _items = value; RaisePropertyChanged("Items"); } }

        public Command AddEntity => new Command(async () =>
        {
            await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new GardaNor.Views.SzkodyLowieckieView());
        });

        public SzkodaLowieckaListViewModel()
        {
            Items = new ObservableCollection<SzkodaModel>();
            
            
        }

        public async void Init()
        {
            // A fresh collection on each call prevents duplicates, and the setter raises
            // PropertyChanged so bindings switch to the new instance.
            Items = new ObservableCollection<SzkodaModel>();
            // With no saved district, the empty string is still sent.
            string district = Preferences.Default.Get("district", string.Empty);
            SzkodaLowieckaResponse response = await GardaNor.App.ApiService.PokazSzkody(district);
            if (response == null)
            {
                await Application.Current.MainPage.DisplayAlert("Błąd", "Nie można pobrać szkód łowieckich", "OK");
                return;
            }
            
            foreach (SzkodaModel item in response.tab)
            {
                Items.Add(item);
            }
        }
    }
}

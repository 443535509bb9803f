/*
 * Holds the work entries for one login and district. GetEconomicWork fetches them from
 * App.ApiService, numbers them, formats each one into an EconomicWorkModel and sets the total of
 * counted hours. ListHeight follows the item count through the CollectionChanged handler, so the
 * view can size the list to its content.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Elmevo.Models;
using Elmevo.ViewModel;
using GardaNor;
using Microsoft.Maui.Controls;

namespace Elmevo.ViewModels
{
    public class EconomicWorkViewModel : BaseViewModel
    {
        public string Login = null;
        public string SelectedDistrict = null;

        public ObservableCollection<EconomicWorkModel> MenuItems { get; set; }

        private double _listHeight;

        public double ListHeight
        {
            get { return _listHeight; }
            set { _listHeight = value; RaisePropertyChanged(nameof(ListHeight)); }
        }

        private string _hoursCount;

        public string HoursCount
        {
            get { return _hoursCount; }
            set { _hoursCount = value; RaisePropertyChanged(nameof(HoursCount)); }
        }
        public EconomicWorkViewModel(string login, string selectedDistrict)
        {
            MenuItems = new ObservableCollection<EconomicWorkModel>();
            // Removing the handler before adding it keeps at most one subscription.
            MenuItems.CollectionChanged -= MenuItems_CollectionChanged;
            MenuItems.CollectionChanged += MenuItems_CollectionChanged;
            Title = "Rejestr prac gospodarczych";
            this.Login = login;
            this.SelectedDistrict = selectedDistrict;
        }

        private void MenuItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Each row counts as 120 units plus a fixed 40. For example, 3 items give 400, and
            // Clear gives 40.
            ListHeight = (MenuItems.Count * 120) + 40;
        }

        internal async Task GetEconomicWork()
        {
            // Any exception is swallowed without a message. Items added before it stay in the
            // list, and HoursCount keeps its old value.
            try
            {
                // The list is cleared before the call, so a fetch that fails leaves it empty.
                MenuItems.Clear();

                var res = await App.ApiService.GetEconomicWork(Login, SelectedDistrict, Address);
                int i = 1;
                foreach (var item in res.Tab)
                {
                    // Lp counts from 1 in response order. Status "1" shows ok.png and any other
                    // value shows questionmark.jpg, while the raw value is kept in StatusString.
                    MenuItems.Add(new EconomicWorkModel
                    {
                        Lp = i.ToString(),
                        ExecutionDate = "Data: " + item.DataWykonania,
                        ExecutedTasks = item.Opis,
                        Hours = "Ilość godzin: " + item.IloscGodzin,
                        Executor = item.Mysliwy,
                        EntryDate = item.KiedyDodal,
                        Status = item.Status == "1" ? ImageSource.FromFile("ok.png") : ImageSource.FromFile("questionmark.jpg"),
                        StatusString = item.Status,
                        Approved = "Zatwierdził: " + item.Zatwierdzil
                    });
                    i++;
                }

                HoursCount = $"Ilość zaliczonych godzin: {res.IloscZaliczonychGodzin}";
            }
            catch (Exception)
            {
            }
        }
    }
}

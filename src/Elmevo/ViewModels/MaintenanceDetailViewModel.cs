/*
 * Shows one maintenance job and who has signed up for it. The constructor stores the job and
 * starts GetWorkers. GetWorkers fills Workers from the API and decides whether the current login
 * is among them, and for a signed-up user it stores that row's IdPracyMysliwi in App.PracId.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Elmevo.Constants;
using Elmevo.Models;
using GardaNor;

namespace Elmevo.ViewModels
{
    public class MaintenanceDetailViewModel : BaseViewModel
    {
        public ObservableCollection<PlanPracPracownicy> Workers { get; set; }

        public PlanPracResponseValues Model { get; set; }

        /// <summary>
        /// Whether the member is signed up (the page offers withdrawing) or not (it offers signing
        /// up); GetWorkers sets them after an await, so they notify.
        /// </summary>
        private bool _signed;
        public bool Signed
        {
            get => _signed;
            set { _signed = value; RaisePropertyChanged(nameof(Signed)); }
        }

        private bool _unsign;
        public bool Unsign
        {
            get => _unsign;
            set { _unsign = value; RaisePropertyChanged(nameof(Unsign)); }
        }

        public MaintenanceDetailViewModel(PlanPracResponseValues model)
        {
            Model = model;
            Workers = new ObservableCollection<PlanPracPracownicy>();
            // GetWorkers is async void, so the constructor returns before any data arrives.
            // Workers, Signed and Unsign fill in later.
            GetWorkers();
        }

        private async void GetWorkers()
        {
            var response = await App.ApiService.PokazPracownikow(Model.IdPlanu);
            if (response?.tab != null)
            {
                foreach (var item in response.tab)
                {
                    Workers.Add(item);
                }

                // Signed and Unsign are always set as opposites. A worker matches when
                // imie_nazwisko_mysliwego equals Settings.Login exactly.
                Signed = response.tab.Any(q => q.imie_nazwisko_mysliwego == Settings.Login);
                Unsign = !response.tab.Any(q => q.imie_nazwisko_mysliwego == Settings.Login);
                if (Signed)
                {
                    // The first matching row supplies the ID. When the user is not signed up,
                    // App.PracId keeps whatever value it held before.
                    App.PracId = response.tab.First(q => q.imie_nazwisko_mysliwego == Settings.Login).IdPracyMysliwi;
                }
            }
            else
            {
                // A null response or a missing tab list is treated as not signed up.
                Unsign = true;
                Signed = false;
            }
        }
    }
}

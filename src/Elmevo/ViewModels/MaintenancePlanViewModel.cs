/*
 * Lists the maintenance jobs for the district chosen at construction. LoadPlan clears Prace,
 * fetches the plan and adds every returned job. Before adding a job, it colours it pink when the
 * job is full or dated before today, and light green otherwise. NoMaintenance is raised when the
 * response carries no job list.
 */
using System;
using System.Collections.ObjectModel;
using Elmevo.Constants;
using Elmevo.Models;
using GardaNor;
using MauiEx;
using Microsoft.Maui.Graphics;

namespace Elmevo.ViewModels
{
    public class MaintenancePlanViewModel : BaseViewModel
    {
        private readonly string login;
        private readonly string selectedDistrict;

        private bool _noMaintenance;

        public bool NoMaintenance
        {
            get => _noMaintenance;
            set
            {
                _noMaintenance = value;
                RaisePropertyChanged(nameof(NoMaintenance));
            }
        }

        private ObservableCollection<PlanPracResponseValues> _prace;

        public ObservableCollection<PlanPracResponseValues> Prace
        {
            get => _prace;
            set
            {
                _prace = value;
                RaisePropertyChanged(nameof(Prace));
            }
        }

        /// <summary>
        /// async void; a response with no job list shows "Brak planu prac" like no response.
        /// </summary>
        public async void LoadPlan()
        {
            // Prace must already exist, which the constructor ensures, because it is cleared
            // before the request.
            Prace.Clear();
            var response = await App.ApiService.PokazPlanPrac(selectedDistrict);
            if (response?.tab == null)
            {
                NoMaintenance = true;
                return;
            }

            foreach (var item in response.tab)
            {
                // If any parse below throws, the rest of the colouring is skipped, but the item is
                // still added to Prace. A job that fails before a colour is set keeps the BgColor
                // it arrived with.
                try
                {
                    // A job is full when the worker count reaches the maximum. For example, "5" of
                    // "5" turns it pink. Non-numeric counts throw.
                    if (int.Parse(item.IloscPracownikow) >= int.Parse(item.MaxIloscOsob))
                    {
                        item.BgColor = Color.FromArgb("#F0B2BE");
                    }

                    // DataPracy is read as year-month-day separated by hyphens, for example
                    // "YYYY-MM-DD". An impossible date makes the DateTime constructor throw.
                    var dateParts = item.DataPracy.Split('-');
                    var checkDate = new DateTime(int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]));
                    // Compares with today's date, so today's job is not past yet.
                    if (checkDate.Date < DateTime.Today)
                    {
                        item.BgColor = Color.FromArgb("#F0B2BE");
                    }

                    // Only items still without a colour get the green default.
                    if (item.BgColor == null)
                    {
                        item.BgColor = Color.FromArgb("#EDF7F2");
                    }
                }
                catch { }

                Prace.Add(item);
            }
        }

        /// <summary>
        /// Prace is created here so that LoadPlan can clear it on the first call.
        /// </summary>
        public MaintenancePlanViewModel(string login, string selectedDistrict)
        {
            Title = "Plan prac gospodarczych";
            Prace = new ObservableCollection<PlanPracResponseValues>();
            this.login = login;
            this.selectedDistrict = selectedDistrict;
        }
    }
}

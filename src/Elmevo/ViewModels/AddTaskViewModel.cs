/*
 * Backs a form for recording an economic-work entry. Login and district come in through the
 * constructor, and the page fills the bindable Name, Date, HoursCount and Desc. SaveTask checks
 * these fields, posts the entry through App.ApiService, shows the outcome in an alert and returns
 * it.
 */
using Elmevo.db;
using GardaNor;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Elmevo.ViewModels
{
    /// <summary>
    /// Viewmodel for page for adding new Task for Hunter
    /// </summary>
    public class AddTaskViewModel : BaseViewModel
    {
        private string _name;
        private DateTime _date;
        private string _hoursCount;
        private string _desc;
        /// <summary>
        /// Login and district are fixed at construction and passed unchanged to SaveEconomicWork.
        /// </summary>
        private string _login;
        private string _selectedDistrict;

        /// <summary>
        /// Starts as an empty ObservableCollection; nothing in this class adds to it.
        /// </summary>
        public IEnumerable<Hunters> HunterNameAutoDataSource
        {
            get => _hunterNameAutoDataSource;
            set
            {
                _hunterNameAutoDataSource = value;
                RaisePropertyChanged(nameof(HunterNameAutoDataSource));
            }
        }
        private IEnumerable<Hunters> _hunterNameAutoDataSource;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }
       
        public string HoursCount
        {
            get => _hoursCount;
            set
            {
                _hoursCount = value;
                RaisePropertyChanged(nameof(HoursCount));
            }
        }
        public string Desc
        {
            get => _desc;
            set
            {
                _desc = value;
                RaisePropertyChanged(nameof(Desc));
            }
        }

        /// <summary>
        /// Call to Api, saving report about Task's performence
        /// </summary>
        /// <returns> true if saving was successfull, otherwise - false</returns>
        public async Task<bool> SaveTask()
        {
         // Date.ToString() always yields text, so only Desc, HoursCount and Name can block saving.
         // HoursCount is a string and is not checked to be a number.
         if (string.IsNullOrEmpty(Desc) || string.IsNullOrEmpty(HoursCount) || 
                string.IsNullOrEmpty(Date.ToString()) || string.IsNullOrEmpty(Name))
            {
                await Application.Current.MainPage.DisplayAlert("BŁĄD", "Uzupełnij wszystkie pola!", "OK");
                return false;
            }
            // Date is sent as yyyy-MM-dd, so the time part set from DateTime.Now is dropped; the
            // service returns a bool.
            var response = await App.ApiService.SaveEconomicWork(_login, Desc, 
                Date.ToString("yyyy-MM-dd"), HoursCount, _selectedDistrict, Address, Name);

            // A single alert covers both outcomes, with its title and text chosen by response; the
            // method returns only after the alert is dismissed.
            await Application.Current.MainPage.DisplayAlert(response ? "Prace gospodarcze" :"BŁĄD", response ? "Zapisano pomyślnie" : 
                "Błąd zapisu. Spróbuj ponownie później", "OK");

            return response;
        }

        /// <summary>
        /// .ctor for AddTaskViewModel
        /// </summary>
        /// <param name="login"> login in apps </param>
        /// <param name="selectedDistrict"> current select district</param>
        public AddTaskViewModel(string login,string selectedDistrict)
        {
            HunterNameAutoDataSource = new ObservableCollection<Hunters>();
            Title = "Nowa praca gospodarcza";
            _login = login;
            _selectedDistrict = selectedDistrict;
            // The date defaults to now, so a user who never changes it saves today's date.
            Date = DateTime.Now;
        }
}
}

/*
 * Holds the state shared by the new-post pages. SetProperties copies login, password, theme and
 * several "1"-style flags from the settings row with ID "1" into plain string properties. The
 * visibility and e-mail properties raise change notices, so views can toggle controls at runtime.
 * MenuCommand returns to the root page through Navigation, which derived constructors assign.
 */
using System;
using Elmevo.Constants;
using Elmevo.Models;
using Elmevo.Services;
using GardaNor;
using MauiEx;
using Microsoft.Maui.Storage;
using Plugin.LocalNotification;

namespace Elmevo.ViewModels
{
    public class NewPostBaseViewModel : BaseViewModel
    {
        private bool _isGuardsStackVisible;
        private bool _isAlertBorderGuardsVisible;
        private bool _isAlertToggled;
        /// <summary>
        /// Navigation must be set before this runs, as the derived constructors do. Each read
        /// builds a new Command.
        /// </summary>
        public Command MenuCommand
        {
            get
            {
                return new Command(async () => { await Navigation.PopToRootAsync(); });
            }
        }

        private string _guardsEmail;

        public bool IsGuardsStackVisible
        {
            get => _isGuardsStackVisible;
            set
            {
                _isGuardsStackVisible = value;
                RaisePropertyChanged(nameof(IsGuardsStackVisible));
            }
        }

        public bool IsAlertBorderGuardsVisible
        {
            get => _isAlertBorderGuardsVisible;
            set
            {
                _isAlertBorderGuardsVisible = value;
                RaisePropertyChanged(nameof(IsAlertBorderGuardsVisible));
            }
        }

        public bool IsAlertToggled
        {
            get => _isAlertToggled;
            set
            {
                _isAlertToggled = value;
                RaisePropertyChanged(nameof(IsAlertToggled));
            }
        }

        public string GuardsEmail
        {
            get => _guardsEmail;
            set
            {
                _guardsEmail = value;
                RaisePropertyChanged(nameof(GuardsEmail));
            }
        }

        /// <summary>
        /// These plain properties raise no change notice. A bound view sees only the value present
        /// when the binding first reads it.
        /// </summary>
        public string Log { get; set; }
        public string SelectedDistrict { get; set; }
        public string Address { get; set; }
        public string ToNine { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string OldPost { get; set; }
        public string NewPost { get; set; }
        /// <summary>
        /// The flags are kept as strings, and derived view models compare them with "1".
        /// </summary>
        public string OneTimeShooting { get; set; }
        public string Guards { get; set; }
        public string IsSurnameEditable { get; set; }
        public string Theme { get; set; }

        /// <summary>
        /// The table is read on every call. If no row has ID "1", every property keeps its earlier
        /// value.
        /// </summary>
        public void SetProperties()
        {
            var settings = App.Database.Table<db.Settings>();
            foreach (var configdb in settings)
            {
                if (configdb.ID == "1")
                {
                    Login = configdb.LOGIN;
                    Theme = configdb.THEME;
                    Password = configdb.PASSWORD;
                    OldPost = configdb.WPIS_OLD;
                    NewPost = configdb.WPIS_NEW;
                    OneTimeShooting = configdb.ODSTRZALY_JEDNOZNACZNE;
                    Guards = configdb.STRAZ_GRANICZNA;
                    IsSurnameEditable = configdb.NAZWISKO_SZTYWNE;
                    break;
                }
            }
        }
    }
}

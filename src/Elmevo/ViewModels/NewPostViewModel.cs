/*
 * Drives the form for a new post. SetLocalProperties reads the saved login override, district,
 * address and "dodziewiatej" value from Preferences. SetDate picks the theme and the default
 * hours. GetSettings loads the stored settings and chooses between paired picker and entry
 * controls. It also fills the hunter name text and fetches surname suggestions for Address.
 * GetSettings relies on Log and Address, so SetLocalProperties has to run before it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Elmevo.Constants;
using Elmevo.Models;
using Elmevo.Services;
using GardaNor;
using MauiEx;
using Microsoft.Maui.Storage;
using Plugin.LocalNotification;

namespace Elmevo.ViewModels
{
    public class NewPostViewModel : NewPostBaseViewModel
    {
        private IEnumerable<db.Hunters> _hunterNameAutoDataSource;

        public IEnumerable<db.Hunters> HunterNameAutoDataSource
        {
            get => _hunterNameAutoDataSource;
            set
            {
                _hunterNameAutoDataSource = value;
                RaisePropertyChanged(nameof(HunterNameAutoDataSource));
            }
        }

        public ObservableCollection<string> ShootingNumbers
        {
            get => _shootingNumbers;
            set
            {
                _shootingNumbers = value;
                RaisePropertyChanged(nameof(ShootingNumbers));
            }
        }

        private ObservableCollection<string> _shootingNumbers { get; set; }
        public ObservableCollection<db.NoOldTemp> HuntingGrounds { get; set; }
        public ObservableCollection<ViewModel.UsesDistrictsModel> used { get; set; }

        public NewPostViewModel(INavigation navigation)
        {
            Navigation = navigation;
            used = new ObservableCollection<ViewModel.UsesDistrictsModel>();
            ShootingNumbers = new ObservableCollection<string>();
            // GetSettings replaces this collection as a whole rather than adding to it.
            HunterNameAutoDataSource = new ObservableCollection<db.Hunters>();
            HuntingGrounds = new ObservableCollection<db.NoOldTemp>();
        }

        private TimeSpan _startHour;
        private TimeSpan _endHour;

        public TimeSpan EndTime
        {
            get => _endHour;
            set
            {
                _endHour = value;
                RaisePropertyChanged(nameof(EndTime));
            }
        }

        public TimeSpan StartTime
        {
            get => _startHour;
            set
            {
                _startHour = value;
                RaisePropertyChanged(nameof(StartTime));
            }
        }

        private bool _isHunterNameComboVisible;
        private bool _isHunterNameAutoVisible;
        private bool _isShootingNumberPickerVisible;
        private bool _isShootingNumberEntryVisible;
        private bool _isHuntingNamePickerVisible;
        private bool _isHuntingNameEntryVisible;

        public bool IsShootingNumberEntryVisible
        {
            get => _isShootingNumberEntryVisible;
            set
            {
                _isShootingNumberEntryVisible = value;
                RaisePropertyChanged(nameof(IsShootingNumberEntryVisible));

            }
        }

        private string _hunterNameAutoText;

        public string HunterNameAutoText
        {
            get => _hunterNameAutoText;
            set
            {
                _hunterNameAutoText = value;
                RaisePropertyChanged(nameof(HunterNameAutoText));
            }
        }

        public bool IsShootingNumberPickerVisible
        {
            get => _isShootingNumberPickerVisible;
            set
            {
                _isShootingNumberPickerVisible = value;
                RaisePropertyChanged(nameof(IsShootingNumberPickerVisible));
            }
        }

        public bool IsHunterNameAutoVisible
        {
            get => _isHunterNameAutoVisible;
            set
            {
                _isHunterNameAutoVisible = value;
                RaisePropertyChanged(nameof(IsHunterNameAutoVisible));
            }
        }

        public bool IsHunterNameComboVisible
        {
            get => _isHunterNameComboVisible;
            set
            {
                _isHunterNameComboVisible = value;
                RaisePropertyChanged(nameof(IsHunterNameComboVisible));
            }
        }

        public bool IsHuntingNamePickerVisible
        {
            get => _isHuntingNamePickerVisible;
            set
            {
                _isHuntingNamePickerVisible = value;
                RaisePropertyChanged(nameof(IsHuntingNamePickerVisible));
            }
        }

        public bool IsHuntingNameEntryVisible
        {
            get => _isHuntingNameEntryVisible;
            set
            {
                _isHuntingNameEntryVisible = value;
                RaisePropertyChanged(nameof(IsHuntingNameEntryVisible));
            }
        }

        private string _hunterComboText;

        public string HunterComboText
        {
            get => _hunterComboText;
            set
            {
                _hunterComboText = value;
                RaisePropertyChanged(nameof(HunterComboText));
            }
        }

        public void SetDate()
        {
            var settings = App.Database.Table<db.Settings>();
            foreach (var configdb in settings)
            {
                if (configdb.ID == "1")
                {
                    Theme = configdb.THEME;
                    break;
                }
            }
            // Start is the next full hour, except during the 23rd hour, when it is 23:59. End
            // keeps only the hour of now plus four. For example, at 14:20 this gives 15:00 to
            // 18:00, and at 21:30 it gives 22:00 to 01:00.
            StartTime = DateTime.Now.ToLocalTime().Hour != 23 ? new TimeSpan(DateTime.Now.AddHours(1).Hour, 0, 0) : new TimeSpan(23, 59, 0);
            EndTime = new TimeSpan(DateTime.Now.AddHours(4).Hour, 0, 0);
        }

        public async Task GetSettings()
        {
            SetProperties();
            // Each picker and entry pair is set as exact opposites, and only the value "1" selects
            // the picker.
            IsShootingNumberPickerVisible = OneTimeShooting == "1";
            IsShootingNumberEntryVisible = OneTimeShooting != "1";
            IsHuntingNamePickerVisible = OldPost == "1";
            IsHuntingNameEntryVisible = OldPost != "1";
            IsAlertBorderGuardsVisible = Guards == "1";
            // The hunter name controls are set before the surname request, so a failed request leaves
            // them shown, with no names to suggest.
            try
            {
                // An empty Log falls back to Login. If SetLocalProperties has not run, Log is
                // null, which is not equal to the empty string, so the text becomes null.
                HunterNameAutoText = Log != string.Empty ? Log : Login;
                IsHunterNameAutoVisible = IsSurnameEditable != "1";

                HunterComboText = Log != string.Empty ? Log : Login;
                IsHunterNameComboVisible = IsSurnameEditable == "1";
                // The result replaces the suggestion source, so a null result clears it.
                HunterNameAutoDataSource = await App.ApiService.GetSurnames(Address);
            }
            catch { }
        }

        public void SetLocalProperties()
        {
            // A missing key and a stored empty value both give an empty string, which GetSettings
            // treats as having no override for Login.
            Log = Preferences.Default.ContainsKey("log") ? Preferences.Default.Get("log", string.Empty) : string.Empty;
            SelectedDistrict = Preferences.Default.ContainsKey("district") ? Preferences.Default.Get("district", string.Empty) : string.Empty;
            Address = Preferences.Default.ContainsKey("address") ? Preferences.Default.Get("address", string.Empty) : string.Empty;
            ToNine = Preferences.Default.ContainsKey("dodziewiatej") ? Preferences.Default.Get("dodziewiatej", string.Empty) : string.Empty;
        }
    }
}

/*
 * Backs an account screen. The constructor starts Init, which fills UsList from PokazUS and
 * PowiatList from PokazObwody, then loads the user's record into Model for editing.
 * EditUserCommand sends the edited Model back through ZapiszDaneUzytkownika and shows the server's
 * reply. ChangePassCommand checks the three password fields locally and calls ChangePass. When the
 * reply reports success, it swaps the flyout's detail page for a new MenuPageDetail.
 */
using System.Collections.ObjectModel;
using Elmevo.Constants;
using Elmevo.ViewModel;
using GardaNor;
using GardaNor.Views;

namespace Elmevo.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private string _oldPass;
        private string _newPass;
        private string _repeatPass;
        private Elmevo.ViewModel.Tab _model;

        public ObservableCollection<string> UsList { get; set; }
        public ObservableCollection<string> PowiatList { get; set; }

        public ChangePasswordViewModel()
        {
            UsList = new();
            PowiatList = new();
            Init();
        }

        /// <summary>
        /// Runs as async void from the constructor, so nothing awaits it and the lists fill in as
        /// each call returns. IsBusy stays true until Model is set.
        /// </summary>
        private async void Init()
        {
            IsBusy = true;
            var list = await App.ApiService.PokazUS();
            foreach (var item in list.tab)
                UsList.Add(item.us_nazwa);
            var userData = await App.ApiService.PokazDaneUsera(Constants.Settings.IDUzytkownika);
            var powiatData = await App.ApiService.PokazObwody();
            // PowiatList always starts with "Nie", followed by only those district entries that
            // contain no lowercase "s".
            PowiatList.Add("Nie");

            foreach (var item in powiatData)
                if (!item.Contains("s"))
                    PowiatList.Add(item);
            
            // The raw data_urodzenia string is parsed into DataUrodzenia before Model is assigned,
            // so the view sees both values on the first PropertyChanged.
            userData.tab[0].DataUrodzenia = DateTime.Parse(userData.tab[0].data_urodzenia);
            Model = userData.tab[0];
            IsBusy = false;
        }


        public Elmevo.ViewModel.Tab Model
        {
            get => _model;
            set
            {
                _model = value;
                RaisePropertyChanged(nameof(Model));
            }
        }

        public string RepeatPass
        {
            get => _repeatPass;
            set
            {
                _repeatPass = value;
                RaisePropertyChanged(nameof(RepeatPass));
            }
        }

        public string NewPass
        {
            get => _newPass;
            set
            {
                _newPass = value;
                RaisePropertyChanged(nameof(NewPass));
            }
        }

        public string OldPass
        {
            get => _oldPass;
            set
            {
                _oldPass = value;
                RaisePropertyChanged(nameof(OldPass));
            }
        }

        public Command EditUserCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsBusy = true;
                    var resp = await App.ApiService.ZapiszDaneUzytkownika(Model);
                    IsBusy = false;
                    // The reply string is shown as it comes back, whatever it says.
                    await Application.Current.MainPage.DisplayAlert("Alert", resp, "OK");
                });
            }
        }

        public Command ChangePassCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Checks run in order: any empty field stops with one alert, then a mismatch
                    // between the new and repeated password stops with another. The old password
                    // is checked only by the server.
                    if (string.IsNullOrEmpty(RepeatPass) || string.IsNullOrEmpty(NewPass) || string.IsNullOrEmpty(OldPass))
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", "Uzupełnij wszystkie pola", "OK");
                        return;
                    }
                    if (RepeatPass != NewPass)
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", "Nowe hasła różnią się", "OK");
                        return;
                    }

                    // Address comes from BaseViewModel.
                    var resp = await App.ApiService.ChangePass(Address, OldPass, NewPass, Constants.Settings.IDUzytkownika);
                    await Application.Current.MainPage.DisplayAlert("Alert", resp, "OK");
                    // Success is read from the reply text. Only a reply containing "zmienione"
                    // navigates away; any other reply leaves the user on this page after the
                    // alert.
                    if (resp.Contains("zmienione"))
                    {
                        FlyoutPage currentPage = Application.Current.MainPage as FlyoutPage;
                        // Detail is replaced rather than pushed onto, so the old navigation stack
                        // is dropped, and the flyout menu is then closed.
                        currentPage.Detail = new NavigationPage(new MenuPageDetail())
                        {
                            BarBackgroundColor = Color.FromArgb("#336633"),
                            BarTextColor = Colors.White
                        };
                        currentPage.IsPresented = false;
                    }
                });
            }
        }
    }
}

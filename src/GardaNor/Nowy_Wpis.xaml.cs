/*
 * Drives a form for a new hunt entry: it loads grounds and shooting numbers from App.ApiService
 * into pickers, validates dates and times, and sends the entry with SaveHunting. OnAppearing
 * awaits the view-model settings and then Start. Start fills the pickers, restores earlier choices
 * from Preferences when the view model's Log is non-empty, attaches the ground picker handler and
 * sets _isInitialized. Choosing a ground or changing the time window refreshes used from the API;
 * CheckUsed then stores the form under Preferences keys and pushes a Permissions page when the
 * chosen ground is listed there. Save_Clicked treats red picker text, set by the date validators,
 * as the record of invalid dates.
 */
using Elmevo.db;
using Elmevo.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Elmevo.Views;
using Elmevo.Constants;
using Elmevo.Services;
using Elmevo.ViewModels;
using GardaNor.Views;

namespace GardaNor;

public partial class Nowy_Wpis : ContentPage
    {
        /// <summary>
        /// Set from the No of the ground matched by name in Name_hunting_SelectedIndexChanged and
        /// sent as "nr_low" by SaveHunting. It is not reset, so it keeps the previous value when a
        /// later selection matches no ground.
        /// </summary>
        private string nr_low = string.Empty;

        private ObservableCollection<Hunters> huntersCollection;
        /// <summary>
        /// Filled by Start in the same order as HuntingNamePicker.Items. Lookups go by the picker's
        /// selected text, because the picker holds only names.
        /// </summary>
        private ObservableCollection<NoOldTemp> grounds;
        /// <summary>
        /// Replaced by RefreshUsed with the API result for the chosen date and time window, and
        /// scanned by CheckUsed.
        /// </summary>
        private ObservableCollection<UsesDistrictsModel> used;
        private bool busy;
        private NewPostViewModel _vm;
        /// <summary>
        /// False until Start finishes, so handlers fired while Start fills the pickers skip their
        /// API calls and used checks. Nothing sets it back to false, so after the first appearance
        /// it stays true.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Runs once per page instance, unlike the setup in OnAppearing. The view model gets this
        /// page's Navigation and is the binding source for the XAML.
        /// </summary>
        public Nowy_Wpis()
        {
            InitializeComponent();

            _vm = new NewPostViewModel(Navigation);
            BindingContext = _vm;
            _vm.SetDate();
        }

        /// <summary>
        /// The collections are recreated on every appearance, so grounds from an earlier visit are
        /// dropped before Start refills them. Start runs only after GetSettings completes, so the
        /// flags and Address it reads are those present after settings load.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            used = new ObservableCollection<UsesDistrictsModel>();
            huntersCollection = new ObservableCollection<Hunters>();
            grounds = new ObservableCollection<NoOldTemp>();
            HunterNameAutoComplete.IsSuggestionListOpen = false;
            // Gives the suggestion box an empty list, so no names from a previous visit show
            // before the field is focused.
            HunterNameAutoComplete.ItemsSource = new List<string>();
            _vm.SetLocalProperties();
            await _vm.GetSettings();
            Resources = Elmevo.Constants.Settings.SetResources();
            await Start();

            // Queued on the dispatcher so the unfocus runs after the current UI work, leaving the
            // name box without focus once loading ends.
            Dispatcher.Dispatch(() =>
            {
                HunterNameAutoComplete.Unfocus();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Start adds this handler on every appearance; removing it here keeps it attached once
            // and not once per visit.
            HuntingNamePicker.SelectedIndexChanged -= Name_hunting_SelectedIndexChanged;
        }

        /// <summary>
        /// Sets up the ground and shooting-number controls from the view-model flags, then
        /// refreshes used and restores saved choices. Data must be loaded before the handler is
        /// attached at the end.
        /// </summary>
        private async Task Start()
        {
            //miejsce polowania
            if (_vm.OldPost == "1")
            {
                _vm.IsHuntingNamePickerVisible = true;
                _vm.IsHuntingNameEntryVisible = false;

                // Start runs on each appearance, so the picker is cleared before refilling;
                // grounds was recreated in OnAppearing, so both lists stay in step.
                HuntingNamePicker.Items.Clear();
                try
                {
                    // A null result only shows an alert, and any exception is swallowed by the
                    // empty catch, so Start still goes on to the shooting numbers.
                    var result = await App.ApiService.GetDistricts(_vm.SelectedDistrict, _vm.Address);

                    if (result == null)
                    {
                        await DisplayAlert("Błąd", "Niepowodzenie autoryzacji lub błąd API - 0001", "OK");
                    }
                    else
                    {
                        // Each ground name is kept in grounds together with its number and border
                        // guard address, because the picker itself holds only the names.
                        foreach (var my in result.tab)
                        {
                            var name = my.nazwa_low as string;
                            HuntingNamePicker.Items.Add(name);

                            var no = my.nr_low as string;
                            var mail = my.powiadomienie_sg as string;
                            grounds.Add(new NoOldTemp() { No = no, Name = name, Mail = mail });
                        }

                        // Log wins when non-empty; otherwise the login is the default hunter name.
                        _vm.HunterNameAutoText = _vm.Log != string.Empty ? _vm.Log : _vm.Login;

                        // Selects the combo item equal to the hunter name, falling back to index
                        // 0. On the first appearance _isInitialized is still false, so
                        // HunterNameCombo_SelectedIndexChanged returns without loading numbers.
                        var listedName = HunterNameCombo.Items.Where(x => x == _vm.HunterNameAutoText).FirstOrDefault();
                        if (listedName != null)
                        {
                            HunterNameCombo.SelectedIndex = HunterNameCombo.Items.IndexOf(listedName);
                        }
                        else
                        {
                            HunterNameCombo.SelectedIndex = 0;
                        }

                    }
                }
                catch
                {
                }

            }
            else
            {
                _vm.IsHuntingNamePickerVisible = false;
                _vm.IsHuntingNameEntryVisible = true;
            }

            // numery
            if (_vm.OneTimeShooting == "1")
            {
                // Cleared first so numbers from an earlier visit are not kept.
                _vm.ShootingNumbers.Clear();

                _vm.HunterNameAutoText = _vm.Log != string.Empty ? _vm.Log : _vm.Login;

                var result = await App.ApiService.GetShootNumber(_vm.SelectedDistrict, _vm.HunterNameAutoText, _vm.Address);

                if (result == null)
                {
                    await DisplayAlert("Uwaga!", "Brak ważnego odstrzału - wpis niemożliwy", "OK");
                }
                else
                {
                    // With several numbers, one extra entry joins them all. For "12" and "15" the
                    // list becomes "12", "15", "12,15"; Remove drops the trailing comma. A single
                    // number gets no joined entry.
                    StringBuilder shootingnumbers = new StringBuilder();

                    foreach (var my in result)
                    {
                        var number = my.nr_odst as string;
                        shootingnumbers.Append(number + ",");
                        _vm.ShootingNumbers.Add(number);
                    }
                    if (_vm.ShootingNumbers.Count > 1)
                    {
                        _vm.ShootingNumbers.Add(shootingnumbers.ToString().Remove(shootingnumbers.Length - 1));
                    }
                }
            }

            // Loads used for the window currently shown in the date and time pickers.
            await RefreshUsed();

            // A non-empty Log means saved values exist under the keys CheckUsed writes ("odst",
            // "name1"); each one goes to the picker or to the entry, whichever mode is visible.
            if (_vm.Log != string.Empty)
            {
                if (_vm.IsShootingNumberPickerVisible)
                {
                    if (Preferences.Default.ContainsKey("odst"))
                        ShootingNumberPicker.SelectedItem = Preferences.Default.Get<string>("odst", string.Empty);
                }
                else if (Preferences.Default.ContainsKey("odst"))
                {
                    ShootingNumberEntry.Text = Preferences.Default.Get<string>("odst", string.Empty);
                }

                if (_vm.IsHuntingNamePickerVisible)
                {
                    if (Preferences.Default.ContainsKey("name1"))
                        HuntingNamePicker.SelectedItem = Preferences.Default.Get<string>("name1", string.Empty);
                }
                else if (Preferences.Default.ContainsKey("name1"))
                {
                    HuntingNameEntry.Text = Preferences.Default.Get<string>("name1", string.Empty);
                }

                // Cleared so the restore is not repeated and CheckUsed can act again, since
                // CheckUsed stores and navigates only while Log is empty.
                _vm.Log = string.Empty;
            }

            // Attached after the restore above, so setting SelectedItem there does not fire the
            // handler or any API call.
            HuntingNamePicker.SelectedIndexChanged += Name_hunting_SelectedIndexChanged;
            _isInitialized = true;
        }

        /// <summary>
        /// Looks for the first used entry whose Name equals the selected ground and stops at it.
        /// While Log is empty, it saves the form to Preferences and pushes a Permissions page.
        /// Indexing with SelectedIndex throws when nothing is picked and used is non-empty; every
        /// caller wraps the call in a try block.
        /// </summary>
        private async Task CheckUsed()
        {
            foreach (var item in used)
            {
                if (item.Name == HuntingNamePicker.Items[HuntingNamePicker.SelectedIndex])
                {
                    if (_vm.Log == string.Empty)
                    {
                        Preferences.Default.Set("page", "nowy");
                        Preferences.Default.Set("log", _vm.HunterNameAutoText);

                        if (_vm.IsShootingNumberPickerVisible)
                        {
                            if (ShootingNumberPicker.SelectedIndex != -1)
                            {
                                // Saved only when a number is selected; otherwise any earlier
                                // "odst" value stays.
                                Preferences.Default.Set("odst", ShootingNumberPicker.Items[ShootingNumberPicker.SelectedIndex]);
                            }
                        }
                        else
                        {
                            Preferences.Default.Set("odst", ShootingNumberEntry.Text);
                        }

                        Preferences.Default.Set("name1", item.Name);
                        Preferences.Default.Set("name2", item.Name_Miejsce);
                        // TimeSpan text such as "18:30:00" loses its last three characters and
                        // becomes "18:30".
                        Preferences.Default.Set("hourStart", StartHourPicker.Time.ToString().Remove(StartHourPicker.Time.ToString().Length - 3));
                        Preferences.Default.Set("hoursEnd", EndTimePicker.Time.ToString().Remove(EndTimePicker.Time.ToString().Length - 3));
                        // The saved dates come from the device clock, not from the date pickers.
                        Preferences.Default.Set("dateStart", DateTime.Now.ToString("yyyy-MM-dd"));

                        // An end earlier than the start means the hunt crosses midnight: 22:00 to
                        // 06:00 stores tomorrow as "dateEnd".
                        if (_vm.EndTime < _vm.StartTime)
                        {
                            Preferences.Default.Set("dateEnd", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
                        }
                        else
                        {
                            Preferences.Default.Set("dateEnd", DateTime.Now.ToString("yyyy-MM-dd"));
                        }
                        await Navigation.PushAsync(new Permissions(false));
                    }

                    break;
                }

            }
        }

        /// <summary>
        /// Builds the date strings ("yyyy-MM-dd") and trimmed times ("HH:mm") from the pickers for
        /// the API query. On a null result the cleared collection stays, so CheckUsed then finds
        /// nothing.
        /// </summary>
        private async Task RefreshUsed()
        {
            if (used == null)
            {
                used = new ObservableCollection<UsesDistrictsModel>();
            }

            // Cleared before the call, so used never keeps entries from an earlier window.
            used.Clear();

            var endData = EndDatePicker.Date.Value.ToString("yyyy-MM-dd");
            var startData = StartDatePicker.Date.Value.ToString("yyyy-MM-dd");

            var endTime = EndTimePicker.Time.ToString().Remove(EndTimePicker.Time.ToString().Length - 3);
            var startTime = StartHourPicker.Time.ToString().Remove(StartHourPicker.Time.ToString().Length - 3);

            var myUsed = await App.ApiService.GetUsesDistricts(_vm.SelectedDistrict, _vm.Address, startData, endData, startTime, endTime);
            if (myUsed != null)
            {
                used = myUsed;
            }
        }

        /// <summary>
        /// Matches the selected name to a ground to set nr_low and the guards address, then
        /// refreshes and checks used. Any exception, including index -1, shows the 0004 alert.
        /// GetNameHuntingPlacesNew runs after the try in both cases.
        /// </summary>
        private async void Name_hunting_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (var item in grounds)
                {
                    // Matching is by name, so when two grounds share a name the first one in grounds
                    // wins.
                    if (item.Name == HuntingNamePicker.Items[HuntingNamePicker.SelectedIndex].ToString())
                    {
                        nr_low = item.No;
                        _vm.GuardsEmail = item.Mail;

                        // The guards section is shown and switched on only when Guards is "1" and
                        // the matched ground has an address; otherwise it is hidden and switched
                        // off.
                        if (_vm.Guards == "1" && !string.IsNullOrEmpty(_vm.GuardsEmail))
                        {
                            _vm.IsAlertToggled = true;
                            _vm.IsGuardsStackVisible = true;
                        }
                        else
                        {
                            _vm.IsAlertToggled = false;
                            _vm.IsGuardsStackVisible = false;
                        }
                        break;
                    }

                }

                await RefreshUsed();
                await CheckUsed();
            }
            catch
            {
                await DisplayAlert("Błąd", "Niepowodzenie autoryzacji lub błąd API - 0004", "OK");
            }
            await GetNameHuntingPlacesNew();
        }

        /// <summary>
        /// When NewPost is "1", the extra-info picker is filled from GetNewDistricts. The call
        /// passes which ground control is visible along with both the picker's selected name and
        /// the entry text. Otherwise a free-text entry is shown instead. Exceptions are swallowed,
        /// so an index of -1 leaves the picker cleared with its visibility unchanged.
        /// </summary>
        private async Task GetNameHuntingPlacesNew()
        {
            try
            {
                AnotherInfoPicker.Items.Clear();
                if (_vm.NewPost == "1")
                {
                    var result = await App.ApiService.GetNewDistricts(_vm.SelectedDistrict, _vm.Address, _vm.IsHuntingNamePickerVisible, HuntingNamePicker.Items[HuntingNamePicker.SelectedIndex], HuntingNameEntry.Text);

                    if (result == null)
                    {
                        await DisplayAlert("Błąd", "Niepowodzenie autoryzacji lub błąd API - 0005", "OK");
                    }
                    else
                    {
                        foreach (var my in result)
                        {
                            var name = my.name as string;
                            AnotherInfoPicker.Items.Add(name);
                        }
                    }
                    // Shown even after a null result, leaving an empty picker that Save_Clicked
                    // then marks red.
                    AnotherInfoPicker.IsVisible = true;
                }
                else
                {
                    AnotherInfoPicker.IsVisible = false;
                    AnotherInfoEntry.IsVisible = true;
                }


            }
            catch
            {
            }
        }

        // numery odstrzałów
        private async Task GetShoot()
        {
            _vm.ShootingNumbers.Clear();
            _vm.IsShootingNumberPickerVisible = _vm.OneTimeShooting == "1";
            _vm.IsShootingNumberEntryVisible = _vm.OneTimeShooting != "1";

            if (string.IsNullOrEmpty(_vm.HunterNameAutoText))
            {
                return;
            }

            var result = await App.ApiService.GetShootNumber(_vm.SelectedDistrict, _vm.HunterNameAutoText, _vm.Address);

            if (result == null)
            {
                if (_vm.OneTimeShooting == "1")
                {
                    await DisplayAlert("Błąd", "Brak ważnego odstrzału - wpis niemożliwy", "OK");
                }
            }
            else
            {
                StringBuilder shootingnumbers = new StringBuilder();

                foreach (var my in result)
                {
                    var number = my.nr_odst as string;

                    shootingnumbers.Append(number + ",");
                    _vm.ShootingNumbers.Add(number);
                }
                // The joined "a,b" entry is added as in Start, but here the gate is the picker's
                // current item count, not the count just loaded.
                if (ShootingNumberPicker.Items.Count > 1)
                {
                    _vm.ShootingNumbers.Add(shootingnumbers.ToString().Remove(shootingnumbers.Length - 1));
                }
            }
        }
        /// <summary>
        /// Runs every check before deciding, so all bad fields are marked at once. A failing check
        /// paints its control red or turns its placeholder red and sets ok to false. Passing false
        /// to the date validators recolours the date and time pickers without refreshing used.
        /// </summary>
        private async void Save_Clicked(object sender, EventArgs e)
        {
            var ok = true;
            Spinner.IsVisible = true;
            await ValidateStartDate(false);
            await ValidateEndDate(false);

            if (string.IsNullOrEmpty(_vm.HunterNameAutoText))
            {
                HunterNameAutoComplete.BackgroundColor = Colors.Red;
                ok = false;
            }
            else
            {
                // Restores the theme colour, so a field fixed after an earlier failed save loses
                // its red.
                HunterNameAutoComplete.BackgroundColor = _vm.Theme.Equals("light") ? Colors.White : Color.FromArgb("#414040");
            }

            if (ShootingNumberPicker.SelectedIndex < 0 && _vm.IsShootingNumberPickerVisible)
            {
                ShootingNumberPicker.BackgroundColor = Colors.Red;
                ok = false;
            }
            else
            {
                ShootingNumberPicker.BackgroundColor = _vm.Theme.Equals("light") ? Colors.White : Color.FromArgb("#414040");
            }

            if (string.IsNullOrEmpty(ShootingNumberEntry.Text) && _vm.IsShootingNumberEntryVisible)
            {
                ShootingNumberEntry.Placeholder = "brak";
                ShootingNumberEntry.PlaceholderColor = Colors.Red;
                ok = false;
            }
            else
            {
                ShootingNumberEntry.PlaceholderColor = Colors.Gray;
            }

            if (HuntingNamePicker.SelectedIndex < 0 && _vm.IsHuntingNamePickerVisible)
            {
                HuntingNamePicker.BackgroundColor = Colors.Red;
                ok = false;
            }
            else
            {
                HuntingNamePicker.BackgroundColor = Colors.Transparent;
                HuntingNamePicker.TextColor = _vm.Theme.Equals("light") ? Colors.Black : Colors.White;
            }

            if (string.IsNullOrEmpty(HuntingNameEntry.Text) && _vm.IsHuntingNameEntryVisible)
            {
                HuntingNameEntry.Placeholder = "Nie może być puste";
                HuntingNameEntry.PlaceholderColor = Colors.Red;
                ok = false;
            }
            else
            {
                HuntingNameEntry.PlaceholderColor = Colors.Gray;
            }

            try
            {
                // A selected item equal to this label counts as no choice. The empty catch covers
                // index -1, which is handled by the next check.
                if (HuntingNamePicker.Items[HuntingNamePicker.SelectedIndex].ToString() == "Miejsce polowania")
                {
                    ok = false;
                }
            }
            catch { }

            try
            {
                if (AnotherInfoPicker.Items[AnotherInfoPicker.SelectedIndex].ToString() == "Dodatkowe informacje o łowisku")
                {
                    ok = false;
                }
            }
            catch { }

            // Required only while the picker is visible; in entry mode the extra info is not
            // checked.
            if (AnotherInfoPicker.SelectedIndex < 0 && AnotherInfoPicker.IsVisible)
            {
                AnotherInfoPicker.BackgroundColor = Colors.Red;
                ok = false;
            }
            else
            {
                AnotherInfoPicker.TextColor = _vm.Theme.Equals("light") ? Colors.Black : Colors.White;
            }

            // Vehicle plate, make and town are required only when guards are enabled and the alert
            // switch is on.
            if (_vm.Guards == "1" && _vm.IsAlertToggled)
            {
                if (string.IsNullOrEmpty(plate.Text))
                {
                    plate.Placeholder = "Nie może być puste";
                    plate.PlaceholderColor = Colors.Red;
                    ok = false;
                }
                else
                {
                    plate.PlaceholderColor = Colors.Gray;
                }

                if (string.IsNullOrEmpty(mark.Text))
                {
                    mark.Placeholder = "Nie może być puste";
                    mark.PlaceholderColor = Colors.Red;
                    ok = false;
                }
                else
                {
                    mark.PlaceholderColor = Colors.Gray;
                }

                if (string.IsNullOrEmpty(city.Text))
                {
                    city.Placeholder = "Nie może być puste";
                    city.PlaceholderColor = Colors.Red;
                    ok = false;
                }
                else
                {
                    city.PlaceholderColor = Colors.Gray;
                }

            }

            // The red text colour left by the date validators serves as the validity flag for
            // dates and times.
            if (ok && StartDatePicker.TextColor != Colors.Red && StartHourPicker.TextColor != Colors.Red && EndDatePicker.TextColor != Colors.Red && EndTimePicker.TextColor != Colors.Red)
            {
                await SaveHunting();
            }
            else
            {
                Spinner.IsVisible = false;

                await DisplayAlert("Nowy wpis", "Nie wszystkie wymagane pola zostały uzupełnione poprawnie.", "OK");
            }
        }

        /// <summary>
        /// Applies the ToNine limit, then builds the request fields and reports the result by its
        /// status text. Any exception, such as a null result, a bad index or a parse failure, is
        /// caught and shows the generic form alert.
        /// </summary>
        private async Task SaveHunting()
        {
            try
            {
                var nextDay = StartDatePicker.Date.Value.AddDays(1);

                // With ToNine "1", the end may be at most the day after the start, with hour 9 or
                // less. Start on day D and end on D+1 at 10:00: hour 10 > 9, so it is rejected.
                // 09:45 passes, because only the hour is compared.
                if (_vm.ToNine.Equals("1") && EndDatePicker.Date > nextDay || (_vm.ToNine.Equals("1") && EndDatePicker.Date == nextDay && int.Parse(EndTimePicker.Time.ToString().Substring(0, 2)) > 9))
                {
                    Spinner.IsVisible = false;
                    await DisplayAlert("Nowy wpis", "Możesz ustawić polowanie maksymalnie do godziny 9:00.", "OK");
                    EndTimePicker.TextColor = EndDatePicker.TextColor = Colors.Red;
                    return;
                }

                NameValueCollection nc = new NameValueCollection();
                nc["method"] = "ZapiszPolowanie";
                // Unix times are built from the picker dates and the view-model times. The plain
                // date fields and the "godz" fields carry the same window as text.
                nc["str_start_pol"] = DateTimeService.ConvertToUnixTime(DateTime.Parse($"{StartDatePicker.Date.Value.ToString("yyyy-MM-dd")} {_vm.StartTime.ToString()}")).ToString();
                nc["str_end_pol"] = DateTimeService.ConvertToUnixTime(DateTime.Parse($"{EndDatePicker.Date.Value.ToString("yyyy-MM-dd")} {_vm.EndTime.ToString()}")).ToString();
                nc["start_pol"] = StartDatePicker.Date.Value.ToString("yyyy-MM-dd");
                nc["end_pol"] = EndDatePicker.Date.Value.ToString("yyyy-MM-dd");
                nc["nr_obw"] = _vm.SelectedDistrict;
                nc["nr_low"] = nr_low;
                nc["info"] = comments.Text;
                nc["login"] = _vm.Login;
                // With editable surnames the name comes from the selected Hunters item; otherwise
                // it comes from the typed autocomplete text.
                nc["imie_nazwisko"] = _vm.IsSurnameEditable == "1" ? (HunterNameCombo.SelectedItem as Hunters).Name : _vm.HunterNameAutoText;
                nc["godz_end"] = EndTimePicker.Time.ToString().Remove(EndTimePicker.Time.ToString().Length - 3);
                nc["godz_start"] = StartHourPicker.Time.ToString().Remove(StartHourPicker.Time.ToString().Length - 3);
                nc["dewizowe"] = hunt_ex.IsToggled ? "dewizowe" : string.Empty;
                // Each field comes from whichever control is in use, picker or entry, so the
                // chosen one must hold a value; Save_Clicked checked this before calling.
                nc["nr_odst"] = _vm.IsShootingNumberPickerVisible ? ShootingNumberPicker.Items[ShootingNumberPicker.SelectedIndex].ToString() : ShootingNumberEntry.Text;
                nc["nazwa_low_miejsce"] = _vm.IsHuntingNamePickerVisible ? HuntingNamePicker.Items[HuntingNamePicker.SelectedIndex].ToString() : HuntingNameEntry.Text;
                nc["miejsce_pol"] = AnotherInfoPicker.IsVisible ? AnotherInfoPicker.Items[AnotherInfoPicker.SelectedIndex].ToString() : AnotherInfoEntry.Text;
                nc["powiadomsg"] = _vm.IsAlertToggled ? "1" : "0";
                nc["powiadomienie_sg"] = _vm.IsAlertToggled ? _vm.GuardsEmail : string.Empty;

                // Vehicle data is sent only with the alert on, matching the checks in
                // Save_Clicked.
                if (_vm.IsAlertToggled)
                {
                    nc["nr_rejestracyjny"] = plate.Text;
                    nc["miejscowosc"] = city.Text;
                    nc["marka_pojazdu"] = mark.Text;
                }

                var result = await App.ApiService.SaveHunting(nc, _vm.Address);

                // "pauza" holds seconds as text. Only the Minutes component is shown: 3900 seconds
                // is 1 h 5 min, so the alert says 5.
                TimeSpan extraTime = TimeSpan.FromSeconds(0);
                if (Preferences.Default.ContainsKey("pauza"))
                {
                    extraTime = TimeSpan.FromSeconds(Int32.Parse(Preferences.Default.Get<string>("pauza", string.Empty)));
                }

                Spinner.IsVisible = false;
                if (result.status.ToString() == "Dublet")
                {
                    await DisplayAlert("Nowy wpis", result.Info.ToString(), "OK");
                }
                else if (result.status.ToString() == "Pauza")
                {
                    await DisplayAlert("Nowy wpis", result.Info.ToString() + extraTime.Minutes + " minut.", "OK");
                }
                else if (result.status.ToString() == "OK")
                {
                    var odpowiedz = DisplayAlert("Nowy wpis", result.Info.ToString() + "Darz Bór!", "OK");

                    if (odpowiedz.ToString() != "True")
                    {
                        await Navigation.PushAsync(new Ewidencja(null));
                    }
                }
                else
                {
                    // Any status other than "Dublet", "Pauza" or "OK" ends here.
                    await DisplayAlert("Nowy wpis", "Nie można dodać polowania.\nSkontaktuj się z administratorem.", "OK");
                }
            }
            catch
            {
                Spinner.IsVisible = false;
                await DisplayAlert("Nowy wpis", "Formularz jest nie poprawnie wypełniony\nlub nie można dodać nowego wpisu.", "OK");
            }
        }

        /// <summary>
        /// Marks the end date and time red unless the end comes after the start or the end time is
        /// exactly midnight. When valid, it also refreshes and checks used, unless the caller
        /// passes false or Start has not finished.
        /// </summary>
        private async Task ValidateEndDate(bool checkUsed = true)
        {
            var valueP1 = DateTimeService.ConvertToUnixTime(DateTime.Parse($"{StartDatePicker.Date.Value.ToString("yyyy-MM-dd")} {StartHourPicker.Time.ToString()}"));
            var valueP2 = DateTimeService.ConvertToUnixTime(DateTime.Parse($"{EndDatePicker.Date.Value.ToString("yyyy-MM-dd")} {EndTimePicker.Time.ToString()}"));

            try
            {
                // Both bracketed cases reduce to the end being later than the start. From D 22:00,
                // an end of D+1 06:00 passes and D 06:00 turns red. An end time of 00:00:00 passes
                // whatever the dates.
                if ((valueP1 < valueP2 && EndTimePicker.Time >= StartHourPicker.Time) || (valueP2 > valueP1 && EndTimePicker.Time < StartHourPicker.Time) || EndTimePicker.Time.ToString() == "00:00:00")
                {
                    EndDatePicker.TextColor = EndTimePicker.TextColor = _vm.Theme.Equals("light") ? Colors.Black : Colors.White;
                    if (_isInitialized && checkUsed)
                    {
                        await RefreshUsed();
                        await CheckUsed();
                    }
                }
                else
                {
                    EndTimePicker.TextColor = EndDatePicker.TextColor = Colors.Red;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// PropertyChanged fires for every property, so only Time changes are validated.
        /// </summary>
        private async void Hours2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                await ValidateEndDate();
            }
        }

        /// <summary>
        /// After checking the end, this re-checks the start against server time. The start turns
        /// red when it is before server time or more than one day after it, and the first test caps
        /// it below the next midnight of its own date. With server time 10:00, any start from 10:00
        /// today to 10:00 tomorrow passes.
        /// </summary>
        private async void data_end_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Date")
            {
                await ValidateEndDate();

                var parsedtime = DateTime.ParseExact(StartDatePicker.Date.Value.ToString("dd.MM.yyyy") + " " + StartHourPicker.Time.ToString(), "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                var startDay = DateTime.ParseExact(StartDatePicker.Date.Value.ToString("dd.MM.yyyy HH:mm:ss"), "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                var startUnix = DateTimeService.ConvertToUnixTime(parsedtime);
                var dayAfterUnix = DateTimeService.ConvertToUnixTime(startDay.AddHours(24));
                // GetTime returns Unix seconds as a string. When it fails (null) or does not parse,
                // the device clock stands in for the server time.
                var serverdate = DateTimeService.ConvertToUnixTime((DateTimeOffset.FromUnixTimeSeconds(Int64.TryParse(await App.ApiService.GetTime(), out long czas) ? czas : DateTimeService.ConvertToUnixTime(DateTime.Now)).UtcDateTime).AddHours(00));
                // For a plain 24-hour span this is 86400 seconds, so latestStart is one day after
                // server time.
                var dayLength = DateTimeService.ConvertToUnixTime(parsedtime.AddHours(24)) - DateTimeService.ConvertToUnixTime(parsedtime);
                var latestStart = serverdate + dayLength;

                if (startUnix >= dayAfterUnix || startUnix < serverdate || startUnix > latestStart)
                {
                    StartHourPicker.TextColor = StartDatePicker.TextColor = Colors.Red;
                }
                else
                {
                    StartDatePicker.TextColor = _vm.Theme.Equals("light") ? Colors.Black : Colors.White;
                    StartHourPicker.TextColor = _vm.Theme.Equals("light") ? Colors.Black : Colors.White;
                }

            }

        }

        protected override bool OnBackButtonPressed()
        {
            // Replaces the whole main page with a new menu page instead of popping, and returns
            // true so the default back handling does not also run.
            Application.Current.MainPage = new GardaNor.Views.MenuPage();
            return true;
        }

        /// <summary>
        /// Reloads shooting numbers for the name left in the box, but only after Start has
        /// finished.
        /// </summary>
        private async void name_Unfocused(object sender, FocusEventArgs e)
        {
            if (!busy)
            {
                if (_isInitialized)
                    await GetShoot();
            }
        }

        /// <summary>
        /// Requires the start to fall from server time up to, but not including, one day later,
        /// then repeats the end check from ValidateEndDate. The catch around each colour falls back
        /// to black, for example when Theme is null.
        /// </summary>
        private async Task ValidateStartDate(bool checkUsed = true)
        {

            var parsedtime = DateTime.ParseExact(StartDatePicker.Date.Value.ToString("dd.MM.yyyy") + " " + StartHourPicker.Time.ToString(), "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // When the server time cannot be had (null) or does not parse, the device clock stands in.
            var serverdate = DateTimeOffset.FromUnixTimeSeconds(long.TryParse(await App.ApiService.GetTime(), out long czas) ? czas : DateTimeService.ConvertToUnixTime(DateTime.Now)).UtcDateTime.AddHours(00);
            var serverdatetommorow = serverdate + TimeSpan.FromDays(1);

            long start = DateTimeService.ConvertToUnixTime(parsedtime);
            long latest = DateTimeService.ConvertToUnixTime(serverdatetommorow);
            long earliest = DateTimeService.ConvertToUnixTime(serverdate);

            // With server time 10:00, a start of 09:00 today or 10:00 tomorrow is red, and 23:00
            // today passes.
            if (start >= latest || start < earliest)
            {
                StartDatePicker.TextColor = StartHourPicker.TextColor = Colors.Red;
            }
            else
            {
                try
                {
                    {
                        var color = _vm.Theme.Equals("light") ? Colors.Black : Colors.White;
                        StartDatePicker.TextColor = StartHourPicker.TextColor = color;
                    }
                }
                catch
                {
                    StartHourPicker.TextColor = Colors.Black;
                }
            }

            try
            {
                long valueP1 = DateTimeService.ConvertToUnixTime(DateTime.Parse($"{StartDatePicker.Date.Value.ToString("yyyy-MM-dd")} {StartHourPicker.Time.ToString()}"));
                long valueP2 = DateTimeService.ConvertToUnixTime(DateTime.Parse($"{EndDatePicker.Date.Value.ToString("yyyy-MM-dd")} {EndTimePicker.Time.ToString()}"));

                // Same rule as ValidateEndDate: the end is after the start, or the end time is
                // midnight.
                if (EndTimePicker.Time.ToString() == "00:00:00" || (valueP1 < valueP2 && EndTimePicker.Time >= StartHourPicker.Time) || (valueP2 > valueP1 && EndTimePicker.Time < StartHourPicker.Time))
                {
                    try
                    {
                        {
                            var color = _vm.Theme.Equals("light") ? Colors.Black : Colors.White;
                            EndDatePicker.TextColor = EndTimePicker.TextColor = color;
                        }
                    }
                    catch
                    {
                        EndTimePicker.TextColor = Colors.Black;
                    }

                    // Skipped during Start and when Save_Clicked calls with false, so saving does
                    // not trigger navigation through CheckUsed.
                    if (_isInitialized && checkUsed)
                    {
                        await RefreshUsed();
                        await CheckUsed();
                    }
                }
                else
                {
                    EndDatePicker.TextColor = Colors.Red;
                    EndTimePicker.TextColor = Colors.Red;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only Date changes trigger validation; other property notifications are ignored.
        /// </summary>
        private async void data_start_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Date")
            {
                await ValidateStartDate();
            }
        }

        private async void Hours1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                await ValidateStartDate();
            }
        }

        /// <summary>
        /// Reads the view model's IsAlertToggled rather than e.Value, so the guards fields follow
        /// the bound switch state.
        /// </summary>
        private void alert_switch_Toggled(object sender, ToggledEventArgs e)
        {
            _vm.IsGuardsStackVisible = _vm.IsAlertToggled;
        }

        /// <summary>
        /// Only typed input rebuilds the list, so text set by code does not reopen the suggestions.
        /// Matching is a case-insensitive substring test on HunterNameAutoText: "ab" matches
        /// "xAby".
        /// </summary>
        private void AutoSuggestBox_TextChanged(object sender, MauiEx.AutoSuggestBoxTextChangedEventArgs args)
        {
            var asb = sender as MauiEx.AutoSuggestBox;

            if (args.Reason == MauiEx.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                List<string> names = new List<string>();

                foreach (var item in _vm.HunterNameAutoDataSource.Where(x => x.Name.ToLower().Contains(_vm.HunterNameAutoText.ToLower())).ToList())
                {
                    names.Add(item.Name);
                }

                asb.ItemsSource = names;
            }
        }

        /// <summary>
        /// Ignored until Start finishes and outside OneTimeShooting mode. Otherwise it copies the
        /// chosen hunter's name and reloads the shooting numbers for that name.
        /// </summary>
        private async void HunterNameCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_isInitialized)
            {
                return;
            }

            if (_vm.OneTimeShooting == "1")
            {
                if (HunterNameCombo.SelectedItem != null)
                {
                    _vm.HunterNameAutoText = (HunterNameCombo.SelectedItem as Hunters).Name.ToString();
                }

                _vm.ShootingNumbers.Clear();

                var result = await App.ApiService.GetShootNumber(_vm.SelectedDistrict, _vm.HunterNameAutoText, _vm.Address);

                if (result == null)
                {
                    await DisplayAlert("Błąd", "Brak ważnego odstrzału - wpis niemożliwy", "OK");
                }
                else
                {
                    StringBuilder shootingnumbers = new StringBuilder();

                    foreach (var my in result)
                    {
                        var number = my.nr_odst as string;
                        shootingnumbers.Append(number + ",");
                        _vm.ShootingNumbers.Add(number);
                    }
                    if (ShootingNumberPicker.Items.Count > 1)
                    {
                        try
                        {
                            _vm.ShootingNumbers.Add(shootingnumbers.ToString().Remove(shootingnumbers.Length - 1));
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the chosen suggestion into the bound name text, then drops focus so the
        /// suggestion list closes.
        /// </summary>
        private void HunterNameAutoComplete_SuggestionChosen(object sender, MauiEx.AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (!busy)
            {
                _vm.HunterNameAutoText = (e.SelectedItem).ToString();
                HunterNameAutoComplete.Unfocus();
            }
        }

        /// <summary>
        /// On focus, all names are offered unfiltered; filtering starts with typed input in
        /// AutoSuggestBox_TextChanged.
        /// </summary>
        private void name_Focused(object sender, FocusEventArgs e)
        {
            List<string> names = new List<string>();

            foreach (var item in _vm.HunterNameAutoDataSource)
            {
                names.Add(item.Name);
            }

            HunterNameAutoComplete.ItemsSource = names;
        }

        /// <summary>
        /// When the box gains focus its text is cleared through the dispatcher, so the clear runs
        /// after the focus change has been handled.
        /// </summary>
        private void HunterNameAutoComplete_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFocused")
            {
                if (HunterNameAutoComplete.IsFocused)
                {
                    Dispatcher.Dispatch(() =>
                    {
                        HunterNameAutoComplete.Text = string.Empty;
                    });
                }
            }
        }
    }

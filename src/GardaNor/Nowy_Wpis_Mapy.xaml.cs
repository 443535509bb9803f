/*
 * Page for creating a hunting entry from a map entry. The constructor builds the view model and a
 * light or dark color palette. OnAppearing fills the form from the New_Map and then calls Start.
 * Start loads the hunter list, selects the logged-in hunter, reads district data to set up the
 * border guard notice, and loads the permitted shoot numbers. Changing the hunter name, either by
 * leaving the text box or by picking from name2, reloads the shoot numbers. The busy flag keeps
 * these reloads from overlapping. Save_Clicked checks the fields and then SaveHunting sends the
 * form to the API.
 */
using Elmevo.Controls;
using Elmevo.db;
using Elmevo.Services;
using Elmevo.ViewModels;
using MauiEx;
using System.Collections.ObjectModel;
using System;
using Microsoft.Maui.Storage;
using System.Text;
using System.Collections.Specialized;

namespace GardaNor;
using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Nowy_Wpis_Mapy : ContentPage
{

    /// <summary>
    /// Hunters fetched in Start. Used to select the logged-in hunter and as the source of name
    /// suggestions in name_Focused and AutoSuggestBox_TextChanged.
    /// </summary>
    ObservableCollection<Elmevo.db.Hunters> huntersCollection;
    ObservableCollection<Elmevo.db.NoOldTemp> grounds;
    /// <summary>
    /// True while GetShoot is fetching shoot numbers. Start, name_Unfocused and the suggestion
    /// handler check it so they don't rebuild the shoot list at the same time.
    /// </summary>
    bool busy = false;
    /// <summary>
    /// Sent unchanged as the nr_low form field in SaveHunting.
    /// </summary>
    string nr_low = string.Empty;
    /// <summary>
    /// Map entry passed in. Its names, dates and hours prefill the form in OnAppearing.
    /// </summary>
    New_Map _newMap;
    NewMapPostViewModel _vm;


    public Nowy_Wpis_Mapy(Elmevo.db.New_Map newMap)
    {
        InitializeComponent();
        _vm = new NewMapPostViewModel(this.Navigation);
        BindingContext = _vm;
        _newMap = newMap;


        Title = "Nowy wpis z mapy";

        // The theme string must equal "light" exactly. Any other value, including different
        // casing, selects the dark palette.
        if (_vm.Theme.Equals("light"))
        {      
            Resources = new ResourceDictionary {
                        { "backgroundColor", Color.FromArgb("#ffffff") },
                        { "textColor", Color.FromArgb("#000000") },
                        { "backgroundTextColor", Color.FromArgb("#ffffff") },
                        { "placeholder", Colors.LightGray }
            };
    }
        else
        {
            Resources = new ResourceDictionary {
                        { "backgroundColor", Color.FromArgb("#414040") },
                        { "textColor", Color.FromArgb("#ffffff") },
                        { "backgroundTextColor", Color.FromArgb("#3f3f3f") },
                        { "placeholder", Color.FromArgb("#696a69") }
            };
        }
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        huntersCollection = new ObservableCollection<Elmevo.db.Hunters>();
        grounds = new ObservableCollection<Elmevo.db.NoOldTemp>();

        // This value from the "log" preference is only temporary, because Start later overwrites
        // name.Text with _vm.Login.
        name.Text = Microsoft.Maui.Storage.Preferences.Default.ContainsKey("log") ? Microsoft.Maui.Storage.Preferences.Default.Get("log", string.Empty) : string.Empty;

        _vm.SetDistrictAndAddress();
        _vm.IsAlertBorderGuardsVisible = _vm.Guards =="1";

        name_hunting2.Text = _newMap.Name1;
        another_info2.Text = _newMap.Name2;
        data_start.Text = _newMap.DateStart;
        Hours1.Text = _newMap.HourStart;
        data_end.Text = _newMap.DateEnd;
        Hours2.Text = _newMap.HourEnd;
        // When OneTimeShooting is "1", the shoot number is chosen from the picker no. Otherwise it
        // is typed into no2.
        no.IsVisible = _vm.OneTimeShooting == "1";
        no2.IsVisible = _vm.OneTimeShooting != "1";
        await Start();
    }
   
    async System.Threading.Tasks.Task Start()
    {
        huntersCollection = await App.ApiService.GetSurnames(_vm.Address);
        name2.ItemsSource = huntersCollection.ToList();
        
        // The hunter name is matched to the login ignoring case. The first match wins, and with no
        // match the picker falls back to index 0.
        var loggedHunter = huntersCollection.Where(x => x.Name.ToLower().Equals(_vm.Login.ToLower())).FirstOrDefault();
        name.Text = _vm.Login;
        name.IsSuggestionListOpen = false;
        if (loggedHunter != null)
            name2.SelectedIndex = huntersCollection.IndexOf(loggedHunter);
        else
            name2.SelectedIndex = 0;

        // When IsSurnameEditable is "1", the picker name2 replaces the free-text name box.
        name.IsVisible = _vm.IsSurnameEditable != "1";
        name2.IsVisible = _vm.IsSurnameEditable == "1";

        var result = await App.ApiService.GetDistricts(_vm.SelectedDistrict, _vm.Address);

        if (result == null)
        {
            await DisplayAlert("Błąd", "Niepowodzenie autoryzacji lub błąd API - 0001", "OK");
        }
        else
        {
            // Only the district entry whose nazwa_low equals the map's Name1 sets GuardsEmail, and
            // the loop stops at the first such entry. With no match, the guard settings keep their
            // earlier values.
            foreach (var item in result.tab)
            {

                if (item.nazwa_low == name_hunting2.Text)
                {
                    _vm.GuardsEmail = item.powiadomienie_sg;
                    // The guard notice is shown and switched on only when that district has a
                    // notification address and Guards is "1".
                    if (!string.IsNullOrEmpty(_vm.GuardsEmail) && _vm.Guards == "1")
                    {
                        _vm.IsGuardsStackVisible = true;
                        _vm.IsAlertToggled = true;
                    }
                    else
                    {
                        _vm.IsGuardsStackVisible = false;
                        _vm.IsAlertToggled = false;
                    }
        
                    break;
                }
            }
        }

        // If GetShoot is already running, Start only switches to the free-text field instead of
        // loading the list again.
        if (!busy)
        {

            if (_vm.OneTimeShooting == "1")
            {
                no.IsVisible = true;
                no2.IsVisible = false;
                no.Items.Clear();

                var shootNumbers = await App.ApiService.GetShootNumber(_vm.SelectedDistrict, _vm.Login, _vm.Address);



                if (shootNumbers == null)
                {
                    await DisplayAlert("Uwaga!", "Brak ważnego odstrzału - wpis niemożliwy", "OK");
                    // Returning here leaves the picker empty and visible. Save_Clicked then
                    // rejects the form because no.SelectedIndex stays below zero.
                    return;
                }
                else
                {
                    // Each nr_odst becomes its own picker item, and with two or more items a
                    // combined entry is appended. For example, "12" and "15" give the items "12",
                    // "15" and "12,15". Remove(sb.Length - 1) drops the trailing comma.
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in shootNumbers)
                    {
                        string item_odst = item.nr_odst;
                        sb.Append(item_odst + ",");
                        no.Items.Add(item_odst);
                    }
                    if (no.Items.Count > 1)
                    {
                        no.Items.Add(sb.ToString().Remove(sb.Length - 1));
                    }
                }
            }
        }
        else
        {
            no.IsVisible = false;
            no2.IsVisible = true;
        }
    }
    /// <summary>
    /// Same list building as in Start, but for the name typed in name.Text rather than the login.
    /// The missing-permit alert appears only in single-shot mode. busy is true for the whole fetch.
    /// </summary>
    private async Task GetShoot()
    {
        busy = true;
        this.no.IsVisible = _vm.OneTimeShooting == "1";
        this.no2.IsVisible = _vm.OneTimeShooting != "1";
        
        this.no.Items.Clear();


        var shootNumbers = await App.ApiService.GetShootNumber(_vm.SelectedDistrict, name.Text, _vm.Address);

       if (shootNumbers == null)
        {
            if (_vm.OneTimeShooting == "1")
            {
                await DisplayAlert("Błąd", "Brak ważnego odstrzału - wpis niemożliwy", "OK");
            }
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in shootNumbers)
            {
                string item_odst = item.nr_odst;
                sb.Append(item_odst + ",");
                no.Items.Add(item_odst);
            }

            if (no.Items.Count > 1)
            {
                no.Items.Add(sb.ToString().Remove(sb.Length - 1));
            }
        }

            busy = false;
    }
   
    /// <summary>
    /// Each check paints its field red and clears isValid, but the checks keep running, so all bad
    /// fields are marked in one pass. The spinner is hidden here only on failure. Otherwise
    /// SaveHunting hides it.
    /// </summary>
    private async void Save_Clicked(object sender, EventArgs e)
    {
        bool isValid = true;
        this.Spinner.IsVisible = true;

        //Walidacja imienia i nazwiska
        if (string.IsNullOrEmpty(name.Text))
        {
            name.BackgroundColor = Colors.Red;
            isValid = false;
        }
        else
        {
            name.BackgroundColor = (_vm.Theme.Equals("light")) ? Colors.White : Color.FromArgb("#414040");
        }

        //Walidacja numeru odstrzału dla pojedynczego polowania
        if (no.SelectedIndex < 0 && no.IsVisible)
        {
            no.BackgroundColor = Colors.Red;
            isValid = false;
        }
        else
        {
            no.BackgroundColor = Colors.White;
        }

        //Walidacja sztuk odstrzału dla wielosztukowego polowania
        if (string.IsNullOrEmpty(no2.Text) && no2.IsVisible)
        {
            no2.Placeholder = "brak";
            no2.PlaceholderColor = Colors.Red;
            isValid = false;
        }
        else
        {
            no2.PlaceholderColor = Colors.Gray;
        }

        //Walidacja danych SG
        if (_vm.Guards == "1" && _vm.IsAlertToggled)
        {
            if (string.IsNullOrEmpty(plate.Text))
            {
                plate.Placeholder = "Nie może być puste";
                plate.PlaceholderColor = Colors.Red;
                isValid = false;
            }
            else
            {
                plate.PlaceholderColor = Colors.Gray;
            }

            if (string.IsNullOrEmpty(mark.Text))
            {
                mark.Placeholder = "Nie może być puste";
                mark.PlaceholderColor = Colors.Red;
                isValid = false;
            }
            else
            {
                mark.PlaceholderColor = Colors.Gray;
            }

            if (string.IsNullOrEmpty(city.Text))
            {
                city.Placeholder = "Nie może być puste";
                city.PlaceholderColor = Colors.Red;
                isValid = false;
            }
            else
            {
                city.PlaceholderColor = Colors.Gray;
            }
        }

        // Date and hour fields count as invalid whenever their text color is red.
        if ((isValid) && (data_start.TextColor != Colors.Red) && (Hours1.TextColor != Colors.Red) && (data_end.TextColor != Colors.Red) && (Hours2.TextColor != Colors.Red))
        {
            await SaveHunting();
        }
        else
        {
            this.Spinner.IsVisible = false;
            await DisplayAlert("Nowy wpis", "Nie wszystkie wymagane pola zostały uzupełnione poprawnie.", "OK");
        }
    }
    private async Task SaveHunting()
    {
        try
        {
            var form = new NameValueCollection();
            form["method"] = "ZapiszPolowanie";

            form["start_pol"] = data_start.Text;
            form["end_pol"] = data_end.Text;

            form["login"] = _vm.Login;

            if(_vm.IsSurnameEditable == "1")
                form["imie_nazwisko"] = (name2.SelectedItem as Hunters).Name;
            else
                form["imie_nazwisko"] = name.Text;
            form["login"] = _vm.Login;

            form["godz_start"] = Hours1.Text;
            // Date and hour are joined with a space and parsed with DateTime.Parse under the
            // current culture. The result is converted to Unix time by DateTimeService. Text that
            // can't be parsed throws into the catch.
            form["str_start_pol"] = DateTimeService.ConvertToUnixTime(DateTime.Parse(data_start.Text + " " + Hours1.Text)).ToString();
            form["godz_end"] = Hours2.Text;
            form["str_end_pol"] = DateTimeService.ConvertToUnixTime(DateTime.Parse(data_end.Text + " " + Hours2.Text)).ToString();

            form["nr_obw"] = _vm.SelectedDistrict;
            form["nr_low"] = nr_low;
            form["dewizowe"] = hunt_ex.IsToggled ? "dewizowe" : string.Empty;

            // If the combined entry was chosen, the whole comma-separated list is sent as nr_odst.
            form["nr_odst"] = no.IsVisible ? no.Items[no.SelectedIndex].ToString() : no2.Text;
            form["info"] = comments.Text;
            form["nazwa_low_miejsce"] = name_hunting2.Text;
            form["miejsce_pol"] = another_info2.Text;
            // The notice flag is sent as "1" or "0". The mail address and vehicle fields are sent
            // only when the notice is on.
            form["powiadomsg"] = _vm.IsAlertToggled ? "1" : "0";
            form["powiadomienie_sg"] = _vm.IsAlertToggled ? mails.Text : string.Empty;
            if (_vm.IsAlertToggled)
            {
                form["nr_rejestracyjny"] = plate.Text;
                form["miejscowosc"] = city.Text;
                form["marka_pojazdu"] = mark.Text;
            }

            form["login"] = _vm.Login;

            var result = await App.ApiService.SaveHunting(form, _vm.Address);
            // The "pauza" preference holds seconds, and zero is used when it is absent. A
            // non-numeric value makes int.Parse throw into the catch.
            TimeSpan span = (Microsoft.Maui.Storage.Preferences.Default.ContainsKey("pauza")) ? TimeSpan.FromSeconds(int.Parse(Microsoft.Maui.Storage.Preferences.Default.Get("pauza", string.Empty))) : TimeSpan.FromSeconds(0);

            this.Spinner.IsVisible = false;
            // The API status string selects the message. Any status other than the three listed
            // gets the generic failure text.
            switch (result.status.ToString() as string)
            {
                case "Dublet":
                    await DisplayAlert("Nowy wpis", result.Info.ToString(), "OK");
                    break;
                case "Pauza":
                    // span.Minutes is only the minutes component of the pause. 90 seconds shows 1,
                    // while 3600 seconds shows 0 because that is a whole hour.
                    await DisplayAlert("Nowy wpis", result.Info.ToString() + span.Minutes + " minut.", "OK");
                    break;
                case "OK":
                    // The alert task is not awaited, and its ToString returns the task's type
                    // name, which never equals "True". So the page for Ewidencja is pushed
                    // straight away while the alert is still showing.
                    var alert = DisplayAlert("Nowy wpis", result.Info.ToString() + "Darz Bór!", "OK");
                    if (alert.ToString() != "True")
                    {
                        await Navigation.PushAsync(new Ewidencja(null));
                    }
                    break;
                default:
                    await DisplayAlert("Nowy wpis", "Nie można dodać polowania.\nSkontaktuj się z administratorem.", "OK");
                    break;

            }
        }

        catch
        {
            this.Spinner.IsVisible = false;
            await DisplayAlert("Nowy wpis", "Formularz jest nie poprawnie wypełniony\nlub nie można dodać nowego wpisu.", "OK");
        }

    }


    /// <summary>
    /// Pushes a new Wpis_Mapy page instead of popping this one. Returning true stops the default
    /// back navigation.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        Navigation.PushAsync(new Wpis_Mapy());

        return true;
    }

    /// <summary>
    /// Reads the view model's flag rather than e.Value to decide whether the guard fields are
    /// visible.
    /// </summary>
    private void alert_switch_Toggled(object sender, ToggledEventArgs e)
    {
        _vm.IsGuardsStackVisible = _vm.IsAlertToggled;
    }

    /// <summary>
    /// On focus, the suggestion list is reset to every hunter name.
    /// </summary>
    private void name_Focused(object sender, FocusEventArgs e)
    {
        List<string> hunters = new List<string>();
        foreach (var item in huntersCollection.ToList())
        {
            hunters.Add(item.Name);
        }
        name.ItemsSource = hunters;
    }

    /// <summary>
    /// Leaving the name box reloads the shoot numbers for the typed name, unless a fetch is already
    /// running.
    /// </summary>
    private async void name_Unfocused(object sender, FocusEventArgs e)
    {
        if (!busy)
        {
            await GetShoot();
        }
    }

    /// <summary>
    /// When OneTimeShooting is "0", nothing changes. Otherwise the picker is cleared, the chosen
    /// hunter's name is copied into name, and that hunter's shoot numbers are loaded.
    /// </summary>
    private async void Name2_SelectionChanged(object sender, EventArgs e)
    {
        if (_vm.OneTimeShooting == "0")
        {
            return;
        }
        no.Items.Clear();
        if (name2.SelectedItem == null)
            return;
        name.Text = (name2.SelectedItem as Hunters).Name;

        var shootNumbers = await App.ApiService.GetShootNumber(_vm.SelectedDistrict, name.Text, _vm.Address);

        if (shootNumbers == null)
        {
            if (_vm.OneTimeShooting == "1")
            {
                await DisplayAlert("Błąd", "Brak ważnego odstrzału - wpis niemożliwy", "OK");
            }
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in shootNumbers)
            {
                string item_odst = item.nr_odst;
                sb.Append(item_odst + ",");
                no.Items.Add(item_odst);
            }

            if (no.Items.Count > 1)
            {
                // Any exception while adding the combined entry is swallowed, which leaves only
                // the single numbers in the picker.
                try
                {
                    no.Items.Add(sb.ToString().Remove(sb.Length - 1));
                }
                catch
                {

                }
            }
        }
    }

    /// <summary>
    /// Only typing by the user filters the list. Hunters whose names contain name.Text, ignoring
    /// case, become the box's suggestions.
    /// </summary>
    private void AutoSuggestBox_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        AutoSuggestBox box = sender as AutoSuggestBox;
        if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
        {
            List<string> hunters = new List<string>();
            foreach (var item in huntersCollection.Where(x => x.Name.ToLower().Contains(name.Text.ToLower())).ToList())
            {
                hunters.Add(item.Name);
            }
            box.ItemsSource = hunters;
        }
    }

    /// <summary>
    /// Ignored while a fetch is running. Otherwise the chosen name is written into the box, and
    /// unfocusing it lets the unfocus handling load that hunter's shoot numbers.
    /// </summary>
    private void HunterNameAutoComplete_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
    {
        if (!busy)
        {
            name.Text = e.SelectedItem.ToString();
            name.Unfocus();
        }
    }

    /// <summary>
    /// When the name box gains focus, its text is cleared through the dispatcher. The clearing is
    /// therefore queued after the focus change rather than done inside the property notification.
    /// </summary>
    private void Name_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "IsFocused")
        {
            if (name.IsFocused)
            {
                Dispatcher.Dispatch(() => { name.Text = string.Empty; });
            }
        }

    }
}

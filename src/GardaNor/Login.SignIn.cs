/*
 * Handles the sign-in page: it loads the list of hunting districts for the typed club identifier,
 * logs the user in, and shows a password reminder dialog. Both network calls post form fields to
 * the same AndroidCross.php endpoint, built from the identifier. LoadDistricts fills the district
 * picker and sets busy_districts and districts_ident, which the identifier box's unfocus handler
 * checks before it starts another load. A successful LogIn writes the results to the local
 * settings database, the static session settings and Preferences, then replaces the main page with
 * the menu.
 */
using Elmevo.db;
using Elmevo.Models;
using Elmevo.ViewModels;
using GardaNor.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace GardaNor;

public partial class Login : ContentPage
{
	private async System.Threading.Tasks.Task LoadDistricts()
	{
		// Set before any await, so an unfocus of the identifier box during the request does not
		// start a second, overlapping load.
		busy_districts = true;
		// The identifier the picker is loaded for: leaving the identifier box unchanged does not reload it.
		districts_ident = strttolower.Text;
        // The picker stays disabled until the finally block has decided whether any districts
        // arrived.
        district.IsEnabled = false;
		try
		{
			// Cleared first, so a failed request leaves an empty list rather than the previous
			// identifier's districts.
			district.Items.Clear();
			using (WebClient wb = new WebClient())
			{
				var data = new System.Collections.Specialized.NameValueCollection();
				data["method"] = "PokazObwody";

                string combinedUrl = string.Empty;
                // "demo" or an empty identifier uses the portal root. Any other identifier, such
                // as "abc", becomes a path segment: the portal address followed by
                // "abc/AndroidCross.php?".
                if (strttolower.Text == "demo" || strttolower.Text == string.Empty)
                {
                    combinedUrl = Elmevo.Constants.Settings.HuntingPortalAddress + "AndroidCross.php?";
                }
                else
                {
                    combinedUrl = Elmevo.Constants.Settings.HuntingPortalAddress + strttolower.Text + "/AndroidCross.php?";
                }
                var uri = new Uri(combinedUrl);
                var response = await wb.UploadValuesTaskAsync(uri, "POST", data);
                string responseInString = Encoding.UTF8.GetString(response);


                // Parsed as dynamic, so the missing-field checks happen only at run time. A
                // response that is not JSON throws and lands in the catch below.
                dynamic api_obj = JObject.Parse(responseInString);
				if(api_obj.status == "OK")
				{
					// Each element of "obwody" adds its nr_obw string to the picker, in the order
					// the server sent them.
					foreach(var district in api_obj.obwody)
					{
						string item = district.nr_obw;
						this.district.Items.Add(item);
					}
					this.district.SelectedIndex = 0;
				}
				else await DisplayAlert("Błąd - 0001", "Niepowodzenie autoryzacji lub błąd API", "OK");
			}
		}
		catch(Exception e)
		{
			// A network or parse error is only logged. The finally block still runs and, with no
			// items, leaves the picker disabled.
			Console.WriteLine(e.Message);
		}
		finally
		{
			// Any exception in here is swallowed. For example, selecting a last_district that is
			// not in the new list must not escape a handler that is awaited from an async void.
			try
			{
				// Restores the district from the previous session when one is known; otherwise the
				// first entry is selected.
				if (last_district != string.Empty)
				{
					district.SelectedItem = last_district;
				}
				else
				{
					district.SelectedIndex = 0;
				}

				busy_districts = false;

				// An empty list keeps the picker disabled, so Login_Clicked sees SelectedIndex
				// below 0 and refuses to log in.
				if (district.Items.Count < 1)
				{
					district.Title = "Brak obwodu";
                    district.IsEnabled = false;
                }
                else
                {
                    district.Title = "Wybierz obwód"; 
                    district.IsEnabled = true;
                }
			}
			catch { }
		}
    }

    //hashez hasla do md5
    public string CalculateMD5Hash(string input)
    {
        // step 1, calculate MD5 hash from input
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        // ASCII encoding turns any character outside ASCII into '?' before hashing, so two such
        // passwords of equal length can give the same hash.
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, giving a 32-character string for the
            // 16-byte MD5 digest.
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    private void Download_Clicked(object sender, EventArgs e)
	{
		// Every platform other than Android opens the second store page. The launch is not
		// awaited, so the handler returns at once.
		if(DeviceInfo.Platform == DevicePlatform.Android)
		{
            Launcher.OpenAsync("https://play.google.com/store/apps/details?id=com.Elmevo&hl=pl");
        }
		else
        {
            Launcher.OpenAsync("https://apps.apple.com/us/app/elmevo/id1338904448");
        }
    }


    private void PassReminder(object sender, EventArgs e)
    {
        // The reminder panel and the shadow overlay are shown and hidden together.
        passReminder.IsVisible = true;
        OverlayShadow.IsVisible = true;
    }

    private void CancelRem(object sender, EventArgs e)
    {
        passReminder.IsVisible = false;
        OverlayShadow.IsVisible = false;
    }


    private async void RemindAction(object sender, EventArgs e)
    {
        // All three fields must be non-empty before the request is sent. Each one is trimmed only
        // when it is passed on.
        if (string.IsNullOrEmpty(imie.Text) || string.IsNullOrEmpty(nazwisko.Text) || string.IsNullOrEmpty(email.Text))
        {
            await DisplayAlert("Alert", "Uzupełnij wszystkie pola", "OK");            
        }
        else
        {
            // The identifier is always used as a path segment here, unlike LoadDistricts and
            // Offline_Clicked, which send "demo" and empty to the root endpoint.
            bool isPassChange = await App.ApiService.LostPass(imie.Text?.Trim(), nazwisko.Text?.Trim(), email.Text?.Trim(), Elmevo.Constants.Settings.HuntingPortalAddress + strttolower.Text + "/AndroidCross.php?");

            await DisplayAlert("Uwaga!", isPassChange ? "Hasło zostało wysłane na wskazany adres email." : $"Wystąpił błąd. Możliwe przyczyny: \n- brak wpisanego identyfikatora \n- podany email nie jest poprawny \n- brak wpisanego adresu email do bazy w ELMEVO", "OK");

            // On failure the dialog stays open, so the user can correct the fields and try again.
            if (isPassChange)
            {
                OverlayShadow.IsVisible = false;
                passReminder.IsVisible = false;
            }
        }
    }

    private async void Login_Clicked(object sender, EventArgs e)
	{
		// Counts the missing fields. A field counts as missing only when its Text is null, because
		// Equals then throws and the catch marks the placeholder red.
		int error = 0;
		try
		{
            if (login.Text.Equals(string.Empty))
			{

            }
		}
		catch
		{
			login.Placeholder = "Nie może być puste";
			login.PlaceholderColor = Colors.Red;
			error++;
		}
		try
		{
            if (password.Text.Equals(string.Empty))
			{

            }
		}
		catch
		{
			password.Placeholder = "Nie może być puste";
			password.PlaceholderColor = Colors.Red;
			error++;
		}

		// LogIn also needs a selected district. SelectedIndex is below 0 when the picker is empty.
		if(error == 0 && district.SelectedIndex >= 0) await LogIn();
		else await DisplayAlert("Logowanie", "Proszę wybrać obwód i/lub uzupełnić wszystkie pola.", "OK");


    }

    /// <summary>
    /// Logs in at the club's API (method Zaloguj) with the MD5 of the password. On success the
    /// settings row, the session settings and the preferences are filled and the menu opens.
    /// </summary>
    private async System.Threading.Tasks.Task LogIn()
    {
        // The spinner is turned off on every exit path: on a rejected status, on an exception and
        // just before navigating.
        IsSpinnerVisible = true;
        try
        {
            using (WebClient wb = new WebClient())
            {
                string combinedUrl = string.Empty;
                if (strttolower.Text == "demo" || strttolower.Text == string.Empty)
                {
                    combinedUrl = Elmevo.Constants.Settings.HuntingPortalAddress + "AndroidCross.php?";
                }
                else
                {
                    combinedUrl = Elmevo.Constants.Settings.HuntingPortalAddress + strttolower.Text + "/AndroidCross.php?";
                }

                var data = new System.Collections.Specialized.NameValueCollection();
                data["method"] = "Zaloguj";
                data["login"] = login.Text;
                // Only the MD5 hex of the password is sent. The plain text is stored locally, and
                // only when "remember me" is on.
                data["haslo"] = CalculateMD5Hash(password.Text);
                // selected_district is sent both as the login scope and later as the district
                // stored for the session.
                data["nr_obw"] = selected_district;

                var response = await wb.UploadValuesTaskAsync(new Uri(combinedUrl), "POST", data);
                JObject api_obj = JObject.Parse(Encoding.UTF8.GetString(response));
                // For a non-OK status, the server's "Info" text is shown when it has one,
                // otherwise the generic message.
                if ((string)api_obj["status"] != "OK")
                {
                    IsSpinnerVisible = false;
                    await DisplayAlert("Błąd - 0001", (string)api_obj["Info"] ?? "Niepowodzenie autoryzacji lub błąd API", "OK");
                    return;
                }
                // Only the first entry of "tab" is read. A missing or empty array throws here and
                // ends in the generic error alert.
                JObject user = (JObject)api_obj["tab"][0];

                // An empty theme is saved as "light", so the row and the session never hold an
                // empty theme.
                if (theme == string.Empty) theme = "light";
                // Row "1" keeps its configuration fields; the password is kept only with "Zapamiętaj mnie".
                Settings row = db_settings.Find<Settings>("1") ?? new Settings { ID = "1" };
                row.LOGIN = login.Text;
                row.PASSWORD = rememberMe.IsToggled ? password.Text : string.Empty;
                row.THEME = theme;
                row.ADDRESS = strttolower.Text;
                row.DISTRICTS = selected_district;
                row.LAST_DISTRICT = selected_district;
                row.WPIS = (string)user["WPIS"];
                row.WPIS_OLD = (string)user["WPIS_OLD"];
                row.WPIS_NEW = (string)user["WPIS_NEW"];
                row.PLAN = (string)user["PLAN"];
                row.ODSTRZALY_JEDNOZNACZNE = (string)user["ODSTRZALY_JEDNOZNACZNE"];
                row.STRAZ_GRANICZNA = (string)user["STRAZ_GRANICZNA"];
                row.POWIADOM_LOWCZEGO = (string)user["POWIADOM_LOWCZEGO"];
                row.NAZWISKO_SZTYWNE = (string)user["NAZWISKO_SZTYWNE"];
                row.CZAS_ZMIANY = (string)user["CZAS_ZMIANY"];
                row.DOKLADNA_GODZINA = (string)user["DOKLADNA_GODZINA"];
                row.SMS = (string)user["SMS"];
                row.ShowFinancialInfo = (string)user["ShowFinancialInfo"];
                row.BlokujCzasPoPolowaniu = (string)user["BlokujCzasPoPolowaniu"];
                // InsertOrReplace on ID "1" keeps a single settings row, however many times the
                // user logs in.
                db_settings.InsertOrReplace(row);

                // The identifier is offered by the autocomplete on the next start.
                if (db_settings.Table<Identyfikator>().Where(i => i.Ident == strttolower.Text).Count() == 0)
                {
                    db_settings.Insert(new Identyfikator { Ident = strttolower.Text });
                }

                // The full endpoint URL, not the identifier, becomes the session address that
                // later API calls use.
                Elmevo.Constants.Settings.Address = combinedUrl;
                Elmevo.Constants.Settings.Login = login.Text;
                Elmevo.Constants.Settings.Identyfikator = strttolower.Text;
                Elmevo.Constants.Settings.Theme = theme;
                Elmevo.Constants.Settings.Districts = selected_district;
                Elmevo.Constants.Settings.IDUzytkownika = (string)user["id_uzyt"];
                Elmevo.Constants.Settings.TypCzlonka = (string)user["typ_czlonka"];
                Elmevo.Constants.Settings.Zarzad = (string)user["zarzad"];
                Elmevo.Constants.Settings.Wpis = row.WPIS;
                Elmevo.Constants.Settings.WpisOld = row.WPIS_OLD;
                Elmevo.Constants.Settings.WpisNew = row.WPIS_NEW;
                Elmevo.Constants.Settings.Plan = row.PLAN;
                Elmevo.Constants.Settings.OdstrzałyJednoznaczne = row.ODSTRZALY_JEDNOZNACZNE;
                Elmevo.Constants.Settings.StrazGraniczna = row.STRAZ_GRANICZNA;
                Elmevo.Constants.Settings.PowiadomLowczego = row.POWIADOM_LOWCZEGO;
                Elmevo.Constants.Settings.NazwiskoSztywne = row.NAZWISKO_SZTYWNE;
                Elmevo.Constants.Settings.CzasZmiany = row.CZAS_ZMIANY;
                Elmevo.Constants.Settings.DokladnaGodzina = row.DOKLADNA_GODZINA;
                Elmevo.Constants.Settings.SMS = row.SMS;
                Elmevo.Constants.Settings.ShowFinancialInfo = row.ShowFinancialInfo;
                Elmevo.Constants.Settings.BlokujCzasPoPolowaniu = row.BlokujCzasPoPolowaniu;
                Elmevo.Constants.Settings.PokazUrodziny = (string)user["PokazUrodziny"];
                Elmevo.Constants.Settings.KontoKola = (string)user["KontoKola"];
                Elmevo.Constants.Settings.DniDoZbiorowki = (string)user["DniDoZbiorowki"];
                Elmevo.Constants.Settings.InformujOZajetymLowisku = (string)user["InformujOZajetymLowisku"];
                Elmevo.Constants.Settings.ZipodEmail = (string)user["ZipodEmail"];
                // These four flags count as true only when the field is exactly "1". Any other
                // value, or a missing field, gives false.
                Elmevo.Constants.Settings.EdycjaWpisu = (string)user["EdycjaWpisu"] == "1";
                Elmevo.Constants.Settings.DodatkoweInfoDziki = (string)user["DodatkoweInfoDziki"] == "1";
                Elmevo.Constants.Settings.SendZipod = (string)user["SendZipod"] == "1";
                Elmevo.Constants.Settings.SzkodyLowieckieDodawanie = (string)user["SzkodyLowieckieDodawanie"] == "1";
                // The whole user object is deserialized again to read its ad list.
                Elmevo.Constants.Settings.ReklamyTest = user.ToObject<Elmevo.Constants.ReklamaRoot>().Reklamy;
                // Awaited before leaving the page, so the menu opens already knowing whether there
                // are new messages.
                Elmevo.Constants.Settings.IsNewMessage = await App.ApiService.IsNewMessage(login.Text, selected_district, combinedUrl);

                Preferences.Default.Set("address", combinedUrl);
                Preferences.Default.Set("district", selected_district);
                Preferences.Default.Set("huntingClubAcrronym", strttolower.Text);
                Preferences.Default.Set("pauza", (string)user["pauza"]);
                Preferences.Default.Set("login", login.Text);
                // Records the identifier of this successful login in the page's used_address
                // field.
                used_address = strttolower.Text;

                AccidentDetectionViewModel.CleanUp();
                IsSpinnerVisible = false;
                // Replacing MainPage discards this page, so all session state must be set before
                // this line.
                Application.Current.MainPage = new MenuPage();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            IsSpinnerVisible = false;
            await DisplayAlert("Błąd - 0001", "Niepowodzenie autoryzacji lub błąd API", "OK");
        }
    }


    private async void More_Clicked(object sender, EventArgs e)
    {
		// Toggles the options list, and makes sure the list it depends on is visible.
		listView2.IsVisible = !listView2.IsVisible;
		listView.IsVisible = true;
        OnPropertyChanged("More_Clicked");
    }

	private void ListView_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
	{
        listView2.IsVisible = false;
        // Items are matched by their displayed text, so renaming a menu entry in the list data
        // silently disables its action.
        if (listView.SelectedItem.ToString() == "Jasna kompozycja")
        {
            Light_Theme_Clicked(sender, e);
        }
        else if(listView.SelectedItem.ToString() == "Ciemna kompozycja")
        {
            Dark_Theme_Clicked(sender, e);
        }
        else if(listView.SelectedItem.ToString() == "Zmień identyfikator")
        {
            Ident_Clicked(sender, e);
        }
        else if(listView.SelectedItem.ToString() == "Regulamin")
        {
            Regulations_Clicked(sender, e);
        }
        else if(listView.SelectedItem.ToString() == "Odśwież obwody")
        {
            Refresh_Clicked(sender, e);
        }
        else if(listView.SelectedItem.ToString() == "Tryb offline")
        {
            Offline_Clicked(sender, e);
        }
        else if (listView.SelectedItem.ToString() == "O programie...")
        {
            About_Clicked(sender, e);
        }
        // -1 matches none of the texts, so if the handler runs for that value it only hides
        // listView2.
        listView.SelectedItem = -1;
    }

    private async void Strttolower_Focused(object sender, FocusEventArgs e)
    {
        // The suggestions are rebuilt from identCollection on every focus, so the list follows
        // that collection's current contents.
        List<string> list = new List<string>();
        foreach (Identyfikator d in identCollection)
        {
            list.Add(d.Ident);

        }

        strttolower.ItemsSource = list;
    }

    private async void Strttolower_Unfocused(object sender, FocusEventArgs e)
    {
        // The district picker is reloaded for an identifier just typed or chosen.
        if (busy_districts.Equals(false) && strttolower.Text != districts_ident)
        {
            // Awaited inside an async void handler, so any exception that LoadDistricts does not
            // catch would not reach the caller.
            await LoadDistricts();
        }
    }
}

using CommunityToolkit.Maui.Core;
using Elmevo.DataAccess.Requests;
using Elmevo.db;
using Elmevo.Models;
using Elmevo.ViewModels;
using GardaNor.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Mopups.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace GardaNor;

public partial class Login : ContentPage
{
	/// <summary>
	/// Reloads the district picker from the club's API. busy_districts stays true until the finally
	/// block, so Refresh_Clicked never starts a second load while one is running.
	/// </summary>
	private async System.Threading.Tasks.Task Districts()
	{
		busy_districts = true;
        district.IsEnabled = false;
		try
		{
			district.Items.Clear();
			using (WebClient wb = new WebClient())
			{
				var data = new System.Collections.Specialized.NameValueCollection();
				data["method"] = "PokazObwody";

                string combinedUrl = string.Empty;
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
                string responseInString = string.Empty;
                responseInString = Encoding.UTF8.GetString(response);


                dynamic api_obj = JObject.Parse(responseInString);
				if(api_obj.status == "OK")
				{
					// Only nr_obw of each entry is kept, so the picker holds bare district numbers
					// as strings.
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
			// Network, parse and missing-field errors all end here with no alert; only a non-OK
			// status is shown to the user.
			Console.WriteLine(e.Message);
		}
		finally
		{
			try
			{
				// A remembered district takes precedence over index 0. If it is not among the
				// loaded items, the picker keeps whatever selection it had.
				if (last_district != string.Empty)
				{
					district.SelectedItem = last_district;
				}
				else
				{
					district.SelectedIndex = 0;
				}

				// Cleared inside the inner try, so an exception thrown above this line leaves
				// busy_districts true and blocks later refreshes.
				busy_districts = false;

				// An empty list keeps the picker disabled, so Button_Clicked sees SelectedIndex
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
        // ASCII encoding turns every non-ASCII character into '?', so passwords containing Polish
        // letters hash as if those letters were '?'.
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // "x2" gives two lowercase hex digits per byte, so the 16-byte digest becomes a
            // 32-character string.
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    private void Download_Clicked(object sender, EventArgs e)
	{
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
        if (string.IsNullOrEmpty(imie.Text) || string.IsNullOrEmpty(nazwisko.Text) || string.IsNullOrEmpty(email.Text))
        {
            await DisplayAlert("Alert", "Uzupełnij wszystkie pola", "OK");            
        }
        else
        {
            // The identifier is always used as a path segment here, unlike Districts and
            // Offline_Clicked, which send "demo" and empty to the root endpoint.
            bool isPassChange = await App.ApiService.LostPass(imie.Text?.Trim(), nazwisko.Text?.Trim(), email.Text?.Trim(), Elmevo.Constants.Settings.HuntingPortalAddress + strttolower.Text + "/AndroidCross.php?");

            await DisplayAlert("Uwaga!", isPassChange ? "Hasło zostało wysłane na wskazany adres email." : $"Wystąpił błąd. Możliwe przyczyny: \n- brak wpisanego identyfikatora \n- podany email nie jest poprawny \n- brak wpisanego adresu email do bazy w ELMEVO", "OK");

            // The recovery panel stays open on failure so the user can correct the fields.
            if (isPassChange)
            {
                OverlayShadow.IsVisible = false;
                passReminder.IsVisible = false;
            }
        }
    }

    private async void Button_Clicked(object sender, EventArgs e)
	{
		int error = 0;
		try
		{
            // Text is only null when nothing was typed, so the exception from Equals is what marks
            // the field as empty. An empty string passes this check and counts as no error.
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

		// A negative SelectedIndex means no district was loaded or chosen.
		if(error == 0 && district.SelectedIndex >= 0) await Log();
		else await DisplayAlert("Logowanie", "Proszę wybrać obwód i/lub uzupełnić wszystkie pola.", "OK");


    }


    private void Light_Theme_Clicked(object sender, EventArgs e)
    {
        // Resources is replaced with a new dictionary instead of being edited, so only these five
        // keys exist on the page after switching theme.
        ResourceDictionary rd = new ResourceDictionary();
        rd.Add("backgroundColor", Color.FromArgb("#ffffff"));
        rd.Add("textColor", Color.FromArgb("#000000"));
        rd.Add("backgroundTextColor", Color.FromArgb("#ffffff"));
        rd.Add("placeholder", Colors.Black );
        rd.Add("line", Colors.DarkGray);
        Resources = rd;
        SetLogoSource(true);
        strttolower.BackgroundColor = Color.FromArgb("#ffffff");
        theme = "light";
    }

    private void Dark_Theme_Clicked(object sender, EventArgs e)
    {
        ResourceDictionary rd = new ResourceDictionary();
        rd.Add("backgroundColor", Color.FromArgb("#414040"));
        rd.Add("textColor", Color.FromArgb("#ffffff"));
        rd.Add("backgroundTextColor", Color.FromArgb("#3f3f3f"));
        rd.Add("placeholder", Colors.White);
        rd.Add("line", Colors.Black);
        Resources = rd;
        theme = "dark";
        SetLogoSource(false);
        strttolower.BackgroundColor = Color.FromArgb("#414040");

    }

    private void Ident_Clicked(object sender, EventArgs e)
    {
        strttolower.IsVisible = true;
        districtLine.IsVisible = true;
        if (!controlGrid.Children.Contains(rememberStack))
        {
            // Guarded by the Contains check because adding the same view to the grid a second time
            // is not allowed.
            controlGrid.Add(rememberStack, 0, 1);
        }
    }

    private async void Refresh_Clicked(object sender, EventArgs e)
	{
		if(busy_districts.Equals(false))
		{
			await Districts();
		}
	}

	private async void Offline_Clicked(object sender, EventArgs e)
	{
		int error = 0;
		try
		{
			// Unlike Button_Clicked, an empty string also counts as an error here. The password is
			// not checked at all, since this path only opens the menu offline.
			if (login.Text.Equals(string.Empty)) error++;
		}
		catch
		{
            login.Placeholder = "Nie może być puste";
            login.PlaceholderColor = Colors.Red;
            error++;
		}
		if (error == 0)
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

            // Defaults to light when neither theme option was chosen.
            if (theme == string.Empty) theme = "light";
            // These preferences give the menu its district, endpoint and club identifier when no
            // online login has happened.
            Preferences.Default.Set("district", selected_district);
            Preferences.Default.Set("address", combinedUrl);
            Preferences.Default.Set("huntingClubAcrronym", strttolower.Text);
            AccidentDetectionViewModel.CleanUp();
            // Replacing MainPage drops the login page from navigation, so Back does not return to
            // it.
            Application.Current.MainPage = new MenuPage();
            
        }
		else await DisplayAlert("Logowanie", "Proszę wpisać login.", "OK");
	}

    private async void About_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new Author());
    }

    private async void More_Clicked(object sender, EventArgs e)
    {
		listView2.IsVisible = !listView2.IsVisible;
		listView.IsVisible = true;
        OnPropertyChanged("More_Clicked");
    }

	private void ListView_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
	{
        listView2.IsVisible = false;
        // Dispatch compares the displayed menu text, so renaming a menu item breaks its action.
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
            Ti6_Clicked(sender, e);
        }
        else if(listView.SelectedItem.ToString() == "Odśwież obwody")
        {
            // These async void handlers run without being awaited; their alerts and errors happen
            // after this method has returned.
            Refresh_Clicked(sender, e);
        }
        else if(listView.SelectedItem.ToString() == "Tryb Offline")
        {
            Offline_Clicked(sender, e);
        }
        else if (listView.SelectedItem.ToString() == "O programie...")
        {
            About_Clicked(sender, e);
        }
        // Resets the selection so choosing the same item again raises ItemSelected again, and the
        // handler runs a second time for that reset.
        listView.SelectedItem = -1;
    }

    private async void Strttolower_Focused(object sender, FocusEventArgs e)
    {
        List<string> list = new List<string>();
        // The suggestion list is rebuilt from identCollection each time the field gains focus.
        foreach (Identyfikator d in identCollection)
        {
            list.Add(d.Ident);

        }

        strttolower.ItemsSource = list;
    }
}

/*
 * Enables the Accept button only while the permiss switch is on. Accepting either replaces this
 * page with Nowy_Wpis_Mapy, built from the page's stored fields, or goes back. Declining clears
 * the name1 preference and goes back.
 */
using Microsoft.Maui.Devices.Sensors;
using Elmevo.db;

namespace GardaNor;

public partial class Permissions : ContentPage
{
	private void permiss_Toggled(object sender, ToggledEventArgs e)
	{
        if (permiss.IsToggled)
		{
			Accept.IsEnabled = true;
        }
		else
		{
            Accept.IsEnabled = false;
        }
	}

	private async void Accept_Clicked(object sender, EventArgs e)
	{
		var addmapa = new New_Map
		{
			Name1 = name1,
			Name2 = name2,
			DateStart = dateStart,
			HourStart = hoursStart,
			HourEnd = hoursEnd,
			DateEnd = dateEnd
		};

        if (page == "mapy")
		{
			await Navigation.PushAsync(new Nowy_Wpis_Mapy(addmapa));
            // Removing this page after the push means Back from Nowy_Wpis_Mapy skips this page.
            Navigation.RemovePage(this);
        }
		else
		{
			await Navigation.PopAsync();
        }

    }

	private async void Decline_Clicked(object sender, EventArgs e)
	{
        // Setting name1 to null runs before the pop, so the preference is already cleared when the
        // previous page reappears.
        Preferences.Default.Set<string>("name1", null);
        await Navigation.PopAsync();
    }
}

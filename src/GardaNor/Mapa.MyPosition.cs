/*
 * Handles the map screen's taps, pickers and buttons. Two point-adding handlers share one flow:
 * get a location fix through MojaPozycja, drop a pin, append a matching Polylines entry to poly,
 * then raise count_points_route and refill the name field. Both handlers share that counter, so
 * numbering runs across route and marker points. Other handlers show a polygon's tag, reload ident
 * points, go back to the menu and hide the weather view.
 */
using Elmevo.db;
using Maui.GoogleMaps;

namespace GardaNor;


public partial class Mapa : Elmevo.FilterableMap
{
    private string CurrentPolygon { get; set; }

    void Polygon_Clicked(object sender, EventArgs e)
    {
        var polygon = sender as Maui.GoogleMaps.Polygon;
        // The polygon's Tag becomes the alert text, under a fixed title.
        DisplayAlert("Obwód", polygon.Tag.ToString(), "OK");
    }

    private async void ident_points_picker_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // my_poly is emptied before the picked entry is loaded, and any exception here, such
            // as from a SelectedIndex of -1, is swallowed by the empty catch.
            my_poly.Clear();
            await ShowIdentPoints(ident_points_picker.Items[ident_points_picker.SelectedIndex]);
        }
        catch
        {
        }

    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true stops the default back handling, and the whole main page is replaced by a
        // new MenuPage.
        Application.Current.MainPage = new Views.MenuPage();
        return true; // Do not close the application
    }

    // Waits at most one second for a location fix; without one the user is told and null is returned.
    async Task<GeolocatorPlugin.Abstractions.Position> MojaPozycja()
    {
        try
        {
            var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(1));
            if (position != null)
                return position;
        }
        catch { }
        // A null fix and a thrown exception both end up at this alert.
        await DisplayAlert("Lokalizacja", "Nie można pobrać lokalizacji!", "OK");
        return null;
    }

    async void next_pointmy1_Clicked(System.Object sender, System.EventArgs e)
    {
        var ypin = new Maui.GoogleMaps.Pin();

        // Without a location fix the user is told and nothing is added.
        var position = await MojaPozycja();
        if (position == null)
            return;
        ypin.Position = new Maui.GoogleMaps.Position(position.Latitude, position.Longitude);

        // Of these three separate checks at most one can match, and any other type keeps the
        // default pin icon.
        if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Zestrzał")
        {
            ypin.Icon = BitmapDescriptorFactory.FromBundle("zestrzal48");

        }
        if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Postrzałek")
        {
            ypin.Icon = BitmapDescriptorFactory.FromBundle("postrzalek48");

        }
        if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Urządzenie")
        {
            ypin.Icon = BitmapDescriptorFactory.FromBundle("marker1_green48");

        }
        ypin.Label = write_name_point1.Text;

        map.Pins.Add(ypin);

        // The Polylines entry stores the same coordinates, name and type as the pin.
        poly.Add(new Polylines { Latitude = position.Latitude, Longitude = position.Longitude, Name = write_name_point1.Text, Type = write_type_point1.Items[write_type_point1.SelectedIndex].ToString() });

        // If the counter is n before the tap, the name field then reads "Punkt nr. n+1".
        count_points_route++;
        // Auto-numbering goes on after a custom name too, so the next default name is the next
        // "Punkt nr." one.
        if (write_name_point1.Text.Contains("Punkt"))
        {
            write_name_point1.Text = "Punkt nr. " + count_points_route;

        }
        else
        {
            write_name_point1.Text = "Punkt nr. " + count_points_route;
        }

    }
    /// <summary>
    /// Follows the same flow as the marker handler, with a fixed road icon and the name_point and
    /// type_point fields as input.
    /// </summary>
    async void next_pointmy_route_Clicked(System.Object sender, System.EventArgs e)
    {
        var ypin = new Maui.GoogleMaps.Pin();

        var position = await MojaPozycja();
        if (position == null)
            return;
        ypin.Position = new Maui.GoogleMaps.Position(position.Latitude, position.Longitude);

        ypin.Icon = BitmapDescriptorFactory.FromBundle("road48");

        ypin.Label = name_point.Text;
        map.Pins.Add(ypin);

        poly.Add(new Polylines { Latitude = position.Latitude, Longitude = position.Longitude, Name = name_point.Text, Type = type_point.Items[type_point.SelectedIndex].ToString() });
        count_points_route++;

        if (name_point.Text.Contains("Punkt"))
        {
            name_point.Text = "Punkt nr. " + count_points_route;
        }
        else
        {
            name_point.Text = "Punkt nr. " + count_points_route;
        }
    }
    void hide_weather_Clicked(System.Object sender, System.EventArgs e)
    {
        // The button text changes only on Android, but the list is updated on every platform.
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            WeatherBtn.Text = "Pokaż pogodę";
        }
        // A new list with the label swapped becomes the ItemsSource, and list itself is left
        // unchanged.
        List<string> newData = list.Select(s => s.Replace("Schowaj pogodę", "Pokaż pogodę")).ToList();

        listView.ItemsSource = newData;
        weather.IsVisible = false;
    }
}

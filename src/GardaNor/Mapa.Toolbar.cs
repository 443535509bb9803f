/*
 * Click handlers for the map page's toolbar, each toggling a panel or a layer of map objects and
 * using the button's current text as its on/off state. Layers are told apart by markers on the
 * objects themselves: pin Type (SearchResult for group positions, Generic for own points, Place
 * for public points), polyline colour (blue for own paths, red for public ones) and the word
 * "Obwód" in a pin's Address for districts. Starting a point or a path shares the
 * count_points_route counter and the poly buffer, while sharing and weather read the lat and lng
 * fields.
 */
using Maui.GoogleMaps;
using Elmevo.Weather;
using Elmevo.Moon;

namespace GardaNor;

public partial class Mapa : Elmevo.FilterableMap
{
    /// <summary>
    /// Only flips the list panel's visibility; nothing is awaited despite the async signature.
    /// </summary>
    async void more_Clicked(object sender, EventArgs e)
    {
        listViewStack.IsVisible = !listViewStack.IsVisible;
    }

    private void Add_PointsBtnClicked(object sender, EventArgs e)
    {
        // Restarts point entry: the panel opens, the counter goes back to 1 and the poly buffer is
        // emptied, so both labels read "Punkt nr. 1".
        points_view.IsVisible = true;
        count_points_route = 1;
        poly.Clear();
        name_point1.Text = "Punkt nr. " + count_points_route;
        write_name_point1.Text = "Punkt nr. " + count_points_route;
    }

    async void Share_PointBtnClicked(object sender, EventArgs e)
    {
        if (lat != string.Empty)
        {
            // If the device cannot compose an SMS, the handler silently does nothing and shows no
            // alert.
            if (Microsoft.Maui.ApplicationModel.Communication.Sms.Default.IsComposeSupported)
            {
                string link_text = "https://maps.google.com/maps?q=" + lat + "," + lng;
                // The link is the message body and the recipient is left empty, so the user picks
                // one in the SMS app.
                SmsMessage message = new SmsMessage(link_text, "");
                await Microsoft.Maui.ApplicationModel.Communication.Sms.Default.ComposeAsync(message);
            }
        }
        else {
            await DisplayAlert("Mapa", "Brak ostatniego położenia.", "OK");
        }
    }

    async void Show_DistrictBtnClicked(object sender, EventArgs e)
    {
        // The offline branch acts only when a "jsonPoints" preference exists, and otherwise does
        // nothing at all; the online branch needs no saved data.
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            if (Preferences.Default.ContainsKey("jsonPoints"))
            {
                if (Show_DistrictBtn.Text == "Pokaż obwód")
                {
                    if (DeviceInfo.Platform == DevicePlatform.Android) Show_DistrictBtn.Text = "Schowaj obwód";
                    // The label flips before the districts are loaded, so it already reads "hide"
                    // while Add_ObjectsAsync is still running.
                    await Add_ObjectsAsync();
                }
                else
                {
                    if (DeviceInfo.Platform == DevicePlatform.Android) Show_DistrictBtn.Text = "Pokaż obwód";
                    // ToList takes a copy, so pins can be removed from map.Pins without changing
                    // the collection being enumerated.
                    foreach (Pin pin in map.Pins.ToList())
                    {
                        // District pins are recognised only by "Obwód" in their Address. A pin of
                        // another category with that word would be removed too; pins with no
                        // Address (public points) are skipped, as in the online branch.
                        if (pin.Address != null && pin.Address.Contains("Obwód"))
                        {
                            map.Pins.Remove(pin);
                        }
                    }
                    // Removes every polygon on the map, not only ones tied to district pins.
                    map.Polygons.Clear();
                }
            }
        }
        else
        {
            if (Show_DistrictBtn.Text == "Pokaż obwód")
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) Show_DistrictBtn.Text = "Schowaj obwód";
                await Add_ObjectsAsync();
            }
            else
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) Show_DistrictBtn.Text = "Pokaż obwód";
                // Guards against an empty or null pin list and null pins before the same "Obwód"
                // match as the offline branch.
                if (map.Pins != null && map.Pins.Count > 0)
                {
                    foreach (Pin pin in map.Pins.ToList())
                    {
                        if (pin != null && pin.Address != null)
                        {
                            if (pin.Address.Contains("Obwód"))
                            {
                                map.Pins.Remove(pin);
                            }
                        }
                    }
                }
                // As offline, all polygons are cleared regardless of what drew them.
                map.Polygons.Clear();
            }
        }
    }

    async void Show_Group_PositionBtnClicked(object sender, EventArgs e)
    {
        // Group positions work only online, and offline the user gets an alert instead of a
        // toggle.
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            if (Show_Group_PositionBtn.Text == "Pokaż pozycję grupy")
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) Show_Group_PositionBtn.Text = "Przestań pokazywać pozycję grupy";
                // The flag is set before Groups is awaited and cleared when hiding, so it mirrors
                // whether group positions are switched on.
                check_position_group = true;
                await Groups();
            }
            else
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) Show_Group_PositionBtn.Text = "Pokaż pozycję grupy";
                check_position_group = false;
                // Group markers are found by PinType.SearchResult alone, so any other pin of that
                // type is removed as well.
                foreach (Pin pin in map.Pins.ToList())
                {
                    if (pin.Type == PinType.SearchResult)
                    {
                        map.Pins.Remove(pin);
                    }
                }
            }
        }
        else {
            await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
        }
    }

    async void My_PointsBtnClicked(object sender, EventArgs e)
    {
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            if (My_PointsBtn.Text == "Pokaż moje punkty/ścieżki")
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) My_PointsBtn.Text = "Schowaj moje punkty/ścieżki";
                // The panel is shown only after AddMyPoints finishes, so it appears with the
                // points already on the map.
                await AddMyPoints();
                my_view.IsVisible = true;
            }
            else
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) My_PointsBtn.Text = "Pokaż moje punkty/ścieżki";
                my_view.IsVisible = false;
                // Each removal loop has its own empty catch, so a failure while removing polylines
                // still lets the pin loop run.
                try
                {
                    foreach (Polyline s in map.Polylines.ToList())
                    {
                        // Own paths are recognised by their blue stroke, so any blue polyline on
                        // the map goes with them.
                        if (s.StrokeColor == Colors.Blue)
                        {
                            map.Polylines.Remove(s);
                        }
                    }
                }
                catch { };
                try
                {
                    foreach (Pin p in map.Pins.ToList())
                    {
                        // Own points are the Generic pins, and every pin of that type is removed.
                        if (p.Type == PinType.Generic)
                        {
                            map.Pins.Remove(p);
                        }
                    }
                }
                catch { };
            }
        }
        else {
            await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
        }
    }

    async void Public_PointsBtnClicked(object sender, EventArgs e)
    {
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            if (Public_PointsBtn.Text == "Pokaż publiczne punkty/ścieżki")
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) Public_PointsBtn.Text = "Schowaj publiczne punkty/ścieżki";
                // Showing public points only opens the identifier panel; nothing is drawn until it
                // is used.
                ident_view.IsVisible = true;
                ident.Focus();
                ident.Unfocus();
            }
            else
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) Public_PointsBtn.Text = "Pokaż publiczne punkty/ścieżki";
                // Hiding mirrors the own-points branch but matches red polylines and Place pins.
                ident_view.IsVisible = false;
                try
                {
                    foreach (Polyline s in map.Polylines.ToList())
                    {
                        if (s.StrokeColor == Colors.Red)
                        {
                            map.Polylines.Remove(s);
                        }
                    }
                }
                catch { };
                try
                {
                    foreach (Pin p in map.Pins.ToList())
                    {
                        if (p.Type == PinType.Place)
                        {
                            map.Pins.Remove(p);
                        }
                    }
                }
                catch { };
            }
        }
        else {
            await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
        }
    }

    /// <summary>
    /// Clears both the own and the public layers in one pass and needs no connection, unlike the
    /// show handlers.
    /// </summary>
    void Clean_MapBtnClicked(object sender, EventArgs e)
    {
        try
        {
            foreach (Polyline s in map.Polylines.ToList())
            {
                if (s.StrokeColor == Colors.Blue)
                {
                    map.Polylines.Remove(s);
                }
            }
        }
        catch { };
        try
        {
            foreach (Pin p in map.Pins.ToList())
            {
                if (p.Type == PinType.Generic)
                {
                    map.Pins.Remove(p);
                }
            }
        }
        catch { };
        try
        {
            foreach (Polyline s in map.Polylines.ToList())
            {
                if (s.StrokeColor == Colors.Red)
                {
                    map.Polylines.Remove(s);
                }
            }
        }
        catch { };
        try
        {
            foreach (Pin p in map.Pins.ToList())
            {
                if (p.Type == PinType.Place)
                {
                    map.Pins.Remove(p);
                }
            }
        }
        catch { };

        // Both point buffers are emptied, so later point or path entry starts from scratch.
        poly.Clear();
        // On Android the two labels go back to their "show" text, so the next click on either
        // button draws its layer again.
        if (DeviceInfo.Platform == DevicePlatform.Android) My_PointsBtn.Text = "Pokaż moje punkty/ścieżki";
        if (DeviceInfo.Platform == DevicePlatform.Android) Public_PointsBtn.Text = "Pokaż publiczne punkty/ścieżki";
        // The panels my_view and ident_view keep their visibility; only map objects and buffers
        // are reset.
        my_poly.Clear();
    }

    void Add_PathBtnClicked(object sender, EventArgs e)
    {
        route_view.IsVisible = true;
        // Uses the same counter and poly buffer as adding points, so starting either one
        // discards the other's progress.
        count_points_route = 1;
        poly.Clear();
        name_point.Text = "Punkt nr. " + count_points_route;
        write_name_point.Text = "Punkt nr. " + count_points_route;
    }

    /// <summary>
    /// Shows a panel with the moon phase, the current weather, and sun and moon times for the last
    /// location.
    /// </summary>
    async void WeatherBtn_Clicked(object sender, EventArgs e)
    {
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet) {
            if (WeatherBtn.Text == "Pokaż pogodę")
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) WeatherBtn.Text = "Przestań pokazywać pogodę";
                weather.IsVisible = true;

                // The phase is computed for today's local date from DateTime.Now.
                Moon moon = new Moon(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // Phases are matched by the enum's text; if none of the eight names match, the
                // image and label keep whatever they showed before.
                if (moon.Phase.ToString() == "newmoon")
                {
                    obrazy_ksiezyca.Source = "new_moon.png";
                    nazwa_fazy.Text = "Nów";
                }
                if (moon.Phase.ToString() == "waxingcrescent")
                {
                    obrazy_ksiezyca.Source = "waxing_crescent.png";
                    nazwa_fazy.Text = "Druga faza";
                }
                if (moon.Phase.ToString() == "firstquarter")
                {
                    obrazy_ksiezyca.Source = "first_quarter.png";
                    nazwa_fazy.Text = "Pierwsza kwadra";
                }
                if (moon.Phase.ToString() == "waxinggibbous")
                {
                    obrazy_ksiezyca.Source = "waxing_gibbous.png";
                    nazwa_fazy.Text = "Czwarta faza";
                }
                if (moon.Phase.ToString() == "fullmoon")
                {
                    obrazy_ksiezyca.Source = "full_moon.png";
                    nazwa_fazy.Text = "Pełnia";
                }
                if (moon.Phase.ToString() == "waninggibbous")
                {
                    obrazy_ksiezyca.Source = "waning_gibbous.png";
                    nazwa_fazy.Text = "Szósta faza";
                }
                if (moon.Phase.ToString() == "lastquarter")
                {
                    obrazy_ksiezyca.Source = "third_quarter.png";
                    nazwa_fazy.Text = "Ostatnia kwadra";
                }
                if (moon.Phase.ToString() == "waningcrescent")
                {
                    obrazy_ksiezyca.Source = "waning_crescent.png";
                    nazwa_fazy.Text = "Ósma faza";
                }

                // The fallback goes into locals that hide the lat and lng fields, so a later share
                // never sends these coordinates as if they were the last location.
                string lat = this.lat, lng = this.lng;
                // One missing coordinate is enough to replace both, so a half location is never
                // sent to the weather calls.
                if (string.IsNullOrEmpty(lat) || string.IsNullOrEmpty(lng))
                {
                    lat = "50.811817";
                    lng = "19.120310";
                }

                // A null result leaves all labels unchanged, and the moonrise request is then
                // skipped.
                Weather weatherdata = await Core.GetWeather(lat, lng);
                if (weatherdata != null)
                {
                    temperatura.Text = "Temperatura: " + weatherdata.Temperature;
                    wiatr.Text = "Wiatr: " + weatherdata.Wind;
                    wilgotnosc.Text = "Wilgotność: " + weatherdata.Humidity;
                    
                    // Visibility is shown as text with its first letter raised by
                    // FirstCharToUpper, and unlike the other labels it has no prefix.
                    chmury.Text = FirstCharToUpper(weatherdata.Visibility);
                    // Times use a 24-hour "HH:mm" format, e.g. a sunrise at 5:07 in the morning
                    // shows as "05:07".
                    slonce_ws.Text = "Wschód słońca: " + weatherdata.Sunrise.ToString("HH:mm");
                    slonce_zach.Text = "Zachód słońca: " + weatherdata.Sunset.ToString("HH:mm");

                    // The weather variable is reused for the moon data, so only MoonRise and
                    // MoonSet are read from this second result.
                    weatherdata = await Core.GetMoonRiseMoonSet(lat,lng);
                    if (weatherdata != null)
                    {
                        ws_ksiezyca.Text = "Wschód: " + weatherdata.MoonRise;
                            
                        zach_ksiezyca.Text = "Zachód: " + weatherdata.MoonSet;
                    }
                }
            }
            else
            {
                if (DeviceInfo.Platform == DevicePlatform.Android) WeatherBtn.Text = "Pokaż pogodę";
                // Hiding only hides the panel, and the labels keep their last values until the
                // next show refreshes them.
                weather.IsVisible = false;
            }
        }
        else
        {
            // Offline, the button text and the panel's visibility are left unchanged.
            await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
        }
    }
}

/*
 * Handles a choice in the page's slide-out menu by comparing the selected item's text with fixed
 * Polish labels and running the matching action. Show/hide pairs work by rewriting the menu: a
 * "Pokaż" choice swaps that label in a copy of the field list for its "Schowaj" or "Przestań"
 * counterpart, so choosing the row again reaches the branch that swaps it back. Map layers are
 * told apart by pin type and line colour: group members are Place pins, own items Generic pins
 * with blue lines, public items SearchResult pins with red lines, and district items pins whose
 * Address contains "Obwód" plus polygons. Group positions come from a form POST to the page's
 * server address, and weather and moon data come from Core. Every choice ends by hiding the menu
 * and resetting the selection.
 */
using Maui.GoogleMaps;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Elmevo.Weather;

namespace GardaNor
{
    public partial class Mapa : Elmevo.FilterableMap
    {
        /// <summary>
        /// An async void event handler, so an exception escaping an await is not returned to the
        /// caller. Every branch tests listView.SelectedItem by its ToString text, so the labels
        /// here must match the menu items exactly, including Polish characters.
        /// </summary>
        private async void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e) 
        {
        // Opens the point-entry panel and restarts numbering at 1, clearing the poly buffer so a
        // new series begins at "Punkt nr. 1".
        if (listView.SelectedItem.ToString() == "Dodaj punkty")
        {
            points_view.IsVisible = true;
            count_points_route = 1;
            poly.Clear();
            name_point1.Text = "Punkt nr. " + count_points_route.ToString();
            write_name_point1.Text = "Punkt nr. " + count_points_route.ToString();
        }
        else if (listView.SelectedItem.ToString() == "Udostępnij ostatni punkt")
        {
            // An empty lat field means no last position is stored, so an alert is shown instead of
            // a message.
            if (lat != string.Empty)
            {
                if (Sms.Default.IsComposeSupported)
                {
                    // Builds a map query link from the stored text, e.g. lat "50.1" and lng "19.2"
                    // give "...maps?q=50.1,19.2", with an empty body. When SMS composing is not
                    // supported, nothing happens and no alert is shown.
                    var message = new SmsMessage("https://maps.google.com/maps?q=" + lat + "," + lng, "");
                    await Sms.Default.ComposeAsync(message);
                }
            }
            else
            {
                await DisplayAlert("Mapa", "Brak ostatniego położenia.", "OK");
            }
        }

        else if (listView.SelectedItem.ToString() == "Pokaż obwód")
        {
            if (listView.SelectedItem.ToString() == "Pokaż obwód")
            {
                // The swap is applied to the field list, not to the items on screen, so the new
                // menu differs from list only in this one label.
                listView.ItemsSource = list.Select(s => s.Replace("Pokaż obwód", "Schowaj obwód")).ToList();
                await Add_ObjectsAsync();
            }
            else
            {
                foreach (var pin in map.Pins.ToList())
                {
                    if (pin.Address.Contains("Obwód"))
                    {
                        map.Pins.Remove(pin);
                    }
                }

                map.Polygons.Clear();
            }
        }
        else if (listView.SelectedItem.ToString() == "Pokaż pozycję grupy")
        {
            // Needs a connection, because member positions are fetched from the server.
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
            }
            else
            {
                if (listView.SelectedItem.ToString() == "Pokaż pozycję grupy")
                {
                    listView.ItemsSource = list.Select(s => s.Replace("Pokaż pozycję grupy", "Przestań pokazywać pozycję grupy")).ToList();
                    check_position_group = true;
                    // These locals hide the page's lat field, so parsed member positions never
                    // become the last point that SMS sharing sends.
                    string lat = string.Empty;
                    string lon = string.Empty;
                    // After the loop these hold the last member parsed, and the camera is moved
                    // there.
                    double latitude = 0;
                    double longitude = 0;
                    // Old group pins are removed before fresh ones are added, so showing the group
                    // again never doubles them. ToList takes a snapshot, so removing pins does not
                    // change the collection being looped over.
                    foreach (var pin in map.Pins.ToList())
                    {
                        if (pin.Type == PinType.Place)
                        {
                            map.Pins.Remove(pin);
                        }
                    }

                    // Sends the method name, the group id and the login as form fields to the
                    // page's address.
                    using (var wc = new WebClient())
                    {
                        var values = new System.Collections.Specialized.NameValueCollection
                        {
                            ["method"] = "PokazPolozenie",
                            ["identyfikator"] = group,
                            ["login"] = login
                        };
                        // Any failure in the request, the JSON or a number parse is swallowed.
                        // Pins added before the failure stay on the map, and the camera is not
                        // moved.
                        try
                        {
                            var response = await wc.UploadValuesTaskAsync(address, "POST", values);
                            // The reply is decoded as UTF-8 JSON and read dynamically: it must
                            // hold an array "tab" whose entries have nazwisko_imie, typ_usera, lat
                            // and lon.
                            dynamic users = JObject.Parse(Encoding.UTF8.GetString(response));
                            foreach (var u in users.tab)
                            {
                                // The field pinek gets a new Pin on each pass, so after the loop
                                // it holds the last member's pin.
                                pinek = new Pin();
                                pinek.Label = u.nazwisko_imie;
                                pinek.Address = u.typ_usera;
                                pinek.Type = PinType.Place;
                                // A member whose type is "Myśliwy" gets the "man" icon. Every
                                // other type gets "naganiacz48".
                                if(u.typ_usera == "Myśliwy")
                                {
                                    pinek.Icon= BitmapDescriptorFactory.FromBundle("man");
                                }
                                else
                                {
                                    pinek.Icon = BitmapDescriptorFactory.FromBundle("naganiacz48");
                                }
                                lat = u.lat;
                                lon = u.lon;
                                // A decimal comma becomes a dot before the invariant parse, so
                                // "50,81" and "50.81" both give 50.81.
                                latitude = Double.Parse(lat.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                                longitude = Double.Parse(lon.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                                pinek.Position = new Position(latitude, longitude);
                                map.Pins.Add(pinek);
                            }

                            // The zoom level is read from the selected zoom item's text after its
                            // first 14 characters. Bearing and tilt are both set to 0.
                            await map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(latitude, longitude), Double.Parse(zoom.Items[zoom.SelectedIndex].ToString().Substring(14)), 0, 0)));
                        }
                        catch
                        {
                        }
                    }

                    // The timer flag is set when the timer is created, so turning this on again
                    // starts no second timer. The timer keeps calling Groups every 10 seconds even
                    // while group positions are hidden; only leaving the page stops it, so
                    // check_position_group is what turns the refresh on or off.
                    if (!timerCreated)
                    {
                        var dispatcherTimer = group_timer = Dispatcher.CreateTimer();
                        timerCreated = true;
                        // With a 10-second interval, the first Groups call comes 10 seconds after
                        // start. Until then, the pins fetched above are what is shown.
                        dispatcherTimer.Interval = TimeSpan.FromSeconds(10);
                        dispatcherTimer.Tick += (s, e) =>
                        {
                            timerCreated = true;
                            Groups();
                        };
                        dispatcherTimer.Start();
                    }
                }
                else
                {
                    check_position_group = false;
                    foreach (var pin in map.Pins.ToList())
                    {
                        if (pin.Type == PinType.Place)
                        {
                            map.Pins.Remove(pin);
                        }
                    }
                }
            }
        }
        else if (listView.SelectedItem.ToString() == "Pokaż moje punkty/ścieżki")
        {
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
            }
            else
            {
                if (listView.SelectedItem.ToString() == "Pokaż moje punkty/ścieżki")
                {
                    listView.ItemsSource = list.Select(s => s.Replace("Pokaż moje punkty/ścieżki", "Schowaj moje punkty/ścieżki")).ToList();
                    // The panel is shown only after AddMyPoints has finished.
                    await AddMyPoints();
                    my_view.IsVisible = true;
                }
                else
                {
                    my_view.IsVisible = false;
                    try
                    {
                        foreach (var line in map.Polylines.ToList())
                        {
                            if (line.StrokeColor == Colors.Blue)
                            {
                                map.Polylines.Remove(line);
                            }
                        }
                    }
                    catch
                    { }

                    try
                    {
                        foreach (var pin in map.Pins.ToList())
                        {
                            if (pin.Type == PinType.Generic)
                            {
                                map.Pins.Remove(pin);
                            }
                        }
                    }
                    catch
                    { }

                }
            }
        }
        else if(listView.SelectedItem.ToString() == "Pokaż publiczne punkty/ścieżki")
        {
            if(Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
            } 
            else
            {
                if (listView.SelectedItem.ToString() == "Pokaż publiczne punkty/ścieżki")
                {
                    listView.ItemsSource = list.Select(s => s.Replace("Pokaż publiczne punkty/ścieżki", "Schowaj publiczne punkty/ścieżki")).ToList();
                    // No points are loaded here. This only shows the panel holding the ident
                    // entry.
                    ident_view.IsVisible = true;
                    ident.Focus();
                    ident.Unfocus();
                }
                else
                {
                    ident_view.IsVisible = false;
                    try
                    {
                        foreach (var line in map.Polylines.ToList())
                        {
                            if (line.StrokeColor == Colors.Red)
                            {
                                map.Polylines.Remove(line);
                            }
                        }
                    }
                    catch
                    { }

                    try
                    {
                        foreach (var pin in map.Pins.ToList())
                        {
                            if (pin.Type == PinType.SearchResult)
                            {
                                map.Pins.Remove(pin);
                            }
                        }
                    }
                    catch
                    { }
                }
            }
        }
        else if (listView.SelectedItem.ToString() == "Czyść mapę")
        {
            // Clears both the own layer (blue lines, Generic pins) and the public layer (red
            // lines, SearchResult pins). Group pins and district polygons stay. Each removal sits
            // in its own try, so a failure in one still lets the others run.
            try
            {
                foreach(var line in map.Polylines.ToList())
                {
                    if(line.StrokeColor == Colors.Blue)
                    {
                        map.Polylines.Remove(line);
                    }
                }
            }
            catch
            { }

            try
            {
                foreach (var pin in map.Pins.ToList())
                {
                    if (pin.Type == PinType.Generic)
                    {
                        map.Pins.Remove(pin);
                    }
                }
            }
            catch
            { }

            try
            {
                foreach (var line in map.Polylines.ToList())
                {
                    if (line.StrokeColor == Colors.Red)
                    {
                        map.Polylines.Remove(line);
                    }
                }
            }
            catch
            { }

            try
            {
                foreach (var pin in map.Pins.ToList())
                {
                    if (pin.Type == PinType.SearchResult)
                    {
                        map.Pins.Remove(pin);
                    }
                }
            }
            catch
            { }
            // Both drawing buffers are emptied as well. The menu labels are left as they are.
            poly.Clear();
            my_poly.Clear();
        }
        else if (listView.SelectedItem.ToString() == "Rysuj ścieżkę")
        {
            // Works like "Dodaj punkty", but for the route panel and its own name fields.
            route_view.IsVisible = true;
            count_points_route = 1;
            poly.Clear();
            name_point.Text = "Punkt nr. " + count_points_route.ToString();
            write_name_point.Text = "Punkt nr. " + count_points_route.ToString();

        }
        else if (listView.SelectedItem.ToString() == "Pokaż pogodę")
        {
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
            }
            else
            {
                if (listView.SelectedItem.ToString() == "Pokaż pogodę")
                {
                    listView.ItemsSource = list.Select(s => s.Replace("Pokaż pogodę", "Schowaj pogodę")).ToList();
                    weather.IsVisible = true;
                    // The phase is worked out from today's local date.
                    Elmevo.Moon.Moon moon = new Elmevo.Moon.Moon(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    // Each phase is matched by its ToString text in a separate if, so at most one
                    // applies. A phase with any other text leaves the previous image and name in
                    // place.
                    if (moon.Phase.ToString() == "newmoon")
                    {
                        obrazy_ksiezyca.Source = FileImageSource.FromFile("new_moon.png");
                        nazwa_fazy.Text = "Nów";
                    }

                    if (moon.Phase.ToString() == "waxingcrescent")
                    {
                        obrazy_ksiezyca.Source = FileImageSource.FromFile("waxing_crescent.png");
                        nazwa_fazy.Text = "Druga faza";
                    }

                    if (moon.Phase.ToString() == "firstquarter")
                    {
                        obrazy_ksiezyca.Source = FileImageSource.FromFile("first_quarter.png");
                        nazwa_fazy.Text = "Pierwsza kwadra";
                    }

                    if (moon.Phase.ToString() == "waxinggibbous")
                    {
                        obrazy_ksiezyca.Source = FileImageSource.FromFile("waxing_gibbous.png");
                        nazwa_fazy.Text = "Czwarta faza";
                    }

                    if (moon.Phase.ToString() == "fullmoon")
                    {
                        obrazy_ksiezyca.Source = FileImageSource.FromFile("full_moon.png");
                        nazwa_fazy.Text = "Pełnia";
                    }

                    if (moon.Phase.ToString() == "waninggibbous")
                    {
                        obrazy_ksiezyca.Source = FileImageSource.FromFile("waning_gibbous.png");
                        nazwa_fazy.Text = "Szósta faza";
                    }

                    if (moon.Phase.ToString() == "lastquarter")
                    {
                        obrazy_ksiezyca.Source = FileImageSource.FromFile("third_quarter.png");
                        nazwa_fazy.Text = "Ostatnia kwadra";
                    }

                    if (moon.Phase.ToString() == "waningcrescent")
                    {
                        obrazy_ksiezyca.Source = FileImageSource.FromFile("waning_crescent.png");
                        nazwa_fazy.Text = "Ósma faza";
                    }

                    // With no known position, weather is fetched for fixed coordinates. They go
                    // into locals that hide the page fields, so SMS sharing never sends them as
                    // the last point.
                    string lat = this.lat, lng = this.lng;
                    if(string.IsNullOrEmpty(lat) || string.IsNullOrEmpty(lng))
                    {
                        lat = "50.811817";
                        lng = "19.120310";
                    }

                    // When GetWeather yields null, the panel stays visible and the labels keep
                    // their earlier values.
                    Weather w = await Core.GetWeather(lat, lng);
                    if (w != null)
                    {
                        // The result becomes the weather panel's binding context; the page keeps
                        // the compass one.
                        weather.BindingContext = w;
                        temperatura.Text = "Temperatura: " + w.Temperature;
                        wiatr.Text = "Wiatr: " + w.Wind;
                        wilgotnosc.Text = "Wilgotność: " + w.Humidity;
                        // The Visibility text is shown with its first character capitalised.
                        chmury.Text = FirstCharToUpper(w.Visibility);
                        // HH gives 24-hour time, e.g. a sunrise at 5:07 shows as "05:07".
                        slonce_ws.Text = "Wschód słońca: " + w.Sunrise.ToString("HH:mm");
                        slonce_zach.Text = "Zachód słońca: " + w.Sunset.ToString("HH:mm");

                        // w is reused for the moon call at the same coordinates. It runs only
                        // after a weather result came back, and a null result leaves the moon
                        // labels unchanged.
                        w = await Core.GetMoonRiseMoonSet(lat, lng);
                        if (w != null)
                        {
                            ws_ksiezyca.Text = "Wschód: " + w.MoonRise;
                            zach_ksiezyca.Text = "Zachód: " + w.MoonSet;
                        }
                    }
                }
            }
        }
        else if (listView.SelectedItem.ToString() == "Schowaj obwód")
        {
            // Besides removing the district pins, this clears every polygon on the map, not only
            // the district ones.
            listView.ItemsSource = list.Select(s => s.Replace("Schowaj obwód", "Pokaż obwód")).ToList();
            foreach (var pin in map.Pins.ToList())
            {
                // District pins are recognised by "Obwód" inside their Address. A pin with a null
                // Address (a public point) is skipped.
                if (pin.Address != null && pin.Address.Contains("Obwód"))
                {
                    map.Pins.Remove(pin);
                }
            }

            map.Polygons.Clear();
        }
        else if (listView.SelectedItem.ToString() == "Przestań pokazywać pozycję grupy")
        {
            // Group pins go at once. The refresh is turned off through the flag, as noted above.
            listView.ItemsSource = list.Select(s => s.Replace("Przestań pokazywać pozycję grupy", "Pokaż pozycję grupy")).ToList();
            check_position_group = false;
            foreach (var pin in map.Pins.ToList())
            {
                if (pin.Type == PinType.Place)
                {
                    map.Pins.Remove(pin);
                }
            }
        }
        else if (listView.SelectedItem.ToString() == "Schowaj moje punkty/ścieżki")
        {
            // Removes the same own layer that "Czyść mapę" removes, and hides its panel.
            listView.ItemsSource = list.Select(s => s.Replace("Schowaj moje punkty/ścieżki", "Pokaż moje punkty/ścieżki")).ToList();
            my_view.IsVisible = false;
            try
            {
                foreach (var line in map.Polylines.ToList())
                {
                    if (line.StrokeColor == Colors.Blue)
                    {
                        map.Polylines.Remove(line);
                    }
                }
            }
            catch
            { }

            try
            {
                foreach (var pin in map.Pins.ToList())
                {
                    if (pin.Type == PinType.Generic)
                    {
                        map.Pins.Remove(pin);
                    }
                }
            }
            catch
            { }

        }
        else if (listView.SelectedItem.ToString() == "Schowaj publiczne punkty/ścieżki")
        {
            // Removes the public layer (red lines, SearchResult pins) and hides the ident panel.
            listView.ItemsSource = list.Select(s => s.Replace("Schowaj publiczne punkty/ścieżki", "Pokaż publiczne punkty/ścieżki")).ToList();
            ident_view.IsVisible = false;
            try
            {
                foreach (var line in map.Polylines.ToList())
                {
                    if (line.StrokeColor == Colors.Red)
                    {
                        map.Polylines.Remove(line);
                    }
                }
            }
            catch
            { }

            try
            {
                foreach (var pin in map.Pins.ToList())
                {
                    if (pin.Type == PinType.SearchResult)
                    {
                        map.Pins.Remove(pin);
                    }
                }
            }
            catch
            { }
        }
        else if (listView.SelectedItem.ToString() == "Schowaj pogodę")
        {
            listView.ItemsSource = list.Select(s => s.Replace("Schowaj pogodę", "Pokaż pogodę")).ToList();
            // The weather values stay in their labels and are fetched again the next time the
            // panel is shown.
            weather.IsVisible = false;
        }


        // Reached after every choice, including ones that ended in an alert.
        listViewStack.IsVisible = false;
        // The text "-1" matches no label. If this change raises the handler again, that call only
        // hides the menu.
        listView.SelectedItem = -1;
        }
    }
}

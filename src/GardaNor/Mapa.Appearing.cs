/*
 * Drives the map page's lifecycle: on appearing it starts the compass, resumes group refresh,
 * builds the menu for the current connectivity, shows today's moon phase and weather, then loads
 * map objects; on disappearing it stops the same activities. Groups and AddMyPoints each post a
 * form to the shared address with the user's login and parse a JSON object whose tab array lists
 * entries. Groups redraws group members as SearchResult pins and creates one 10-second timer that
 * calls it again, while OnAppearing and OnDisappearing resume and pause that timer. AddMyPoints
 * fills the path picker with distinct path names.
 */
using System.Globalization;
using System.Net;
using Elmevo;
using Elmevo.Services;
using Maui.GoogleMaps;
using Newtonsoft.Json.Linq;

namespace GardaNor;

public partial class Mapa : FilterableMap
{
    /// <summary>
    /// Async void, so callers cannot await it; steps run in order and each await yields to the UI
    /// before the next section.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // A BindingContext that is not a CompassViewModel makes the cast throw, which is swallowed
        // so the rest of the page still loads.
        try
        {
            ((CompassViewModel)BindingContext).StartCommand.Execute(null);
        }
        catch
        {
        }
        // The group refresh stopped in OnDisappearing goes on.
        group_timer?.Start();

        // Without internet the menu leaves out the entries that need the server, such as group
        // position, stored points and weather.
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            list = new List<string>
        {
            "Dodaj punkty", "Udostępnij ostatni punkt",
            "Czyść mapę", "Rysuj ścieżkę",
        };
            listView.ItemsSource = list;
        }
        else
        {
            list = new List<string>
        {
            "Dodaj punkty", "Udostępnij ostatni punkt",
            "Schowaj obwód",
            "Pokaż pozycję grupy","Pokaż moje punkty/ścieżki","Pokaż publiczne punkty/ścieżki",
            "Czyść mapę", "Rysuj ścieżkę",
            "Pokaż pogodę",

        };
            listView.ItemsSource = list;
        }
        #region fazyyksiezyca
        // The phase is computed from today's local date only, so it changes once per day, not
        // during it.
        Elmevo.Moon.Moon moon = new Elmevo.Moon.Moon(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        //New Moon
        if (moon.Phase.ToString() == "newmoon")
        {
            obrazy_ksiezyca.Source = "new_moon.png";
            nazwa_fazy.Text = "Nów";
        }
        //Waxing Crescent
        if (moon.Phase.ToString() == "waxingcrescent")
        {
            obrazy_ksiezyca.Source = "waxing_crescent.png";
            nazwa_fazy.Text = "Druga faza";
        }
        //First Quarter
        if (moon.Phase.ToString() == "firstquarter")
        {
            obrazy_ksiezyca.Source = "first_quarter.png";
            nazwa_fazy.Text = "Pierwsza kwadra";
        }
        //Waxing Gibbous
        if (moon.Phase.ToString() == "waxinggibbous")
        {
            obrazy_ksiezyca.Source = "waxing_gibbous.png";
            nazwa_fazy.Text = "Czwarta faza";
        }
        //Full Moon
        if (moon.Phase.ToString() == "fullmoon")
        {
            obrazy_ksiezyca.Source = "full_moon.png";
            nazwa_fazy.Text = "Pełnia";
        }
        //Waning Gibbous
        if (moon.Phase.ToString() == "waninggibbous")
        {
            obrazy_ksiezyca.Source = "waning_gibbous.png";
            nazwa_fazy.Text = "Szósta faza";
        }
        //Last Quarter
        if (moon.Phase.ToString() == "lastquarter")
        {
            obrazy_ksiezyca.Source = "third_quarter.png";
            nazwa_fazy.Text = "Ostatnia kwadra";
        }
        //Waning Crescent
        if (moon.Phase.ToString() == "waningcrescent")
        {
            obrazy_ksiezyca.Source = "waning_crescent.png";
            nazwa_fazy.Text = "Ósma faza";
        }
        #endregion

        #region pogoda
        try
        {
            // Falls back to fixed coordinates when no position is known yet, so the weather
            // request always has a location. The locals hide the page's fields, so the fallback
            // is never shared as the last point.
            string lat = this.lat, lng = this.lng;
            if (string.IsNullOrEmpty(lat) || string.IsNullOrEmpty(lng))
            {
                lat = "50.811817";

                lng = "19.120310";
            }
            // Both weather requests and the label updates share one try, so any failure leaves the
            // remaining labels unchanged.
            Elmevo.Weather.Weather contents = await Elmevo.Weather.Core.GetWeather(lat, lng);
            if (contents != null)
            {
                temperatura.Text = "Temperatura: " + contents.Temperature;
                wiatr.Text = "Wiatr: " + contents.Wind;
                wilgotnosc.Text = "Wilgotność: " + contents.Humidity;
                // A null or empty Visibility makes FirstCharToUpper throw, and the catch then
                // skips the sunrise, sunset and moon lines too.
                chmury.Text = FirstCharToUpper(contents.Visibility);
                slonce_ws.Text = "Wschód słońca: " + contents.Sunrise.ToString("HH:mm");
                slonce_zach.Text = "Zachód słońca: " + contents.Sunset.ToString("HH:mm");

                // Moon rise and set are only requested after the weather request returned a
                // result.
                contents = await Elmevo.Weather.Core.GetMoonRiseMoonSet(lat, lng);
                if (contents != null)
                {
                    ws_ksiezyca.Text = "Wschód: " + contents.MoonRise;
                    zach_ksiezyca.Text = "Zachód: " + contents.MoonSet;
                }
            }
        }
        catch { }
        #endregion
        // Runs after the weather requests finish, so map objects appear only once those calls have
        // returned or failed.
        map.MyLocationEnabled = true;
        await Add_ObjectsAsync();
    }

    /// <summary>
    /// Uppercases the first character with the current culture and keeps the rest, e.g. "lekkie
    /// chmury" becomes "Lekkie chmury"; null and empty input throw instead of returning.
    /// </summary>
    public static string FirstCharToUpper(string input)
    {
        if (input == null) throw new ArgumentNullException(nameof(input));
        if (input == "") throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));

        return input.First().ToString().ToUpper() + input.Substring(1);
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Runs before the compass is stopped, outside any try, so a failure here ends the method
        // before the timer and location steps.
        DependencyService.Get<IScreenInterface>().CancelRequest();
        try
        {
            ((CompassViewModel)BindingContext).StopCommand.Execute(null);
        }
        catch
        {
        }

        // The group refresh makes no requests while the page is away.
        group_timer?.Stop();

        // Only listening that the map started is stopped; the menu page's recording goes on.
        // Not awaited, so the page may finish disappearing before location listening has stopped.
        if (locatorStarted)
            locator.StopListeningAsync();
    }

    /// <summary>
    /// Does nothing unless the button shows the stop label, which means group display is switched
    /// on; this is also what lets timer ticks go idle after it is switched off.
    /// </summary>
    private async Task Groups()
    {
        try
        {
            if (Show_Group_PositionBtn.Text == "Przestań pokazywać pozycję grupy")
            {
                string lat = string.Empty;
                string lng = string.Empty;
                double latitude = 0;
                double longitude = 0;

                // Pins are copied to a list first so removing from map.Pins does not change the
                // collection being enumerated.
                foreach (Pin item in map.Pins.ToList())
                {
                    if (item.Type == PinType.SearchResult)
                    {
                        map.Pins.Remove(item);
                    }
                }

                using (WebClient webClient = new WebClient())
                {
                    System.Collections.Specialized.NameValueCollection myNameValueCollection = new System.Collections.Specialized.NameValueCollection();
                    myNameValueCollection.Add("method", "PokazPolozenie");
                    myNameValueCollection.Add("identyfikator", group);
                    myNameValueCollection.Add("login", login);
                    try
                    {
                        // Posted form fields: method, the group identifier and the login; the
                        // reply's tab entries carry name, user type and coordinates.
                        var response = await webClient.UploadValuesTaskAsync(address, "POST", myNameValueCollection);
                        string responseString = string.Empty;
                        responseString = System.Text.Encoding.UTF8.GetString(response);
                        dynamic jsonObj = JObject.Parse(responseString);
                        // Group pins that another refresh added meanwhile are removed too; the
                        // district's and the user's other points stay on the map.
                        foreach (Pin item in map.Pins.Where(x => x.Type == PinType.SearchResult).ToList())
                            map.Pins.Remove(item);
                        foreach (dynamic json in jsonObj.tab)
                        {
                            pinek = new Pin
                            {
                                Label = json.nazwisko_imie,
                                Address = json.typ_usera
                            };
                            // Hunters get the "man" icon; every other user type gets the beater
                            // icon.
                            if (json.typ_usera == "Myśliwy")
                            {
                                pinek.Icon = Maui.GoogleMaps.BitmapDescriptorFactory.FromBundle("man");
                            }
                            else
                            {
                                pinek.Icon = Maui.GoogleMaps.BitmapDescriptorFactory.FromBundle("naganiacz48");
                            }
                            pinek.Type = PinType.SearchResult;
                            lat = json.lat;
                            lng = json.lon;
                            // Commas are turned into dots and parsed with the invariant culture,
                            // so "50,81" and "50.81" both give 50.81.
                            latitude = double.Parse(lat.Replace(",", "."), CultureInfo.InvariantCulture);
                            longitude = double.Parse(lng.Replace(",", "."), CultureInfo.InvariantCulture);
                            pinek.Position = new Position(latitude, longitude);
                            map.Pins.Add(pinek);

                        }
                        // Centres on the last pin added, at the zoom parsed from the selected zoom
                        // item after its first 14 characters.
                        await map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(latitude, longitude), double.Parse(zoom.Items[zoom.SelectedIndex].ToString().Substring(14)))));

                    }
                    catch { }
                }
                #region timer                        
                // The flag ensures a single timer exists however many times Groups runs, whether
                // from the button or from a tick.
                if (!timerCreated)
                {
                    var timer = group_timer = Dispatcher.CreateTimer();
                    timerCreated = true;
                    timer.Interval = TimeSpan.FromSeconds(10);
                    timer.Tick += (s, e) =>
                    {
                        // Set already when the timer was created; every call from the tick skips
                        // creating one.
                        timerCreated = true;
                        // Fire-and-forget: a tick does not wait for the previous refresh, so two
                        // refreshes can overlap when a request takes longer than 10 seconds.
                        _ = Groups();
                    };
                    timer.Start();
                }
                #endregion
            }
        }
        catch { }
    }

    private async Task AddMyPoints()
    {
        List<string> path_names = new List<string>();
        my_points_picker.Items.Clear();
        path_names.Clear();

        // In any theme other than light a placeholder item is put at index 0 and selected instead
        // of using the picker title.
        if (theme != "light")
        {
            my_points_picker.TextColor = Colors.White;
            my_points_picker.Items.Add("Punkty/Ścieżki");
            my_points_picker.SelectedIndex = 0;
            my_points_picker.Title = string.Empty;
        }
        string responseString = string.Empty;
        using (WebClient webClient = new WebClient())
        {
            System.Collections.Specialized.NameValueCollection myNameValueCollection = new System.Collections.Specialized.NameValueCollection();
            myNameValueCollection.Add("method", "PokazMojePunktyMapy");
            myNameValueCollection.Add("login", login);
            try
            {
                var response = await webClient.UploadValuesTaskAsync(address, "POST", myNameValueCollection);
                responseString = System.Text.Encoding.UTF8.GetString(response);
                try
                {
                    // A malformed reply stops parsing at that point; names read before the error
                    // stay in path_names.
                    dynamic jsonObj = JObject.Parse(responseString);
                    foreach (dynamic json in jsonObj.tab)
                    {
                        string path_name = json.nazwa_sciezki;
                        // Only empty names are skipped, so points without a path add no picker
                        // entry.
                        if (path_name != string.Empty)
                        {
                            path_names.Add(path_name);
                        }
                    }
                }
                catch { }
            }
            catch { }
        }
        try
        {
            // Duplicates are removed because the reply has one entry per point and many points
            // share a path name.
            foreach (string sciezka in path_names.Distinct().ToList())
            {
                my_points_picker.Items.Add(sciezka);

            }
        }
        catch { }
        if (theme != "light")
        {
            // Adding items can move the selection, so the placeholder is selected again after the
            // list is filled.
            my_points_picker.SelectedIndex = 0;
        }
    }
}

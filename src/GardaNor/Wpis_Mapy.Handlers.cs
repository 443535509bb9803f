/*
 * Event handlers for a map page that shows hunting grounds as pins and polygons and lets the user
 * choose a time window for a hunt. Tapping a pin or a polygon does four things: it reads the
 * ground's names from the pin label or polygon tag, places the Hours1 and Hours2 picker times on
 * calendar dates using server time, and then either shows a notice for a disabled ground, writes
 * the selection to Preferences and opens Permissions for an occupied one, or opens Nowy_Wpis_Mapy
 * for a free one. Changing either picker clears the map and reloads it through Add_ObjectsAsync
 * unless busy is set. The handlers share the nm field, the map control and the _viewModel.ToNine
 * flag, which limits the window's end to 09:00 the next day. The remaining methods map icon paths
 * to bundled bitmaps, round to multiples of five and switch the map style.
 */
using Elmevo;
using Elmevo.db;
using Elmevo.Services;
using Elmevo.Utils;
using Elmevo.ViewModel;
using Elmevo.ViewModels;
using Maui.GoogleMaps;
using System.ComponentModel;

namespace GardaNor;

public partial class Wpis_Mapy : FilterableMap
{
    /// <summary>
    /// Rounds to the nearest multiple of five, with halves going away from zero: 12.5 gives 12.5/5
    /// = 2.5, rounded to 3, times 5 = 15; 12.4 gives 2.48, rounded to 2, so 10; -12.5 gives -15.
    /// </summary>
    public static double RoundNearestFive(double x) => Math.Round(x / 5d, MidpointRounding.AwayFromZero) * 5;

    /// <summary>
    /// Maps a marker image path to the bundled 48-size bitmap with the same base name, and the
    /// plain i1 to i4 paths fall back to their green variants. Matching is exact and
    /// case-sensitive, and any path not listed returns null, so a new marker image needs its own
    /// case here.
    /// </summary>
    private BitmapDescriptor SetPinIcon(string iconName)
    {
        switch (iconName)
        {
            case $"img/mapa/marker_green.png":
                return BitmapDescriptorFactory.FromBundle($"marker_green48");
            case $"img/mapa/marker1_green.png":
                return BitmapDescriptorFactory.FromBundle($"marker1_green48");
            case $"img/mapa/marker2_green.png":
                return BitmapDescriptorFactory.FromBundle($"marker2_green48");
            case $"img/mapa/ambona_green.png":
                return BitmapDescriptorFactory.FromBundle($"ambona_green48");
            case $"img/mapa/ambona_crash_green.png":
                return BitmapDescriptorFactory.FromBundle($"ambona_crash_green48");
            case $"img/mapa/ambona_crash_red.png":
                return BitmapDescriptorFactory.FromBundle($"ambona_crash_red48");
            case $"img/mapa/i1_green.png":
                return BitmapDescriptorFactory.FromBundle($"i1_green48");
            case $"img/mapa/i1_red.png":
                return BitmapDescriptorFactory.FromBundle($"i1_red48");
            case $"img/mapa/i2_green.png":
                return BitmapDescriptorFactory.FromBundle($"i2_green48");
            case $"img/mapa/i2_red.png":
                return BitmapDescriptorFactory.FromBundle($"i2_red48");
            case $"img/mapa/i3_green.png":
                return BitmapDescriptorFactory.FromBundle($"i3_green48");
            case $"img/mapa/i3_red.png":
                return BitmapDescriptorFactory.FromBundle($"i3_red48");
            case $"img/mapa/i4_green.png":
                return BitmapDescriptorFactory.FromBundle($"i4_green48");
            case $"img/mapa/i4_red.png":
                return BitmapDescriptorFactory.FromBundle($"i4_red48");
            case "img/mapa/i1.png":
                return BitmapDescriptorFactory.FromBundle($"i1_green48");
            case "img/mapa/i2.png":
                return BitmapDescriptorFactory.FromBundle($"i2_green48");
            case "img/mapa/i3.png":
                return BitmapDescriptorFactory.FromBundle($"i3_green48");
            case "img/mapa/i4.png":
                return BitmapDescriptorFactory.FromBundle($"i4_green48");
            case $"img/mapa/kwatera.png":
                return BitmapDescriptorFactory.FromBundle($"kwatera48");
            case $"img/mapa/pin_orange.png":
                return BitmapDescriptorFactory.FromBundle($"pin_orange48");
            case $"img/mapa/pin_red.png":
                return BitmapDescriptorFactory.FromBundle($"pin_red48");
            case $"img/mapa/zwyzka_green.png":
                return BitmapDescriptorFactory.FromBundle($"zwyzka_green48");
            case $"img/mapa/lizawka.png":
                return BitmapDescriptorFactory.FromBundle($"lizawka48");
            case $"img/mapa/necisko.png":
                return BitmapDescriptorFactory.FromBundle($"necisko48");
            case $"img/mapa/pasnik.png":
                return BitmapDescriptorFactory.FromBundle($"pasnik48");
            case $"img/mapa/poletko.png":
                return BitmapDescriptorFactory.FromBundle($"poletko48");
            case $"img/mapa/bazant_green.png":
                return BitmapDescriptorFactory.FromBundle($"bazant_green48");
            case $"img/mapa/bazant_red.png":
                return BitmapDescriptorFactory.FromBundle($"bazant_red48");
            case $"img/mapa/dzik_green.png":
                return BitmapDescriptorFactory.FromBundle($"dzik_green48");
            case $"img/mapa/dzik_red.png":
                return BitmapDescriptorFactory.FromBundle($"dzik_red48");
            case $"img/mapa/kaczka_green.png":
                return BitmapDescriptorFactory.FromBundle($"kaczka_green48");
            case $"img/mapa/kaczka_red.png":
                return BitmapDescriptorFactory.FromBundle($"kaczka_red48");
            default:
                return null;
        }
    }

    /// <summary>
    /// Handles a tap on a hunting-ground pin. It parses two names from the label and builds nm from
    /// the current picker hours and from dates computed with server time. It then branches on the
    /// label and Address: a disabled ground only gets a notice, an occupied one goes to
    /// Permissions, and a free one is offered a new entry. Any exception, such as a time string
    /// that does not parse or a label without the expected separators, ends in the damaged-marker
    /// alert.
    /// </summary>
    private async void Map_PinClicked(object sender, PinClickedEventArgs e)
    {
        try
        {
            // The label is expected as name1, then " : ", then name2. A disabled ground's label
            // also carries a trailing part in parentheses, so in that case name2 is cut between ":
            // " and " (".
            string nazwa1 = StringHelper.Before(e.Pin.Label, " :");
            string nazwa2;
            if (e.Pin.Label.Contains("Wyłączone"))
                nazwa2 = StringHelper.Between(e.Pin.Label, ": ", " (");
            else
                nazwa2 = StringHelper.After(e.Pin.Label, ": ");

            string h1 = Hours1.Time.ToString(), h2 = Hours2.Time.ToString();
            // Time formats as hh:mm:ss, and dropping the last three characters removes the
            // seconds. So 07:30:00 becomes 07:30, which is the form later joined to a date and
            // parsed.
            string h1a = h1.Remove(h1.Length - 3), h2a = h2.Remove(h2.Length - 3);

            nm = new New_Map() { Name1 = nazwa1, Name2 = nazwa2, HourStart = h1a, HourEnd = h2a };
            // The dates come from server time rather than the device clock. GetTime's result has
            // to parse as a Unix timestamp, or the catch below runs.
            DateTime dt = DateTimeService.ConvertFromUnixTime(long.Parse(await GardaNor.App.ApiService.GetTime()));
            TimeSpan dtTime = new TimeSpan(dt.Hour, dt.Minute, dt.Second);
            // Places the window on dates relative to the current server time of day, with Hours1
            // as start and Hours2 as end. A start that has already passed moves the window to
            // tomorrow, and an end earlier than the start makes the window cross midnight. At
            // 14:00 with 20:00–06:00, the start has not passed but 06:00 has, so the window runs
            // from today to tomorrow. At 21:00 with the same hours, the first branch gives
            // tomorrow to the day after. At 10:00 with 12:00–15:00, both dates are today.
            if (Hours1.Time < dtTime && Hours2.Time < Hours1.Time)
            {
                nm.DateStart = dt.AddDays(1).ToString("yyyy-MM-dd");
                nm.DateEnd = dt.AddDays(2).ToString("yyyy-MM-dd");
            }
            else if (Hours1.Time < dtTime)
            {
                nm.DateStart = dt.AddDays(1).ToString("yyyy-MM-dd");
                nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
            }
            else if (Hours2.Time < dtTime)
            {
                nm.DateStart = dt.ToString("yyyy-MM-dd");
                nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
            }
            else if (Hours2.Time < Hours1.Time)
            {
                nm.DateStart = dt.ToString("yyyy-MM-dd");
                nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
            }
            else
            {
                nm.DateStart = dt.ToString("yyyy-MM-dd");
                nm.DateEnd = dt.ToString("yyyy-MM-dd");
            }

            // The dates above are computed for a disabled ground too, but nothing past this return
            // uses them.
            if (e.Pin.Label.Contains("Wyłączone"))
            {
                await DisplayAlert(e.Pin.Label, "Łowisko jest wyłączone z użytku.", "OK");
                return;
            }

            // Any Address other than the exact text Wolne counts as occupied. The selection is
            // written to Preferences under fixed keys (the end hour goes under hoursEnd), and only
            // then are the map objects cleared and Permissions pushed.
            if (e.Pin.Address != "Wolne")
            {
                Preferences.Default.Set("page", "mapy");
                Preferences.Default.Set("name1", nazwa1);
                Preferences.Default.Set("name2", nazwa2);
                Preferences.Default.Set("hourStart", h1a);
                Preferences.Default.Set("hoursEnd", h2a);
                Preferences.Default.Set("dateStart", nm.DateStart);
                Preferences.Default.Set("dateEnd", nm.DateEnd);
                map.Polygons.Clear();
                map.Pins.Clear();
                await Navigation.PushAsync(new Permissions(true));
            }
            else
            {
                var answer = await DisplayAlert(e.Pin.Label, "Łowisko jest wolne.", "Dodaj", "Anuluj");
                if (answer)
                {
                    // Adding an entry needs an internet connection; without one the user is told,
                    // and no page opens.
                    if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                    {
                        await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                        return;
                    }
                    DateTime start = DateTime.Parse(nm.DateStart + " " + nm.HourStart);
                    DateTime end = DateTime.Parse(nm.DateEnd + " " + nm.HourEnd);
                    // Midnight of the server date plus 33 hours is 09:00 the next day. When ToNine
                    // is "1", a later end blocks the entry. For example, tomorrow 20:00 to 06:00
                    // ends at 06:00 the day after tomorrow, which is past the limit, so the alert
                    // shows and no page opens. Any other ToNine value skips the check.
                    DateTime latestEnd = dt.Date.AddHours(33);
                    if (_viewModel.ToNine.Equals("1"))
                    {
                        if (end > latestEnd)
                        {
                            await DisplayAlert("Nowy wpis", $"Możesz ustawić polowanie maksymalnie do godziny 9:00.", "OK");
                            return;
                        }
                    }
                    // On this path only nm carries the selection to the new-entry page, and
                    // Preferences are not written.
                    await Navigation.PushAsync(new Nowy_Wpis_Mapy(nm));
                }
            }
        }
        catch
        {
            await DisplayAlert("Wpis mapy", "Uszkodzony marker.", "OK");
        }
    }

    /// <summary>
    /// Handles a tap on a ground polygon and reads its state and names from the Tag text. A tag
    /// containing "łowisko zajęte." stores the selection and opens Permissions, and a tag
    /// containing "wyłączone" shows a notice. Otherwise the ground is treated as free, and adding
    /// an entry goes through the same connection and 09:00 checks as Map_PinClicked.
    /// </summary>
    private async void Polygon_Clicked(object sender, EventArgs e)
    {
        try
        {
            // When the sender is not a Polygon, p is null, and the first Tag access throws into
            // the inner catch.
            Polygon p = sender as Polygon;
            bool use = false;
            string h1 = Hours1.Time.ToString(), h2 = Hours2.Time.ToString();
            string h1a = h1.Remove(h1.Length - 3), h2a = h2.Remove(h2.Length - 3);
            try
            {
                // The tag tests do not read day, so the first pass either breaks or moves on. use
                // stays false when no pass matches or when used has no items, and the tap is then
                // handled as a free ground.
                foreach (var day in used)
                {
                    if (p.Tag.ToString().Contains("łowisko zajęte."))
                    {
                        use = true;
                        // Occupied tags separate the names with pipes: name1 comes before " |",
                        // and name2 sits between "| " and the next " |". Free tags use the colon
                        // layout parsed further down.
                        string name1 = StringHelper.Before(p.Tag.ToString(), " |");
                        string name2 = StringHelper.Between(p.Tag.ToString(), "| ", " |");

                        // This nm gets only dates. The names and hours reach the next page through
                        // Preferences.
                        nm = new New_Map();
                        DateTime dt = DateTimeService.ConvertFromUnixTime(long.Parse(await GardaNor.App.ApiService.GetTime()));
                        TimeSpan dtTime = new TimeSpan(dt.Hour, dt.Minute, dt.Second);
                        if (Hours1.Time < dtTime && Hours2.Time < Hours1.Time)
                        {
                            nm.DateStart = dt.AddDays(1).ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.AddDays(2).ToString("yyyy-MM-dd");
                        }
                        else if (Hours1.Time < dtTime)
                        {
                            nm.DateStart = dt.AddDays(1).ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                        }
                        else if (Hours2.Time < dtTime)
                        {
                            nm.DateStart = dt.ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                        }
                        else if (Hours2.Time < Hours1.Time)
                        {
                            nm.DateStart = dt.ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            nm.DateStart = dt.ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.ToString("yyyy-MM-dd");
                        }

                        // These are the same Preferences keys as in Map_PinClicked, so the pin and
                        // polygon paths leave the same set of values.
                        Preferences.Default.Set("page", "mapy");
                        Preferences.Default.Set("name1", name1);
                        Preferences.Default.Set("name2", name2);
                        Preferences.Default.Set("hourStart", h1a);
                        Preferences.Default.Set("hoursEnd", h2a);
                        Preferences.Default.Set("dateStart", nm.DateStart);
                        Preferences.Default.Set("dateEnd", nm.DateEnd);

                        map.Polygons.Clear();
                        map.Pins.Clear();
                        await Navigation.PushAsync(new Permissions(true));
                        break;
                    }
                    else if (p.Tag.ToString().Contains("wyłączone"))
                    {
                        // The polygon test looks for lower-case "wyłączone", while the pin handler
                        // looks for "Wyłączone"; the matching is case-sensitive.
                        use = true;
                        await DisplayAlert(p.Tag.ToString(), "Łowisko jest wyłączone z użytku.", "OK");
                        break;
                    }
                }
                if (!use)
                {
                    var answer = await DisplayAlert(p.Tag.ToString(), $"Łowisko jest wolne.", "Dodaj", "Anuluj");

                    if (answer)
                    {
                        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                        {
                            await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                            return;
                        }
                        // A free polygon's tag uses the same " :" and ": " layout as a pin label.
                        string name1 = StringHelper.Before(p.Tag.ToString(), " :");
                        string name2 = StringHelper.After(p.Tag.ToString(), ": ");

                        nm = new New_Map { Name1 = name1, Name2 = name2, HourStart = h1a, HourEnd = h2a };
                        DateTime dt = DateTimeService.ConvertFromUnixTime(long.Parse(await GardaNor.App.ApiService.GetTime()));
                        TimeSpan dtTime = new TimeSpan(dt.Hour, dt.Minute, dt.Second);
                        if (Hours1.Time < dtTime && Hours2.Time < Hours1.Time)
                        {
                            nm.DateStart = dt.AddDays(1).ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.AddDays(2).ToString("yyyy-MM-dd");
                        }
                        else if (Hours1.Time < dtTime)
                        {
                            nm.DateStart = dt.AddDays(1).ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                        }
                        else if (Hours2.Time < dtTime)
                        {
                            nm.DateStart = dt.ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                        }
                        else if (Hours2.Time < Hours1.Time)
                        {
                            nm.DateStart = dt.ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            nm.DateStart = dt.ToString("yyyy-MM-dd");
                            nm.DateEnd = dt.ToString("yyyy-MM-dd");
                        }

                        DateTime start = DateTime.Parse(nm.DateStart + " " + nm.HourStart);
                        DateTime end = DateTime.Parse(nm.DateEnd + " " + nm.HourEnd);
                        // This is the same limit as for pins: 09:00 on the day after the server
                        // date.
                        DateTime latestEnd = dt.Date.AddHours(33);
                        if (_viewModel.ToNine.Equals("1"))
                        {
                            if (end > latestEnd)
                            {
                                await DisplayAlert("Nowy wpis", $"Możesz ustawić polowanie maksymalnie do godziny 9:00.", "OK");
                                return;
                            }
                        }
                        // Unlike the pin path, this path clears the map objects before pushing the
                        // new-entry page.
                        map.Polygons.Clear();
                        map.Pins.Clear();
                        await Navigation.PushAsync(new Nowy_Wpis_Mapy(nm));
                    }
                }
            }
            catch
            {
                await DisplayAlert("Nowy wpis z mapy", "Błąd polygonu - brak informacji.", "OK");
            }
        }
        catch
        {
            // The outer catch covers exceptions thrown before the inner try, such as in the hour
            // formatting above.
            await DisplayAlert("Nowy wpis z mapy", "Błąd polygonu - brak informacji.", "OK");
        }
    }

    /// <summary>
    /// Reacts to changes of the start picker's Time property and does nothing while busy is set. It
    /// keeps the end after the start, and otherwise reloads the map objects for the new window.
    /// </summary>
    private async void Hours1_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (!busy)
        {
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                // When the new start passes the end, the end moves to one hour after the start,
                // capped at 23:59 so it stays within the day. Start 22:30 with end 21:00 gives
                // 23:30, and start 23:15 gives 23:59. This branch returns without reloading the
                // map.
                if (Hours2.Time < Hours1.Time)
                {
                    if (Hours1.Time.Value.Hours >= 23)
                    {
                        Hours2.Time = new TimeSpan(23, 59, 0);
                    }
                    else
                    {
                        Hours2.Time = Hours1.Time.Value.Add(new TimeSpan(1, 0, 0));
                    }
                    return;
                }
                else
                {
                    // The finally makes Add_ObjectsAsync run even if clearing the collections
                    // throws.
                    try
                    {
                        map.Polygons.Clear();
                        map.Pins.Clear();
                    }
                    finally
                    {
                        await Add_ObjectsAsync();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reacts to the end picker: it recomputes the window's dates and, when ToNine is "1", warns if
    /// the end falls after 09:00 the next day. Unlike in the tap handlers, the warning stops
    /// nothing, and the map is cleared and reloaded either way.
    /// </summary>
    private async void Hours2_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (!busy)
        {
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                // Hours2 repeats the window placement so it can check the 9:00 limit against
                // server time; when that cannot be had (null) or does not parse, against the device
                // clock.
                DateTime dt = long.TryParse(await GardaNor.App.ApiService.GetTime(), out long czas) ? DateTimeService.ConvertFromUnixTime(czas) : DateTime.Now;
                TimeSpan dtTime = new TimeSpan(dt.Hour, dt.Minute, dt.Second);
                string DateStart = "", DateEnd = "";
                if (Hours1.Time < dtTime && Hours2.Time < Hours1.Time)
                {
                    DateStart = dt.AddDays(1).ToString("yyyy-MM-dd");
                    DateEnd = dt.AddDays(2).ToString("yyyy-MM-dd");
                }
                else if (Hours1.Time < dtTime)
                {
                    DateStart = dt.AddDays(1).ToString("yyyy-MM-dd");
                    DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                }
                else if (Hours2.Time < dtTime)
                {
                    DateStart = dt.ToString("yyyy-MM-dd");
                    DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                }
                else if (Hours2.Time < Hours1.Time)
                {
                    DateStart = dt.ToString("yyyy-MM-dd");
                    DateEnd = dt.AddDays(1).ToString("yyyy-MM-dd");
                }
                else
                {
                    DateStart = dt.ToString("yyyy-MM-dd");
                    DateEnd = dt.ToString("yyyy-MM-dd");
                }
                // The seconds are cut off as in the tap handlers, so each string parses together
                // with its date.
                string h1h = Hours1.Time.ToString(), h2h = Hours2.Time.ToString();
                string hh1a = h1h.Remove(h1h.Length - 3), hh2a = h2h.Remove(h2h.Length - 3);
                DateTime start = DateTime.Parse(DateStart + " " + hh1a);
                DateTime end = DateTime.Parse(DateEnd + " " + hh2a);
                // Example with ToNine "1" at 10:00: 12:00–08:00 crosses midnight and ends tomorrow
                // at 08:00, which is inside the limit. 12:00–10:00 ends tomorrow at 10:00 and
                // triggers the warning.
                DateTime latestEnd = dt.Date.AddHours(33);
                if (_viewModel.ToNine.Equals("1"))
                {
                    if (end > latestEnd)
                    {
                        await DisplayAlert("Nowy wpis", $"Możesz ustawić polowanie maksymalnie do godziny 9:00.", "OK");
                    }
                }
                try
                {
                    map.Polygons.Clear();
                    map.Pins.Clear();
                }
                finally
                {
                    await Add_ObjectsAsync();
                }
            }
        }
    }

    private async void marker_filters_Clicked(object? sender, EventArgs? e)
    {
        // Runs OnMarkerFiltersButtonClicked on a thread-pool thread and awaits it, so the handler
        // resumes only after it finishes.
        await Task.Run(() =>
        {
            OnMarkerFiltersButtonClicked();
        });
    }
    /// <summary>
    /// Switches the map style by the picker's display text. Hybrid and satellite clear any tile
    /// layers and turn traffic off. The BDOL view sets MapType.None so that only its two 256-pixel
    /// tile layers are drawn. Any other choice gives the street map with traffic shown.
    /// </summary>
    private void Picker_SelectedIndexChanged(object? sender, EventArgs? e)
    {
        if (mapStyle.Items[mapStyle.SelectedIndex] == "Widok hybrydowy")
        {
            map.TileLayers.Clear();
            map.MapType = MapType.Hybrid;
            map.IsTrafficEnabled = false;
        }
        else if (mapStyle.Items[mapStyle.SelectedIndex] == "Widok satelitarny")
        {
            map.TileLayers.Clear();
            map.MapType = MapType.Satellite;
            map.IsTrafficEnabled = false;
        }
        else if (mapStyle.SelectedItem.ToString() == "Widok BDOL")
        {
            map.MapType = MapType.None;
            map.IsTrafficEnabled = false;
            // The tile URL puts zoom, then row y, then column x into the path, in that order.
            TileLayer t1 = TileLayer.FromTileUri((int x, int y, int zoom) => new Uri($"https://mapserver.bdl.lasy.gov.pl/arcgis/rest/services/WMTS_BDL/MapServer/tile/{zoom}/{y}/{x}"), 256);
            TileLayer t2 = TileLayer.FromTileUri((int x, int y, int zoom) => new Uri($"https://mapserver.bdl.lasy.gov.pl/arcgis/rest/services/WMTS_BDL_Obwody_lowieckie/MapServer/tile/{zoom}/{y}/{x}"), 256);
            // The higher ZIndex draws the hunting-district layer t2 above t1.
            t1.ZIndex = 0;
            t2.ZIndex = 2;
            map.TileLayers.Add(t2);
            map.TileLayers.Add(t1);
        }
        else
        {
            map.TileLayers.Clear();
            map.MapType = MapType.Street;
            map.IsTrafficEnabled = true;
        }
    }
}

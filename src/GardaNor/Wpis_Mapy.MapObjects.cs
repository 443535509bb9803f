/*
 * Fills the map with areas and markers fetched from the API for the district and address in
 * _viewModel, then centres the camera on that district. Each returned item is a polygon or a
 * marker, described by a JSON string in its overlays field. Each one is compared with the entries
 * in used against the time window chosen in Hours1 and Hours2, and shown as occupied when they
 * overlap. Entries flagged unclickable append an entry of their own to used, which the later
 * checks read. Markers are also handed to the category cache, and SetupMarkerPinFilter runs once
 * after all items are placed.
 */
using Elmevo.Models;
using Elmevo.ViewModel;
using Maui.GoogleMaps;
using Mopups.Pages;
using Newtonsoft.Json.Linq;
using System.Net;

namespace GardaNor
{
    public partial class Wpis_Mapy : Elmevo.FilterableMap
    {
        /// <summary>
        /// Sets busy for the whole load and clears it only at the end; the early return taken when
        /// the reply has no tab list leaves busy set.
        /// </summary>
        private async Task Add_ObjectsAsync()
        {
            // Declared once and reassigned for each item, so it always holds the JSON of the item
            // being processed.
            dynamic overlay;
            busy = true;
            await Task.Delay(500);

            // Starts from a wide view at zoom 4 and replaces it with the district's own position
            // once GetDetailedMap answers.
            await map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(52.251363, 21.026031), 4, 0, 0)));
            // The hybrid map type is set whether or not permission is granted; only the
            // my-location layer and its button depend on the answer.
            if (await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
            {
                // Location permission was granted
                map.MapType = Maui.GoogleMaps.MapType.Hybrid;
                map.UiSettings.MyLocationButtonEnabled = true;
                map.MyLocationEnabled = true;
            }
            else
            {
                map.MapType = Maui.GoogleMaps.MapType.Hybrid;
                // Location permission was not granted
            }

            using (WebClient wc = new WebClient())
            {
                // A null reply shows the authorisation/API error alert, and the district camera
                // request further down still runs.
                var reply = await App.ApiService.ShowMap(_viewModel.SelectedDistrict, _viewModel.Address);

                if (reply != null)
                {
                    // A reply whose tab list is null is treated as the areas being switched off:
                    // an alert is shown and the page is popped before anything is drawn.
                    if (reply.tab == null)
                    {
                        await DisplayAlert("Nowy wpis z mapy", "Łowiska są wyłączone!", "OK");
                        await Navigation.PopAsync();
                        return;
                    }
                    // Types other than "polygon" and "marker" match neither branch and are
                    // skipped.
                    foreach (var itm in reply.tab)
                    {
                        if (itm.type == "polygon")
                        {
                            string nazwa_low = itm.nazwa_low;
                            string nazwa = itm.name;
                            // overlays is a JSON string, not an object, so it is cast and parsed
                            // here; a parse failure is not caught in this method.
                            overlay = JObject.Parse((string)itm.overlays);

                            Polygon poly = new Polygon();
                            // Each path element is read as a [latitude, longitude] pair, in that
                            // order.
                            foreach (var d in overlay.path)
                            {
                                poly.Positions.Add(new Position((double)d[0], (double)d[1]));
                            }

                            poly.IsClickable = true;
                            // The border is a translucent yellow, while the fill below comes from
                            // the item's own colour when it has one.
                            poly.StrokeColor = Color.FromRgba(255, 255, 0, 0.20);
                            poly.StrokeWidth = 3;
                            try
                            {
                                // Any failure reading or converting extraData.color, such as a
                                // string FromArgb cannot parse, falls back to the same light green
                                // as a missing colour.
                                if (overlay != null && overlay.extraData != null && overlay.extraData.color != null)
                                {
                                    string color = overlay.extraData.color;
                                    var colr = Microsoft.Maui.Graphics.Color.FromArgb(color);
                                    // Only the RGB parts of the parsed colour are kept; the alpha
                                    // is forced to 0.20 so every area stays see-through.
                                    poly.FillColor = Color.FromRgba(colr.Red, colr.Green, colr.Blue, 0.20);
                                }
                                else
                                {
                                    poly.FillColor = Color.FromRgba(204, 255, 204, 0.20);
                                }
                            }
                            catch (Exception)
                            {
                                poly.FillColor = Color.FromRgba(204, 255, 204, 0.20);
                            }


                            // This default tag is replaced later if the area is marked disabled or
                            // found occupied.
                            poly.Tag = $"{nazwa_low} : {nazwa}";
                            poly.ZIndex = 1000;

                            // The number label is placed at the plain average of the vertices
                            // rather than the area's geometric centroid. For a square with corners
                            // at 0 and 1 it lands at (0.5, 0.5), but uneven vertex spacing pulls
                            // it toward the denser side.
                            if (App.ShouldShowHuntingGroundNumber)
                            {
                                var totalLng = 0d;
                                var totalLat = 0d;
                                var count = 0d;
                                foreach (var item in poly.Positions)
                                {
                                    totalLng += item.Longitude;
                                    totalLat += item.Latitude;
                                    count++;
                                }

                                // Worked example: the vertices (52.0, 21.0), (52.0, 21.2) and
                                // (52.2, 21.0) give centerLat 52.0667 and centerLng 21.0667.
                                var centerLng = totalLng / count;
                                var centerLat = totalLat / count;
                                // The label is drawn as a ground overlay spanning 0.004 degrees
                                // each way around the centre, so it scales with zoom. ZIndex 1003
                                // keeps it above the polygon's 1000.
                                GroundOverlay groundOverlay = new GroundOverlay()
                                {
                                    IsVisible = true,
                                    Transparency = 0.0f,
                                    Bounds = new Bounds(new Position(centerLat - 0.002, centerLng - 0.002), new Position(centerLat + 0.002, centerLng + 0.002)),
                                    Icon = BitmapDescriptorFactory.FromView(() => new Frame
                                    {
                                        CornerRadius = 0,
                                        WidthRequest = 40,
                                        HeightRequest = 20,
                                        HorizontalOptions = LayoutOptions.Center,
                                        VerticalOptions = LayoutOptions.Center,
                                        Padding = 1,
                                        BackgroundColor = Colors.Transparent,
                                        BorderColor = Colors.Transparent,
                                        Content = new Label
                                        {
                                            Text = itm.nr_low,
                                            FontSize = DeviceInfo.Platform == DevicePlatform.Android ? 12 : 6, // Adjust size for visibility
                                            TextColor = App.HuntingGroundNumberColor,
                                        }
                                    }),
                                    ZIndex = 1003,
                                    Tag = itm.nr_low,
                                };

                                // The label is added before the fewer-than-three-positions check
                                // below, so it is placed even for a polygon that is later skipped.
                                map.GroundOverlays.Add(groundOverlay);
                            }

                            // The raw text of extraData, when there is one, is searched first so
                            // that the indexer below is only read when the key is present.
                            if (overlay.extraData != null && overlay.extraData.ToString().Contains("unclickable"))
                            {
                                // The flag must equal 1; any other value leaves the area with its
                                // normal tag.
                                if (overlay.extraData["unclickable"] == 1)
                                {
                                    poly.Tag = $"{nazwa_low} | {nazwa} | łowisko wyłączone.";
                                    // Records an entry in used that starts now and ends two days
                                    // later, with both hour strings set to zero. It stores nazwa
                                    // in Name and nazwa_low in Name_Miejsce.
                                    used.Add(new UsesDistrictsModel { Start = DateTime.Now.ToString(), End = DateTime.Now.AddDays(2).ToString(), Name = nazwa, Name_Miejsce = nazwa_low, EndH = new TimeSpan(0, 0, 0).ToString(), StartH = new TimeSpan(0, 0, 0).ToString() });
                                }
                            }

                            try
                            {
                                // Stops at the first entry that overlaps, so one match is enough
                                // to mark the area occupied.
                                foreach (var booking in used)
                                {
                                    // Hours1.Time and Hours2.Time are nullable, and .Value throws
                                    // when either is empty. That exception is caught below and
                                    // shown as an alert.
                                    var h1 = DateTime.Now.Date + Hours1.Time;
                                    var h2 = DateTime.Now.Date + Hours2.Time;
                                    // Only whole hours are compared. With Hours1 at 21:15 and the
                                    // clock at 21:30, 21 is not below 21, so the window stays on
                                    // today; from 22:00 it moves to tomorrow.
                                    if (Hours1.Time.Value.Hours < DateTime.Now.Hour)
                                    {
                                        h1 = DateTime.Now.Date.AddDays(1) + Hours1.Time;
                                        h2 = DateTime.Now.Date.AddDays(1) + Hours2.Time;
                                    }
                                    // An end hour before the start hour means the window crosses
                                    // midnight, e.g. 20:00 to 04:00 ends on the day after its start.
                                    if (Hours2.Time.Value.Hours < Hours1.Time.Value.Hours)
                                        h2 = h2.Value.AddDays(1);

                                    // Parsing uses the current culture, matching the way the
                                    // synthetic entries above were written with
                                    // DateTime.Now.ToString().
                                    DateTime dt = Convert.ToDateTime(booking.Start);
                                    DateTime dt2 = Convert.ToDateTime(booking.End);
                                    TimeSpan x1 = TimeSpan.Parse(booking.StartH);
                                    TimeSpan x2 = TimeSpan.Parse(booking.EndH);
                                    var dt3 = dt.Add(x1);
                                    var dt4 = dt2.Add(x2);

                                    // The three tests catch a window start inside the entry, a
                                    // window end inside it, or a window that encloses it. Each
                                    // test also requires the item's name to equal Name_Miejsce and
                                    // its nazwa_low to equal Name.
                                    if ((itm.name == booking.Name_Miejsce && itm.nazwa_low == booking.Name && h1 >= dt3 && h1 <= dt4)
                                        || (itm.name == booking.Name_Miejsce && itm.nazwa_low == booking.Name && h2 >= dt3 && h2 <= dt4)
                                        || (itm.name == booking.Name_Miejsce && itm.nazwa_low == booking.Name && h1 <= dt3 && h2 >= dt4))
                                    {
                                        // Red fill and the occupied tag replace whatever colour
                                        // and tag were set earlier.
                                        poly.FillColor = Color.FromRgba(255, 0, 0, 0.20);
                                        poly.Tag = $"{nazwa_low} | {nazwa} | łowisko zajęte.";
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An error here shows its message but does not stop the area from
                                // being added below.
                                await DisplayAlert("Polygon", ex.Message, "OK");
                            }

                            // Fewer than three vertices cannot form an area, so such items are
                            // neither added nor given a click handler.
                            if (poly.Positions.Count < 3)
                            {
                                continue;
                            }

                            // The handler is attached only to polygons that reach the map.
                            poly.Clicked += Polygon_Clicked;
                            map.Polygons.Add(poly);
                        }

                        // Markers go through the same disabled and occupied steps as polygons, but
                        // the result shows in the label, address and icon instead of the fill.
                        if (itm.type == "marker")
                        {
                            string nazwa_low = itm.nazwa_low;
                            string nazwa = itm.name;
                            overlay = JObject.Parse((string)itm.overlays);
                            Pin pin = new Pin();
                            // coordinates is read as [latitude, longitude], the same order as
                            // polygon paths.
                            pin.Position = new Position((double)overlay.coordinates[0], (double)overlay.coordinates[1]);
                            pin.Type = PinType.Place;
                            pin.ZIndex = 1;

                            if (overlay.extraData != null && overlay.extraData.ToString().Contains("unclickable"))
                            {
                                if (overlay.extraData["unclickable"] == 1)
                                {
                                    pin.Label = $"{nazwa_low} : {nazwa} (Wyłączone)";
                                    used.Add(new UsesDistrictsModel { Start = DateTime.Now.ToString(), End = DateTime.Now.AddDays(2).ToString(), Name = nazwa, Name_Miejsce = nazwa_low, EndH = new TimeSpan(0, 0, 0).ToString(), StartH = new TimeSpan(0, 0, 0).ToString() });
                                }
                                else
                                    pin.Label = $"{nazwa_low} : {nazwa}";
                            }
                            else
                                pin.Label = $"{nazwa_low} : {nazwa}";

                            // The icon is chosen before the booking check, so an occupied marker
                            // replaces it below.
                            pin.Icon = SetPinIcon((string)overlay.icon);

                            // "Wolne" is the default shown when used is empty or no entry matches.
                            pin.Address = "Wolne";
                            try
                            {
                                foreach (var booking in used)
                                {
                                    var h1x = DateTime.Now.Date + Hours1.Time;
                                    var h2x = DateTime.Now.Date + Hours2.Time;
                                    if (Hours1.Time.Value.Hours < DateTime.Now.Hour)
                                    {
                                        h1x = DateTime.Now.Date.AddDays(1) + Hours1.Time;
                                        h2x = DateTime.Now.Date.AddDays(1) + Hours2.Time;
                                    }
                                    if (Hours2.Time.Value.Hours < Hours1.Time.Value.Hours)
                                        h2x = h2x.Value.AddDays(1);

                                    DateTime dt = Convert.ToDateTime(booking.Start);
                                    DateTime dt2 = Convert.ToDateTime(booking.End);
                                    TimeSpan x1 = TimeSpan.Parse(booking.StartH);
                                    TimeSpan x2 = TimeSpan.Parse(booking.EndH);
                                    var dt3 = dt.Add(x1);
                                    var dt4 = dt2.Add(x2);

                                    if ((itm.name == booking.Name_Miejsce && itm.nazwa_low == booking.Name && h1x >= dt3 && h1x <= dt4)
                                        || (itm.name == booking.Name_Miejsce && itm.nazwa_low == booking.Name && h2x >= dt3 && h2x <= dt4)
                                        || (itm.name == booking.Name_Miejsce && itm.nazwa_low == booking.Name && h1x <= dt3 && h2x >= dt4))
                                    {
                                        // Replacing ":00" trims whole minutes and seconds from the
                                        // hour strings. For example, "08:00:00" becomes "08" and
                                        // "08:30:00" becomes "08:30".
                                        pin.Address = $"Zajęte przez: {booking.User} Od: {booking.StartH.ToString().Replace(":00", "")} Do: {booking.EndH.ToString().Replace(":00", "")}";
                                        pin.Icon = null;
                                        try
                                        {
                                            // Builds a bundled resource name from the icon path.
                                            // For example, "img/mapa/tower_green.png" becomes
                                            // "tower_red48". The icon is cleared first, so if
                                            // FromBundle throws the pin keeps the default marker.
                                            string iconPin = overlay.icon.ToString().Replace("img/mapa/", "").Replace("green", "red").Replace(".png", "");
                                            pin.Icon = BitmapDescriptorFactory.FromBundle(iconPin + "48");
                                        }
                                        catch
                                        {
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        // Reset on every non-matching entry; because a match
                                        // breaks out, the final value is "Wolne" only when nothing
                                        // matched.
                                        pin.Address = "Wolne";
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert("Marker", ex.Message, "OK");
                            }

                            try
                            {
                                map.Pins.Add(pin);
                                // Registers the pin under its category so SetupMarkerPinFilter can
                                // show or hide it. Failures from either call are ignored and the
                                // loop continues.
                                AddMarkerPinToCategoryCache(pin, itm.kategoria);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    // Runs once after every item is placed, so the filter sees the full set of
                    // cached pins.
                    SetupMarkerPinFilter();
                }
                else
                {
                    await DisplayAlert("Nowy wpis z mapy", "Niepowodzenie autoryzacji lub błąd API", "OK");
                }

                // Requested even when the map items failed to load, so the camera still moves to
                // the district.
                var jsonResult = await App.ApiService.GetDetailedMap(_viewModel.SelectedDistrict, _viewModel.Address);
                if (jsonResult != null)
                {
                    // Lat and Lon are parsed with the invariant culture, but the zoom in
                    // PowiekszenieMapy uses the current culture, so a decimal comma or point in it
                    // depends on the device settings.
                    await map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(double.Parse(jsonResult.Lat, System.Globalization.CultureInfo.InvariantCulture), double.Parse(jsonResult.Lon, System.Globalization.CultureInfo.InvariantCulture)), double.Parse(jsonResult.PowiekszenieMapy), 0, 0)));
                }
            }
            // Reached on both the success and the null-reply paths, but not after the early return
            // for a missing tab list.
            busy = false;
        }
    }
}

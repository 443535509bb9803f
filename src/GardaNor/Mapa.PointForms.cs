/*
 * Collects map points for two forms, a route form and a single-point form, either from long
 * presses on the map or from typed coordinates, and saves them. A long press is routed by which
 * form page is visible and which input toggle is on; with neither form active it drops one
 * removable marker instead. Both forms add entries to the shared poly list and advance the shared
 * count_points_route counter, and each save handler walks poly in order and sends it row by row
 * through SaveRoute or SavePoints. Those methods post each row to the server or, without internet
 * or on a failed upload, insert it into the local Coordinates_Temp table. The handlers that hide
 * the user's own and the public points clear map items by polyline colour and pin type, so the pin
 * types chosen when points are placed decide which handler removes them.
 */
namespace GardaNor
{
    using System;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Networking;
    using Maui.GoogleMaps;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.Specialized;
    using System.Net;

    public partial class Mapa : Elmevo.FilterableMap
    {
        /// <summary>
        /// Checks the modes in a fixed order: route form with touch input, route form with typed
        /// input, point form with touch input, point form with typed input, and only then the
        /// single marker. The first match wins, so a press while the route page is visible and
        /// touch is on never reaches the point-form branches. In every form branch the picker must
        /// have a selection: SelectedIndex of -1 makes the Items lookup throw, and in the route
        /// branches that happens after the pin is built but before anything is added to poly or the
        /// map.
        /// </summary>
        private void Map_MapLongClicked(object sender, MapLongClickedEventArgs e)
        {
            if (route_page2.IsVisible && touch.IsToggled)
            {

                ypin = new Maui.GoogleMaps.Pin();
                double lat = e.Point.Latitude;
                double lon = e.Point.Longitude;
                ypin.Position = new Position(lat, lon);
                ypin.Icon = BitmapDescriptorFactory.FromBundle("road48");
                ypin.Type = PinType.SavedPin;
                ypin.Label = name_point.Text;

                // Each channel is drawn from 0 to 255, so every press gets its own colour, for
                // example (12, 200, 87).
                Microsoft.Maui.Graphics.Color randomColor = Microsoft.Maui.Graphics.Color.FromRgb(rnd.Next(256), rnd.Next(256), rnd.Next(256));

                Elmevo.db.Polylines marker = new Elmevo.db.Polylines()
                {
                    Latitude = lat,
                    Longitude = lon,
                    Name = name_point.Text,
                    Type = type_point.Items[type_point.SelectedIndex].ToString()

                };

                // The point is appended to poly, the same list save_route_Clicked walks later. Its
                // position in the list becomes its row number when saved.
                poly.Add(marker);

                // A new polyline is built on every press from all of poly, not only the latest
                // point. After three presses the map holds three lines, covering one, two and
                // three points, each with its own random colour. The line field keeps only the
                // newest of them.
                line = new Polyline
                {
                    StrokeColor = randomColor,
                    StrokeWidth = 3,
                };

                // The tag is the route name as it stands at this press, so renaming the route
                // between presses gives the lines different tags.
                line.Tag = name_route.Text;

                try
                {
                    foreach (var p in poly)
                    {
                        // The positions are copied from poly in insertion order, which is the
                        // order the route is drawn.
                        line.Positions.Add(new Position(p.Latitude, p.Longitude));
                    }

                    map.Polylines.Add(line);
                }
                catch { }

                // The pin is added even if building the line failed, because the empty catch above
                // swallows any error from the line.
                map.Pins.Add(ypin);



                // The counter is shared with the point form. It feeds the next default name, and
                // the cancel and save handlers reset it to 1.
                count_points_route = count_points_route + 1;


                // The automatic numbering goes on after a name the user typed too: the field then
                // gets the next "Punkt nr." name and the counter keeps counting.
                if (name_point.Text.Contains("Punkt"))
                {
                    name_point.Text = "Punkt nr. " + count_points_route.ToString();
                }
                else
                {
                    name_point.Text = "Punkt nr. " + count_points_route.ToString();
                }

            }
            else
            {

                // Reached only when the route touch branch did not apply. This branch mirrors it
                // but reads the name and type from the write_* controls that belong to the
                // typed-input view.
                if (route_page2.IsVisible && write.IsToggled)
                {
                    ypin = new Maui.GoogleMaps.Pin();
                    double lat = e.Point.Latitude;
                    double lon = e.Point.Longitude;
                    ypin.Position = new Position(lat, lon);
                    ypin.Icon = BitmapDescriptorFactory.FromBundle("road48");
                    ypin.Type = PinType.SavedPin;
                    ypin.Label = write_name_point.Text;

                    Microsoft.Maui.Graphics.Color randomColor = Microsoft.Maui.Graphics.Color.FromRgb(rnd.Next(256), rnd.Next(256), rnd.Next(256));

                    Elmevo.db.Polylines marker = new Elmevo.db.Polylines()
                    {
                        Latitude = lat,
                        Longitude = lon,
                        Name = write_name_point.Text,
                        Type = write_type_point.Items[write_type_point.SelectedIndex].ToString()

                    };

                    poly.Add(marker);

                    line = new Polyline
                    {
                        StrokeColor = randomColor,
                        StrokeWidth = 3,
                    };

                    line.Tag = name_route.Text;

                    try
                    {
                        foreach (var p in poly)
                        {
                            line.Positions.Add(new Position(p.Latitude, p.Longitude));
                        }

                        map.Polylines.Add(line);
                    }
                    catch { }

                    map.Pins.Add(ypin);

                    // After this the name field shows the next number. For example, with the
                    // counter at 1 before the press, it becomes 2 and the field reads "Punkt nr.
                    // 2".
                    count_points_route = count_points_route + 1;
                    if (write_name_point.Text.Contains("Punkt"))
                    {
                        write_name_point.Text = "Punkt nr. " + count_points_route.ToString();
                    }
                    else
                    {
                        write_name_point.Text = "Punkt nr. " + count_points_route.ToString();
                    }


                }
                else
                {
                    // Point-form branches add a pin and a poly entry but draw no polyline, so
                    // single points stay unconnected on the map.
                    if (point_page2.IsVisible && touch1.IsToggled)
                    {

                        ypin = new Maui.GoogleMaps.Pin();
                        var lat = e.Point.Latitude;
                        var lon = e.Point.Longitude;

                        ypin.Position = new Position(lat, lon);

                        // Every one of the three known types gets PinType.Generic here, which
                        // cancel_my_Clicked later removes. Any other picker text leaves the pin's
                        // type and icon untouched.
                        if (type_point1.Items[type_point1.SelectedIndex].ToString() == "Zestrzał")
                        {
                            ypin.Type = PinType.Generic;
                            ypin.Icon = BitmapDescriptorFactory.FromBundle("zestrzal48");
                        }
                        else
                        {
                            if (type_point1.Items[type_point1.SelectedIndex].ToString() == "Postrzałek")
                            {
                                ypin.Type = PinType.Generic;
                                ypin.Icon = BitmapDescriptorFactory.FromBundle("postrzalek48");
                            }
                            else
                            {
                                if (type_point1.Items[type_point1.SelectedIndex].ToString() == "Urządzenie")
                                {
                                    ypin.Type = PinType.Generic;
                                    ypin.Icon = BitmapDescriptorFactory.FromBundle("marker1_green48");
                                }
                            }
                        }
                        ypin.Label = name_point1.Text;
                        // ToString uses the current culture, so a comma decimal separator is
                        // turned into a dot. For example, 52,2297 becomes "52.2297". These string
                        // fields keep the last placed position.
                        lng = lon.ToString().Replace(",", ".");
                        this.lat = lat.ToString().Replace(",", ".");

                        map.Pins.Add(ypin);

                        Elmevo.db.Polylines marker = new Elmevo.db.Polylines()
                        {
                            Latitude = lat,
                            Longitude = lon,
                            Name = name_point1.Text,
                            Type = type_point1.Items[type_point1.SelectedIndex].ToString()

                        };

                        poly.Add(marker);

                        count_points_route = count_points_route + 1;
                        if (name_point1.Text.Contains("Punkt"))
                        {
                            name_point1.Text = "Punkt nr. " + count_points_route.ToString();
                        }
                        else
                        {
                            name_point1.Text = "Punkt nr. " + count_points_route.ToString();
                        }
                    }
                    else
                    {
                        if (point_page2.IsVisible && write1.IsToggled)
                        {

                            ypin = new Maui.GoogleMaps.Pin();
                            var lat = e.Point.Latitude;
                            var lon = e.Point.Longitude;

                            ypin.Position = new Position(lat, lon);
                            // Unlike the touch branch, the typed branch maps the types to
                            // different pin types: Zestrzał to Generic, Postrzałek to Place and
                            // Urządzenie to SavedPin. A Postrzałek pin is therefore removed by
                            // cancel_ident_Clicked rather than cancel_my_Clicked.
                            if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Zestrzał")
                            {
                                ypin.Type = PinType.Generic;
                                ypin.Icon = BitmapDescriptorFactory.FromBundle("zestrzal48");
                            }
                            else
                            {
                                if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Postrzałek")
                                {
                                    ypin.Type = PinType.Place;
                                    ypin.Icon = BitmapDescriptorFactory.FromBundle("postrzalek48");
                                }
                                else
                                {
                                    if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Urządzenie")
                                    {
                                        ypin.Type = PinType.SavedPin;
                                        ypin.Icon = BitmapDescriptorFactory.FromBundle("marker1_green48");
                                    }
                                }
                            }
                            ypin.Label = write_name_point1.Text;
                            lng = lon.ToString().Replace(",", ".");
                            this.lat = lat.ToString().Replace(",", ".");

                            map.Pins.Add(ypin);

                            // The stored name and type come from the write_* controls, as the pin
                            // label and icon do.
                            Elmevo.db.Polylines marker = new Elmevo.db.Polylines()
                            {
                                Latitude = lat,
                                Longitude = lon,
                                Name = write_name_point1.Text,
                                Type = write_type_point1.Items[write_type_point1.SelectedIndex].ToString()

                            };

                            // Goes into the same poly list used by the route form, so whatever is
                            // in poly when a save runs is sent together.
                            poly.Add(marker);

                            count_points_route = count_points_route + 1;

                            if (write_name_point1.Text.Contains("Punkt"))
                            {
                                write_name_point1.Text = "Punkt nr. " + count_points_route.ToString();
                            }
                            else
                            {
                                write_name_point1.Text = "Punkt nr. " + count_points_route.ToString();
                            }
                        }
                        else
                        {
                            // Neither form is taking input, so the press moves the single marker.
                            // The previous one is removed first, which keeps at most one marker
                            // from this path on the map. The empty catch covers a call made before
                            // any marker exists.
                            try
                            {
                                map.Pins.Remove(sms_pin);
                            }
                            catch { }

                            sms_pin = new Maui.GoogleMaps.Pin();
                            var lat = e.Point.Latitude;
                            var lon = e.Point.Longitude;

                            sms_pin.Position = new Position(lat, lon);
                            sms_pin.Icon = BitmapDescriptorFactory.FromBundle("marker_green48");
                            sms_pin.Type = PinType.Generic;
                            // The marker is not added to poly or saved. Only lat and lng record
                            // where it is.
                            sms_pin.Label = "Twój marker";
                            lng = lon.ToString().Replace(",", ".");
                            this.lat = lat.ToString().Replace(",", ".");

                            // The handler is attached to each new marker, so tapping the marker
                            // removes it.
                            sms_pin.Clicked += Sms_pin_Clicked;

                            map.Pins.Add(sms_pin);

                        }
                    }
                }
            }


        }

        /// <summary>
        /// Removes whichever pin raised the event, using the sender rather than the sms_pin field.
        /// </summary>
        private void Sms_pin_Clicked(object sender, EventArgs e)
        {
            Pin myPin = sender as Pin;
            map.Pins.Remove(myPin);
        }

        /// <summary>
        /// Turning touch on turns write off, but turning touch off does not turn write on, so both
        /// can be off. In that case next_route_Clicked shows the touch view, and long presses on
        /// the route page fall through to the later branches.
        /// </summary>
        private void touch_Toggled(object sender, ToggledEventArgs e)
        {
            if (touch.IsToggled)
            {
                write.IsToggled = false;
            }
        }

        private void write_Toggled(object sender, ToggledEventArgs e)
        {
            if (write.IsToggled)
            {
                touch.IsToggled = false;
            }
        }

        /// <summary>
        /// Hides the route form and returns it to its first page, resets the shared counter to 1
        /// and selects the first type in both pickers.
        /// </summary>
        private void cancel_route_Clicked(object sender, EventArgs e)
        {
            route_view.IsVisible = false;
            route_page1.IsVisible = true;
            route_page2.IsVisible = false;
            route_write_view.IsVisible = false;
            route_touch_view.IsVisible = false;
            count_points_route = 1;
            type_point.SelectedIndex = 0;
            write_type_point.SelectedIndex = 0;
        }

        /// <summary>
        /// Does the same as cancel_route_Clicked, for the second cancel button.
        /// </summary>
        private void cancel2_route_Clicked(object sender, EventArgs e)
        {
            route_view.IsVisible = false;
            route_page1.IsVisible = true;
            route_page2.IsVisible = false;
            route_write_view.IsVisible = false;
            route_touch_view.IsVisible = false;
            count_points_route = 1;
            type_point.SelectedIndex = 0;
            write_type_point.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs the filter method on a thread-pool thread through Task.Run and waits for it, so any
        /// exception it throws comes back here.
        /// </summary>
        private async void marker_filters_Clicked(object sender, EventArgs e)
        {
            await Task.Run(() => OnMarkerFiltersButtonClicked());
        }

        /// <summary>
        /// The form is closed and reset before the rows are sent, so the counter and pickers are
        /// already back at their defaults even if saving fails.
        /// </summary>
        private async void save_route_Clicked(object sender, EventArgs e)
        {
            route_view.IsVisible = false;
            route_page1.IsVisible = true;
            route_page2.IsVisible = false;
            route_write_view.IsVisible = false;
            route_touch_view.IsVisible = false;
            count_points_route = 1;
            type_point.SelectedIndex = 0;
            write_type_point.SelectedIndex = 0;

            // Row numbers start at 1 and follow the order of poly. With three points the rows go
            // out as lp "1", "2" and "3".
            int count_rows = 1;


            try
            {
                foreach (var p in poly)
                {
                    // Rows are awaited one at a time. An exception stops the loop, and rows sent
                    // or stored before it stay saved.
                    await SaveRoute(count_rows.ToString(), p.Latitude.ToString().Replace(",", "."), p.Longitude.ToString().Replace(",", "."), p.Name, p.Type);

                    count_rows++;
                }


                // SaveRoute keeps a row whose upload failed offline, so success means each row was
                // sent or queued. Only local database errors reach the catch below.
                await DisplayAlert("Mapa", "Ścieżkę zapisano poprawnie.", "OK");
            }
            catch { await DisplayAlert("Mapa", "Błąd zapisu ścieżki.", "OK"); }

        }

        /// <summary>
        /// Sends one row online, or writes it to Coordinates_Temp when there is no internet or the
        /// upload fails. Network state is checked per row, so a single save can be split between
        /// the server and local storage.
        /// </summary>
        private async Task SaveRoute(string lp, string lat, string lon, string name_p, string type_p, bool offline = false)
        {

            // When offline is true the network check is skipped and the row goes straight to the
            // local table. The failure path below uses this to store a row whose upload failed.
            if (!offline && Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            {

                using (WebClient wb = new WebClient())
                {
                    // The identifier, route name and sharing choice are read from the form
                    // controls when each row is sent, not from the poly entry. Every row of one
                    // save therefore carries the same values for them.
                    NameValueCollection data = new NameValueCollection
                    {
                        ["method"] = "ZapiszPunktyMapy",
                        ["identyfikator"] = ident_point.Text,
                        ["lat"] = lat,
                        ["lon"] = lon,
                        ["nazwa"] = name_p,
                        ["typ_usera"] = user_type,
                        ["rodzaj_punktu"] = type_p,
                        ["lp"] = lp,
                        ["login"] = login,
                        ["nazwa_sciezki"] = name_route.Text
                    };

                    // The sharing toggle is sent as "T" when on and "N" when off.
                    if (share_point.IsToggled)
                    {
                        data["udostepnij"] = "T";
                    }
                    else { data["udostepnij"] = "N"; }

                    // A failed upload keeps the row offline, to be sent later like one saved
                    // without internet.
                    try
                    {
                        // UploadValuesTaskAsync sends the collection as a form-encoded POST to
                        // address. The response body is not read.
                        await wb.UploadValuesTaskAsync(address, "POST", data);
                    }
                    catch
                    {
                        // The recursive call takes the offline branch, and the return stops the
                        // rest of this call from running after the row is stored.
                        await SaveRoute(lp, lat, lon, name_p, type_p, true);
                        return;
                    }

                }

            }
            else
            {

                db_localization.Table<Elmevo.db.Coordinates_Temp>();

                // The lp argument is not stored offline. LP gets a new GUID instead, so the row
                // number from the save loop does not reach the local table.
                Elmevo.db.Coordinates_Temp ap = new Elmevo.db.Coordinates_Temp()
                {
                    IDENTYFIKATOR = ident_point.Text,

                    LAT = lat,

                    LON = lon,

                    NAZWA = name_p,

                    TYP_USERA = user_type,

                    NAZWA_SCIEZKI = name_route.Text,

                    LOGIN = login,

                    RODZAJ_PUNKTU = type_p,

                    LP = GenerateIDSQL(),

                };

                if (share_point.IsToggled)
                {
                    ap.UDOSTEPNIJ = "T";
                }
                else { ap.UDOSTEPNIJ = "N"; }
                // Errors from this insert are not caught here and reach the caller's catch.
                await db_localization.InsertAsync(ap);

            }
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens.
        /// </summary>
        public string GenerateIDSQL()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Works like SaveRoute but reads the identifier, route name and sharing toggle from the
        /// point form's controls (ident_point1, name_route1, share_point1).
        /// </summary>
        private async Task SavePoints(string lp, string lat, string lon, string name_p, string type_p, bool offline = false)
        {

            if (!offline && Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            {

                using (WebClient wb = new WebClient())
                {
                    NameValueCollection data = new NameValueCollection
                    {
                        ["method"] = "ZapiszPunktyMapy",
                        ["identyfikator"] = ident_point1.Text,
                        ["lat"] = lat,
                        ["lon"] = lon,
                        ["nazwa"] = name_p,
                        ["typ_usera"] = user_type,
                        ["rodzaj_punktu"] = type_p,
                        ["lp"] = lp,
                        ["login"] = login,
                        ["nazwa_sciezki"] = name_route1.Text
                    };

                    if (share_point1.IsToggled)
                    {
                        data["udostepnij"] = "T";
                    }
                    else { data["udostepnij"] = "N"; }

                    try
                    {
                        await wb.UploadValuesTaskAsync(address, "POST", data);
                    }
                    catch
                    {
                        // As in SaveRoute, the retry with offline set to true stores the row
                        // locally, and the return ends this call.
                        await SavePoints(lp, lat, lon, name_p, type_p, true);
                        return;
                    }

                }

            }
            else
            {

                db_localization.Table<Elmevo.db.Coordinates_Temp>();

                Elmevo.db.Coordinates_Temp ap = new Elmevo.db.Coordinates_Temp()
                {
                    IDENTYFIKATOR = ident_point1.Text,

                    LAT = lat,

                    LON = lon,

                    NAZWA = name_p,

                    TYP_USERA = user_type,

                    NAZWA_SCIEZKI = name_route1.Text,

                    LOGIN = login,

                    RODZAJ_PUNKTU = type_p,

                    LP = GenerateIDSQL(),

                };

                if (share_point1.IsToggled)
                {
                    ap.UDOSTEPNIJ = "T";
                }
                else { ap.UDOSTEPNIJ = "N"; }
                await db_localization.InsertAsync(ap);

            }
        }

        /// <summary>
        /// Moves from the route form's first page to the second and shows the typed-input view when
        /// write is on, otherwise the touch view. This makes route_page2 visible, which the
        /// long-press and typed-point handlers require.
        /// </summary>
        private void next_route_Clicked(object sender, EventArgs e)
        {
            route_page1.IsVisible = false;
            route_page2.IsVisible = true;

            if (write.IsToggled)
            {
                route_write_view.IsVisible = true;
            }
            else
            {
                route_touch_view.IsVisible = true;
            }

        }

        /// <summary>
        /// Returns to the first page and hides both input views. Points already in poly and the
        /// counter are kept.
        /// </summary>
        private void back_route_Clicked(object sender, EventArgs e)
        {
            route_page1.IsVisible = true;
            route_page2.IsVisible = false;
            route_write_view.IsVisible = false;
            route_touch_view.IsVisible = false;
        }

        /// <summary>
        /// Adds a route point from typed coordinates. Both "," and "." are accepted as the decimal
        /// separator. Input that does not parse, or no input, leads to the alert.
        /// </summary>
        private void next_point_route_Clicked(object sender, EventArgs e)
        {
            // Acts only while the route page is on typed input, so the button does nothing in
            // touch mode.
            if (route_page2.IsVisible && write.IsToggled)
            {


                ypin = new Maui.GoogleMaps.Pin();
                double lat, lon;
                try
                {
                    // A comma is turned into a dot before parsing with the invariant culture. For
                    // example, "52,23" becomes 52.23.
                    lat = double.Parse(latitude_point_route.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    lon = double.Parse(longitude_point_route.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    DisplayAlert("Mapa", "Podane współrzędne nie są prawidłowe", "OK");
                    // The return keeps a point with bad coordinates out of poly and off the map.
                    return;
                }

                ypin.Position = new Position(lat, lon);
                ypin.Icon = BitmapDescriptorFactory.FromBundle("man");

                // The route picker's "Ogólny", "Miejsce" and "Zapisany marker" map to Generic,
                // Place and SavedPin. Any other text leaves the pin type as created. The picker
                // lookups here are outside the try, so a missing selection throws rather than
                // showing the alert.
                if (write_type_point.Items[write_type_point.SelectedIndex].ToString() == "Ogólny")
                {
                    ypin.Type = PinType.Generic;

                }
                else
                {
                    if (write_type_point.Items[write_type_point.SelectedIndex].ToString() == "Miejsce")
                    {
                        ypin.Type = PinType.Place;
                    }
                    else
                    {
                        if (write_type_point.Items[write_type_point.SelectedIndex].ToString() == "Zapisany marker")
                        {
                            ypin.Type = PinType.SavedPin;
                        }
                    }
                }
                // The label comes from write_name_point (the typed form's field), which the numbering
                // below updates.
                ypin.Label = write_name_point.Text;
                lng = lon.ToString().Replace(",", ".");
                this.lat = lat.ToString().Replace(",", ".");

                Microsoft.Maui.Graphics.Color randomColor = Microsoft.Maui.Graphics.Color.FromRgb(rnd.Next(256), rnd.Next(256), rnd.Next(256));

                Elmevo.db.Polylines marker = new Elmevo.db.Polylines()
                {
                    Latitude = lat,
                    Longitude = lon,
                    Name = write_name_point.Text,
                    Type = write_type_point.Items[write_type_point.SelectedIndex].ToString()

                };

                // As with long presses, each typed point appends to poly and a full new polyline
                // is drawn over all of poly.
                poly.Add(marker);

                line = new Polyline
                {
                    StrokeColor = randomColor,
                    StrokeWidth = 3,
                };

                line.Tag = name_route.Text;

                try
                {
                    foreach (var p in poly)
                    {
                        line.Positions.Add(new Position(p.Latitude, p.Longitude));
                    }

                    map.Polylines.Add(line);
                }
                catch { }

                map.Pins.Add(ypin);


                count_points_route = count_points_route + 1;

                if (write_name_point.Text.Contains("Punkt"))
                {
                    write_name_point.Text = "Punkt nr. " + count_points_route.ToString();
                }
                else
                {
                    write_name_point.Text = "Punkt nr. " + count_points_route.ToString();
                }

            }
        }


        /// <summary>
        /// Any failure is swallowed, including a SelectedIndex of -1 when the picker has no
        /// selection, after my_poly has already been cleared.
        /// </summary>
        private async void my_points_picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                my_poly.Clear();
                await ShowMyPoints(my_points_picker.Items[my_points_picker.SelectedIndex]);
            }
            catch
            {

            }

        }

        private void cancel_my_Clicked(object sender, EventArgs e)
        {
            // Builds a new list with the menu label switched back to "Pokaż". The list field
            // itself is unchanged, since Select produces copies.
            var modifiedList = list.Select(s => s.Replace("Schowaj moje punkty/ścieżki", "Pokaż moje punkty/ścieżki")).ToList();
            this.listView.ItemsSource = modifiedList;
            this.My_PointsBtn.Text = "Pokaż moje punkty/ścieżki";

            my_view.IsVisible = false;

            try
            {
                // The loop runs over a ToList snapshot, so removing lines from map.Polylines does
                // not disturb the enumeration.
                var plLines = map.Polylines.ToList();
                foreach (var pl in plLines)
                {
                    // Only lines drawn in exactly Colors.Blue are removed. Route lines drawn on
                    // long press get random colours, so they stay unless one happens to equal
                    // Blue.
                    if (pl.StrokeColor == Microsoft.Maui.Graphics.Colors.Blue)
                    {
                        map.Polylines.Remove(pl);
                    }
                }
            }
            catch { }

            try
            {
                var pins = map.Pins.ToList();
                foreach (var pn in pins)
                {
                    // Every Generic pin is removed, including the single long-press marker and
                    // point-form pins placed as Generic, not only pins loaded for the user.
                    if (pn.Type == PinType.Generic)
                    {
                        map.Pins.Remove(pn);
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// Mirrors cancel_my_Clicked for the public points, switching the "Schowaj publiczne" label
        /// back to "Pokaż publiczne".
        /// </summary>
        private void cancel_ident_Clicked(object sender, EventArgs e)
        {
            var modifiedList = list.Select(s => s.Replace("Schowaj publiczne punkty/ścieżki", "Pokaż publiczne punkty/ścieżki")).ToList();
            this.listView.ItemsSource = modifiedList;
            this.Public_PointsBtn.Text = "Pokaż publiczne punkty/ścieżki";

            ident_view.IsVisible = false;

            try
            {
                var plLines = map.Polylines.ToList();
                foreach (var pl in plLines)
                {
                    // Only lines in exactly Colors.Red are removed.
                    if (pl.StrokeColor == Microsoft.Maui.Graphics.Colors.Red)
                    {
                        map.Polylines.Remove(pl);
                    }
                }
            }
            catch { }

            try
            {
                var pins = map.Pins.ToList();
                foreach (var pn in pins)
                {
                    // Every Place pin is removed, including typed Postrzałek points and route
                    // points typed with type "Miejsce".
                    if (pn.Type == PinType.Place)
                    {
                        map.Pins.Remove(pn);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Keeps the point form's two input modes exclusive in the same way as touch_Toggled: both
        /// can be off, but turning one on turns the other off.
        /// </summary>
        private void touch1_Toggled(object sender, ToggledEventArgs e)
        {
            if (touch1.IsToggled)
            {
                write1.IsToggled = false;
            }
        }

        private void write1_Toggled(object sender, ToggledEventArgs e)
        {
            if (write1.IsToggled)
            {
                touch1.IsToggled = false;
            }
        }

        /// <summary>
        /// Resetting count_points_route here also restarts numbering for the route form, since both
        /// forms share the counter.
        /// </summary>
        private void cancel_points_Clicked(object sender, EventArgs e)
        {
            points_view.IsVisible = false;
            point_page1.IsVisible = true;
            point_page2.IsVisible = false;
            point_write_view.IsVisible = false;
            point_touch_view.IsVisible = false;
            count_points_route = 1;
            type_point1.SelectedIndex = 0;
            write_type_point1.SelectedIndex = 0;
        }

        /// <summary>
        /// When write1 is off, the touch view is shown, which covers the case where both toggles
        /// are off.
        /// </summary>
        private void next_point_Clicked(object sender, EventArgs e)
        {
            point_page1.IsVisible = false;
            point_page2.IsVisible = true;

            if (write1.IsToggled)
            {
                point_write_view.IsVisible = true;
            }
            else
            {
                point_touch_view.IsVisible = true;
            }
        }

        /// <summary>
        /// Places a point from typed coordinates. Parse errors and bad picker indexes lead to the
        /// alert. The point goes into poly, so "Zapisz" saves it.
        /// </summary>
        private void next_point_Clicked_1(object sender, EventArgs e)
        {
            // The whole body is inside the try, so a missing picker selection also ends in the
            // coordinates alert.
            if (point_page2.IsVisible && write1.IsToggled)
            {
                try
                {
                    var mypin = new Maui.GoogleMaps.Pin();
                    var lat = double.Parse(latitude_point.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    var lon = double.Parse(longitude_point.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                    mypin.Position = new Position(lat, lon);
                    // Only the icon is set from the type. The pin type is never assigned, so these
                    // pins keep whatever type a new Pin has, unlike long-press points of the same
                    // types.
                    if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Zestrzał")
                    {
                        mypin.Icon = BitmapDescriptorFactory.FromBundle("zestrzal48");
                    }
                    else
                    {
                        if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Postrzałek")
                        {
                            mypin.Icon = BitmapDescriptorFactory.FromBundle("postrzalek48");
                        }
                        else
                        {
                            if (write_type_point1.Items[write_type_point1.SelectedIndex].ToString() == "Urządzenie")
                            {
                                mypin.Icon = BitmapDescriptorFactory.FromBundle("marker1_green48");
                            }
                        }
                    }
                    mypin.Label = write_name_point1.Text;
                    lng = lon.ToString().Replace(",", ".");
                    this.lat = lat.ToString().Replace(",", ".");

                    map.Pins.Add(mypin);
                    poly.Add(new Elmevo.db.Polylines { Latitude = lat, Longitude = lon, Name = write_name_point1.Text, Type = write_type_point1.Items[write_type_point1.SelectedIndex].ToString() });

                    count_points_route = count_points_route + 1;

                    if (write_name_point1.Text.Contains("Punkt"))
                    {
                        write_name_point1.Text = "Punkt nr. " + count_points_route.ToString();
                    }
                    else
                    {
                        write_name_point1.Text = "Punkt nr. " + count_points_route.ToString();
                    }
                }
                catch
                {
                    DisplayAlert("Mapa", "Podane współrzędne nie są prawidłowe", "OK");
                }

            }
        }

        /// <summary>
        /// Returns to the point form's first page and hides both input views. Points already in
        /// poly and the counter are kept.
        /// </summary>
        private void back_point_Clicked(object sender, EventArgs e)
        {
            point_page1.IsVisible = true;
            point_page2.IsVisible = false;
            point_write_view.IsVisible = false;
            point_touch_view.IsVisible = false;
        }

        /// <summary>
        /// Does the same as cancel_points_Clicked, for the second cancel button.
        /// </summary>
        private void cancel2_point_Clicked(object sender, EventArgs e)
        {
            points_view.IsVisible = false;
            point_page1.IsVisible = true;
            point_page2.IsVisible = false;
            point_write_view.IsVisible = false;
            point_touch_view.IsVisible = false;
            count_points_route = 1;
            type_point1.SelectedIndex = 0;
            write_type_point1.SelectedIndex = 0;
        }

        /// <summary>
        /// As in save_route_Clicked, a row whose upload failed is kept offline, and only local
        /// database errors reach the catch.
        /// </summary>
        private async void save_point_Clicked(object sender, EventArgs e)
        {
            points_view.IsVisible = false;
            point_page1.IsVisible = true;
            point_page2.IsVisible = false;
            point_write_view.IsVisible = false;
            point_touch_view.IsVisible = false;
            count_points_route = 1;
            type_point1.SelectedIndex = 0;
            write_type_point1.SelectedIndex = 0;

            // Rows are numbered from 1 in poly order, as in save_route_Clicked.
            int count_rows = 1;


            try
            {
                foreach (var p in poly)
                {
                    // Each row goes through SavePoints, so the point form's identifier, route name
                    // and sharing toggle are used for every row, including rows placed through the
                    // route form if poly holds any.
                    await SavePoints(count_rows.ToString(), p.Latitude.ToString().Replace(",", "."), p.Longitude.ToString().Replace(",", "."), p.Name, p.Type);

                    count_rows++;
                }


                await DisplayAlert("Mapa", "Punkty zapisano poprawnie.", "OK");
            }
            catch { await DisplayAlert("Mapa", "Błąd zapisu punktów.", "OK"); }
        }

        /// <summary>
        /// Runs when the identifier field loses focus and passes its current text to
        /// AddIdentPoints. The handler is async void, so an exception from that call is not caught
        /// here.
        /// </summary>
        private async void ident_Unfocused(object sender, FocusEventArgs e)
        {
            await AddIdentPoints(ident.Text);

        }
    }

}

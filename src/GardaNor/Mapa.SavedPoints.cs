/*
 * Loads saved map points from the server by form POST and shows them on the map. AddIdentPoints
 * fills ident_points_picker with the distinct names of shared paths found for an identifier.
 * ShowMyPoints draws the current login's points for one path name as pins, and adds a blue
 * polyline when the points form a path. Both read a JSON object whose tab array holds one row per
 * point. Own drawings are recognised by blue stroke colour and PinType.Generic, so the cleanup
 * loops can find and remove them before a redraw or after a deletion.
 */
using Elmevo.db;
using Elmevo;
using Maui.GoogleMaps;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;

namespace GardaNor;

public partial class Mapa : FilterableMap
{
    private async Task AddIdentPoints(string ident)
    {
        // Names are collected first and added to the picker only after the request, so a failed
        // request still leaves the picker in a usable state.
        List<string> path_names = new List<string>();
        ident_points_picker.Items.Clear();
        // Outside the light theme, a placeholder item at index 0 takes the place of the picker
        // title as the visible prompt.
        if(theme != "light")
        {
            ident_points_picker.TextColor = Colors.White;
            ident_points_picker.Items.Add("Punkty/Ścieżki");
            ident_points_picker.SelectedIndex = 0;
            ident_points_picker.Title = string.Empty;
        }

        using (WebClient client = new WebClient())
        {

            NameValueCollection values = new NameValueCollection();
            values["method"] = "PokazPunktyMapy"; 
            values["identyfikator"] = ident;
            try{
                var response = await client.UploadValuesTaskAsync(address, "POST", values);
                try
                {
                    var responseString = string.Empty;
                    responseString = Encoding.UTF8.GetString(response);
                    // If parsing fails, the inner catch shows the "Brak identyfikatora" alert. A
                    // failed request is caught by the outer catch and ignored silently, leaving
                    // only the placeholder, if any.
                    dynamic d = JObject.Parse(responseString);
                    foreach (var row in d.tab)
                    {
                        // Only rows with udostepnij equal to "T" are counted, and rows with an
                        // empty path name are skipped.
                        if (row.udostepnij == "T")
                        {
                            string nazwaS = row.nazwa_sciezki;

                            if (nazwaS != string.Empty)
                            {
                                path_names.Add(nazwaS);
                            }
                        }
                    }
                }
                catch { await DisplayAlert("Mapa", "Brak identyfikatora", "OK"); }
            }
            catch { }
        }
        try
        {
            // Several points can share one path name, so duplicates are dropped. For example,
            // three rows named "A" and one named "B" give two picker items.
            foreach (string i in path_names.Distinct().ToList())
            {
                ident_points_picker.Items.Add(i);
            }
        }
        catch { }
		// Selects the placeholder again after the names are appended, so the prompt stays shown.
		if(theme != "light")
		{
			ident_points_picker.SelectedIndex = 0;
		}
    }

    /// <summary>
    /// Rysowanie punktów i ścieżek własnych
    /// </summary>
    private async Task ShowMyPoints(string name)
    {
        var latit = string.Empty;
        var longi = string.Empty;

        // Removes the own lines and pins drawn earlier, so only the requested path remains on the
        // map.
        foreach (var item in map.Polylines.ToList())
        {
            if (item.StrokeColor == Colors.Blue)
            {
                map.Polylines.Remove(item);
            }
        }
        foreach (var item in map.Pins.ToList())
        {
            if (item.Type == PinType.Generic)
            {
                map.Pins.Remove(item);
            }
        }
        // Resets my_poly so that polyline positions do not build up across calls.
        my_poly.Clear();
        string tag = string.Empty;
        string types = string.Empty;
        using (WebClient client = new WebClient())
        {

            NameValueCollection values = new NameValueCollection();
            values["method"] = "PokazMojePunktyMapy";
            values["login"] = login;
            try{
                var response = await client.UploadValuesTaskAsync(address, "POST", values);
                var responseString = string.Empty;
                responseString = Encoding.UTF8.GetString(response);

                dynamic d = JObject.Parse(responseString);
                foreach (var row in d.tab)
                {
                    // Rows that belong to other path names are skipped. latit and longi end up
                    // holding the last matched row, which the camera move at the end centres on.
                    if (row.nazwa_sciezki == name)
                    {
                        latit = row.lat;
                        longi = row.lon;

                        // A decimal comma becomes a dot before invariant parsing, so "52,25" gives
                        // 52.25 whatever the device culture.
                        double latitude = double.Parse(latit.Replace(",", "."), CultureInfo.InvariantCulture);
                        double longitude = double.Parse(longi.Replace(",", "."), CultureInfo.InvariantCulture);
                    
                        types = row.rodzaj_punktu;

                        var pin = new Pin
                        {
                            Position = new Position(latitude, longitude)
                        };
                        // Picks the icon by point type. A type with no match here keeps the
                        // default icon.
                        if (types == "Zestrzał")
                        {
                            pin.Icon = BitmapDescriptorFactory.FromBundle("zestrzal48");
                        }
                        if (types == "Postrzałek")
                        {
                            pin.Icon = BitmapDescriptorFactory.FromBundle("postrzalek48");
                        }
                        if (types == "Urządzenie")
                        {
                            pin.Icon = BitmapDescriptorFactory.FromBundle("marker1_green48");
                        }

                        // Only non-path rows are marked Generic, which is what the cleanup loops
                        // look for. Path rows get the road icon instead.
                        if (types != "Ścieżka")
                        {
                            pin.Type = PinType.Generic;
                        }
                        else
                        {
                            pin.Icon = BitmapDescriptorFactory.FromBundle("road48");
                        }
                        string label = row.nazwa;
                        pin.Label = label;
                        // The click handler reads the path name from Address and the point name
                        // from Label to identify the point in the delete request.
                        pin.Address = name;
                        pin.Clicked += async (sender, e) =>
                        {
                            var pl = (Pin)sender;
                            var ask = await DisplayAlert("Mapa", "Usunąć punkt?", "Tak", "Nie");
                            // The bool returned by DisplayAlert becomes "True" when "Tak" is
                            // chosen.
                            if (ask.ToString() == "True")
                            {
                                // delete
                                using (WebClient wb = new WebClient())
                                {
                                    var valuess = new NameValueCollection();
                                    valuess["method"] = "KasujPunktMapy";
                                    valuess["nazwa_sciezki"] = pl.Address.ToString();
                                    valuess["login"] = login;
                                    valuess["nazwa"] = pl.Label.ToString();
                                    try{
                                        await wb.UploadValuesTaskAsync(address, "POST", valuess);
                                    }
                                    catch{ }
                                }
                                // After deleting, AddMyPoints runs and own drawings are cleared.
                                // ShowMyPoints is not called again here.
                                await AddMyPoints();

                                foreach (var item in map.Polylines.ToList())
                                {
                                    if (item.StrokeColor == Colors.Blue)
                                    {
                                        map.Polylines.Remove(item);
                                    }
                                }
                                foreach (var item in map.Pins.ToList())
                                {
                                    if (item.Type == PinType.Generic)
                                    {
                                        map.Pins.Remove(item);
                                    }
                                }
                            }
                        };
                        map.Pins.Add(pin);
                        // Every matched row has the same path name, so tag ends up equal to the
                        // name argument.
                        tag = row.nazwa_sciezki;
                        Polylines p = new Polylines
                        {
                            Latitude = latitude,
                            Longitude = longitude,
                            Name = tag,
                            Type = types
                        };
                        // Each matched row goes into my_poly in response order, whatever its type.
                        my_poly.Add(p);
                    }
                }
            }
            catch { }

        }
        // types holds the type of the last matched row, so the line is drawn only when that row is
        // a path row. It stays empty if no row matched.
        if (types == "Ścieżka")
        {
            // Assigns the shared line field. The blue stroke is what the cleanup loops match on.
            line = new Polyline
            {
                StrokeColor = Colors.Blue,
                StrokeWidth = 3,
                IsClickable = true,
                Tag = tag
            };
            line.Clicked += async(sender, e) =>
            {
                var pl = sender as Polyline;
                var ask = await DisplayAlert("Mapa", "Usunąć ścieżkę?", "Tak", "Nie");
                if (ask.ToString() == "True")
                {
                    // delete
                    using (WebClient wb = new WebClient())
                    {
                        var values = new NameValueCollection();
                        values["method"] = "KasujSciezkeMapy";
                        // The polyline's Tag carries the path name, so the whole path is deleted
                        // in one request.
                        values["nazwa_sciezki"] = pl.Tag.ToString();
                        values["login"] = login;
                        try{
                            await wb.UploadValuesTaskAsync(address, "POST", values);
                        }
                        catch{ }
                    }
                    await AddMyPoints();

                    foreach (var item in map.Polylines.ToList())
                    {
                        if(item.StrokeColor == Colors.Blue)
                        {
                            map.Polylines.Remove(item);
                        }
                    }
                    foreach (var item in map.Pins.ToList())
                    {
                        if (item.Type == PinType.Generic)
                        {
                            map.Pins.Remove(item);
                        }
                    }
                }
            };
            try
            {
                // Vertices follow the order of the response rows, including any non-path rows of
                // the same name.
                foreach (var d in my_poly)
                {
                    line.Positions.Add(new Position(d.Latitude, d.Longitude));
                }
                map.Polylines.Add(line);
            }
            catch { }
        }
            // centrowanie mapy
            await map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(
                new Position(
                    double.Parse(latit.Replace(",", "."), CultureInfo.InvariantCulture),
                    double.Parse(longi.Replace(",", "."), CultureInfo.InvariantCulture)),
                double.Parse(zoom.Items[zoom.SelectedIndex].ToString().Substring(14)),
                0.0, 0.0)));


    }
}

/*
 * Fetches the points shared for one identifier from the server and draws the ones that belong to a
 * named path on the map, after removing the red lines and Place pins from an earlier call. Each
 * matching JSON row becomes a pin, with an icon chosen by its point type, and is also added to
 * my_poly in server order. If the last matching row is a path point, a red polyline is built from
 * my_poly. The camera then moves to the last matching point at the zoom level chosen in the zoom
 * picker.
 */
using Elmevo;
using Maui.GoogleMaps;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Globalization;

namespace GardaNor
{
    public partial class Mapa : FilterableMap
    {
        /// <summary>
        /// The name argument selects which path's rows are shown, while the identifier sent to the
        /// server comes from ident.Text.
        /// </summary>
        private async Task ShowIdentPoints(string name)
        {
            // These keep the raw strings of the last matching row, which are parsed again at the
            // end for the camera position.
            string lat = string.Empty;
            string lon = string.Empty;

            //usuwa linie zaron
            try
            {
                // ToList iterates over a copy, so removing items inside the loop does not change
                // the collection being enumerated. Red is the colour given to path lines below, so
                // this clears earlier path lines.
                foreach (var o in map.Polylines.ToList())
                {
                    if (o.StrokeColor == Colors.Red)
                    {
                        map.Polylines.Remove(o);
                    }
                }
            }
            catch { }

            try
            {
                // Only non-path pins are given the Place type below, so path pins are not removed
                // here.
                foreach (var o in map.Pins.ToList())
                {
                    if (o.Type == PinType.Place)
                    {
                        map.Pins.Remove(o);
                    }
                }
            }
            catch { }

            // Clearing my_poly here means the new line holds only points from this call.
            my_poly.Clear();
            string tag = string.Empty;
            // After the loop, type holds the last matching row's type, and that decides whether a
            // line is drawn.
            string type = string.Empty;
            using (var wb = new WebClient())
            {
                var data = new NameValueCollection();
                data["method"] = "PokazPunktyMapy";
                data["identyfikator"] = ident.Text;

                try
                {
                    var response = await wb.UploadValuesTaskAsync(address, "POST", data);
                    string responseInString = string.Empty;


                    responseInString = Encoding.UTF8.GetString(response);

                    //pobrana informacja ze stringa
                    dynamic json = JObject.Parse(responseInString);

                    //sprawdzenie po polach wezla czy ta informacja zawiera lat,lon

                    foreach (var row in json.tab)
                    {
                        // A row is used only if it is shared ("T") and lies on the requested path.
                        if (row.udostepnij == "T" && row.nazwa_sciezki == name)
                        {
                            lat = row.lat;
                            lon = row.lon;
                            // Commas are turned into dots before an invariant parse, so both
                            // "52,1" and "52.1" give 52.1.
                            double latitude = double.Parse(lat.Replace(",", "."), CultureInfo.InvariantCulture);
                            double longitude = double.Parse(lon.Replace(",", "."), CultureInfo.InvariantCulture);
                            type = row.rodzaj_punktu;
                            Pin pin = new Maui.GoogleMaps.Pin
                            {
                                Position = new Position(latitude, longitude)
                            };
                            // Types without a branch here keep the default pin icon.
                            if (type == "Zestrzał")
                            {
                                pin.Icon = Maui.GoogleMaps.BitmapDescriptorFactory.FromBundle("zestrzal48");
                            }
                            if (type == "Postrzałek")
                            {
                                pin.Icon = Maui.GoogleMaps.BitmapDescriptorFactory.FromBundle("postrzalek48");
                            }
                            if (type == "Urządzenie")
                            {
                                pin.Icon = Maui.GoogleMaps.BitmapDescriptorFactory.FromBundle("marker1_green48");
                            }
                            try
                            {
                                // Path points keep the default pin type, which exempts them from
                                // the Place cleanup at the start of the next call.
                                if (type != "Ścieżka")
                                {
                                    pin.Type = PinType.Place;
                                }
                                else
                                {
                                    pin.Icon = Maui.GoogleMaps.BitmapDescriptorFactory.FromBundle("road48");
                                }
                            }
                            catch
                            {
                                
                            }

                            string label = row.nazwa;
                            pin.Label = label;
                            map.Pins.Add(pin);

                            //uzupełnia dane liniii zaronowej
                            tag = row.nazwa_sciezki;

                            // Each point goes straight to
                            // my_poly, so my_poly keeps the server's order for the line.
                            my_poly.Add(new Elmevo.db.Polylines
                            {
                                Latitude = latitude,
                                Longitude = longitude,
                                Name = tag,
                                Type = type
                            });
                        }
                    }
                }
                catch
                {
                    
                }
            }

            // Only the last matching row is checked. For example, rows of type path, path,
            // Zestrzał draw no line.
            if (type == "Ścieżka")
            {
                line = new Polyline();
                line.StrokeColor = Colors.Red;
                line.StrokeWidth = 3;
                line.IsClickable = true;
                line.Tag = tag;
                try
                {
                    // The vertices follow my_poly, so the line keeps the order in which the server
                    // returned the points.
                    foreach (Elmevo.db.Polylines v in my_poly)
                    {
                        line.Positions.Add(new Position(v.Latitude, v.Longitude));
                    }

                    map.Polylines.Add(line);
                }
                catch
                {

                }

            }

            // Substring(14) drops the first 14 characters of the selected zoom item's text, and
            // the remainder is parsed as the zoom level. Bearing and tilt are both 0.
            await map.MoveCamera(Maui.GoogleMaps.CameraUpdateFactory.NewCameraPosition(new
                Maui.GoogleMaps.CameraPosition(new Maui.GoogleMaps.Position(
                    double.Parse(lat.Replace(",", "."), CultureInfo.InvariantCulture),
                        double.Parse(lon.Replace(",", "."), CultureInfo.InvariantCulture)),
                        double.Parse(zoom.Items[zoom.SelectedIndex].ToString().Substring(14)),
                0.0,
                0.0)));
        }
    }
}

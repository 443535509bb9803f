using System.Collections.Specialized;
using System.Net;
using System.Text;
using GeolocatorPlugin.Abstractions;
using Maui.GoogleMaps;
using Newtonsoft.Json.Linq;
using SQLite;

namespace GardaNor;

/// <summary>
/// The views Mapa builds in code, its state and the district's objects on the map.
/// </summary>
public partial class Mapa : Elmevo.FilterableMap
{
    Maui.GoogleMaps.Map map;
    StackLayout listViewStack;
    ListView listView;
    ToolbarItem Add_PointsBtn, Share_PointBtn, Show_DistrictBtn, Show_Group_PositionBtn, My_PointsBtn, Public_PointsBtn, Clean_MapBtn, Add_PathBtn, WeatherBtn;
    SQLiteConnection db_settings;
    SQLiteAsyncConnection db_localization;
    IGeolocator locator;
    // Set when the map started the shared listener itself (the menu page may already listen).
    bool locatorStarted;
    double locatorLatitude, locatorLongitude;
    double compassValue;
    bool _vibrated = false;
    bool check_position_group = false;
    // Set once the group refresh timer is created, so only one refresh timer is ever created.
    bool timerCreated = false;
    // The group refresh timer: stopped while the page is away, started again when it shows.
    IDispatcherTimer group_timer;
    List<string> list;
    Pin pinek, ypin, sms_pin;
    Polyline line;
    int count_points_route = 1;
    // Farther east than any longitude in micro-degrees (at most 180000000), so the ray of isInside
    // ends outside every polygon.
    const double INF = 1000000000;

    protected override Button markerFilterButton => marker_filter;

    struct Point
    {
        public double x, y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Draws the district's grounds and marked objects (PokazMape). The reply is kept in
    /// "jsonPoints", so without internet the last loaded objects are drawn.
    /// </summary>
    private async Task Add_ObjectsAsync()
    {
        string str_response = Preferences.Default.Get("jsonPoints", string.Empty);
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            using (WebClient wb = new WebClient())
            {
                var data = new NameValueCollection();
                data["method"] = "PokazMape";
                data["nr_obw"] = selected_district;
                try
                {
                    var response = await wb.UploadValuesTaskAsync(address, "POST", data);
                    str_response = Encoding.UTF8.GetString(response);
                    Preferences.Default.Set("jsonPoints", str_response);
                }
                catch { }
            }
        }

        try
        {
            dynamic dyn_response = JObject.Parse(str_response);
            if (dyn_response.status == "OK")
            {
                foreach (var item in dyn_response.tab)
                {
                    try
                    {
                        string nr = item.nazwa_low;
                        string name = item.name;
                        // The overlays field holds JSON as a string.
                        dynamic overlay = JObject.Parse((string)item.overlays);
                        if (item.type == "polygon")
                        {
                            Polygon polygon_overlay = new Polygon();
                            foreach (var obw in overlay.path)
                            {
                                polygon_overlay.Positions.Add(new Maui.GoogleMaps.Position((double)obw[0], (double)obw[1]));
                            }
                            polygon_overlay.IsClickable = true;
                            polygon_overlay.StrokeColor = Color.FromRgba(255, 255, 0, 153);
                            polygon_overlay.StrokeWidth = 3;
                            polygon_overlay.FillColor = Color.FromRgba(204, 255, 204, 77);
                            polygon_overlay.Tag = nr + " : " + name;
                            polygon_overlay.ZIndex = 1000;
                            polygon_overlay.Clicked += Polygon_Clicked;
                            map.Polygons.Add(polygon_overlay);
                        }
                        else if (item.type == "marker")
                        {
                            // "Obwód" in the address is what "Schowaj obwód" removes; SavedPin keeps
                            // the pin out of the sweeps of own, public and group points.
                            Pin pin = new Pin
                            {
                                Position = new Maui.GoogleMaps.Position((double)overlay.coordinates[0], (double)overlay.coordinates[1]),
                                Type = PinType.SavedPin,
                                Label = nr + " : " + name,
                                Address = "Obwód " + selected_district,
                                Icon = BitmapDescriptorFactory.FromBundle(((string)overlay.icon).Replace("img/mapa/", "").Replace(".png", "") + "48")
                            };
                            map.Pins.Add(pin);
                            AddMarkerPinToCategoryCache(pin, item.kategoria);
                        }
                    }
                    catch { }
                }
                SetupMarkerPinFilter();
            }
            else
            {
                await DisplayAlert("Mapa", "Niepowodzenie autoryzacji lub błąd API", "OK");
            }
        }
        catch { }

        // The camera moves to the district, as on the entry map.
        var jsonResult = await App.ApiService.GetDetailedMap(selected_district, address);
        if (jsonResult != null)
        {
            await map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Maui.GoogleMaps.Position(double.Parse(jsonResult.Lat, System.Globalization.CultureInfo.InvariantCulture), double.Parse(jsonResult.Lon, System.Globalization.CultureInfo.InvariantCulture)), double.Parse(jsonResult.PowiekszenieMapy), 0, 0)));
        }
    }
}

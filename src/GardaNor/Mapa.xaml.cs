/*
 * Builds a map page with a menu, a Google map, a compass overlay and GPS tracking, and warns the
 * user when their position leaves a marked area on the map. The constructor builds the toolbar or
 * list menu for the platform, opens the SQLite settings store and applies the user's settings and
 * light or dark colours, then wires the map style picker and starts location and compass events.
 * Compass readings are kept in compassValue. Whenever the camera goes idle, Ruch turns the camera
 * bearing to that heading if compass mode is on. Each position update stores the coordinates and
 * picks the first polygon containing the position as the watched area. When the exit-warning
 * preference is on, the update shows or hides insideError and vibrates once per exit, using a
 * ray-casting point-in-polygon test on coordinates scaled by 1,000,000.
 */
using Elmevo;
using Elmevo.db;
using Elmevo.Services;
using GeolocatorPlugin;
using GeolocatorPlugin.Abstractions;
using Maui.GoogleMaps;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using RelativeLayout = Microsoft.Maui.Controls.Compatibility.RelativeLayout;
using Constraint = Microsoft.Maui.Controls.Compatibility.Constraint;

namespace GardaNor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Mapa : FilterableMap
    {
        /// <summary>
        /// Path of the settings database; the constructor opens it synchronously and reads only the
        /// row whose ID is "1".
        /// </summary>
        string settings = Path.Combine(FileSystem.AppDataDirectory, "settings2.db3");
        /// <summary>
        /// Path of the second database, opened by the constructor as an asynchronous connection.
        /// </summary>
        string localization = Path.Combine(FileSystem.AppDataDirectory, "localization.db3");
        /// <summary>
        /// Compared with "light" after settings load; any other value, including the empty default
        /// when no row with ID "1" exists, selects the dark palette.
        /// </summary>
        string theme = string.Empty;
        string address = string.Empty;
        public string login = string.Empty;
        string user_type = string.Empty;
        string route_line = string.Empty;
        string group = string.Empty;
        string distances = string.Empty;
        string selected_district = string.Empty;
        /// <summary>
        /// Text forms of the last GPS fix, always with a dot as decimal separator regardless of
        /// culture.
        /// </summary>
        string lat = string.Empty, lng = string.Empty;
        string rec = string.Empty;
        ObservableCollection<Polylines> poly = new ObservableCollection<Polylines>();
        ObservableCollection<Polylines> my_poly = new ObservableCollection<Polylines>();
        Random rnd = new Random();

        /// <summary>
        /// Overwritten at the end of the constructor from the "compass" preference; while true,
        /// Ruch re-rotates the camera after every idle.
        /// </summary>
        bool moveMap = true;
        public Mapa()
        {
            // An exception at any step skips every later setup step, and the empty catch at the
            // end hides it, so the order of the steps below matters.
            try
            {
                InitializeComponent();

                BindingContext = new CompassViewModel();

                // Asks the platform service registered for IScreenInterface for a wake lock before
                // any map work starts.
                DependencyService.Get<IScreenInterface>().RequestWakeLock();
                listViewStack = new StackLayout { IsVisible = false };
                listView = new ListView
                {
                    IsVisible = true, VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromArgb("#336633"),
                    SeparatorColor = Colors.Transparent
                };

                listViewStack.Children.Add(listView);
                // With AbsoluteLayoutFlags.All each Rect value is proportional: left edge,
                // bottom-aligned, half the parent's width and its full height.
                AbsoluteLayout.SetLayoutBounds(listViewStack, new Rect(0, 1, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(listViewStack, AbsoluteLayoutFlags.All);
                listView.ItemSelected += listView_ItemSelected;
                OnPropertyChanged();

                // iOS gets one "more" toolbar item backed by the hidden list, and Android gets
                // nine secondary toolbar items. Any other platform gets neither menu.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    var addPoints = new ToolbarItem
                    {
                        IconImageSource = "more.png",
                        Text = "more",
                    };
                    addPoints.Clicked += more_Clicked;
                    ToolbarItems.Add(addPoints);
                    // Same nine labels in the same order as the Android items below, so a change
                    // to one menu must be mirrored in the other.
                    list = new List<string>() { "Dodaj punkty", "Udostępnij ostatni punkt", "Schowaj obwód", "Pokaż pozycję grupy", "Pokaż moje punkty/ścieżki", "Pokaż publiczne punkty/ścieżki", "Czyść mapę", "Rysuj ścieżkę", "Pokaż pogodę" };
                    listView.ItemsSource = list;
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    Add_PointsBtn = new ToolbarItem { Text = "Dodaj punkty", Order = ToolbarItemOrder.Secondary };
                    Add_PointsBtn.Clicked += Add_PointsBtnClicked;

                    Share_PointBtn = new ToolbarItem { Text = "Udostępnij ostatni punkt", Order = ToolbarItemOrder.Secondary };
                    Share_PointBtn.Clicked += Share_PointBtnClicked;

                    Show_DistrictBtn = new ToolbarItem { Text = "Schowaj obwód", Order = ToolbarItemOrder.Secondary };
                    Show_DistrictBtn.Clicked += Show_DistrictBtnClicked;


                    Show_Group_PositionBtn = new ToolbarItem { Text = "Pokaż pozycję grupy", Order = ToolbarItemOrder.Secondary };
                    Show_Group_PositionBtn.Clicked += Show_Group_PositionBtnClicked;

                    My_PointsBtn = new ToolbarItem { Text = "Pokaż moje punkty/ścieżki", Order = ToolbarItemOrder.Secondary };
                    My_PointsBtn.Clicked += My_PointsBtnClicked;

                    Public_PointsBtn = new ToolbarItem { Text = "Pokaż publiczne punkty/ścieżki", Order = ToolbarItemOrder.Secondary };
                    Public_PointsBtn.Clicked += Public_PointsBtnClicked;

                    Clean_MapBtn = new ToolbarItem { Text = "Czyść mapę", Order = ToolbarItemOrder.Secondary };
                    Clean_MapBtn.Clicked += Clean_MapBtnClicked;

                    Add_PathBtn = new ToolbarItem { Text = "Rysuj ścieżkę", Order = ToolbarItemOrder.Secondary };
                    Add_PathBtn.Clicked += Add_PathBtnClicked;

                    WeatherBtn = new ToolbarItem { Text = "Pokaż pogodę", Order = ToolbarItemOrder.Secondary };
                    WeatherBtn.Clicked += WeatherBtn_Clicked;

                    ToolbarItems.Add(Add_PointsBtn);
                    ToolbarItems.Add(Share_PointBtn);
                    ToolbarItems.Add(Show_DistrictBtn);
                    ToolbarItems.Add(Show_Group_PositionBtn);
                    ToolbarItems.Add(My_PointsBtn);
                    ToolbarItems.Add(Public_PointsBtn);
                    ToolbarItems.Add(Clean_MapBtn);
                    ToolbarItems.Add(Add_PathBtn);
                    ToolbarItems.Add(WeatherBtn);

                }
                Title = "Navi";
                // Both connections must be open before the settings loop further down reads
                // db_settings.
                db_settings = new SQLiteConnection(settings);
                db_localization = new SQLiteAsyncConnection(localization);

                // Location updates are requested at most once per second and only after a move of
                // at least 3 units of distance; each one raises Locator_PositionChanged.
                locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 3;
                locator.PositionChanged += Locator_PositionChanged;
                locatorStarted = !locator.IsListening;
                locator.StartListeningAsync(TimeSpan.FromSeconds(1), 3);

                // Each preference is read only when its key exists; otherwise the field keeps its
                // empty default.
                if (Preferences.Default.ContainsKey("district"))
                {

                    selected_district = Preferences.Default.Get("district", string.Empty);
                }

                if (Preferences.Default.ContainsKey("address"))
                {


                    address = Preferences.Default.Get("address", string.Empty);

                }

                zoom.Items.Add("Powiększenie x10");
                zoom.Items.Add("Powiększenie x15");
                zoom.Items.Add("Powiększenie x17");
                zoom.Items.Add("Powiększenie x19");
                // Index 2 makes the third label the default zoom choice.
                zoom.SelectedIndex = 2;

                style_map.Items.Add("Widok hybrydowy");
                style_map.Items.Add("Widok satelitarny");
                style_map.Items.Add("Widok drogowy");
                style_map.Items.Add("Widok BDOL");
                // Index 0 matches the MapType.Hybrid given to the map below. The style handler is
                // attached later, so setting the index here does not run it.
                style_map.SelectedIndex = 0;

                // The 30-unit bottom margin works with the -35 bottom margin of mapStack to set
                // how far the map extends at the bottom.
                map = new Maui.GoogleMaps.Map
                {
                    MapType = MapType.Hybrid,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 30),
                   

                };
                map.MyLocationEnabled = true;
                map.UiSettings.MyLocationButtonEnabled = true;
                Compass.ReadingChanged += Compass_ReadingChanged;
                map.MapLongClicked += Map_MapLongClicked;

                // The map fills the whole relative layout. Kompas, added after it, is drawn on top
                // at offset (5,5) as a fixed 75 by 75 square.
                RelativeLayout mapLayout = new RelativeLayout();
                mapLayout.Children.Add(map,
                                   Constraint.Constant(0),
                                   Constraint.Constant(0),
                                   Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                   Constraint.RelativeToParent((parent) => { return parent.Height; }));

                mapLayout.Children.Add(Kompas,
                   Constraint.Constant(5),
                   Constraint.Constant(5),
                   Constraint.RelativeToParent((parent) => { return 75; }),
                   Constraint.RelativeToParent((parent) => { return 75; }));

                StackLayout mapStack = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, -35) };
                mapStack.Children.Add(mapLayout);

                // Children stack top to bottom in the order added: the menu list and input panels
                // sit above the map, and menu and insideError sit below it.
                StackLayout pageLayout = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
                pageLayout.Children.Add(listViewStack);
                pageLayout.Children.Add(points_view);
                pageLayout.Children.Add(route_view);
                pageLayout.Children.Add(my_view);
                pageLayout.Children.Add(ident_view);
                pageLayout.Children.Add(weather);
                pageLayout.Children.Add(mapStack);
                pageLayout.Children.Add(menu);
                pageLayout.Children.Add(insideError);

                AbsoluteLayout.SetLayoutBounds(pageLayout, new Rect(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(pageLayout, AbsoluteLayoutFlags.All);
                Content = pageLayout;

                // Takes the first row with ID "1" and stops. If no row matches, every
                // configuration field stays empty.
                foreach (var item in db_settings.Table<Settings>())
                {
                    if (item.ID == "1")
                    {
                        try
                        {
                            login = item.LOGIN;
                            theme = item.THEME;
                            user_type = item.CONFIGURATION_TYPE;
                            route_line = item.CONFIGURATION_LINE;
                            group = item.CONFIGURATION_GROUP;
                            // Keeps the first two characters of the interval, so "30s" gives "30".
                            // A shorter or null value throws, the alert shows the message, and the
                            // fields set above keep their values.
                            distances=item.CONFIGURATION_INTERVAL.Substring(0, 2);

                        }
                        catch (Exception es)
                        {
                            DisplayAlert("Ustawienia", es.Message, "OK");
                        }
                        break;
                    }
                }

                if (theme.Equals("light"))
                {
                    Resources = new ResourceDictionary {
                        {"backgroundColor",Color.FromArgb("#ffffff")},
                        {"textColor", Color.FromArgb("#000000")},
                        {"backgroundTextColor", Color.FromArgb("#ffffff")},
                        {"placeholder", Colors.LightGray}
                    };
                }
                else
                {
                    Resources = new ResourceDictionary {
                        {"backgroundColor", Color.FromArgb("#414040")},
                        {"textColor", Color.FromArgb("#ffffff")},
                        {"backgroundTextColor", Color.FromArgb("#3f3f3f")},
                        {"placeholder", Color.FromArgb("#696a69")}
                    };
                }

                // Chooses the layer by the selected label text. Any label not matched by the first
                // three branches falls through to the street map with traffic shown.
                style_map.SelectedIndexChanged += (a, b) =>
                {
                    if (style_map.Items[style_map.SelectedIndex] == "Widok hybrydowy")
                    {
                        map.TileLayers.Clear();
                        map.MapType = MapType.Hybrid;
                        map.IsTrafficEnabled = false;
                    }
                    else if (style_map.Items[style_map.SelectedIndex] == "Widok satelitarny")
                    {
                        map.TileLayers.Clear();
                        map.MapType = MapType.Satellite;
                        map.IsTrafficEnabled = false;
                    }
                    else
                    if (style_map.SelectedItem.ToString() == "Widok BDOL")
                    {
                        // MapType.None hides the base map, so only the two tile layers added below
                        // are visible.
                        map.MapType = MapType.None;
                        map.IsTrafficEnabled = false;

                        // Each tile is fetched as a 256-pixel image, with the zoom, row (y) and
                        // column (x) placed in that order in the path.
                        var obwodowy = TileLayer.FromTileUri((x, y, zoom) => new Uri($"https://mapserver.bdl.lasy.gov.pl/arcgis/rest/services/WMTS_BDL_Obwody_lowieckie/MapServer/tile/{zoom}/{y}/{x}"), 256);
                        var bdot = TileLayer.FromTileUri((x, y, zoom) => new Uri($"https://mapserver.bdl.lasy.gov.pl/arcgis/rest/services/WMTS_BDL/MapServer/tile/{zoom}/{y}/{x}"), 256);
                        // The layer with the higher ZIndex draws on top, so the district borders
                        // (obwodowy) lie over the forest base map (bdot).
                        obwodowy.ZIndex = 2;
                        bdot.ZIndex = 0;
                        map.TileLayers.Add(bdot);
                        map.TileLayers.Add(obwodowy);
                    }

                    else
                    {
                        map.TileLayers.Clear();
                        map.MapType = MapType.Street;
                        map.IsTrafficEnabled = true;
                    }
                };

               

                // Numeric keyboards for the four coordinate entry fields.
                longitude_point_route.Keyboard = Keyboard.Numeric;
                latitude_point_route.Keyboard = Keyboard.Numeric;
                longitude_point.Keyboard = Keyboard.Numeric;
                latitude_point.Keyboard = Keyboard.Numeric;

                type_point.Items.Add("Ścieżka");
                type_point.SelectedIndex = 0;

                type_point1.Items.Add("Zestrzał");
                type_point1.Items.Add("Postrzałek");
                type_point1.Items.Add("Urządzenie");
                type_point1.SelectedIndex = 0;

                write_type_point.Items.Add("Ścieżka");
                write_type_point.SelectedIndex = 0;

                write_type_point1.Items.Add("Zestrzał");
                write_type_point1.Items.Add("Postrzałek");
                write_type_point1.Items.Add("Urządzenie");
                write_type_point1.SelectedIndex = 0;

                // The entry is pre-filled with the group read from settings.
                ident.Text = group;
                ident.Unfocus();

                // Starts at zoom 6 with bearing 45 and tilt 0; the argument order is target, zoom,
                // bearing, tilt, the same order Ruch uses.
                map.InitialCameraUpdate = CameraUpdateFactory.NewCameraPosition(
                new CameraPosition(new Maui.GoogleMaps.Position(52.251363, 21.026031), 6, 45, 0));
                // Every time the camera stops moving, Ruch may turn it toward the compass heading.
                map.CameraIdled += Map_CameraIdled;

                // Only the exact value "tak" shows the compass and enables map rotation; any other
                // value or a missing key turns both off.
                if (Preferences.Default.Get("compass", string.Empty) == "tak")
                {
                    Kompas.IsVisible = true;
                    moveMap = true;
                }
                else
                {
                    Kompas.IsVisible = false;
                    moveMap = false;
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// When an animation from Ruch ends, the camera becomes idle again, so while moveMap is
        /// true the bearing keeps following the latest compassValue.
        /// </summary>
        private void Map_CameraIdled(object sender, Maui.GoogleMaps.CameraIdledEventArgs e)
        {
            Ruch();
        }

        /// <summary>
        /// Keeps target, zoom and tilt and changes only the bearing to compassValue, animating over
        /// one second. As an async void method, its exceptions cannot reach the caller.
        /// </summary>
        private async void Ruch()
        {
            if (moveMap)
            {
                await map.AnimateCamera( CameraUpdateFactory.NewCameraPosition(
                 new CameraPosition(map.CameraPosition.Target, map.CameraPosition.Zoom, compassValue, map.CameraPosition.Tilt)), TimeSpan.FromSeconds(1));
            }
        }

        private void Compass_ReadingChanged(object sender, Microsoft.Maui.Devices.Sensors.CompassChangedEventArgs e)
        {
            // Stores the heading from magnetic north for the next Ruch call. ToString and
            // double.Parse both use the current culture, so the round trip gives back the same
            // number.
            compassValue = double.Parse(ExtensionMethods.RoundOff(e.Reading.HeadingMagneticNorth).ToString());
        }


        private void Locator_PositionChanged(object sender, PositionEventArgs e)
        {


            // The raw coordinates are kept as doubles, and the lines below also keep text copies.
            locatorLatitude = e.Position.Latitude;
            locatorLongitude = e.Position.Longitude;


            // Replacing the comma turns culture-formatted text such as "52,25" into "52.25".
            lat = e.Position.Latitude.ToString().Replace(",", ".");
            lng = e.Position.Longitude.ToString().Replace(",", ".");

            // The ground the position first lies in is the one whose exit is watched.
            if (CurrentPolygon == null)
                CurrentPolygon = map.Polygons.FirstOrDefault(x => isInside(x.Positions.Select(q => new Point(q.Longitude * 1000000, q.Latitude * 1000000)).ToArray(), x.Positions.Count, new Point(e.Position.Longitude * 1000000, e.Position.Latitude * 1000000)))?.Tag.ToString();

            // If no polygon contains the position, the update ends here, and the search is
            // repeated on each update until one does. The code here never clears CurrentPolygon
            // once it is set.
            if (CurrentPolygon == null)
                return;


            if (map.Polygons.Count > 0)
            {
                // Longitude becomes x and latitude becomes y, each times 1,000,000; latitude
                // 52.251363 becomes 52251363, so the test works on large whole-number-like values.
                Point p = new Point(e.Position.Longitude * 1000000, e.Position.Latitude * 1000000);
                List<Point> points = new List<Point>();
                // Matches by substring of the tag text, so a tag that contains another polygon's
                // tag also matches.
                List<Polygon> polygons = map.Polygons.Where(x => x.Tag.ToString().Contains(CurrentPolygon)).ToList();

                // The check goes on only when exactly one polygon matches. None or several end the
                // update without changing insideError or vibrating.
                if (polygons == null || polygons.Count == 0 || polygons.Count > 1)
                    return;

                // The exit warning runs only when this preference is exactly "tak".
                if (Preferences.Default.Get("wyjscieZaLowisko", string.Empty) == "tak")
                {
                    // Runs once, because the guard above allows only one polygon.
                    foreach (var polygon in polygons)
                    {
                        foreach (var position in polygon.Positions)
                        {
                            points.Add(new Point(position.Longitude * 1000000, position.Latitude * 1000000));
                        }
                        // Inside again: hides the warning, resets _vibrated so the next exit
                        // vibrates again, and stops any running vibration. The return skips the
                        // vibration block below.
                        if (isInside(points.ToArray(), points.Count, p))
                        {
                            if (insideError.IsVisible)
                            {
                                insideError.IsVisible = false;
                                _vibrated = false;
                                try
                                {
                                    Vibration.Cancel();
                                }
                                catch (Microsoft.Maui.ApplicationModel.FeatureNotSupportedException)
                                {
                                }
                                catch (Exception)
                                {
                                }
                            }
                            return;
                        }
                        else
                        {
                            // Outside: shows the warning and falls through to the vibration block
                            // after the loop.
                            if (!insideError.IsVisible)
                                insideError.IsVisible = true;
                        }
                        // Resets the vertex list so each polygon is tested with only its own
                        // points.
                        points = new List<Point>();
                    }
                }
            }
            // _vibrated limits vibration to once per exit; later updates while still outside leave
            // it alone. Devices without vibration throw FeatureNotSupportedException, which is
            // caught and ignored.
            if (insideError.IsVisible && !_vibrated && Preferences.Default.Get("wyjscieZaLowisko", string.Empty) == "tak")
            {
                try
                {
                    Vibration.Vibrate();
                    _vibrated = true;
                    Vibration.Vibrate(TimeSpan.FromSeconds(5));
                }
                catch (Microsoft.Maui.ApplicationModel.FeatureNotSupportedException)
                {
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Assumes p, q and r are collinear and checks only that q lies within the bounding box of
        /// p and r. Callers use it only after orientation returns 0.
        /// </summary>
        static bool onSegment(Point p, Point q, Point r)
        {
            if (q.x <= Math.Max(p.x, r.x) && q.x >= Math.Min(p.x, r.x) && q.y <= Math.Max(p.y, r.y) && q.y >= Math.Min(p.y, r.y))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the sign of the cross product as 0 for collinear, 1 for clockwise and 2 for
        /// counterclockwise. For p(0,0), q(1,0), r(1,1), val is 0*0 - 1*1 = -1, so the result is 2.
        /// </summary>
        static double orientation(Point p, Point q, Point r)
        {
            double val = ((q.y - p.y) * (r.x - q.x) - (q.x - p.x) * (r.y - q.y));
            if (val == 0)
            {
                return 0;
            }
            return (val > 0) ? 1 : 2;
        }
        /// <summary>
        /// Two segments cross in the general case when each one's endpoints lie on opposite sides
        /// of the other. The four checks after that handle collinear cases where an endpoint lies
        /// on the other segment.
        /// </summary>
        static bool doIntersect(Point p1, Point q1, Point p2, Point q2)
        {
            double o1 = orientation(p1, q1, p2);
            double o2 = orientation(p1, q1, q2);
            double o3 = orientation(p2, q2, p1);
            double o4 = orientation(p2, q2, q1);
            if (o1 != o2 && o3 != o4)
            {
                return true;
            }
            if (o1 == 0 && onSegment(p1, p2, q1))
            {
                return true;
            }
            if (o2 == 0 && onSegment(p1, q2, q1))
            {
                return true;
            }
            if (o3 == 0 && onSegment(p2, p1, q2))
            {
                return true;
            }
            if (o4 == 0 && onSegment(p2, q1, q2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Casts a horizontal ray from p to (INF, p.y) and counts the edges it crosses; an odd
        /// count means inside. INF must exceed every scaled x, which reaches 180,000,000 at
        /// longitude 180. For the square (0,0),(10,0),(10,10),(0,10) and p(5,5), only the edge at
        /// x=10 is crossed, so the count is 1 and p is inside.
        /// </summary>
        static bool isInside(Point[] polygon, int n, Point p)
        {
            // Fewer than three vertices cannot enclose an area, so the result is false.
            if (n < 3)
            {
                return false;
            }
            Point extreme = new Point(INF, p.y);
            int count = 0, i = 0;
            do
            {
                int next = (i + 1) % n;
                if (doIntersect(polygon[i], polygon[next], p, extreme))
                {
                    // If p is collinear with an edge the ray meets, the answer is whether p lies
                    // on that edge, so points on the boundary count as inside.
                    if (orientation(polygon[i], p, polygon[next]) == 0)
                    {
                        return (onSegment(polygon[i], p, polygon[next]));
                    }
                    count++;
                }
                // The do-while wraps through the modulo, testing each of the n edges, including
                // the closing edge from the last vertex back to the first, exactly once.
                i = next;
            } while (i != 0);
            return (count % 2 == 1);
        }
    }
}

// Stand-in for what the package stand-ins show on the Android screen (maps, AutoSuggestBox, notifications, popups) and the commands that reach them and the GPS.
using System.Globalization;
using GeolocatorPlugin;
using Maui.GoogleMaps;
using Map = Maui.GoogleMaps.Map;
using MauiEx;
using Plugin.LocalNotification;

namespace AndroidStandIn
{
    static partial class Screens
    {
        static readonly List<NotificationRequest> Notifications = new();
        static bool _listening;

        // The status bar: notifications stay until the app cancels them.
        internal static void ListenForNotifications()
        {
            lock (Notifications)
            {
                Notifications.Clear();
                if (_listening)
                    return;
                _listening = true;
            }
            LocalNotificationCenter.NotificationShown += request =>
            {
                lock (Notifications)
                {
                    Notifications.RemoveAll(n => n.NotificationId == request.NotificationId);
                    Notifications.Add(request);
                }
            };
            LocalNotificationCenter.NotificationCancelled += request =>
            {
                lock (Notifications)
                    Notifications.Remove(request);
            };
        }

        internal static List<NotificationRequest> ShownNotifications()
        {
            lock (Notifications)
                return Notifications.ToList();
        }

        static string At(Position p) => string.Format(CultureInfo.InvariantCulture, "{0:0.######}, {1:0.######}", p.Latitude, p.Longitude);

        static bool AddPackageView(List<Item> items, View view)
        {
            string name = NameOf(view);
            switch (view)
            {
                case Map map:
                    items.Add(new Item { Element = map, Name = name, Line = "[mapa" + (name != null ? " " + name : "") + ": " + map.MapType + ", środek " + At(map.CameraPosition.Target) + ", zoom " + map.CameraPosition.Zoom.ToString(CultureInfo.InvariantCulture) + "]" });
                    foreach (var pin in map.Pins.Where(p => p.IsVisible).ToList())
                        items.Add(new Item { Element = map, Native = pin, Text = pin.Label, Line = "  pinezka: " + pin.Label + " (" + At(pin.Position) + ")" + (string.IsNullOrEmpty(pin.Address) ? "" : " " + pin.Address) });
                    foreach (var polygon in map.Polygons.ToList())
                        items.Add(new Item { Element = map, Native = polygon, Text = polygon.Tag?.ToString(), Line = "  obszar: " + polygon.Tag + " (" + polygon.Positions.Count + " punktów)" });
                    foreach (var polyline in map.Polylines.ToList())
                        items.Add(new Item { Element = map, Native = polyline, Text = polyline.Tag?.ToString(), Line = "  linia: " + polyline.Tag + " (" + polyline.Positions.Count + " punktów)" });
                    foreach (var overlay in map.GroundOverlays.ToList())
                        items.Add(new Item { Element = map, Native = overlay, Line = "  nakładka: " + overlay.Tag });
                    // Tile layers as drawn, bottom first: a higher ZIndex covers a lower one.
                    foreach (var layer in map.TileLayers.OrderBy(l => l.ZIndex).ToList())
                        items.Add(new Item { Element = map, Line = "  kafelki: " + layer });
                    return true;
                case AutoSuggestBox box:
                    items.Add(new Item { Element = box, Name = name, Line = "[" + (name ?? box.PlaceholderText) + ": " + box.Text + "]" });
                    if (box.IsSuggestionListOpen && box.ItemsSource != null)
                        foreach (var suggestion in box.ItemsSource.Cast<object>().ToList())
                        {
                            var text = suggestion?.ToString();
                            items.Add(new Item { Element = box, Row = true, Parts = new List<Item>(), Text = text, Line = "  ↳ " + text, Tap = () => box.ChooseSuggestion(suggestion) });
                        }
                    return true;
            }
            return false;
        }

        static IEnumerable<string> Extras() => ShownNotifications().Select(n =>
            "🔔 " + n.Title + ": " + n.Description + " " + string.Join(" ", LocalNotificationCenter.ActionsOf(n).Select(a => "[" + a.Title + "]")));
    }

    static partial class Commands
    {
        static bool PackageCommand(string verb, string rest)
        {
            switch (verb)
            {
                case "gps":
                    var (lat, lon) = Coordinates(rest);
                    CrossGeolocator.SetPosition(lat, lon);
                    return true;
                case "mapclick":
                case "maplongclick":
                    var map = Screens.Items().Select(i => i.Element).OfType<Map>().FirstOrDefault() ?? throw new CommandError("nie ma mapy");
                    var (latitude, longitude) = Coordinates(rest);
                    if (verb == "mapclick")
                        map.SendMapClicked(new Position(latitude, longitude));
                    else
                        map.SendMapLongClicked(new Position(latitude, longitude));
                    return true;
                case "pin":
                    var pinItem = Find(Screens.Items(), rest, i => i.Native is Pin) ?? throw new CommandError("nie ma pinezki: " + rest);
                    ((Map)pinItem.Element).SendPinClicked((Pin)pinItem.Native);
                    return true;
                case "polygon":
                    ((Polygon)(Find(Screens.Items(), rest, i => i.Native is Polygon) ?? throw new CommandError("nie ma obszaru: " + rest)).Native).SendTap();
                    return true;
                case "polyline":
                    ((Polyline)(Find(Screens.Items(), rest, i => i.Native is Polyline) ?? throw new CommandError("nie ma linii: " + rest)).Native).SendTap();
                    return true;
                case "notification":
                    foreach (var request in Screens.ShownNotifications().AsEnumerable().Reverse())
                    {
                        var action = LocalNotificationCenter.ActionsOf(request).FirstOrDefault(a => string.Equals(a.Title, rest, StringComparison.OrdinalIgnoreCase));
                        if (action != null)
                        {
                            LocalNotificationCenter.TapAction(request, action.ActionId);
                            return true;
                        }
                    }
                    throw new CommandError("nie ma powiadomienia z przyciskiem: " + rest);
            }
            return false;
        }

        static (double, double) Coordinates(string rest)
        {
            var parts = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
                throw new CommandError("podaj szerokość i długość geograficzną");
            return (Number(parts[0]), Number(parts[1]));
        }

        static bool TypePackage(Element element, string text)
        {
            if (element is not AutoSuggestBox box)
                return false;
            box.TypeText(text);
            return true;
        }
    }
}

namespace AndroidStandIn
{
    // Mopups' popups over the window's page: the screen shows the top one; back closes it unless it keeps itself.
    static class Popups
    {
        static Mopups.Interfaces.IPopupNavigation Navigation => DependencyService.Get<Mopups.Interfaces.IPopupNavigation>();

        internal static Page Top => Navigation?.PopupStack.LastOrDefault();

        internal static void Back()
        {
            if (!Top.SendBackButtonPressed())
                Navigation.PopAsync();
        }
    }
}

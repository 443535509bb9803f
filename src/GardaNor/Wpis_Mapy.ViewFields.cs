/*
 * Declares the map page's view fields, which the constructor fills in with start and end times, a
 * pin handler and a map style.
 */
using Elmevo;
using Maui.GoogleMaps;
using Mopups.Interfaces;
using Newtonsoft.Json;

namespace GardaNor;

public partial class Wpis_Mapy : FilterableMap
{
    // The views InitializeComponent (Wpis_Mapy.Layout.cs) builds in code.
    ToolbarItem Menus;
    /// <summary>
    /// Hours1 starts ten minutes ahead, rounded to five minutes; Hours2 starts at 23:30.
    /// </summary>
    TimePicker Hours1, Hours2;
    Maui.GoogleMaps.Map map;
    StackLayout stack, menu;
    /// <summary>
    /// Handed to the base class through the markerFilterButton override.
    /// </summary>
    Button marker_filter;
    Picker mapStyle;
}

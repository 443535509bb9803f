/*
 * Declares the Edycja page's view fields, which stay unset until InitializeComponent builds them;
 * its MemberNotNull list lets the compiler treat them as assigned afterwards.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Maui.GoogleMaps;
using Position = Microsoft.Maui.Devices.Sensors.Location;

namespace GardaNor
{
    public partial class Edycja : ContentPage
    {
        // The views InitializeComponent (Edycja.Layout.cs) builds in code.
        StackLayout display, Stack, Stack2, Stack3, animals, map1, Spinner;
        Label idbook, animal, miejsce_pol, nazwa_low_miejsce, name;
        Switch hunt_ex, cancel, mail;
        DatePicker data_end;
        TimePicker Hours2;
        /// <summary>
        /// shoots holds the shot count, typed on a numeric keyboard.
        /// </summary>
        Entry comments, shoots;
        Border lowczy;
        Picker hunterMails, mapStyle;
        Button Save, Finish;
        Maui.GoogleMaps.Map map;
        ContentView OverlayShadow;
    }
}

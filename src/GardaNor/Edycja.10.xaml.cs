using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Maui.GoogleMaps;
using Position = Microsoft.Maui.Devices.Sensors.Location;

namespace GardaNor
{
    public partial class Edycja : ContentPage
    {
    }
}

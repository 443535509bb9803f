// Stand-in for the Maui.GoogleMaps package: Pin, PinType and Position.
namespace Maui.GoogleMaps;

public class Pin
{
    public string Label { get; set; }
    public string Address { get; set; }
    public Position Position { get; set; }
    public BitmapDescriptor Icon { get; set; }
    public PinType Type { get; set; }
    public int ZIndex { get; set; }
    public bool IsVisible { get; set; } = true;

    public event EventHandler Clicked;

    internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
}

public enum PinType
{
    Generic,
    Place,
    SearchResult,
    SavedPin
}

public readonly struct Position
{
    /// <summary>
    /// Stored unclamped, unlike the library, which limits latitude to ±90 and longitude to ±180.
    /// </summary>
    public Position(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; }
    public double Longitude { get; }

    public override string ToString() => FormattableString.Invariant($"{Latitude}, {Longitude}");
}

// Stand-in for the Maui.GoogleMaps package: CameraPosition, CameraUpdate and CameraUpdateFactory.
namespace Maui.GoogleMaps;

public sealed class CameraPosition
{
    public CameraPosition(Position target, double zoom) : this(target, zoom, 0, 0)
    {
    }

    public CameraPosition(Position target, double zoom, double bearing, double tilt)
    {
        Target = target;
        Zoom = zoom;
        Bearing = bearing;
        Tilt = tilt;
    }

    public Position Target { get; }
    public double Zoom { get; }
    public double Bearing { get; }
    public double Tilt { get; }
}

public sealed class CameraUpdate
{
    internal CameraUpdate(CameraPosition position) => Position = position;

    internal CameraPosition Position { get; }
}

public static class CameraUpdateFactory
{
    public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(cameraPosition);
}

// Stand-in for the Maui.GoogleMaps package: Polygon, Polyline, GroundOverlay, Bounds and TileLayer (tiles are never fetched).
namespace Maui.GoogleMaps;

public class Polygon
{
    public IList<Position> Positions { get; } = new List<Position>();
    public Color StrokeColor { get; set; }
    public float StrokeWidth { get; set; }
    public Color FillColor { get; set; }
    public bool IsClickable { get; set; }
    public object Tag { get; set; }
    public int ZIndex { get; set; }

    public event EventHandler Clicked;

    // Host hook: a tap on the polygon; only clickable shapes report taps.
    public void SendTap()
    {
        if (IsClickable)
            Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public class Polyline
{
    public IList<Position> Positions { get; } = new List<Position>();
    public Color StrokeColor { get; set; }
    public float StrokeWidth { get; set; }
    public bool IsClickable { get; set; }
    public object Tag { get; set; }

    public event EventHandler Clicked;

    // Host hook: a tap on the line; only clickable shapes report taps.
    public void SendTap()
    {
        if (IsClickable)
            Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public class GroundOverlay
{
    public bool IsVisible { get; set; } = true;
    public float Transparency { get; set; }
    public Bounds Bounds { get; set; }
    public BitmapDescriptor Icon { get; set; }
    public int ZIndex { get; set; }
    public object Tag { get; set; }
}

public sealed class Bounds
{
    public Bounds(Position southWest, Position northEast)
    {
        SouthWest = southWest;
        NorthEast = northEast;
    }

    public Position SouthWest { get; }
    public Position NorthEast { get; }
}

public sealed class TileLayer
{
    readonly Func<int, int, int, Uri> tileUri;

    TileLayer(Func<int, int, int, Uri> tileUri, int tileSize)
    {
        this.tileUri = tileUri;
        TileSize = tileSize;
    }

    public static TileLayer FromTileUri(Func<int, int, int, Uri> makeTileUri, int tileSize = 256) => new TileLayer(makeTileUri, tileSize);

    public int TileSize { get; }
    public int ZIndex { get; set; }

    // The address a tile would be loaded from (x, y, zoom); nothing is loaded.
    public Uri GetTileUri(int x, int y, int zoom) => tileUri(x, y, zoom);

    public override string ToString() => GetTileUri(0, 0, 0)?.ToString();
}

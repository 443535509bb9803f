// Stand-in for the Maui.GoogleMaps package: Map, a view that keeps its pins, shapes, overlays, tile layers and camera; the Android stand-in prints it and sends its taps.
using System.Collections.ObjectModel;

namespace Maui.GoogleMaps;

public class Map : View
{
    CameraUpdate initialCameraUpdate;
    bool cameraMoved;

    public ObservableCollection<Pin> Pins { get; } = new();
    public ObservableCollection<Polygon> Polygons { get; } = new();
    public ObservableCollection<Polyline> Polylines { get; } = new();
    public ObservableCollection<GroundOverlay> GroundOverlays { get; } = new();
    public ObservableCollection<TileLayer> TileLayers { get; } = new();

    public MapType MapType { get; set; } = MapType.Street;
    public bool IsTrafficEnabled { get; set; }
    public bool MyLocationEnabled { get; set; }
    public UiSettings UiSettings { get; } = new();
    public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new Position(0, 0), 0);

    public event EventHandler<MapClickedEventArgs> MapClicked;
    public event EventHandler<MapLongClickedEventArgs> MapLongClicked;
    public event EventHandler<PinClickedEventArgs> PinClicked;
    public event EventHandler<CameraIdledEventArgs> CameraIdled;

    // The camera the map opens with; once loaded the map reports the camera idle.
    public CameraUpdate InitialCameraUpdate
    {
        get => initialCameraUpdate;
        set
        {
            initialCameraUpdate = value;
            if (cameraMoved || value == null)
                return;
            CameraPosition = value.Position;
            Microsoft.Maui.Dispatching.Dispatcher.GetForCurrentThread()?.Dispatch(() => { if (!cameraMoved) CameraIdled?.Invoke(this, new CameraIdledEventArgs()); });
        }
    }

    public Task MoveCamera(CameraUpdate cameraUpdate)
    {
        SetCamera(cameraUpdate);
        return Task.CompletedTask;
    }

    public async Task AnimateCamera(CameraUpdate cameraUpdate, TimeSpan? duration = null)
    {
        await Task.Delay(duration ?? TimeSpan.FromMilliseconds(300));
        SetCamera(cameraUpdate);
    }

    void SetCamera(CameraUpdate cameraUpdate)
    {
        var was = CameraPosition;
        cameraMoved = true;
        CameraPosition = cameraUpdate.Position;
        // The camera reports idle when a move ends; an update to where it already is moves nothing.
        if (was.Target.Equals(CameraPosition.Target) && was.Zoom == CameraPosition.Zoom && was.Bearing == CameraPosition.Bearing && was.Tilt == CameraPosition.Tilt)
            return;
        CameraIdled?.Invoke(this, new CameraIdledEventArgs());
    }

    // Host hooks: a tap, a long press and a pin tap on the map.
    public void SendMapClicked(Position point) => MapClicked?.Invoke(this, new MapClickedEventArgs(point));

    public void SendMapLongClicked(Position point) => MapLongClicked?.Invoke(this, new MapLongClickedEventArgs(point));

    public void SendPinClicked(Pin pin)
    {
        if (!pin.IsVisible)
            return;
        PinClicked?.Invoke(this, new PinClickedEventArgs(pin));
        pin.SendClicked();
    }
}

public class UiSettings
{
    public bool MyLocationButtonEnabled { get; set; }
}

public enum MapType
{
    Street,
    Satellite,
    Hybrid,
    Terrain,
    None
}

public sealed class MapClickedEventArgs : EventArgs
{
    public MapClickedEventArgs(Position point) => Point = point;
    public Position Point { get; }
}

public sealed class MapLongClickedEventArgs : EventArgs
{
    public MapLongClickedEventArgs(Position point) => Point = point;
    public Position Point { get; }
}

public sealed class PinClickedEventArgs : EventArgs
{
    public PinClickedEventArgs(Pin pin) => Pin = pin;
    public Pin Pin { get; }
}

public sealed class CameraIdledEventArgs : EventArgs
{
}

// Stand-in for the GeolocatorPlugin package: IGeolocator, Position and the event arguments.
namespace GeolocatorPlugin.Abstractions;

public interface IGeolocator
{
    double DesiredAccuracy { get; set; }
    bool IsListening { get; }
    bool IsGeolocationAvailable { get; }
    bool IsGeolocationEnabled { get; }
    event EventHandler<PositionEventArgs> PositionChanged;
    event EventHandler<PositionErrorEventArgs> PositionError;
    Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false);
    Task<bool> StopListeningAsync();
    Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? cancelToken = null, bool includeHeading = false);
    Task<Position> GetLastKnownLocationAsync();
}

/// <summary>
/// Only latitude and longitude, read-only; the plugin's Position also has settable accuracy,
/// altitude, heading, speed and timestamp.
/// </summary>
public class Position
{
    public Position(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; }
    public double Longitude { get; }
}

public class PositionEventArgs : EventArgs
{
    public PositionEventArgs(Position position) => Position = position;
    public Position Position { get; }
}

public class PositionErrorEventArgs : EventArgs
{
}

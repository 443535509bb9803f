// Stand-in for the GeolocatorPlugin package: CrossGeolocator, the device's GPS; the Android stand-in sets the device position (gps command).
using GeolocatorPlugin.Abstractions;

namespace GeolocatorPlugin;

public static class CrossGeolocator
{
    static readonly Geolocator current = new();

    public static IGeolocator Current => current;

    // Host hook: the device is at this position.
    public static void SetPosition(double latitude, double longitude) => current.SetPosition(new Position(latitude, longitude));

    // Host hook: the app starts again on a fresh device (tests): no fix, no listeners.
    public static void Reset() => current.Reset();
}

sealed class Geolocator : IGeolocator
{
    readonly object gate = new();
    readonly List<TaskCompletionSource<Position>> waiting = new();
    Position last;
    Position lastReported;
    double minimumDistance;

    public double DesiredAccuracy { get; set; }
    public bool IsListening { get; private set; }
    public bool IsGeolocationAvailable => true;
    public bool IsGeolocationEnabled => true;

    public event EventHandler<PositionEventArgs> PositionChanged;
    public event EventHandler<PositionErrorEventArgs> PositionError;

    public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
    {
        // As on a device, a second start while listening is refused and changes nothing.
        if (IsListening)
            return Task.FromException<bool>(new InvalidOperationException("This Geolocator is already listening"));
        this.minimumDistance = minimumDistance;
        IsListening = true;
        lastReported = null;
        _ = ReportFirstFix();
        return Task.FromResult(true);
    }

    public Task<bool> StopListeningAsync()
    {
        IsListening = false;
        return Task.FromResult(true);
    }

    public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? cancelToken = null, bool includeHeading = false)
    {
        var fix = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (gate)
        {
            if (last != null)
                return last;
            waiting.Add(fix);
        }
        // No fix yet: wait for one until the timeout or the token ends the wait.
        var end = Task.Delay(timeout ?? Timeout.InfiniteTimeSpan, cancelToken ?? CancellationToken.None);
        if (await Task.WhenAny(fix.Task, end) == fix.Task)
            return fix.Task.Result;
        lock (gate)
            waiting.Remove(fix);
        return null;
    }

    public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(last);

    internal void SetPosition(Position position)
    {
        TaskCompletionSource<Position>[] woken;
        lock (gate)
        {
            last = position;
            woken = waiting.ToArray();
            waiting.Clear();
        }
        foreach (var fix in woken)
            fix.TrySetResult(position);
        // While listening, a fix is reported once the device has moved the minimum distance.
        if (IsListening && (lastReported == null || DistanceInMetres(lastReported, position) >= minimumDistance))
            Report(position);
    }

    internal void Reset()
    {
        TaskCompletionSource<Position>[] woken;
        lock (gate)
        {
            last = null;
            woken = waiting.ToArray();
            waiting.Clear();
        }
        foreach (var fix in woken)
            fix.TrySetResult(null);
        lastReported = null;
        IsListening = false;
        DesiredAccuracy = 0;
        PositionChanged = null;
        PositionError = null;
    }

    // A device that has a fix reports it soon after listening starts.
    async Task ReportFirstFix()
    {
        await Task.Yield();
        var position = last;
        if (IsListening && position != null && lastReported == null)
            Report(position);
    }

    void Report(Position position)
    {
        lastReported = position;
        PositionChanged?.Invoke(this, new PositionEventArgs(position));
    }

    static double DistanceInMetres(Position a, Position b)
    {
        const double R = 6371000;
        double dLat = (b.Latitude - a.Latitude) * Math.PI / 180;
        double dLon = (b.Longitude - a.Longitude) * Math.PI / 180;
        double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
            + Math.Cos(a.Latitude * Math.PI / 180) * Math.Cos(b.Latitude * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * R * Math.Asin(Math.Sqrt(Math.Min(1, h)));
    }
}

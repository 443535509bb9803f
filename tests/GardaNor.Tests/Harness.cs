using System.Net;
using System.Net.Sockets;
using AndroidStandIn;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GardaNor.Tests;

// One app on the Android stand-in against the server stand-in on a free 127.0.0.1 port, with a fresh data folder.
public sealed class Harness : IDisposable
{
    WebApplication _server;

    public string Url { get; }
    public string DataFolder { get; }

    public Harness()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        _server = Server.StandInServer.Build(new[] { "--urls", Url });
        _server.StartAsync().GetAwaiter().GetResult();
        DataFolder = Path.Combine(Path.GetTempPath(), "elmevo-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("ELMEVO_SERVER", Url);
        Environment.SetEnvironmentVariable("ELMEVO_DATA", DataFolder);
        Start();
    }

    // Starts the app as the launcher does (again after Stop, on the same data folder). As in a new process, the app's
    // in-memory session (Elmevo.Constants.Settings, but its outside addresses, which the start sets) begins empty.
    public void Start()
    {
        foreach (var p in typeof(Elmevo.Constants.Settings).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            if (p.CanWrite && (p.Name == "Address" || !p.Name.EndsWith("Address")))
                p.SetValue(null, p.PropertyType.IsValueType ? Activator.CreateInstance(p.PropertyType) : null);
        AndroidStandIn.Device.Start(() => new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer), () => new MainActivity());
    }

    // The server goes down while the phone still reports internet, and comes back filled anew from seed.json.
    public void StopServer() => _server.StopAsync().GetAwaiter().GetResult();

    public void StartServer()
    {
        ((IAsyncDisposable)_server).DisposeAsync().AsTask().GetAwaiter().GetResult();
        _server = Server.StandInServer.Build(new[] { "--urls", Url });
        _server.StartAsync().GetAwaiter().GetResult();
    }

    public string Screen => AndroidStandIn.Device.Screen;

    public string Send(string command) => AndroidStandIn.Device.Send(command);

    public string WaitFor(string text, int timeoutMs = 15000) => AndroidStandIn.Device.WaitFor(text, timeoutMs);

    // Logs in through the Login page (the club identifier and the district typed or picked only when given), past the
    // one-time tip popup and the messages to confirm, to the menu; returns the menu screen.
    public string LogIn(string login, string password, string district = null, string club = null)
    {
        WaitFor("Zaloguj");
        if (club != null)
            Send("type strttolower " + club);
        Send("type login " + login);
        Send("type password " + password);
        if (district != null)
            Send("pick district " + district);
        var screen = Send("tap Zaloguj");
        var until = DateTime.UtcNow.AddSeconds(30);
        while (!screen.Contains("[ Ewidencja ]"))
        {
            Assert.True(DateTime.UtcNow < until, "No menu after login:\n" + screen);
            if (screen.Contains("Wiesz już wszystko"))
                screen = Send("back");
            else if (screen.Contains("Komunikaty do zatwierdzenia"))
                screen = Send("tap Potwierdź");
            else
            {
                Thread.Sleep(100);
                screen = Screen;
            }
        }
        return screen;
    }

    public void Dispose()
    {
        AndroidStandIn.Device.Stop();
        _server.StopAsync().GetAwaiter().GetResult();
        ((IAsyncDisposable)_server).DisposeAsync().AsTask().GetAwaiter().GetResult();
        try
        {
            Directory.Delete(DataFolder, true);
        }
        catch (IOException)
        {
        }
    }
}

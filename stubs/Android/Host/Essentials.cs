// Stand-in for MAUI Essentials on Android: plain implementations installed through the Essentials classes' internal setters (preferences and files in the data folder, device readings from commands).
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidStandIn
{
    // The device's storage: ELMEVO_DATA, or a folder in the temp dir.
    public static class DataFolder
    {
        public static string Path { get; internal set; }

        internal static void Choose()
        {
            Path = Environment.GetEnvironmentVariable("ELMEVO_DATA") is { Length: > 0 } given ? given : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "elmevo-data");
            Directory.CreateDirectory(Path);
        }
    }

    static class Essentials
    {
        public static StandInConnectivity Connectivity { get; private set; }
        public static StandInAccelerometer Accelerometer { get; private set; }
        public static StandInCompass Compass { get; private set; }

        public static void Install()
        {
            Connectivity = new StandInConnectivity();
            Accelerometer = new StandInAccelerometer();
            Compass = new StandInCompass();
            Set(typeof(Preferences), "SetDefault", new StandInPreferences(System.IO.Path.Combine(DataFolder.Path, "preferences.json")));
            Set(typeof(FileSystem), "SetCurrent", new StandInFileSystem());
            Set(typeof(AppInfo), "SetCurrent", new StandInAppInfo());
            Set(typeof(DeviceInfo), "SetCurrent", new StandInDeviceInfo());
            Set(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", Connectivity);
            Set(typeof(Launcher), "SetDefault", new StandInLauncher());
            Set(typeof(Browser), "SetDefault", new StandInBrowser());
            Set(typeof(Sms), "SetDefault", new StandInSms());
            Set(typeof(PhoneDialer), "SetDefault", new StandInPhoneDialer());
            Set(typeof(Email), "SetDefault", new StandInEmail());
            Set(typeof(Microsoft.Maui.Devices.Sensors.Accelerometer), "SetDefault", Accelerometer);
            Set(typeof(Microsoft.Maui.Devices.Sensors.Compass), "SetDefault", Compass);
            Set(typeof(Vibration), "SetDefault", new StandInVibration());
            // VersionTracking's own implementation works once Preferences and AppInfo are in place; reset it for a new start.
            typeof(VersionTracking).GetField("defaultImplementation", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new Func<bool>(() => Device.Loop.OnLoop), new Action<Action>(action => Device.Loop.Post(action)) });
        }

        static void Set(Type essentials, string setter, object implementation) =>
            essentials.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { implementation });
    }

    sealed class StandInPreferences : IPreferences
    {
        readonly string _file;
        readonly Dictionary<string, Dictionary<string, string>> _shared;

        public StandInPreferences(string file)
        {
            _file = file;
            _shared = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) : new();
        }

        Dictionary<string, string> Of(string sharedName)
        {
            sharedName ??= "";
            if (!_shared.TryGetValue(sharedName, out var values))
                _shared[sharedName] = values = new Dictionary<string, string>();
            return values;
        }

        void Save() => File.WriteAllText(_file, JsonSerializer.Serialize(_shared, new JsonSerializerOptions { WriteIndented = true }));

        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (_shared) return Of(sharedName).ContainsKey(key);
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (_shared)
            {
                Of(sharedName).Remove(key);
                Save();
            }
        }

        public void Clear(string sharedName = null)
        {
            lock (_shared)
            {
                Of(sharedName).Clear();
                Save();
            }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_shared)
            {
                if (value == null)
                    Of(sharedName).Remove(key);
                else
                    Of(sharedName)[key] = value switch
                    {
                        DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                        DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                        _ => value.ToString(),
                    };
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string text;
            lock (_shared)
                if (!Of(sharedName).TryGetValue(key, out text))
                    return defaultValue;
            object value = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
                : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
                : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return (T)value;
        }
    }

    sealed class StandInFileSystem : IFileSystem
    {
        /// <summary>
        /// Both folders sit under DataFolder.Path and are created on every read, where MAUI on
        /// Android returns the app's own cache and files directories.
        /// </summary>
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(DataFolder.Path, "cache")).FullName;

        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(DataFolder.Path, "files")).FullName;

        /// <summary>
        /// Package files are read from the app's base directory on disk, not from the APK's assets
        /// as MAUI on Android reads them.
        /// </summary>
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    // Package name, label and version come from the app's AndroidManifest.xml, as Android reads them.
    sealed class StandInAppInfo : IAppInfo
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly XElement _manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Platforms", "Android", "AndroidManifest.xml")).Root;

        public string PackageName => (string)_manifest.Attribute("package");
        public string Name => (string)_manifest.Element("application")?.Attribute(AndroidNs + "label");
        public string VersionString => (string)_manifest.Attribute(AndroidNs + "versionName");
        public Version Version => Version.Parse(VersionString);
        public string BuildString => (string)_manifest.Attribute(AndroidNs + "versionCode");
        /// <summary>
        /// Theme and layout direction are fixed here, where MAUI on Android reads them from the
        /// current configuration.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        public void ShowSettingsUI() => Activities.Report("otwiera: ustawienia aplikacji " + PackageName);
    }

    sealed class StandInDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Fixed values, where MAUI on Android reads the model, maker, name and version from the
        /// system.
        /// </summary>
        public string Model => "Android stand-in";
        public string Manufacturer => "Elmevo";
        public string Name => "stand-in";
        public string VersionString => "14";
        public Version Version => new Version(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class StandInConnectivity : IConnectivity
    {
        public bool Online { get; private set; } = true;

        /// <summary>
        /// While online there is always exactly one WiFi profile, changed only through Set, where
        /// MAUI reports the device's actual networks.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => Online ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();

        public NetworkAccess NetworkAccess => Online ? NetworkAccess.Internet : NetworkAccess.None;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public void Set(bool online)
        {
            if (online == Online)
                return;
            Online = online;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }
    }

    sealed class StandInLauncher : ILauncher
    {
        // Schemes some app on the stand-in device handles (there is no store app).
        static readonly string[] Handled = { "http", "https", "tel", "sms", "smsto", "mailto", "geo", "file" };

        /// <summary>
        /// Decided from the fixed Handled list, where MAUI on Android asks the package manager
        /// whether any activity handles the URI.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(Handled.Contains(uri.Scheme));

        public Task<bool> OpenAsync(Uri uri)
        {
            if (!Handled.Contains(uri.Scheme))
                throw new FeatureNotSupportedException("No activity found to handle " + uri);
            Activities.Report("otwiera: " + uri);
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            Activities.Report("otwiera plik: " + request.File?.FullPath);
            return Task.FromResult(true);
        }

        public async Task<bool> TryOpenAsync(Uri uri) => await CanOpenAsync(uri) && await OpenAsync(uri);
    }

    sealed class StandInBrowser : IBrowser
    {
        /// <summary>
        /// Nothing is opened and the launch options are ignored; the URI only goes to
        /// Activities.Report.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Activities.Report("przeglądarka: " + uri);
            return Task.FromResult(true);
        }
    }

    sealed class StandInSms : ISms
    {
        /// <summary>
        /// Always true, where MAUI on Android checks that some app handles the SMS intent.
        /// </summary>
        public bool IsComposeSupported => true;

        public Task ComposeAsync(SmsMessage message)
        {
            Activities.Report("SMS do " + string.Join(", ", message?.Recipients ?? new List<string>()) + ": " + message?.Body);
            return Task.CompletedTask;
        }
    }

    sealed class StandInPhoneDialer : IPhoneDialer
    {
        /// <summary>
        /// Always true, where MAUI on Android checks that some app handles the dial intent.
        /// </summary>
        public bool IsSupported => true;

        public void Open(string number) => Activities.Report("telefon: " + number);
    }

    sealed class StandInEmail : IEmail
    {
        /// <summary>
        /// Always true, where MAUI on Android checks that some app handles the mail intent.
        /// </summary>
        public bool IsComposeSupported => true;

        public Task ComposeAsync(EmailMessage message)
        {
            Activities.Report("e-mail do " + string.Join(", ", message?.To ?? new List<string>()) + ": " + message?.Subject + "\n" + message?.Body);
            return Task.CompletedTask;
        }
    }

    sealed class StandInAccelerometer : IAccelerometer
    {
        public bool IsSupported => true;
        public bool IsMonitoring { get; private set; }

        public event EventHandler<AccelerometerChangedEventArgs> ReadingChanged;
        public event EventHandler ShakeDetected;

        public void Start(SensorSpeed sensorSpeed)
        {
            if (IsMonitoring)
                throw new InvalidOperationException("Accelerometer has already been started.");
            IsMonitoring = true;
        }

        public void Stop() => IsMonitoring = false;

        // `accel x y z`, in g as MAUI reports it.
        public void Read(double x, double y, double z)
        {
            if (IsMonitoring)
                ReadingChanged?.Invoke(null, new AccelerometerChangedEventArgs(new AccelerometerData(x, y, z)));
        }
    }

    sealed class StandInCompass : ICompass
    {
        public bool IsSupported => true;
        public bool IsMonitoring { get; private set; }

        public event EventHandler<CompassChangedEventArgs> ReadingChanged;

        public void Start(SensorSpeed sensorSpeed) => Start(sensorSpeed, true);

        /// <summary>
        /// applyLowPassFilter and sensorSpeed are ignored, so Read passes each heading through
        /// unfiltered.
        /// </summary>
        public void Start(SensorSpeed sensorSpeed, bool applyLowPassFilter)
        {
            if (IsMonitoring)
                throw new InvalidOperationException("Compass has already been started.");
            IsMonitoring = true;
        }

        public void Stop() => IsMonitoring = false;

        public void Read(double heading)
        {
            if (IsMonitoring)
                ReadingChanged?.Invoke(null, new CompassChangedEventArgs(new CompassData(heading)));
        }
    }

    sealed class StandInVibration : IVibration
    {
        public bool IsSupported => true;

        public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

        public void Vibrate(TimeSpan duration) => Activities.Report(string.Format(CultureInfo.InvariantCulture, "wibracja {0:0.#} s", duration.TotalSeconds));

        public void Cancel() => Activities.Report("wibracja wyłączona");
    }
}

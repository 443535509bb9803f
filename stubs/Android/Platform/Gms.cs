// Stand-in for Google Play Services location settings (Xamarin.GooglePlayServices.Location): the check reads the device's location switch.
namespace Android.Gms.Common.Apis
{
    public static class CommonStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
    }

    public class Api
    {
        internal Api(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public class Statuses
    {
        internal Statuses(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }

        // Shows the system dialog that asks to turn location on.
        public void StartResolutionForResult(Android.App.Activity activity, int requestCode)
        {
            AndroidStandIn.Activities.Report("okno systemowe: włącz lokalizację (" + Android.Provider.Settings.ActionLocationSourceSettings + ")");
        }
    }

    public class GoogleApiClient
    {
        readonly List<Api> _apis;

        GoogleApiClient(List<Api> apis)
        {
            _apis = apis;
        }

        public bool IsConnected { get; private set; }

        public void Connect() => IsConnected = true;

        public class Builder
        {
            readonly List<Api> _apis = new List<Api>();

            public Builder(Android.Content.Context context)
            {
            }

            public Builder AddApi(Api api)
            {
                _apis.Add(api);
                return this;
            }

            public GoogleApiClient Build() => new GoogleApiClient(_apis);
        }
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Common.Apis;

    public class LocationRequest
    {
        public const int PriorityHighAccuracy = 100;

        public int Priority { get; private set; }
        public long Interval { get; private set; }
        public long FastestInterval { get; private set; }

        public static LocationRequest Create() => new LocationRequest();

        public LocationRequest SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }

        public LocationRequest SetInterval(long millis)
        {
            Interval = millis;
            return this;
        }

        public LocationRequest SetFastestInterval(long millis)
        {
            FastestInterval = millis;
            return this;
        }
    }

    public class LocationSettingsRequest
    {
        internal LocationSettingsRequest(List<LocationRequest> requests, bool alwaysShow)
        {
            Requests = requests;
            AlwaysShow = alwaysShow;
        }

        internal List<LocationRequest> Requests { get; }
        internal bool AlwaysShow { get; }

        public class Builder
        {
            readonly List<LocationRequest> _requests = new List<LocationRequest>();
            bool _alwaysShow;

            public Builder AddLocationRequest(LocationRequest request)
            {
                _requests.Add(request);
                return this;
            }

            public Builder SetAlwaysShow(bool show)
            {
                _alwaysShow = show;
                return this;
            }

            public LocationSettingsRequest Build() => new LocationSettingsRequest(_requests, _alwaysShow);
        }
    }

    public class LocationSettingsResult
    {
        internal LocationSettingsResult(Statuses status)
        {
            Status = status;
        }

        public Statuses Status { get; }
    }

    public class SettingsApi
    {
        // Satisfied when the device's location is on (GeolocatorPlugin's IsGeolocationEnabled); otherwise a resolution is needed.
        public Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest request)
        {
            if (!client.IsConnected)
                throw new InvalidOperationException("GoogleApiClient is not connected");
            var on = GeolocatorPlugin.CrossGeolocator.Current.IsGeolocationEnabled;
            return Task.FromResult(new LocationSettingsResult(new Statuses(on ? CommonStatusCodes.Success : CommonStatusCodes.ResolutionRequired)));
        }
    }

    public static class LocationServices
    {
        public static Api API { get; } = new Api("LocationServices.API");

        public static SettingsApi SettingsApi { get; } = new SettingsApi();
    }
}

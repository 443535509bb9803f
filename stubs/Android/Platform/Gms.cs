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
        internal Api()
        {
        }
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
            // No dialog opens and no result ever comes back to the activity; the request is only
            // reported, while Play Services shows the dialog and calls OnActivityResult.
            AndroidStandIn.Activities.Report("okno systemowe: włącz lokalizację (" + Android.Provider.Settings.ActionLocationSourceSettings + ")");
        }
    }

    public class GoogleApiClient
    {
        public bool IsConnected { get; private set; }

        /// <summary>
        /// The client connects at once here, whereas GoogleApiClient.Connect on Android connects in
        /// the background.
        /// </summary>
        public void Connect() => IsConnected = true;

        public class Builder
        {
            public Builder(Android.Content.Context context)
            {
            }

            public Builder AddApi(Api api) => this;

            public GoogleApiClient Build() => new GoogleApiClient();
        }
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Common.Apis;

    public class LocationRequest
    {
        public const int PriorityHighAccuracy = 100;

        public static LocationRequest Create() => new LocationRequest();

        public LocationRequest SetPriority(int priority) => this;

        public LocationRequest SetInterval(long millis) => this;

        public LocationRequest SetFastestInterval(long millis) => this;
    }

    public class LocationSettingsRequest
    {
        public class Builder
        {
            public Builder AddLocationRequest(LocationRequest request) => this;

            public Builder SetAlwaysShow(bool show) => this;

            public LocationSettingsRequest Build() => new LocationSettingsRequest();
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
        public static Api API { get; } = new Api();

        public static SettingsApi SettingsApi { get; } = new SettingsApi();
    }
}

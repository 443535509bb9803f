/*
 * Runs a two-phase accident check on static state kept in Preferences and in-memory timers. Start
 * stores the "yes" state and the phone number, listens to the accelerometer and starts a 30-minute
 * timer; any strong movement calls Restart, which sets that timer back to 30 minutes. If the timer
 * runs out, the user is asked (by alert or notification) whether everything is fine, and a second
 * 30-minute timer starts, which movement resets through RestartFinalTimer. If that one also runs
 * out, the detector disarms and keeps trying to report the last known GPS position for the stored
 * phone number.
 */
using System;
using System.Linq;
using System.Threading;
using Elmevo.Constants;
using Elmevo.Droid.Utils;
using Elmevo.Utils;
using GardaNor;
using Microsoft.Maui.Storage;
using Plugin.LocalNotification;
using Plugin.LocalNotification.iOSOption;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using GeolocatorPlugin;
using GeolocatorPlugin.Abstractions;
using Microsoft.Maui.ApplicationModel;

namespace Elmevo.ViewModels;

public class AccidentDetectionViewModel
{
    public static int LOCAL_NOTIFICATION_BUTTON_OK_ACTION_ID = 831;
    public static int LOCAL_NOTIFICATION_BUTTON_TURN_OFF_ACTION_ID = 24;

    /// <summary>
    /// Called on the main thread for strong movement; it is Restart in the first phase and
    /// RestartFinalTimer in the second.
    /// </summary>
    private static Action AccelerometerRestartAction;

    /// <summary>
    /// Values stored under MainKey. Disarmed means the sensor and timers are stopped but the phone
    /// number is kept.
    /// </summary>
    private const string Disabled = "no";
    private const string Disarmed = "was";
    private const string Enabled = "yes";

    /// <summary>
    /// Identifies the current timer; completion callbacks compare against it and return if a newer
    /// timer has replaced theirs.
    /// </summary>
    private static CancellationTokenSource LastCancellationTokenSource;
    private static readonly TimeSpan FinalDelay = TimeSpan.FromMinutes(30);
    private static readonly TimeSpan StartDelay = TimeSpan.FromMinutes(30);

    private const string MainKey = "accidentDetection";
    private const string PhoneNumberToReportKey = "accidentDetectionPhoneNumberToReport";

    static IGeolocator locator = CrossGeolocator.Current;

    //-----------------------------------------

    private static bool IsStarted
    {
        // A missing MainKey is first written as Disabled, so a fresh install reads as not started.
        get
        {
            CreateIfNotExist();
            return Enabled == Preferences.Default.Get<string>(MainKey, string.Empty);
        }
    }

    public static bool IsDisabled
    {
        get
        {
            CreateIfNotExist();
            return Disabled == Preferences.Default.Get<string>(MainKey, string.Empty);
        }
    }

    public static string AlarmPhoneNumber
    {
        get
        {
            return Preferences.Default.Get<string>(PhoneNumberToReportKey, string.Empty);
        }
    }

    //----------------------------------------- Functions

    public static void Start(string phoneNumber)
    {
        if (IsStarted)
        {
            // Stopping first unsubscribes the accelerometer handler, so re-subscribing below
            // leaves exactly one subscription.
            Stop();
        }

        ChangeMain(Enabled);
        ChangePhoneNumberToReport(phoneNumber);

        LastCancellationTokenSource?.Cancel();

        var cancellationTokenSource = new CancellationTokenSource();
        LastCancellationTokenSource = cancellationTokenSource;

        AccelerometerRestartAction = Restart;
        Accelerometer.ReadingChanged += Accelerometer_ReadingChanged;
        Accelerometer.Start(SensorSpeed.UI);

        _ = Task.Run(async () =>
        {
            // A cancelled delay throws here, so OnStartDelayCompleted runs only for a timer that
            // was never cancelled.
            await Task.Delay(StartDelay, LastCancellationTokenSource.Token);

            OnStartDelayCompleted(cancellationTokenSource);
        });
    }

    public static void Restart()
    { 
        // After a successful report the source is set to null, so movement no longer re-arms the
        // detector.
        if (AccidentDetectionViewModel.LastCancellationTokenSource != null)
        {
            // The phone number is read before Start, because Start calls Stop, which clears it.
            string phoneNumberToReport = Preferences.Default.Get<string>(PhoneNumberToReportKey, string.Empty);
            if (phoneNumberToReport != null && !phoneNumberToReport.Equals(string.Empty))
            {
                Start(phoneNumberToReport);
            }
        }
    }

    public static void Disarm()
    {
        if (IsStarted)
        {
            ChangeMain(Disarmed);

            Accelerometer.ReadingChanged -= Accelerometer_ReadingChanged;
            Accelerometer.Stop();

            LastCancellationTokenSource?.Cancel();
        }
    }

    public static void Stop()
    {
        // This applies to both Enabled and Disarmed, and also clears the phone number, which
        // Disarm keeps.
        if (!IsDisabled)
        {
            ChangeMain(Disabled);

            ChangePhoneNumberToReport(null);

            Accelerometer.ReadingChanged -= Accelerometer_ReadingChanged;
            Accelerometer.Stop();

            LastCancellationTokenSource?.Cancel();
        }
    }

    public static void CleanUp()
    {
        // Re-arms in both the Enabled and Disarmed states, using whatever phone number is stored.
        if (!IsDisabled)
        {
            Start(Preferences.Default.Get<string>(PhoneNumberToReportKey, string.Empty));
        }
    }

    //----------------------------------- Preferences

    private static void CreateIfNotExist()
    {
        if (!Preferences.Default.ContainsKey(MainKey))
        {
            ChangeMain(Disabled);
        }
    }

    private static void ChangeMain(string value)
    {
        Preferences.Default.Set(MainKey, value);
    }

    private static void ChangePhoneNumberToReport(string value)
    {
        Preferences.Default.Set(PhoneNumberToReportKey, value);
    }

    //-----------------------------------

    [Obsolete]
    private static void OnStartDelayCompleted(CancellationTokenSource cancellationTokenSource)
    {
        Device.BeginInvokeOnMainThread(async () =>
        {
            // Starting the final timer before asking means that even an unanswered prompt leads to
            // a report after another 30 minutes.
            if (!ReferenceEquals(cancellationTokenSource, LastCancellationTokenSource)) { return; }
            StartFinalTimer();

            Vibration.Vibrate(TimeSpan.FromSeconds(5));

            if (new ForegroundBackgroundHelperImpl().IsForeground())
            {
                // The accept button disarms; the cancel button restarts the first-phase timer.
                if (await App.Current.MainPage.DisplayAlert("Wykrywanie wypadków", "Czy wszystko w porządku?", "Wyłącz czuwanie", "Wszystko OK"))
                {
                    Disarm();
                    Vibration.Cancel();
                }
                else
                {
                    Restart();
                    Vibration.Cancel();
                }
            }
            else
            {
                var request = new NotificationRequest
                {
                    NotificationId = 1423,
                    Title = "Wykrywanie wypadków",
                    Description = "Czy wszystko w porządku?",
                    CategoryType = NotificationCategoryType.Call,
                    Android = { ChannelId = LocalNotificationHelper.DEFAULT_CHANNEL_ID, 
                        Ongoing = true, 
                        LaunchAppWhenTapped = false
                    },
                    iOS = { Priority = iOSPriority.Critical }
                };
                await LocalNotificationCenter.Current.Show(request);
            }
        });
    }

    private static void StartFinalTimer()
    {
        var cancellationTokenSource = new CancellationTokenSource();
        LastCancellationTokenSource = cancellationTokenSource;

        AccelerometerRestartAction = RestartFinalTimer;

        _ = Task.Run(async () =>
        {
            // Movement through RestartFinalTimer cancels this delay and starts a new one, so the
            // report fires only after 30 minutes without strong motion.
            await Task.Delay(FinalDelay, LastCancellationTokenSource.Token);

            OnFinalDelayCompleted(cancellationTokenSource);
        });
    }

    private static void RestartFinalTimer()
    {
        if (LastCancellationTokenSource != null)
        {
            LastCancellationTokenSource?.Cancel();
            StartFinalTimer();
        }
    }

    private static void OnFinalDelayCompleted(CancellationTokenSource cancellationTokenSource)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (!ReferenceEquals(cancellationTokenSource, LastCancellationTokenSource))
            {
                return;
            }

            string phoneNumberToReport = Preferences.Default.Get<string>(PhoneNumberToReportKey, string.Empty);
            if (phoneNumberToReport != null && !phoneNumberToReport.Equals(string.Empty))
            {
                // Disarm cancels the current source but does not replace it, so the reference
                // check in the reporting loop still passes.
                Disarm();
                _ = Task.Run(() =>
                {
                    GetGpsPositionAndProceed(cancellationTokenSource, phoneNumberToReport);
                });
            }
        });
    }

    private static async void GetGpsPositionAndProceed(CancellationTokenSource cancellationTokenSource, string phoneNumberToReport)
    {
        GeolocationAccuracy geoPositionAccuracy = GeolocationAccuracy.Best;

        // The loop ends when a report succeeds (the source is set to null), when location is
        // turned off (FeatureNotEnabledException), or when a new Start replaces the source; other
        // exceptions retry.
        while (ReferenceEquals(cancellationTokenSource, LastCancellationTokenSource))
        {
            try
            {
                locator = CrossGeolocator.Current;

                GeolocatorPlugin.Abstractions.Position position = null;

                if (position == null)
                {
                    Console.WriteLine("Failed to get fresh Position for detected accident!");
                    position = await locator.GetLastKnownLocationAsync();
                }

                if (position != null)
                {
                    bool reportResult = await App.ApiService.ReportDetectedAccident(Settings.Login, phoneNumberToReport, position.Latitude, position.Longitude);

                    if (reportResult)
                    {
                        LastCancellationTokenSource = null;
                        break;
                    }
                }
                else
                {
                    Console.WriteLine("Failed to get last known Position for detected accident!");
                    GeolocationAccuracy[] accuracies = Enum.GetValues(geoPositionAccuracy.GetType()).Cast<GeolocationAccuracy>().ToArray();
                    int index = Array.IndexOf(accuracies, geoPositionAccuracy);
                    geoPositionAccuracy = index == 0 ? accuracies.AsQueryable().Last() : accuracies[index - 1];
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
                break;
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }
        }
    }

    // https://learn.microsoft.com/en-us/dotnet/api/microsoft.maui.devices.sensors.accelerometer?view=net-maui-7.0
    private static void Accelerometer_ReadingChanged(object sender, AccelerometerChangedEventArgs e)
    {
        double netAccelerationLength = e.Reading.Acceleration.Length();

        // MAUI reports acceleration in units of g, so a device at rest reads about 1; anything
        // above 1.05 counts as movement.
        if (1.05 < netAccelerationLength)
        {
            MainThread.BeginInvokeOnMainThread(AccelerometerRestartAction);
        }
    }
}

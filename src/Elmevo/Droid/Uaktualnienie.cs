/*
 * Screen that downloads the new application package and hands it to the system installer. The
 * button's text holds the state. While it is anything other than the install text, showing the
 * screen or clicking the button starts a download of the fixed APK file into an Elmevo folder on
 * storage. When the download succeeds, Completed switches the text, so the next click opens the
 * installer on that file, and a return to the screen no longer restarts the download. The
 * webClient field is non-null only while a download runs, which keeps it to one at a time.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Button = Android.Widget.Button;
using ProgressBar = Android.Widget.ProgressBar;
using GardaNor;

namespace Elmevo.Droid
{
    [Activity(Label = "Aktualizacja")]
    public class Uaktualnienie : Activity
    {
        ProgressBar _progressBar;
        Button button;
        TextView procenty;
        /// <summary>
        /// Non-null only between starting a download and its Completed event.
        /// </summary>
        WebClient webClient;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            this.ActionBar.Hide();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Uaktualnienie);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
            button = FindViewById<Button>(Resource.Id.button1);
            // The same handler serves a manual click and the automatic start from OnStart.
            button.Click += StartDownloadHandler;
            procenty = FindViewById<TextView>(Resource.Id.Procenty1);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // A return from the installer leaves the downloaded file to the install button.
            if (button.Text != "Zainstaluj nową wersję")
                StartDownloadHandler(this, null);
        }

        private void StartDownloadHandler(object sender, EventArgs e)
        {
            string path = null;
            // With emulated external storage, the folder goes under the external storage root;
            // otherwise it goes under the user profile folder.
            if (Android.OS.Environment.IsExternalStorageEmulated)
            {
                path = Android.OS.Environment.ExternalStorageDirectory.ToString();
            }
            else
            {
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            }

            Java.IO.File myDir = new Java.IO.File(path + "/Elmevo/");
            if (!myDir.Exists())
            {
                // Mkdir creates only the last folder level, and its result is not checked.
                myDir.Mkdir();
            }

            // The name is fixed, so every download replaces the previous file.
            Java.IO.File file = new Java.IO.File(myDir, "Nowa_AplikacjaElmevo.apk");
            if (button.Text == "Zainstaluj nową wersję")
            {
                Intent intent = new Intent(Intent.ActionView);

                // Android 7 and later refuse a file:// Uri handed to another app; the installer gets
                // a content:// Uri from the app's FileProvider with a read grant.
                intent.SetDataAndType(AndroidX.Core.Content.FileProvider.GetUriForFile(this, PackageName + ".fileprovider", file),
                    "application/vnd.android.package-archive");
                // NewTask lets the installer run in its own task, and the read grant lets it open
                // the content Uri.
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
                StartActivity(intent);
            }
            else if (webClient == null)
            {
                procenty.Visibility = ViewStates.Visible;
                // An old or partial file is deleted before a new download starts.
                if (file.Exists()) file.Delete();
                var uri = new System.Uri(Elmevo.Constants.Settings.UpdateAddress + "pobierzAPK.php");
                webClient = new WebClient();
                webClient.DownloadFileCompleted += Completed;
                webClient.DownloadProgressChanged += ProgressChanged;
                // The download runs asynchronously and reports through ProgressChanged and
                // Completed.
                webClient.DownloadFileAsync(uri, file.Path);
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The percentage runs from 0 to 100 and drives both the bar and the text.
            _progressBar.Progress = e.ProgressPercentage;
            procenty.Text = "Pobieranie: " + e.ProgressPercentage + "%";
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // webClient is cleared before anything else, so the next click or OnStart can start a
            // new download after a failure.
            webClient = null;
            if (e.Error != null || e.Cancelled)
            {
                // The button keeps its text "Pobierz ponownie" and downloads again.
                procenty.Text = "Błąd pobierania";
                button.Visibility = ViewStates.Visible;
                return;
            }
            // From here on, StartDownloadHandler takes the installer branch and OnStart no longer
            // downloads.
            button.Text = "Zainstaluj nową wersję";
            button.Visibility = ViewStates.Visible;
        }
    }
}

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
        protected override void OnCreate(Bundle savedInstanceState)
        {
            this.ActionBar.Hide();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Uaktualnienie);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
            button = FindViewById<Button>(Resource.Id.button1);
            button.Click += StartDownloadHandler;
            procenty = FindViewById<TextView>(Resource.Id.Procenty1);
        }

        protected override void OnStart()
        {
            base.OnStart();

            StartDownloadHandler(this, null);
        }

        private void StartDownloadHandler(object sender, EventArgs e)
        {
            string path = null;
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
                myDir.Mkdir();
            }

            Java.IO.File file = new Java.IO.File(myDir, "Nowa_AplikacjaElmevo.apk");
            if (button.Text == "Zainstaluj nową wersję")
            {
                Intent intent = new Intent(Intent.ActionView);

                intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(file.Path)),
                    "application/vnd.android.package-archive");
                intent.AddFlags(ActivityFlags.NewTask);
                StartActivity(intent);
            }
            else
            {
                procenty.Visibility = ViewStates.Visible;
                if (file.Exists()) file.Delete();
                var uri = new System.Uri(Elmevo.Constants.Settings.UpdateAddress + "pobierzAPK.php");
                var webClient = new WebClient();
                webClient.DownloadFileCompleted += Completed;
                webClient.DownloadProgressChanged += ProgressChanged;
                webClient.DownloadFileAsync(uri, file.Path);
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            _progressBar.Progress = e.ProgressPercentage;
            procenty.Text = "Pobieranie: " + e.ProgressPercentage + "%";
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            button.Text = "Zainstaluj nową wersję";
            button.Visibility = ViewStates.Visible;
        }
    }
}

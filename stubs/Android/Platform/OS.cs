// Stand-in for Android.OS, Android.Runtime and Android.Net (Mono.Android): Bundle, external storage under the data folder, JNI ownership, Uri.
namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        // The emulated "SD card" is the folder sdcard in the device's data folder.
        public static bool IsExternalStorageEmulated => true;

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = new Java.IO.File(System.IO.Path.Combine(AndroidStandIn.DataFolder.Path, "sdcard"));
                dir.Mkdir();
                return dir;
            }
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}

// Stand-in for Android.Content, Android.Content.PM, Android.Provider (Mono.Android) and AndroidX.Core.Content: Context, Intent, flags, settings actions, FileProvider.
using System.Xml.Linq;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context
    {
        public abstract Context ApplicationContext { get; }

        public string PackageName => Microsoft.Maui.ApplicationModel.AppInfo.PackageName;

        public void StartActivity(Intent intent) => Activities.StartActivity(intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// The context is ignored here, whereas Android uses its package to build the intent's
        /// component name.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; }
        public Type Component { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        /// <summary>
        /// Android's Intent.ToString gives an "Intent { act=… }" form; here it is just the action,
        /// the data and the type.
        /// </summary>
        public override string ToString() => Action + (Data != null ? " " + Data : "") + (Type != null ? " (" + Type + ")" : "");
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace AndroidX.Core.Content
{
    public class FileProvider
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        // A content:// Uri for a file under one of the roots that the paths resource of the manifest's provider with this
        // authority names (external-path: the SD card); a file under none of them is refused, as on Android.
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var platform = Path.Combine(AppContext.BaseDirectory, "Platforms", "Android");
            var provider = XDocument.Load(Path.Combine(platform, "AndroidManifest.xml")).Descendants("provider")
                .Single(p => (string)p.Attribute(AndroidNs + "authorities") == authority);
            var paths = ((string)provider.Element("meta-data").Attribute(AndroidNs + "resource")).Replace("@xml/", "");
            var full = Path.GetFullPath(file.Path);
            // Only external-path roots are read here, while Android's FileProvider also honours
            // files-path, cache-path and its other root kinds.
            foreach (var root in XDocument.Load(Path.Combine(platform, "Resources", "xml", paths + ".xml")).Root.Elements("external-path"))
            {
                var folder = Path.GetFullPath(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, (string)root.Attribute("path") ?? "")).TrimEnd('/') + "/";
                if (full.StartsWith(folder))
                    return Android.Net.Uri.Parse("content://" + authority + "/" + (string)root.Attribute("name") + "/" + full.Substring(folder.Length));
            }
            throw new ArgumentException("Failed to find configured root that contains " + full);
        }
    }
}

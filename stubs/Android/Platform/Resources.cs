// Stand-in for the Android resource system: the ids of _Microsoft.Android.Resource.Designer and the inflater that reads the app's layout XML.
using System.Reflection;
using System.Xml.Linq;
using Android.Views;
using View = Android.Views.View;
using Button = Android.Widget.Button;
using ProgressBar = Android.Widget.ProgressBar;
using Android.Widget;

namespace _Microsoft.Android.Resource.Designer
{
    // The build generates these from src/GardaNor/Platforms/Android/Resources; here they are listed by hand.
    public class ResourceConstant
    {
        public class Layout
        {
            public const int Uaktualnienie = 0x7f0b0001;
        }

        public class Id
        {
            public const int progressBar1 = 0x7f080001;
            public const int button1 = 0x7f080002;
            public const int Procenty1 = 0x7f080003;
        }
    }
}

namespace AndroidStandIn
{
    static class Layouts
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        static string NameOf(Type kind, int id) => kind.GetFields(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;

        // Reads Platforms/Android/Resources/layout/<name>.xml shipped beside the app.
        public static View Inflate(int layoutId)
        {
            var name = NameOf(typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Layout), layoutId)
                ?? throw new InvalidOperationException("Unknown layout id 0x" + layoutId.ToString("x"));
            var path = Path.Combine(AppContext.BaseDirectory, "Platforms", "Android", "Resources", "layout", name + ".xml");
            return Create(XDocument.Load(path).Root);
        }

        static View Create(XElement element)
        {
            // Only these four elements are built and any other throws NotSupportedException, while
            // Android's inflater builds any view class; attributes other than id, visibility,
            // text, max and progress are ignored, and a text such as @string/name is kept as
            // written rather than resolved.
            View view = element.Name.LocalName switch
            {
                "LinearLayout" => new LinearLayout(),
                "TextView" => new TextView(),
                "Button" => new Button(),
                "ProgressBar" => new ProgressBar(),
                var other => throw new NotSupportedException("Layout element " + other),
            };
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                view.IdName = id.Substring(id.IndexOf('/') + 1);
                view.Id = (int)typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Id).GetField(view.IdName).GetRawConstantValue();
            }
            view.Visibility = (string)element.Attribute(AndroidNs + "visibility") switch
            {
                "invisible" => ViewStates.Invisible,
                "gone" => ViewStates.Gone,
                _ => ViewStates.Visible,
            };
            if (view is TextView text)
                text.Text = (string)element.Attribute(AndroidNs + "text") ?? "";
            if (view is ProgressBar bar)
            {
                bar.Max = (int?)element.Attribute(AndroidNs + "max") ?? 100;
                bar.Progress = (int?)element.Attribute(AndroidNs + "progress") ?? 0;
            }
            if (view is ViewGroup group)
                group.Children.AddRange(element.Elements().Select(Create));
            return view;
        }
    }
}

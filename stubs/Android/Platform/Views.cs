// Stand-in for Android.Views and Android.Widget (Mono.Android): Window flags and the views a layout file inflates, shown on the text screen.
using System.Text;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    public class View
    {
        /// <summary>
        /// A view without android:id keeps Id 0 here, where Android reports View.NO_ID, which is
        /// -1.
        /// </summary>
        public int Id { get; set; }

        // The android:id name, for the text screen and `tap`.
        public string IdName { get; set; }

        public ViewStates Visibility { get; set; }

        internal virtual View FindById(int id) => Id == id ? this : null;

        internal virtual void Render(StringBuilder screen)
        {
        }

        internal virtual IEnumerable<View> All()
        {
            yield return this;
        }
    }

    public class ViewGroup : View
    {
        public List<View> Children { get; } = new List<View>();

        internal override View FindById(int id) => base.FindById(id) ?? Children.Select(c => c.FindById(id)).FirstOrDefault(v => v != null);

        internal override void Render(StringBuilder screen)
        {
            foreach (var child in Children.Where(c => c.Visibility == ViewStates.Visible))
                child.Render(screen);
        }

        internal override IEnumerable<View> All() => base.All().Concat(Children.SelectMany(c => c.All()));
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
    }

    public class TextView : View
    {
        public string Text { get; set; } = "";

        internal override void Render(StringBuilder screen) => screen.AppendLine(Text);
    }

    public class Button : TextView
    {
        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal override void Render(StringBuilder screen) => screen.AppendLine("[ " + Text + " ]");
    }

    public class ProgressBar : View
    {
        public int Max { get; set; } = 100;
        /// <summary>
        /// Progress is stored as set, while Android's ProgressBar clamps it into its range up to
        /// Max; here only the drawn bar is clamped.
        /// </summary>
        public int Progress { get; set; }

        internal override void Render(StringBuilder screen)
        {
            int filled = Max > 0 ? Math.Clamp(Progress * 20 / Max, 0, 20) : 0;
            screen.AppendLine("[" + new string('#', filled) + new string('.', 20 - filled) + "] " + Progress + "/" + Max);
        }
    }
}

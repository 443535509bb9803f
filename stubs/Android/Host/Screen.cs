// Stand-in for the Android screen: renders the current activity (a MAUI window's page, or an inflated layout) as text, one line per visible view.
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Controls.Internals;

namespace AndroidStandIn
{
    // One thing on the screen: its line, and what commands find it by.
    sealed class Item
    {
        public Element Element;
        public object Native;       // an Android view on a plain activity
        public string Line;
        public string Text;         // the text it shows (labels, buttons, list rows)
        public string Name;         // x:Name / android:id
        public Action Tap;          // what `tap`/`select` does
        public bool Row;            // a list row
        public List<Item> Parts;    // the views inside a list row
    }

    static partial class Screens
    {
        internal const string Closed = "(aplikacja zamknięta)\n";

        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews = new();

        internal static void Reset() => ItemViews.Clear();

        internal static string Render()
        {
            var screen = new StringBuilder();
            var activity = Activities.Current;
            if (activity == null)
                return Closed;
            foreach (var item in Items().Where(i => i.Line != null))
                screen.AppendLine(item.Line);
            if (activity.Window.Flags.HasFlag(Android.Views.WindowManagerFlags.KeepScreenOn))
                screen.AppendLine("(ekran nie wygasa)");
            foreach (var dialog in Dialogs.Open)
            {
                screen.AppendLine("┌─ " + dialog.Title);
                if (!string.IsNullOrEmpty(dialog.Message))
                    screen.AppendLine("│ " + dialog.Message.Replace("\n", "\n│ "));
                if (dialog.IsPrompt)
                    screen.AppendLine("│ [" + (dialog.Value.Length > 0 || dialog.Placeholder == null ? dialog.Value : "(" + dialog.Placeholder + ")") + "]");
                screen.AppendLine("└─ " + string.Join("  ", dialog.Buttons.Where(b => b != null).Select(b => "[ " + b + " ]")));
            }
            foreach (var line in Extras())
                screen.AppendLine(line);
            foreach (var reported in Activities.ReportedSinceCommand)
                screen.AppendLine("» " + reported);
            return screen.ToString();
        }

        // What the current activity shows, in order.
        internal static List<Item> Items()
        {
            var items = new List<Item>();
            var activity = Activities.Current;
            if (activity is Microsoft.Maui.MauiAppCompatActivity { MauiWindow: Window window })
            {
                var page = Popups.Top ?? window.Navigation.ModalStack.LastOrDefault() ?? window.Page;
                AddPage(items, page, true);
            }
            else if (activity != null)
            {
                var label = activity.GetType().GetCustomAttributes(typeof(Android.App.ActivityAttribute), false).OfType<Android.App.ActivityAttribute>().FirstOrDefault()?.Label;
                if (activity.ActionBar.IsShowing && label != null)
                    items.Add(new Item { Line = "== " + label + " ==" });
                if (activity.ContentView != null)
                    AddNative(items, activity.ContentView);
            }
            return items;
        }

        static void AddNative(List<Item> items, Android.Views.View view)
        {
            if (view.Visibility != Android.Views.ViewStates.Visible)
                return;
            var line = new StringBuilder();
            if (view is Android.Views.ViewGroup group)
            {
                foreach (var child in group.Children)
                    AddNative(items, child);
                return;
            }
            view.Render(line);
            var item = new Item { Native = view, Line = line.ToString().TrimEnd(), Name = view.IdName, Text = (view as Android.Widget.TextView)?.Text };
            if (view is Android.Widget.Button button)
                item.Tap = () => button.PerformClick();
            items.Add(item);
        }

        static void AddPage(List<Item> items, Page page, bool withTitle)
        {
            switch (page)
            {
                case null:
                    return;
                case NavigationPage navigation:
                    var current = navigation.CurrentPage;
                    if (current != null && NavigationPage.GetHasNavigationBar(current))
                        items.Add(new Item { Element = current, Line = "== " + (navigation.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(current) ? "< " : "") + current.Title + " ==" });
                    AddToolbar(items, current);
                    AddPage(items, current, false);
                    return;
                case FlyoutPage flyout:
                    var menu = new List<Item>();
                    AddPage(menu, flyout.Flyout, false);
                    var entries = menu.Where(i => i.Text != null || i.Row).ToList();
                    items.Add(new Item { Element = flyout, Line = "≡ Menu: " + string.Join(" | ", entries.Select(e => e.Text)) });
                    if (flyout.IsPresented)
                        items.AddRange(menu);
                    AddPage(items, flyout.Detail, true);
                    return;
            }
            if (withTitle && !string.IsNullOrEmpty(page.Title))
                items.Add(new Item { Element = page, Line = "== " + page.Title + " ==" });
            if (withTitle)
                AddToolbar(items, page);
            if (page is ContentPage content)
                AddView(items, content.Content);
        }

        internal static void AddFlyout(List<Item> items, Page flyout) => AddPage(items, flyout, false);

        static void AddToolbar(List<Item> items, Page page)
        {
            var toolbar = page?.ToolbarItems.ToList();
            if (toolbar == null || toolbar.Count == 0)
                return;
            // Every toolbar item, secondary ones included, goes on this one bar, whereas MAUI on
            // Android puts secondary items in the overflow menu.
            items.Add(new Item { Line = "Pasek: " + string.Join("  ", toolbar.Select(t => "[" + (string.IsNullOrEmpty(t.Text) && t.IconImageSource != null ? Source(t.IconImageSource) : t.Text) + "]")) });
            foreach (var tool in toolbar)
                items.Add(new Item { Element = tool, Text = string.IsNullOrEmpty(tool.Text) && tool.IconImageSource != null ? Source(tool.IconImageSource) : tool.Text, Name = tool.StyleId, Tap = () => ((IMenuItemController)tool).Activate() });
        }

        static readonly System.Reflection.FieldInfo NamesByElement = typeof(NameScope).GetField("_values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        // x:Name: XAML sets StyleId; names registered in code are found in the name scopes above the element, and a page
        // built in code names a view by the page's field that holds it, as x:Name's field does.
        internal static string NameOf(Element element)
        {
            if (element.StyleId != null)
                return element.StyleId;
            for (var scope = element; scope != null; scope = scope.Parent)
            {
                if (NameScope.GetNameScope(scope) is NameScope names && ((Dictionary<object, string>)NamesByElement.GetValue(names)).TryGetValue(element, out var name))
                    return name;
                if (scope is Page page && NameScope.GetNameScope(page) == null && page.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FirstOrDefault(f => !f.Name.StartsWith("<") && f.GetValue(page) == element) is { } field)
                    return field.Name;
            }
            return element.AutomationId;
        }

        static string Named(string name, string value) => "[" + (string.IsNullOrEmpty(name) ? "" : name + ": ") + value + "]";

        static string Show(string text) => text ?? "";

        static void AddView(List<Item> items, View view)
        {
            if (view == null || !view.IsVisible)
                return;
            if (AddPackageView(items, view))
                return;
            string name = NameOf(view);
            Item Add(string line, string text = null, Action tap = null)
            {
                var item = new Item { Element = view, Line = line, Text = text, Name = name, Tap = tap };
                items.Add(item);
                return item;
            }
            switch (view)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrEmpty(text))
                        Add(text, text, GestureTap(view));
                    return;
                case Button button:
                    Add("[ " + button.Text + " ]" + (button.ImageSource != null ? " " + Source(button.ImageSource) : "") + (button.IsEnabled ? "" : " (nieaktywny)"), button.Text, button.IsEnabled ? button.SendClicked : null);
                    return;
                case Image image:
                    var tapImage = GestureTap(view);
                    if (tapImage != null)
                        Add("[ " + (name ?? Source(image.Source)) + " ]", null, tapImage);
                    // A picture loaded from an address (an advert's photo) shows that address.
                    else if (image.Source is UriImageSource { Uri: not null } picture)
                        Add("(obraz: " + picture.Uri + ")");
                    return;
                case Entry entry:
                    Add(Named(name ?? entry.Placeholder, string.IsNullOrEmpty(entry.Text) ? "" : entry.IsPassword ? new string('*', entry.Text.Length) : entry.Text));
                    return;
                case Editor editor:
                    Add(Named(name ?? editor.Placeholder, Show(editor.Text)));
                    return;
                case Picker picker:
                    Add(Named(name ?? picker.Title, (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") + " ▾") + " " + string.Join(" | ", picker.Items));
                    return;
                case DatePicker date:
                    Add(Named(name, date.Date?.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format, CultureInfo.CurrentCulture)));
                    return;
                case TimePicker time:
                    Add(Named(name, time.Time is TimeSpan t ? DateTime.Today.Add(t).ToString(string.IsNullOrEmpty(time.Format) ? "HH:mm" : time.Format, CultureInfo.CurrentCulture) : ""));
                    return;
                case Switch toggle:
                    Add(Named(name, toggle.IsToggled ? "wł." : "wył."));
                    return;
                case CheckBox check:
                    Add("[" + (check.IsChecked ? "x" : " ") + "] " + name, null);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add("(…)");
                    return;
                case WebView web:
                    Add("(strona: " + (web.Source as UrlWebViewSource)?.Url + (web.Source is HtmlWebViewSource ? "HTML" : "") + ")");
                    return;
                case ListView list:
                    AddListView(items, list);
                    return;
                case ItemsView itemsView:
                    AddItemsView(items, itemsView);
                    return;
                case ScrollView scroll:
                    AddView(items, scroll.Content);
                    return;
                case Border border:
                    AddContainer(items, view, border.Content);
                    return;
                case ContentView contentView:
                    AddContainer(items, view, contentView.Content);
                    return;
                case Grid grid:
                    foreach (var child in grid.Children.OfType<View>().OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn))
                        AddContainer(items, view, child);
                    return;
                case Layout layout:
                    foreach (var child in layout.Children.OfType<View>())
                        AddContainer(items, view, child);
                    return;
                case Microsoft.Maui.Controls.Compatibility.Layout<View> oldLayout:
                    foreach (var child in oldLayout.Children)
                        AddContainer(items, view, child);
                    return;
                case IContentView { PresentedContent: View presented }:
                    AddView(items, presented);
                    return;
            }
        }

        // A container with a tap gesture makes what it holds tappable.
        static void AddContainer(List<Item> items, View container, View child)
        {
            int first = items.Count;
            AddView(items, child);
            var tap = GestureTap(container);
            if (tap == null)
                return;
            for (int i = first; i < items.Count; i++)
                items[i].Tap ??= tap;
        }

        /// <summary>
        /// Only the first tap recognizer is used here, and its NumberOfTapsRequired is ignored,
        /// while MAUI raises each tap recognizer whose tap count is met.
        /// </summary>
        static Action GestureTap(View view)
        {
            var gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (gesture == null || !view.IsEnabled)
                return null;
            var sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return () => sendTapped.Invoke(gesture, new object[] { view, null });
        }

        static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            _ => "obraz",
        };

        static void AddListView(List<Item> items, ListView list)
        {
            // Only the header is shown; a ListView footer, which MAUI draws after the rows, gives
            // no item here.
            if (list.Header is View header)
                AddView(items, header);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int index = 0; index < cells.Count; index++)
            {
                var cell = cells[index];
                var parts = new List<Item>();
                // Only a ViewCell's view is shown; a TextCell, ImageCell or other cell gives a row
                // with no text here, unlike MAUI, which draws their text.
                switch (cell)
                {
                    case ViewCell viewCell:
                        AddView(parts, viewCell.View);
                        break;
                }
                int row = index;
                AddRow(items, list, parts, () => list.NotifyRowTapped(row, cell));
            }
        }

        static void AddItemsView(List<Item> items, ItemsView itemsView)
        {
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            // An empty or null source shows nothing here, not the EmptyView that MAUI displays in
            // its place.
            if (source.Count == 0)
                return;
            var views = ItemViews.GetOrCreateValue(itemsView);
            foreach (var stale in views.Keys.Where(k => !source.Contains(k)).ToList())
                views.Remove(stale);
            foreach (var item in source)
            {
                var parts = new List<Item>();
                if (itemsView.ItemTemplate == null)
                    parts.Add(new Item { Element = itemsView, Text = item?.ToString(), Line = item?.ToString() });
                else
                {
                    // A view is made for every item here, whereas MAUI's CollectionView creates
                    // views only for items on screen and recycles them.
                    if (!views.TryGetValue(item, out var view))
                    {
                        view = (View)itemsView.ItemTemplate.CreateContent();
                        view.BindingContext = item;
                        itemsView.AddLogicalChild(view);
                        views[item] = view;
                    }
                    AddView(parts, view);
                }
                // With SelectionMode.Multiple a tap also sets SelectedItem here, whereas MAUI adds
                // the item to SelectedItems.
                Action select = itemsView is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None
                    ? () => selectable.SelectedItem = item
                    : parts.FirstOrDefault(p => p.Tap != null)?.Tap;
                AddRow(items, itemsView, parts, select);
            }
        }

        static void AddRow(List<Item> items, Element owner, List<Item> parts, Action tap)
        {
            var texts = parts.Where(p => !string.IsNullOrEmpty(p.Line)).Select(p => p.Line).ToList();
            items.Add(new Item { Element = owner, Row = true, Parts = parts, Tap = tap, Text = string.Join(" | ", texts), Line = "• " + string.Join(" | ", texts) });
        }
    }
}

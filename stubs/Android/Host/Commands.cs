// Stand-in for the user's fingers on the Android screen and the device's sensors: the text screen's commands, run on the UI thread.
using System.Globalization;

namespace AndroidStandIn
{
    // A command that finds nothing to act on; the screen shows it instead of the app crashing.
    sealed class CommandError : Exception
    {
        public CommandError(string message) : base(message)
        {
        }
    }

    static partial class Commands
    {
        internal static void Run(string command)
        {
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            try
            {
                Execute(verb.ToLowerInvariant(), rest);
            }
            catch (CommandError e)
            {
                Activities.Report("? " + e.Message);
            }
        }

        // While a dialog is open, the page under it takes no touches.
        static readonly string[] Touches = { "tap", "type", "pick", "toggle", "select", "toolbar", "menu", "mapclick", "maplongclick", "pin", "polygon", "polyline" };

        static void Execute(string verb, string rest)
        {
            if (Dialogs.Top != null && Touches.Contains(verb))
                throw new CommandError("okno dialogowe czeka na odpowiedź (answer <przycisk> lub back)");
            switch (verb)
            {
                case "tap":
                    Tap(Find(Screens.Items(), rest, i => i.Tap != null && !i.Row) ?? throw new CommandError("nie ma czego stuknąć: " + rest));
                    return;
                case "type":
                    var (name, text) = Split(rest);
                    Type(Named(name), text);
                    return;
                case "pick":
                    var (pickerName, choice) = Split(rest);
                    // Of views under one name (a game row's species and use pickers), the picker that offers the choice.
                    Pick(Named(pickerName, e => e is Picker p && ItemIndex(p, choice) >= 0), choice);
                    return;
                case "toggle":
                    switch (Named(rest))
                    {
                        case Switch toggle:
                            // The flag is flipped directly, with no touch on the platform view.
                            toggle.IsToggled = !toggle.IsToggled;
                            return;
                        case CheckBox check:
                            check.IsChecked = !check.IsChecked;
                            return;
                    }
                    throw new CommandError("nie da się przełączyć: " + rest);
                case "select":
                    Tap(Find(Screens.Items(), rest, i => i.Row && i.Tap != null) ?? throw new CommandError("nie ma pozycji: " + rest));
                    return;
                case "toolbar":
                    Tap(Find(Screens.Items(), rest, i => i.Element is ToolbarItem) ?? throw new CommandError("nie ma przycisku paska: " + rest));
                    return;
                case "menu":
                    Menu(rest);
                    return;
                case "answer":
                    var dialog = Dialogs.Top ?? throw new CommandError("nie ma okna dialogowego");
                    if (!dialog.Answer(rest))
                        throw new CommandError("okno nie ma przycisku: " + rest);
                    return;
                case "back":
                    if (Dialogs.Top != null)
                        Dialogs.Top.Dismiss();
                    else if (Popups.Top != null)
                        Popups.Back();
                    else
                        Activities.Current?.BackPressed();
                    return;
                case "compass":
                    Essentials.Compass.Read(Number(rest));
                    return;
                case "accel":
                    var xyz = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
                    if (xyz.Length != 3)
                        throw new CommandError("accel <x> <y> <z>");
                    Essentials.Accelerometer.Read(xyz[0], xyz[1], xyz[2]);
                    return;
                case "permission":
                    var (group, state) = Split(rest);
                    if (state != "on" && state != "off")
                        throw new CommandError("permission <grupa> on|off");
                    AppPermissions.Set(group, state == "on");
                    return;
                case "online":
                    Essentials.Connectivity.Set(true);
                    return;
                case "offline":
                    Essentials.Connectivity.Set(false);
                    return;
                case "sleep":
                    Activities.Sleep();
                    return;
                case "resume":
                    Activities.Wake();
                    return;
                case "quit":
                    Activities.FinishAll();
                    return;
            }
            if (!PackageCommand(verb, rest))
                throw new CommandError("nieznane polecenie: " + verb);
        }

        static void Tap(Item item)
        {
            if (item.Tap == null)
                throw new CommandError("nie reaguje na stuknięcie: " + (item.Text ?? item.Name));
            item.Tap();
        }

        // Exact text or name first, then the one item whose text holds the words.
        internal static Item Find(IEnumerable<Item> items, string what, Func<Item, bool> fits)
        {
            var all = items.SelectMany(i => i.Row ? new[] { i }.Concat(i.Parts.Where(p => p.Tap != null)) : new[] { i }).Where(fits).ToList();
            bool Same(string a) => a != null && string.Equals(a.Trim(), what, StringComparison.OrdinalIgnoreCase);
            return all.FirstOrDefault(i => Same(i.Text) || Same(i.Name))
                ?? all.FirstOrDefault(i => i.Row && i.Parts.Any(p => Same(p.Text)))
                ?? all.FirstOrDefault(i => i.Text != null && i.Text.Contains(what, StringComparison.OrdinalIgnoreCase));
        }

        static (string, string) Split(string rest)
        {
            var space = rest.IndexOf(' ');
            return space < 0 ? (rest, "") : (rest.Substring(0, space), rest.Substring(space + 1));
        }

        static double Number(string text) => double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : throw new CommandError("to nie liczba: " + text);

        // By x:Name (the page's name scope), then by StyleId/AutomationId/placeholder among the views on the screen.
        static Element Named(string name, Func<Element, bool> preferred = null)
        {
            var items = Screens.Items();
            foreach (var page in items.Select(i => i.Element).OfType<Page>().Distinct())
                if (Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(page)?.FindByName(name) is Element found && items.Any(i => i.Element == found))
                    return found;
            var named = items.SelectMany(i => i.Row ? i.Parts : new List<Item> { i })
                .Where(i => i.Element != null && (string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase) || PlaceholderOf(i.Element) == name)).Select(i => i.Element).ToList();
            return named.FirstOrDefault(e => preferred?.Invoke(e) == true) ?? named.FirstOrDefault() ?? throw new CommandError("nie ma pola: " + name);
        }

        static string PlaceholderOf(Element element) => (element as InputView)?.Placeholder ?? (element as Picker)?.Title ?? (element as MauiEx.AutoSuggestBox)?.PlaceholderText;

        // Android moves focus only between focusable views (fields, pickers); tapping a button leaves it where it is.
        static VisualElement _focused;

        internal static void Reset() => _focused = null;

        static void Focus(VisualElement element)
        {
            if (_focused == element)
                return;
            if (_focused != null)
                ((IView)_focused).IsFocused = false;
            _focused = element;
            if (element != null)
                ((IView)element).IsFocused = true;
        }

        static void Type(Element element, string text)
        {
            Focus(element as VisualElement);
            // The keys come after the tap that focused the field: what its focus handler dispatched (a field cleared on
            // focus) runs first, as on a device.
            Device.Loop.Post(() =>
            {
                try
                {
                    TypeKeys(element, text);
                }
                catch (CommandError e)
                {
                    Activities.Report("? " + e.Message);
                }
            });
        }

        static void TypeKeys(Element element, string text)
        {
            if (TypePackage(element, text))
                return;
            if (element is not InputView input)
                throw new CommandError("nie da się wpisać w: " + Screens.NameOf(element));
            if (!input.IsEnabled || input.IsReadOnly)
                throw new CommandError("pole nieaktywne: " + Screens.NameOf(element));
            // The field's whole text is replaced in one assignment, so TextChanged fires once with
            // the full value. Typing on an Android device inserts at the cursor and raises
            // TextChanged for each key.
            input.Text = text;
        }

        static void Pick(Element element, string choice)
        {
            Focus(element as VisualElement);
            try
            {
                Choose(element, choice);
            }
            finally
            {
                Focus(null);
            }
        }

        // The picker's item that reads as the choice (case and outer spaces aside), or -1.
        static int ItemIndex(Picker picker, string choice) => picker.Items.ToList().FindIndex(i => string.Equals(i?.Trim(), choice.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Values are set straight on the view. Android's Picker, DatePicker and TimePicker open a
        /// dialog to choose from, and no such dialog is shown here.
        /// </summary>
        static void Choose(Element element, string choice)
        {
            switch (element)
            {
                case Picker picker:
                    int index = ItemIndex(picker, choice);
                    if (index < 0)
                        throw new CommandError("nie ma pozycji \"" + choice + "\" w " + Screens.NameOf(element));
                    picker.SelectedIndex = index;
                    return;
                case DatePicker date:
                    date.Date = DateTime.TryParse(choice, CultureInfo.CurrentCulture, DateTimeStyles.None, out var day) || DateTime.TryParse(choice, CultureInfo.InvariantCulture, DateTimeStyles.None, out day)
                        ? day.Date : throw new CommandError("to nie data: " + choice);
                    return;
                case TimePicker time:
                    time.Time = TimeSpan.TryParse(choice, CultureInfo.InvariantCulture, out var at) ? at : throw new CommandError("to nie godzina: " + choice);
                    return;
            }
            throw new CommandError("nie da się wybrać w: " + Screens.NameOf(element));
        }

        // The flyout's item, whether or not the flyout is open.
        static void Menu(string what)
        {
            var window = (Activities.Current as Microsoft.Maui.MauiAppCompatActivity)?.MauiWindow as Window;
            var flyout = Flyouts(window?.Navigation.ModalStack.LastOrDefault() ?? window?.Page).FirstOrDefault() ?? throw new CommandError("nie ma menu");
            var items = new List<Item>();
            Screens.AddFlyout(items, flyout.Flyout);
            Tap(Find(items, what, i => i.Tap != null) ?? throw new CommandError("nie ma w menu: " + what));
        }

        static IEnumerable<FlyoutPage> Flyouts(Page page) => page switch
        {
            FlyoutPage flyout => new[] { flyout },
            NavigationPage navigation => Flyouts(navigation.CurrentPage),
            _ => Enumerable.Empty<FlyoutPage>(),
        };
    }
}

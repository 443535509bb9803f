/*
 * Builds the Polowania page in code: a hunt list bound to polowania, a loading view, and a hidden
 * overlay holding hunt details plus two sign-up forms, one for the user and one for a guest. The
 * fields keep references to the controls so the click and tap handlers elsewhere in the partial
 * class can read and show them. Every form entry is also registered by name in the page's
 * NameScope, so FindByName returns the same instances. Shared static helpers build the grids and
 * entries, so the own and guest forms have identical layout.
 */
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Internals;

[assembly: Microsoft.Maui.Controls.XmlnsPrefix("http://schemas.microsoft.com/dotnet/2021/maui", "maui")]
[assembly: Microsoft.Maui.Controls.XmlnsPrefix("http://schemas.microsoft.com/winfx/2009/xaml", "x")]

namespace GardaNor
{
    public partial class Polowania : ContentPage
    {
        /// <summary>
        /// Its ItemsSource binds to polowania on the page's BindingContext. ListView_ItemTapped
        /// receives the row taps.
        /// </summary>
        private ListView listView;
        /// <summary>
        /// It sits above the list and below the overlay, and starts visible with a running
        /// indicator.
        /// </summary>
        private ContentView Loading_Layout;
        /// <summary>
        /// Starts hidden. When shown it fills the whole page on a dark grey backing and scrolls
        /// overlay_layout, whose children are the title bar, wykaz and the two forms.
        /// </summary>
        private ContentView overlay;
        private StackLayout overlay_layout;
        private Label name;
        /// <summary>
        /// Holds the action buttons, leader, notes, participants and Close.
        /// </summary>
        private StackLayout wykaz;
        private Button you;
        /// <summary>
        /// Starts hidden while you starts visible. Both sit before the expanding spacer, so they
        /// stay on the left and guest stays on the right.
        /// </summary>
        private Button delete;
        private Button guest;
        private Label prowadzacyPolowanie;
        private StackLayout s4;
        private Label uwagi;
        private StackLayout s5;
        /// <summary>
        /// Created with no children.
        /// </summary>
        private StackLayout uczestnicyStack;
        private Button Close;
        /// <summary>
        /// Starts hidden. Dogs 1 to 4 use rows 0 to 3, with breed in column 0 and nickname in
        /// column 1. The beaters use rows 5 and 6.
        /// </summary>
        private StackLayout potwierdzenieJeden;
        private Button CloseJeden;
        private Button OKJeden;
        /// <summary>
        /// Both count entries are in row 0 of a two-row grid.
        /// </summary>
        private Entry iloscpsow;
        private Entry iloscnaganiaczy;
        private Entry rasa1;
        private Entry przydomek1;
        private Entry rasa2;
        private Entry przydomek2;
        private Entry rasa3;
        private Entry przydomek3;
        private Entry rasa4;
        private Entry przydomek4;
        private Entry naganiacz1;
        private Entry naganiacz2;
        private Entry naganiacz3;
        private Entry naganiacz4;
        /// <summary>
        /// Same layout as potwierdzenieJeden, but it uses the h-suffixed entries and places the
        /// gosc name entry above the section header.
        /// </summary>
        private StackLayout potwierdzenieGosc;
        private Button CloseGosc;
        private Button OKGosc;
        private Entry gosc;
        private Entry iloscpsowh;
        private Entry iloscnaganiaczyh;
        private Entry rasa1h;
        private Entry przydomek1h;
        private Entry rasa2h;
        private Entry przydomek2h;
        private Entry rasa3h;
        private Entry przydomek3h;
        private Entry rasa4h;
        private Entry przydomek4h;
        private Entry naganiacz1h;
        private Entry naganiacz2h;
        private Entry naganiacz3h;
        private Entry naganiacz4h;

        /// <summary>
        /// Builds the page in code. The three layers fill the same AbsoluteLayout and are added
        /// list, loading, overlay, so the overlay draws on top while visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDynamicResource(BackgroundColorProperty, "backgroundColor");

            // Hunt list
            listView = new ListView
            {
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(listView, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.All);
            listView.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            listView.ItemTapped += ListView_ItemTapped;
            listView.SetBinding(ListView.ItemsSourceProperty, "polowania");
            // Each hunt row: its number, date, species, place, head count and notes, the icon on
            // the right, on the colour GetAsync/SetHuntingIcon chose.
            listView.ItemTemplate = new DataTemplate(() =>
            {
                var lp = new Label { FontSize = 12, TextColor = Colors.Black, VerticalOptions = LayoutOptions.Center, FontAutoScalingEnabled = false };
                lp.SetBinding(Label.TextProperty, "Lp");
                var details = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                foreach (var field in new[] { "Data2", "Gatunki2", "Miejsce2", "IloscOsobDisplayed", "UwagiDisplayed" })
                {
                    var label = new Label { FontSize = 12, TextColor = Colors.Black, FontAutoScalingEnabled = false };
                    label.SetBinding(Label.TextProperty, field);
                    details.Children.Add(label);
                }
                var icon = new Image { HeightRequest = 30, WidthRequest = 30, VerticalOptions = LayoutOptions.Center };
                icon.SetBinding(Image.SourceProperty, "HuntingIcon");
                var row = new StackLayout { Padding = new Thickness(5), Orientation = StackOrientation.Horizontal, Children = { lp, details, icon } };
                row.SetBinding(VisualElement.BackgroundColorProperty, "RowColor");
                return new ViewCell { View = row };
            });

            // Loading indicator
            var loadingIndicator = new ActivityIndicator
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Color = Colors.ForestGreen
            };
            var loadingLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Wczytuję dane o zbiorówkach...",
                TextColor = Colors.ForestGreen,
                FontAutoScalingEnabled = false
            };
            Loading_Layout = new ContentView
            {
                Padding = new Thickness(10, 0),
                BackgroundColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { loadingIndicator, loadingLabel }
                }
            };
            AbsoluteLayout.SetLayoutBounds(Loading_Layout, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Loading_Layout, AbsoluteLayoutFlags.All);

            // Title bar of the details overlay
            name = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                FontAutoScalingEnabled = false
            };
            name.SetDynamicResource(Label.TextColorProperty, "textColor");
            var titleBar = new StackLayout
            {
                BackgroundColor = Color.FromRgb(51, 102, 51),
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Children = { name }
            };

            // Action buttons
            you = new Button
            {
                Margin = new Thickness(5, 5),
                BackgroundColor = Colors.White,
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Start,
                ImageSource = ImageSource.FromFile("jeden"),
                Text = "Zgłoś siebie",
                TextColor = Colors.Black,
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            you.Clicked += you_Clicked;

            delete = new Button
            {
                Margin = new Thickness(5, 5),
                BackgroundColor = Colors.White,
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Start,
                ImageSource = ImageSource.FromFile("usun"),
                IsVisible = false,
                Text = "Wypisz się",
                TextColor = Colors.Black,
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            delete.Clicked += delete_Clicked;

            guest = new Button
            {
                Margin = new Thickness(5, 5),
                BackgroundColor = Colors.White,
                FontSize = 10,
                HorizontalOptions = LayoutOptions.End,
                ImageSource = ImageSource.FromFile("dwa"),
                Text = "Zgłoś gościa",
                TextColor = Colors.Black,
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            guest.Clicked += guest_Clicked;

            var buttonsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    you,
                    delete,
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal
                    },
                    guest
                }
            };

            // Hunt leader
            var leaderCaption = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HeightRequest = 20,
                LineBreakMode = LineBreakMode.CharacterWrap,
                MaxLines = 2,
                HorizontalOptions = LayoutOptions.Fill,
                Text = "Prowadzący / Pomocnik: ",
                VerticalTextAlignment = TextAlignment.Center,
                FontAutoScalingEnabled = false
            };
            leaderCaption.SetDynamicResource(Label.TextColorProperty, "textColor");

            prowadzacyPolowanie = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 12,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                FontAutoScalingEnabled = false
            };
            prowadzacyPolowanie.SetDynamicResource(Label.TextColorProperty, "textColor");

            var leaderStack = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { leaderCaption, prowadzacyPolowanie }
            };

            // Notes / meeting place
            var notesCaption = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Uwagi/Miejsce zbiórki:",
                VerticalTextAlignment = TextAlignment.Center,
                FontAutoScalingEnabled = false
            };
            notesCaption.SetDynamicResource(Label.TextColorProperty, "textColor");

            uwagi = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 12,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontAutoScalingEnabled = false
            };
            uwagi.SetDynamicResource(Label.TextColorProperty, "textColor");

            s4 = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { notesCaption, uwagi }
            };

            // Participants
            var participantsCaption = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Fill,
                Text = "Potwierdzili swoją obecność:",
                VerticalTextAlignment = TextAlignment.Center,
                FontAutoScalingEnabled = false
            };
            participantsCaption.SetDynamicResource(Label.TextColorProperty, "textColor");

            s5 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { participantsCaption }
            };

            uczestnicyStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center
            };

            Close = new Button
            {
                Margin = new Thickness(0, 10, 0, 5),
                FontSize = 12,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Zamknij",
                TextColor = Colors.Black,
                TextTransform = TextTransform.Uppercase,
                BackgroundColor = Colors.LightGrey,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120,
                FontAutoScalingEnabled = false
            };
            Close.Clicked += Close_Clicked;

            wykaz = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    buttonsStack,
                    leaderStack,
                    s4,
                    s5,
                    uczestnicyStack,
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Horizontal,
                        Children = { Close }
                    }
                }
            };

            // Own sign-up confirmation
            CloseJeden = new Button
            {
                Margin = new Thickness(0, 0, 0, 5),
                FontSize = 12,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Anuluj",
                TextColor = Colors.Black,
                BackgroundColor = Colors.OrangeRed,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120,
                FontAutoScalingEnabled = false
            };
            Grid.SetColumn(CloseJeden, 0);
            CloseJeden.Clicked += CloseJeden_Clicked;

            OKJeden = new Button
            {
                Margin = new Thickness(0, 0, 0, 5),
                FontSize = 12,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Colors.GreenYellow,
                Text = "Potwierdź",
                TextColor = Colors.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120,
                FontAutoScalingEnabled = false
            };
            Grid.SetColumn(OKJeden, 1);
            OKJeden.Clicked += OKJeden_Clicked;

            var ownButtonsGrid = CreateButtonsGrid();
            ownButtonsGrid.Add(CloseJeden);
            ownButtonsGrid.Add(OKJeden);

            iloscpsow = CreateCountEntry("Ilość psów", 0, 0);
            iloscnaganiaczy = CreateCountEntry("Ilość naganiaczy", 0, 1);
            var ownCountsGrid = CreateFormGrid(2);
            ownCountsGrid.Add(iloscpsow);
            ownCountsGrid.Add(iloscnaganiaczy);

            rasa1 = CreateDogEntry("Rasa psa", 0, 0);
            przydomek1 = CreateDogEntry("Przydomek psa", 0, 1);
            rasa2 = CreateDogEntry("Rasa psa", 1, 0);
            przydomek2 = CreateDogEntry("Przydomek psa", 1, 1);
            rasa3 = CreateDogEntry("Rasa psa", 2, 0);
            przydomek3 = CreateDogEntry("Przydomek psa", 2, 1);
            rasa4 = CreateDogEntry("Rasa psa", 3, 0);
            przydomek4 = CreateDogEntry("Przydomek psa", 3, 1);
            naganiacz1 = CreateDogEntry("Nazwisko i Imię naganiacza", 5, 0);
            naganiacz2 = CreateDogEntry("Nazwisko i Imię naganiacza", 5, 1);
            naganiacz3 = CreateDogEntry("Nazwisko i Imię naganiacza", 6, 0);
            naganiacz4 = CreateDogEntry("Nazwisko i Imię naganiacza", 6, 1);
            var ownDogsGrid = CreateFormGrid(7);
            ownDogsGrid.Add(rasa1);
            ownDogsGrid.Add(przydomek1);
            ownDogsGrid.Add(rasa2);
            ownDogsGrid.Add(przydomek2);
            ownDogsGrid.Add(rasa3);
            ownDogsGrid.Add(przydomek3);
            ownDogsGrid.Add(rasa4);
            ownDogsGrid.Add(przydomek4);
            ownDogsGrid.Add(naganiacz1);
            ownDogsGrid.Add(naganiacz2);
            ownDogsGrid.Add(naganiacz3);
            ownDogsGrid.Add(naganiacz4);

            potwierdzenieJeden = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    ownButtonsGrid,
                    CreateSectionHeader(),
                    CreateFormRow(ownCountsGrid),
                    CreateFormRow(ownDogsGrid)
                }
            };

            // Guest sign-up confirmation
            CloseGosc = new Button
            {
                Margin = new Thickness(0, 0, 0, 5),
                FontSize = 12,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Anuluj",
                TextColor = Colors.Black,
                BackgroundColor = Colors.OrangeRed,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120
            };
            Grid.SetColumn(CloseGosc, 0);
            CloseGosc.Clicked += CloseGosc_Clicked;

            OKGosc = new Button
            {
                Margin = new Thickness(0, 0, 0, 5),
                FontSize = 12,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Colors.GreenYellow,
                Text = "Potwierdź",
                TextColor = Colors.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120
            };
            Grid.SetColumn(OKGosc, 1);
            OKGosc.Clicked += OKGosc_Clicked;

            var guestButtonsGrid = CreateButtonsGrid();
            guestButtonsGrid.Add(CloseGosc);
            guestButtonsGrid.Add(OKGosc);

            gosc = new Entry
            {
                BackgroundColor = Color.FromRgb(255, 255, 210),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Nazwisko i imię zaproszanego gościa",
                TextColor = Colors.Black,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing
            };
            gosc.SetDynamicResource(Entry.PlaceholderColorProperty, "placeholder");

            iloscpsowh = CreateCountEntry("Ilość psów", 0, 0);
            iloscnaganiaczyh = CreateCountEntry("Ilość naganiaczy", 0, 1);
            var guestCountsGrid = CreateFormGrid(2);
            guestCountsGrid.Add(iloscpsowh);
            guestCountsGrid.Add(iloscnaganiaczyh);

            rasa1h = CreateDogEntry("Rasa psa", 0, 0);
            przydomek1h = CreateDogEntry("Przydomek psa", 0, 1);
            rasa2h = CreateDogEntry("Rasa psa", 1, 0);
            przydomek2h = CreateDogEntry("Przydomek psa", 1, 1);
            rasa3h = CreateDogEntry("Rasa psa", 2, 0);
            przydomek3h = CreateDogEntry("Przydomek psa", 2, 1);
            rasa4h = CreateDogEntry("Rasa psa", 3, 0);
            przydomek4h = CreateDogEntry("Przydomek psa", 3, 1);
            naganiacz1h = CreateDogEntry("Nazwisko i Imię naganiacza", 5, 0);
            naganiacz2h = CreateDogEntry("Nazwisko i Imię naganiacza", 5, 1);
            naganiacz3h = CreateDogEntry("Nazwisko i Imię naganiacza", 6, 0);
            naganiacz4h = CreateDogEntry("Nazwisko i Imię naganiacza", 6, 1);
            var guestDogsGrid = CreateFormGrid(7);
            guestDogsGrid.Add(rasa1h);
            guestDogsGrid.Add(przydomek1h);
            guestDogsGrid.Add(rasa2h);
            guestDogsGrid.Add(przydomek2h);
            guestDogsGrid.Add(rasa3h);
            guestDogsGrid.Add(przydomek3h);
            guestDogsGrid.Add(rasa4h);
            guestDogsGrid.Add(przydomek4h);
            guestDogsGrid.Add(naganiacz1h);
            guestDogsGrid.Add(naganiacz2h);
            guestDogsGrid.Add(naganiacz3h);
            guestDogsGrid.Add(naganiacz4h);

            potwierdzenieGosc = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    guestButtonsGrid,
                    new StackLayout
                    {
                        Margin = new Thickness(5, 5, 5, 5),
                        Orientation = StackOrientation.Horizontal,
                        Children = { gosc }
                    },
                    CreateSectionHeader(),
                    CreateFormRow(guestCountsGrid),
                    CreateFormRow(guestDogsGrid)
                }
            };

            // Details overlay
            overlay_layout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { titleBar, wykaz, potwierdzenieJeden, potwierdzenieGosc }
            };
            overlay_layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

            overlay = new ContentView
            {
                Padding = new Thickness(10, 0),
                BackgroundColor = Colors.DarkGray,
                IsVisible = false,
                Content = new ScrollView { Content = overlay_layout }
            };
            AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

            Content = new AbsoluteLayout
            {
                Children = { listView, Loading_Layout, overlay }
            };

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("iloscpsow", iloscpsow);
            nameScope.RegisterName("iloscnaganiaczy", iloscnaganiaczy);
            nameScope.RegisterName("rasa1", rasa1);
            nameScope.RegisterName("przydomek1", przydomek1);
            nameScope.RegisterName("rasa2", rasa2);
            nameScope.RegisterName("przydomek2", przydomek2);
            nameScope.RegisterName("rasa3", rasa3);
            nameScope.RegisterName("przydomek3", przydomek3);
            nameScope.RegisterName("rasa4", rasa4);
            nameScope.RegisterName("przydomek4", przydomek4);
            nameScope.RegisterName("naganiacz1", naganiacz1);
            nameScope.RegisterName("naganiacz2", naganiacz2);
            nameScope.RegisterName("naganiacz3", naganiacz3);
            nameScope.RegisterName("naganiacz4", naganiacz4);
            nameScope.RegisterName("gosc", gosc);
            nameScope.RegisterName("iloscpsowh", iloscpsowh);
            nameScope.RegisterName("iloscnaganiaczyh", iloscnaganiaczyh);
            nameScope.RegisterName("rasa1h", rasa1h);
            nameScope.RegisterName("przydomek1h", przydomek1h);
            nameScope.RegisterName("rasa2h", rasa2h);
            nameScope.RegisterName("przydomek2h", przydomek2h);
            nameScope.RegisterName("rasa3h", rasa3h);
            nameScope.RegisterName("przydomek3h", przydomek3h);
            nameScope.RegisterName("rasa4h", rasa4h);
            nameScope.RegisterName("przydomek4h", przydomek4h);
            nameScope.RegisterName("naganiacz1h", naganiacz1h);
            nameScope.RegisterName("naganiacz2h", naganiacz2h);
            nameScope.RegisterName("naganiacz3h", naganiacz3h);
            nameScope.RegisterName("naganiacz4h", naganiacz4h);
        }

        /// <summary>
        /// Two equal star columns hold the cancel button in column 0 and the confirm button in
        /// column 1.
        /// </summary>
        private static Grid CreateButtonsGrid()
        {
            var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            // Two equal star columns split the width in half, so each centred button sits in the
            // middle of its half.
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            return grid;
        }

        /// <summary>
        /// Every row is a fixed 40 units high. Callers must ask for more rows than the highest row
        /// index they use. The dog grids ask for 7 because beater entries sit in rows 5 and 6,
        /// leaving row 4 as an empty 40-unit gap after the four dog rows.
        /// </summary>
        private static Grid CreateFormGrid(int rows)
        {
            var grid = new Grid { HorizontalOptions = LayoutOptions.CenterAndExpand };
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            // For example, CreateFormGrid(2) gives two rows of 40 units, yet the count grid fills
            // only row 0, so row 1 is blank space.
            for (int i = 0; i < rows; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition(new GridLength(40)));
            }
            return grid;
        }

        /// <summary>
        /// Wraps a grid with a 10-unit top margin so the form blocks stay apart.
        /// </summary>
        private static StackLayout CreateFormRow(Grid grid)
        {
            return new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { grid }
            };
        }

        /// <summary>
        /// Returns a new label on each call because a view can have only one parent, and the own
        /// and guest forms each need a header.
        /// </summary>
        private static Label CreateSectionHeader()
        {
            var header = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                FontSize = 18,
                Text = "Psy i naganiacze",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            header.SetDynamicResource(Label.TextColorProperty, "textColor");
            return header;
        }

        /// <summary>
        /// Every form field shares this look and is placed at the given grid row and column. The
        /// fixed width of 150 keeps both columns the same size.
        /// </summary>
        private static Entry CreateFormEntry(string placeholder, int row, int column)
        {
            var entry = new Entry
            {
                BackgroundColor = Color.FromRgb(255, 255, 210),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = placeholder,
                TextColor = Colors.Black,
                WidthRequest = 150
            };
            // The placeholder colour follows the placeholder theme resource, while the background
            // and text colours stay fixed in every theme.
            entry.SetDynamicResource(Entry.PlaceholderColorProperty, "placeholder");
            Grid.SetRow(entry, row);
            Grid.SetColumn(entry, column);
            return entry;
        }

        private static Entry CreateCountEntry(string placeholder, int row, int column)
        {
            var entry = CreateFormEntry(placeholder, row, column);
            // This only changes the on-screen keyboard. Pasted or typed non-numeric text is still
            // accepted.
            entry.Keyboard = Keyboard.Numeric;
            return entry;
        }

        private static Entry CreateDogEntry(string placeholder, int row, int column)
        {
            var entry = CreateFormEntry(placeholder, row, column);
            // Only the dog and beater fields use font size 11.
            entry.FontSize = 11;
            return entry;
        }
    }
}

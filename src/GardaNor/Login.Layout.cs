/*
 * Builds the login page in code: a centred 300-wide form, a hidden side list, and overlay,
 * reminder and spinner layers in one AbsoluteLayout, then registers every view by name.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using MauiEx;

namespace GardaNor
{
    public partial class Login : ContentPage
    {
        private AbsoluteLayout navigationDrawer;
        private ScrollView scroll;
        private Image logo;
        private Entry login, password, imie, nazwisko, email;
        private Grid controlGrid;
        private AutoSuggestBox strttolower;
        private BoxView districtLine;
        private Picker district;
        private StackLayout rememberStack, listView2, passReminder, Spinner;
        private Switch rememberMe;
        private Label appVersion;
        private Button download;
        private ListView listView;
        /// <summary>
        /// Shares the IsSpinnerVisible binding with Spinner, so both show and hide together.
        /// </summary>
        private ContentView OverlayShadow;

        /// <summary>
        /// Children added later draw on top: overlay, reminder panel, then spinner last.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetIconColor(this, Colors.White);
            HideSoftInputOnTapped = true;
            this.SetDynamicResource(BackgroundColorProperty, "backgroundColor");

            navigationDrawer = new AbsoluteLayout { VerticalOptions = LayoutOptions.FillAndExpand };

            scroll = new ScrollView();
            AbsoluteLayout.SetLayoutBounds(scroll, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);

            var outerGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(300) });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var formStack = new StackLayout
            {
                Margin = new Thickness(0, 20, 0, 0),
                BackgroundColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 300
            };
            Grid.SetRow(formStack, 0);
            Grid.SetColumn(formStack, 1);

            var formGrid = new Grid();
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            logo = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 200
            };
            Grid.SetRow(logo, 0);
            formGrid.Children.Add(logo);

            login = new Entry
            {
                FontSize = 18,
                Placeholder = "Nazwisko i Imię",
                FontAutoScalingEnabled = false
            };
            Grid.SetRow(login, 1);
            login.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
            login.SetDynamicResource(Entry.PlaceholderColorProperty, "placeholder");
            login.SetDynamicResource(Entry.TextColorProperty, "textColor");
            formGrid.Children.Add(login);

            password = new Entry
            {
                FontSize = 18,
                IsPassword = true,
                Placeholder = "Hasło",
                FontAutoScalingEnabled = false
            };
            Grid.SetRow(password, 2);
            password.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
            password.SetDynamicResource(Entry.PlaceholderColorProperty, "placeholder");
            password.SetDynamicResource(Entry.TextColorProperty, "textColor");
            formGrid.Children.Add(password);

            var controlStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(controlStack, 3);

            controlGrid = new Grid { ColumnSpacing = 1, RowSpacing = 1 };
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });

            strttolower = new AutoSuggestBox
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                PlaceholderText = "Identyfikator KŁ",
                WidthRequest = 150
            };
            Grid.SetRow(strttolower, 0);
            Grid.SetColumn(strttolower, 0);
            strttolower.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
            strttolower.Focused += Strttolower_Focused;
            strttolower.Unfocused += Strttolower_Unfocused;
            strttolower.SetDynamicResource(AutoSuggestBox.TextColorProperty, "textColor");
            controlGrid.Children.Add(strttolower);

            districtLine = new BoxView
            {
                Margin = new Thickness(0, 33.5, 0, 0),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            districtLine.SetDynamicResource(BoxView.ColorProperty, "line");
            Grid.SetRow(districtLine, 0);
            Grid.SetColumn(districtLine, 0);
            controlGrid.Children.Add(districtLine);

            district = new Picker
            {
                Title = "Wybierz obwód",
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 150,
                FontAutoScalingEnabled = false
            };
            Grid.SetRow(district, 0);
            Grid.SetColumn(district, 1);
            district.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
            district.SetDynamicResource(Picker.TitleColorProperty, "placeholder");
            district.SetDynamicResource(Picker.TextColorProperty, "textColor");
            controlGrid.Children.Add(district);

            rememberStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(rememberStack, 1);
            Grid.SetColumn(rememberStack, 0);

            rememberMe = new Switch { VerticalOptions = LayoutOptions.Center };
            rememberStack.Children.Add(rememberMe);

            var rememberLabel = new Label
            {
                Margin = new Thickness(0, 9),
                FontSize = 12,
                Text = "Zapamiętaj mnie",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAutoScalingEnabled = false
            };
            rememberLabel.SetDynamicResource(Label.TextColorProperty, "textColor");
            rememberStack.Children.Add(rememberLabel);

            controlGrid.Children.Add(rememberStack);
            controlStack.Children.Add(controlGrid);
            formGrid.Children.Add(controlStack);

            var loginButton = new Button
            {
                BackgroundColor = Color.FromArgb("#77D065"),
                Text = "Zaloguj",
                TextColor = Colors.White,
                VerticalOptions = LayoutOptions.End,
                FontAutoScalingEnabled = false
            };
            Grid.SetRow(loginButton, 4);
            loginButton.Clicked += Login_Clicked;
            formGrid.Children.Add(loginButton);

            appVersion = new Label
            {
                Margin = new Thickness(0, 0, 5, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.EndAndExpand,
                FontAutoScalingEnabled = false
            };
            Grid.SetRow(appVersion, 5);
            appVersion.SetDynamicResource(Label.TextColorProperty, "textColor");
            formGrid.Children.Add(appVersion);

            download = new Button
            {
                BackgroundColor = Colors.Red,
                IsVisible = false,
                Text = "Pobierz",
                TextColor = Colors.White,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(download, 6);
            download.Clicked += Download_Clicked;
            formGrid.Children.Add(download);

            var reminderButton = new Button
            {
                BackgroundColor = Color.FromArgb("#FFE478"),
                Text = "Przypomnij hasło",
                TextColor = Colors.Black,
                VerticalOptions = LayoutOptions.End,
                FontAutoScalingEnabled = false
            };
            Grid.SetRow(reminderButton, 7);
            reminderButton.Clicked += PassReminder;
            formGrid.Children.Add(reminderButton);

            formStack.Children.Add(formGrid);
            outerGrid.Children.Add(formStack);
            scroll.Content = outerGrid;
            navigationDrawer.Children.Add(scroll);

            listView2 = new StackLayout { IsVisible = false };

            listView = new ListView
            {
                BackgroundColor = Color.FromArgb("#336633"),
                HasUnevenRows = false,
                IsVisible = false,
                HeightRequest = 740,
                WidthRequest = 200,
                SeparatorColor = Colors.White,
                VerticalOptions = LayoutOptions.Fill
            };
            AbsoluteLayout.SetLayoutBounds(listView, new Rect(0, 0, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.All);
            listView.ItemSelected += ListView_ItemSelected;
            listView2.Children.Add(listView);
            navigationDrawer.Children.Add(listView2);

            OverlayShadow = new ContentView
            {
                BackgroundColor = Colors.SlateGray,
                Opacity = 0.5
            };
            AbsoluteLayout.SetLayoutBounds(OverlayShadow, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(OverlayShadow, AbsoluteLayoutFlags.All);
            OverlayShadow.SetBinding(IsVisibleProperty, new Binding("IsSpinnerVisible"));
            var shadowBox = new BoxView { IsVisible = true };
            AbsoluteLayout.SetLayoutBounds(shadowBox, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(shadowBox, AbsoluteLayoutFlags.All);
            OverlayShadow.Content = shadowBox;
            navigationDrawer.Children.Add(OverlayShadow);

            passReminder = new StackLayout
            {
                Margin = new Thickness(20),
                Padding = new Thickness(20),
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center
            };
            AbsoluteLayout.SetLayoutBounds(passReminder, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(passReminder, AbsoluteLayoutFlags.All);

            var firstNameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            firstNameStack.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = "Imie:",
                TextColor = Colors.Black,
                VerticalOptions = LayoutOptions.Center,
                FontAutoScalingEnabled = false
            });
            imie = new Entry
            {
                TextColor = Colors.Black,
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAutoScalingEnabled = false
            };
            firstNameStack.Children.Add(imie);
            passReminder.Children.Add(firstNameStack);

            var lastNameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            lastNameStack.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = "Nazwisko:",
                TextColor = Colors.Black,
                VerticalOptions = LayoutOptions.Center,
                FontAutoScalingEnabled = false
            });
            nazwisko = new Entry
            {
                TextColor = Colors.Black,
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAutoScalingEnabled = false
            };
            lastNameStack.Children.Add(nazwisko);
            passReminder.Children.Add(lastNameStack);

            var emailStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            emailStack.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = "Email:",
                TextColor = Colors.Black,
                VerticalOptions = LayoutOptions.Center,
                FontAutoScalingEnabled = false
            });
            email = new Entry
            {
                TextColor = Colors.Black,
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Email,
                FontAutoScalingEnabled = false
            };
            emailStack.Children.Add(email);
            passReminder.Children.Add(emailStack);

            var remindButton = new Button
            {
                BackgroundColor = Color.FromArgb("#77D065"),
                Text = "Przypomnij",
                TextColor = Colors.White,
                VerticalOptions = LayoutOptions.End,
                FontAutoScalingEnabled = false
            };
            remindButton.Clicked += RemindAction;
            passReminder.Children.Add(remindButton);

            var cancelButton = new Button
            {
                BackgroundColor = Colors.Red,
                Text = "Anuluj",
                TextColor = Colors.White,
                VerticalOptions = LayoutOptions.End,
                FontAutoScalingEnabled = false
            };
            cancelButton.Clicked += CancelRem;
            passReminder.Children.Add(cancelButton);

            navigationDrawer.Children.Add(passReminder);

            Spinner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            AbsoluteLayout.SetLayoutBounds(Spinner, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Spinner, AbsoluteLayoutFlags.All);
            Spinner.SetBinding(IsVisibleProperty, new Binding("IsSpinnerVisible"));
            Spinner.Children.Add(new ActivityIndicator
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Color = Colors.ForestGreen
            });
            Spinner.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Trwa logowanie...",
                TextColor = Colors.ForestGreen,
                FontAutoScalingEnabled = false
            });
            navigationDrawer.Children.Add(Spinner);

            Content = navigationDrawer;

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("navigationDrawer", navigationDrawer);
            nameScope.RegisterName("scroll", scroll);
            nameScope.RegisterName("logo", logo);
            nameScope.RegisterName("login", login);
            nameScope.RegisterName("password", password);
            nameScope.RegisterName("controlGrid", controlGrid);
            nameScope.RegisterName("strttolower", strttolower);
            nameScope.RegisterName("districtLine", districtLine);
            nameScope.RegisterName("district", district);
            nameScope.RegisterName("rememberStack", rememberStack);
            nameScope.RegisterName("rememberMe", rememberMe);
            nameScope.RegisterName("appVersion", appVersion);
            nameScope.RegisterName("download", download);
            nameScope.RegisterName("listView2", listView2);
            nameScope.RegisterName("listView", listView);
            nameScope.RegisterName("OverlayShadow", OverlayShadow);
            nameScope.RegisterName("passReminder", passReminder);
            nameScope.RegisterName("imie", imie);
            nameScope.RegisterName("nazwisko", nazwisko);
            nameScope.RegisterName("email", email);
            nameScope.RegisterName("Spinner", Spinner);
        }
    }
}

/*
 * Builds the page's view tree in code: a scrolling form, a hidden map panel, a dimming overlay and
 * a saving spinner, each stretched over one AbsoluteLayout. Later children draw on top, so the
 * spinner sits above everything.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;

namespace GardaNor;

public partial class Edycja : ContentPage
{
    /// <summary>
    /// MemberNotNull tells the compiler that every listed field is assigned once this method
    /// returns. A field added to the list must also be assigned below, or the compiler warns.
    /// </summary>
    [MemberNotNull(nameof(display), nameof(idbook), nameof(animal), nameof(miejsce_pol), 
        nameof(nazwa_low_miejsce), nameof(name), nameof(Stack), nameof(hunt_ex), 
        nameof(Stack2), nameof(cancel), nameof(data_end), nameof(Hours2), nameof(animals), 
        nameof(comments), nameof(shoots), nameof(lowczy), nameof(Stack3), nameof(mail), nameof(hunterMails), 
        nameof(Save), nameof(Finish), nameof(map1), nameof(mapStyle), nameof(map), 
        nameof(OverlayShadow), nameof(Spinner))]
    void InitializeComponent()
    {
        static void FillLayout(BindableObject view)
        {
            AbsoluteLayout.SetLayoutBounds(view, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.All);
        }

        int shootButtonCornerRadius = DeviceInfo.Platform == DevicePlatform.Android ? 40
            : DeviceInfo.Platform == DevicePlatform.iOS ? 20 : 0;

        this.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
        HideSoftInputOnTapped = true;

        idbook = new Label { IsVisible = false };
        animal = new Label { IsVisible = false };
        miejsce_pol = new Label { IsVisible = false };
        nazwa_low_miejsce = new Label { IsVisible = false };

        name = new Label { FontSize = 18, Text = "imie i nazwisko" };
        name.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
        name.SetDynamicResource(Label.TextColorProperty, "textColor");

        hunt_ex = new Switch { IsToggled = false, VerticalOptions = LayoutOptions.Center };
        var huntExLabel = new Label
        {
            Margin = new Thickness(0, 2),
            FontSize = 10,
            Text = "Polowanie dewizowe",
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false
        };
        huntExLabel.SetDynamicResource(Label.TextColorProperty, "textColor");
        Stack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Orientation = StackOrientation.Horizontal,
            Children = { hunt_ex, huntExLabel }
        };

        cancel = new Switch { VerticalOptions = LayoutOptions.Center };
        var cancelLabel = new Label
        {
            Margin = new Thickness(0, 2),
            FontSize = 10,
            Text = "Anuluj polowanie",
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        cancelLabel.SetDynamicResource(Label.TextColorProperty, "textColor");
        Stack2 = new StackLayout
        {
            HorizontalOptions = LayoutOptions.EndAndExpand,
            IsVisible = false,
            Orientation = StackOrientation.Horizontal,
            Children = { cancel, cancelLabel }
        };

        var optionsRow = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Horizontal,
            VerticalOptions = LayoutOptions.Center,
            Children = { Stack, Stack2 }
        };

        var endTitle = new Label
        {
            Margin = new Thickness(0, 5, 0, 0),
            FontSize = 18,
            Text = "Zakończenie polowania",
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false
        };
        endTitle.SetDynamicResource(Label.TextColorProperty, "textColor");

        var dateLabel = new Label
        {
            Margin = new Thickness(0, 2),
            FontSize = 14,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Text = "Data",
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false
        };
        dateLabel.SetDynamicResource(Label.TextColorProperty, "textColor");
        Grid.SetRow(dateLabel, 0);
        Grid.SetColumn(dateLabel, 0);

        data_end = new DatePicker
        {
            Format = "yyyy-MM-dd",
            HorizontalOptions = LayoutOptions.StartAndExpand,
            FontAutoScalingEnabled = false
        };
        data_end.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
        data_end.SetDynamicResource(DatePicker.TextColorProperty, "textColor");
        data_end.PropertyChanged += data_end_PropertyChanged;
        Grid.SetRow(data_end, 1);
        Grid.SetColumn(data_end, 0);

        var hourLabel = new Label
        {
            Margin = new Thickness(0, 2),
            FontSize = 14,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Text = "Godzina",
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false
        };
        hourLabel.SetDynamicResource(Label.TextColorProperty, "textColor");
        Grid.SetRow(hourLabel, 0);
        Grid.SetColumn(hourLabel, 1);

        Hours2 = new TimePicker
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            FontAutoScalingEnabled = false
        };
        Hours2.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
        Hours2.SetDynamicResource(TimePicker.TextColorProperty, "textColor");
        Hours2.PropertyChanged += Hours2_PropertyChanged;
        Grid.SetRow(Hours2, 1);
        Grid.SetColumn(Hours2, 1);

        var dateGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(new GridLength(20)),
                new RowDefinition(new GridLength(40))
            },
            Children = { dateLabel, data_end, hourLabel, Hours2 }
        };

        var dateBorder = new Border
        {
            Margin = new Thickness(0, 0, 0, 5),
            Content = new StackLayout
            {
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                Children = { dateGrid }
            }
        };
        dateBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

        animals = new StackLayout { IsVisible = false, Orientation = StackOrientation.Vertical };

        comments = new Entry { Placeholder = "Uwagi", FontAutoScalingEnabled = false };
        comments.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
        comments.SetDynamicResource(Entry.PlaceholderColorProperty, "textColor");
        comments.SetDynamicResource(Entry.TextColorProperty, "textColor");
        var commentsBorder = new Border
        {
            Margin = new Thickness(0),
            Padding = new Thickness(2),
            Content = comments
        };
        commentsBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

        var removeShootButton = new Button
        {
            BackgroundColor = Color.FromArgb("#CF3A41"),
            HeightRequest = 40,
            TextColor = Colors.Black,
            Text = "-",
            WidthRequest = 45,
            FontAutoScalingEnabled = false,
            CornerRadius = shootButtonCornerRadius
        };
        removeShootButton.Clicked += RemoveShoot;

        shoots = new Entry
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            Keyboard = Keyboard.Numeric,
            Placeholder = "Ilość strzałów",
            WidthRequest = 150,
            FontAutoScalingEnabled = false
        };
        shoots.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
        shoots.SetDynamicResource(Entry.PlaceholderColorProperty, "textColor");
        shoots.SetDynamicResource(Entry.TextColorProperty, "textColor");
        shoots.Unfocused += shoots_Unfocused;

        var addShootButton = new Button
        {
            BackgroundColor = Color.FromArgb("#77D065"),
            HeightRequest = 40,
            TextColor = Colors.Black,
            Text = "+",
            WidthRequest = 45,
            FontAutoScalingEnabled = false,
            CornerRadius = shootButtonCornerRadius
        };
        addShootButton.Clicked += AddShoot;

        var shootsRow = new StackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Orientation = StackOrientation.Horizontal,
            Children = { removeShootButton, shoots, addShootButton }
        };

        mail = new Switch { VerticalOptions = LayoutOptions.Center };
        var mailLabel = new Label
        {
            Margin = new Thickness(0, 2),
            FontSize = 10,
            Text = "Powiadom łowczego mailowo o pozyskaniu",
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false
        };
        mailLabel.SetDynamicResource(Label.TextColorProperty, "textColor");
        Stack3 = new StackLayout
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Orientation = StackOrientation.Horizontal,
            Children = { mail, mailLabel }
        };

        hunterMails = new Picker
        {
            Title = "Wybierz e-mail",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            MinimumWidthRequest = 120,
            FontAutoScalingEnabled = false
        };
        hunterMails.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
        hunterMails.SetDynamicResource(Picker.TextColorProperty, "textColor");

        lowczy = new Border
        {
            IsVisible = false,
            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { Stack3, hunterMails }
            }
        };
        lowczy.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

        Save = new Button
        {
            Margin = new Thickness(0, 20, 0, 0),
            BackgroundColor = Color.FromArgb("#77D065"),
            Text = "Zapisz",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.End,
            FontAutoScalingEnabled = false
        };
        Save.Clicked += Save_Clicked;

        Finish = new Button
        {
            Margin = new Thickness(0, 20, 0, 0),
            BackgroundColor = Color.FromArgb("#77D065"),
            IsVisible = false,
            Text = "Zakończ teraz i Zapisz",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.End,
            FontAutoScalingEnabled = false
        };
        Finish.Clicked += Finish_Clicked;

        display = new StackLayout
        {
            Margin = new Thickness(0, 10, 0, 10),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 300,
            Children =
            {
                idbook, animal, miejsce_pol, nazwa_low_miejsce, name, optionsRow, endTitle,
                dateBorder, animals, commentsBorder, shootsRow, lowczy, Save, Finish
            }
        };

        var scroll = new ScrollView
        {
            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { display }
            }
        };
        FillLayout(scroll);

        mapStyle = new Picker
        {
            Title = "Styl mapy",
            BackgroundColor = Color.FromArgb("#358FE3"),
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Scale = 0.85,
            SelectedIndex = 0
        };
        mapStyle.SelectedIndexChanged += Picker_SelectedIndexChanged;
        mapStyle.TextColor = Colors.White;
        mapStyle.VerticalOptions = LayoutOptions.Center;
        mapStyle.Items.Add("Widok hybrydowy");
        mapStyle.Items.Add("Widok satelitarny");
        mapStyle.Items.Add("Widok drogowy");
        mapStyle.Items.Add("Widok BDOL");

        var mapToolbar = new StackLayout
        {
            BackgroundColor = Color.FromArgb("#358FE3"),
            HeightRequest = 50,
            Orientation = StackOrientation.Vertical,
            VerticalOptions = LayoutOptions.Start,
            Children = { mapStyle }
        };

        map = new global::Maui.GoogleMaps.Map { VerticalOptions = LayoutOptions.FillAndExpand };
        map.MapClicked += Map_MapClicked;

        map1 = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            IsVisible = false,
            Spacing = 0,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Children = { mapToolbar, map }
        };
        FillLayout(map1);

        var shadowBox = new BoxView
        {
            Opacity = 0.5,
            IsVisible = true,
            Color = Color.FromArgb("#77000000")
        };
        FillLayout(shadowBox);

        OverlayShadow = new ContentView
        {
            Opacity = 0.5,
            IsVisible = false,
            Content = shadowBox
        };
        FillLayout(OverlayShadow);

        var indicator = new ActivityIndicator
        {
            HeightRequest = 50,
            HorizontalOptions = LayoutOptions.Center,
            IsRunning = true,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 50,
            Color = Colors.Green
        };
        var savingLabel = new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            Text = "Trwa zapisywanie... Czekaj...",
            TextColor = Colors.Green,
            FontAutoScalingEnabled = false
        };

        Spinner = new StackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            IsVisible = false,
            VerticalOptions = LayoutOptions.Center,
            Children = { indicator, savingLabel }
        };
        FillLayout(Spinner);

        Content = new AbsoluteLayout
        {
            Children = { scroll, map1, OverlayShadow, Spinner }
        };

        var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("hunt_ex", hunt_ex);
        nameScope.RegisterName("cancel", cancel);
        nameScope.RegisterName("data_end", data_end);
        nameScope.RegisterName("Hours2", Hours2);
        nameScope.RegisterName("comments", comments);
        nameScope.RegisterName("shoots", shoots);
        nameScope.RegisterName("mail", mail);
        nameScope.RegisterName("hunterMails", hunterMails);
        nameScope.RegisterName("mapStyle", mapStyle);
    }
}

/*
 * Builds the map page in code: two hour pickers on top, the map, then a bottom bar with filters
 * and a map-style picker.
 */
using CommunityToolkit.Maui.Views;
using Elmevo;
using Maui.GoogleMaps;
using Mopups.Pages;

namespace GardaNor;

public partial class Wpis_Mapy : FilterableMap
{

    /// <summary>
    /// Dynamic-resource colours follow later theme changes.
    /// </summary>
    private void InitializeComponent()
    {
        this.BackgroundColor = new Color(0.2f, 0.4f, 0.2f, 1f);
        Menus = new ToolbarItem();
        Menus.Clicked += Menu_Clicked;
        Menus.IconImageSource = ImageSource.FromFile("menu2");
        ToolbarItems.Add(Menus);

        var header = new StackLayout();
        header.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

        var border = new Border
        {
            Margin = 3,
            HeightRequest = 50,
            Padding = new Thickness(0, 10, 0, 10),
            Stroke = Brush.Transparent,
        };
        border.SetDynamicResource(VisualElement.BackgroundColorProperty, "placeholder");

        var hoursRow = new StackLayout
        {
            HeightRequest = 40,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Orientation = StackOrientation.Horizontal,
            VerticalOptions = LayoutOptions.Center,
        };

        var fromLabel = new Label
        {
            Margin = new Thickness(3, 0, 0, 0),
            Text = "Od:",
            VerticalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false,
        };
        fromLabel.SetDynamicResource(Label.TextColorProperty, "textColor");
        hoursRow.Children.Add(fromLabel);

        Hours1 = new TimePicker();
        Hours1.SetDynamicResource(VisualElement.BackgroundColorProperty, "placeholder");
        Hours1.PropertyChanged += Hours1_PropertyChanged;
        Hours1.SetDynamicResource(TimePicker.TextColorProperty, "textColor");
        Hours1.WidthRequest = 75;
        Hours1.FontAutoScalingEnabled = false;
        hoursRow.Children.Add(Hours1);

        var toLabel = new Label
        {
            Text = "Do:",
            VerticalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false,
        };
        toLabel.SetDynamicResource(Label.TextColorProperty, "textColor");
        hoursRow.Children.Add(toLabel);

        Hours2 = new TimePicker();
        Hours2.SetDynamicResource(VisualElement.BackgroundColorProperty, "placeholder");
        Hours2.PropertyChanged += Hours2_PropertyChanged;
        Hours2.SetDynamicResource(TimePicker.TextColorProperty, "textColor");
        Hours2.WidthRequest = 75;
        Hours2.FontAutoScalingEnabled = false;
        hoursRow.Children.Add(Hours2);

        border.Content = hoursRow;
        header.Children.Add(border);

        map = new Maui.GoogleMaps.Map
        {
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        stack = new StackLayout
        {
            Margin = new Thickness(0, 0, 0, 0),
            VerticalOptions = LayoutOptions.FillAndExpand,
            Children =
            {
                map,
            }
        };

        menu = new StackLayout
        {
            Margin = new Thickness(0, 0),
            BackgroundColor = new Color(0.20784314f, 0.56078434f, 0.8901961f, 1f),
            HeightRequest = 50,
            Orientation = StackOrientation.Horizontal,
            VerticalOptions = LayoutOptions.Start,
        };

        marker_filter = new Button
        {
            BackgroundColor = new Color(0.20784314f, 0.56078434f, 0.8901961f, 1f),
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            IsVisible = false,
            Text = "Filtry",
            TextColor = Colors.White,
            TextTransform = TextTransform.None,
        };
        marker_filter.Clicked += marker_filters_Clicked;
        menu.Children.Add(marker_filter);

        mapStyle = new Picker
        {
            Title = "Styl mapy",
            BackgroundColor = new Color(0.20784314f, 0.56078434f, 0.8901961f, 1f),
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Scale = 0.85,
            SelectedIndex = 0,
        };
        mapStyle.SelectedIndexChanged += Picker_SelectedIndexChanged;
        mapStyle.TextColor = Colors.White;
        mapStyle.VerticalOptions = LayoutOptions.Center;
        mapStyle.Items.Add("Widok hybrydowy");
        mapStyle.Items.Add("Widok satelitarny");
        mapStyle.Items.Add("Widok drogowy");
        mapStyle.Items.Add("Widok BDOL");
        menu.Children.Add(mapStyle);

        Content = new StackLayout
        {
            Children =
            {
                header,
                stack,
                menu,
            }
        };
    }
}

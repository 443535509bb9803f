/*
 * Shows a member's financial information. The page builds its view model from the login and asks
 * it for the balance every time the page appears. A converter turns the view model's
 * System.Drawing header colour into a MAUI colour that a binding can use.
 */
using Elmevo.Constants;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class FinancialInfoView : ContentPage
{
    FinancialInfoViewModel _vm;

    public FinancialInfoView(string login)
    {
        InitializeComponent();
        BindingContext = _vm = new FinancialInfoViewModel(login);
        Resources = Settings.SetResources();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _vm.ShowBalance();
    }
}

/// <summary>
/// The cash document's header colour, set by the view model as a System.Drawing colour.
/// </summary>
public class HeaderColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Each 0–255 component is copied across. For example, System.Drawing ARGB (255, 34, 139,
        // 34) becomes Color.FromRgba(34, 139, 34, 255), which scales each value to the 0–1 range.
        // Any value that is not a System.Drawing colour, null included, gives null.
        return value is System.Drawing.Color c ? Color.FromRgba(c.R, c.G, c.B, c.A) : null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

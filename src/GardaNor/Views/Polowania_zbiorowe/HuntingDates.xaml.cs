/*
 * Builds the XAML layout and applies the shared resources only; no binding context or handlers are
 * set here.
 */
using Elmevo.Constants;

namespace GardaNor.Views.Polowania_zbiorowe;

public partial class HuntingDates : ContentPage
{
    public HuntingDates()
    {
        InitializeComponent();
        Resources = Settings.SetResources();
    }
}

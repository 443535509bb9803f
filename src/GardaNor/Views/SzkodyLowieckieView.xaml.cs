/*
 * Binds the damage page to a fresh view model and applies the shared resources from Settings.
 */
using Elmevo.Constants;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class SzkodyLowieckieView : ContentPage
{
    public SzkodyLowieckieView()
    {
        InitializeComponent();
        BindingContext = new SzkodyLowieckieViewModel();
        Resources = Settings.SetResources();
    }
}

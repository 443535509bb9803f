/*
 * Binds the page to a new MojeOdstrzalyViewModel and applies the app's shared resources; it has no
 * other logic.
 */
using Elmevo.Constants;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class MojeOdstrzaly : ContentPage
{
    public MojeOdstrzaly()
    {
        InitializeComponent();
        BindingContext = new MojeOdstrzalyViewModel();
        Resources = Settings.SetResources();
    }
}

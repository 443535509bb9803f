/*
 * Shows one maintenance plan entry by binding to a detail view model built from the
 * PlanPracResponseValues it is given.
 */
using Elmevo.Constants;
using Elmevo.Models;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class MaintenanceDetailPage : ContentPage
{
    public MaintenanceDetailPage(PlanPracResponseValues model)
    {
        InitializeComponent();
        BindingContext = new MaintenanceDetailViewModel(model);
        Resources = Settings.SetResources();
    }
}

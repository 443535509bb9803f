/*
 * Code-behind for the economic work page. It binds to a view model built from the login and the
 * selected district, and asks that view model for the work list in OnAppearing. Its two buttons
 * push AddTaskView and MaintenancePlan, passing on the view model's login and district.
 */
using Elmevo.Constants;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class EconomicWorkPage : ContentPage
{
    EconomicWorkViewModel _vm;

    public EconomicWorkPage(string login, string selectedDistrict)
    {
        InitializeComponent();
        BindingContext = _vm = new EconomicWorkViewModel(login, selectedDistrict);
        Resources = Settings.SetResources();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Reloaded on each appearance, so a work added in AddTaskView shows on return.
        await _vm.GetEconomicWork();
    }

    private async void AddTask_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new AddTaskView(_vm.Login, _vm.SelectedDistrict));
    }

    private async void MaintenancePlan_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new MaintenancePlan(_vm.Login, _vm.SelectedDistrict));
    }
}

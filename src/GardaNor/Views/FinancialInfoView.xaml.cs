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

/*
 * Lists help contacts from a view model that is initialised again on every appearance. Tapping a
 * row runs that row's SaveMeModel.ContactCommand, so each entry decides how it is reached.
 */
using Elmevo.Constants;
using Elmevo.Services;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class HelpMe : ContentPage
{
    HelpMeViewModel _vm;

    public HelpMe()
    {
        InitializeComponent();
        BindingContext = _vm = new HelpMeViewModel();
        Resources = Settings.SetResources();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _vm.Init();
    }

    private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        (e.Item as SaveMeModel).ContactCommand.Execute(null);
    }
}

using Elmevo.ViewModels;
using Elmevo.Constants;

namespace GardaNor.Views;

public partial class ChangePasswordPage : ContentPage
{
    public ChangePasswordPage()
    {
        InitializeComponent();
        BindingContext = new ChangePasswordViewModel();
        // Assigned after InitializeComponent, so this resource set replaces any page-level
        // resources the XAML declared.
        Resources = Settings.SetResources();
    }

     /// <summary>
     /// Replaces the whole main page with a new MenuPage, so back goes to the menu instead of
     /// popping or exiting the app.
     /// </summary>
     protected override bool OnBackButtonPressed()
    {
        // Actions when back button pressed
        Application.Current.MainPage = new MenuPage();
        return true; // Returning true will stop the system from taking any native action
    }
}

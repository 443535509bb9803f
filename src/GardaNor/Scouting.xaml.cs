using Elmevo.Constants;
using Elmevo.ViewModels;

namespace GardaNor;

/// <summary>
/// Offline mode, opened from the login drawer: the menu is entered without a server login, with
/// the district and address the login page stored.
/// </summary>
public partial class Scouting : ContentPage
{
    public Scouting()
    {
        InitializeComponent();
        Resources = Settings.SetResources();
    }

    private void Menu_Clicked(object sender, EventArgs e)
    {
        AccidentDetectionViewModel.CleanUp();
        // Replacing MainPage drops the login page, so Back does not return to it.
        Application.Current.MainPage = new Views.MenuPage();
    }
}

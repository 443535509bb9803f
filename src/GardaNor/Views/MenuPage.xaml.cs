/*
 * Routes selections in the flyout's menu list to detail pages. The constructor attaches a handler
 * to the list's ItemSelected event. The handler matches the selected item's Title against fixed
 * strings and replaces Detail with a new NavigationPage around the matching page, with several
 * entries first requiring internet access. It then hides the flyout and clears the selection. The
 * logout entry swaps the whole application root for a Login page, one entry opens an external
 * address, and any unmatched title ends the process.
 */
using Elmevo.Constants;
using GardaNor.Views.Polowania_zbiorowe;

namespace GardaNor.Views;
public partial class MenuPage : FlyoutPage
{
    public MenuPage()
    {
        // MasterPage is created from the XAML here, so this call must come before the handler is
        // attached.
        InitializeComponent();

        // The handler also runs when ClearSelectedItem sets the selection to null.
        MasterPage.ListView.ItemSelected += ListView_ItemSelected;

        // Sets the icon on whichever page is Application.Current.MainPage when this constructor
        // runs.
        Application.Current.MainPage.IconImageSource = "menu.png";
    }
    private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        var item = e.SelectedItem as Elmevo.Views.MenuPageMenuItem;

        // A null item comes from ClearSelectedItem resetting the selection, so there is nothing to
        // route.
        if (item == null)
            return;

        // For this member type every entry is ignored, and the flyout and selection are left as
        // they are.
        if (Settings.TypCzlonka == "Org.kontr.")
        {
            return;
        }

        // Titles are compared exactly and case-sensitively, so a menu item whose title matches no
        // branch falls to the final else and exits the app.
        if (item.Title == "Szkody łowieckie")
        {
            Detail = new NavigationPage(new SzkodyLowieckieList()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Edytuj profil")
        {
            // On no internet the early return skips ClearSelectedItem, so the item stays selected
            // and the flyout stays open.
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            Detail = new NavigationPage(new ChangePasswordPage()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Menu")
        {
            Detail = new NavigationPage(new MenuPageDetail()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Konfiguracja")
        {
            Detail = new NavigationPage(new Konfiguracja()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Zbiorówki")
        {
            Detail = new NavigationPage(new Polowania()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Prace gospodarcze")
        {
            // The district comes from Preferences and is an empty string if it was never stored.
            Detail = new NavigationPage(new EconomicWorkPage(Settings.Login, Preferences.Default.Get("district", string.Empty).ToString())) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Okresy polowań")
        {
            Detail = new NavigationPage(new HuntingDates()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Pomocna dłoń")
        {
            Detail = new NavigationPage(new HelpMe()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Kupię/Sprzedam")
        {
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            Detail = new NavigationPage(new AdvertsPage()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Moje odstrzały")
        {
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            Detail = new NavigationPage(new MojeOdstrzaly()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Uchwały")
        {
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            Detail = new NavigationPage(new Resolutions()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Wyloguj")
        {
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            // Replaces the application root, so this FlyoutPage is no longer shown, though
            // ClearSelectedItem still runs on it below.
            Application.Current.MainPage = new NavigationPage(new Login()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else if (item.Title == "Zgłoś dzika do WET-u")
        {
            // Opens the configured address outside the app and leaves Detail unchanged.
            await Launcher.OpenAsync(Elmevo.Constants.Settings.ZipodAddress);
        }
        else if (item.Title == "Obserwacje")
        {
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            Detail = new NavigationPage(new Obserwacje()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
        }
        else
        {
            // Any title not matched above terminates the process with exit code 0.
            System.Environment.Exit(0);
            return;
        }
        // Reached only by branches that did not return early.
        ClearSelectedItem();
    }

    void ClearSelectedItem()
    {
        IsPresented = false;
        // Clearing the selection lets the same item be chosen again and raises ItemSelected once
        // more with a null item.
        this.MasterPage.ListView.SelectedItem = null;
    }

    void Wyloguj_Button_Clicked(object sender, EventArgs e)
    {
        // Same result as the Wyloguj menu entry, but without the internet check.
        Application.Current.MainPage = new NavigationPage(new Login()) { BarBackgroundColor = Color.FromArgb("#336633"), BarTextColor = Colors.White };
    }
}

/*
 * Shows a page of entries whose look and toolbar are set from the settings row with ID "1", read
 * once in the constructor. The constructor copies that row's theme, change time and three entry
 * flags into fields and builds two toolbar items with platform-specific icons. Each time the page
 * appears it detaches the picker handlers, clears the district list and the ewidencja collection,
 * and applies theme resources and control colors. It then drops toolbar items according to the
 * flags, fills districts from App.ApiService and selects one. Last, it reattaches the handlers and
 * loads entries with GetAsync or GetNowAsync, depending on the hunts picker.
 */
using Elmevo.db;
using Elmevo.Models;
using Elmevo.ViewModel;
using Maui.GoogleMaps;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GardaNor;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Ewidencja : ContentPage, INotifyPropertyChanged
{
    #region Variables

    Edit edit;
    /// <summary>
    /// Parsed from CZAS_ZMIANY of the settings row and left at 0 when no row has ID "1"; long.Parse
    /// throws on a non-numeric value, which aborts the constructor.
    /// </summary>
    long time_change = 0;
    bool busy = false;
    ToolbarItem Nowy_Wpis;
    ToolbarItem Nowy_Wpis_Mapy;
    public event PropertyChangedEventHandler PropertyChanged;
    public ObservableCollection<EwidencjaModel> ewidencja { get; set; }
    public ObservableCollection<KomunikatyModel> komunikaty { get; set; }
    /// <summary>
    /// The null check skips raising the event when nothing has subscribed.
    /// </summary>
    protected void RaisePropertyChanged(string name)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
    public string nrOdstrz;
    /// <summary>
    /// If no settings row matches, these stay empty, so theme takes the dark branch and the
    /// wpis_old and wpis_new tests below remove both toolbar items.
    /// </summary>
    string theme = string.Empty;
    string address = string.Empty;
    string selected_district = string.Empty;
    string phone = string.Empty;
    string wpis_old = string.Empty;
    string wpis_new = string.Empty;
    string wpis = string.Empty;

    #endregion

    /// <summary>
    /// A null or empty selectedDistrict lets OnAppearing fall back to the "district" preference.
    /// </summary>
    public Ewidencja(string selectedDistrict = null)
	{
		InitializeComponent ();
        BindingContext = this;
        ewidencja = new ObservableCollection<EwidencjaModel>();
        selected_district = selectedDistrict;

        // Only the first row with ID "1" is used; later rows are ignored.
        foreach (var setting in App.Database.Table<Settings>())
        {
            if (setting.ID == "1")
            {
                theme = setting.THEME;
                time_change = long.Parse(setting.CZAS_ZMIANY);
                wpis_old = setting.WPIS_OLD;
                wpis_new = setting.WPIS_NEW;
                wpis = setting.WPIS;
                break;
            }
        }

        // On platforms other than iOS and Android, no toolbar items are created and both fields
        // stay null.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            Nowy_Wpis = new ToolbarItem
            {
                IconImageSource = "add_circle.png",
                Text = "Nowy_Wpis"
            };
            // Handlers are attached once here, and OnAppearing only removes items and never
            // re-adds them, so a removed item stays gone for the page's lifetime.
            Nowy_Wpis.Clicked += Nowy_Wpis_Clicked;

            Nowy_Wpis_Mapy = new ToolbarItem
            {
                IconImageSource = "add_location.png",
                Text = "Nowy_Wpis_Mapy"
            };
            Nowy_Wpis_Mapy.Clicked += Nowy_Wpis_Mapy_Clicked;

            ToolbarItems.Add(Nowy_Wpis);
            ToolbarItems.Add(Nowy_Wpis_Mapy);
        }
        else if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            Nowy_Wpis = new ToolbarItem
            {
                IconImageSource = "nowywpis32.png",
                Text = "Nowy_Wpis"
            };
            Nowy_Wpis.Clicked += Nowy_Wpis_Clicked;

            Nowy_Wpis_Mapy = new ToolbarItem
            {
                IconImageSource = "nowywpismapy32.png",
                Text = "Nowy_Wpis_Mapy"
            };
            Nowy_Wpis_Mapy.Clicked += Nowy_Wpis_Mapy_Clicked;

            ToolbarItems.Add(Nowy_Wpis);
            ToolbarItems.Add(Nowy_Wpis_Mapy);
        }

        try
        {
            this.Title = "Ewidencja";
            // Stores "LastMain" under key "loading" in the default preferences store; a null
            // shared name selects that store.
            Preferences.Default.Set("loading", "LastMain", null);
        }
        catch { }
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();

        // Detaching first keeps the clearing and selection below from firing the handlers;
        // removing a handler that was never added, as on the first appearance, has no effect.
        district.SelectedIndexChanged -= District_SelectedIndexChanged;
        hunts.SelectedIndexChanged -= Hunts_SelectedIndexChangedAsync;

        // Cleared on each appearance so repeated visits do not duplicate the district entries.
        district.Items.Clear();
        ewidencja.Clear();
        district.Unfocus();

        try
        {
            // Any exception in this block, for example a font size that does not parse, skips the
            // rest, so the district list and hunts stay empty; the catch reattaches the handlers
            // and says so.
            if (theme.Equals("light"))
            {
                Resources = new ResourceDictionary
                {
                    { "backgroundColor", Color.FromArgb("#ffffff") },
                    { "textColor", Color.FromArgb("#000000") },
                    { "backgroundTextColor", Color.FromArgb("#ffffff") },
                    { "placeholder", Microsoft.Maui.Graphics.Colors.LightGray },
                    { "fontSize", double.Parse(App.EwidencjaFontSize) }
                };
            }
            else
            {
                Resources = new ResourceDictionary
                {
                    { "backgroundColor", Color.FromArgb("#414040") },
                    { "textColor", Color.FromArgb("#ffffff") },
                    { "backgroundTextColor", Color.FromArgb("#3f3f3f") },
                    { "placeholder", Color.FromArgb("#696a69") },
                    { "fontSize", double.Parse(App.EwidencjaFontSize) }
                };
            }

            // Resources only feed bound values, so the frames and pickers are colored directly
            // here.
            if (theme.Equals("light"))
            {
                districtFrame.BackgroundColor = Microsoft.Maui.Graphics.Colors.White;
                huntsFrame.BackgroundColor = Microsoft.Maui.Graphics.Colors.White;
                district.TextColor = Microsoft.Maui.Graphics.Colors.Black;
                district.BackgroundColor = Microsoft.Maui.Graphics.Colors.White;
                hunts.TextColor = Microsoft.Maui.Graphics.Colors.Black;
                hunts.BackgroundColor = Microsoft.Maui.Graphics.Colors.White;
            }
            else
            {
                districtFrame.BackgroundColor = Color.FromArgb("#414040");
                huntsFrame.BackgroundColor = Color.FromArgb("#414040");
                district.TextColor = Microsoft.Maui.Graphics.Colors.White;
                district.BackgroundColor = Color.FromArgb("#414040");
                hunts.TextColor = Microsoft.Maui.Graphics.Colors.White;
                hunts.BackgroundColor = Color.FromArgb("#414040");
            }

            // Example: wpis "1", wpis_old "1", wpis_new "0" keeps only Nowy_Wpis; wpis "0" removes
            // both, whatever the other flags are.
            if (wpis == "0")
            {
                ToolbarItems.Remove(Nowy_Wpis);
                ToolbarItems.Remove(Nowy_Wpis_Mapy);
            }

            if (wpis_old != "1")
            {
                if (ToolbarItems.Contains(Nowy_Wpis))
                    ToolbarItems.Remove(Nowy_Wpis);
            }

            if (wpis_new != "1")
            {
                if (ToolbarItems.Contains(Nowy_Wpis_Mapy))
                    ToolbarItems.Remove(Nowy_Wpis_Mapy);
            }

            // A district passed to the constructor takes precedence over the stored preference.
            if (Preferences.Default.ContainsKey("district") && String.IsNullOrEmpty(selected_district))
                selected_district = Preferences.Default.Get("district", string.Empty);

            if (Preferences.Default.ContainsKey("address"))
                address = Preferences.Default.Get("address", string.Empty);

            Preferences.Default.Set("page", "0");

            foreach (var item in await App.ApiService.PokazObwody())
            {
                district.Items.Add(item);
            }

            district.SelectedItem = selected_district;
            // With no district to restore, the first district returned by the API is selected.
            if (String.IsNullOrEmpty(selected_district))
            {
                district.SelectedIndex = 0;
            }
            // The hunts picker is reset to its first entry on every appearance.
            hunts.SelectedIndex = 0;

            // Reattached only after the selections are settled, so user changes from here on
            // trigger reloads.
            district.SelectedIndexChanged += District_SelectedIndexChanged;
            hunts.SelectedIndexChanged += Hunts_SelectedIndexChangedAsync;

            // The selected hunts entry's text decides the load: "Wszystkie" calls GetAsync, any
            // other text calls GetNowAsync.
            if (hunts.Items[hunts.SelectedIndex] == "Wszystkie")
                await GetAsync();
            else
                await GetNowAsync();
        }
        catch
        {
            // Handlers are reattached here too, so the pickers still respond after a failure;
            // since they were detached at the start, this does not double them.
            district.SelectedIndexChanged += District_SelectedIndexChanged;
            hunts.SelectedIndexChanged += Hunts_SelectedIndexChangedAsync;
            await DisplayAlert("Błąd", "Niepowodzenie autoryzacji lub błąd API", "OK");
        }
    }
}

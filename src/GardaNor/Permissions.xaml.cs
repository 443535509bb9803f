/*
 * Each time it appears, the page takes its colours from the theme in the first stored Settings
 * row, reloads saved preference strings into fields and awaits GetUseDistrict, then disables
 * Accept and calls ChangeVisualState. The constructor sets the grid's row template, keeps the
 * showPerm flag, hides the navigation back button and binds a new PermissionViewModel. The
 * hardware back button is swallowed, so the page cannot be left that way.
 */
using Elmevo.db;
using Elmevo.ViewModel;
using Elmevo.ViewModels;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Net;
using System.Collections.ObjectModel;

namespace GardaNor;

public partial class Permissions : ContentPage, INotifyPropertyChanged
{
	private WebClient wb;
    string selected_district = string.Empty;
	string theme = string.Empty;
	string address = string.Empty;
	string name1 = string.Empty;
	string name2 = string.Empty;
	string hoursStart = string.Empty;
	string hoursEnd = string.Empty;
	string dateStart = string.Empty;
	string dateEnd = string.Empty;
	string page = string.Empty;
	private ObservableCollection<UsesDistrictsModel> used;
	bool showFull;
    private PermissionViewModel _vm;
	public Permissions(bool showPerm)
	{
		InitializeComponent();
		// The template takes a factory delegate, so LoadDataTemplate builds fresh content for each
		// row the grid creates.
		dataGrid.ItemTemplate = new DataTemplate(new RowTemplate().LoadDataTemplate);
		showFull = showPerm;
		NavigationPage.SetHasBackButton(this, false);
		// Code-behind and XAML bindings share one view model, because the same instance is held in
		// _vm and in BindingContext.
		BindingContext = _vm = new PermissionViewModel();
		base.Title = "Pozwolenie";
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();
		// Only the first row is read. If the table is empty, theme stays empty, and on Android
		// that selects the dark branch.
		foreach (var item in App.Database.Table<Settings>())
		{
			theme = item.THEME;
			break;
		}
		// On Android, only an exact, case-sensitive "light" gives light colours and every other
		// value gives dark; other platforms always get light.
		if (DeviceInfo.Platform == DevicePlatform.Android)
		{
			// Light theme
			if (theme.Equals("light"))
			{
				var lightTheme = new ResourceDictionary();
				lightTheme.Add("backgroundColor", Color.FromArgb("#ffffff"));
				lightTheme.Add("textColor", Color.FromArgb("#000000"));
				lightTheme.Add("backgroundTextColor", Color.FromArgb("#ffffff"));
				lightTheme.Add("placeholder", Colors.LightGray);
				// Assigning Resources replaces the page's dictionary instead of merging into it.
				Resources = lightTheme;
			}
			// Dark theme
			else
			{
				var darkTheme = new ResourceDictionary();
				darkTheme.Add("backgroundColor", Color.FromArgb("#414040"));
				darkTheme.Add("textColor", Color.FromArgb("#ffffff"));
				darkTheme.Add("backgroundTextColor", Color.FromArgb("#3f3f3f"));
				darkTheme.Add("placeholder", Color.FromArgb("#696a69"));
				Resources = darkTheme;
			}
		}
		else
		{
			// Light theme
			var lightTheme = new ResourceDictionary();
			lightTheme.Add("backgroundColor", Color.FromArgb("#ffffff"));
			lightTheme.Add("textColor", Color.FromArgb("#000000"));
			lightTheme.Add("backgroundTextColor", Color.FromArgb("#ffffff"));
			lightTheme.Add("placeholder", Colors.LightGray);
			Resources = lightTheme;
		}
		wb = new WebClient();
		used = new ObservableCollection<UsesDistrictsModel>();

		// A field is set only when its key exists, so a missing key keeps the value from the
		// previous appearance, or empty the first time.
		if (Preferences.Default.ContainsKey("district"))
		{
			selected_district = Preferences.Default.Get<string>("district", string.Empty);
		}
		if (Preferences.Default.ContainsKey("address"))
		{
			address = Preferences.Default.Get<string>("address", string.Empty);
		}
		if (Preferences.Default.ContainsKey("name1"))
		{
			name1 = Preferences.Default.Get<string>("name1", string.Empty);
		}
		if (Preferences.Default.ContainsKey("name2"))
		{
			name2 = Preferences.Default.Get<string>("name2", string.Empty);
		}
		if (Preferences.Default.ContainsKey("hourStart"))
		{
			hoursStart = Preferences.Default.Get<string>("hourStart", string.Empty);
		}
		if (Preferences.Default.ContainsKey("hoursEnd"))
		{
			hoursEnd = Preferences.Default.Get<string>("hoursEnd", string.Empty);
		}
		if (Preferences.Default.ContainsKey("dateStart"))
		{
			dateStart = Preferences.Default.Get<string>("dateStart", string.Empty);
		}
		if (Preferences.Default.ContainsKey("dateEnd"))
		{
			dateEnd = Preferences.Default.Get<string>("dateEnd", string.Empty);
		}
		if (Preferences.Default.ContainsKey("page"))
		{
			page = Preferences.Default.Get<string>("page", string.Empty);
		}
		// Awaiting keeps the Accept and visual-state updates until the district data has loaded.
		await GetUseDistrict();
		Accept.IsEnabled = true;
		Accept.IsEnabled = false;
		this.ChangeVisualState();
	}

	protected override bool OnBackButtonPressed()
	{
		// Returning true marks the press as handled, so the page is not popped.
		return true;
	}
}

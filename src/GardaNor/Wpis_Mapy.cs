/*
 * A map page for creating a new entry in a district, built on FilterableMap. The constructor picks
 * a light or dark colour palette, presets two time pickers and hooks pin clicks. Each time the
 * page appears, it fetches the current evidence for the view model's address and district into a
 * local collection, then calls Add_ObjectsAsync even if the fetch failed. The menu button and the
 * hardware back button both return to the navigation root.
 */
using Elmevo;
using Elmevo.db;
using Elmevo.ViewModel;
using Elmevo.ViewModels;
using Maui.GoogleMaps;
using System.Collections.ObjectModel;

namespace GardaNor;

public partial class Wpis_Mapy : FilterableMap
{
    private Elmevo.ViewModels.MapPostViewModel _viewModel;
    /// <summary>
    /// Receives the districts fetched in Start, before Add_ObjectsAsync runs.
    /// </summary>
    private ObservableCollection<UsesDistrictsModel> used;
    private List<GroundOverlay> groundOverlays = new List<GroundOverlay>();
    private New_Map? nm = null;
    protected override Button markerFilterButton
    {
        get { return marker_filter; }
    }
    
    private bool busy = true;
    public Wpis_Mapy()
	{
		InitializeComponent();
        _viewModel = new Elmevo.ViewModels.MapPostViewModel();
        this.BindingContext = _viewModel;
        used = new ObservableCollection<UsesDistrictsModel>();
        Title = "Nowy wpis - Obwód " + _viewModel.SelectedDistrict;
        // The comparison is exact and case-sensitive, so any value other than "light" gets the
        // dark palette.
        if (_viewModel.Theme.Equals("light"))
        {
            Resources = new ResourceDictionary()
             {{ "backgroundColor", Color.FromArgb("#ffffff") },
             { "textColor", Color.FromArgb("#000000") },
             { "backgroundTextColor", Color.FromArgb("#ffffff") },
             { "placeholder", Colors.LightGray }
             };
        }
        else
        {
            Resources = new ResourceDictionary()
             {{ "backgroundColor", Color.FromArgb("#414040") },
             { "textColor", Color.FromArgb("#ffffff") },
             { "backgroundTextColor", Color.FromArgb("#3f3f3f") },
             { "placeholder", Color.FromArgb("#696a69") }
             };
        }
        // The start time is ten minutes from now, moved by the offset between RoundNearestFive of
        // that minute and the minute itself; the cast to int drops any fraction.
        DateTime StartDate = DateTime.Now.AddMinutes(10);
        int roundOff = (int)(RoundNearestFive(StartDate.Minute) - StartDate.Minute);
        StartDate = StartDate.AddMinutes(roundOff);
        Hours1.Time = new TimeSpan(StartDate.Hour, StartDate.Minute, 0);
        Hours2.Time = new TimeSpan(23, 30, 0);
        map.PinClicked += Map_PinClicked;
        mapStyle.SelectedIndex = 0;
    }

    private async void Menu_Clicked(object sender, EventArgs e)
    {
       await this.Navigation.PopToRootAsync();
    }
    /// <summary>
    /// Returning true stops the default back handling; the pop is started without awaiting it.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        this.Navigation.PopToRootAsync();
        return true;
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await Start();
    }
    private async Task Start()
    {
        try
        {
            ObservableCollection<UsesDistrictsModel> DistrictsList = await App.ApiService.GetActualEvidence(_viewModel.Address, _viewModel.SelectedDistrict);
            if (DistrictsList != null)
            {
                foreach (var dist in DistrictsList)
                {
                    used.Add(dist);
                }
            }
        }
        catch
        {}
        finally
        {
            // Sitting in finally, this runs whether or not the fetch succeeded.
            await Add_ObjectsAsync();
        }
    }
    
}

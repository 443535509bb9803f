/*
 * The page is its own binding context, so the XAML list binds directly to Items. OnAppearing
 * refills the list from App.ApiService. Tapping a row makes a second call for that resolution's
 * attachments, and the chosen attachment is opened through the club address stored in Preferences.
 */
using System.Collections.ObjectModel;
using Elmevo.Constants;
using Elmevo.ViewModel;

namespace GardaNor.Views;

/// <summary>
/// The club's resolutions; a tap lists the resolution's attachments and opens the chosen one in
/// the browser.
/// </summary>
public partial class Resolutions : ContentPage
{
    public ObservableCollection<ResolutionRow> Items { get; set; } = new ObservableCollection<ResolutionRow>();

    public Resolutions()
    {
        InitializeComponent();
        BindingContext = this;
        Resources = Settings.SetResources();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The list is cleared before the await, so it stays empty while the request runs and rows
        // are never doubled when the page appears again.
        Items.Clear();
        var response = await App.ApiService.ShowResolutions();
        // A null response, a null tab and an empty tab all end at this alert and leave the list
        // empty.
        if (response?.tab == null || response.tab.Length == 0)
        {
            await DisplayAlert("Uchwały", "Brak uchwał.", "OK");
            return;
        }

        // The counter gives rows 0, 2, 4… the colour #D3E8D9 and rows 1, 3, 5… the colour #EDF7F2.
        int i = 0;
        foreach (var item in response.tab)
        {
            // Rows alternate their colour, as the register's rows do.
            Items.Add(new ResolutionRow
            {
                resolutionId = item.resolutionId,
                resolutionTitle = item.resolutionTitle,
                resolutionContent = item.resolutionContent,
                resolutionDate = item.resolutionDate,
                RowColor = Color.FromArgb(i++ % 2 == 0 ? "#D3E8D9" : "#EDF7F2")
            });
        }
    }

    private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        var row = e.Item as ResolutionRow;
        var response = await App.ApiService.ShowResolutionAttachments(row.resolutionId);
        if (response?.tab == null || response.tab.Length == 0)
        {
            await DisplayAlert(row.resolutionTitle, "Brak załączników.", "OK");
            return;
        }

        // The sheet returns the tapped name. When it is cancelled or dismissed, it returns the
        // cancel text or null, the lookup below finds nothing and no browser opens. If two
        // attachments share a name, both resolve to the first one.
        string name = await DisplayActionSheet("Załączniki", "Anuluj", null, response.tab.Select(x => x.attachmentName).ToArray());
        var attachment = response.tab.FirstOrDefault(x => x.attachmentName == name);
        // The attachment is served by the club's address with its id.
        if (attachment != null)
            await Browser.Default.OpenAsync(Preferences.Default.Get("address", string.Empty) + "method=PobierzZalacznikUchwaly&id=" + attachment.attachmentId);
    }
}

/*
 * Shows the current district's messages in a list that is rebuilt each time the page appears.
 * OnAppearing picks colour resources from the theme field, reads the theme of settings row "1",
 * resets the collection and awaits GetDataAsync to fill it from the API. Only after that does it
 * bind the collection to a new ListView, which becomes the page content. GetDataAsync keeps only
 * messages whose end date is today or later, and leaves the page when none remain.
 */
using System.Collections.ObjectModel;
using Elmevo.Controls;
using Elmevo.ViewModel;
using Elmevo.db;
using Newtonsoft.Json;

namespace GardaNor;

public partial class Komunikaty : ContentPage
{
	/// <summary>
	/// A fresh collection is created on every appearance, so messages from an earlier visit are not
	/// kept.
	/// </summary>
	public ObservableCollection<KomunikatyModel> komunikaty { get; set; }
	private string theme = string.Empty;
	private string address = string.Empty;

	public Komunikaty()
	{
		InitializeComponent();
		Title = "Komunikaty obwodu: " + Preferences.Default.Get("district", string.Empty);
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();

		if (theme.Equals("light"))
		{
			Resources = new ResourceDictionary()
			{
				{ "backgroundColor", Color.FromArgb("#ffffff") },
				{ "textColor", Color.FromArgb("#000000") },
				{ "backgroundTextColor", Color.FromArgb("#ffffff") },
				{ "placeholder", Colors.LightGray }
			};

		}
		else
		{
            Resources = new ResourceDictionary()
            {
                { "backgroundColor", Color.FromArgb("#414040") },
                { "textColor", Color.FromArgb("#ffffff") },
                { "backgroundTextColor", Color.FromArgb("#3f3f3f") },
                { "placeholder", Color.FromArgb("#696a69") }
            };
        }

        foreach (Settings s in App.Database.Table<Settings>().ToList())
        {
            if (s.ID == "1")
            {
				theme = s.THEME;
				break;
            }
        }

        komunikaty = new ObservableCollection<KomunikatyModel>();

		// This is an empty string when no address has been stored, and it is passed to the API
		// call as it is.
		address = Preferences.Default.ContainsKey("address") ? Preferences.Default.Get("address", string.Empty) : string.Empty;

		StackLayout main = new StackLayout()
        {
            Orientation = StackOrientation.Vertical
        };

        ListView lstView = new ListView
        {
            HasUnevenRows = true,
			ItemTemplate = new DataTemplate(typeof(KomunikatyCustomCell))
		};

        if (theme.Equals("light"))
        {
            lstView.BackgroundColor = Colors.White;
        }
        else
        {
            lstView.BackgroundColor = Color.FromArgb("#414040");
        }

        // Filling finishes before ItemsSource is set, so the list is bound to the already
        // populated collection.
        await GetDataAsync();

        lstView.ItemsSource = komunikaty;

		StackLayout titleNav = new StackLayout();
        titleNav.VerticalOptions = LayoutOptions.Start;
        titleNav.BackgroundColor = Color.FromArgb("#336633");
        titleNav.HeightRequest = 40;

        Label myLabel = new Label()
        {
            VerticalOptions = LayoutOptions.Center,
            Text = "Komunikaty",
            TextColor = theme.Equals("light") ? Color.FromArgb("#000000") : Color.FromArgb("#ffffff"),
            VerticalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(5, 0),
            HeightRequest = 40
        };

        titleNav.Children.Add(myLabel);

        main.Children.Add(lstView);

        Content = main;
    }

	private async Task GetDataAsync()
	{
		try
		{
			var result = await App.ApiService.GetCommunicates(address, Preferences.Default.Get("district", string.Empty));

			try
			{
				if (result != null && result.tab != null)
				{
					int i = 0;
					foreach (var rs in result.tab)
					{
						// Stripping the dashes turns a yyyy-MM-dd end date into an eight-digit
						// number that orders like today's yyyyMMdd, and a message ending today is
						// still kept. A null or non-numeric date throws into the inner catch.
						if (int.Parse(((string)rs.data_do).Replace("-", "")) >= int.Parse(DateTime.Now.ToString("yyyyMMdd")))
						{
							// Only kept messages are counted, so No runs 1, 2, 3 across the shown
							// items even when expired ones are skipped between them.
							i++;
							KomunikatyModel komunikat = new KomunikatyModel()
							{
								No = i.ToString(),
								Content = rs.info,
								Author = rs.login,
								Color = Colors.LightYellow,
								Link1 = rs.Link1,
								Link1Desc = rs.OpisLinku1,
								Link2 = rs.Link2,
								Link2Desc = rs.OpisLinku2,
								Link3 = rs.Link3,
								Link3Desc = rs.OpisLinku3
							};

							// Colour code "1" gives yellow, and any other value, null included,
							// gives red.
							if (rs.kolor == "1")
							{
								komunikat.Color = Colors.LightYellow;
							}
							else
                            {
								komunikat.Color = Colors.PaleVioletRed;
                            }
							komunikaty.Add(komunikat);
                        }	
					}
					if(komunikaty.Count == 0)
					{
                        // With a null accept button only OK is offered, so the call returns false
                        // and the page is popped.
                        var ans = await DisplayAlert("Komunikaty", "Brak Wiadomości.", null, "OK");
                        if (!ans)
						{
                            await Navigation.PopAsync();
                        }
                    }
				}
				else
				{
					await DisplayAlert("Błąd", "Niepowodzenie autoryzacji lub błąd API", "OK");
				}
            }
			catch
			{
				// This is reached on a parse failure, and messages added before it stay in the
				// collection.
				var ans = await DisplayAlert("Komunikaty", "Brak Wiadomości.", null, "OK");
                if (!ans)
				{
					await Navigation.PopAsync();
				}
            }
		}
		catch
		{
			// Failures of the API call itself end silently, leaving the list empty.
			return;
		}
	}
	
	protected override bool OnBackButtonPressed()
	{
        // Returning true stops the default back handling, so this pop is the only navigation that
        // runs.
        Navigation.PopAsync();
		return true;
	}
}

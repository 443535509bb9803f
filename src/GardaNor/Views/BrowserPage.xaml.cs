
/*
 * Loads an address into the page's web view and hides the spinner after navigation.
 */
namespace GardaNor.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BrowserPage : ContentPage
{
	public BrowserPage(string title, string url)
	{
		InitializeComponent();

		Title = title;

		if (!url.Contains("http"))
			url = url.Insert(0, "https://");

		// On Android, addresses containing "pdf" are opened through an embedded viewer URL.
		if (url.Contains("pdf") && DeviceInfo.Platform == DevicePlatform.Android)
		{
			url = $"https://drive.google.com/viewerng/viewer?embedded=true&url=" + url;
		}

		browser.Source = url;
	}

	private void Browser_Navigated(object sender, WebNavigatedEventArgs e)
	{
		if (Spinner.IsVisible)
			Spinner.IsVisible = false;
	}
}

/*
 * Page that shows regulations in a web view, loading a fixed address each time the page appears.
 */
namespace GardaNor;

[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class Regulations : global::Microsoft.Maui.Controls.ContentPage
{
	public Regulations()
	{
		InitializeComponent();
		// Assigned after InitializeComponent, so it overrides any title set in the XAML.
		Title = "Regulamin";
		
	}
	void Show_Regulation()
	{
		webview.Source = "https://www.regulations.example/regulamin.html";
		

	}
	protected override void OnAppearing()
	{
		base.OnAppearing();
		Show_Regulation();
	}
	
}

using Microsoft.Maui.Storage;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json;


namespace GardaNor;

public partial class Ewidencja
{
    private async void Nowy_Wpis_Clicked(object sender, EventArgs e)
    {
        // Both stored values are blanked before the form opens, so the new entry starts empty
        // instead of showing the previous entry's values.
        Preferences.Default.Set<string>("odst", string.Empty);
        Preferences.Default.Set<string>("name1", string.Empty);
        await Navigation.PushAsync(new Nowy_Wpis());
    }
    private void Nowy_Wpis_Mapy_Clicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new Wpis_Mapy());
    }
}

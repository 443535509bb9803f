/*
 * Handles events for a hunt edit page: a fixed list of big-game labels, guards on the end date and
 * time pickers, a check of the shot count against the animals taken, and switching the map style.
 * The two picker handlers share the _isUpdatingDateTime flag so that their own resets do not
 * trigger them again. Once _polowanieZakonczone is set, they put back _originalEndDate and
 * _originalEndTime. shoots_Unfocused counts nothing until AddBigAnimals has filled _bigAnimals.
 */
using Mopups.Pages;
using Maui.GoogleMaps;
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System.Text.Json;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Dispatching;
namespace GardaNor;

public partial class Edycja : ContentPage
{
	/// <summary>
	/// Fills _bigAnimals, the labels that shoots_Unfocused counts as big game. Each call appends
	/// again, so a second call adds duplicates, which Contains ignores.
	/// </summary>
	private void AddBigAnimals()
	{
        _bigAnimals.Add("Jeleń Byk kl.I");
        _bigAnimals.Add("Jeleń Byk kl.II");
        _bigAnimals.Add("Jeleń Byk kl.III");
        _bigAnimals.Add("Jeleń Byk Selekcyjny");
        _bigAnimals.Add("Jeleń Byk Łowny");
        _bigAnimals.Add("Jeleń Łania");
        _bigAnimals.Add("Jeleń Cielak");
        _bigAnimals.Add("Daniel Byk kl.I");
        _bigAnimals.Add("Daniel Byk kl.II");
        _bigAnimals.Add("Daniel Byk kl.III");
        _bigAnimals.Add("Daniel Byk Selekcyjny");
        _bigAnimals.Add("Daniel Byk Łowny");
        _bigAnimals.Add("Daniel Łania");
        _bigAnimals.Add("Daniel Cielak");
        _bigAnimals.Add("Dzik Locha");
        _bigAnimals.Add("Dzik Odyniec");
        _bigAnimals.Add("Dzik Warchlak");
        _bigAnimals.Add("Dzik Pozostałe");
        _bigAnimals.Add("Sarna Kozioł kl.I");
        _bigAnimals.Add("Sarna Kozioł kl.II");
        _bigAnimals.Add("Sarna Kozioł Selekcyjny");
        _bigAnimals.Add("Sarna Kozioł Łowny");
        _bigAnimals.Add("Sarna Koza");
        _bigAnimals.Add("Sarna Koźle");
        _bigAnimals.Add("Muflon Tryk");
        _bigAnimals.Add("Muflon Owca");
        _bigAnimals.Add("Muflon Jagnie");
        _bigAnimals.Add("Dzik");
    }

    private async void data_end_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Jeżeli już trwa aktualizacja, nie reaguj – to zmiana programatyczna
        if (_isUpdatingDateTime)
            return;

        // Warunek: polowanie zakończone i zmiana wykryta na właściwości Data
        if (_polowanieZakonczone && e.PropertyName == nameof(data_end.Date))
        {
            // The flag is raised before assigning data_end.Date, so the PropertyChanged raised by
            // that assignment returns early instead of alerting again. The finally block clears it
            // even if the alert throws.
            _isUpdatingDateTime = true;
            try
            {
                data_end.Date = _originalEndDate;
                await DisplayAlert("Informacja", "Polowanie dobiegło końca. Nie można zmienić daty zakończenia.", "OK");
            }
            finally
            {
                _isUpdatingDateTime = false;
            }
            return;
        }

        try
        {
            // Removing the separators turns each date and time into one long whose digits run from
            // the year down to the time, so comparing the numbers compares the moments. A parse
            // failure is swallowed by the empty catch and leaves the colours as they were.
            long dateTimeStart = long.Parse(dataStart.Replace("-", "") + hourStart.Replace(":", ""));
            long dateTimeEnd = long.Parse(data_end.Date.Value.ToString("yyyy.MM.dd").Replace(".", "") + Hours2.Time.ToString().Replace(":", ""));
            if (dateTimeEnd < dateTimeStart)
            {
                // Red on both pickers marks an end earlier than the start; black restores them
                // once the order is valid.
                data_end.TextColor = Colors.Red;
                Hours2.TextColor = Colors.Red;
            }
            else
            {
                data_end.TextColor = Colors.Black;
                Hours2.TextColor = Colors.Black;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Mirrors data_end_PropertyChanged for the end time, using the same flag and the same
    /// start/end comparison.
    /// </summary>
    private async void Hours2_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (_isUpdatingDateTime)
            return;

        if (_polowanieZakonczone && e.PropertyName == nameof(Hours2.Time))
        {
            _isUpdatingDateTime = true;
            try
            {
                Hours2.Time = _originalEndTime;
                await DisplayAlert("Informacja", "Polowanie dobiegło końca. Nie można zmienić godziny zakończenia.", "OK");
            }
            finally
            {
                _isUpdatingDateTime = false;
            }
            return;
        }

        try
        {
            long dateTimeStart = long.Parse(dataStart.Replace("-", "") + hourStart.Replace(":", ""));
            long dateTimeEnd = long.Parse(data_end.Date.Value.ToString("yyyy.MM.dd").Replace(".", "") + Hours2.Time.ToString().Replace(":", ""));
            if (dateTimeEnd < dateTimeStart)
            {
                data_end.TextColor = Colors.Red;
                Hours2.TextColor = Colors.Red;
            }
            else
            {
                data_end.TextColor = Colors.Black;
                Hours2.TextColor = Colors.Black;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Sums the counts of rows whose chosen type is big game other than "Sarna Koźle". _type and
    /// _count are parallel by index. For example, "Dzik Locha" ×2 and "Sarna Koza" ×1 give 3, so
    /// entering 2 shots shows the alert.
    /// </summary>
    private async void shoots_Unfocused(object sender, FocusEventArgs e)
    {
        try
        {
            int value = 0;
            for (int i = 0; i <= _type.Count - 1; i++)
            {
                try
                {
                    // A row with no selection (index -1) or a non-numeric count throws here or at
                    // the parse, and the inner catch skips just that row.
                    if (_type[i].Items[_type[i].SelectedIndex].ToString() != String.Empty)
                    {
                        if (_bigAnimals.Contains(_type[i].Items[_type[i].SelectedIndex].ToString()) && _type[i].Items[_type[i].SelectedIndex].ToString() != "Sarna Koźle")
                        {
                            value = value + int.Parse(_count[i].Text);
                        }
                    }
                }
                catch
                {
                }
            }
            // If shots is not a number, the outer catch ends the method silently and no alert is
            // shown.
            int shoot = int.Parse(shoots.Text);
            if (value > shoot)
            {
                await DisplayAlert("Błąd!", "Ilość strzałów nie może być mniejsza od liczby pozyskanej zwierzyny.", "OK");
                return;
            }

        }
        catch
        {
        }
    }

    /// <summary>
    /// Every branch clears the tile layers first, so BDOL or geoportal overlays do not stay under
    /// another view. Any label that is not matched falls back to the street map.
    /// </summary>
    private void Picker_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (mapStyle.Items[mapStyle.SelectedIndex] == "Widok hybrydowy")
        {
            map.TileLayers.Clear();
            map.MapType = MapType.Hybrid;
            map.IsTrafficEnabled = false;
        }
        else if (mapStyle.Items[mapStyle.SelectedIndex] == "Widok satelitarny")
        {
            map.TileLayers.Clear();
            map.MapType = MapType.Satellite;
            map.IsTrafficEnabled = false;
        }
        else if (mapStyle.SelectedItem.ToString() == "Widok BDOL")
        {
            // The layers of the view shown before are removed, as in the views above.
            map.TileLayers.Clear();
            // MapType.None hides the base map, so only the two forest tile layers are visible.
            map.MapType = MapType.None;
            map.IsTrafficEnabled = false;
            // The ArcGIS REST tile path takes the level, then the row (y), then the column (x);
            // both layers use 256-pixel tiles.
            var maintiles = TileLayer.FromTileUri((x, y, zoom) => new Uri($"https://mapserver.bdl.lasy.gov.pl/arcgis/rest/services/WMTS_BDL/MapServer/tile/{zoom}/{y}/{x}"), 256);
            var maintiles2 = TileLayer.FromTileUri((x, y, zoom) => new Uri($"https://mapserver.bdl.lasy.gov.pl/arcgis/rest/services/WMTS_BDL_Obwody_lowieckie/MapServer/tile/{zoom}/{y}/{x}"), 256);
            // Tiles with a higher ZIndex draw on top, so the hunting-district layer (2) lies over
            // the main forest layer (0).
            maintiles.ZIndex = 0;
            maintiles2.ZIndex = 2;
            map.TileLayers.Add(maintiles2);
            map.TileLayers.Add(maintiles);
        }
        else if (mapStyle.SelectedItem.ToString() == "Zanocuj w lesie")
        {
            map.TileLayers.Clear();
            // Terrain stays as the base, with the OpenStreetMap tiles (ZIndex 0) above it and the
            // geoportal layer (ZIndex 2) on top.
            map.MapType = MapType.Terrain;
            map.IsTrafficEnabled = false;
            var maintiles = TileLayer.FromTileUri((x, y, zoom) => new Uri($"https://mapy.geoportal.gov.pl/wss/service/WMTS/guest/wmts/G2_MOBILE_500/tile/{zoom}/{y}/{x}"), 256);
            maintiles.ZIndex = 2;
            // OpenStreetMap tile URLs take zoom, then x, then y, unlike the row-first ArcGIS paths
            // above.
            var backgroundTiles = TileLayer.FromTileUri((x, y, zoom) => new Uri($"https://tile.openstreetmap.org/{zoom}/{x}/{y}.png"), 256);
            backgroundTiles.ZIndex = 0;
            map.TileLayers.Add(backgroundTiles);
            map.TileLayers.Add(maintiles);
        }
        else
        {
            map.TileLayers.Clear();
            map.MapType = MapType.Street;
            // Traffic is turned on only in this default street view; every other branch switches
            // it off.
            map.IsTrafficEnabled = true;
        }
    }
}

/*
 * Manages photos for each item row and a map picker for the row's coordinates on an edit page. A
 * row's photo button adds a picked or captured image to zdjeciaZipod, under the number in the
 * button text, as a JPEG data URI. The image is shrunk when its width plus height exceed 4000. The
 * button then reveals the image/button pairs laid out after it. The map button stores itself in
 * sendbutt and opens a satellite map pinned at the row's coordinates, and map taps then write new
 * coordinates into that row's entries. The confirm toolbar item hides the map and restores the add
 * item.
 */
using Elmevo.Models;
using Elmevo.ViewModels;
using Maui.GoogleMaps;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Graphics;
using Application = Microsoft.Maui.Controls.Application;
using System.Threading.Tasks;
using Permissions = Microsoft.Maui.ApplicationModel.Permissions;
using Image = Microsoft.Maui.Controls.Image;
using MediaPicker = Microsoft.Maui.Media.MediaPicker;

namespace GardaNor;

public partial class Edycja : ContentPage
{
    /// <summary>
    /// Expects sender to be a Button in a StackLayout whose children run photo button, then
    /// image/remove-button pairs. Only views change here.
    /// </summary>
    private void RmButton_Clicked(object sender, EventArgs e)
    {
		// Each remove button sits directly after its thumbnail, so the preceding child is that
		// image; reordering the layout children would move the wrong views.
		int inx=((sender as Button).Parent as StackLayout).Children.IndexOf(sender as View)-1;
		// The button's command has removed this slot's photo from the row's list, so each later
		// thumbnail moves up one slot and the last one shown is emptied and hidden with its button:
		// slot i keeps showing photo i, as the photo button and the other commands expect.
		for (; ((sender as Button).Parent as StackLayout).Children[inx + 2] is Image next && next.IsVisible; inx += 2)
			(((sender as Button).Parent as StackLayout).Children[inx] as Image).Source = next.Source;
		(((sender as Button).Parent as StackLayout).Children[inx] as Image).Source = null;
		((((sender as Button).Parent as StackLayout).Children[inx] as VisualElement).IsVisible) = false;
		((((sender as Button).Parent as StackLayout).Children[inx + 1] as VisualElement).IsVisible) = false;
	}
    /// <summary>
    /// Routes another handler name to the same compaction; the button's position, not the handler,
    /// decides which slot is cleared.
    /// </summary>
    private void RmButton_Clicked2(object sender, EventArgs e)
    {
        RmButton_Clicked(sender, e);
    }
    private void RmButton_Clicked3(object sender, EventArgs e)
    {
        RmButton_Clicked(sender, e);
    }
    private async Task ZdjButton_Clicked(object sender, EventArgs e)
    {
        Button photoButton = sender as Button;
        // The row number is the text after the fixed label, e.g. "Dodaj zdjęcie - Id:4" gives 4;
        // any other text makes int.Parse throw.
        int number =int.Parse(photoButton.Text.Replace("Dodaj zdjęcie - Id:", ""));
        // Three photos per row is the cap, checked before any dialog opens.
        if (zdjeciaZipod[number].Count >= 3)
        {
            await Application.Current.MainPage.DisplayAlert("Alert", "Dodano maksymalną ilość zdjęć", "OK");
            return;
        }
        FileResult result = null;
        // Cancel or dismissing the sheet matches neither option, so nothing is added and control
        // falls through to the thumbnail loop.
        var wybor = await Application.Current.MainPage
            .DisplayActionSheet("Co chcesz zrobić?", "Anuluj", "", "Dodaj zdjęcie", "Zrób zdjęcie");
        string zdj = "";
        if (wybor == "Dodaj zdjęcie")
        {
            result = await MediaPicker.Default.PickPhotoAsync();
            if (result == null)
            {
                return;
            }
            
            var str = await result.OpenReadAsync();
            var imageBytes = str.ReadFully();
            // This unscaled data URI is the fallback: if decoding or scaling throws, the empty
            // catch leaves zdj as it is.
            zdj = "data:image/jpeg;base64," + str.ConvertToBase64();
            try
            {
                Bitmap bmp = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                // The sum of the sides is capped, not each side: 4000x3000 gives size 7000 and
                // scale 4000/7000 ≈ 0.571, so the image becomes 2286x1714, summing to 4000 with
                // its aspect ratio kept.
                float size = bmp.Width + bmp.Height, maxSize = 4000, scale = 1;
                if (size > maxSize)
                {
                    scale = maxSize / size;
                    var newBmp = Bitmap.CreateScaledBitmap(bmp, (Convert.ToInt32(bmp.Width * scale)),
                        (Convert.ToInt32(bmp.Height * scale)), false);
                    var ms = new MemoryStream();
                    // Quality 100 re-encodes at full JPEG quality; only the pixel count shrinks.
                    newBmp.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                    string base64Data = ms.ConvertToBase64();
                    zdj = "data:image/jpeg;base64," + base64Data;
                }
            }
            catch
            {

            }
            zdjeciaZipod[number].Add(zdj);
            var ilosc = DeviceInfo.Platform == DevicePlatform.Android
                    ? zdjeciaZipod[number].Count
                    : (zdjeciaZipod[number].Count + 1);
            await Application.Current.MainPage.DisplayAlert("Sukces", $"Dodano zdjęcie. Ilość zdjęć: {ilosc}", "OK");
        }
        else if (wybor == "Zrób zdjęcie")
        {
           // Capture is tried only where the device reports support; otherwise the user is told
           // and nothing changes.
           if (MediaPicker.Default.IsCaptureSupported)
                result = await MediaPicker.Default.CapturePhotoAsync();
            else
            {
                await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                return;
            }
            if (result == null)
            {
                return;
            }

            var str = await result.OpenReadAsync();
            var imageBytes = str.ReadFully();
            // Same fallback and size cap as the picked-photo branch.
            zdj = "data:image/jpeg;base64," + str.ConvertToBase64();
            try
            {
                Bitmap bmp = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                float size = bmp.Width + bmp.Height, maxSize = 4000, scale = 1;
                if (size > maxSize)
                {
                    scale = maxSize / size;
                    var newBmp = Bitmap.CreateScaledBitmap(bmp, (Convert.ToInt32(bmp.Width * scale)),
                        (Convert.ToInt32(bmp.Height * scale)), false);
                    var ms = new MemoryStream();
                    newBmp.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                    string base64Data = ms.ConvertToBase64();
                    zdj = "data:image/jpeg;base64," + base64Data;
                }
            }
            catch
            {

            }

            // Here the message comes before the add, so its count leaves out the new photo.
            await Application.Current.MainPage.DisplayAlert("Sukces",
                $"Dodano zdjęcie. Ilość zdjęć: {zdjeciaZipod[number].Count}", "OK");
            zdjeciaZipod[number].Add(zdj);
        }



        // Photo i uses the image at inx+2i-1 and its remove button at inx+2i, so two photos fill
        // inx+1 to inx+4.
        int inx = ((photoButton.Parent as StackLayout).Children.IndexOf(sender as View));
        for (int i = 1; i <= zdjeciaZipod[number].Count(); i++)
        {
            {
                Image thumbnail =(photoButton.Parent as StackLayout).Children[inx + (i * 2 - 1)] as Image;
                thumbnail.IsVisible = true;
                // Filled slots keep their source, and removals keep photos packed at the front, so
                // the empty slot reached is the last one, which gets the new zdj. On cancel, each
                // slot reached already has a source and only visibility is set again.
                if (thumbnail.Source == null)
                {
                    byte[] bytes = Convert.FromBase64String(zdj.Replace("data:image/jpeg;base64,", ""));
                    thumbnail.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
                }

                ((photoButton.Parent as StackLayout).Children[inx + (i * 2)] as Button).IsVisible =
                    true;
            }
        }
    }

    private async void BtnPickMap_Clicked(object sender, EventArgs e)
    {
        // Only children whose type is exactly StackLayout count. The last two in the button's
        // grandparent are latitude and longitude, each with its Entry as last child;
        // Map_MapClicked repeats this lookup from sendbutt.
        List<IView> views=(((sender as Button).Parent as StackLayout).Parent as StackLayout).Children.Where(y =>y.GetType() == typeof(StackLayout)).ToList();
        StackLayout latStack=views[views.Count-2]  as StackLayout;
        StackLayout lonStack = views[views.Count - 1] as StackLayout;
        // The map tap handler gets no reference to the row, so it finds this row's entries through
        // this field.
        sendbutt = sender as Button;
        // The permission result is not checked; the map opens either way.
        await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
        
        string latText = (latStack.Children[latStack.Children.Count - 1] as Entry).Text;
        string lonText = (lonStack.Children[lonStack.Children.Count - 1] as Entry).Text;

        if (!String.IsNullOrEmpty(latText) &&
        !String.IsNullOrEmpty(lonText))
        {
            try
            {
                // The comma becomes a dot and is parsed invariantly, so "52,22968" and "52.22968"
                // both read as 52.22968. A bad value throws before Clear, which leaves earlier
                // pins in place.
                double lat = double.Parse(latText.Replace(',', '.'), CultureInfo.InvariantCulture);
                double lon = double.Parse(lonText.Replace(',', '.'), CultureInfo.InvariantCulture);
                map.Pins.Clear();
                map.Pins.Add(new Maui.GoogleMaps.Pin
                {
                    Position = new Position(lat, lon), Label = $"lat:{lat:F5} lon:{lon:F5}"
                });
            }
            catch (Exception ex)
            {

            }
        }

        mapStyle.SelectedItem = "Widok satelitarny";
        map.MapType = MapType.Satellite;
        map.IsVisible = true;
        map1.IsVisible = true;
        await Add_ObjectsAsync();
        ToolbarItems.Clear();
        ToolbarItem item = new ToolbarItem();
        item.IconImageSource = ImageSource.FromFile("ok");
        item.Clicked += Zz_Clicked; 
        ToolbarItems.Add(item);
        // Removing before adding keeps a single subscription however often the map is opened.
        map.MapClicked -= Map_MapClicked;
        map.MapClicked += Map_MapClicked;

        ShowDetailedMapModel adres;
        // The camera is centered on the item's own coordinates where they read as numbers, otherwise
        // on the coordinates returned for the stored district and address, at that result's zoom.
        adres = await App.ApiService.GetDetailedMap(Preferences.Default.Get<string>("district", string.Empty), Preferences.Default.Get<string>("address", string.Empty));
        if (adres != null)
        {
            // The zoom string is parsed with the current culture, unlike the coordinates; tilt and
            // bearing are 0.
            await map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(
                new Position(double.TryParse(latText?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double camLat) ? camLat : double.Parse(adres.Lat, CultureInfo.InvariantCulture), double.TryParse(lonText?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double camLon) ? camLon : double.Parse(adres.Lon, CultureInfo.InvariantCulture)), double.Parse(adres.PowiekszenieMapy), 0, 0)));
        }
        sendbutt = sender as Button;
    }

    private void Zz_Clicked(object sender, EventArgs e)
    {
        // Hides both map views. Map_MapClicked stays subscribed, and the entries keep the last
        // tapped values.
        map.IsVisible = false;
        map1.IsVisible = false;
        ToolbarItems.Clear();
        ToolbarItem item = new ToolbarItem();
        item.IconImageSource = ImageSource.FromFile("add25");
        item.Clicked += Add_Clicked;
        ToolbarItems.Add(item);
    }
    private async void Map_MapClicked(object sender, MapClickedEventArgs e)
    {
        // Only one pin is kept, because the previous pin is cleared before the tapped point is
        // added.
        map.Pins.Clear();
        // Uses sendbutt from BtnPickMap_Clicked, so the row whose map button was pressed last
        // receives the values.
        List<IView> views = (((sendbutt as Button).Parent as StackLayout).Parent as StackLayout).Children.Where(y => y.GetType() == typeof(StackLayout)).ToList();
        StackLayout latStack = views[views.Count - 2] as StackLayout;
        StackLayout lonStack = views[views.Count - 1] as StackLayout;

        Entry latEntry = (latStack.Children[latStack.Children.Count - 1] as Entry);
        // F5 rounds to five decimals, e.g. 52.229676 becomes "52.22968". It uses the current
        // culture, so a comma may appear, and BtnPickMap_Clicked turns it back into a dot when
        // reading.
        latEntry.Text = e.Point.Latitude.ToString("F5");
        Entry lonEntry = (lonStack.Children[lonStack.Children.Count - 1] as Entry);
        lonEntry.Text = e.Point.Longitude.ToString("F5");
        map.Pins.Add(new Maui.GoogleMaps.Pin
        {
            Position = new Position(e.Point.Latitude, e.Point.Longitude), Label = $"lat:{e.Point.Latitude.ToString("F5")} lon:{e.Point.Longitude.ToString("F5")}"
        });
    }
}

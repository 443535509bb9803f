/*
 * Loads hunting-ground polygons for the selected district from the web API and draws them on the
 * map. It also fills latitude and longitude entry fields from the device's current position.
 * Add_ObjectsAsync posts the district to this.address and caches the raw reply in preferences
 * under "jsonPoints". It then turns each "polygon" item's overlay path into a map polygon, with an
 * optional number label centred on the polygon. BtnLastPosition_Clicked finds its target Entry
 * controls through the visual tree around the clicked button, so it depends on that layout.
 */
using System.Collections.Specialized;
using System.Net;
using System.Text;
using GeolocatorPlugin;
using Maui.GoogleMaps;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json.Linq;

namespace GardaNor;

public partial class Edycja : ContentPage {
	/// <summary>
	/// Does nothing when the device lacks internet access. Any network or parse failure is
	/// swallowed by the outer catch, and the map is left without polygons.
	/// </summary>
	private async Task Add_ObjectsAsync()
	{
		if( Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
		{
			using (WebClient wb = new WebClient())
			{
				var data = new NameValueCollection();
				data["method"] = "PokazMape";
				data["nr_obw"] = selected_district;
				try
				{
					var response = await wb.UploadValuesTaskAsync(this.address, "POST", data);
					string str_response = System.Text.Encoding.UTF8.GetString(response);
					// The raw reply is stored before parsing, so it is kept even when the status
					// is not OK or parsing fails.
					Preferences.Default.Set("jsonPoints", str_response);
					dynamic dyn_response = JObject.Parse(str_response);
					if(dyn_response.status == "OK")
					{
						foreach (var item in dyn_response.tab)
						{
							if (item.type == "polygon")
							{
								// An error while reading one item drops only that item, and the
								// loop moves on to the next one.
								try
								{
									string nr = item.nazwa_low;
									string name = item.name;
									// overlays holds a nested JSON string whose path is an array
									// of two-number pairs. Element 0 and element 1 of each pair
									// are passed to Position in that order.
									dynamic overlay = JObject.Parse((string)item.overlays);
									Polygon polygon_overlay = new Polygon();
									foreach (var obw in overlay.path)
									{
										double Longitude = obw[0];
										double Latitude = obw[1];
										polygon_overlay.Positions.Add(new Position(Longitude, Latitude));
									}
									polygon_overlay.IsClickable = false;
									polygon_overlay.StrokeColor = Color.FromRgba(255, 255, 000, 153);
									polygon_overlay.StrokeWidth = 3;
									polygon_overlay.FillColor = Color.FromRgba(204, 255, 204, 77);
									polygon_overlay.Tag = nr + " : " + name;
									polygon_overlay.ZIndex = 1000;

									if(App.ShouldShowHuntingGroundNumber)
									{
										// The centre is the plain mean of the vertices. For
										// example, (50.0,20.0), (50.2,20.0) and (50.1,20.3) give
										// (50.1,20.1), and the label overlay then spans ±0.002
										// degrees around that point.
										double avgLon = 0, avgLat = 0, count = 0;
										foreach (var pos in polygon_overlay.Positions)
										{
											avgLon += pos.Longitude;
											avgLat += pos.Latitude;
											count++;
										}

										var centerLon = avgLon / count;
										var centerLat = avgLat / count;

										var groundOverlay = new GroundOverlay
										{
											IsVisible = true,
											Transparency = 0,
											Bounds = new Bounds(new Position(centerLat - 0.002, centerLon - 0.002), new Position(centerLat + 0.002, centerLon + 0.002)),
											Icon = BitmapDescriptorFactory.FromView(() =>
											{
												Frame textFrame = new Frame
												{
													WidthRequest = 40,
													HeightRequest = 20,
													HorizontalOptions = LayoutOptions.Center,
													VerticalOptions = LayoutOptions.Center,
													Padding = 1,
													CornerRadius = 0,
													BackgroundColor = Colors.Transparent,
													BorderColor = Colors.Transparent
												};

												// The label shows item.nr_low, drawn at size 12 on
												// Android and 6 on other platforms.
												textFrame.Content = new Label
												{
													Text = item.nr_low,
													FontSize = (Microsoft.Maui.Devices.DeviceInfo.Platform == DevicePlatform.Android) ? 12 : 6,
													TextColor = App.HuntingGroundNumberColor
												};

												return textFrame;
											}),
											ZIndex = 1003,

											Tag = item.nr_low
										};
										map.GroundOverlays.Add(groundOverlay);
									}

									// A polygon that the map rejects is skipped with continue, but
									// the label overlay added above stays on the map.
									try
									{
										map.Polygons.Add(polygon_overlay);
									}
									catch
									{
										continue;
									}
								}
								catch
								{

								}

							}
						}
					}
					else
					{
						await DisplayAlert("Edycja", "Niepowodzenie autoryzacji lub błąd API", "OK");
					}

				}
				catch
				{ }
			}

		}	
	}

	/// <summary>
	/// Checks that geolocation is on, then asks for when-in-use permission, then reads a position.
	/// It stops with an alert at the first step that fails.
	/// </summary>
	private async void BtnLastPosition_Clicked(object sender, EventArgs e)
	{
		if (!locator.IsGeolocationEnabled)
		{
			await DisplayAlert("Lokalizacja", "Włącz lokalizację aby skorzystać z tej funkcji", "OK");
			return;
		}

		var buttonRow = (sender as Button).Parent as StackLayout;
		var container = buttonRow.Parent as StackLayout;
		// The last two StackLayout siblings of the button's row are taken as the latitude and
		// longitude rows. The last child of each is expected to be an Entry.
		var stacks = container.Children.Where(y => y.GetType() == typeof(StackLayout)).ToList();

		StackLayout latStack = stacks[stacks.Count-2] as StackLayout;
		StackLayout lonStack = stacks[stacks.Count - 1] as StackLayout;

		var permission_status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();

		if (permission_status != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
		{
			await DisplayAlert("Lokalizacja", "Nie przyznano uprawnień do lokalizacji", "OK");
			return;
		}

		try
		{
			// Both the timeout and the token allow ten seconds. A cancellation or plugin error
			// lands in the catch, and its message is shown to the user.
			var ct = new CancellationTokenSource(TimeSpan.FromSeconds(10));
			var loc = await locator.GetPositionAsync(
				timeout: TimeSpan.FromSeconds(10),
				cancelToken: ct.Token,
				includeHeading: false
			);


			// F5 writes five decimals in the current culture's number format, so 50.123456 becomes
			// 50.12346.
			if (loc == null)
			{
				await DisplayAlert("Lokalizacja", "Nie można pobrać lokalizacji!", "OK");
				return;
			}

			(latStack.Children[latStack.Children.Count - 1] as Entry).Text = loc.Latitude.ToString("F5");
			(lonStack.Children[lonStack.Children.Count - 1] as Entry).Text = loc.Longitude.ToString("F5");

		}
		catch (Exception ex)
		{
			await DisplayAlert("Lokalizacja", "Nie można pobrać lokalizacji: " + ex.Message, "OK");
			return;
		}
	}
}

/*
 * Builds one editable harvest row per call and appends it, inside a frame, to the animals
 * container. Each control is also appended to a per-row list (_type, _count, _weight, _destination
 * and others), so the same index i picks every control of row i, and count, incremented last, is
 * that index. The species picker's SelectedIndexChanged handler walks all rows and, per species,
 * locks either count or weight and shows or hides the boar-only controls. The sections for shot
 * numbers, boar details and photo buttons appear only when the matching Settings flags are on, and
 * all colours follow theme, where only "light" counts as the light case.
 */
using Elmevo.db;
using Constants = Elmevo.Constants;

namespace GardaNor;

	public partial class Edycja
	{
		/// <summary>
		/// With count at 0, the first row gets StyleId suffix 1 (e.g. "count1", "animal1") and
		/// AutomationId "0", so StyleId is 1-based while AutomationId is the 0-based index into the
		/// per-row lists.
		/// </summary>
		private async void New_Animal()
		{
			animals.IsVisible = true;

			#region Frame
			Frame f = new Frame
			{
				WidthRequest = 302,
				ZIndex = 99
			};
			#endregion

			#region StackLayouts
			StackLayout sl = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 300,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20, 0, 20, 0)
			};
			StackLayout sl1 = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 300,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(20, 0, 20, 0)
			};
			StackLayout sl2 = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 300,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(20, 0, 20, 0)
			};
			#endregion

			#region Labels
			Label numberLabel = new Label
			{
				Margin = new Thickness(-10, -10, 0, 0),
				WidthRequest = 20,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Colors.Black
			};
			#endregion

			#region Entries
			Entry animCount = new Entry
			{
				WidthRequest = 65,
				Keyboard = Keyboard.Numeric,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Placeholder = "Ilość",
				FontSize = 16,
				StyleId = "count" + (count + 1),
				AutomationId = "" + count
			};
			// Only the dark theme gets a placeholder colour here; the Background block below sets
			// it again for both themes.
			if (theme != "light")
			{
				animCount.PlaceholderColor = Colors.White;
			}
			#endregion
			// Appended before the species picker is added to _type, so _count and _type grow
			// together and share the row index.
			_count.Add(animCount);

			#region Picker type
			Picker anim = new Picker
			{
				WidthRequest = 200,
				StyleId = "animal" + (count + 1),
				AutomationId = "" + count,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Title = "Gatunek",
				FontSize = 16,
				ItemDisplayBinding = new Binding("Name"),
				Margin = new Thickness(0, 0, 0, 0)
			};
			if (theme != "light")
			{
				anim.TextColor = Colors.White;
				anim.TitleColor = Colors.White;
			}
			else
			{
				anim.TextColor = Colors.Black;
				anim.TitleColor = Colors.Black;
			}
			_type.Add(anim);
			// Every row's picker shares the same _animals collection, and ItemDisplayBinding shows
			// each item's Name.
			anim.ItemsSource = _animals;
			// In the dark theme the title turns black while the picker has focus; there is no
			// Unfocused handler, and the selection handler turns it back to white.
			anim.Focused += (a, b) => { if (theme != "light") { anim.TitleColor = Colors.Black; } };
			#endregion

			anim.SelectedIndexChanged += (sender, args) =>
			{
				if (theme != "light")
				{
					anim.TitleColor = Colors.White;
				}

				// Re-evaluates every row, not just the sender, so all rows stay consistent after
				// any selection. Example: a species not in _bigAnimals makes weight read-only with
				// "1", makes count editable and sets destination to index 1 ("Użytek własny"); a
				// big animal instead fixes count at "1" and frees weight.
				for (int i = 0; i <= _type.Count - 1; i++)
				{
					// A row with no selection has a null SelectedItem, so the Name access throws
					// and the empty catch skips that row. The weight and count updates come first,
					// so they still apply when a later list, such as _infoDziki with the boar
					// options off, has no entry for i.
					try
					{
						if (!_bigAnimals.Contains((_type[i].SelectedItem as Animals).Name))
						{
							_weight[i].IsReadOnly = true;
							_weight[i].Text = "1";
							_count[i].IsReadOnly = false;
							_destination[i].SelectedIndex = 1;
							OnPropertyChanged("New_Animal");
						}
						else
						{
							_count[i].IsReadOnly = true;
							_count[i].Text = "1";
							_weight[i].IsReadOnly = false;
						}
						// These boar controls are shown only for the species named "Dzik" and are
						// hidden again when another species is chosen.
						_infoDziki[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						_placeEntry[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						_plec[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						// btnZipod is filled only when SendZipod is on, so it is indexed only
						// under the same flag.
						if (Constants.Settings.SendZipod)
						{
							btnZipod[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						}
						_latEntry[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						_latStack[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						_lonStack[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						_wiek[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						_btns1[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
						_btns2[i].IsVisible = (_type[i].SelectedItem as Animals).Name == "Dzik";
					}
					catch { }
				}
			};
			#region animCount
			// Finds its own row through AutomationId, the 0-based row index, and for a big-animal
			// species forces the count back to "1". Example: entering "3" for a big animal resets
			// it to "1", highlights it and shows the alert, while entering "1" shows nothing.
			animCount.Unfocused += async (a, b) =>
			{
				foreach (var bigAnimal in _bigAnimals)
				{
					try
					{
						// With no species chosen, SelectedIndex is -1, so the indexer throws and
						// the catch leaves the count as typed.
						if (_type[int.Parse(animCount.AutomationId)].Items[_type[int.Parse(animCount.AutomationId)].SelectedIndex] == bigAnimal)
						{
							if (animCount.Text != "1")
							{
								animCount.Text = "1";
								animCount.TextColor = Colors.Lime;
								// The highlight stays until the alert is closed, then the theme's text
								// colour returns.
								await DisplayAlert(bigAnimal, "Maksymalna ilość dla zwierzyny grubej to 1.", "OK");
								animCount.TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
							}
						}
					}
					catch { }
				}
			};
			#endregion

			#region Picker destination
			Picker destination = new Picker
			{
				WidthRequest = 130,
				FontSize = 16,
				StyleId = "animal" + (count + 1),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Title = "Przeznaczenie",
				ItemDisplayBinding = new Binding("Name"),
				Margin = new Thickness(0, 0, 0, 0)
			};
			// Items are added in a fixed order; the selection handler relies on index 1 being
			// "Użytek własny".
			_destination.Add(destination);
			destination.Items.Add("Punkt skupu");
			destination.Items.Add("Użytek własny");
			destination.Items.Add("Na Koło");
			if (theme != "light")
			{
				destination.TextColor = Colors.White;
				destination.TitleColor = Colors.White;
			}
			else
			{
				destination.TextColor = Colors.Black;
				destination.TitleColor = Colors.Black;
			}

			destination.Focused += (a, b) => { if (theme != "light") { destination.TitleColor = Colors.Black; } };
			// Unlike the species picker, this picker restores its own title colour on unfocus.
			destination.Unfocused += (a, b) => { if (theme != "light") { destination.TitleColor = Colors.White; } };
			#endregion

			#region Entry Marker
			Entry mark = new Entry
			{
				WidthRequest = 70,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Placeholder = "Nr. zn.",
				FontSize = 16,
				StyleId = "marker" + (count + 1)
			};
			if (theme != "light")
			{
				mark.PlaceholderColor = Colors.White;
			}
			_marker.Add(mark);
			#endregion

			#region Entry Weight
			Entry weight = new Entry
			{
				WidthRequest = 60,
				Keyboard = Keyboard.Numeric,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Placeholder = "Waga",
				FontSize = 16,
				StyleId = "weight" + (count + 1)
			};
			if (theme != "light")
			{
				weight.PlaceholderColor = Colors.White;
			}
			_weight.Add(weight);
			#endregion

			#region Background
			// These assignments run after construction and override the earlier per-control theme
			// colours; for text the result is the same.
			f.BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040");
			sl.BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040");
			sl1.BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040");
			sl2.BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040");
			anim.BackgroundColor = theme.Equals("light") ? Colors.White : Color.FromArgb("#414040");
			animCount.BackgroundColor = theme.Equals("light") ? Colors.White : Color.FromArgb("#414040");
			destination.BackgroundColor = theme.Equals("light") ? Colors.White : Color.FromArgb("#414040");
			mark.BackgroundColor = theme.Equals("light") ? Colors.White : Color.FromArgb("#414040");
			weight.BackgroundColor = theme.Equals("light") ? Colors.White : Color.FromArgb("#414040");

			numberLabel.TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
			anim.TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
			animCount.TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
			animCount.PlaceholderColor = theme.Equals("light") ? Colors.Black : Colors.White;
			destination.TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
			mark.TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
			weight.TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
			#endregion

			#region Creating layout
			// sl1 holds species and count, sl2 holds destination, tag number and weight, and sl
			// stacks the number label, both rows and the sections added below.
			sl1.Children.Add(anim);
			sl1.Children.Add(animCount);

			sl2.Children.Add(destination);
			sl2.Children.Add(mark);
			sl2.Children.Add(weight);

			sl.Children.Add(numberLabel);
			sl.Children.Add(sl1);
			sl.Children.Add(sl2);
			#endregion

			// The caption mentions the shot number only when OdstrzałyJednoznaczne is "1", which
			// matches the picker added below under the same condition.
			Label pozyskanieBlokadaDataLabel = new Label
			{
				BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"),
				TextColor = theme.Equals("light") ? Colors.Black : Colors.White,
				FontSize = 16,
				Text = Constants.Settings.OdstrzałyJednoznaczne == "1" ? "Nr odst. i data/godz. pozyskania" : "Data i godzina pozyskania"
			};
			sl.Children.Add(pozyskanieBlokadaDataLabel);

			#region Date and time
			// The date defaults to the data_end picker's date and the time to the current time of
			// day. The pozyskanieDate and pozyskanieTime fields are reassigned on each call and so
			// refer to the last row, while _datePickers and _timePickers keep one per row.
			pozyskanieDate = new DatePicker { Date = data_end.Date, BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"), TextColor = theme.Equals("light") ? Colors.Black : Colors.White, FontSize = 16, Format = "yyyy-MM-dd" };
			_datePickers.Add(pozyskanieDate);
			pozyskanieTime = new TimePicker { BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"), TextColor = theme.Equals("light") ? Colors.Black : Colors.White, FontSize = 16, Time = DateTime.Now.TimeOfDay };
			_timePickers.Add(pozyskanieTime);
			StackLayout dateTimeRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};
			dateTimeRow.Children.Add(pozyskanieDate);
			dateTimeRow.Children.Add(pozyskanieTime);
			#endregion

			#region Odstrzały jednoznaczne
			// _nrOdstrz grows only when this setting is "1", so it follows the row index only
			// under that setting.
			if (Constants.Settings.OdstrzałyJednoznaczne == "1")
			{
				Picker nrOdstrzPicker = new Picker
				{
					WidthRequest = 130,
					StyleId = "animal" + (count + 1),
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Title = "Nr odstrzału",
					FontSize = 16,
					TextColor = theme.Equals("light") ? Colors.Black : Colors.White,
					BackgroundColor = theme.Equals("light") ? Colors.White : Color.FromArgb("#414040"),
					Margin = new Thickness(0, 0, 0, 0)
				};
				foreach (string nr in nrOdstrzalu)
				{
					nrOdstrzPicker.Items.Add(nr);
				}
				// A single number is preselected; a comma-separated value such as "12,13" leaves
				// the picker without a selection.
				if (!_nrOdstrzEwid.Contains(',')) { nrOdstrzPicker.SelectedItem = _nrOdstrzEwid; }
				_nrOdstrz.Add(nrOdstrzPicker);
				sl.Children.Add(nrOdstrzPicker);
			}
			#endregion

			sl.Children.Add(dateTimeRow);

			#region Dodatkowe informacje o dzikach
			// All boar controls start hidden, and the species selection handler shows them when
			// "Dzik" is chosen.
			if (Constants.Settings.DodatkoweInfoDziki)
			{
				#region Dziki
				StackLayout positionButtonsRow = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Center
				};

				Label pozyskanieWiekLabel = new Label
				{
					BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"),
					TextColor = theme.Equals("light") ? Colors.Black : Colors.White,
					Text = "Płeć i wiek dzika (w mies.)",
					FontSize = 16,
					IsVisible = false
				};
				_infoDziki.Add(pozyskanieWiekLabel);

				// Like the date and time pickers, the pozyskanieMiejsce, pozyskanieWiek and
				// pozyskaniePlec fields are overwritten per row, while the per-row lists keep
				// every instance.
				pozyskanieMiejsce = new Entry { BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"), TextColor = theme.Equals("light") ? Colors.Black : Colors.White, Placeholder = "Miejsce pozyskania", FontSize = 16, PlaceholderColor = theme.Equals("light") ? Colors.Black : Colors.White, IsVisible = false };
				_placeEntry.Add(pozyskanieMiejsce);
				pozyskanieWiek = new Entry { WidthRequest = 110, BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"), TextColor = theme.Equals("light") ? Colors.Black : Colors.White, Placeholder = "Wiek w mies.", StyleId = "wiek" + (count + 1), FontSize = 16, Keyboard = Keyboard.Numeric, PlaceholderColor = theme.Equals("light") ? Colors.Black : Colors.White, IsVisible = false };
				_wiek.Add(pozyskanieWiek);
				pozyskaniePlec = new Picker { WidthRequest = 110, Title = "Płeć dzika", StyleId = "plec" + (count + 1), FontSize = 16, TitleColor = theme.Equals("light") ? Colors.Black : Colors.White, TextColor = theme.Equals("light") ? Colors.Black : Colors.White, BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"), ItemsSource = new List<string> { "Samiec", "Samica" }, IsVisible = false };
				pozyskaniePlec.Focused += (a, b) => { pozyskaniePlec.TitleColor = theme.Equals("light") ? Colors.Black : Colors.White; };
				pozyskaniePlec.Unfocused += (a, b) => { pozyskaniePlec.TitleColor = theme.Equals("light") ? Colors.Black : Colors.White; };
				_plec.Add(pozyskaniePlec);
				#endregion
				// The colour reflects whether geolocation was enabled when this row was built;
				// nothing here updates it later.
				Button lastPos = new Button { Text = "z GPS", BackgroundColor = locator.IsGeolocationEnabled ? Colors.GreenYellow : Colors.LightGray, CornerRadius = 10, TextColor = Colors.Black, FontSize = 16, IsVisible = false };
				lastPos.Clicked += BtnLastPosition_Clicked;
				_btns1.Add(lastPos);

				Button from_map = new Button { Text = "z mapy", BackgroundColor = Colors.GreenYellow, CornerRadius = 10, TextColor = Colors.Black, FontSize = 16, IsVisible = false };
				from_map.Clicked += BtnPickMap_Clicked;
				_btns2.Add(from_map);

				#region Deer Position Determination
				positionButtonsRow.Children.Add(lastPos);
				positionButtonsRow.Children.Add(from_map);
				StackLayout llat = new StackLayout
				{
					IsVisible = false,
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Center
				};

				Label lat = new Label
				{
					BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"),
					TextColor = theme.Equals("light") ? Colors.Black : Colors.White,
					FontSize = 16,
					Text = "Lat: ",
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				Entry lat_entry = new Entry
				{
					BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"),
					TextColor = theme.Equals("light") ? Colors.Black : Colors.White,
					FontSize = 16,
					Placeholder = "0.00000",
					PlaceholderColor = theme.Equals("light") ? Colors.Gray : Colors.LightGray,
					Keyboard = Keyboard.Numeric,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 150
				};

				// Marks the latitude red when it is not a number or lies outside -90..90, and a
				// comma is accepted as the decimal separator. Example: "52,4" parses as 52.4 and
				// keeps the theme colour, "95" and "abc" turn red, and clearing the entry restores
				// the colour.
				lat_entry.TextChanged += (s, e) => {
					if (!string.IsNullOrEmpty(e.NewTextValue)) //Sprawdzanie wartości lat (wartość liczbowa i nie więcej niż > | < |90|)
					{
						if (double.TryParse(e.NewTextValue.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double a))
						{
							if (a < -90 || a > 90) ((Entry)s).TextColor = Colors.Red;
							else ((Entry)s).TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
						}
						else ((Entry)s).TextColor = Colors.Red;
					}
					else ((Entry)s).TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
				};

				llat.Children.Add(lat);
				llat.Children.Add(lat_entry);
				// _latEntry holds each row's latitude entry. It is the list the
				// selection handler toggles.
				_latEntry.Add(lat_entry);
				_latStack.Add(llat);

				StackLayout llon = new StackLayout
				{
					IsVisible = false,
					Orientation = StackOrientation.Horizontal
				};

				Label lon = new Label
				{
					BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"),
					TextColor = theme.Equals("light") ? Colors.Black : Colors.White,
					FontSize = 16,
					Text = "Lon: "
				};
				Entry lon_entry = new Entry
				{
					BackgroundColor = theme.Equals("light") ? Color.FromArgb("#ffffff") : Color.FromArgb("#414040"),
					TextColor = theme.Equals("light") ? Colors.Black : Colors.White,
					FontSize = 16,
					Placeholder = "0.00000",
					PlaceholderColor = theme.Equals("light") ? Colors.Gray : Colors.LightGray,
					Keyboard = Keyboard.Numeric,
					HorizontalTextAlignment = TextAlignment.Start,
					WidthRequest = 150
				};

				// Same check as for latitude but with the range -180..180, so "-181" turns red and
				// "21,0" stays in the theme colour.
				lon_entry.TextChanged += (s, e) => {
					if (!string.IsNullOrEmpty(e.NewTextValue)) //Sprawdzanie wartości lon (wartość liczbowa i nie więcej niż > | < |180|)
					{
						if (double.TryParse(e.NewTextValue.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double a))
						{
							if (a < -180 || a > 180) ((Entry)s).TextColor = Colors.Red;
							else ((Entry)s).TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
						}
						else ((Entry)s).TextColor = Colors.Red;
					}
					else ((Entry)s).TextColor = theme.Equals("light") ? Colors.Black : Colors.White;
				};

				// _lonEntry is filled here but not toggled by the selection handler. Visibility
				// follows the _lonStack container instead.
				_lonEntry.Add(lon_entry);

				llon.Children.Add(lon);
				llon.Children.Add(lon_entry);
				_lonStack.Add(llon);
				#endregion

				sl.Children.Add(pozyskanieMiejsce);
				sl.Children.Add(pozyskanieWiekLabel);

				#region Plec and wiek
				StackLayout sexAgeRow = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				sexAgeRow.Children.Add(pozyskaniePlec);
				sexAgeRow.Children.Add(pozyskanieWiek);
				#endregion
				#region Zipod
				if (Constants.Settings.SendZipod)
				{
					// zdjeciaZipod.Count is read before this row's list is added, so the Id shown
					// equals the index of the list appended below. Example: with two rows' lists
					// present, the button reads "Id:2" and the new list lands at index 2.
					Button addPhotoBtn = new Button { Text = $"Dodaj zdjęcie - Id:{zdjeciaZipod.Count}", BackgroundColor = Colors.GreenYellow, CornerRadius = 10, TextColor = Colors.Black, FontSize = 16, IsVisible = false };
					addPhotoBtn.Clicked += async (sender, args) => await ZdjButton_Clicked(sender, args);
					btnZipod.Add(addPhotoBtn);

					// Each delete button carries the same row index as its CommandParameter and
					// removes the photo at position 0, 1 or 2 of that row's list; RemoveAt throws
					// when the list holds fewer photos.
					Button deletePhotoBtn = new Button { Text = "Usuń zdjęcie", BackgroundColor = Colors.GreenYellow, CornerRadius = 10, TextColor = Colors.Black, FontSize = 16, IsVisible = false, Command = new Command(obj => { int idPhoto = (int)obj; zdjeciaZipod[idPhoto].RemoveAt(0); }), CommandParameter = zdjeciaZipod.Count() };
					Button deletePhotoBtn2 = new Button { Text = "Usuń zdjęcie", BackgroundColor = Colors.GreenYellow, CornerRadius = 10, TextColor = Colors.Black, FontSize = 16, IsVisible = false, Command = new Command(obj => { int idPhoto = (int)obj; zdjeciaZipod[idPhoto].RemoveAt(1); }), CommandParameter = zdjeciaZipod.Count() };
					Button deletePhotoBtn3 = new Button { Text = "Usuń zdjęcie", BackgroundColor = Colors.GreenYellow, CornerRadius = 10, TextColor = Colors.Black, FontSize = 16, IsVisible = false, Command = new Command(obj => { int idPhoto = (int)obj; zdjeciaZipod[idPhoto].RemoveAt(2); }), CommandParameter = zdjeciaZipod.Count() };

					deletePhotoBtn.Clicked += RmButton_Clicked;
					deletePhotoBtn2.Clicked += RmButton_Clicked2;
					deletePhotoBtn3.Clicked += RmButton_Clicked3;

					// Must come after the buttons capture Count, which keeps one photo list per
					// row in creation order.
					zdjeciaZipod.Add(new List<string>());

					// The children go in the order add button, image, delete, image, delete,
					// image, delete, so each delete button follows a hidden image placeholder.
					sl.Children.Add(addPhotoBtn);
					sl.Children.Add(new Image { IsVisible = false, HeightRequest = 50 });
					sl.Children.Add(deletePhotoBtn);
					sl.Children.Add(new Image { IsVisible = false, WidthRequest = 50, HeightRequest = 50 });
					sl.Children.Add(deletePhotoBtn2);
					sl.Children.Add(new Image { IsVisible = false, WidthRequest = 50, HeightRequest = 50 });
					sl.Children.Add(deletePhotoBtn3);
				}
				#endregion
				sl.Children.Add(sexAgeRow);
				sl.Children.Add(positionButtonsRow);
				sl.Children.Add(llat);
				sl.Children.Add(llon);
			}
			#endregion

			// count is incremented only after the row is attached, so every index and StyleId
			// above used the value for this row.
			f.Content = sl;
			animals.Children.Add(f);
			count++;
		}
	}

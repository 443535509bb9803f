/*
 * Validates and saves a hunt-result form, and also handles adding animal rows, the shot counter,
 * and turning sex and age-in-months into text. Save_Clicked goes through the per-row control lists
 * by index, so row i of _type, _destination, _nrOdstrz, _count, _marker, _weight and the date and
 * time pickers describe one animal. It paints invalid fields red and sets flags. It then shows one
 * alert for the first failing check, or calls SaveHuntResult when every check passes.
 * Finish_Clicked uses the same path and sets finishClicked around the call.
 */
using System;
using Elmevo.Constants;
using Elmevo;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GardaNor;



public partial class Edycja : ContentPage
{
    /// <summary>
    /// Lower bound for every harvest date and time checked in Save_Clicked; a harvest earlier than
    /// this marks its row's pickers red.
    /// </summary>
    public DateTime StartDate { get; set; }

    private void Add_Clicked(object sender, EventArgs e)
    {
        // A new row is added only while the counter is at most 6. After that, each press removes
        // the first toolbar item instead. The counter still grows on every press, so the removal
        // is attempted on each later press.
        if (animals_count <= 6)
        {
            New_Animal();
        }
        else
        {
            this.ToolbarItems.RemoveAt(0);
        }

        animals_count++;
    }

    private void Finish_Clicked(object sender, EventArgs e)
    {
        // The overlay is shown here as well as inside Save_Clicked, so it appears at once on the
        // finish path.
        Spinner.IsVisible = true;
        OverlayShadow.IsVisible = true;
        // This flag makes Save_Clicked save a valid form through SaveHuntResult(true), so the
        // finish path saves only when the checks pass.
        finishClicked = true;
        
        // Save_Clicked is async void and is not awaited. Its checks run before its first await, so
        // the flag is read before it is cleared for a later plain save.
        Save_Clicked(sender, e);
        finishClicked = false;
    }

 
    /// <summary>
    /// Each check sets a flag, and the alerts below are tested in a fixed order, so only the first
    /// failing check is reported. The spinner is hidden on each error branch but not before
    /// SaveHuntResult.
    /// </summary>
    private async void Save_Clicked(object sender, EventArgs e)
    {
        Spinner.IsVisible = true;
        OverlayShadow.IsVisible = true;

        // suma zwierzyny grubej
        int suma = 0;
        int shoots_value = 0;


        bool no_count = false;
        bool no_destination = false;
        bool no_anon_number = false;
        bool no_weight = false;

        #region Validation

        //walidacja przeznaczenia tuszy
        try
        {
            // A row is checked only when its type picker has a non-empty selected item. With
            // SelectedIndex -1 the Items indexer throws, the inner catch swallows it, and that row
            // is skipped entirely.
            for (int i = 0; i <= _type.Count - 1; i++)
            {
                try
                {

                    if (!String.IsNullOrEmpty(_type[i].Items[_type[i].SelectedIndex])) 
                    {

                        if (_destination[i].SelectedIndex < 0)
                        {
                            _destination[i].BackgroundColor = Colors.Red;
                            no_destination = true;

                        }
                        else
                        {
                            // Valid fields are reset to the theme background (white for "light",
                            // #3f3f3f otherwise), so red marks from an earlier failed save are
                            // cleared.
                            if (theme.Equals("light"))
                            {
                                _destination[i].BackgroundColor = Colors.White;
                            }
                            else
                            {
                                _destination[i].BackgroundColor = Color.FromArgb("#3f3f3f");
                            }
                        }

                        // When this setting is "1", an unselected shot-number picker also counts
                        // as a missing destination. The separate SelectedItem check below sets
                        // no_anon_number, and that flag's alert comes first.
                        if (Elmevo.Constants.Settings.OdstrzałyJednoznaczne == "1")
                        {
                            if (_nrOdstrz[i].SelectedIndex < 0)
                            {
                                _nrOdstrz[i].BackgroundColor = Colors.Red;
                                no_destination = true;

                            }
                            else
                            {
                                if (theme.Equals("light"))
                                {
                                    _nrOdstrz[i].BackgroundColor = Colors.White;
                                }
                                else
                                {
                                    _nrOdstrz[i].BackgroundColor = Color.FromArgb("#3f3f3f");
                                }
                            }
                        }


                        if (String.IsNullOrEmpty(_count[i].Text))
                        {

                            _count[i].BackgroundColor = Colors.Red;
                            no_count = true;

                        }
                        else
                        {
                            if (theme.Equals("light"))
                            {
                                _count[i].BackgroundColor = Colors.White;
                            }
                            else
                            {
                                _count[i].BackgroundColor = Color.FromArgb("#3f3f3f");
                            }
                        }

                        // The marker field is never invalid here; it is only repainted to the
                        // theme background.
                        if (theme.Equals("light"))
                        {
                            _marker[i].BackgroundColor = Colors.White;
                        }
                        else
                        {
                            _marker[i].BackgroundColor = Color.FromArgb("#3f3f3f");
                        }

                        if (String.IsNullOrEmpty(_weight[i].Text))
                        {

                            _weight[i].BackgroundColor = Colors.Red;
                            no_weight = true;

                        }
                        else
                        {
                            if (theme.Equals("light"))
                            {
                                _weight[i].BackgroundColor = Colors.White;
                            }
                            else
                            {
                                _weight[i].BackgroundColor = Color.FromArgb("#3f3f3f");
                            }
                        }

                        // This check runs whatever the setting is, so every checked row needs a
                        // selected shot number.
                        if (_nrOdstrz[i].SelectedItem == null)
                        {
                            _nrOdstrz[i].BackgroundColor = Colors.Red;
                            no_anon_number = true;
                        }
                        else
                        {
                            if (theme.Equals("light"))
                            {
                                _nrOdstrz[i].BackgroundColor = Colors.White;
                            }
                            else
                            {
                                _nrOdstrz[i].BackgroundColor = Color.FromArgb("#3f3f3f");
                            }
                        }

                        

                    }
                }
                catch
                { }
            }
        }
        catch { }

        //walidacja ilości zestrzelonej zwierzyny grubej

        

        try
        {
            // The sum covers only types listed in _bigAnimals, and "Sarna Koźle" is left out. For
            // example, rows of big game with counts 2 and 1 give suma 3. A row whose count text
            // fails int.Parse adds nothing, because the per-row catch skips it.
            for (int i = 0; i <= _type.Count - 1; i++)
            {
                try
                {

                    if (_type[i].Items[_type[i].SelectedIndex].ToString() != String.Empty)
                    {
                        if (_bigAnimals.Contains(_type[i].Items[_type[i].SelectedIndex].ToString()) && _type[i].Items[_type[i].SelectedIndex].ToString()!= "Sarna Koźle")
                        {
                            suma += (int.Parse(_count[i].Text));

                        }

                    }
                }
                catch { }
            }
        }
        catch { }

        bool czyWszystkieDatyOk = true;


        for (int i = 0; i <= _datePickers.Count - 1; i++)
        {
            #region Walikacja dat
            // The harvest moment is the picked date plus the time's hours, minutes and seconds. It
            // must lie between StartDate and the end moment, both ends inclusive.
            TimeSpan harvestTime = _timePickers[i].Time.Value;

            DateTime harvestDate = _datePickers[i].Date.Value;

            harvestDate = harvestDate.AddHours(harvestTime.Hours);
            harvestDate = harvestDate.AddMinutes(harvestTime.Minutes);
            harvestDate = harvestDate.AddSeconds(harvestTime.Seconds);

            // The end moment adds only hours and minutes from Hours2. A harvest at 18:00:30
            // against an end of 18:00 therefore falls outside the range.
            DateTime endDate = data_end.Date.Value;
            endDate = endDate.AddHours(Hours2.Time.Value.Hours);
            endDate = endDate.AddMinutes(Hours2.Time.Value.Minutes);

            // czy wszystkie daty są poprawne
            if (harvestDate.Ticks < this.StartDate.Ticks || harvestDate.Ticks > endDate.Ticks)
            {
                // Pickers are only ever set to red in this loop, never reset, so a row fixed after
                // a failed save stays red.
                _timePickers[i].BackgroundColor = Colors.Red;
                _datePickers[i].BackgroundColor = Colors.Red;


                czyWszystkieDatyOk = false;
            }
            #endregion
        }

        try
        {
            // Empty or non-numeric shot text counts as 0. With any counted big game present, the
            // check below then fails.
            shoots_value = int.Parse(shoots.Text);
        }

        catch
        {
            shoots_value = 0;
        }

        #endregion validation
        #region Some messages
        // An error is raised only when the big-game total is strictly greater than the shots. For
        // example, 3 animals with 3 shots passes, but 3 animals with 2 shots fails.
        if (suma > shoots_value)
        {
            OverlayShadow.IsVisible = false;
            Spinner.IsVisible = false;

            await DisplayAlert("Błąd!", "Ilość strzałów nie może być mniejsza od liczby upolowanej zwierzyny (dotyczy tylko zwierzyny grubej).", "OK");
        }


        //Rozwiązanie wykoyrzustujące datę i godzinę

        else if (!czyWszystkieDatyOk)
        {
            OverlayShadow.IsVisible = false;
            Spinner.IsVisible = false;

            await DisplayAlert("Błąd!", "Pozyskane zwierze musi zawierać się w czasie polowania (popraw datę/godzinę pozyskania)!", "OK");
        }
        else if (no_count)
        {
            OverlayShadow.IsVisible = false;
            Spinner.IsVisible = false;


            await DisplayAlert("Błąd!", "Brak wymaganej ilości zwierzyny.", "OK");
        }

        else if (no_anon_number)
        {
            OverlayShadow.IsVisible = false;
            Spinner.IsVisible = false;


            await DisplayAlert("Błąd!", "Brak wymaganego numeru odstrzału", "OK");
        }

        else if (no_destination)
        {
            OverlayShadow.IsVisible = false;
            Spinner.IsVisible = false;


            await DisplayAlert("Błąd!", "Brak wymaganego przeznaczenia tuszy.", "OK");
        }
        else if (no_weight)
        {
            OverlayShadow.IsVisible = false;
            Spinner.IsVisible = false;


            await DisplayAlert("Błąd!", "Brak wymaganej wagi.", "OK");
        }

        else if (data_end.TextColor == Colors.Red && Hours2.TextColor == Colors.Red)
        {
            // This check uses the red text color of both end pickers as its signal. Red on only
            // one of them does not trigger it.
            OverlayShadow.IsVisible = false;
            Spinner.IsVisible = false;

            await DisplayAlert("Błąd!", "Data zakończenia nie może być mniejsza niż rozpoczęcie polowania.", "OK");
        }
        else
        {
            // When finishClicked is set, a valid form is saved and the hunt ended now.
            await SaveHuntResult(finishClicked);
        }
        #endregion

    }

    private void AddShoot(object sender, EventArgs e)
    {
        // Unparsable text is treated as 0, so an empty field becomes "1".
        int shots_value = 0;

        try
        {
            shots_value = int.Parse(shoots.Text);
        }
        catch { }

        shoots.Text = (shots_value+1).ToString();
    }

    private void RemoveShoot(object sender, EventArgs e)
    {
        int shots_value = 0;

        try
        {
            shots_value = int.Parse(shoots.Text);
        }
        catch { }

        // The count never goes below 0. If the text is unparsable, shots_value stays 0 and the
        // text is left unchanged.
        if (shots_value > 0)
        {
            shoots.Text = (shots_value - 1).ToString();
        }
    }


    // konwersja płci na string
    private string ZipodPlec (string plec)
    {

        // Only the exact string "Samiec" maps to "samiec". Anything else, including null or other
        // casing, gives "samica".
        switch (plec)
        {
            case "Samiec":
                return "samiec";
               
            default:
                return "samica";
               
        }    
    }

    // konwersja przedziału wiekowego na string
    
    private string ZipodWiek(string wiek)
    {
        try
        {
            int age = int.Parse(wiek);
            // The bands are months: below 12, 12–23, 24–47, and 48 or more. For example, "30"
            // falls in the third band. Negative values land in the first band.
            if (age < 12)
            {
                return "do ok 12 miesięcy (warchlak)";
            }
            else if (age < 24)
            {
                return "ok 12-24 miesiące (przelatek)";
            }
            else if (age < 48)
            {
                return "powyżej 24 miesięcy ( wycinek, locha)";
            }
            else
            {
                return "powyżej 48 miesiąca (odyniec)";
            }
        }
        catch 
        {
            // Null, empty or non-numeric input makes int.Parse throw, and that returns this fixed
            // text.
            return "samura";
        }
       
    }

}

/*
 * Shows one row for a species with two date ranges. Each range is coloured green when today falls
 * inside it or it carries the whole-year marker, and red when it is the empty sentinel or today is
 * outside it. The Date and Date2 setters each parse their string, pick years for ranges that run
 * past December, store a flag in Barwa1 or Barwa2, and call CheckDates, which re-tints the row
 * from both flags. The row ends with whatever tint the most recent CheckDates call set.
 */
using Elmevo.Constants;

namespace GardaNor.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HuntingDateItem2Control : ContentView
{
    /// <summary>
    /// Today's date, captured once in the constructor; range checks compare against it, while year
    /// inference reads DateTime.Now on each assignment.
    /// </summary>
    private readonly DateTime _currentDate;

    public HuntingDateItem2Control()
    {
        var today = DateTime.Today;
        // Keeping only year, month and day gives midnight, matching the midnight dates built from
        // parsed ranges, so the inclusive checks count a range's first and last days.
        _currentDate = new DateTime(today.Year, today.Month, today.Day);
        InitializeComponent();
    }

    /// <summary>
    /// Row tint rule (1 = range open today or all year, 2 = closed or no season, 0 = not yet
    /// evaluated): green if either range is open or the two flags differ, red only when both flags
    /// are equal and not 1, which includes both still 0.
    /// </summary>
    private void CheckDates()
    {
        if (Barwa1 == Barwa2)
        {
            if (Barwa1 == 1)
            {
                this.BackgroundColor = Color.FromArgb("#CDF7CD");
            }
            else
            {
                this.BackgroundColor = Color.FromArgb("#F6D8D8");
            }
        }

        if (Barwa1 != Barwa2)
        {
            this.BackgroundColor = Color.FromArgb("#CDF7CD");
        }
    }

    string _speciesName;
    string _date;
    string _date2;
    string _desc1Name;
    string _desc2Name;
    string _textColor;
    string _bgColor;
    /// <summary>
    /// Barwa1 belongs to Date and Barwa2 to Date2. Only those setters write them, and CheckDates
    /// reads both.
    /// </summary>
    int Barwa1, Barwa2;

    public string TextColorValue
    {
        get => _textColor;
        set
        {
            // The incoming value is stored only under the light theme and never picks the colour:
            // the five labels get dark grey in the light theme and black otherwise.
            if (Settings.Theme == "light")
            {
                _textColor = value;
            }
            
            species.TextColor =
            desc1.TextColor =
            desc2.TextColor =
            dateLbl.TextColor =
            dateLbl2.TextColor =
                Settings.Theme == "light" ? Color.FromArgb("#3f3f3f") : Colors.Black;
        }
    }

    public string BgColor
    {
        get => _bgColor;
        set
        {
            _bgColor = value;

            // Both theme branches give the same green, so the row starts green whatever the theme
            // or value; Date calls this before its own CheckDates can turn the row red.
            this.BackgroundColor = (Settings.Theme == "light" ? Color.FromArgb("#CDF7CD") : Color.FromArgb("#CDF7CD"));

            if (BackgroundColor == Color.FromArgb("#CDF7CD"))
            {
                this.box4.BackgroundColor =
                    box1.BackgroundColor =
                        box2.BackgroundColor =
                            box3.BackgroundColor =
                                box.BackgroundColor =
                                    Colors.Black;
            }
            else if (BackgroundColor == Color.FromArgb("#CDF7CD"))
            {
                this.box4.BackgroundColor =
                    box1.BackgroundColor =
                        box2.BackgroundColor =
                            box3.BackgroundColor =
                                box.BackgroundColor =
                                    Color.FromArgb("#CDF7CD");
            }
        }
    }

    /// <summary>
    /// SpeciesName, Desc1Name and Desc2Name only mirror the value into their label and touch no
    /// colour state.
    /// </summary>
    public string SpeciesName
    {
        get => _speciesName;
        set
        {
            _speciesName = value;
            species.Text = value;
        }
    }

    public string Desc1Name
    {
        get => _desc1Name;
        set
        {
            _desc1Name = value;
            desc1.Text = value;
        }
    }

    public string Desc2Name
    {
        get => _desc2Name;
        set
        {
            _desc2Name = value;
            desc2.Text = value;
        }
    }

    public string Date
    {
        get => _date;
        set
        {
            _date = value;
            // Any value resets text colours and the row background before the range is evaluated.
            // A later Date assignment therefore overwrites a tint already computed from Date2 until
            // the branch below recomputes it.
            TextColorValue = "s";
            BgColor = "s";
            // This is an exact match on the padded sentinel, so differently spaced dashes fall
            // through to parsing and throw there. A null value passes this test and then throws
            // NullReferenceException in Contains.
            if (value == "-    -    -  ")
            {
                dateLbl.Text = value;
                img.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");
                dateLbl.BackgroundColor =
                    img.BackgroundColor =
                        desc1.BackgroundColor = Color.FromArgb("#F6D8D8");
                Barwa1 = 2;
                CheckDates();
            }
            else if (value.Contains("cały"))
            {
                // Any value containing the marker counts as open whatever dates it holds, and its
                // text is shown unformatted.
                dateLbl.Text = value;
                img.Source = ImageSource.FromFile("ok.png");
                dateLbl.BackgroundColor =
                    img.BackgroundColor =
                        desc1.BackgroundColor = Color.FromArgb("#CDF7CD");
                Barwa1 = 1;
                CheckDates();
            }
            else
            {
                // Expects a fixed layout with the second date starting at index 8, e.g. "01.10 -
                // 31.01". Only the two-digit fields at 0, 3, 8 and 11 are parsed, so the
                // separators are never checked. A value shorter than 13 characters throws
                // ArgumentOutOfRangeException, and non-numeric fields throw FormatException.
                dateLbl.Text = $"od: {(value.Substring(0, 5))} {Environment.NewLine}do: {(value.Substring(8, 5))}";

                var day1 = int.Parse(value.Substring(0, 2));
                var month1 = int.Parse(value.Substring(3, 2));
                var year1 = 0;

                var day2 = int.Parse(value.Substring(8, 2));
                var month2 = int.Parse(value.Substring(11, 2));
                var year2 = 0;

                // Both years start as the current year; only a range whose start month is later
                // than its end month is moved.
                var monthNow = DateTime.Now.Month;
                year1 = DateTime.Now.Year;
                year2 = DateTime.Now.Year;

                if (month1 > month2)
                {
                    // For "01.10 - 31.01": in January both tests hold, giving 1 Oct last year to
                    // 31 Jan this year. In March the second test fails, giving 1 Oct this year to
                    // 31 Jan next year, so March is outside and turns red. In November the same
                    // branch covers today.
                    if (month1 >= monthNow && monthNow <= month2)
                    {
                        year1 = DateTime.Now.Year - 1;
                        year2 = DateTime.Now.Year;
                    }
                    else
                    {
                        year1 = DateTime.Now.Year;
                        year2 = DateTime.Now.Year + 1;
                    }
                }
                else if (month1 >= monthNow)
                {
                    // This leaves the default years unchanged, so a range with start month not
                    // after end month is always read in the current year, even after its end month
                    // has passed.
                    year1 = DateTime.Now.Year;
                    year2 = DateTime.Now.Year;
                }

                // A day the inferred year lacks, e.g. 29.02 in a non-leap year, becomes the month's
                // last day.
                var firstDate = new DateTime(year1, month1, Math.Min(day1, DateTime.DaysInMonth(year1, month1)));
                var secondDate = new DateTime(year2, month2, Math.Min(day2, DateTime.DaysInMonth(year2, month2)));

                // Both bounds are inclusive, so the first and last days count as open.
                if (firstDate <= _currentDate && _currentDate <= secondDate)
                {
                    dateLbl.BackgroundColor = desc1.BackgroundColor = Color.FromArgb("#CDF7CD");
                    Barwa1 = 1;
                    CheckDates();
                }
                else
                {
                    dateLbl.BackgroundColor = desc1.BackgroundColor = Color.FromArgb("#F6D8D8");
                    // This also covers a range that has ended for this year or has not yet
                    // started.
                    Barwa1 = 2;
                    CheckDates();
                }
            }
        }
    }

    /// <summary>
    /// Uses the same sentinel, marker, parsing, year inference and day clamping as Date, applied to
    /// the second set of widgets and Barwa2. It does not reset text colours or BgColor, so the row
    /// keeps its previous tint until CheckDates runs here.
    /// </summary>
    public string Date2
    {
        get => _date2;
        set
        {
            _date2 =  value;
            // A null value throws NullReferenceException in the Contains test below, as in Date.
            if (value == "-    -    -  ")
            {
                dateLbl2.Text = value;
                img2.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");
                dateLbl2.BackgroundColor =
                    img2.BackgroundColor =
                        desc2.BackgroundColor = Color.FromArgb("#F6D8D8");
                Barwa2 = 2;
                CheckDates();
            }
            else if (value.Contains("cały"))
            {
                dateLbl2.Text = value;
                img2.Source = ImageSource.FromFile("ok.png");
                dateLbl2.BackgroundColor =
                    img2.BackgroundColor =
                        desc2.BackgroundColor = Color.FromArgb("#CDF7CD");
                Barwa2 = 1;
                CheckDates();
            }
            else
            {
                dateLbl2.Text = $"od: {(value.Substring(0, 5))} {Environment.NewLine}do: {(value.Substring(8, 5))}";

                var day1 = int.Parse(value.Substring(0, 2));
                var month1 = int.Parse(value.Substring(3, 2));
                var year1 = 0;

                var day2 = int.Parse(value.Substring(8, 2));
                var month2 = int.Parse(value.Substring(11, 2));
                var year2 = 0;

                year1 = DateTime.Now.Year;
                year2 = DateTime.Now.Year;
                var monthNow = DateTime.Now.Month;

                // Same worked cases as in Date: a start month after the end month places the range
                // across the year boundary, backwards or forwards depending on the current month.
                if (month1 > month2)
                {
                    if (month1 >= monthNow && monthNow <= month2)
                    {
                        year1 = DateTime.Now.Year - 1;
                        year2 = DateTime.Now.Year;
                    }
                    else
                    {
                        year1 = DateTime.Now.Year;
                        year2 = DateTime.Now.Year + 1;
                    }
                }
                else if (month1 >= monthNow)
                {
                    year1 = DateTime.Now.Year;
                    year2 = DateTime.Now.Year;
                }

                var firstDate = new DateTime(year1, month1, Math.Min(day1, DateTime.DaysInMonth(year1, month1)));
                var secondDate = new DateTime(year2, month2, Math.Min(day2, DateTime.DaysInMonth(year2, month2)));

                // Until Date has been set Barwa1 is still 0, so either result here differs from it
                // and CheckDates leaves the row green.
                if (firstDate <= _currentDate && _currentDate <= secondDate)
                {
                    dateLbl2.BackgroundColor = desc2.BackgroundColor = Color.FromArgb("#CDF7CD");
                    Barwa2 = 1;
                    CheckDates();
                }
                else
                {
                    dateLbl2.BackgroundColor = desc2.BackgroundColor = Color.FromArgb("#F6D8D8");
                    // Marks this range closed. The row turns red only if Barwa1 is also 2.
                    Barwa2 = 2;
                    CheckDates();
                }
            }
        }
    }
}

/*
 * Shows one species' card with three date rows. Each row turns green with a tick when today falls
 * inside its period, or red with a cross when it does not, and the whole card is tinted from the
 * three results. Date, Date2 and Date3 each parse their string, paint their own row and record a
 * flag in Barwa1, Barwa2 or Barwa3, then call CheckDates, which reads all three flags. Because the
 * flags are shared state, the card colour depends on every row set so far. Setting Date2 also
 * reapplies the theme colours through TextColorValue and BgColor before CheckDates runs.
 */
using System;
using System.Linq;
using Elmevo.Constants;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace GardaNor.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HuntingDateItem3Control : ContentView
{
    /// <summary>
    /// Midnight of the day the control was built. Every period check compares against this fixed
    /// day, though the year choice in the setters reads DateTime.Now each time.
    /// </summary>
    private readonly DateTime _currentDate;
    private string _speciesName;
    private string _date;
    private string _date2;
    private string _date3;
    private string _desc1Name;
    private string _desc2Name;
    private string _desc3Name;
    private string _textColor;
    private string _bgColor;
    /// <summary>
    /// Worked example: after only Date yields 2, the flags are 2, 0 and 0. The two zeros match and
    /// no flag is 1, so CheckDates paints the card red.
    /// </summary>
    private int Barwa1, Barwa2, Barwa3;

    /// <summary>
    /// Folds the three period flags into the card colour. Each flag is 0 until its date is set, 1
    /// when today falls in the period or it runs all year, and 2 when it does not or there is no
    /// season. The card changes only when at least two flags are equal, and then turns green if any
    /// flag is 1 and red otherwise. With flags 1, 2 and 0 nothing matches, so the card keeps its
    /// previous colour.
    /// </summary>
    private void CheckDates()
    {
        if (Barwa1 == Barwa2 || Barwa2 == Barwa3 || Barwa1 == Barwa3)
        {
            if (Barwa1 == 1 || Barwa2 == 1 || Barwa3 == 1)
            {
                this.BackgroundColor = Color.FromArgb("#CDF7CD");

                return;
            }

            this.BackgroundColor = Color.FromArgb("#F6D8D8");

            return;
        }

    }

    public string TextColorValue
    {
        get
        {
            return _textColor;
        }
        set
        {
            // The assigned string is stored only under the light theme and never picks the colour.
            // The theme alone decides it: "#3f3f3f" for light and black otherwise.
            if (Settings.Theme == "light") {
                _textColor = value;
            }

            desc3.TextColor = desc2.TextColor = desc1.TextColor = dateLbl.TextColor = dateLbl2.TextColor = dateLbl3.TextColor = species.TextColor = Settings.Theme == "light" ? Color.FromArgb("#3f3f3f") : Colors.Black;
        }
    }

    public string BgColor
    {
        get
        {
            return _bgColor;
        }
        set
        {
            _bgColor = value;

            // As with TextColorValue, the value is stored but not used. The card gets black under
            // the light theme and "#3f3f3f" otherwise.
            this.BackgroundColor = Settings.Theme == "light" ? Colors.Black : Color.FromArgb("#3f3f3f");

            // The boxes always take whichever of the two theme colours the card did not get.
            if (this.BackgroundColor == Color.FromArgb("#3f3f3f"))
            {
                box5.BackgroundColor = box4.BackgroundColor = box1.BackgroundColor = box2.BackgroundColor = box3.BackgroundColor = box.BackgroundColor = Colors.Black;
            }
            else if (this.BackgroundColor == Colors.Black)
            {
                box5.BackgroundColor = box4.BackgroundColor = box1.BackgroundColor = box2.BackgroundColor = box3.BackgroundColor = box.BackgroundColor = Color.FromArgb("#3f3f3f");
            }
        }
    }

    public string Date2
    {
        get
        {
            return _date2;
        }
        set
        {
            _date2 = value;
            // Only Date2 reapplies the theme here, so the card is reset to the theme colour before
            // CheckDates runs below. If no two flags then match, that theme colour stays.
            this.TextColorValue = "s";
            this.BgColor = "s";

            // This exact string marks a period with no dates. It is shown red and counts as closed.
            if (value == "-    -    -  ")
            {
                dateLbl2.Text = value;
                img2.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");

                desc2.BackgroundColor = dateLbl2.BackgroundColor = img2.BackgroundColor = Color.FromArgb("#F6D8D8");
                Barwa2 = 2;
                CheckDates();

                return;
            }

            // Any value containing this word counts as open and skips parsing. A null value throws
            // here, because the equality test above does not.
            if (value.Contains("cały"))
            {
                dateLbl2.Text = value;

                img2.Source = ImageSource.FromFile("ok.png");

                desc2.BackgroundColor = dateLbl2.BackgroundColor = img2.BackgroundColor = Color.FromArgb("#CDF7CD");
                Barwa2 = 1;
                CheckDates();

                return;
            }
            // The value needs at least 13 characters, with two-digit fields at fixed positions:
            // day 0–1, month 3–4, second day 8–9, second month 11–12. A shorter string throws in
            // Substring, and non-digits throw in int.Parse.
            dateLbl2.Text = $"od: {value.Substring(0, 5)} {Environment.NewLine}do: {value.Substring(8, 5)}";
            var day1 = int.Parse(value.Substring(0, 2));
            // A month outside 1 to 12 makes DaysInMonth throw further down.
            var month1 = int.Parse(value.Substring(3, 2));
            var year1 = 0;

            var day2 = int.Parse(value.Substring(8, 2));
            var month2 = int.Parse(value.Substring(11, 2));
            var year2 = 0;

            year1 = DateTime.Now.Year;
            year2 = DateTime.Now.Year;
            var monthNow = DateTime.Now.Month;

            // A start month after the end month means the period crosses New Year. For 10 to 02
            // checked in January, 10>=1 and 1<=2, so it runs from last October to this February.
            // Checked in May, it runs from this October to next February, which leaves today
            // before the start.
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
            else
            {
                // In this branch both ends stay in the current year whichever path runs. So 01.04
                // to 30.09 is open on 15 June and closed on 15 October.
                if (month1 >= monthNow)
                {
                    year1 = DateTime.Now.Year;
                    year2 = DateTime.Now.Year;
                }
            }

            // A day that does not exist in the chosen year, such as 29.02 outside a leap year,
            // becomes the month's last day.
            var targetDate1 = new DateTime(year1, month1, Math.Min(day1, DateTime.DaysInMonth(year1, month1)));
            var targetDate2 = new DateTime(year2, month2, Math.Min(day2, DateTime.DaysInMonth(year2, month2)));

            // Both ends are inclusive, so the first and last day of the period count as open.
            if (targetDate1 <= _currentDate && _currentDate <= targetDate2)
            {
                img2.Source = ImageSource.FromFile("ok.png");
                desc2.BackgroundColor = dateLbl2.BackgroundColor = img2.BackgroundColor = Color.FromArgb("#CDF7CD");

                Barwa2 = 1;

                CheckDates();

            }
            else
            {
                img2.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");
                desc2.BackgroundColor = dateLbl2.BackgroundColor = img2.BackgroundColor = Color.FromArgb("#F6D8D8");

                Barwa2 = 2;
                CheckDates();

            }
        }
    }

    public string Date3
    {
        get
        {
            return _date3;
        }
        set
        {
            // Date3 repeats Date2's parsing and year choice but does not reapply the theme
            // colours, so the card is not reset before CheckDates.
            _date3 = value;

            if (value == "-    -    -  ")
            {
                dateLbl3.Text = value;
                img3.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");

                desc3.BackgroundColor = dateLbl3.BackgroundColor = img3.BackgroundColor = Color.FromArgb("#F6D8D8");
                Barwa3 = 2;
                CheckDates();
                return;
            }

            if (value.Contains("cały"))
            {
                dateLbl3.Text = value;
                img3.Source = ImageSource.FromFile("ok.png");
                desc3.BackgroundColor = dateLbl3.BackgroundColor = img3.BackgroundColor = Color.FromArgb("#CDF7CD");

                // This call still sees the previous Barwa3. Only the call after the assignment
                // reflects this row.
                CheckDates();

                Barwa3 = 1;
                CheckDates();
                return;
            }

            // Same layout rules as Date2: at least 13 characters, with digits at the fixed
            // positions.
            dateLbl3.Text = $"od: {value.Substring(0, 5)} {Environment.NewLine}do: {value.Substring(8, 5)}";
            var day1 = int.Parse(value.Substring(0, 2));
            var month1 = int.Parse(value.Substring(3, 2));
            var year1 = 0;

            var day2 = int.Parse(value.Substring(8, 2));
            var month2 = int.Parse(value.Substring(11, 2));
            var year2 = 0;

            year1 = DateTime.Now.Year;
            year2 = DateTime.Now.Year;
            var monthNow = DateTime.Now.Month;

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
            else
            {
                if (month1 >= monthNow)
                {
                    year1 = DateTime.Now.Year;
                    year2 = DateTime.Now.Year;
                }
            }

            var targetDate1 = new DateTime(year1, month1, Math.Min(day1, DateTime.DaysInMonth(year1, month1)));
            var targetDate2 = new DateTime(year2, month2, Math.Min(day2, DateTime.DaysInMonth(year2, month2)));

            if (targetDate1 <= _currentDate && _currentDate <= targetDate2)
            {
                img3.Source = ImageSource.FromFile("ok.png");
                desc3.BackgroundColor = dateLbl3.BackgroundColor = img3.BackgroundColor = Color.FromArgb("#CDF7CD");

                CheckDates();

                // Date3 writes Barwa3. The CheckDates call above this line still sees the old
                // flag, so only the call that follows uses the new one.
                Barwa3 = 1;

                CheckDates();
            }
            else
            {
                img3.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");
                desc3.BackgroundColor = dateLbl3.BackgroundColor = img3.BackgroundColor = Color.FromArgb("#F6D8D8");

                // As in the open branch, the flag is written only after this first call.
                CheckDates();

                Barwa3 = 2;

                CheckDates();
            }
        }
    }

    public string SpeciesName
    {
        get
        {
            return _speciesName;
        }
        set
        {
            _speciesName = value;
            species.Text = value;
        }
    }

    public string Desc1Name
    {
        get
        {
            return _desc1Name;
        }
        set
        {
            _desc1Name = value;
            desc1.Text = value;
        }
    }

    public string Desc2Name
    {
        get
        {
            return _desc2Name;
        }
        set
        {
            _desc2Name = value;
            desc2.Text = value;
        }
    }

    public string Desc3Name
    {
        get
        {
            return _desc3Name;
        }
        set
        {
            _desc3Name = value;
            desc3.Text = value;
        }
    }

    public string Date
    {
        get
        {
            return _date;
        }
        set
        {
            _date = value;

            // Date fills the first row and writes Barwa1.
            if (value == "-    -    -  ")
            {
                dateLbl.Text = value;
                img.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");

                desc1.BackgroundColor = dateLbl.BackgroundColor = img.BackgroundColor = Color.FromArgb("#F6D8D8");

                Barwa1 = 2;
                CheckDates();
                return;
            }

            if (value.Contains("cały"))
            {
                dateLbl.Text = value;
                img.Source = ImageSource.FromFile("ok.png");

                desc1.BackgroundColor = dateLbl.BackgroundColor = img.BackgroundColor = Color.FromArgb("#CDF7CD");

                Barwa1 = 1;
                CheckDates();

                return;
            }

            // Parsing, year choice and day clamping match Date2. Unlike Date2, the theme colours
            // are not reapplied first.
            dateLbl.Text = $"od: {value.Substring(0, 5)} {Environment.NewLine}do: {value.Substring(8, 5)}";
            var day1 = int.Parse(value.Substring(0, 2));
            var month1 = int.Parse(value.Substring(3, 2));
            var year1 = 0;

            var day2 = int.Parse(value.Substring(8, 2));
            var month2 = int.Parse(value.Substring(11, 2));
            var year2 = 0;

            year1 = DateTime.Now.Year;
            year2 = DateTime.Now.Year;
            var monthNow = DateTime.Now.Month;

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
            else
            {
                if (month1 >= monthNow)
                {
                    year1 = DateTime.Now.Year;
                    year2 = DateTime.Now.Year;
                }
            }

            var targetDate1 = new DateTime(year1, month1, Math.Min(day1, DateTime.DaysInMonth(year1, month1)));
            var targetDate2 = new DateTime(year2, month2, Math.Min(day2, DateTime.DaysInMonth(year2, month2)));

            // Barwa1 is written before CheckDates in both branches, so the card colour reflects
            // this row at once.
            if (targetDate1 <= _currentDate && _currentDate <= targetDate2)
            {
                img.Source = ImageSource.FromFile("ok.png");
                desc1.BackgroundColor = dateLbl.BackgroundColor = img.BackgroundColor = Color.FromArgb("#CDF7CD");

                Barwa1 = 1;

                CheckDates();
            }
            else
            {
                img.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");
                desc1.BackgroundColor = dateLbl.BackgroundColor = img.BackgroundColor = Color.FromArgb("#F6D8D8");

                Barwa1 = 2;
                CheckDates();
            }
        }
    }

    public HuntingDateItem3Control()
    {
        var today = DateTime.Today;
        // Built from today's parts so the value is midnight. It is set once here and not refreshed
        // while the control lives.
        _currentDate = new DateTime(today.Year, today.Month, today.Day);
        // Every setter writes elements created here, so none of them may run before this call.
        InitializeComponent();
    }
}

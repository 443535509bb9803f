/*
 * Renders one hunting-season row: a species name and a date range. The row is colored green with
 * an ok icon when the construction-day date falls inside the range, and red with a close icon
 * otherwise. Setting Date drives the layout: it reapplies theme colors through the two color
 * properties, then handles two sentinel values. Otherwise it parses two day-month pairs and picks
 * their years.
 */
using System;
using System.Linq;
using Elmevo.Constants;

namespace GardaNor.Controls;

public partial class HuntingDateItemControl : ContentView
{
	private readonly DateTime _currentDate;
	private string _speciesName;
	private string _date;
	private string _textColor;
	private string _bgColor;

	/// <summary>
	/// The value is stored only in the light theme, and label colors depend on the theme alone, not
	/// on the value.
	/// </summary>
	public string TextColorValue
	{
		get => _textColor;

		set
		{
			if (Settings.Theme == "light")
			{
				_textColor = value;
			}

			dateLbl.TextColor = species.TextColor = Settings.Theme == "light" ? Color.FromArgb("#3f3f3f") : Colors.Black;
		}
	}

	public string BgColor
	{
		get => _bgColor;

		set
		{
			_bgColor = value;
			// The value is stored, but the background comes only from the theme, and the three
			// boxes get the opposite shade.
			this.BackgroundColor = Settings.Theme == "light" ? Colors.Black : Color.FromArgb("#3f3f3f");

			if (this.BackgroundColor == Color.FromArgb("#3f3f3f"))
			{
				box.BackgroundColor = box2.BackgroundColor = box3.BackgroundColor = Colors.Black;
			}
			else if (this.BackgroundColor == Colors.Black)
			{
				box.BackgroundColor = box2.BackgroundColor = box3.BackgroundColor = Color.FromArgb("#3f3f3f");
			}
		}
	}

	public string SpeciesName
	{
		get => _speciesName;

		set
		{
			_speciesName = value;
			species.Text = value;
		}
	}

	public string Date
	{
		get => _date;
		set
		{
			_date = value;

			// Any string runs both setters, resetting theme colors before this row's status colors
			// overwrite the background.
			this.TextColorValue = "s";
			this.BgColor = "s";

			if (value == "-    -    -  ")
			{
				dateLbl.Text = value;
				img.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");
				dateLbl.BackgroundColor = img.BackgroundColor = this.BackgroundColor = Color.FromArgb("#F6D8D8");
				return;
			}

			if (value.Contains("cały"))
			{
				dateLbl.Text = value;
				img.Source = ImageSource.FromFile("ok.png");
				dateLbl.BackgroundColor = img.BackgroundColor = this.BackgroundColor = Color.FromArgb("#CDF7CD");
				return;
			}

			// Day and month are read at offsets 0 and 8: "01.10 - 28.02" shows "od: 01.10" and
			// "do: 28.02".
			dateLbl.Text = $"od: {value.Substring(0, 5)} {Environment.NewLine}do: {value.Substring(8, 5)}";

			int dStart = Int32.Parse(value.Substring(0, 2));
			int mStart = Int32.Parse(value.Substring(3, 2));
			int yStart = 0;
			int dEnd = Int32.Parse(value.Substring(8, 2));
			int mEnd = Int32.Parse(value.Substring(11, 2));
			int yEnd = 0;
			yStart = DateTime.Now.Year;
			yEnd = DateTime.Now.Year;
			int monthNow = DateTime.Now.Month;

			// A start month after the end month means the range spans New Year. With "01.10 -
			// 28.02" in January, 10 >= 1 and 1 <= 2, giving October last year to February this
			// year. In March the second test fails, giving October this year to February next
			// year.
			if (mStart > mEnd)
			{
				if (mStart >= monthNow && monthNow <= mEnd)
				{
					yStart = DateTime.Now.Year - 1;
					yEnd = DateTime.Now.Year;
				}
				else
				{
					yStart = DateTime.Now.Year;
					yEnd = DateTime.Now.Year + 1;
				}
			}
			else
			{
				if (mStart >= monthNow)
				{
					yStart = DateTime.Now.Year;
					yEnd = DateTime.Now.Year;
				}
			}

			// A day the year lacks, such as 29.02 in a non-leap year, becomes the month's last day.
			DateTime startdate = new DateTime(yStart, mStart, Math.Min(dStart, DateTime.DaysInMonth(yStart, mStart)));
			DateTime enddate = new DateTime(yEnd, mEnd, Math.Min(dEnd, DateTime.DaysInMonth(yEnd, mEnd)));

			// Inclusive at both ends.
			if (startdate <= _currentDate && _currentDate <= enddate)
			{
				img.Source = ImageSource.FromFile("ok.png");

				dateLbl.BackgroundColor = img.BackgroundColor = this.BackgroundColor = Color.FromArgb("#CDF7CD");
			}
			else
			{
				img.Source = ImageSource.FromFile("iconfinder_close_box_red_34217.png");

				dateLbl.BackgroundColor = img.BackgroundColor = this.BackgroundColor = Color.FromArgb("#F6D8D8");
			}
		}
	}

	public HuntingDateItemControl()
	{
		var today = DateTime.Today;
		// Midnight of the construction day, so a range that ends today still matches.
		_currentDate = new DateTime(today.Year, today.Month, today.Day);
		this.InitializeComponent();
	}

}

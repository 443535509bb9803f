/*
 * Code-behind for a plan row whose property setters store each value and push it straight into the
 * named XAML views, numbers as their decimal strings.
 */
namespace GardaNor.Controls;

/// <summary>
/// One species row of the hunting plan: name, planned, done and left.
/// </summary>
public partial class PlanItemControl : ContentView
{
	private string _animalName;
	private int _animalNumber;
	private int _animalNumberDone;
	private int _animalNumberLeft;
	private Color _textColor;
	private Color _borderColor;

	/// <summary>
	/// Kept only as plain data; no view shows it.
	/// </summary>
	public int Number { get; set; }

	public string AnimalName
	{
		get => _animalName;
		set
		{
			_animalName = value;
			animal.Text = value;
		}
	}

	public int AnimalNumber
	{
		get => _animalNumber;
		set
		{
			_animalNumber = value;
			planned.Text = value.ToString();
		}
	}

	public int AnimalNumberDone
	{
		get => _animalNumberDone;
		set
		{
			_animalNumberDone = value;
			done.Text = value.ToString();
		}
	}

	public int AnimalNumberLeft
	{
		get => _animalNumberLeft;
		set
		{
			_animalNumberLeft = value;
			left.Text = value.ToString();
		}
	}

	public Color TextColor
	{
		get => _textColor;
		set
		{
			_textColor = value;
			// One chained assignment gives all four labels the same colour, while BorderColor
			// styles the border separately.
			animal.TextColor = planned.TextColor = done.TextColor = left.TextColor = value;
		}
	}

	public Color BorderColor
	{
		get => _borderColor;
		set
		{
			_borderColor = value;
			border.Stroke = value;
		}
	}

	public PlanItemControl()
	{
		// Must run before any setter, since every setter writes to views this call creates.
		this.InitializeComponent();
	}
}

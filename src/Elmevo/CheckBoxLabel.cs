using System.ComponentModel;

namespace Elmevo;

/// <summary>
/// One row of the map filter list: a category title and whether its pins are shown.
/// </summary>
public class CheckBoxLabel : INotifyPropertyChanged
{
    private bool isChecked;
    public bool IsChecked
    {
        get => isChecked;
        set
        {
            isChecked = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
        }
    }

    public string Title { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;
}

/*
 * Turns text into a visibility flag: true only when the string has a non-whitespace character.
 */
using System.Globalization;

namespace GardaNor.Views;

public class StringNullOrEmptyBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !string.IsNullOrWhiteSpace(value as string);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // One-way only.
        throw new NotImplementedException();
    }
}

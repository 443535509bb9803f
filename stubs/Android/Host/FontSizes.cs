// Stand-in for MAUI's Android FontNamedSizeService: named font sizes from the device-default (Material) text appearances, in sp.
using Microsoft.Maui.Controls.Internals;

namespace AndroidStandIn
{
    sealed class AndroidFontSizes : IFontNamedSizeService
    {
        /// <summary>
        /// The sizes are fixed here, while MAUI's Android service reads Small, Medium and Large
        /// from the device theme's text appearances.
        /// </summary>
        const double Small = 14, Medium = 16, Large = 22, ButtonText = 14, EditText = 18;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Default when typeof(Button).IsAssignableFrom(targetElementType) => ButtonText,
            NamedSize.Default when typeof(Label).IsAssignableFrom(targetElementType) => Small,
            NamedSize.Default when typeof(Editor).IsAssignableFrom(targetElementType) || typeof(Entry).IsAssignableFrom(targetElementType) => EditText,
            NamedSize.Default => Medium,
            NamedSize.Micro => Math.Max(1, Small - (Medium - Small)),
            NamedSize.Small => Small,
            NamedSize.Medium => Medium,
            NamedSize.Large => Large,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 14,
            NamedSize.Subtitle => 16,
            NamedSize.Title => 24,
            _ => throw new ArgumentOutOfRangeException(nameof(size)),
        };
    }
}

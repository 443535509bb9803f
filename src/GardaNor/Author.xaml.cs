/*
 * Content page built from compiled XAML, with its title set in code.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GardaNor;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Author : ContentPage
{
    public Author()
    {
        InitializeComponent();
        // Set after InitializeComponent, so it overrides any title the markup assigns.
        Title = "O programie...";
    }
}

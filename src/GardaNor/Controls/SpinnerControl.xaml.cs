/*
 * Code-behind for a ContentView whose constructor loads its XAML-defined layout through
 * InitializeComponent.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace GardaNor.Controls;

public partial class SpinnerControl : ContentView
{
    public SpinnerControl()
    {
        InitializeComponent();
    }
}

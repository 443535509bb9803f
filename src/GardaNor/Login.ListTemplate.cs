using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GardaNor;
public partial class Login
{
   #region TEMPLATES

   /// <summary>
   /// Builds the row layout of the list: a horizontal strip with the item text centred in white
   /// </summary>
   private DataTemplate CreateListItemTemplate()
   {
      // This factory runs for each row it builds, giving every row its own label.
      return new DataTemplate(() =>
      {
         var label = new Label
         {
            Margin = new Thickness(10, 5, 0, 0),
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
         };
         // The path "." binds to the row's item itself, so each row shows the whole item as text.
         label.SetBinding(Label.TextProperty, new Binding("."));
         label.TextColor = Colors.White;

         var stackLayout = new StackLayout
         {
            HeightRequest = 40,
            Orientation = StackOrientation.Horizontal
         };
         stackLayout.Children.Add(label);

         // Cell-based lists need each row as a Cell, so the strip is wrapped in a ViewCell.
         return new ViewCell { View = stackLayout };
      });
   }

   #endregion TEMPLATES
}

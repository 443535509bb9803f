/*
 * Message list cell built in code: a number label, a middle column with the message text and up to
 * three link buttons, and an author label, placed on a diagonal in a 3x3 grid inside a horizontal
 * stack. Every text, colour, visibility flag and command is bound by property name to the cell's
 * BindingContext. The bound item therefore needs No, Content, Author, Color, three LinkNDesc
 * texts, three visibility flags and the OpenLink, OpenLink2 and OpenLink3 commands. Font sizes are
 * read once, from App.EwidencjaFontSize, when each cell is constructed.
 */
using GardaNor;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Elmevo.Controls
{
    public class KomunikatyCustomCell : ViewCell
    {
        public KomunikatyCustomCell()
        {
            // double.Parse uses the device's current culture and throws if the stored size is not
            // a number in that format, so a bad preference stops the cell from being built.
            var label = new Label
            {
                FontSize = double.Parse(App.EwidencjaFontSize),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.Black,
                Margin = new Thickness(3, 0)
            };
            // Binding paths are strings resolved at runtime; a misspelt or missing property leaves
            // the text empty instead of raising an error.
            label.SetBinding(Label.TextProperty, new Binding("No"));

            // Vertical stack that puts the message text above the link buttons, in the order they
            // are added further down.
            var buttonsLayout = new StackLayout();
            var button1 = new Button
            {
                TextTransform = TextTransform.Uppercase,
                BackgroundColor = Colors.LightGray,
                TextColor = Colors.Black
            };
            // Each button has its own visibility flag, so an item with fewer than three links can
            // hide the buttons it does not use.
            button1.SetBinding(Button.TextProperty, new Binding("Link1Desc"));
            button1.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFirstLinkVisible"));
            // The first command path is OpenLink with no number, unlike OpenLink2 and OpenLink3 on
            // the other two buttons.
            button1.SetBinding(Button.CommandProperty, new Binding("OpenLink"));

            var button2 = new Button
            {
                TextTransform = TextTransform.Uppercase,
                BackgroundColor = Colors.LightGray,
                TextColor = Colors.Black
            };
            button2.SetBinding(Button.TextProperty, new Binding("Link2Desc"));
            button2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSecondLinkVisible"));
            button2.SetBinding(Button.CommandProperty, new Binding("OpenLink2"));

            var button3 = new Button
            {
                TextTransform = TextTransform.Uppercase,
                BackgroundColor = Colors.LightGray,
                TextColor = Colors.Black
            };
            button3.SetBinding(Button.TextProperty, new Binding("Link3Desc"));
            button3.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsThirdLinkVisible"));
            button3.SetBinding(Button.CommandProperty, new Binding("OpenLink3"));

            // CenterAndExpand on both axes lets the message text take the spare room in the
            // vertical stack and centres it there.
            var contentLabel = new Label()
            {
                FontSize = double.Parse(App.EwidencjaFontSize),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Colors.Black
            };
            contentLabel.SetBinding(Label.TextProperty, new Binding("Content"));

            var authorLabel = new Label()
            {
                FontSize = double.Parse(App.EwidencjaFontSize),
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.Black
            };

            authorLabel.SetBinding(Label.TextProperty, new Binding("Author"));

            var stack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The background comes from each item's Color property; the grid sets no background of
            // its own, so this colour shows behind all three columns.
            stack.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Color"));

            // Three auto-height rows and three columns: 30 units for the number, a star column for
            // the text and buttons, and 100 units for the author. The star column is the only one,
            // so its 0.9 weight still gives it all the leftover width.
            var grid = new Grid
            {
                ColumnSpacing = 2,
                RowSpacing = 2,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 30 },
                    new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) },
                    new ColumnDefinition { Width = 100 }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            buttonsLayout.Children.Add(contentLabel);
            buttonsLayout.Children.Add(button1);
            buttonsLayout.Children.Add(button2);
            buttonsLayout.Children.Add(button3);

            // Grid.Add takes the column before the row, so the pieces sit on a diagonal: number at
            // (0,0), text and buttons at (1,1), author at (2,2). Each auto row is only as tall as
            // its single occupant.
            grid.Add(label, 0, 0);
            grid.Add(buttonsLayout, 1, 1);
            grid.Add(authorLabel, 2, 2);

            stack.Children.Add(grid);

            // The stack is the cell's root view, and the grid fills its width.
            View = stack;
        }
    }
}

/*
 * Builds the visual for one row of a list as a ViewCell. A zero-spacing grid lays out five bound
 * text cells, with thin 1-unit columns and rows acting as divider lines. A comment panel under the
 * cells, and the line above it, are shown only when the bound IsCommentVisible value is true.
 * Every text and line colour comes from the "textColor" dynamic resource, so the row follows a
 * resource change without being rebuilt.
 */
using System.ComponentModel;
using Elmevo.ViewModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GardaNor;

public partial class Permissions : ContentPage, INotifyPropertyChanged
{
	private sealed partial class RowTemplate
	{
		internal object LoadDataTemplate()
		{
			// Spacing must stay zero, otherwise gaps would appear beside the 1-unit divider
			// columns and rows.
			var grid = new Grid { ColumnSpacing = 0d, RowSpacing = 0d };
			// The fixed columns add up to 50 + 3×70 + 4×1 = 264 units, and the Person column takes
			// the rest: in a 400-unit-wide row it gets 136.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50d) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70d) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70d) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70d) });
			// The rows are: the cells (49), the line above the comment (1), the comment itself
			// (Auto, sized to its content) and the bottom line (1).
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(49d) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d) });

			// Each cell sits in row 0 and shows the item property named by path.
			Label CreateCell(string path, int column)
			{
				var label = new Label
				{
					FontSize = 12d,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				Grid.SetRow(label, 0);
				Grid.SetColumn(label, column);
				label.SetBinding(Label.TextProperty, path);
				label.SetDynamicResource(Label.TextColorProperty, "textColor");
				return label;
			}

			BoxView CreateColumnSeparator(int column)
			{
				var separator = new BoxView();
				Grid.SetRow(separator, 0);
				// Spanning rows 0 and 1 makes each vertical divider reach down to the comment
				// line.
				Grid.SetRowSpan(separator, 2);
				Grid.SetColumn(separator, column);
				separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "textColor");
				return separator;
			}

			grid.Children.Add(CreateCell("Person", 0));
			grid.Children.Add(CreateColumnSeparator(1));
			grid.Children.Add(CreateCell("District", 2));
			grid.Children.Add(CreateColumnSeparator(3));
			grid.Children.Add(CreateCell("Additional", 4));
			grid.Children.Add(CreateColumnSeparator(5));
			grid.Children.Add(CreateCell("StartDate", 6));
			grid.Children.Add(CreateColumnSeparator(7));
			grid.Children.Add(CreateCell("EndDate", 8));

			var bottomLine = new BoxView();
			Grid.SetRow(bottomLine, 3);
			Grid.SetColumn(bottomLine, 0);
			// The bottom line spans all nine columns and is always shown, so each row is closed
			// off even when there is no comment.
			Grid.SetColumnSpan(bottomLine, 9);
			bottomLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "textColor");
			grid.Children.Add(bottomLine);

			var commentPanel = new StackLayout
			{
				Margin = new Thickness(10d, 0d, 0d, 0d),
				HorizontalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical
			};
			// The comment sits in the Auto row, spanning the full width.
			Grid.SetRow(commentPanel, 2);
			Grid.SetColumn(commentPanel, 0);
			Grid.SetColumnSpan(commentPanel, 9);
			commentPanel.SetBinding(VisualElement.IsVisibleProperty, "IsCommentVisible");

			var commentCaption = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 12d,
				Text = "Uwagi: ",
				VerticalTextAlignment = TextAlignment.Center
			};
			commentCaption.SetDynamicResource(Label.TextColorProperty, "textColor");
			commentPanel.Children.Add(commentCaption);

			var commentText = new Label
			{
				FontSize = 12d,
				VerticalTextAlignment = TextAlignment.Center
			};
			commentText.SetBinding(Label.TextProperty, "CommentText");
			commentText.SetDynamicResource(Label.TextColorProperty, "textColor");
			commentPanel.Children.Add(commentText);

			grid.Children.Add(commentPanel);

			// The line is hidden together with the comment, but row 1 keeps its fixed 1-unit
			// height either way.
			var commentLine = new BoxView { HeightRequest = 1d };
			Grid.SetRow(commentLine, 1);
			Grid.SetColumn(commentLine, 0);
			Grid.SetColumnSpan(commentLine, 9);
			commentLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "textColor");
			commentLine.SetBinding(VisualElement.IsVisibleProperty, "IsCommentVisible");
			grid.Children.Add(commentLine);

			return new ViewCell { View = grid };
		}
	}
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelsaVel.Views
{
	/// <summary>
	/// A <see cref="ContentControl"/> whose <see cref="UIElement.IsEnabled"/> value is
	/// coerced to false while its visual parent is disabled (unless it has been set locally),
	/// and which re-coerces the <see cref="UIElement.IsEnabled"/> value of its visual
	/// children whenever its own value changes.
	/// </summary>
	public class CoercedEnabledContentControl : ContentControl
	{
		static CoercedEnabledContentControl()
		{
			// Overrides the default IsEnabled property metadata to include
			// a property changed handler - so we know WHEN to evaluate.

			IsEnabledProperty.OverrideMetadata(typeof(CoercedEnabledContentControl),
				new UIPropertyMetadata(true, IsEnabledChanged, CoerceIsEnabled));
		}

		private static void IsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// When this control's IsEnabled property has changed, we
			// coerce the IsEnabled property on its children.

			for(int c = VisualTreeHelper.GetChildrenCount(d), i = 0; i < c; i++)
			{
				var child = VisualTreeHelper.GetChild(d, i);
				child.CoerceValue(IsEnabledProperty);
			}
		}

		private static object? CoerceIsEnabled(DependencyObject d, object basevalue)
		{
			// When the IsEnabled property is being coerced, we need to check our
			// parent - unless the property has been set locally.

			var parent = VisualTreeHelper.GetParent(d) as FrameworkElement;
			// A local value on the child wins over a disabled parent. A parent that is not a
			// FrameworkElement is treated as absent.
			if(parent != null && !parent.IsEnabled &&
				(d.ReadLocalValue(IsEnabledProperty) == DependencyProperty.UnsetValue))
			{
				return false;
			}

			return basevalue;
		}
	}
}

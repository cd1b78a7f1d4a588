namespace VelsaVel.Views
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Provides the Drawing attached property for buttons.
    /// </summary>
    public static class Buttons
    {
        #region Drawing attached property

        /// <summary>
        /// Identifies the Drawing attached property which can be retrieved by code
        /// or persisted in a XAML file.
        /// </summary>
        ///
        /// <value>
        /// Null by default.
        /// </value>
        public static readonly DependencyProperty DrawingProperty =
            DependencyProperty.RegisterAttached(
                "Drawing",
                typeof(Drawing),
                typeof(Buttons),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Sets the Drawing attached property.</summary>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="element"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        public static void SetDrawing(UIElement element, Drawing value)
        {
            // Attached properties can only be set on an actual element, so null is rejected here
            // at once.
            if (element is null) throw new ArgumentNullException(nameof(element));
            element.SetValue(DrawingProperty, value);
        }

        /// <summary>Retrieves the value of the <see cref="DrawingProperty"/> attached property.</summary>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="element"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        public static Drawing GetDrawing(UIElement element)
        {
            if (element is null) throw new ArgumentNullException(nameof(element));
            // The cast only succeeds because the property is registered with type Drawing; an
            // unset property returns the null default.
            return (Drawing)element.GetValue(DrawingProperty);
        }

        #endregion // Drawing attached property
    }
}

/*
 * Tracks one data-grid column's state: whether it is shown, whether every value fed to it was
 * numeric, and its width. Callers Reset the column, pass values through Consider, then call
 * SetVisibleIfApplicable to apply the wanted visibility. The visible and numeric flags are
 * mirrored into WPF Visibility and HorizontalAlignment values for binding.
 */
namespace VelsaVel.Views
{
    using System.Windows;
    using System.Windows.Controls;

    using VelsaVel.Model;

    public class GridColumnViewModel : BaseViewModel
    {
        /// <summary>
        /// Whether any non-empty value has been seen. SetVisibleIfApplicable shows the column only
        /// when this is set.
        /// </summary>
        private bool hasAny;
        private bool isVisible;
        private bool isNumeric;
        private DataGridLength width;

        public bool IsVisible
        {
            get => this.isVisible;
            set
            {
                this.Set(nameof(this.IsVisible), ref this.isVisible, value);
                // Visibility has a private setter, so its change notification is raised here by
                // hand on every set, even when nothing changed.
                this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.RaisePropertyChanged(nameof(this.Visibility));
            }
        }

        public Visibility Visibility { get; private set; }

        public bool IsNumeric
        {
            get => this.isNumeric;
            set
            {
                this.Set(nameof(this.IsNumeric), ref this.isNumeric, value);
                // Numeric columns are right-aligned and all others left-aligned.
                this.HorizontalAlignment = value ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                this.RaisePropertyChanged(nameof(this.HorizontalAlignment));
            }
        }

        public DataGridLength Width
        {
            get => this.width;
            set => this.Set(nameof(this.Width), ref this.width, value);
        }

        public HorizontalAlignment HorizontalAlignment { get; private set; }

        /// <summary>
        /// Shows the column only when the caller asks for it and hasAny is set. For example,
        /// desired true with no non-empty value seen keeps the column collapsed.
        /// </summary>
        public void SetVisibleIfApplicable(bool desiredVisibility)
        {
            if (desiredVisibility)
            {
                if (this.hasAny)
                {
                    this.IsVisible = true;
                }
                else
                {
                    this.IsVisible = false;
                }
            }
            else
            {
                this.IsVisible = false;
            }
        }

        public void Reset()
        {
            this.hasAny = false;
            this.IsVisible = false;
            // Starts as numeric so that one non-numeric value seen later can clear it. The flag
            // doesn't return to true until the next Reset.
            this.IsNumeric = true;
        }

        /// <summary>
        /// Example after Reset: a non-empty numeric identifier makes the column visible and
        /// right-aligned. A later non-numeric one keeps it visible but switches it to left
        /// alignment. Null is ignored.
        /// </summary>
        public void Consider(DalrevoIdentifier number)
        {
            if (number == null)
            {
                return;
            }

            if (!number.IsEmpty)
            {
                this.IsVisible = true;
            }

            if (!number.IsNumeric)
            {
                this.IsNumeric = false;
            }

            // hasAny follows IsVisible, so an empty identifier can't set it, but once the column
            // is visible it becomes true.
            this.hasAny = this.IsVisible;
        }

        public void Consider(string text)
        {
            // Whitespace-only text counts as empty. Unlike the identifier overload, text never
            // changes IsNumeric.
            if (!string.IsNullOrWhiteSpace(text))
            {
                this.hasAny = this.IsVisible = true;
            }
        }
    }
}

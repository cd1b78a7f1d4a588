/*
 * Pairs an item with a selection flag that raises PropertyChanged only when IsSelected actually
 * changes.
 */
namespace VelsaVel.Views
{
	public class CheckBoxListItem<T> : BaseViewModel
	{
		public CheckBoxListItem(T item, bool isSelected)
		{
			Item = item;
			this.isSelected = isSelected;
		}

		public T Item { get; }

		private bool isSelected;
		public bool IsSelected
		{
			get => this.isSelected;
			set => Set(nameof(IsSelected), ref this.isSelected, value);
		}
	}
}

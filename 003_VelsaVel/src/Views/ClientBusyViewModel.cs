/*
 * Child busy view model that holds no busy state of its own: every busy query, depth change,
 * suspend or resume, and command creation is forwarded to the parent given at construction. It
 * re-raises the parent's IsBusy, IsBusyVisible and IsNotBusy change notifications under the same
 * names, so bindings on the child update.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.Input;

namespace VelsaVel.Views
{
	public class ClientBusyViewModel : BusyViewModel
	{
		protected BusyViewModel ParentViewModel { get; }

		protected ClientBusyViewModel(BusyViewModel parent)
		{
			this.ParentViewModel = parent ?? throw new ArgumentNullException(nameof(parent));
			this.ParentViewModel.PropertyChanged += ParentViewModel_PropertyChanged;
		}

		private void ParentViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			switch(e.PropertyName)
			{
				// Other parent property changes, including BusyReason, are not re-raised.
				case nameof(IsBusy):
				case nameof(IsBusyVisible):
				case nameof(IsNotBusy):
					RaisePropertyChanged(e.PropertyName);
					break;
			}
		}

		public override bool IsBusy => this.ParentViewModel.IsBusy;
		public override bool IsBusyVisible => this.ParentViewModel.IsBusyVisible;
		public override bool IsNotBusy => this.ParentViewModel.IsNotBusy;
		public override string? BusyReason => this.ParentViewModel.BusyReason;

		public override void IncrementBusyDepth(string reason)
			=> this.ParentViewModel.IncrementBusyDepth(reason);

		public override void DecrementBusyDepth()
			=> this.ParentViewModel.DecrementBusyDepth();

		/// <summary>
		/// Sealed, so derived classes cannot bypass the parent's command creation.
		/// </summary>
		public sealed override RelayCommand CreateBusyCommand(Action action)
			=> this.ParentViewModel.CreateBusyCommand(action);

		public sealed override RelayCommand CreateBusyCommand(Action action, Func<bool> canExecute)
			=> this.ParentViewModel.CreateBusyCommand(action, canExecute);

		public override void ResumeBusyIndication()
			=> this.ParentViewModel.ResumeBusyIndication();

		public override void SuspendBusyIndication()
			=> this.ParentViewModel.SuspendBusyIndication();
	}
}

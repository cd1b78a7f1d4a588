/*
 * Defines the busy-state contract: a nesting busy depth with a reason, a visibility flag that can
 * be suspended, and commands created through the view model so they can follow its busy state.
 * BusyToken pairs an increment with a decrement in a using block.
 */
using System;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.Input;

namespace VelsaVel.Views
{
	/// <summary>
	/// The struct keeps no disposed flag, so disposing the same token twice decrements twice.
	/// </summary>
	public readonly struct BusyToken : IDisposable
	{
		private readonly BusyViewModel vm;

		internal BusyToken(BusyViewModel vm)
		{
			this.vm = vm ?? throw new ArgumentNullException(nameof(vm));
		}
		public void Dispose()
		{
			this.vm.DecrementBusyDepth();
		}
	}

	public abstract class BusyViewModel : BaseViewModel
	{
		public abstract RelayCommand CreateBusyCommand(Action action);
		public RelayCommand CreateBusyAsyncCommand(Func<Task> actionAsync)
		{
			void Action()
			{
				// The returned task is discarded, so the command finishes as soon as the action
				// first yields, and its exceptions are not observed here.
				_ = actionAsync();
			}

			return CreateBusyCommand(Action);
		}

		public abstract RelayCommand CreateBusyCommand(Action action, Func<bool> canExecute);
		public RelayCommand CreateBusyAsyncCommand(Func<Task> actionAsync, Func<bool> canExecute)
		{
			void Action()
			{
				_ = actionAsync();
			}

			return CreateBusyCommand(Action, canExecute);
		}

		public BusyToken IncrementScopedBusyDepth(string reason)
		{
			IncrementBusyDepth(reason);
			return new BusyToken(this);
		}
		public abstract void IncrementBusyDepth(string reason);
		public abstract void DecrementBusyDepth();

		public abstract bool IsBusy { get; }
		public abstract bool IsBusyVisible { get; }
		public abstract bool IsNotBusy { get; }

		public abstract string BusyReason { get; }

		public abstract void SuspendBusyIndication();
		public abstract void ResumeBusyIndication();

		protected BusyViewModel() { }

		/// <summary>
		/// Provides a hook for derived classes that is called when <see cref="IsBusy"/> changes.
		/// </summary>
		protected virtual void IsBusyChanged()
		{ }
	}
}

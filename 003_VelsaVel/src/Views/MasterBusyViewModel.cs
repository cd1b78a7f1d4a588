/*
 * Holds busy state for a tree of view models. A depth counter turns IsBusy on at the first
 * increment and off when it returns to zero. Each transition raises IsBusy and IsNotBusy, calls
 * IsBusyChanged, refreshes every registered command's can-execute, and updates IsBusyVisible,
 * which SuspendBusyIndication and ResumeBusyIndication can freeze.
 */
using System;
using System.Collections.Generic;

using CommunityToolkit.Mvvm.Input;

using Sfcd.Utility;

namespace VelsaVel.Views
{
	public abstract class MasterBusyViewModel : BusyViewModel
	{
		private readonly List<RelayCommand> busyCommands = new();

		protected void RegisterBusyCommand(RelayCommand command)
		{
			if(command == null)
			{
				throw new ArgumentNullException(nameof(command));
			}
			this.busyCommands.Add(command);
		}

		public sealed override RelayCommand CreateBusyCommand(Action action)
		{
			var cmd = new RelayCommand(action, () => IsNotBusy);
			this.busyCommands.Add(cmd);
			return cmd;
		}
		public sealed override RelayCommand CreateBusyCommand(Action action, Func<bool> canExecute)
		{
			// The custom canExecute replaces the IsNotBusy check, but the command is still
			// refreshed on each busy transition.
			var cmd = new RelayCommand(action, canExecute);
			this.busyCommands.Add(cmd);
			return cmd;
		}

		private int busyDepth;
		public override void IncrementBusyDepth(string reason)
		{
			// Example: Increment("Loading") then Increment("Saving") leaves depth 2 with the
			// reason still "Loading", because only the step from 0 to 1 sets it. Two decrements
			// return to 0 and clear IsBusy and the reason.
			this.busyDepth++;
			if(!IsBusy)
			{
				SetIsBusy(reason);
			}
		}
		public override void DecrementBusyDepth()
		{
			if(this.busyDepth == 0)
			{
				throw new InvalidOperationException("Not in a busy state.");
			}
			this.busyDepth--;
			if(this.busyDepth == 0)
			{
				SetIsBusy(null);
			}
		}

		private string? busyReason = string.Empty;
		private bool isBusy;

		public override bool IsBusy => this.isBusy;
		public override string? BusyReason => this.busyReason;

		private void SetIsBusy(string? reason)
		{
			var value = reason is not null;
			if(Set(nameof(IsBusy), ref this.isBusy, value))
			{
				RaisePropertyChanged(nameof(IsNotBusy));
				IsBusyChanged();

				foreach(var cmd in this.busyCommands)
				{
					cmd.NotifyCanExecuteChanged();
				}

				SetIsBusyVisible(value);
			}

			// A busy call whose reason IsSet rejects gets "Working..." through Coalesce; leaving
			// the busy state resets the reason to empty.
			if(value && !reason.IsSet())
			{
				reason = reason.Coalesce("Working...");
			}
			else if(!value)
			{
				reason = string.Empty;
			}

			Set(nameof(this.BusyReason), ref this.busyReason, reason);
		}

		private bool isBusyVisible;

		public override bool IsBusyVisible => this.isBusyVisible;

		private void SetIsBusyVisible(bool value)
		{
			// A busy transition while suspended throws here, after IsBusy and the commands have
			// already been updated, so transitions must not happen between suspend and resume.
			if(this.isBusyVisibleSuspended)
			{
				throw new InvalidOperationException("IsBusyVisible has been suspended. The value cannot be changed.");
			}
			Set(nameof(IsBusyVisible), ref this.isBusyVisible, value);
		}

		public override bool IsNotBusy => !this.isBusy;

		private bool wasBusyVisible = false;
		private bool isBusyVisibleSuspended = false;

		public override void SuspendBusyIndication()
		{
			this.wasBusyVisible = this.IsBusyVisible;
			// Visibility is hidden before the suspended flag is set, because SetIsBusyVisible
			// throws once it is set. A second suspend without a resume therefore throws.
			SetIsBusyVisible(false);
			this.isBusyVisibleSuspended = true;
		}
		public override void ResumeBusyIndication()
		{
			if(this.IsBusyVisible)
			{
				throw new InvalidOperationException("IsBusyVisible is not false.");
			}
			this.isBusyVisibleSuspended = false;
			SetIsBusyVisible(this.wasBusyVisible);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using CommunityToolkit.Mvvm.ComponentModel;

namespace VelsaVel.Views
{
	/// <summary>
	/// Base view model that adds change-checked setters and optional broadcasting on top of
	/// ObservableRecipient.
	/// </summary>
	public abstract class BaseViewModel : ObservableRecipient
	{
		/// <summary>
		/// Performs the underlying <c>Equals</c> and <c>Assignment</c> operations
		/// of the property and raises the <see cref="ObservableObject.PropertyChanged"/>
		/// event if they are not equal.
		/// </summary>
		/// <param name="propertyName">
		/// The name of the property being set.
		/// </param>
		/// <param name="field">
		/// A reference to the field of the property.
		/// </param>
		/// <param name="newValue">
		/// The field's new value.
		/// </param>
		/// <param name="broadcast">
		/// True to also broadcast the new value with <see cref="ObservableRecipient.Broadcast{T}(T, T, string)"/>.
		/// </param>
		/// <typeparam name="T">
		/// The data type of the property.
		/// </typeparam>
		/// <returns>
		/// True if the Equals check fails (i.e. the new value
		/// is not equal to the old value); false otherwise.
		/// </returns>
		protected bool Set<T>(string propertyName, ref T field, T newValue, bool broadcast = false)
		{
			// Uses the default comparer, so reference types without an Equals override are
			// compared by reference, and setting the same value raises nothing.
			if(EqualityComparer<T>.Default.Equals(field, newValue))
			{
				return false;
			}

			T oldValue = field;
			field = newValue;
			// Raised after the field is assigned, so handlers that read the property see the new
			// value.
			RaisePropertyChanged(propertyName, oldValue, field, broadcast);

			return true;
		}

		/// <summary>
		/// <see cref="Set{T}(string, ref T, T, bool)"/> for the calling property.
		/// </summary>
		protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string? propertyName = null)
			=> Set(propertyName!, ref field, newValue);

		/// <inheritdoc cref="ObservableRecipient.RaisePropertyChanged{T}(string, T, T, bool)"/>
		public virtual void RaisePropertyChanged<T>([CallerMemberName] string? propertyName = null,
			T                         oldValue = default,
			T                         newValue = default,
			bool                      broadcast = false) //NOSONAR
		{
			// Null or empty would mean "all properties changed" to WPF. This overload rejects
			// that, while the untyped overload below allows it.
			if(string.IsNullOrEmpty(propertyName))
			{
				throw new ArgumentException("This method cannot be called with an empty string", nameof(propertyName));
			}

			RaisePropertyChanged(propertyName);

			if(broadcast)
			{
				Broadcast(oldValue, newValue, propertyName);
			}
		}

		/// <inheritdoc cref="ObservableObject.OnPropertyChanged(string?)"/>
		public virtual void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
		{
			OnPropertyChanged(propertyName);
		}
	}
}

/*
 * Edits an AdvantageDB connection string as a data source plus a list of extra key/value
 * parameters. Parsing an existing string fills DataSource and AdditionalParameters.
 * RefreshAvailableParameters then rebuilds AvailableParameters as the sorted short property names
 * not yet used, leaving out Data Source. Adding a parameter moves the selected name from the
 * available list into the parameter list, and removing one puts it back at a sorted position.
 * Validation requires a non-blank data source and builds the string only from parameters whose
 * values are not blank.
 */
namespace VelsaVel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using CommunityToolkit.Mvvm.Input;
	using VelsaVel.Data;
	using Advantage.Data.Provider;
	using VelsaVel.Data.Advantage;
	using VelsaVel.Services;
	using VelsaVel.Views;
	using Sfcd.Utility;

	public class AdvantageDbSettingsViewModel : DbSettingsViewModel
	{
		private string dataSourceValue;

		private string selectedNewParameterValue;

		private WebServiceParameter selectedParameterValue;

		public AdvantageDbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session) : base(parent, session)
		{
			this.AddNewParameterCommand = new RelayCommand(this.AddNewParameter, this.CanAddNewParameter);
			this.RemoveParameterCommand = new RelayCommand(this.RemoveParameter, this.CanRemoveSelectedParameter);
		}

		public string DataSource
		{
			get
			{
				return this.dataSourceValue;
			}
			set
			{
				this.SetNonNullTrimmedStringParameter(nameof(this.DataSource), ref this.dataSourceValue, value ?? "");
			}
		}

		public ObservableCollection<string> AvailableParameters { get; } = new ObservableCollection<string>();

		public ObservableCollection<WebServiceParameter> AdditionalParameters { get; } = new ObservableCollection<WebServiceParameter>();

		/// <summary>
		/// Computed once for the type: each long property name of the builder is mapped to its
		/// short name, duplicate short names collapse to one, and Data Source is dropped because it
		/// has its own field. The sort uses the default string comparer.
		/// </summary>
		private static readonly IList<string> _allDistinctShortPropertyNamesSorted =
			AdsConnectionStringBuilder.AllLongPropertyNames
			.Select(lpn => AdsConnectionStringBuilder.GetPropertyShortName(lpn))
			.Where(spn => spn != "Data Source")
			.Distinct()
			.OrderBy(spn => spn)
			.ToList();

		/// <summary>
		/// Called after AdditionalParameters is replaced wholesale. It selects the first remaining
		/// name, or null when every name is in use; through the SelectedNewParameter setter, that
		/// null also disables the add command.
		/// </summary>
		private void RefreshAvailableParameters()
		{
			this.AvailableParameters.Clear();
			foreach (var shortName in _allDistinctShortPropertyNamesSorted)
			{
				if (!this.AdditionalParameters.Any(wsp => wsp.Key == shortName))
				{
					this.AvailableParameters.Add(shortName);
				}
			}
			this.SelectedNewParameter = this.AvailableParameters.FirstOrDefault();
		}

		public bool SelectedNewParameterEnabled
		{
			get
			{
				return this.AvailableParameters.Count > 0;
			}
		}

		public RelayCommand AddNewParameterCommand { get; }

		public RelayCommand RemoveParameterCommand { get; }

		[SuppressMessage("Maintainability", "CA1508:Avoid dead conditional code", Justification = "Actually does not check before dereference.")]
		private void AddNewParameter()
		{
			var keyToAdd = this.SelectedNewParameter;
			if (!keyToAdd.IsSet())
			{
				return;
			}

			// The same name is passed for both constructor arguments, as
			// BestEffortPopulateFromConnectionStringImpl also does.
			this.AdditionalParameters.Add(new WebServiceParameter(keyToAdd, keyToAdd));
			this.AvailableParameters.Remove(keyToAdd);

			// Moving the selection to the first remaining name keeps the add command ready for the
			// next addition. With nothing left the selection becomes null and CanAddNewParameter
			// turns false.
			var first = this.AvailableParameters.FirstOrDefault();
			this.SelectedNewParameter = first;
		}

		private bool CanAddNewParameter()
		{
			return (this.AvailableParameters.Count > 0)
				&& !string.IsNullOrWhiteSpace(this.SelectedNewParameter);
		}

		private void RemoveParameter()
		{
			var parameter = this.SelectedParameter;
			if (parameter is null)
			{
				return;
			}

			this.AdditionalParameters.Remove(parameter);

			// insert so sorted
			var i = 0;
			// Scans the whole list and keeps the position just after the last name that sorts
			// lower, ignoring case. For example, removing Beta with [Alpha, Gamma] available gives
			// i = 1 and then [Alpha, Beta, Gamma]. With an empty list i stays 0.
			for (var j = 0; j < this.AvailableParameters.Count; ++j)
			{
				var p = this.AvailableParameters[j];
				if (string.Compare(parameter.Key, p, StringComparison.OrdinalIgnoreCase) > 0)
				{
					i = j + 1;
				}
			}
			this.AvailableParameters.Insert(i, parameter.Key);
		}

		private bool CanRemoveSelectedParameter()
		{
			// The Contains check keeps the command off when the selection points at an item that
			// is no longer in the list.
			return (this.SelectedParameter is not null)
				&& this.AdditionalParameters.Contains(this.SelectedParameter);
		}

		public string SelectedNewParameter
		{
			get
			{
				return this.selectedNewParameterValue;
			}
			set
			{
				// Set reports whether the value actually changed; only then are the enabled flag
				// and the add command's CanExecute re-evaluated.
				bool changed = this.Set(nameof(this.SelectedNewParameter), ref this.selectedNewParameterValue, value);
				if (changed)
				{
					this.RaisePropertyChanged(nameof(this.SelectedNewParameterEnabled));
					this.AddNewParameterCommand.NotifyCanExecuteChanged();
				}
			}
		}

		public WebServiceParameter SelectedParameter
		{
			get
			{
				return this.selectedParameterValue;
			}
			set
			{
				bool changed = this.Set(nameof(this.SelectedParameter), ref this.selectedParameterValue, value);
				if (changed)
				{
					this.RemoveParameterCommand.NotifyCanExecuteChanged();
				}
			}
		}

		protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string possiblyInvalidConnectionString)
		{
			// Any target system whose database type is not AdvantageDB throws instead of filling
			// these fields.
			if (targetSystem.GetDatabaseType() != DatabaseType.AdvantageDb)
			{
				throw new ArgumentOutOfRangeException(nameof(targetSystem), targetSystem, "TargetSystem must be an AdvantageDB-based CRM.");
			}

			var builder = AdvantageDbUtility.ParseConnectionString(possiblyInvalidConnectionString);

			this.DataSource = builder.DataSource ?? string.Empty;
			this.AdditionalParameters.Clear();

			foreach (var property in builder.GetPropertiesInUse())
			{
				// Data Source is matched without regard to case and skipped, since it already went
				// into DataSource above.
				if (property.Key.EqualsIns("Data Source"))
				{
					continue; // did this
				}

				var p = new WebServiceParameter(property.Key, property.Key);
				// A null property value becomes an empty string.
				p.Value = property.Value?.ToString() ?? string.Empty;
				this.AdditionalParameters.Add(p);
			}

			// Refreshing last makes the available names exclude the keys that were just parsed.
			this.RefreshAvailableParameters();
		}

		protected override void ResetAllParameters()
		{
			this.DataSource = string.Empty;
			this.AdditionalParameters.Clear();
			this.RefreshAvailableParameters();
		}

		protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
		{
			if (!string.IsNullOrWhiteSpace(this.DataSource))
			{
				string connectionString = this.CreateConnectionString();
				return new CurrentParametersAreValid(connectionString);
			}
			else
			{
				// A blank or whitespace data source is the only failure; parameter values are not
				// checked here.
				return new CurrentParametersAreInvalid("", "Specify an AdvantageDB data source.");
			}
		}

		private string CreateConnectionString()
		{
			// Parameters with blank values are left out, so a row that was added but never filled
			// in does not reach the string. NameValueCollection.Add on a repeated key appends to
			// that key's values.
			var additionalParameters = this.AdditionalParameters
				.Where(wsp => !string.IsNullOrWhiteSpace(wsp.Value))
				.Aggregate(new System.Collections.Specialized.NameValueCollection(), (nvc, wsp) =>
				{
					nvc.Add(wsp.Key, wsp.Value);
					return nvc;
				});
			var connectionString = AdvantageDbUtility.GetConnectionString(this.DataSource, additionalParameters);
			return connectionString;
		}
	}
}

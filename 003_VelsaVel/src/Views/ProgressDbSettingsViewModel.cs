/*
 * View model for editing a Progress ODBC connection. It fills its fields from an existing
 * connection string on a best-effort basis, rebuilds a string through ProgressUtility, and
 * validates the result. Values are read first from OdbcConnectionStringBuilder and otherwise by a
 * case-insensitive search of the raw text. Validation accepts either a DSN or a full set of host,
 * database, user, password and nonzero port.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using VelsaVel.Data;
using VelsaVel.Services;

using Sfcd.Utility;

namespace VelsaVel.Views
{
	public class ProgressDbSettingsViewModel : DbSettingsViewModel
	{
		public ProgressDbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session)
			: base(parent, session)
		{ }

		public string DataSourceName
		{
			get => this.dataSourceNameValue;
			set => SetNonNullTrimmedStringParameter(nameof(DataSourceName), ref this.dataSourceNameValue, value);
		}
		private string dataSourceNameValue = string.Empty;

		public string OdbcDriver
		{
			get => this.odbcDriverValue;
			set => SetNonNullTrimmedStringParameter(nameof(OdbcDriver), ref this.odbcDriverValue, value);
		}
		private string odbcDriverValue = string.Empty;


		public string Host
		{
			get => this.hostValue;
			set => SetNonNullTrimmedStringParameter(nameof(Host), ref this.hostValue, value);
		}
		private string hostValue = string.Empty;

		public ushort Port
		{
			get => this.portValue;
			set => SetParameter(nameof(Port), ref this.portValue, value);
		}
		private ushort portValue;

		public string Database
		{
			get => this.databaseValue;
			set => SetNonNullTrimmedStringParameter(nameof(Database), ref this.databaseValue, value);
		}
		private string databaseValue = string.Empty;

		public string UserId
		{
			get => this.userIdValue;
			set => SetNonNullTrimmedStringParameter(nameof(UserId), ref this.userIdValue, value);
		}
		private string userIdValue = string.Empty;

		public string Password
		{
			get => this.passwordValue;
			set => SetNonNullTrimmedStringParameter(nameof(Password), ref this.passwordValue, value);
		}
		private string passwordValue = string.Empty;

		#region BestEffortPopulateFromConnectionString

		/// <summary>
		/// Non-Progress targets are rejected, and a string the builder cannot parse makes its
		/// constructor throw. Each field is either taken from the string or cleared, and a missing
		/// driver falls back to ProgressUtility's default driver name.
		/// </summary>
		protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string? possiblyInvalidConnectionString)
		{
			var dbType = targetSystem.GetDatabaseType();
			if(dbType != DatabaseType.Progress)
			{
				throw new ArgumentOutOfRangeException(nameof(targetSystem), targetSystem, "TargetSystem must be a Progress-based CRM.");
			}

			string cs = possiblyInvalidConnectionString;
			OdbcConnectionStringBuilder? csb = new OdbcConnectionStringBuilder(possiblyInvalidConnectionString);

			if(csb != null && csb.Driver.IsSet())
			{
				OdbcDriver = csb.Driver;
			}
			else
			{
				OdbcDriver = ProgressUtility.DataDirect32BitOdbcDriverName;
			}

			if(TryGetParsedValue(cs, csb, "HOST", out string host))
			{
				Host = host;
			}
			else
			{
				Host = string.Empty;
			}

			if(TryGetParsedValue(cs, csb, "DB", out string db))
			{
				Database = db;
			}
			else
			{
				Database = string.Empty;
			}

			if(TryGetParsedValue(cs, csb, "UID", out string uid))
			{
				UserId = uid;
			}
			else
			{
				UserId = string.Empty;
			}

			if(TryGetParsedValue(cs, csb, "PWD", out string pwd))
			{
				Password = pwd;
			}
			else
			{
				Password = string.Empty;
			}

			if(TryGetParsedValue(cs, csb, "PORT", out ushort port))
			{
				Port = port;
			}
			else
			{
				Port = 0;
			}
		}

		private static bool TryGetParsedValue(string cs, OdbcConnectionStringBuilder csb,
			string name, [NotNullWhen(true)] out string value)
		{
			// Builder values are used first: strings as they are, and other convertible values
			// formatted with FmtInv.
			if(csb != null && csb.TryGetValue(name, out object? objValue))
			{
				if(objValue is string s)
				{
					value = s;
					return true;
				}

				if(objValue is IConvertible c)
				{
					value = c.FmtInv();
					return true;
				}
			}

			// Fallback takes the text between "NAME=" and the next ';'. For example,
			// "HOST=db1;PORT=2500;" gives "db1" for HOST. The lookup succeeds only if the result
			// IsSet.
			value = cs.GetSubstringBetween(name + "=", ";", StringComparison.OrdinalIgnoreCase);
			return value.IsSet();
		}

		private static bool TryGetParsedValue(string cs, OdbcConnectionStringBuilder csb,
			string name, out ushort value)
		{
			value = default;

			// A non-integer or a value outside 0 to 65535 fails: "70000" returns false with value
			// 0, so Port becomes 0.
			bool success = TryGetParsedValue(cs, csb, name, out string rawValue)
						&& ushort.TryParse(rawValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

			return success;
		}
		#endregion

		protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
		{
			// A builder failure takes priority over the completeness check and carries its own
			// error text.
			if(!TryCreateConnectionString(out var cs, out var errMsg))
			{
				return new CurrentParametersAreInvalid(cs, errMsg);
			}

			// Example: DSN empty, with host, database, user and password set but Port 0, is
			// invalid. A DataSourceName alone is enough regardless of the others. The driver is
			// not checked here.
			var hasIndividualParameters = Host.IsSet() && this.databaseValue.IsSet()
										&& UserId.IsSet() && Password.IsSet()
										&& Port != 0;

			var hasDataSourceName = DataSourceName.IsSet();

			if(hasDataSourceName || hasIndividualParameters)
			{
				return new CurrentParametersAreValid(cs);
			}
			return new CurrentParametersAreInvalid(cs, "An ODBC Data Source Name (DSN) and/or sufficient individual connection parameters must be specified.");
		}

		/// <summary>
		/// Zero means no port and is passed to the builder as null.
		/// </summary>
		private ushort? GetPortOrNull() => this.portValue == 0? null : this.portValue;

		private bool TryCreateConnectionString([NotNullWhen(true)] out string? cs, [NotNullWhen(false)] out string? errMsg)
		{
			try
			{
				// Each value passes through IsSetOrNull first. Only ArgumentException,
				// FormatException and KeyNotFoundException become an error message, holding the
				// full exception text; other exceptions propagate.
				var csb = ProgressUtility.CreateConnectionStringBuilder(
					OdbcDriver.IsSetOrNull(), DataSourceName.IsSetOrNull(), this.databaseValue.IsSetOrNull(),
					Host.IsSetOrNull(), GetPortOrNull(), this.userIdValue.IsSetOrNull(), this.passwordValue.IsSetOrNull()
				);
				cs = csb.ToString();
				errMsg = null;
				return true;
			}
			catch(Exception ex) when(ex is ArgumentException or FormatException or KeyNotFoundException)
			{
				cs = null;
				errMsg = ex.ToString();
				return false;
			}
		}

		/// <summary>
		/// Restores the default driver and clears every other field, including Port 0, which
		/// GetPortOrNull treats as unset.
		/// </summary>
		protected override void ResetAllParameters()
		{
			OdbcDriver = ProgressUtility.DataDirect32BitOdbcDriverName;

			DataSourceName = string.Empty;
			Host = string.Empty;
			Port = 0;
			Database = string.Empty;
			UserId = string.Empty;
			Password = string.Empty;
		}
	}
}

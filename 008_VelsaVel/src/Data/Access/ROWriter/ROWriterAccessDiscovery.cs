/*
 * Finds Access data sources by reading two HKCU registry keys, each naming a folder and a file,
 * and turns every path found into a connection string using the best installed provider and no
 * password. Each success adds a configuration marked as discovered. If neither key yields one, the
 * unconfigured prototype is returned as the only entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using VelsaVel.Config;

namespace VelsaVel.Data.Access.ROWriter
{
	public class ROWriterAccessDiscovery : IDataSourceDiscovery
	{
		public TargetSystem ForTargetSystem => TargetSystem.ROWriterAccess;

		public async Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, Boolean networkDiscovery, System.Threading.CancellationToken cancellationToken)
		{
			var result = new List<DataSourceDefaultConfig>();
			{
				string mdbPath = GetMdbPathFromRegistry(@"Software\Progressive Automotive Systems\R.O. Writer", "DataPath", "DataFile");
				if (mdbPath != null)
				{
					string connectionString = await AccessUtility.CreateBestConnectionStringAsync(mdbPath, password: null).ConfigureAwait(false);
					if (connectionString != null)
					{
						// Both registry locations are checked independently, so two entries result
						// when both resolve, even if they name the same file.
						result.Add(new DataSourceDefaultConfig(ROWriterAccessDataSource.PrototypeConfig, discoveryWasSuccessful: true, connectionString: connectionString));
					}
				}
			}
			{
				string mdbPath = GetMdbPathFromRegistry(@"Software\Progressive Automotive Systems\R.O. Writer\DataSets", "DataPath1", "DataFile1");
				if (mdbPath != null)
				{
					string connectionString = await AccessUtility.CreateBestConnectionStringAsync(mdbPath, password: null).ConfigureAwait(false);
					if (connectionString != null)
						result.Add(new DataSourceDefaultConfig(ROWriterAccessDataSource.PrototypeConfig, discoveryWasSuccessful: true, connectionString: connectionString));
				}
			}
			{
				// Guarantees a non-empty list: the prototype config stands in when nothing was
				// discovered.
				if (result.Count == 0)
					result.Add(ROWriterAccessDataSource.PrototypeConfig);
			}
			return result;
		}

		/// <summary>
		/// Returns null when the key is absent, a value is missing or not a plain String, or
		/// reading fails with one of the caught exceptions; ExpandString values are rejected as
		/// well.
		/// </summary>
		private static string GetMdbPathFromRegistry(string keyPath, string dataPathValueName, string fileNameValueName)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, writable: false))
			{
				if (key == null)
					return null;

				try
				{
					// Get their "kinds":
					RegistryValueKind dataPathKind = key.GetValueKind(dataPathValueName);
					if (dataPathKind != RegistryValueKind.String)
						return null;

					RegistryValueKind fileNameKind = key.GetValueKind(fileNameValueName);
					if (fileNameKind != RegistryValueKind.String)
						return null;

					string dataPath = key.GetValue(dataPathValueName, defaultValue: null, RegistryValueOptions.None) as String;
					if (dataPath != null)
					{
						string dataFile = key.GetValue(fileNameValueName, defaultValue: null, RegistryValueOptions.None) as String;
						if (dataFile != null)
						{
							// For example, D:\Data and shop.mdb give D:\Data\shop.mdb; if the file
							// value is already an absolute path, Path.Combine returns it
							// unchanged.
							string valueValue = Path.Combine(dataPath, dataFile);
							return valueValue;
						}
					}

					return null;
				}
				catch (System.Security.SecurityException)
				{
					// The user does not have the permissions required to read from the registry key.
				}
				catch (IOException)
				{
					// The key has been marked for deletion.
				}
				catch (UnauthorizedAccessException)
				{
					// The user does not have the necessary registry rights.
				}
				return null;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Win32;

using VelsaVel.Model;

using Sfcd.Utility;

namespace VelsaVel.Data.Common.FreedomsoftTraction
{
	internal static class TractionUtility
	{
		public static TractionRepairOrderStatus GetStatus( String statusText )
		{
			// Only the first character is inspected, so "Closed" and "C" map to the same status.
			if( statusText.IsSet() ) return GetStatus( statusText[0] );

			throw new ArgumentException( "Null, empty or whitespace status value.", paramName: nameof(statusText) );
		}

		public static TractionRepairOrderStatus GetStatus( Char statusChar )
		{
			return statusChar switch
			{
				'C' => TractionRepairOrderStatus.Closed,
				'V' => TractionRepairOrderStatus.Void,
				'E' => TractionRepairOrderStatus.Estimate,
				'O' => TractionRepairOrderStatus.Open,

				_ => throw new ArgumentOutOfRangeException( nameof(statusChar), statusChar, message: "Unrecognized status value." )
			};
		}

		public static RepairOrderStatus CreateROStatus( TractionRepairOrderStatus status, Int32 count )
		{
			// The enum's underlying values are the status characters, so casting to Char gives the
			// one-letter identifier that GetStatus parses back.
			String configIdentifierStr = ((Char)status).ToString(); // e.g. `TractionRepairOrderStatus.Closed` is 'C'
			String displayString = status.ToString();
			Boolean isDefault = status == TractionRepairOrderStatus.Open;

			return RepairOrderStatus.FromEnumText( configIdentifierStr, displayString, count, isDataSourceDefault: isDefault );
		}

		private static readonly Object _currentDiscoveryLock = new Object();
		private static Int64 _currentDiscoveryTaskToken = 0L;
		private static Task<IReadOnlyList<String>> _currentDiscoveryTask;

		/// <summary>
		/// Callers passing the same token share one discovery task. A new token starts a fresh scan
		/// and replaces the shared task. Tokens must be 1 or more because 0 is the initial "none
		/// yet" value.
		/// </summary>
		public static Task<IReadOnlyList<String>> DiscoverTractionDatabasesAsync( Int64 token, CancellationToken cancellationToken )
		{
			if( token < 1L ) throw new ArgumentOutOfRangeException( paramName: nameof(token), token, message: "Value cannot be less than 1." );

			lock( _currentDiscoveryLock )
			{
				if( token != _currentDiscoveryTaskToken )
				{
					// Run it in the background, then let the callers await on the current result:
					_currentDiscoveryTaskToken = token;
					// The cancellation token is captured from the caller that started the scan, so
					// cancelling it affects every caller sharing that token.
					_currentDiscoveryTask = Task.Run( () => DiscoverTractionDatabases( cancellationToken ), cancellationToken ).WithWaitCancellation( cancellationToken );

					return _currentDiscoveryTask;
				}
				else
				{
					// The caller is requesting a task that's already running:

					if( _currentDiscoveryTask == null ) throw new InvalidOperationException( $"Encountered {nameof(_currentDiscoveryLock)} == null." );

					return _currentDiscoveryTask;
				}
			}
		}

		/// <summary>
		/// Results are gathered in this order: registry path, local fixed-drive folders, then
		/// mapped shares. Duplicates are not removed.
		/// </summary>
		public static IReadOnlyList<String> DiscoverTractionDatabases( CancellationToken cancellationToken )
		{
			cancellationToken.ThrowIfCancellationRequested();

			List<String> paths = new List<String>();

			// 1. Check Registry
			String? fromReg = GetTireshopDataPathFromRegistry();
			if( fromReg != null ) paths.Add( fromReg );

			cancellationToken.ThrowIfCancellationRequested();

			// 2. Extract drive letters
			List<String>? fromLocalVolumes = GetTireshopLocalVolumePath();
			if( fromLocalVolumes != null ) paths.AddRange( fromLocalVolumes );

			cancellationToken.ThrowIfCancellationRequested();

			// 3. Extract UNC paths
			paths.AddRange( GetTireshopNetworkSharePaths() );

			return paths;
		}

		private static String? GetTireshopDataPathFromRegistry()
		{
			// Open 32-bit node:
			try
			{
				// Forces the 32-bit registry view and also names Wow6432Node explicitly. Access
				// errors are reported as "not found" by returning null.
				using( RegistryKey Part1 = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 ) )
				using( RegistryKey Part2 = Part1.OpenSubKey(
					"SOFTWARE\\" +
					"Wow6432Node\\" +
					"Freedomsoft\\" +
					"WebServer",
					writable: false ) )
				{
					if( Part2 == null ) return null; // <-- Not installed.

					// A non-string DataPath value also yields null.
					return Part2.GetValue( "DataPath" ) as String;
				}
			}
			catch( UnauthorizedAccessException )
			{
				return null;
			}
			catch( SecurityException )
			{
				// (This also can be thrown from OpenBaseKey)
				return null;
			}
		}

		private static List<String>? GetTireshopLocalVolumePath()
		{
			List<String> paths = new List<String>();
			DriveInfo[] localDrives;
			try
			{
				localDrives = DriveInfo.GetDrives();
			}
			catch( IOException )
			{
				return null;
			}
			catch( UnauthorizedAccessException )
			{
				return null;
			}

			foreach( DriveInfo drive in localDrives )
			{
				// Only ready fixed drives are probed, so removable, CD and network drives are
				// skipped.
				if( drive.IsReady && drive.DriveType == DriveType.Fixed )
				{
					// Tireshop's <DataPath>, when stored on a local volume, is `"{0}:\Tireshop\Data\"`, so we'll replicate that:
					String path;

					path = Path.Combine( drive.RootDirectory.FullName, "Tireshop", "Data" );

					try
					{
						if( Directory.Exists( path ) )
						{
							paths.Add( path );
						}
					}
					catch( IOException )
					{
						// Ignore: Drive is not ready (or something)
					}
					catch( UnauthorizedAccessException )
					{
						// Ignore: Directory is inaccessible due to permissions
					}
				}
			}

			return paths;
		}

		private static readonly String[] _tireshopFiles = new String[]
		{
			"ts.exe",
			"TsTest.exe",
			"fs.ini",
			"ads.ini"
		};

		private static List<String> GetTireshopNetworkSharePaths()
		{
			// This takes into account if different tablet/workstations mapped drive letters differently (so the share+mapped paths need to be discovered at runtime).
			List<String> knownTractionPaths = GetKnownSharesFromMappedDriveLetters();

			List<String> paths = new List<String>();

			// Tireshop creates a Data sub-directory under its share root

			foreach( String path in knownTractionPaths )
			{
				try
				{
					DirectoryInfo networkRootDir = new DirectoryInfo( path );

					// A share counts only when all four marker files exist at its root and a data
					// subfolder exists beneath it.
					if( networkRootDir.Exists && ContainsFreedomsoftTractionFiles( networkRootDir.FullName ) )
					{
						DirectoryInfo expectedDataDir = new DirectoryInfo( Path.Combine( networkRootDir.FullName, "data" ) );

						if( expectedDataDir.Exists )
						{
							paths.Add( expectedDataDir.FullName );
						}
					}
				}
				catch( IOException )
				{
					// Ignore - e.g. path is an empty drive
				}
				catch( SecurityException )
				{
					// Ignore: Directory is inaccessible due to permissions
				}
				catch( UnauthorizedAccessException )
				{
					// Ignore: Directory is inaccessible due to permissions
				}
				catch( ArgumentException )
				{
					// Ignore: e.g. a Registry key contained a corrupted value.
				}
			}

			return paths;
		}

		/// <summary>
		/// File probes that throw leave the result unchanged, so an unreadable file is not counted
		/// as missing.
		/// </summary>
		private static Boolean ContainsFreedomsoftTractionFiles( String path )
		{
			Boolean allFilesExist = true;
			foreach( String fileName in _tireshopFiles )
			{
				try
				{
					FileInfo file = new FileInfo( Path.Combine( path, fileName ) );
					allFilesExist &= file.Exists;
				}
				catch( IOException )
				{
					// Ignore - e.g. path is an empty drive
				}
				catch( SecurityException )
				{
					// Ignore: Directory is inaccessible due to permissions
				}
				catch( UnauthorizedAccessException )
				{
					// Ignore: Directory is inaccessible due to permissions
				}
				catch( ArgumentException )
				{
					// Ignore: e.g. a Registry key contained a corrupted value.
				}
			}

			return allFilesExist;
		}

		/// <summary>
		/// Reads the current user's persistent mapped drives. Each subkey is a drive letter holding
		/// the UNC path in RemotePath.
		/// </summary>
		private static List<String> GetKnownSharesFromMappedDriveLetters()
		{
			List<String> paths = new List<String>();

			// So the easy way to obtain these is to use `WNetEnumResource`, but it's easier to just read `Registry.CurrentUser\Network\{Letter}\RemotePath`.
			using( RegistryKey? networkKey = Registry.CurrentUser.OpenSubKey( "Network" ) )
			{
				if( networkKey == null ) return paths; //<-- We're fine with this case, it just means no fallback, the code paths *should* be fine with returning an empty `List<String>`.

				foreach( String keyName in networkKey.GetSubKeyNames() )
				{
					using( RegistryKey? mappedDriveKey = networkKey.OpenSubKey( keyName ) )
					{
						if( mappedDriveKey != null )
						{
							String? uncPath = mappedDriveKey.GetValue( "RemotePath" ) as String;

							if( uncPath.IsSet() )
							{
								paths.Add( uncPath );
							}
						}
					}
				}
			}

			return paths;
		}
	}
}

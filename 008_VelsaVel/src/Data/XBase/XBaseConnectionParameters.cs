/*
 * Holds the settings for opening a directory of xBase files, read from and written to a
 * query-string style connection string. Parse returns either the parameters or an error message
 * string. CreateConnectionString writes the same format.
 */
using System;
using System.Collections.Generic;
using System.IO;

using OneOf;

using Sfcd.Utility;

namespace VelsaVel.Data.XBase
{
	public class XBaseConnectionParameters
	{
		public DirectoryInfo DataDirectory { get; }
		public Boolean UseAsync { get; }
		public Boolean UseCdx { get; }

		/// <summary>
		/// Private, so instances come only from Parse, after the directory has been found to exist.
		/// </summary>
		private XBaseConnectionParameters( DirectoryInfo directory, Boolean useAsync, Boolean useCdx )
		{
			this.DataDirectory = directory ?? throw new ArgumentNullException(nameof(directory));
			this.UseAsync      = useAsync;
			this.UseCdx        = useCdx;
		}

		/// <summary>
		/// An unparseable string, or a missing or blank directory, returns a message, but a
		/// directory that does not exist throws UserReadableException. A flag is set only when its
		/// value matches "true".
		/// </summary>
		public static OneOf<XBaseConnectionParameters,String> Parse( String connectionString )
		{
			if( WebServiceUtility.TryParseQueryStringToDictionary( connectionString, out Dictionary<String,String>? dict ) )
			{
				String? dataDirSpec = dict.GetValueOrNull( "directory" );
				Boolean useAsync = "true".EqualsIns( dict.GetValueOrNull( "useAsync" ) );
				Boolean useCdx   = "true".EqualsIns( dict.GetValueOrNull( "useCdx"   ) );

				if( dataDirSpec.IsSet() )
				{
					DirectoryInfo dataDir = new DirectoryInfo( dataDirSpec );

					if( !dataDir.Exists )
					{
						throw new UserReadableException( DataResources.Data_Traction_Error_DirectoryDoesNotExist );
					}

					return new XBaseConnectionParameters( dataDir, useAsync, useCdx );
				}
				else
				{
					return DataResources.Data_Traction_Error_DirectoryNotSpecified;
				}
			}
			else
			{
				return DataResources.Data_Traction_Error_EmptyConnectionString;
			}
		}

		/// <summary>
		/// A null or blank path leaves out the directory key, so parsing the result returns the
		/// directory-not-specified message.
		/// </summary>
		public static String CreateConnectionString( String? dataDirectoryPath, Boolean useAsync, Boolean useCdx )
		{
			Dictionary<String, String> queryStringParams = new Dictionary<String, String>( StringComparer.OrdinalIgnoreCase );

			if( dataDirectoryPath.IsSet() )
			{
				queryStringParams["directory"] = dataDirectoryPath;
			}

			queryStringParams["useAsync"] = useAsync ? "true" : "false";
			queryStringParams["useCdx"]   = useCdx   ? "true" : "false";

			return WebServiceUtility.CreateQueryString( queryStringParams );
		}
	}
}

using System;
using System.Collections.Specialized;
using System.IO;

namespace VelsaVel.Data;

/// <summary>
/// This class represents all of the parameters for an XBase DataSource.
/// </summary>
public static class XBaseDataSourceParameterNames
{
    /// <summary>
    /// Useful for specification of the data directory path. 
    /// For instance, 'directory=c:\xBaseData' means that the all tables are there
    /// </summary>
    public static string DataDirectory { get; } = "directory";

    /// <summary>
    /// Useful for specification of whether the DataSource should use asynchronous reads/writes.
    /// </summary>
    public static string UseAsync { get; } = "useAsync";

    /// <summary>
    /// Useful for specification of whether the DataSource should use compound indexes.
    /// </summary>
    public static string UseCdx { get; } = "useCdx";
}

/// <summary>
/// A Value Object style data class for an XBase DataSource.
/// </summary>
public class XBaseConnectionParameters
{
    /// <summary>
    /// Gets the data directory path. For instance, 'directory=c:\xBaseData' means that the all tables are there
    /// </summary>
    public string DirectoryPath { get; }

    /// <summary>
    /// Gets whether async reads and writes are planned.
    /// </summary>
    public bool UseAsync { get; }

    /// <summary>
    /// Gets whether the DataSource should use compound indexes.
    /// </summary>
    public bool UseCdx { get; }

    /// <summary>
    /// Gets the error message if parsing failed
    /// </summary>
    public string ParseErrorMessage { get; }

    /// <summary>
    /// Failure state: DirectoryPath stays null and both flags stay false, so callers check
    /// ParseErrorMessage first.
    /// </summary>
    private XBaseConnectionParameters(string errorMessage)
    {
        ParseErrorMessage = errorMessage;
    }

    /// <summary>
    /// Success state: ParseErrorMessage stays null.
    /// </summary>
    private XBaseConnectionParameters(string directory, bool useAsync, bool useCdx)
    {
        DirectoryPath = directory;
        UseAsync = useAsync;
        UseCdx = useCdx;
    }

    /// <summary>
    /// Parses the parameters of an XBase DataSource
    /// </summary>
    /// <param name="connectionString">The connection string to parse</param>
    /// <returns>The XBase DataSource parameters</returns>
    /// <exception cref="UserReadableException">Thrown when the directories specified in the connection string do not exist</exception>
    public static XBaseConnectionParameters Parse(string connectionString)
    {
        if (string.IsNullOrWhiteSpace(connectionString))
        {
            // A blank string is reported through the result rather than thrown.
            return new XBaseConnectionParameters(DataResources.Data_Traction_Error_EmptyConnectionString);
        }

        var pairs = WebServiceUtility.ParseConnectionString(connectionString);
        var directory = pairs[XBaseDataSourceParameterNames.DataDirectory];
        // Only "true" in any letter case turns a flag on; "1", "yes" or a missing key leave it
        // false.
        var useAsync = string.Equals(pairs[XBaseDataSourceParameterNames.UseAsync], "true", StringComparison.OrdinalIgnoreCase);
        var useCdx = string.Equals(pairs[XBaseDataSourceParameterNames.UseCdx], "true", StringComparison.OrdinalIgnoreCase);
        // A missing directory key is returned as an error, whereas a named but absent folder
        // throws below; callers must handle both.
        if (directory == null)
        {
            return new XBaseConnectionParameters(DataResources.Data_Traction_Error_DirectoryNotSpecified);
        }

        // Checked against the file system at parse time, so the same string can pass on one
        // machine and throw on another. An empty value is not null and also lands here.
        if (!Directory.Exists(directory))
        {
            throw new UserReadableException(DataResources.Data_Traction_Error_DirectoryDoesNotExist);
        }

        return new XBaseConnectionParameters(directory, useAsync, useCdx);
    }

    /// <summary>
    /// Creates a connection string for an XBase DataSource
    /// </summary>
    /// <param name="dataDirectoryPath">The data directory for the datasource</param>
    /// <param name="useAsync">Whether the DataSource should use asynchronous reads/writes.</param>
    /// <param name="useCdx">Whether the DataSource should use compound indexes</param>
    /// <returns>A connection string</returns>
    public static string CreateConnectionString(string dataDirectoryPath, bool useAsync, bool useCdx)
    {
        // Flags are written as lowercase "true" or "false", the form Parse reads back, so this
        // output round-trips through Parse.
        return WebServiceUtility.CreateQueryString(new NameValueCollection
        {
            { XBaseDataSourceParameterNames.DataDirectory, dataDirectoryPath },
            { XBaseDataSourceParameterNames.UseAsync, useAsync ? "true" : "false" },
            { XBaseDataSourceParameterNames.UseCdx, useCdx ? "true" : "false" }
        });
    }
}

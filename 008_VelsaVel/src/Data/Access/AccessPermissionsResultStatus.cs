namespace VelsaVel.Data.Access;

/// <summary>Status of a test of access to an Access database file.</summary>
public enum AccessPermissionsResultStatus
{
    /// <summary>Data source operations are working or ADO.Net reports it to be working.</summary>
    Ok = 0,

    /// <summary>Connection string cannot be parsed.</summary>
    InvalidConnectionString = 1,

    /// <summary>The path of the connection string is a valid path, but it is not a valid file.
    /// The directory cannot be enumerated.</summary>
    CannotEnumerateFilesInDirectory = 2,

    /// <summary>The path of the connection string is valid and there are files in it,
    /// but not the file specified in the connection string.</summary>
    FileDoesNotExist = 3,

    /// <summary>The connection string refers to a valid file, but due to file permissions, it cannot be read.</summary>
    CannotReadFileRaw = 4,

    /// <summary>Attempting to set the last write time to the time of file read. A file with an unchanged
    /// last write time should never be considered valid even if the file is otherwise readable.</summary>
    CannotSetLastWriteTime = 5,

    /// <summary>OleDb connection fails when it is establised by a higher method. ADO.Net reports an
    /// exception while attempting to open the connection.</summary>
    OleDbConnectionFails = 6,

    /// <summary>Odbc connection fails.</summary>
    OdbcConnectionFails = 7,
}

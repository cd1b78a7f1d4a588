/*
 * Enumerates the outcomes of an access-permissions check: Ok, or a value naming the step that
 * failed, from the connection string through file reads and write-time updates to an OLE DB
 * connection.
 */
using Meldanor.Utility;
using System.Data.Common;
using System.Data.OleDb;
using System.Security.AccessControl;
using System.Security.Principal;

namespace VelsaVel.Data
{
    public enum AccessPermissionsResultStatus : int
    {
        Ok,
        InvalidConnectionString,
        CannotEnumerateFilesInDirectory,
        FileDoesNotExist,
        CannotReadFileRaw,
        CannotSetLastWriteTime,
        OleDbConnectionFails,
    }
}

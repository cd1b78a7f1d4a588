using Microsoft.Data.SqlClient;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace VelsaVel.Data.SqlServer
{
    public static class SqlErrorClassifier
    {
        private enum SqlErrorSeverity
        {
            Informational_Min = 0,

            UserCorrectable_DoesNotExist = 11,      // Syntax error in Identifier (this object doesn't exist, etc.)
            UserCorrectable_Inconsistent = 12,      // Inconsistency in Identifier (probably due to stale cached info)
            UserCorrectable_TxnDeadLock  = 13,      // User Transaction Syntax Error or Deadlock
            UserCorrectable_Permission   = 14,      // Insufficient Permission   (change the database or get to basetable)
            UserCorrectable_Syntax       = 15,      // Syntax Error in SQL Statement
            UserCorrectable_General      = 16,      // Miscellaneous User Error

            NonUserCorrectable_LimitHit      = 17,  // Insufficient Resources    (e.g., out of PktmailHeader)
            NonUserCorrectable_OKWithProblem = 18,  // Non-Fatal Internal Problem (OK to Continue)

            Serious_LimitHit          = 19,  // Insufficient Resources (e.g., out of locks)
            Serious_CurrentTaskFailed = 20,  // Fatal Error in Current Process
            Serious_AllTasksFailed    = 21,  // Fatal Error in Database Processes
            Serious_TableDamaged      = 22,  // Fatal Error Table Integrity Suspect
            Serious_DatabaseDamaged   = 23,  // Fatal Error Database Integrity Suspect
            Serious_MediaDamaged      = 24,  // Fatal Error Hardware Error
        };

        public static bool IsConnectionError(SqlException sqlEx)
        {
            if (sqlEx == null) throw new ArgumentNullException(nameof(sqlEx));

            // When the exception carries errors, only those decide; the inner exception is
            // consulted only for an exception with no errors.
            if (sqlEx.Errors.Count > 0)
            {
                if (sqlEx.Errors.Cast<SqlError>().Any(IsConnectionError))
                {
                    return true;
                }
            }
            else if (sqlEx.InnerException is ExternalException)
            {
                return true;
            }
            
            return false;
        }

        public static bool IsConnectionError(SqlError err)
        {
            if (err == null) { throw new ArgumentNullException(nameof(err)); }

            // Only severity 20 errors are candidates; lower severities are query or user errors.
            bool isAutomatic = err.Class == (Byte)SqlErrorSeverity.Serious_CurrentTaskFailed;
            if (isAutomatic)
            {
                // Of those, only these error numbers count; any other number at severity 20 is not
                // a connection error.
                isAutomatic = err.Number switch
                {
                    -2146232060  => true,
                    -2 or -1     => true,
                    _ => false,
                };
            }

            // State must also be 0, so a matching number with any other state is not classified as
            // a connection error.
            bool isManual = isAutomatic && err.State == 0;

            return isManual;
        }

        public static bool IsTransient(SqlException sqlEx)
        {
            return true;
        }
    }
}

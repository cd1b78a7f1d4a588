using System;

namespace VelsaVel;

/// <summary>Flags that control logging behavior of operation functions in delegate
/// functions <see cref="ParamRowFunctionsDataSource"/>.</summary>
/// <remarks><para>The default behavior is to log the error and return a default value indicating that the SQL 
/// operation did not affect any rows DB operation was not performed.</para>
/// <para>Failure can result in therow count returned being zeroeven in the case of a valid insert
/// that should have incremented the row count.</para>
/// <para>Using <see cref="FailFast"/> will cause the system to stop immediately by throwing an exception if
/// something goes wrong during data entry or modification.</para></remarks>
[Flags]
public enum OpErrPolicy
{
    /// <summary>Log the exception and move on. DB operation will not be executed if there was an exception on
    /// establishing the connection.</summary>
    /// <remarks>This is the default state.</remarks>
    LogOnly = 0,

    /// <summary>Log the exception and fail. This will stop the operation and prevent the DB operation from being initiated.</summary>
    FailFast = 1 << 0,

    /// <summary>Throw the exception. This will preempt any other log behavior by way of exception.</summary>
    /// <seealso cref="LogOnly"/>
    /// <seealso cref="FailFast"/>
    /// <seealso cref="OpErrPolicy"/>
    Throw = 1 << 1,
}

using System;

namespace VelsaVel.Data.Progress.GenesisFourServiceShop;

/// <summary>Status of a Service Shop work order.</summary>
public enum SSWOStatus
{
    /// <summary>
    /// None, at 0, is the default for an uninitialized status.
    /// </summary>
    None = 0,
    Invalid = 1,
    Closed = 2,
    Open = 3,
}

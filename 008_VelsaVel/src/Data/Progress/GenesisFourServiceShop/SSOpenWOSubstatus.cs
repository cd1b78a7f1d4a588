using System;

namespace VelsaVel.Data.Progress.GenesisFourServiceShop;

/// <summary>Substatus of an open Service Shop work order.</summary>
public enum SSOpenWOSubstatus
{
    /// <summary>
    /// Substatus only applies to open work orders. NotOpen, at 0, is the default value.
    /// </summary>
    NotOpen = 0,
    OpenOther = 1,
    InProgress = 2,
    NotStarted = 3,
    PartsOnly = 4,
    OnHold = 5,
}

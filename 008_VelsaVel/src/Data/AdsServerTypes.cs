/*
 * A flags enum of server types, where Local, Remote and Internet combine bitwise and None is zero.
 */
using System;

namespace VelsaVel.Data
{
    [Flags]
    public enum AdsServerTypes
    {
        None = 0,
        Remote = 2,
        Local = 1,
        Internet = 4
    }
}

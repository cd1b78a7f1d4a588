using Sfcd.Utility;

namespace VelsaVel.Config;

/// <summary>Describes the supported modes for phone links. Only one can be in effect at a time.</summary>
public enum PhoneLinkMode
{
    /// <summary>Phone links are disabled, unavailable for the current data source, or otherwise hidden from view.
    /// <para></para>The value is 0 so that unhandled cases or uninitialized values use this value by default.</summary>
    NoLinks = 0,

    /// <summary>Phone links are <c>sms:</c> protocol links (based on <see cref="ConnectionString"/> regex).</summary>
    DalrevoTexting = 1,

    /// <summary>Phone links are <c>tel:</c> protocol links.</summary>
    TelLinks = 2,
}

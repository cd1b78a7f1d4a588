using System;

// Enum values have been justified as they were intended to allow literal values to remain
// consistent with the documentation.
#pragma warning disable SA1027 // Tabs must not be used

namespace VelsaVel.Data.Advantage;

/// <summary>Modes by which Advantage Database Server may be accessed without direct connection to a
/// specific IP address or port.
/// <para></para>This value's string representation literal (lower case names of the allowed modes)
/// is used as the value of the connection string property ServerType for the style of a from subnet broadcast.</summary>
/// <remarks>"Local" in this case means from the local machine, not on the local network, 
/// unlike <see cref="AdsServerTypes.Internet"/>, which means over the internet (not constrained 
/// to the local network by default).</remarks>
[Flags]
public enum AdsServerTypes
{
    /// <summary>None.</summary>
    None = 0,

    /// <summary>
    /// <para>Value = 2 = <c>ads_remote</c> = 2 = <c>2</c>.</para>
	/// 
	/// As in most local networks, connection here is usually the only
	/// way to determine the IP address (v4) of the ADS server.
    /// <para></para>This value's string representation literal (lower case names of the allowed modes)
    /// is used as the value of the connection string property ServerType for the style of a from subnet broadcast.</summary>
    Remote = 2,

    /// <summary>
    /// <para>Value = 1 = <c>ads_local</c> = 1 = <c>1</c>.</para>
    /// "Local" in this case means from the local machine, not on the local network, 
    /// unlike <see cref="Internet"/>, which means over the internet (not constrained 
    /// to the local network by default).
	/// 
	/// No network connection will be established.
    /// <para></para>This value's string representation literal (lower case names of the allowed modes)
    /// is used as the value of the connection string property ServerType for the style of a from subnet broadcast.</summary>
    Local = 1,

    /// <summary>
    /// <para>Value = 4 = <c>ads_internet</c> = 4 = <c>4</c>.</para>
    /// As in most Wide Area Networks, connecting over WAN
    /// is usually the only way to determine the IP address (v4)
    /// of the ADS server.
    /// <para></para>This value's string representation literal (lower case names of the allowed modes)
    /// is used as the value of the connection string property ServerType for the style of a from subnet broadcast.</summary>
    Internet = 4,
}

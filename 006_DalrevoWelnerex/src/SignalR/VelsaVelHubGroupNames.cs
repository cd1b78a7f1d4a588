using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Dalrevo.Welnerex.Dtos;

namespace Dalrevo.Welnerex.SignalR
{
    /// <summary>
    /// This class just provides some constants and formats for server-side and client-side use in accessing the hub group names.
    /// </summary>
    public static class VelsaVelHubGroupNames
    {
        /// <summary>
        /// The shop group name is "ShopGroup_" plus the id in invariant decimal digits, so shop 42
        /// gives "ShopGroup_42" on every machine, whatever its culture.
        /// </summary>
        public static string GetShopGroupName(int shopId) =>
            @"ShopGroup_" + shopId.ToString(@"d", CultureInfo.InvariantCulture);

        /// <summary>
        /// Shop databases get their own prefix, so shop 42 and shop database 42 never share a group
        /// name.
        /// </summary>
        public static string GetShopDbGroupName(ShopDbId shopDbId) =>
            @"ShopDbGroup_" + shopDbId.Value.ToString(@"d", CultureInfo.InvariantCulture);

        //this may be one of the rare exceptions for requiring a null-check; we cannot contribute any useful values to a GetProtractorConnectionGroup(null) to production anyway so there's no harm in throwing an exception rather than acting unawares.
        public static string GetProtractorConnectionIdGroup(string protractorConnId) => protractorConnId == null
            ? throw new ArgumentNullException(nameof(protractorConnId))
            : @"ProtractorConnection_" + protractorConnId;

        //may seem like an odd choice of parameter type requirement, getting rid of an existing role-ed type here.
        //the alternative would be needing a ShopId type for passing to the first method.
        public static string GetShopMonkeyDalrevoCompanyKeyGroup(string dalrevoCompanyKey) => dalrevoCompanyKey == null
            ? throw new ArgumentNullException(nameof(dalrevoCompanyKey))
            : @"ShopMonkeyDalrevoCompanyKeyId_" + dalrevoCompanyKey;
    }
}

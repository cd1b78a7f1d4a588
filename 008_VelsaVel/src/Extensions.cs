/*
 * Static helpers that classify and describe TargetSystem and DatabaseType values, read integer
 * columns from a data record, and check whether a ServiceActualConfig carries any setting.
 * GetDatabaseType is the central mapping. IsProductionTargetSystem builds on it, so a target
 * counts as production exactly when it maps to a backend other than NoDatabase. GetDatabaseType
 * and the two GetLocalizedMessage switches each name every member they accept and throw
 * ArgumentOutOfRangeException for anything else, so a new enum member has to be added to all three
 * switches. GetRanges only forwards to Range.GetRanges.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using VelsaVel.Config;
using Sfcd.Utility;

namespace VelsaVel
{
    public static class Extensions
    {
        #region TargetSystem

        /// <summary>
        /// True for every target except those GetDatabaseType maps to NoDatabase (NoData and Test).
        /// An unrecognized value throws from GetDatabaseType instead of returning false.
        /// </summary>
        public static bool IsProductionTargetSystem(TargetSystem value)
        {
            return value.GetDatabaseType() != DatabaseType.NoDatabase;
        }

        public static bool HasTargetSystem(TargetSystems targetSystems, TargetSystem targetSystem)
        {
            // Treats the enum's underlying value as a bit position. A target with value 3 gives 1
            // << 3 = 8, and the check passes only if that bit is set in targetSystems.
            var targetSystemFlag = (TargetSystems)(long)(1 << (int)targetSystem);
            return targetSystems.HasFlag(targetSystemFlag);
        }

        #endregion // TargetSystem

        /// <summary>
        /// Check that ServiceActualConfig isn't null and that at least one required piece of data 
        /// has been configured. It doesn't check whether the setting are valid.
        /// </summary>
        public static bool HasAtLeastOneRequiredConfigurationItemSet(ServiceActualConfig sac)
        {
            // A null config counts as unconfigured. Otherwise any one of the three signals is
            // enough. For example, a blank connection string and blank key with TargetSystem
            // MimeRix (Firebird, so production) returns true, while the same with a null
            // TargetSystem returns false.
            if (sac == null) return false;

            // If no information has been provided then they haven't tried to configure it.
            // It's possible that someone will create a configuration with a null or
            // empty connection string, so we will also consider a a configuration to 
            // have data if the TargetSystem is a production target system.
            if (string.IsNullOrWhiteSpace(sac.ConnectionString) &&
                string.IsNullOrWhiteSpace(sac.DalrevoCompanyKey) &&
                !(sac.TargetSystem?.IsProductionTargetSystem() ?? false)) return false;

            // With the current configurations they have data.
            return true;
        }

        /// <summary>
        /// Get integer value as a nullable <see cref="long"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="reader"/> is null.</exception>
        /// <exception cref="ArgumentException">
        /// Column is not a bit, tinyint, smallint, int, or bigint.
        /// </exception>
        public static long? GetNullableInteger(this IDataRecord reader, int columnIndex)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            // Dispatches on the column's declared .NET type, not on the stored value, so each
            // branch reads with the matching typed getter and widens the result to long. A null
            // read from the getter becomes a null result.
            var fieldType = reader.GetFieldType(columnIndex);
            if (fieldType == typeof(bool))
            {
                // A bit column becomes 1 for true and 0 for false, so a stored true yields 1L.
                bool? value = reader.GetNullableBoolean(columnIndex);
                return value.HasValue
                    ? value.Value ? 1 : 0
                    : (long?)null;
            }

            if (fieldType == typeof(byte))
            {
                byte? value = reader.GetNullableByte(columnIndex);
                return value.HasValue
                    ? value.GetValueOrDefault()
                    : (long?)null;
            }

            if (fieldType == typeof(short))
            {
                short? value = reader.GetNullableInt16(columnIndex);
                return value.HasValue
                    ? value.GetValueOrDefault()
                    : (long?)null;
            }

            if (fieldType == typeof(int))
            {
                int? value = reader.GetNullableInt32(columnIndex);
                return value.HasValue
                    ? value.GetValueOrDefault()
                    : (long?)null;
            }

            // A bigint column needs no widening, so the nullable value is returned as read.
            if (fieldType == typeof(long))
            {
                return reader.GetNullableInt64(columnIndex);
            }

            // Any other column type, such as decimal, float or string, is rejected. The invariant
            // culture keeps the message text independent of the current culture.
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                "Column {0} has type {1} which is not Boolean (bit), Byte (tinyint), Int16 (smallint), Int32 (int), or Int64 (bigint).",
                columnIndex, fieldType.FullName)
                );
        }

        #region TargetSystem

        /// <summary>
        /// Maps each target to the storage technology it is read from. NoData and Test are the only
        /// targets without a database, and IsProductionTargetSystem relies on that.
        /// </summary>
        public static DatabaseType GetDatabaseType(TargetSystem value)
        {
            switch (value)
            {
                case TargetSystem.NoData:
                case TargetSystem.Test:
                    return DatabaseType.NoDatabase;

                case TargetSystem.MitchellSql:
                case TargetSystem.ROWriterSql:
                case TargetSystem.Vast:
                case TargetSystem.MimeRixEnterpriseSql:
                case TargetSystem.AllDataServiceCenter:
                case TargetSystem.MaxxTraxx:
                case TargetSystem.TcsTirePower:
                case TargetSystem.AutogenceLankar:
                    return DatabaseType.SqlServer;

                case TargetSystem.MitchellAccess:
                case TargetSystem.ROWriterAccess:
                case TargetSystem.WinworksAutoShop:
                    return DatabaseType.Access;

                case TargetSystem.MimeRix:
                    return DatabaseType.Firebird;

                case TargetSystem.MimeRixEnterpriseOData:
                case TargetSystem.Protractor:
                    return DatabaseType.WebService;

                case TargetSystem.JancoStockTrac:
                    return DatabaseType.ElevateDb;

                case TargetSystem.Traction:
                    return DatabaseType.XBase;

                case TargetSystem.TractionAdvantage:
                    return DatabaseType.AdvantageDb;

                case TargetSystem.GenesisFourServiceShop:
                    return DatabaseType.Progress;

                // Reached by any value without a case above, including an integer cast to the enum
                // that names no member.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value,
                        DataResources.TargetSystem_Unrecognized);
            }
        }

        /// <summary>
        /// Returns the DataResources display string for a target, with one resource entry per
        /// member. Unknown values throw with the same TargetSystem_Unrecognized text used by
        /// GetDatabaseType.
        /// </summary>
        public static string GetLocalizedMessage(TargetSystem value)
        {
            switch (value)
            {
                case TargetSystem.NoData:
                    return DataResources.Data_NoData;

                case TargetSystem.Test:
                    return DataResources.Data_Test;

                case TargetSystem.AllDataServiceCenter:
                    return DataResources.Data_AllDataServiceCenter;

                case TargetSystem.MaxxTraxx:
                    return DataResources.Data_MaxxTraxx;

                case TargetSystem.MitchellSql:
                    return DataResources.Data_MitchellSql;

                case TargetSystem.ROWriterSql:
                    return DataResources.Data_ROWriterSql;

                case TargetSystem.Vast:
                    return DataResources.Data_Vast;

                case TargetSystem.MitchellAccess:
                    return DataResources.Data_MitchellAccess;

                case TargetSystem.ROWriterAccess:
                    return DataResources.Data_ROWriterAccess;

                case TargetSystem.MimeRix:
                    return DataResources.Data_MimeRix;

                case TargetSystem.Protractor:
                    return DataResources.Data_Protractor;

                case TargetSystem.MimeRixEnterpriseSql:
                    return DataResources.Data_MimeRixEnterpriseSql;

                case TargetSystem.MimeRixEnterpriseOData:
                    return DataResources.Data_MimeRixEnterpriseOData;

                case TargetSystem.JancoStockTrac:
                    return DataResources.Data_JancoStockTrac;

                case TargetSystem.Traction:
                    return DataResources.Data_Traction;

                case TargetSystem.TractionAdvantage:
                    return DataResources.Data_TractionAdvantage;

                case TargetSystem.WinworksAutoShop:
                    return DataResources.Data_WinworksAutoShop;

                case TargetSystem.TcsTirePower:
                    return DataResources.Data_TcsTirePower;

                case TargetSystem.AutogenceLankar:
                    return DataResources.Data_AutogenceLankar;

                case TargetSystem.GenesisFourServiceShop:
                    return DataResources.Data_GenesisFourServiceShop;

                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value,
                        DataResources.TargetSystem_Unrecognized);
            }
        }

        #endregion // TargetSystem

        #region DatabaseType

        /// <summary>
        /// Same pattern for backends: each DatabaseType member has its own DataResources entry, and
        /// any other value throws with DatabaseType_Unrecognized.
        /// </summary>
        public static string GetLocalizedMessage(DatabaseType value)
        {
            switch (value)
            {
                case DatabaseType.NoDatabase:
                    return DataResources.DatabaseType_NoDatabase;

                case DatabaseType.SqlServer:
                    return DataResources.DatabaseType_SqlServer;

                case DatabaseType.Access:
                    return DataResources.DatabaseType_Access;

                case DatabaseType.Firebird:
                    return DataResources.DatabaseType_Firebird;

                case DatabaseType.WebService:
                    return DataResources.DatabaseType_WebService;

                case DatabaseType.ElevateDb:
                    return DataResources.DatabaseType_ElevateDb;

                case DatabaseType.XBase:
                    return DataResources.DatabaseType_XBase;

                case DatabaseType.AdvantageDb:
                    return DataResources.DatabaseType_AdvantageDb;

                case DatabaseType.Progress:
                    return DataResources.DatabaseType_Progress;

                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value,
                        DataResources.DatabaseType_Unrecognized);
            }
        }

        #endregion // DatabaseType

        #region Int Ranges
        /// <summary>
        /// Groups integers into ranges spanning at most maxChunkSize values; the grouping rules
        /// are those of Range.GetRanges.
        /// </summary>
        public static IEnumerable<Range> GetRanges(this IEnumerable<int> source, int maxChunkSize)
        {
            // Extension form, so a sequence of ids can be chunked with ids.GetRanges(n) instead of
            // calling Range directly.
            return Range.GetRanges(source, maxChunkSize);
        }
        #endregion
    }
}

/*
 * Supplies the SQL that loads every repair order in one named phase together with the phone
 * numbers of those orders' customers, plus readers that turn its rows into RepairOrderRow and
 * CustomerPhonesRow objects. GetRepairOrdersSql returns an override file's text when SqlOverrides
 * finds one and otherwise the embedded query; ExportTo writes the embedded query under the
 * override file name. The query takes the parameter @status and returns two result sets in order,
 * repair orders then phones. The caller must therefore advance to the next result before using a
 * phone reader. Each reader comes in a by-name and a by-ordinal form.
 */
using System;
using System.Text;
using Sfcd.Utility;
using Microsoft.Data.SqlClient;

namespace VelsaVel.Data.SqlServer.Mitchell
{
    //GENERATED CODE STARTS HERE
    public static class RepairOrdersQuery
    {
        /// <summary>
        /// File name looked up by GetRepairOrdersSql and written by ExportTo; sharing this one
        /// constant keeps an exported file under the name an override must have.
        /// </summary>
        internal const String SQLOVERRIDE_FILENAME = "SqlServer.Mitchell.RepairOrdersQuery.sql";
        private const String GetRepairOrders_SQL = "\r\nDECLARE @phaseId int = ( SELECT rp.RepairOrderPhaseId FROM SM.RepairOrderPhase AS rp WHERE rp.Phase = @status );\r\n\r\nWITH ros AS (\r\n\r\n\tSELECT\r\n\t\tro.RepairOrderId,\r\n\t\trn.RecordNumberId,\r\n\t\tre.EstimateId,\r\n\t\tro.RepairOrderPhaseId,\r\n\t\tro.ScheduleDate,\r\n\t\tro.PromiseDate,\r\n\t\tro.TimeIn,\r\n\t\tro.\"TimeOut\",\r\n\t\tro.DatePosted,\r\n\t\tro.PrintedDate,\r\n\t\t@status AS Phase,\r\n\t\tro.OdometerIn\r\n\r\n\tFROM\r\n\t\tSM.RepairOrder AS ro\r\n\t\tLEFT OUTER JOIN SM.RecordNumber AS rn ON rn.RepairOrderId = ro.RepairOrderId\r\n\t\tLEFT OUTER JOIN SM.Estimate     AS re ON re.RepairOrderId = ro.RepairOrderId\r\n\tWHERE\r\n\t\tro.RepairOrderPhaseId = @phaseId\r\n),\r\nveh AS (\r\n\r\n\tSELECT\r\n\t\tro.RepairOrderId,\r\n\t\tve.VehicleId,\r\n\t\tm1.\"Name\" AS Make,\r\n\t\tm2.\"Name\" AS \"Model\",\r\n\t\tm3.\"Name\" AS SubModel,\r\n\t\tve.\"Year\",\r\n\t\tve.Vin,\r\n\t\tve.LicenseState,\r\n\t\tve.License\r\n\r\n\tFROM\r\n\t\tSM.RepairOrder AS ro\r\n\r\n\t\tINNER      JOIN SM.Vehicle   AS ve ON ro.VehicleId  = ve.VehicleId\r\n\r\n\t\tLEFT OUTER JOIN DMV.SubModel AS m3 ON ve.SubModelId = m3.SubModelId\r\n\t\tLEFT OUTER JOIN DMV.Model    AS m2 ON m3.ModelID    = m2.ModelId\r\n\r\n\t\tLEFT OUTER JOIN DMV.Make     AS m1 ON ve.MakeId     = m1.MakeId\r\n\tWHERE\r\n\t\tro.RepairOrderPhaseId = @phaseId\r\n\r\n),\r\ncusAddrPri AS (\r\n\r\n\tSELECT\r\n\t\tca.CustID AS CustId,\r\n\t\tad.Company\r\n\tFROM\r\n\t\tSM.CustomerAddresses      AS ca\r\n\t\tINNER JOIN SM.Addresses   AS ad ON ca.AddressId     = ad.AddressId\r\n\t\tINNER JOIN SM.AddressType AS ty ON ad.AddressTypeId = ty.AddressTypeId\r\n\tWHERE\r\n\t\tty.AddressTypeName = 'Primary'\r\n),\r\ncus AS (\r\n\r\n\tSELECT\r\n\t\tro.RepairOrderId,\r\n\t\tcu.CustId,\r\n\t\tcu.FirstName,\r\n\t\tcu.LastName,\r\n\t\tcu.EmailAddress,\r\n\t\tISNULL( pa.Company, N'' ) AS Company\r\n\r\n\tFROM\r\n\t\tSM.RepairOrder AS ro\r\n\t\tINNER      JOIN SM.Customers AS cu ON ro.CustId = cu.CustId\r\n\t\tLEFT OUTER JOIN cusAddrPri   AS pa ON ro.CustId = pa.CustId\r\n\tWHERE\r\n\t\tro.RepairOrderPhaseId = @phaseId\r\n\r\n)\r\nSELECT\r\n\tr.RepairOrderId,\r\n\tr.RecordNumberId,\r\n\tr.EstimateId,\r\n\tr.RepairOrderPhaseId,\r\n\tr.ScheduleDate,\r\n\tr.PromiseDate,\r\n\tr.TimeIn,\r\n\tr.\"TimeOut\",\r\n\tr.DatePosted,\r\n\tr.PrintedDate,\r\n\tc.CustId,\r\n\tc.FirstName,\r\n\tc.LastName,\r\n\tc.EmailAddress,\r\n\tc.Company,\r\n\tv.Make,\r\n\tv.\"Model\",\r\n\tv.SubModel,\r\n\tv.VehicleId,\r\n\tv.\"Year\",\r\n\tv.Vin,\r\n\tv.LicenseState,\r\n\tv.License,\r\n\tr.Phase,\r\n\tr.OdometerIn\r\n\r\nFROM\r\n\tros AS r\r\n\tLEFT OUTER JOIN veh AS v ON r.RepairOrderId = v.RepairOrderId\r\n\tLEFT OUTER JOIN cus AS c ON r.RepairOrderId = c.RepairOrderId\r\n\r\nOPTION (\r\n\tRECOMPILE\r\n);\r\n\r\nSELECT\r\n\tDISTINCT\r\n\r\n\tISNULL( ro.CustId, 0 ) AS CustId,\r\n\tpn.PhoneId,\r\n\tISNULL( pn.PhoneNum, N'' ) AS PhoneNum,\r\n\tISNULL( pn.Ext     , N'' ) AS Ext,\r\n\tpn.Display,\r\n\tISNULL( pd.\"Description\", N'' ) AS \"Description\"\r\nFROM\r\n\r\n\tSM.RepairOrder AS ro\r\n\r\n\tINNER JOIN SM.CustomerPhones AS cp ON ro.CustId      = cp.CustId\r\n\tINNER JOIN SM.PhoneNum       AS pn ON cp.PhoneId     = pn.PhoneId\r\n\tINNER JOIN SM.PhoneDesc      AS pd ON pn.PhoneDescId = pd.PhoneDescId\r\n\r\nWHERE\r\n\tro.CustId IS NOT NULL\r\n\tAND\r\n\tro.RepairOrderPhaseId = @phaseId\r\n\r\nOPTION (\r\n\tRECOMPILE\r\n);";

        public static String GetRepairOrdersSql() {
            return SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME) ?? GetRepairOrders_SQL;
        }

        /// <summary>
        /// Writes the embedded query, not any override in effect, replacing an existing file of
        /// that name and encoding the text through Encoding2.Utf8NoBom. outputDir must be non-null,
        /// since its FullName is read without a check.
        /// </summary>
        internal static void ExportTo(System.IO.DirectoryInfo outputDir) {
            using var sw = new System.IO.StreamWriter( File2.TruncateOrCreateSequentialWriteFileStream(new(System.IO.Path.Combine(outputDir.FullName, SQLOVERRIDE_FILENAME)), System.IO.FileShare.None, bufferSize: 4096), Encoding2.Utf8NoBom );
            sw.Write( GetRepairOrders_SQL );
        }


        /// <summary>
        /// Looks every column up by name, so column order in the query may change but names must
        /// match. Only RepairOrderId and RepairOrderPhaseId are read as non-nullable; both come
        /// from ros, which is never outer-joined, so they are never NULL. The six date columns pass
        /// through SpecifyLocalKind after reading.
        /// </summary>
        public static RepairOrderRow ReadRepairOrderRowByColumnName(SqlDataReader rdr) {
            if ( rdr is null ) {
                throw new ArgumentNullException(nameof(rdr));
            }

            return new RepairOrderRow(

                repairOrderId       : rdr.GetInt32                  ( "RepairOrderId" ),
                recordNumberId      : rdr.GetNullableInt32          ( "RecordNumberId" ),
                estimateId          : rdr.GetNullableInt32          ( "EstimateId" ),
                repairOrderPhaseId  : rdr.GetInt32                  ( "RepairOrderPhaseId" ),
                scheduleDate        : rdr.GetNullableDateTime       ( "ScheduleDate" ).SpecifyLocalKind(),
                promiseDate         : rdr.GetNullableDateTime       ( "PromiseDate" ).SpecifyLocalKind(),
                timeIn              : rdr.GetNullableDateTime       ( "TimeIn" ).SpecifyLocalKind(),
                timeOut             : rdr.GetNullableDateTime       ( "TimeOut" ).SpecifyLocalKind(),
                datePosted          : rdr.GetNullableDateTime       ( "DatePosted" ).SpecifyLocalKind(),
                printedDate         : rdr.GetNullableDateTime       ( "PrintedDate" ).SpecifyLocalKind(),
                custId              : rdr.GetNullableInt32          ( "CustId" ),
                firstName           : rdr.GetNullableString         ( "FirstName" ),
                lastName            : rdr.GetNullableString         ( "LastName" ),
                emailAddress        : rdr.GetNullableString         ( "EmailAddress" ),
                company             : rdr.GetNullableString         ( "Company" ),
                make                : rdr.GetNullableString         ( "Make" ),
                model               : rdr.GetNullableString         ( "Model" ),
                subModel            : rdr.GetNullableString         ( "SubModel" ),
                vehicleId           : rdr.GetNullableInt32          ( "VehicleId" ),
                year                : rdr.GetNullableInt32          ( "Year" ),
                vin                 : rdr.GetNullableString         ( "Vin" ),
                licenseState        : rdr.GetNullableString         ( "LicenseState" ),
                license             : rdr.GetNullableString         ( "License" ),
                phase               : rdr.GetNullableString         ( "Phase" ),
                odometerIn          : rdr.GetNullableInt32          ( "OdometerIn" ));
        }

        /// <summary>
        /// Reads the 25 columns by position, starting at offset, in the order of the query's final
        /// SELECT. With offset 0, RepairOrderId is column 0 and OdometerIn is column 24; with
        /// offset 3 they are columns 3 and 27. Any change to the SELECT's column order must be
        /// mirrored here.
        /// </summary>
        public static RepairOrderRow ReadRepairOrderRowByOrdinal(SqlDataReader rdr, Int32 offset = 0) {
            if ( rdr is null ) {
                throw new ArgumentNullException(nameof(rdr));
            }

            return new RepairOrderRow(

                repairOrderId       : rdr.GetInt32                  ( offset + 0 ),
                recordNumberId      : rdr.GetNullableInt32          ( offset + 1 ),
                estimateId          : rdr.GetNullableInt32          ( offset + 2 ),
                repairOrderPhaseId  : rdr.GetInt32                  ( offset + 3 ),
                scheduleDate        : rdr.GetNullableDateTime       ( offset + 4 ).SpecifyLocalKind(),
                promiseDate         : rdr.GetNullableDateTime       ( offset + 5 ).SpecifyLocalKind(),
                timeIn              : rdr.GetNullableDateTime       ( offset + 6 ).SpecifyLocalKind(),
                timeOut             : rdr.GetNullableDateTime       ( offset + 7 ).SpecifyLocalKind(),
                datePosted          : rdr.GetNullableDateTime       ( offset + 8 ).SpecifyLocalKind(),
                printedDate         : rdr.GetNullableDateTime       ( offset + 9 ).SpecifyLocalKind(),
                custId              : rdr.GetNullableInt32          ( offset + 10 ),
                firstName           : rdr.GetNullableString         ( offset + 11 ),
                lastName            : rdr.GetNullableString         ( offset + 12 ),
                emailAddress        : rdr.GetNullableString         ( offset + 13 ),
                company             : rdr.GetNullableString         ( offset + 14 ),
                make                : rdr.GetNullableString         ( offset + 15 ),
                model               : rdr.GetNullableString         ( offset + 16 ),
                subModel            : rdr.GetNullableString         ( offset + 17 ),
                vehicleId           : rdr.GetNullableInt32          ( offset + 18 ),
                year                : rdr.GetNullableInt32          ( offset + 19 ),
                vin                 : rdr.GetNullableString         ( offset + 20 ),
                licenseState        : rdr.GetNullableString         ( offset + 21 ),
                license             : rdr.GetNullableString         ( offset + 22 ),
                phase               : rdr.GetNullableString         ( offset + 23 ),
                odometerIn          : rdr.GetNullableInt32          ( offset + 24 ));
        }

        /// <summary>
        /// Reads a row of the second result set by name. PhoneNum, Ext and Description are read as
        /// non-nullable strings because the query wraps each in ISNULL with empty text, and only
        /// Display stays nullable. CustId is wrapped in ISNULL as well, though the WHERE clause
        /// already keeps NULL customer ids out.
        /// </summary>
        public static CustomerPhonesRow ReadCustomerPhonesRowByColumnName(SqlDataReader rdr) {
            if ( rdr is null ) {
                throw new ArgumentNullException(nameof(rdr));
            }

            return new CustomerPhonesRow(

                custId              : rdr.GetInt32                  ( "CustId" ),
                phoneId             : rdr.GetInt32                  ( "PhoneId" ),
                phoneNum            : rdr.GetString                 ( "PhoneNum" ),
                ext                 : rdr.GetString                 ( "Ext" ),
                display             : rdr.GetNullableBoolean        ( "Display" ),
                description         : rdr.GetString                 ( "Description" ));
        }

        /// <summary>
        /// Same six columns by position: CustId at offset, then PhoneId, PhoneNum, Ext, Display and
        /// Description at offset + 1 through offset + 5.
        /// </summary>
        public static CustomerPhonesRow ReadCustomerPhonesRowByOrdinal(SqlDataReader rdr, Int32 offset = 0) {
            if ( rdr is null ) {
                throw new ArgumentNullException(nameof(rdr));
            }

            return new CustomerPhonesRow(

                custId              : rdr.GetInt32                  ( offset + 0 ),
                phoneId             : rdr.GetInt32                  ( offset + 1 ),
                phoneNum            : rdr.GetString                 ( offset + 2 ),
                ext                 : rdr.GetString                 ( offset + 3 ),
                display             : rdr.GetNullableBoolean        ( offset + 4 ),
                description         : rdr.GetString                 ( offset + 5 ));
        }
        //GENERATED CODE ENDS HERE
    } //!static class
} //!namespace

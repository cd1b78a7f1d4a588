/*
 * Reads open, uninvoiced work-order headers from a Progress database over ODBC and maps each row
 * to an immutable WKHeader. GetWKHeaders inserts a fixed WHERE filter into a SELECT template and
 * hands the SQL and ReadWKHeader to QueryCommon.ExecuteQuery. The template joins headers to
 * customers and vehicles with inner joins, so a header lacking either is dropped, and left-joins
 * the totals table. It uses COALESCE to replace nulls with 0, empty text or 1900-01-01, and NULLIF
 * to turn zero numbers into nulls, which decides whether the reader uses a plain or a nullable
 * getter per column. G4SSExtensions maps two status enums to display text.
 */
using System;
using System.Data.Odbc;
using System.Collections.Generic;
using Meldanor.Utility;

namespace VelsaVel.Data.Progress.GenesisFourServiceShop;

public static class WKHeadersQuery
{
    /// <summary>
    /// The label string is passed with the log so that entries written for this query can be told
    /// apart from those of other queries.
    /// </summary>
    public static IReadOnlyList<WKHeader> GetWKHeaders( OdbcConnection c, StopwatchLog log )
    {
        string sql = GetWKHeadersSql();

        return QueryCommon.ExecuteQuery( c, sql, log, "WKHeadersQuery.GetWKHeaders - ", ReadWKHeader );
    }

    /// <summary>
    /// Keeps rows with positive RO and unit numbers, not invoiced and with status 'OP'; for
    /// example, an open header with ro# 0 or unit# 0 is skipped, and a unit# of 0 could not match a
    /// vehicle in the inner join anyway.
    /// </summary>
    private static string GetWKHeadersSql()
    {
        string filter = @"
	wo.""ro#"" > 0
	AND
	wo.""unit#"" > 0
	AND
	wo.""invoiced"" = 0
	AND
	wo.""wk-status"" = 'OP'
";

        // The filter lands at the {0} placeholder of the template, so the template must hold no
        // other literal braces, which would be read as format items.
        return _wkHeaderSqlFmt.FmtInv( filter );
    }

    /// <summary>
    /// Column names here must match the aliases in the template, so renaming an alias means
    /// changing the string here too. Nullable getters are used exactly where the SQL can yield
    /// null: invoice and estimate numbers and mileages through NULLIF, paid and invoiced dates
    /// through CASE, and hours through the left join. Flags and the remaining ids, names and dates
    /// are coalesced, so plain getters are used for them.
    /// </summary>
    private static WKHeader ReadWKHeader( OdbcDataReader rdr )
    {
        return new WKHeader(
            wkId                     : rdr.GetInt32( "WK_ID" ),
            wkClass                  : rdr.GetString( "WK_CLASS" ),
            wkStatus                 : rdr.GetString( "WK_STATUS" ),
            roNumber                 : rdr.GetInt32( "RO_NUMBER" ),
            invoicenumber            : rdr.GetNullableInt32( "INVOICE_NUMBER" ),
            estimatenumber           : rdr.GetNullableInt32( "ESTIMATE_NUMBER" ),
            customerId               : rdr.GetInt32( "CUSTOMER_ID" ),
            vehicleId                : rdr.GetInt32( "VEHICLE_ID" ),
            customerFirstName        : rdr.GetString( "CUSTOMER_FIRST_NAME" ),
            customerLastName         : rdr.GetString( "CUSTOMER_LAST_NAME" ),
            customerBusinessName     : rdr.GetString( "CUSTOMER_BUSINESS_NAME" ),
            customerEmail            : rdr.GetString( "CUSTOMER_EMAIL" ),
            customerPhoneHome        : rdr.GetString( "CUSTOMER_PHONE_HOME" ),
            customerPhoneFax         : rdr.GetString( "CUSTOMER_PHONE_FAX" ),
            customerPhoneBusiness    : rdr.GetString( "CUSTOMER_PHONE_BUSINESS" ),
            customerPhoneBusinessFax : rdr.GetString( "CUSTOMER_PHONE_BUSINESS_FAX" ),
            vehicleMake              : rdr.GetString( "VEHICLE_MAKE" ),
            vehicleModel             : rdr.GetString( "VEHICLE_MODEL" ),
            vehicleModelyear         : rdr.GetInt32( "VEHICLE_MODEL_YEAR" ),
            vehicleVin               : rdr.GetString( "VEHICLE_VIN" ),
            vehiclePlate             : rdr.GetString( "VEHICLE_PLATE" ),
            vehicleMileageAll        : rdr.GetNullableInt32( "VEHICLE_MILEAGE_ALL" ),
            vehicleMileageIn         : rdr.GetNullableInt32( "VEHICLE_MILEAGE_IN" ),
            isPrinted                : rdr.GetBoolean( "IS_PRINTED" ),
            isPaid                   : rdr.GetBoolean( "IS_PAID" ),
            isVoid                   : rdr.GetBoolean( "IS_VOID" ),
            isInvoiced               : rdr.GetBoolean( "IS_INVOICED" ),
            isComplete               : rdr.GetBoolean( "IS_COMPLETE" ),
            dateCreated              : rdr.GetDateTime( "DATE_CREATED" ),
            dateDue                  : rdr.GetDateTime( "DATE_DUE" ),
            datePaid                 : rdr.GetNullableDateTime( "DATE_PAID" ),
            dateInvoiced             : rdr.GetNullableDateTime( "DATE_INVOICED" ),
            hoursActual              : rdr.GetNullableDecimal( "HOURS_ACTUAL" ),
            hoursBilled              : rdr.GetNullableDecimal( "HOURS_BILLED" ),
            hoursCredited            : rdr.GetNullableDecimal( "HOURS_CREDITED" )
        );
    }

    /// <summary>
    /// A paid date is returned only when Paid is 1; for example, a null Paid becomes 0 through
    /// COALESCE and Date_Paid comes back NULL even if paiddate is set. The same holds for the
    /// invoiced date. Hours come straight from the left-joined totals row and are NULL when a
    /// header has no totals row.
    /// </summary>
    private const string _wkHeaderSqlFmt = @"
SELECT

	COALESCE( wo.""wk-id""    ,  0 ) AS WK_Id,
	COALESCE( wo.""wk-class"" , '' ) AS WK_Class,
	COALESCE( wo.""wk-status"", '' ) AS WK_Status,
	COALESCE( wo.""ro#""      ,  0 ) AS RO_Number,
	NULLIF  ( wo.""pinv#""    ,  0 ) AS Invoice_Number,
	NULLIF  ( wo.""est#""     ,  0 ) AS Estimate_Number,
	COALESCE( wo.""cust#""    ,  0 ) AS Customer_Id,
	COALESCE( wo.""unit#""    ,  0 ) AS Vehicle_Id,

	COALESCE( c.first_name    , '' ) AS Customer_First_Name,
	COALESCE( c.last_name     , '' ) AS Customer_Last_Name,
	COALESCE( c.""bus-name""  , '' ) AS Customer_Business_Name,
	COALESCE( c.email         , '' ) AS Customer_Email,
	COALESCE( c.""home-phone"", '' ) AS Customer_Phone_Home,
	COALESCE( c.""home-fax""  , '' ) AS Customer_Phone_Fax,
	COALESCE( c.""bus-phone"" , '' ) AS Customer_Phone_Business,
	COALESCE( c.""bus-fax""   , '' ) AS Customer_Phone_Business_Fax,

	COALESCE( v.make          , '' ) AS Vehicle_Make,
	COALESCE( v.model         , '' ) AS Vehicle_Model,
	COALESCE( v.cuyear        ,  0 ) AS Vehicle_Model_Year,
	COALESCE( v.""vin#""      , '' ) AS Vehicle_Vin,
	COALESCE( v.""lic#""      , '' ) AS Vehicle_Plate,
	NULLIF  ( v.mileage       ,  0 ) AS Vehicle_Mileage_All,
	NULLIF  ( wo.milesin      ,  0 ) AS Vehicle_Mileage_In,

	COALESCE( wo.Printed      ,  0 ) AS Is_Printed,
	COALESCE( wo.Paid         ,  0 ) AS Is_Paid,
	COALESCE( wo.Void         ,  0 ) AS Is_Void,
	COALESCE( wo.invoiced     ,  0 ) AS Is_Invoiced,
	COALESCE( wo.complete     ,  0 ) AS Is_Complete,

	COALESCE( wo.""wk-date"", TO_DATE( '1900-01-01' ) )                              AS Date_Created,
	COALESCE( wo.date_due , TO_DATE( '1900-01-01' ) )                                AS Date_Due,
	( CASE WHEN COALESCE( wo.Paid    , 0 ) = 1 THEN wo.paiddate      ELSE NULL END ) AS Date_Paid,
	( CASE WHEN COALESCE( wo.invoiced, 0 ) = 1 THEN wo.invoiced_date ELSE NULL END ) AS Date_Invoiced,
	( CASE WHEN COALESCE( wo.invoiced, 0 ) = 1 THEN wo.invoiced_date ELSE NULL END ) AS Date_Invoiced,

	t.ahrs AS Hours_Actual,
	t.bhrs AS Hours_Billed,
	t.chrs AS Hours_Credited

FROM
	PUB.""wk-header"" AS wo
	INNER      JOIN PUB.customer    AS c ON wo.""cust#"" = c.""cust#""
	INNER      JOIN PUB.cunit       AS v ON wo.""cust#"" = v.""cust#"" AND wo.""unit#"" = v.""unit#""
	LEFT OUTER JOIN PUB.""wk-totals"" AS t ON wo.""wk-id"" = t.""wk-id""

WHERE
	{0}
";

}

/// <summary>
/// Snapshot of one query row: every value is set once in the constructor and exposed through
/// get-only properties, with nullable members holding null where the query produced null.
/// </summary>
public class WKHeader
{
    public WKHeader(
        int wkId,
        string wkClass,
        string wkStatus,

        int roNumber,
        int? invoicenumber,
        int? estimatenumber,

        int customerId,
        int vehicleId,

        string customerFirstName,
        string customerLastName,
        string customerBusinessName,
        string customerEmail,
        string customerPhoneHome,
        string customerPhoneFax,
        string customerPhoneBusiness,
        string customerPhoneBusinessFax,

        string vehicleMake,
        string vehicleModel,
        int vehicleModelyear,
        string vehicleVin,
        string vehiclePlate,
        int? vehicleMileageAll,
        int? vehicleMileageIn,

        bool isPrinted,
        bool isPaid,
        bool isVoid,
        bool isInvoiced,
        bool isComplete,

        DateTime dateCreated,
        DateTime? dateDue,
        DateTime? datePaid,
        DateTime? dateInvoiced,

        decimal? hoursActual,
        decimal? hoursBilled,
        decimal? hoursCredited
    )
    {
        WkId        = wkId;
        WkClass     = wkClass;
        WkStatus    = wkStatus;

        RoNumber       = roNumber;
        Invoicenumber  = invoicenumber;
        Estimatenumber = estimatenumber;

        CustomerId = customerId;
        VehicleId  = vehicleId;

        CustomerFirstName    = customerFirstName;
        CustomerLastName     = customerLastName;
        CustomerBusinessName = customerBusinessName;
        CustomerEmail        = customerEmail;
        CustomerPhoneHome    = customerPhoneHome;
        CustomerPhoneFax     = customerPhoneFax;
        CustomerPhoneBusiness      = customerPhoneBusiness;
        CustomerPhoneBusinessFax   = customerPhoneBusinessFax;

        VehicleMake        = vehicleMake;
        VehicleModel       = vehicleModel;
        VehicleModelyear   = vehicleModelyear;
        VehicleVin         = vehicleVin;
        VehiclePlate       = vehiclePlate;
        VehicleMileageAll  = vehicleMileageAll;
        VehicleMileageIn   = vehicleMileageIn;

        IsPrinted  = isPrinted;
        IsPaid     = isPaid;
        IsVoid     = isVoid;
        IsInvoiced = isInvoiced;
        IsComplete = isComplete;

        DateCreated  = dateCreated;
        DateDue      = dateDue;
        DatePaid     = datePaid;
        DateInvoiced = dateInvoiced;

        HoursActual   = hoursActual;
        HoursBilled   = hoursBilled;
        HoursCredited = hoursCredited;
    }

    public int        WkId        { get; }
    public string     WkClass     { get; }
    public string     WkStatus    { get; }

    public int       RoNumber       { get; }
    public int?      Invoicenumber  { get; }
    public int?      Estimatenumber { get; }

    public int CustomerId { get; }
    public int VehicleId  { get; }

    public string CustomerFirstName    { get; }
    public string CustomerLastName     { get; }
    public string CustomerBusinessName { get; }
    public string CustomerEmail        { get; }
    public string CustomerPhoneHome    { get; }
    public string CustomerPhoneFax     { get; }
    public string CustomerPhoneBusiness      { get; }
    public string CustomerPhoneBusinessFax   { get; }

    public string  VehicleMake        { get;  }
    public string  VehicleModel       { get; }
    public int     VehicleModelyear   { get; }
    public string  VehicleVin         { get;  }
    public string  VehiclePlate       { get;  }
    public int?    VehicleMileageAll  { get; }
    public int?    VehicleMileageIn   { get; }

    public bool IsPrinted  { get; }
    public bool IsPaid     { get; }
    public bool IsVoid     { get; }
    public bool IsInvoiced { get; }
    public bool IsComplete { get; }

    public DateTime   DateCreated  { get; }
    public DateTime?  DateDue      { get; }
    public DateTime?  DatePaid     { get; }
    public DateTime?  DateInvoiced { get; }

    public decimal? HoursActual   { get; }
    public decimal? HoursBilled   { get; }
    public decimal? HoursCredited { get; }
}

public static class G4SSExtensions
{

    /// <summary>
    /// Every listed status has a case; any other value reaches the default, which throws the
    /// exception from ExhaustiveMatch.Failed instead of returning text.
    /// </summary>
    public static string GetDisplayText( this SSWOStatus value )
    {
        switch( value )
        {
        case SSWOStatus.None:    return "";
        case SSWOStatus.Closed:  return "Closed";
        case SSWOStatus.Open:    return "Open";
        // Invalid gets visible placeholder text, unlike None, which shows as blank.
        case SSWOStatus.Invalid: return "(Invalid status)";

        default:
            throw ExhaustiveMatching.ExhaustiveMatch.Failed( value );
        }
    }

    /// <summary>
    /// NotOpen and OpenOther both map to empty text, so the two look the same wherever this display
    /// text is shown.
    /// </summary>
    public static string GetDisplayText( this SSOpenWOSubstatus value )
    {
        switch( value )
        {
        case SSOpenWOSubstatus.NotOpen:     return "";
        case SSOpenWOSubstatus.InProgress:  return "In Progress";
        case SSOpenWOSubstatus.NotStarted:  return "Not Started";
        case SSOpenWOSubstatus.PartsOnly:   return "Parts Only";
        case SSOpenWOSubstatus.OnHold:      return "On Hold";
        case SSOpenWOSubstatus.OpenOther:   return "";

        default:
            // An enum value without a case, such as a member added later, throws here at run time
            // instead of showing blank text.
            throw ExhaustiveMatching.ExhaustiveMatch.Failed( value );
        }
    }
}

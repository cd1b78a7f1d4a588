/*
 * Reads repair orders and per-status counts from a ROWriter Access database over OleDb, and serves
 * as its own repair orders source. Each call opens a fresh connection and uses one command for all
 * its queries. Loading repair orders reads the phone labels first, then runs the repair order
 * query for the table and start date carried by the status, and converts each row with those
 * labels. Listing statuses counts rows per status over the last 30 days and hands them to the
 * status factory.
 */
using VelsaVel.Config;
using VelsaVel.Data.Common.ROWriter;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.Access.ROWriter
{
public class ROWriterAccessDataSource : SimpleAccessDataSource,
IRepairOrdersDataSource
{

public override string Name => DataResources.Data_ROWriterAccess;
public override string WindowTitleName => DataResources.Data_ROWriter_Title;

public override TargetSystem TargetSystem => TargetSystem.ROWriterAccess;

public override IRepairOrdersDataSource RepairOrders => this;

/// <summary>
/// The required-table list and PrototypeConfig are static, so they are set before this constructor
/// passes them to the base.
/// </summary>
public ROWriterAccessDataSource( string connectionString )
: base(
connectionString,
_requiredTables,
PrototypeConfig
)
{
}

internal static DataSourceDefaultConfig		PrototypeConfig { get; }

/// <summary>
/// Uses the first row of the PhoneFields query as the six labels; if the query returns no row,
/// every label falls back to "Phone". The reader is disposed before returning, so the caller can
/// reuse cmd for its next query.
/// </summary>
private static async Task<PhonesRow> GetPhoneKindsAsync( OleDbCommand cmd, CancellationToken cancellationToken )
{
	cmd.CommandText = ROWriterAccessQueries.GetPhonesSql();

	using( var rdr = await cmd.ExecuteOleDbReaderAsync( cancellationToken ).ConfigureAwait(false) )
	{
	if( await rdr.ReadAsync( cancellationToken ).ConfigureAwait(false) )
	{
	var retv = ROWriterAccessQueries.ReadPhonesRow( rdr );

	return retv;
	}
	}

	var fallback =
	new PhonesRow
	(
	"Phone",
	"Phone",
	"Phone",
	"Phone",
	"Phone",
	"Phone"
	);

	return fallback;
}

public IReadOnlyList<RepairOrder> GetCachedRepairOrders( RepairOrderStatus status )
{
	return null;
}

public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(
RepairOrderStatus		 	status,
CancellationToken			 cancellationToken
)
{
	// Only a ROWriterRepairOrderStatus carries the table and start date the query needs, so any
	// other status type is rejected.
	if( status == null ) throw new ArgumentNullException( nameof(status) );

	if( !(status is ROWriterRepairOrderStatus roStatus) ) throw new ArgumentException( "Value must be a ROWriterRepairOrderStatus instance, but it is a " + status.GetType().FullName + " instance.", nameof(status) );

	using( var cn = await AccessUtility.ConnectAsync( ConnectionString, cancellationToken ).ConfigureAwait(false) )
	{
	// The phone labels are read before the repair order query because both share cmd and every row
	// conversion needs them. The repair order query always excludes statuses V, C, Q and W.
	using( var cmd = cn.CreateCommand() )
	{
	/// Get Phone Kinds
	var phoneKinds = await GetPhoneKindsAsync( cmd, cancellationToken ).ConfigureAwait(false);

	/// Get ROs:
	cmd.CommandText =
	ROWriterAccessQueries.GetRepairOrdersSql
	(
	roStatus.Table,
	true,
	roStatus.FromDate
	);

	var retvRows = 
	await cmd.ReadListAsync
	(
	ROWriterAccessQueries.ReadRepairOrdersRow,
	cancellationToken
	).ConfigureAwait(false);

	var retv = new List<RepairOrder>( retvRows.Count );

	foreach( var row in retvRows )
	{
	// Rows whose RO number yields an empty identifier are dropped, so the result can be shorter
	// than the rows read.
	var roIdentifier = DalrevoIdentifier.ParseNumericOrText( row.RoNo, false );

	if( roIdentifier.IsEmpty )
	{
	continue;
	}

	var convertedRow = row.ToRepairOrder( phoneKinds );

	retv.Add( convertedRow );
	}

	return retv;
	}
	}
}

public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync( CancellationToken cancellationToken )
{
	// fromDate is midnight 30 days before today. It goes into the SQL as MM/dd/yyyy, and the
	// factory gets the same date back with the rows.
	var now = DateTime.Now.Date;

	var fromDate = now.AddDays( -30 );

	using( var cn = await AccessUtility.ConnectAsync( ConnectionString, cancellationToken ).ConfigureAwait(false) )
	{
	using( var cmd = cn.CreateCommand() )
	{
	/// Get Statuses:
	cmd.CommandText =
	ROWriterAccessQueries.GetStatusValuesSql
	(
	fromDate.FmtInv( "MM/dd/yyyy" )
	);

	var rows = 
	await cmd.ReadListAsync
	(
	ROWriterAccessQueries.ReadStatusValuesRow,
	cancellationToken
	).ConfigureAwait(false);

	var retv =
	ROWriterRepairOrderStatusFactory.GetStatusValuesFromRows
	(
	rows,
	fromDate
	);

	return retv;
	}
	}
}

/// <summary>
/// The base constructor receives these as the tables this source needs.
/// </summary>
private static readonly string[] 		_requiredTables =
new[]
{
"ERO",
"RO"
};

static ROWriterAccessDataSource()
{
// Built once, when the class is first used. Among its positional values are the target system and
// ROWriterRepairOrderStatus.DefaultStatusId.
PrototypeConfig =
new DataSourceDefaultConfig
(
TargetSystem.ROWriterAccess,
false,
null,
null,
null,
ROWriterRepairOrderStatus.DefaultStatusId,
null,
null,
null,
null,
null,
null,
null,
true,
true,
true,
false,
false,
true,
true,
false,
false,
null,
null,
null,
null,
null,
null,
null,
null,
true,
true,
null,
null
);
}

}

}

/*
 * Reads repair orders and status counts from a Mitchell Access database over OLE DB.
 * GetRepairOrdersAsync opens one connection and runs three queries on one command that share a
 * single status parameter. It then attaches each repair order's hours and phones in memory,
 * matched by key. GetStatusValuesAsync runs one count query and turns each status type into a
 * RepairOrderStatus.
 */
using Meldanor.Utility;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Model;


namespace VelsaVel.Data.Access.Mitchell
{
	/// <summary>
	/// Provides functionality to read repair orders from a Mitchell Access database.
	/// </summary>
	public class MitchellAccessDataSource : SimpleAccessDataSource, IRepairOrdersDataSource
	{
		/// <summary>
		/// Default config for this source: the target system is MitchellAccess, every nullable
		/// setting is null and every flag is false.
		/// </summary>
		internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig(
			TargetSystem.MitchellAccess,
			false,
			null, null, null, null, null, null, null, null, null, null, null,
			false, false, false, false, false, false, false, false, false,
			null, null, null, null, null, null, null, null, null,
			null
		);

		private static readonly string[] _requiredTables = new string[] { "Customers", "Status", "Vehicle" };


		public MitchellAccessDataSource( string connectionString )
			: base( connectionString, _requiredTables, PrototypeConfig )
		{ }


		public override string  Name            => DataResources.Data_MitchellAccess;
		public override string  WindowTitleName => DataResources.Data_Mitchell_Title;
		public override TargetSystem TargetSystem => TargetSystem.MitchellAccess;
		public override IRepairOrdersDataSource RepairOrders => this;

		/// <summary>
		/// Always returns null, so this source offers no cached list and callers have to use
		/// GetRepairOrdersAsync.
		/// </summary>
		public IReadOnlyList<RepairOrder> GetCachedRepairOrders( RepairOrderStatus status ) => null;

		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync( RepairOrderStatus status, CancellationToken cancellationToken )
		{
			using( var c = await AccessUtility.ConnectAsync( ConnectionString, cancellationToken ).ConfigureAwait( false ) )
			using( var cmd = c.CreateCommand() )
			{
				// Each of the three queries has exactly one positional ? bound to Status.type.
				// This one parameter, added before any CommandText is set, therefore serves all
				// three commands as the text is swapped.
				cmd.Parameters.Add( "", OleDbType.WChar, 10 ).Value = status.DatabaseIdentifier;

				cmd.CommandText = MitchellAccessQueries.GetRepairOrdersSql();
				var repairOrders = await cmd.ReadListAsync( MitchellAccessQueries.ReadRepairOrdersRow, cancellationToken ).ConfigureAwait( false );

				cmd.CommandText = MitchellAccessQueries.GetRepairOrderHoursSql();
				var roHours = await cmd.ReadListAsync( MitchellAccessQueries.ReadRepairOrderHoursRow, cancellationToken ).ConfigureAwait( false );

				cmd.CommandText = MitchellAccessQueries.GetCustomerPhonesSql();
				var phones = await cmd.ReadListAsync( MitchellAccessQueries.ReadCustomerPhonesRow, cancellationToken ).ConfigureAwait( false );


				// Hours are keyed by workid. The hours query joins workid to Status.lineno and
				// groups on it, so each key appears once and is looked up with the repair order's
				// Lineno.
				var hoursStaging = roHours.ToDictionary( h => h.Workid.Value );
				// Phone rows are grouped by customer ID and converted to PhoneNumber lists, so one
				// lookup gives all phones listed for a repair order's customer.
				var phonesStaging = phones.GroupBy( p => p.CustId.Value ).ToDictionary( grp => grp.Key, grp => grp.Select( p => p.ToPhoneNumber() ).ToList() );

				var results = new List<RepairOrder>( repairOrders.Count );

				foreach( var ro in repairOrders )
				{
					// A repair order with no hours row gets null here, which leaves its actual and
					// billed hours null.
					var roHoursRow = hoursStaging.TryGetValueOrNull( ro.Lineno.Value );

					var phoneNumbers = phonesStaging.TryGetValueOrEmpty( ro.CustId.Value );

					results.Add( ro.ToRepairOrder( phoneNumbers, roHoursRow ) );
				}

				return results;
			}
		}


		public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync( CancellationToken cancellationToken )
		{
			using( var c = await AccessUtility.ConnectAsync( ConnectionString, cancellationToken ).ConfigureAwait( false ) )
			using( var cmd = c.CreateCommand() )
			{
				cmd.CommandText = MitchellAccessQueries.GetStatusValuesSql();

				var rows = await cmd.ReadListAsync( MitchellAccessQueries.ReadStatusValuesRow, cancellationToken ).ConfigureAwait( false );

				// Blank types are skipped and a null count becomes 0. Only the type "RO" gets true
				// as the third argument, and statuses the factory returns as null are dropped.
				var results = rows.Where( r => r.Type.IsSet() )
					.Select( r => RepairOrderStatus.FromHumanReadableDatabaseText( r.Type, r.Count.GetValueOrDefault(), r.Type == "RO" ) )
					.Where( s => s != null )
					.ToList();

				RepairOrderStatus.EnsureDefault( results, "RO" );

				return results;
			}
		}
	}
}

/*
 * Reads and writes shop data in a SQL Server database, opening a new connection for each operation
 * through the injected sqlUtility and the stored ConnectionString. Insert and update methods take
 * a down DTO whose ForROWriter part supplies the row keys (CSGUID, LICNO) and the new values. They
 * run one command and map the row it selects back into a receipt, which echoes the caller's ids
 * and versions beside the database's current state. The vehicle and work-order updates catch
 * SqlException and return an error receipt classified by ToErrorReceipt, and the labor-item insert
 * maps specific server error numbers to update-error kinds. Read methods load flat rows and
 * reshape them into distinct categories, deduplicated work-order graphs, or status lists numbered
 * by physical row order. Calls share nothing beyond the utility service and connection string set
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Services;
using VelsaVel.Services.Reporting;
using Dalrevo.Welnerex.Dtos;
using Meldanor.Utility;

namespace VelsaVel.Data.SqlServer.ROWriter
{
	/// <summary>
	/// ROWriter implementation of Welnerex API.
	/// </summary>
	public sealed class ROWriterSqlDataSource : IWelnerexDataSource, IDataSource, IRepairOrdersDataSource
	{
		/// <summary>
		/// Used to open every connection, to test the database and to compute config defaults.
		/// Either constructor sets it once and throws ArgumentNullException when it is null.
		/// </summary>
		private readonly ISqlServerUtilityService	sqlUtility;

		/// <summary>
		/// Validates the request, inserts the appointment and wraps the row the database returns in
		/// a receipt that echoes OperationId and the appointment id and version. Nothing here
		/// catches exceptions, so a SqlException from the insert reaches the caller instead of
		/// becoming an error receipt.
		/// </summary>
		public async Task<WelnerexAppointmentInsert_ReceiptDto> AddNewAppointmentAsync( WelnerexAppointmentInsert_DownDto newAppointment, CancellationToken cancellationToken )
		{
			if ( newAppointment is null )
			{
				throw new ArgumentNullException( nameof( newAppointment ) );
			}
			// Every SQL parameter value comes from ForROWriter, so a request without it is
			// rejected before any connection is opened.
			if ( newAppointment.ForROWriter is null )
			{
				throw new ArgumentException( "ForROWriter is null.", nameof( newAppointment ) ); 
			}

			var receipt		= await InsertAppointmentImplAsync( newAppointment, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			// No stopwatch runs on this path, so timeTakenMS stays null; error is null because
			// failures throw instead.
			var result		= new WelnerexAppointmentInsert_ReceiptDto(
				operationId				: newAppointment.OperationId,
				welnerexAppointmentId		: newAppointment.WelnerexAppointmentId,
				welnerexAppointmentVersion	: newAppointment.WelnerexAppointmentVersion,
				timeTakenMS				: null,
				error					: null,
				fromROWriter				: receipt
			);
			return result;
		}

		/// <summary>
		/// Server error numbers for the appointment insert when the customer or vehicle CSGUID
		/// lookup fails. The values are the same as the first two LaborItemInsertError numbers, so
		/// a number alone does not say which statement raised it.
		/// </summary>
		private enum AppointmentInsertError
		{
			CustomerCsguidNotFound	= 2601001,
			VehicleCsguidNotFound	= 2601002,
		}

		/// <summary>
		/// Opens its own connection, which is disposed when the method returns. It binds the eight
		/// appointment values as parameters and reads the row the insert DML selects back through
		/// ReadAppointmentInsertReceipt.
		/// </summary>
		private async Task<WelnerexAppointmentInsert_ROWriter_ReceiptDto> InsertAppointmentImplAsync( WelnerexAppointmentInsert_DownDto newAppointment, CancellationToken cancellationToken )
		{
			if ( newAppointment is null )
			{
				throw new ArgumentNullException( nameof( newAppointment ) );
			}
			if ( newAppointment.ForROWriter is null )
			{
				throw new ArgumentException( "ForROWriter is null.", nameof( newAppointment ) );
			}

			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText = InsertAppointsDml.GetDmlSqlText();

			cmd.AddInParameter( "@custNo"		, newAppointment.ForROWriter.CustNo		);	//	nvarchar(6)	, @custNo
			cmd.AddInParameter( "@vehNo"		, newAppointment.ForROWriter.VehNo		);	//	nvarchar(6)	, @vehNo
			// Date is the only appointment parameter passed with an explicit SqlDbType (DateTime);
			// the other seven use the overload that takes just a name and a value.
			cmd.AddInParameter( "@date"			, SqlDbType.DateTime, newAppointment.ForROWriter.Date			);	//	datetime	, @date
			cmd.AddInParameter( "@time"			, newAppointment.ForROWriter.Time		);	//	nvarchar(5)	, @time
			cmd.AddInParameter( "@hours"		, newAppointment.ForROWriter.Hours		);	//	float		, @hours
			cmd.AddInParameter( "@descLines"	, newAppointment.ForROWriter.DescLines	);	//	nvarchar(50), @descLines
			cmd.AddInParameter( "@subject"		, newAppointment.ForROWriter.Subject	);	//	nvarchar(50), @subject
			cmd.AddInParameter( "@status"		, newAppointment.ForROWriter.Status		);	//	nvarchar(20), @status

			// The DML's final SELECT must return columns with exactly the names
			// ReadAppointmentInsertReceipt asks for, or reading the receipt fails.
			var result		= await cmd.ReadSingleAsync( ReadAppointmentInsertReceipt, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			return result;
		}

		/// <summary>
		/// Maps one result row to the appointment up DTO. Customer and vehicle numbers, CSGUID,
		/// LICNO, row GUID, row version, date and time are read as non-null. Hours, description
		/// lines, subject and status may be null. The version comes from RowVersion_New_Int64, the
		/// timestamp already converted to bigint in SQL.
		/// </summary>
		private static WelnerexAppointmentInsert_ROWriter_ReceiptDto ReadAppointmentInsertReceipt( SqlDataReader rdr )
		{
			var appointment		= new WelnerexAppointment_ROWriter_UpDto(
				custNo				: rdr.GetString( "Appoint_CUST_NO"				),	//	nvarchar(6)	, @custNo
				vehNo				: rdr.GetString( "Appoint_VEH_NO"				),	//	nvarchar(6)	, @vehNo
				csGuid		: rdr.GetGuid( "Appoint_CSGUID"					),	//	uniqueidentifier
				licNo		: rdr.GetInt32( "Appoint_LICNO"					),	//	int
				rowGuid				: rdr.GetGuid( "Appoint_row_GUID"				),	//	uniqueidentifier
				roVersion			: rdr.GetInt64( "RowVersion_New_Int64"			),	//	timestamp					( timestamp converted to bigint via ::CONVERT( bigint, col ) )
				date				: (DateTime)rdr.GetDate( "Appoint_DATE"			),	//	datetime	, @date
				hours				: rdr.GetNullableDouble( "Appoint_HOURS"		),	//	float		, @hours
				time				: rdr.GetString( "Appoint_TIME"					),	//	nvarchar(5)	, @time
				descLines			: rdr.GetNullableString( "Appoint_DESC_LINES"	),	//	nvarchar(50), @descLines
				subject				: rdr.GetNullableString( "Appoint_Subject"		),	//	nvarchar(50), @subject
				status				: rdr.GetNullableString( "Appoint_Status"		)	//	nvarchar(20), @status
			);

			// The receipt holds only the current row; the insert returns no earlier state.
			var result			= new WelnerexAppointmentInsert_ROWriter_ReceiptDto(
				current			: appointment
			);
			return result;

		}

		/// <summary>
		/// Error numbers the labor-item insert DML raises for known failures.
		/// IsLaborItemInsertError matches SqlException.Number against these values, and the switch
		/// in TryAddNewLaborItemInnerAsync turns each one into an UpdateErrorKind and a prefixed
		/// message.
		/// </summary>
		private enum LaborItemInsertError
		{
			DboRONotFound		= 2601001,
			DboROIsClosed		= 2601002,
			OptionsInvalid		= 2601003,
			DboLaborOpNotFound	= 2601004,
			ItemNoGenFailed		= 2601005,
			DboROUnexpected		= 2601006,
			DboROIsInvalid		= 2601007,
		}

		/// <summary>
		/// Hands sqlEx.Number to EnumTraits.TryConvertToEnum. When that returns false, the
		/// exception filter in TryAddNewLaborItemInnerAsync does not match, and the SqlException
		/// propagates unchanged to the caller of AddNewLaborItemAsync.
		/// </summary>
		private static bool IsLaborItemInsertError( SqlException sqlEx, out LaborItemInsertError laborItemError )
		{
			var result = EnumTraits<LaborItemInsertError>.TryConvertToEnum( sqlEx.Number, out laborItemError );
			return result;
		}

		/// <summary>
		/// Inserts a labor item under an existing repair order. A SqlException while opening the
		/// connection becomes a CrmUnavailable error receipt, and known insert errors become error
		/// receipts inside TryAddNewLaborItemInnerAsync. Argument errors, unrecognised SQL errors
		/// and an empty result still throw.
		/// </summary>
		public async Task<WelnerexLaborItem_ReceiptDto> AddNewLaborItemAsync( WelnerexLaborItem_DownDto newLaborItem, CancellationToken cancellationToken )
		{
			if ( newLaborItem is null )
			{
				throw new ArgumentNullException( nameof( newLaborItem ) );
			}
			if ( newLaborItem.ForROWriter is null )
			{
				throw new ArgumentException( "ROWriter data is absent.", nameof( newLaborItem ) );
			}

			// Declared outside the try so the connection opened inside it can be handed to the
			// using block below. Only the open is guarded here; SqlExceptions from the insert
			// itself are handled in TryAddNewLaborItemInnerAsync.
			SqlConnection c;
			try
			{
				c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			}
			catch ( SqlException sqlEx )
			{
				// The details keep the server's message and append the error number, line number
				// and severity class in parentheses. didRollback is false because no statement
				// ran.
				var error		= new WelnerexEntityUpdate_ReceiptErrorDto(
					errorKind				: UpdateErrorKind.CrmUnavailable,
					errorDetails				: sqlEx.Message + $" (SqlException.Number: { sqlEx.Number }, LineNumber: { sqlEx.LineNumber }, Class: { sqlEx.Class })",
					didRollback	: false
				);

				var result		= new WelnerexLaborItem_ReceiptDto(
					welnerexLaborItemId		: newLaborItem.WelnerexLaborItemId,
					welnerexLaborItemVersion: newLaborItem.WelnerexLaborItemVersion,
					timeTakenMS			: null,
					error				: error,
					fromROWriter			: null
				);
				return result;
			}

			// using ( c ) disposes the connection on every exit from the block, including the
			// return of the inner result and any exception it throws.
			using ( c )
			{
				using var cmd = c.CreateCommand();

				cmd.CommandText = InsertLaborDml.GetDmlSqlText();

				// These five parameters come straight from ForROWriter without conversion.
				cmd.AddInParameter( "@roCSGUID"		, newLaborItem.ForROWriter.ROCSGuid		);
				cmd.AddInParameter( "@licNo"		, newLaborItem.ForROWriter.ROLicNo		);
				cmd.AddInParameter( "@roNo"			, newLaborItem.ForROWriter.RONo			);
				cmd.AddInParameter( "@laborCat"		, newLaborItem.ForROWriter.CategoryCode	);
				cmd.AddInParameter( "@laborOp"		, newLaborItem.ForROWriter.LaborOpCode	);

				// The five values that follow are optional. GetLaborItemParams leaves each one
				// null unless the request set it, so the DML receives null for any field the
				// caller did not send.
				GetLaborItemParams( newLaborItem, out var text, out var declined, out var undeclined, out var priceDollars, out var timeHours );

				cmd.AddInParameter( "@text"			, text							);
				cmd.AddInParameter( "@declined"		, declined						);
				cmd.AddInParameter( "@undeclined"	, undeclined					);
				cmd.AddInParameter( "@priceDollars"	, priceDollars					);
				cmd.AddInParameter( "@timeHours"	, timeHours						);

				// Awaited inside the using block so the connection stays open until the inner
				// method has finished reading.
				return await TryAddNewLaborItemInnerAsync( cmd, newLaborItem, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			}

		}

		/// <summary>
		/// Turns the optional request fields into nullable parameter values. Sold becomes two
		/// flags: Declined sets declined to true, Undeclined sets undeclined to true, and any other
		/// value, or none, leaves both null and never false. The price is copied only when
		/// PriceCents has a value, and the value copied is PriceDollars. TimeHours is cast to
		/// double.
		/// </summary>
		private static void GetLaborItemParams(
				WelnerexLaborItem_DownDto	newLaborItem,
			out	string?					text,
			out	bool?					declined,
			out	bool?					undeclined,
			out	decimal?				priceDollars,
			out	double?					timeHours
		)
		{
			// Every out parameter starts as null so each one is assigned on every path, whichever
			// of the checks below pass.
			text		= null;
			declined	= null;
			undeclined	= null;
			priceDollars= null;
			timeHours	= null;

			// Text is copied only when IsSet returns true for it; otherwise the text parameter
			// stays null.
			if ( newLaborItem.Text.IsSet() )
			{
				text = newLaborItem.Text;
			}
			if ( newLaborItem.Sold.HasValue )
			{
				// For example, a Sold of Declined gives declined = true and undeclined = null, not
				// declined = true and undeclined = false.
				if ( newLaborItem.Sold.Value == LaborItemSoldStatus.Declined )
				{
					declined = true;
				}
				else if ( newLaborItem.Sold.Value == LaborItemSoldStatus.Undeclined )
				{
					undeclined = true;
				}
			}
			if ( newLaborItem.PriceCents.HasValue )
			{
				priceDollars = newLaborItem.PriceDollars;
			}
			if ( newLaborItem.TimeHours.HasValue )
			{
				// The value is unwrapped and then cast explicitly to double to match the type of
				// the timeHours out parameter.
				var td		= newLaborItem.TimeHours.Value;
				timeHours	= (double)td;
			}
		}

		/// <summary>
		/// Executes the prepared insert and reads the first row of its result into the receipt,
		/// echoing the request's labor-item id and version. A SqlException whose number matches
		/// LaborItemInsertError becomes an error receipt with fromROWriter null. Any other
		/// SqlException, and the InvalidOperationException for an empty result, propagate.
		/// </summary>
		private async Task<WelnerexLaborItem_ReceiptDto> TryAddNewLaborItemInnerAsync(
			SqlCommand			cmd,
			WelnerexLaborItem_DownDto newLaborItem,
			CancellationToken	cancellationToken
		)
		{
			try
			{
				using ( var rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
				{
					var	r0		= await rdr.ReadAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
					// No row means the DML ended without selecting the inserted item back. This is
					// thrown as an exception, which the SqlException filter below does not catch.
					if ( !r0 )
					{
						throw new InvalidOperationException( "Failed to read first row." );
					}

					var forROWriter	= ReadInsertedLaborItemOutputRow( rdr );
					var result		= new WelnerexLaborItem_ReceiptDto(
						welnerexLaborItemId		: newLaborItem.WelnerexLaborItemId,
						welnerexLaborItemVersion: newLaborItem.WelnerexLaborItemVersion,
						timeTakenMS			: null,
						error				: null,
						fromROWriter			: forROWriter
					);
					return result;
				}
			}
			catch ( SqlException sqlEx )
			when ( IsLaborItemInsertError( sqlEx, out var laborItemError ) )
			{
				// Missing rows map to ConflictGone, and a closed or unexpected RO state maps to
				// NontransientConflict. Option, item-number and validity failures map to Other.
				// Each message keeps the enum name as a prefix.
				var ( updateErrorKind, errorMessage ) = laborItemError switch
				{
					LaborItemInsertError.DboRONotFound			=> (	UpdateErrorKind.ConflictGone				,	$"{nameof( LaborItemInsertError )}.{nameof( LaborItemInsertError.DboRONotFound       )}: {sqlEx.Message}"	),
					LaborItemInsertError.DboROIsClosed			=> (	UpdateErrorKind.NontransientConflict				,	$"{nameof( LaborItemInsertError )}.{nameof( LaborItemInsertError.DboROIsClosed       )}: {sqlEx.Message}"	),
					LaborItemInsertError.OptionsInvalid			=> (	UpdateErrorKind.Other		,	$"{nameof( LaborItemInsertError )}.{nameof( LaborItemInsertError.OptionsInvalid      )}: {sqlEx.Message}"	),
					LaborItemInsertError.DboLaborOpNotFound		=> (	UpdateErrorKind.ConflictGone				,	$"{nameof( LaborItemInsertError )}.{nameof( LaborItemInsertError.DboLaborOpNotFound  )}: {sqlEx.Message}"	),
					LaborItemInsertError.ItemNoGenFailed		=> (	UpdateErrorKind.Other		,	$"{nameof( LaborItemInsertError )}.{nameof( LaborItemInsertError.ItemNoGenFailed     )}: {sqlEx.Message}"	),
					LaborItemInsertError.DboROUnexpected		=> (	UpdateErrorKind.NontransientConflict				,	$"{nameof( LaborItemInsertError )}.{nameof( LaborItemInsertError.DboROUnexpected     )}: {sqlEx.Message}"	),
					LaborItemInsertError.DboROIsInvalid			=> (	UpdateErrorKind.Other		,	$"{nameof( LaborItemInsertError )}.{nameof( LaborItemInsertError.DboROIsInvalid      )}: {sqlEx.Message}"	),
															_	=> throw ExhaustiveMatching.ExhaustiveMatch.Failed( laborItemError )
				};

				// didRollback is reported as false; nothing in the exception is read to tell
				// whether the DML rolled back.
				var error		= new WelnerexEntityUpdate_ReceiptErrorDto(
					errorKind				: updateErrorKind,
					errorDetails				: errorMessage,
					didRollback	: false
				);

				var result		= new WelnerexLaborItem_ReceiptDto(
					welnerexLaborItemId		: newLaborItem.WelnerexLaborItemId,
					welnerexLaborItemVersion: newLaborItem.WelnerexLaborItemVersion,
					timeTakenMS			: null,
					error				: error,
					fromROWriter			: null
				);
				return result;
			}
		}

		/// <summary>
		/// Reads the inserted row's identity columns, then the item number and description lines.
		/// LaborID is the only nullable column read, and the version is ROVERSION_Int64, the
		/// timestamp converted to bigint in SQL.
		/// </summary>
		private static WelnerexLaborItem_ROWriter_ReceiptDto ReadInsertedLaborItemOutputRow( SqlDataReader rdr )
		{
			var result		= new WelnerexLaborItem_ROWriter_ReceiptDto(
				rowId		: rdr.GetGuid		( "ROWID" ),
				created		: rdr.GetDateTime	( "CREATED" ),
				rowGuid		: rdr.GetGuid		( "row_GUID" ),
				csGuid		: rdr.GetGuid		( "CSGUID" ),
				licNo		: rdr.GetInt32		( "LICNO" ),
				rowVersion	: rdr.GetInt64		( "ROVERSION_Int64" ),

				laborId		: rdr.GetNullableGuid( "LaborID" ),
				itemNo		: rdr.GetString		( "ITEM_NO" ),
				descLines	: rdr.GetString		( "DESC_LINES" )
			);

			return result;
		}

		/// <summary>
		/// Loads the labor-ops query as one flat list in which each row repeats its category's
		/// columns. It then builds two lists from that one result: distinct categories, and one
		/// labor op per row.
		/// </summary>
		public async Task<WelnerexLaborOpsGraph_UpDto> GetLaborOpsGraphAsync(
			IProgress<string>?	progress,
			CancellationToken	cancellationToken
		)
		{
			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText = LaborOpsQuery.GetLaborOpsSql();

			// Each row is read through LaborOpsQuery's column-name reader, and the list keeps the
			// order in which the query returned the rows.
			List<LaborOpsRow> flatDenormalized	= await cmd.ReadListAsync( LaborOpsQuery.ReadLaborOpsRowByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			// Categories come from the rows already loaded, so no second query runs. A category
			// that has no labor-op rows in the result does not appear.
			var opCategories	= GetDistinctLaborOpCategories( flatDenormalized );

			// Produces one op per flat row, in query order; the repeated category columns are
			// dropped here.
			var laborOps		= flatDenormalized
				.Select( o => o.To_WelnerexLaborOp_UpDto() )
				.ToList()
				;

			var result			= new WelnerexLaborOpsGraph_UpDto(
				laborCategories		: opCategories,
				laborOps					: laborOps
			);

			return result;

			// Deduplicates on a value tuple of all six category columns, so two rows with the same
			// category code but different Inactive flags give two entries. A null description
			// becomes an empty string and a null Inactive becomes false before Distinct compares,
			// so null and empty descriptions count as equal.
			static List<WelnerexLaborOpCategory_UpDto> GetDistinctLaborOpCategories( IReadOnlyList<LaborOpsRow> rows )
			{
				var opCategories	= rows
					.Select( o => ( o.LaboropCatagory, o.CategoryCsguid, o.CategoryRowGuid, o.CategoryLicno, o.CategoryDescript ?? string.Empty, o.CategoryInactive.GetValueOrDefault() ) )
					.Distinct()
					.Select( t =>
						new WelnerexLaborOpCategory_UpDto(
							displayName		: t.Item5,
							displayCode			: t.LaboropCatagory,
							fromROWriter		: new(
								catagory			: t.LaboropCatagory,
								description			: t.Item5,
								inactive			: t.Item6,
								rowGuid				: t.CategoryRowGuid,
								csGuid				: t.CategoryCsguid,
								licNo				: t.CategoryLicno
							)
						)
					)
					.ToList()
				;
				return opCategories;
			}
		}

		/// <summary>
		/// Updates one note field of an RO row. The SQL is generated from the field name and edit
		/// mode, the new text and the row keys are bound as parameters, and the row read back
		/// supplies the new version and text for the receipt. FieldName goes to the SQL builder as
		/// given, whereas the vehicle and customer variants accept only one fixed field.
		/// </summary>
		public async Task<WelnerexWorkOrderNote_ReceiptDto> UpdateWorkOrderNoteAsync( WelnerexWorkOrderNote_DownDto workOrderNote, CancellationToken cancellationToken )
		{
			if ( workOrderNote is null )
			{
				throw new ArgumentNullException( nameof( workOrderNote ) );
			}
			// The ?? throw both rejects a missing ForROWriter and captures it in one step; its
			// CSGuid, LicNo and RowVersion are used below.
			var roWorkOrderDto	= workOrderNote.ForROWriter ?? throw new ArgumentException( "ForROWriter is null", nameof( workOrderNote ) );

			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			// The generated SQL must use the three parameter names bound below and return the four
			// columns that ReadUpdatedNote reads.
			cmd.CommandText	= ROWriterWelnerexQueries.GetUpdateROWriterNoteSql(
				fieldName		: workOrderNote.FieldName,
				editMode		: workOrderNote.EditMode,
				dboTableName	: "RO"
			);

			cmd.AddInParameter( "@newValue"			, workOrderNote.Text	);
			cmd.AddInParameter( "@csGuid"			, roWorkOrderDto.CSGuid	);
			cmd.AddInParameter( "@licNo"			, roWorkOrderDto.LicNo	);

			// Old and new text and versions are all read; the receipt uses the new version and new
			// text.
			var ( oldValue, oldRowVersion, newValue, newRowVersion )	= await cmd.ReadSingleAsync( ReadUpdatedNote, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			// The old version reported is the one the caller sent, not the one the database
			// returned. The text carries the new value, and an empty string stands in for null.
			var forROWriter		= new WelnerexWorkOrderNote_ROWriter_ReceiptDto(
				rowVersionDown		: roWorkOrderDto.RowVersion,
				rowVersionUp		: newRowVersion,
				text			: newValue ?? string.Empty
			);
			var receipt			= new WelnerexWorkOrderNote_ReceiptDto(
				welnerexWorkOrderNoteId		: workOrderNote.WelnerexWorkOrderNoteId,
				welnerexWorkOrderNoteVersion: workOrderNote.WelnerexWorkOrderNoteVersion,
				timeTakenMS				: null,
				error					: null,
				fromROWriter				: forROWriter
			);
			return receipt;
		}

		/// <summary>
		/// Follows the same flow as the work-order note update, against the Vehicle table. Any
		/// FieldName that EqualsIns does not match to VNOTES is rejected before a connection is
		/// opened, and the literal VNOTES, not the caller's value, is passed to the SQL builder.
		/// </summary>
		public async Task<WelnerexVehicleNote_ReceiptDto> UpdateVehicleNoteAsync( WelnerexVehicleNote_DownDto vehicleNote, CancellationToken cancellationToken )
		{
			if ( vehicleNote is null )
			{
				throw new ArgumentNullException( nameof( vehicleNote ) );
			}
			var noteDto		= vehicleNote.ForROWriter ?? throw new ArgumentException( "ForROWriter is null", nameof( vehicleNote ) );

			if ( !"VNOTES".EqualsIns( vehicleNote.FieldName ) )
			{
				throw new ArgumentException( $"Unsupported Vehicle Note field-name: \"{vehicleNote.FieldName}\".", nameof( vehicleNote ) );
			}
			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			// The table and field are fixed here, so only EditMode varies from call to call.
			cmd.CommandText	= ROWriterWelnerexQueries.GetUpdateROWriterNoteSql(
				fieldName		: "VNOTES",
				editMode		: vehicleNote.EditMode,
				dboTableName	: "Vehicle"
			);

			cmd.AddInParameter( "@newValue"			, vehicleNote.Text	);
			cmd.AddInParameter( "@csGuid"			, noteDto.CSGuid	);
			cmd.AddInParameter( "@licNo"			, noteDto.LicNo		);

			var ( oldValue, oldRowVersion, newValue, newRowVersion )	= await cmd.ReadSingleAsync( ReadUpdatedNote, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var forROWriter		= new WelnerexVehicleNote_ROWriter_ReceiptDto(
				rowVersionDown		: vehicleNote.ForROWriter.RowVersion,
				rowVersionUp		: newRowVersion,
				text			: newValue ?? string.Empty
			);
			var receipt			= new WelnerexVehicleNote_ReceiptDto(
				welnerexVehicleNoteId		: vehicleNote.WelnerexVehicleNoteId,
				welnerexVehicleNoteVersion	: vehicleNote.WelnerexVehicleNoteVersion,
				timeTakenMS				: null,
				error					: null,
				fromROWriter				: forROWriter
			);
			return receipt;
		}

		/// <summary>
		/// Mirrors UpdateVehicleNoteAsync for the Customer table and its CNOTES field. The receipt
		/// reports the caller's version as the down version and the database's new version as the
		/// up version, with a null new text sent up as an empty string.
		/// </summary>
		public async Task<WelnerexCustomerNote_ReceiptDto> UpdateCustomerNoteAsync( WelnerexCustomerNote_DownDto customerNote, CancellationToken cancellationToken )
		{
			if ( customerNote is null )
			{
				throw new ArgumentNullException( nameof( customerNote ) );
			}
			var noteDto		= customerNote.ForROWriter ?? throw new ArgumentException( "ForROWriter is null", nameof( customerNote ) );

			if ( !"CNOTES".EqualsIns( customerNote.FieldName ) )	// customerNote.FieldName is also F:dbo.Customer.CNOTES, so no need to switch.
			{
				throw new ArgumentException( $"Unsupported Customer Note field-name: \"{customerNote.FieldName}\".", nameof( customerNote ) );
			}
			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText	= ROWriterWelnerexQueries.GetUpdateROWriterNoteSql(
				fieldName		: "CNOTES",
				editMode		: customerNote.EditMode,
				dboTableName	: "Customer"
			);

			cmd.AddInParameter( "@newValue"			, customerNote.Text	);
			cmd.AddInParameter( "@csGuid"			, noteDto.CSGuid	);
			cmd.AddInParameter( "@licNo"			, noteDto.LicNo		);

			var ( oldValue, oldRowVersion, newValue, newRowVersion )	= await cmd.ReadSingleAsync( ReadUpdatedNote, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var forROWriter		= new WelnerexCustomerNote_ROWriter_ReceiptDto(
				rowVersionDown		: customerNote.ForROWriter.RowVersion,
				rowVersionUp		: newRowVersion,
				text			: newValue ?? string.Empty
			);
			var receipt			= new WelnerexCustomerNote_ReceiptDto(
				welnerexCustomerNoteId		: customerNote.WelnerexCustomerNoteId,
				welnerexCustomerNoteVersion	: customerNote.WelnerexCustomerNoteVersion,
				timeTakenMS				: null,
				error					: null,
				fromROWriter				: forROWriter
			);
			return receipt;
		}

		/// <summary>
		/// Reads the four columns that every generated note update returns. Both texts may be null;
		/// both row versions are read as non-null Int64 values.
		/// </summary>
		private static (
			string?	oldValue,
			long	oldRowVersion,
			string?	newValue,
			long	newRowVersion
		)
		ReadUpdatedNote( SqlDataReader rdr )
		{
			var oldValue		= rdr.GetNullableString( "Text_Old" );
			var oldRowVersion	= rdr.GetInt64( "RowVersion_Old_Int64" );
			var newValue		= rdr.GetNullableString( "Text_New" );
			var newRowVersion	= rdr.GetInt64( "RowVersion_New_Int64" );

			var result			= ( oldValue, oldRowVersion, newValue, newRowVersion );
			return result;
		}

		/// <summary>
		/// Runs three loads one after another, each on its own connection: the status list, the
		/// users, then the field settings. Progress reports a count after each step. If any load
		/// throws, no context is built and nothing partial is returned.
		/// </summary>
		public async Task<WelnerexShopDbContext_UpDto> GetShopDbContextAsync( IProgress<string>? progress, CancellationToken cancellationToken )
		{
			var statList		= await GetWorkOrderStatusesAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			// N0 formats the count with group separators and no decimals, so 1234 rows is reported
			// as 1,234 in an en-US culture.
			progress?.ReportFmt( "Got {0:N0} WorkOrder Status rows.", statList.Count );

			var users			= await GetUsersAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			progress?.ReportFmt( "Got {0:N0} Users rows.", users.Count );

			var dbFields		= await GetShopDbFieldsAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			progress?.ReportFmt( "Got ShopDbFields values." );

			// localTime is read from the local clock, with its UTC offset, after all three queries
			// have finished.
			var result			= new WelnerexShopDbContext_UpDto(
				localTime					: DateTimeOffset.Now,
				fromROWriter				: new(
					fields					: dbFields,
					users					: users,
					workOrderStatus			: statList
				)
			);
			return result;
		}

		/// <summary>
		/// Runs the same fields SQL as GetShopDbFieldsAsync, but on a connection the caller owns
		/// and does not dispose. It reads only the phone and email row of the first result set; the
		/// later result sets are left unread. GetActiveWorkOrdersAsync passes it as a delegate to
		/// the state's cache, and GetRepairOrdersAsync calls it directly.
		/// </summary>
		private static async Task<PhoneFields> GetPhoneFieldsAsync( SqlConnection c, CancellationToken cancellationToken )
		{
			using var cmd = c.CreateCommand();

			cmd.CommandText = FieldsQuery.GetFieldsSql();

			using var rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var phoneFields			= await rdr.ReadSingleAsync( FieldsQuery.ReadPhoneFieldsByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			return phoneFields;
		}

		/// <summary>
		/// Reads three result sets from one command, one row from each: phones, entity fields, then
		/// S2 options. It calls RequireNextResultSetAsync between them and
		/// RequireEndOfResultSetsAsync after the third, so the order of these reads must match the
		/// order of the SELECTs in the fields SQL.
		/// </summary>
		public async Task<WelnerexShopDbFields_ROWriter_UpDto> GetShopDbFieldsAsync( CancellationToken cancellationToken )
		{
			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText = FieldsQuery.GetFieldsSql();

			using var rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var row0_Phones	= await rdr.ReadSingleAsync( FieldsQuery.ReadPhoneFieldsByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			await rdr.RequireNextResultSetAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var row1_Entity	= await rdr.ReadSingleAsync( FieldsQuery.ReadEntityFieldsByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			await rdr.RequireNextResultSetAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var row2_S2		= await rdr.ReadSingleAsync( FieldsQuery.ReadS2OptionsByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			await rdr.RequireEndOfResultSetsAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			// Copies the three rows field by field into one flat DTO. The S2 row supplies the
			// options string and the two mileage ask flags.
			var result			= new WelnerexShopDbFields_ROWriter_UpDto(
				phone1					: row0_Phones.Phone1,
				phone2					: row0_Phones.Phone2,
				phone3					: row0_Phones.Phone3,
				phone4					: row0_Phones.Phone4,
				phone5					: row0_Phones.Phone5,
				phone6					: row0_Phones.Phone6,
				email1					: row0_Phones.Email1,
				email2					: row0_Phones.Email2,
				email3					: row0_Phones.Email3,
				vehicle					: row1_Entity.Vehicle,
				year					: row1_Entity.Year,
				make					: row1_Entity.Make,
				model					: row1_Entity.Model,
				license					: row1_Entity.License,
				vin						: row1_Entity.Vin,
				engine					: row1_Entity.Engine,
				trans					: row1_Entity.Trans,
				mileage					: row1_Entity.Mileage,
				inspection				: row1_Entity.Inspection,
				summaryBreakout			: row1_Entity.Summarybreakout,
				optionsString					: row2_S2.OptionsString,
				mileageAskOnOpen			: row2_S2.AskMileageopen,
				mileageAskOnClose			: row2_S2.AskMileageclose
			);
			return result;
		}

		/// <summary>
		/// Wraps UpdateVehicleImplAsync. On success the receipt carries the database's current
		/// vehicle row. On SqlException it carries an error classified by ToErrorReceipt, plus the
		/// elapsed milliseconds. Argument exceptions and non-SQL failures propagate.
		/// </summary>
		public async Task<WelnerexVehicleUpdate_ReceiptDto> UpdateVehicleAsync( WelnerexVehicleUpdate_DownDto vehicleUpdate, CancellationToken cancellationToken )
		{
			if ( vehicleUpdate is null )
			{
				throw new ArgumentNullException( nameof( vehicleUpdate ) );
			}
			if ( vehicleUpdate.ForROWriter is null )
			{
				throw new ArgumentException( "ForROWriter is null.", nameof( vehicleUpdate ) );
			}

			// Started before the connection is opened, so the time reported on failure includes
			// the open.
			var sw		= Stopwatch.StartNew();

			try
			{
				var receipt	= await UpdateVehicleImplAsync( vehicleUpdate, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

				// The elapsed time is computed but not put into the receipt on success; only the
				// failure path reports timeTakenMS.
				var _		= sw.Stop2().TotalMilliseconds.ToInt32Floor();

				var result	= new WelnerexVehicleUpdate_ReceiptDto(
					welnerexVehicleId		: vehicleUpdate.WelnerexVehicleId,
					welnerexVehicleVersion	: vehicleUpdate.WelnerexVehicleVersion,
					timeTakenMS			: null,
					error				: null,
					fromROWriter			: receipt
				);
				return result;
			}
			catch ( SqlException sqlEx )
			{
				// Stop2 stops the watch, and the elapsed milliseconds are converted to int before
				// the error receipt is built.
				var millis  = sw.Stop2().TotalMilliseconds.ToInt32Floor();
				var result	= new WelnerexVehicleUpdate_ReceiptDto(
					welnerexVehicleId		: vehicleUpdate.WelnerexVehicleId,
					welnerexVehicleVersion	: vehicleUpdate.WelnerexVehicleVersion,
					timeTakenMS			: millis,
					error				: ToErrorReceipt( sqlEx ),
					fromROWriter			: null
				);
				return result;
			}
		}

		private async Task<WelnerexVehicleUpdate_ROWriter_ReceiptDto> UpdateVehicleImplAsync( WelnerexVehicleUpdate_DownDto vehicleUpdate, CancellationToken cancellationToken )
		{
			if ( vehicleUpdate is null )
			{
				throw new ArgumentNullException( nameof( vehicleUpdate ) );
			}
			if ( vehicleUpdate.ForROWriter is null )
			{
				throw new ArgumentException( "ForROWriter is null.", nameof( vehicleUpdate ) );
			}

			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			// 	Columns required for .ReceiptDto:
			//	ROWVERSION_Old_Int64
			//	Vehicle_row_GUID
			//	Vehicle_CSGUID
			//	Vehicle_LICNO
			//	ROVERSION_New_Int64
			//
			//	^ the intention here is to update the caller's in-memory receipt with the new RowVersion, to avoid them fetching the updated entity unless they need it.

			cmd.CommandText	= "\r\n"
			+ "SET XACT_ABORT ON;\r\n"
			+ "BEGIN TRANSACTION vehUpdTxn;\r\n"
			+ "\r\n"
			+ "DECLARE @outputTable TABLE (\r\n"
			+ "	RowVersion_Dto  bigint           NOT NULL,\r\n"
			+ "	RowVersion_Old  binary(8)        NOT NULL,\r\n"
			+ "	RowVersion_New  binary(8)        NOT NULL,\r\n"
			+ "	CSGUID          uniqueidentifier NOT NULL,\r\n"
			+ "	LICNO           int              NOT NULL\r\n"
			+ ");\r\n"
			+ "\r\n"
			+ "UPDATE\r\n"
			+ "	dbo.Vehicle\r\n"
			+ "SET\r\n"
			+ "	BOXFER  = 0,\r\n"
			+ "--	ENGINE  = ISNULL( @engine , ENGINE  ),\r\n"
			+ "--	TRANS   = ISNULL( @trans  , TRANS   ),\r\n"
			+ "	LICENSE = ISNULL( @license, LICENSE ),\r\n"
			+ "	STATE   = ISNULL( @state  , STATE   ),\r\n"
			+ "	VIN     = ISNULL( @vin    , VIN     )\r\n" // If @x is zero-length, this still sets the value to zero-length, clearing it.
			+ "\r\n"
			+ "OUTPUT\r\n"
			+ "	@rowVersion         AS RowVersion_Dto,\r\n"
			+ "	deleted .ROVERSION  AS RowVersion_Old,\r\n"
			+ "	inserted.ROVERSION  AS RowVersion_New,\r\n"
			+ "	inserted.CSGUID,\r\n"
			+ "	inserted.LICNO\r\n"
			+ "		INTO @outputTable ( RowVersion_Dto, RowVersion_Old, RowVersion_New, CSGUID, LICNO )\r\n"
			+ "\r\n"
			+ "WHERE\r\n"
			+ "	CSGUID = @csGuid\r\n"
			+ "	AND\r\n"
			+ "	LICNO = @licNo;\r\n"
			+ "\r\n"
			+ "COMMIT TRANSACTION vehUpdTxn;\r\n"
			+ "\r\n"
			+ "SELECT TOP 1\r\n"
			+ "	t.RowVersion_Dto,\r\n"
			+ "	CONVERT( bigint, t.RowVersion_Old ) AS RowVersion_Old_Int64,\r\n"
			+ "	CONVERT( bigint, t.RowVersion_New ) AS RowVersion_New_Int64,\r\n"
			+ "\r\n"
			+ "	v.row_GUID    AS Vehicle_row_GUID,\r\n"
			+ "	v.CSGUID      AS Vehicle_CSGUID,\r\n"
			+ "	v.LICNO       AS Vehicle_LICNO,\r\n"
			+ "--	v.ROVERSION   AS Vehicle_ROVERSION,\r\n"
			+ "--	CONVERT( bigint, v.ROVERSION ) AS Vehicle_ROVERSION_Int64,\r\n"
			+ "	v.VEH_NO      AS Vehicle_VEH_NO,\r\n"
			+ "	v.CUST_NO     AS Vehicle_CUST_NO  ,\r\n"
			+ "	v.FLEET_NO    AS Vehicle_FLEET_NO ,\r\n"
			+ "\r\n"
			+ "	v.VIN         AS Vehicle_VIN,\r\n"
			+ "	v.MAKE        AS Vehicle_MAKE,\r\n"
			+ "	m.[DESC]      AS Vehicle_MAKEDESC,\r\n"
			+ "	v.MODEL       AS Vehicle_MODEL,\r\n"
			+ "	v.ENGINE      AS Vehicle_ENGINE,\r\n"
			+ "	v.TRANS       AS Vehicle_TRANS,\r\n"
			+ "\r\n"
			+ "	v.[YEAR]      AS Vehicle_YEAR,\r\n"
			+ "	v.[STATE]     AS Vehicle_STATE,\r\n"
			+ "	v.LICENSE     AS Vehicle_LICENSE,\r\n"
			+ "	v.VNOTES      AS Vehicle_VNOTES\r\n"
			+ "\r\n"
			+ "FROM\r\n"
			+ "	@outputTable AS t\r\n"
			+ "	INNER JOIN dbo.Vehicle AS v ON\r\n"
			+ "		v.CSGUID = t.CSGUID\r\n"
			+ "		AND\r\n"
			+ "		v.LICNO = t.LICNO\r\n"
			+ "	LEFT OUTER JOIN dbo.MakeName AS m ON\r\n"
			+ "		v.MAKE  = m.MAKE AND\r\n"
			+ "		v.LICNO = m.LICNO\r\n"
			;

			// These three parameters bind the row keys and the caller's version; @rowVersion
			// appears only in the OUTPUT clause as RowVersion_Dto.
			cmd.AddInParameter( "@csGuid"			, vehicleUpdate.ForROWriter.CSGuid		);
			cmd.AddInParameter( "@licNo"			, vehicleUpdate.ForROWriter.LicNo		);
			cmd.AddInParameter( "@rowVersion"		, vehicleUpdate.ForROWriter.RowVersion	);

			// ISNULL in the SET clause keeps the stored value when a parameter is null. A request
			// with only Vin set changes VIN and leaves LICENSE and STATE as they were, while
			// BOXFER is set to 0 on every matched row whatever was sent.
			cmd.AddInParameter( "@license"			, vehicleUpdate.ForROWriter.License		);
			cmd.AddInParameter( "@state"			, vehicleUpdate.ForROWriter.State		);
			cmd.AddInParameter( "@vin"				, vehicleUpdate.ForROWriter.Vin			);

			// If no vehicle matches the keys, @outputTable stays empty and the final SELECT
			// returns no rows for ReadSingleAsync to read.
			var result		= await cmd.ReadSingleAsync( ReadVehicleUpdateReceipt, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			return result;
		}

		/// <summary>
		/// Maps the final SELECT's row. makeDesc is set to null and makeNameDesc is read from the
		/// MakeName join. The vehicle's row version is the new one captured by OUTPUT, because the
		/// SELECT does not return v.ROVERSION.
		/// </summary>
		private static WelnerexVehicleUpdate_ROWriter_ReceiptDto ReadVehicleUpdateReceipt( SqlDataReader rdr )
		{
			var forVehicle			= new WelnerexVehicle_ROWriter_UpDto(
				vehNo			: rdr.GetString( "Vehicle_VEH_NO" ),			//	nvarchar(6)
				custNo			: rdr.GetNullableString( "Vehicle_CUST_NO" ),	//	nvarchar(6)
				fleetNo				: rdr.GetNullableString( "Vehicle_FLEET_NO" ),	//	nvarchar(6)

				make			: rdr.GetString( "Vehicle_MAKE" ),				//	nvarchar(6)
				makeDesc			: null,
				makeNameDesc			: rdr.GetString( "Vehicle_MAKEDESC" ),			//	nvarchar(30)	( from dbo.MakeName.DESC )
				engine				: rdr.GetNullableString( "Vehicle_ENGINE" ),	//	nvarchar(30)
				trans				: rdr.GetNullableString( "Vehicle_TRANS" ),		//	nvarchar(30)

				csGuid		: rdr.GetGuid( "Vehicle_CSGUID" ),				//	uniqueidentifier
				licNo		: rdr.GetInt32( "Vehicle_LICNO" ),				//	int
				rowGuid				: rdr.GetGuid( "Vehicle_row_GUID" ),			//	uniqueidentifier
				rowVersion			: rdr.GetInt64( "RowVersion_New_Int64" ),		//	timestamp				( timestamp converted to bigint via ::CONVERT( bigint, col ) )

				vNotes			: rdr.GetNullableString( "Vehicle_VNOTES" )		//	nvarchar(max)
			);

			// rowVersionDown is the caller's @rowVersion echoed back, and rowVersionBefore is the
			// stored version the UPDATE replaced. When the two differ, the update overwrote a
			// version other than the one the caller sent.
			var result		= new WelnerexVehicleUpdate_ROWriter_ReceiptDto(
				rowVersionDown	: rdr.GetInt64( "RowVersion_Dto"		),	//	bigint
				rowVersionBefore	: rdr.GetInt64( "RowVersion_Old_Int64"	),	//	timestamp	( timestamp converted to bigint via ::CONVERT( bigint, col ) )
				current		: forVehicle
			);
			return result;
		}

		/// <summary>
		/// Uses one connection for both reads. Phone fields are requested through
		/// state.TryGetCachedPhoneFieldsAsync, which is handed GetPhoneFieldsAsync, progress and
		/// this connection. The active work-order rows are then loaded, and Normalize turns them
		/// into a graph.
		/// </summary>
		public async Task<WorkOrderGraph> GetActiveWorkOrdersAsync(
			WelnerexDataSourceState	state,
			IProgress<string>?	progress,
			CancellationToken	cancellationToken
		)
		{
			if ( state is null )
			{
				throw new ArgumentNullException( nameof( state ) );
			}
			progress?.ReportEnter( nameof( GetActiveWorkOrdersAsync ) );

			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var phoneFields			= await state.TryGetCachedPhoneFieldsAsync( GetPhoneFieldsAsync, progress, c, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			progress?.Report( $"Got { nameof( phoneFields ) }." );

			var flatDenormalized	= await GetFlatDenormalizedActiveWorkOrdersAsync( c, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			progress?.Report( $"Got { nameof( flatDenormalized ) }." );

			// From here only in-memory work remains, but the connection stays open until the
			// method returns because of the using declaration.
			var result				= ROWriterSqlDataSource.Normalize( phoneFields, flatDenormalized );
			progress?.Report( "Got normalized." );

			return result;
		}

		/// <summary>
		/// Uses the caller's connection and leaves disposing it to the caller.
		/// </summary>
		private async Task<IReadOnlyList<WorkOrdersRow>> GetFlatDenormalizedActiveWorkOrdersAsync( SqlConnection c, CancellationToken cancellationToken )
		{
			using var cmd = c.CreateCommand();

			cmd.CommandText = WorkOrdersQuery.GetWorkOrdersSql();

			var flatDenormalized	= await cmd.ReadListAsync( WorkOrdersQuery.ReadWorkOrdersRowByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			return flatDenormalized;
		}

		/// <summary>
		/// Expands each flat row into its work order, customer and vehicle, passing one HashSet to
		/// every expansion so entities already seen are tracked across rows. The null parts are
		/// dropped, and each list is sorted with ROWriterUpDtoComparer so the output order does not
		/// depend on the order of the query's rows.
		/// </summary>
		private static WorkOrderGraph Normalize( PhoneFields phoneFields, IReadOnlyList<WorkOrdersRow> flatDenormalized )
		{
			var seenEntities	= new HashSet<Guid>();

			//	For each WO-row: it's contained work-order CS might already be in the HashSet and add itself, but otherwise not.
			//	But there's a risk of "forgetting" the HashSet state if this was to be a deferred execution query.
			var linqNonN		= flatDenormalized
				.Select( r => r.To_ExpandedWelnerexWorkOrder_UpDto( phoneFields, seenEntities ) )
				.ToList()
				;

			// The ! operators only silence nullable warnings after the Where filters; they do not
			// change any values.
			var workOrders		= linqNonN
				.Select( t => t.WorkOrder )
				.Where( w => w != null )
				.OrderBy( w => w!, ROWriterUpDtoComparer.Instance )
				.ToList()!
				;
			var customers		= linqNonN
				.Select( t => t.Customer )
				.Where( c => c != null )
				.OrderBy( c => c!, ROWriterUpDtoComparer.Instance )
				.ToList()!
				;
			var vehicles		= linqNonN
				.Select( t => t.Vehicle )
				.Where( v => v != null )
				.OrderBy( v => v!, ROWriterUpDtoComparer.Instance )
				.ToList()!
				;

			var forROWriter		= new WorkOrderGraphInner(
				workOrders			: workOrders,
				customers			: customers,
				vehicles			: vehicles
			);

			// qpcToken is always null from this source.
			var result			= new WorkOrderGraph(
				qpcToken				: null,
				inner			: forROWriter
			);
			return result;
		}

		/// <summary>
		/// Works like UpdateVehicleAsync, but reports timeTakenMS on success as well as on failure,
		/// and passes only the ForROWriter part down to the implementation.
		/// </summary>
		public async Task<WelnerexWorkOrderUpdate_ReceiptDto> UpdateWorkOrderAsync( WelnerexWorkOrderUpdate_DownDto workOrderUpdate, CancellationToken cancellationToken )
		{
			if ( workOrderUpdate is null )
			{
				throw new ArgumentNullException( nameof( workOrderUpdate ) );
			}
			if ( workOrderUpdate.ForROWriter is null )
			{
				throw new ArgumentException( "ForROWriter is null.", nameof( workOrderUpdate ) );
			}

			var sw		= Stopwatch.StartNew();

			try
			{
				// The outer ids and versions stay here for the receipt; only the ForROWriter part
				// reaches the SQL.
				var receipt	= await UpdateWorkOrderImplAsync( workOrderUpdate.ForROWriter, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

				var millis  = sw.Stop2().TotalMilliseconds.ToInt32Floor();

				var result	= new WelnerexWorkOrderUpdate_ReceiptDto(
					welnerexWorkOrderId		: workOrderUpdate.WelnerexWorkOrderId,
					welnerexWorkOrderVersion: workOrderUpdate.WelnerexWorkOrderVersion,
					timeTakenMS			: millis,
					error				: null,
					fromROWriter			: receipt
				);
				return result;
			}
			catch ( SqlException sqlEx )
			{
				var millis  = sw.Stop2().TotalMilliseconds.ToInt32Floor();
				var result	= new WelnerexWorkOrderUpdate_ReceiptDto(
					welnerexWorkOrderId		: workOrderUpdate.WelnerexWorkOrderId,
					welnerexWorkOrderVersion: workOrderUpdate.WelnerexWorkOrderVersion,
					timeTakenMS			: millis,
					error				: ToErrorReceipt( sqlEx ),
					fromROWriter			: null
				);
				return result;
			}
		}

		/// <summary>
		/// Requires IsSet on the down DTO, then runs the RO update DML with the keys, the caller's
		/// row version and four field values. The result is read with ReadZeroOrOneAsync.
		/// </summary>
		private async Task<WelnerexWorkOrderUpdate_ROWriter_ReceiptDto> UpdateWorkOrderImplAsync(
				WelnerexWorkOrderUpdate_ROWriter_DownDto	workOrderUpdate,
				CancellationToken						cancellationToken
		)
		{
			if ( workOrderUpdate is null )
			{
				throw new ArgumentNullException( nameof( workOrderUpdate ) );
			}
			if ( !workOrderUpdate.IsSet )
			{
				throw new ArgumentException( "IsSet == false.", nameof( workOrderUpdate ) );
			}

			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			// UpdateDboRODml supplies the SQL. It must select back every column
			// ReadWorkOrderUpdateReceipt reads, such as Status_Old and RO_RowVersion_Int64.
			cmd.CommandText	= UpdateDboRODml.GetDmlSqlText();

			cmd.AddInParameter( "@csGuid"			, workOrderUpdate.CSGuid		);
			cmd.AddInParameter( "@licNo"			, workOrderUpdate.LicNo			);
			cmd.AddInParameter( "@rowVersion"		, workOrderUpdate.RowVersion	);

			// @milage and @mileageIn are separate parameters; RO_MILAGE and RO_MileageIn are read
			// back as separate columns.
			cmd.AddInParameter( "@status"			, workOrderUpdate.Status		);
			cmd.AddInParameter( "@milage"			, workOrderUpdate.Milage		);
			cmd.AddInParameter( "@mileageIn"		, workOrderUpdate.MileageIn		);
			cmd.AddInParameter( "@writer"			, workOrderUpdate.Writer		);

			var result		= await cmd.ReadZeroOrOneAsync( ReadWorkOrderUpdateReceipt, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			return result!;
		}

		/// <summary>
		/// Builds the work-order receipt from one row: the status and version before the update,
		/// the caller's version echoed back, and the full current RO. The four note columns go
		/// through WorkOrdersRow.To_WelnerexWorkOrderNotes_UpDto and are materialised into a list.
		/// </summary>
		private static WelnerexWorkOrderUpdate_ROWriter_ReceiptDto ReadWorkOrderUpdateReceipt( SqlDataReader rdr )
		{
			var statusOld			= rdr.GetNullableString( "Status_Old" );

			var rowVersionDto		= rdr.GetInt64( "RowVersion_Dto" );
			var rowVersionOld		= rdr.GetInt64( "RowVersion_Old_Int64" );

			var recCsGuid			= rdr.GetGuid( "RO_CSGUID" );
			var recLicNo			= rdr.GetInt32( "RO_LICNO" );
			var recRowGuid			= rdr.GetGuid( "RO_row_GUID" );
			var recRowVersion		= rdr.GetInt64( "RO_RowVersion_Int64" );

			var notes				= WorkOrdersRow.To_WelnerexWorkOrderNotes_UpDto(
				recommends			: rdr.GetNullableString( "RO_RECOMENDS" ),
				comments			: rdr.GetNullableString( "RO_COMMENTS" ),
				concerns			: rdr.GetNullableString( "RO_CONCERNS" ),
				ftNotes				: rdr.GetNullableString( "RO_FTNotes" )
			).ToList();

			var recNo				= rdr.GetString( "RO_RO_NO" );
			// The DTO's rowVersion is the RO's current version from RO_RowVersion_Int64, not the
			// caller's version or the old version read above.
			var recReceived			= recRowVersion;
			var recCustomer			= rdr.GetNullableString( "RO_CUST_NO" );
			var recVehicle			= rdr.GetNullableString( "RO_VEH_NO" );
			var recWriter			= rdr.GetNullableString( "RO_WRITER" );
			var recTech				= rdr.GetNullableString( "RO_PRIMARYTECH" );
			var recStatus			= rdr.GetString( "RO_STATUS" );
			// RO_REC_status is an int, and any nonzero value counts as active: 1 or 2 give true,
			// and 0 gives false.
			var recActive			= rdr.GetInt32( "RO_REC_status" ) != 0; 
			var recMilage			= rdr.GetString( "RO_MILAGE" );
			var recMileageIn		= rdr.GetNullableString( "RO_MileageIn" );

			var forROWriter			= new WelnerexWorkOrder_ROWriter_UpDto(
				csGuid		: recCsGuid,
				licNo		: recLicNo,
				rowGuid				: recRowGuid,

				roNo				: recNo,
				rowVersion			: recReceived,

				custNo				: recCustomer,
				vehNo				: recVehicle,

				writer				: recWriter,
				primaryTech			: recTech,

				status				: recStatus,
				rEC_Status				: recActive,

				milage				: recMilage,
				mileageIn			: recMileageIn,
				notes				: notes
			);

			var result				= new WelnerexWorkOrderUpdate_ROWriter_ReceiptDto(
				statusBefore				: statusOld,
				rowVersionDown			: rowVersionDto,
				rowVersionBefore			: rowVersionOld,
				current			: forROWriter
			);
			return result;
		}

		public WelnerexTargetSystem WelnerexTargetSystem => WelnerexTargetSystem.ROWriterSqlServer;

		/// <summary>
		/// Every method that opens its own connection goes through here with the stored
		/// ConnectionString, except the repair-order methods near the end, which call sqlUtility
		/// directly with the same string.
		/// </summary>
		private async Task<SqlConnection> OpenConnectionAsync( CancellationToken cancellationToken )
		{
			var result				= await this.sqlUtility.OpenNewConnectionAsync( this.ConnectionString, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			return result;
		}

		/// <summary>
		/// Classification is tried in a fixed order, connection errors first and then transient
		/// errors, so an error matching both is reported as CrmUnavailable. Anything else
		/// becomes Other.
		/// </summary>
		private static WelnerexEntityUpdate_ReceiptErrorDto ToErrorReceipt( SqlException sqlEx )
		{
			// All three branches use sqlEx.WriteTo() for the details and report didRollback as
			// false.
			if ( SqlErrorClassifier.IsConnectionError( sqlEx ) )
			{
				return new WelnerexEntityUpdate_ReceiptErrorDto(
					errorKind				: UpdateErrorKind.CrmUnavailable,
					errorDetails				: sqlEx.WriteTo(),
					didRollback	: false
				);
			}
			else if ( SqlErrorClassifier.IsTransient( sqlEx ) )
			{
				return new WelnerexEntityUpdate_ReceiptErrorDto(
					errorKind				: UpdateErrorKind.OtherTransient,
					errorDetails				: sqlEx.WriteTo(),
					didRollback	: false
				);
			}
			else
			{
				return new WelnerexEntityUpdate_ReceiptErrorDto(
					errorKind				: UpdateErrorKind.Other,
					errorDetails				: sqlEx.WriteTo(),
					didRollback	: false
				);
			}
		}

		/// <summary>
		/// Executes the setup DML as a non-query on a fresh connection; no rows are read and the
		/// affected-row count is discarded.
		/// </summary>
		public async Task SetUpShopDbAsync( CancellationToken cancellationToken )
		{
			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText = InsertSetupshopdbDml.GetDmlSqlText();

			await cmd.ExecuteNonQueryAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
		}

		/// <summary>
		/// Runs one maintenance DML as a non-query on a fresh connection and ignores the count it
		/// returns.
		/// </summary>
		public async Task DoMaintenanceAsync( CancellationToken cancellationToken )
		{
			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText = RepairPartdescPartlinePartnoNullsToEmptyDml.GetDmlSqlText();

			await cmd.ExecuteNonQueryAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
		}

		/// <summary>
		/// Collects identity facts about the connected database and copies them into the DTO. The
		/// app schema release version and date are taken from the AppSchemaVersion row.
		/// </summary>
		public async Task<WelnerexShopDbIdents> GetShopDbIdentsAsync( CancellationToken cancellationToken )
		{
			var result			= await GetShopDbIdentsImplAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var dto				= new WelnerexShopDbIdents(
				fromROWriter			: new(
					licNo						: result.licNo,
					dbCreated					: result.created,
					dalrevoTagExtendedProperty	: result.dalrevoShopDbTag,
					serviceBrokerGuid			: result.serviceBrokerGuid,
					serverNameProperty			: result.serverName,
					appSchemaReleaseVersion		: result.rec.ReleaseVer,
					appSchemaReleaseDate		: result.rec.ReleaseDate
				)
			);

			return dto;
		}

		/// <summary>
		/// Opens a connection for the static overload and disposes it once that overload finishes.
		/// </summary>
		private async Task<( int licNo, string? dalrevoShopDbTag, string serverName, DateTime created, Guid serviceBrokerGuid, AppSchemaVersionRow rec )> GetShopDbIdentsImplAsync( CancellationToken cancellationToken )
		{
			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var result		= await GetShopDbIdentsImplAsync( c, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			return result;
		}

		/// <summary>
		/// Runs four commands one at a time on the caller's connection, disposing each before the
		/// next: LICNO, the database extended property, the sys.databases facts, then the app
		/// schema version. A LICNO count other than one throws UserReadableException, and nothing
		/// after it runs.
		/// </summary>
		private static async Task<( int licNo, string? dalrevoShopDbTag, string serverName, DateTime created, Guid serviceBrokerGuid, AppSchemaVersionRow rec )> GetShopDbIdentsImplAsync( SqlConnection c, CancellationToken cancellationToken )
		{
			int licNo;
			using ( var cmd = c.CreateCommand() )
			{
				cmd.CommandText = @"
SELECT DISTINCT
	s.LICNO
FROM
	dbo.""System"" AS s
";
				var licNos		= await cmd.ReadListAsync( ReadShopDbIdents_LicNos, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
				// DISTINCT collapses repeats, so a table whose rows all have LICNO 5 passes with
				// one value. Rows with 5 and 7 give a count of 2 and throw, and an empty table
				// gives 0 and also throws.
				if ( licNos.Count != 1 )
				{
					throw new UserReadableException( $"Detected { licNos.Count } distinct LICNO values in dbo.System. DALREVO Connector requires exactly 1 LICNO value to continue." );
				}

				licNo			= licNos[ 0 ];
			}

			string? dalrevoShopDbTag;
			using ( var cmd = c.CreateCommand() )
			{
				cmd.CommandText = @"
SELECT
	TRY_CONVERT( nvarchar(50), ep.""value"" ) AS DalrevoShopDbTag
FROM
	sys.extended_properties AS ep
WHERE
	ep.class_desc = 'DATABASE'
	AND
	ep.""name"" = N'DALREVO_ShopDbTag';
";

				// TRY_CONVERT yields NULL instead of an error when the value cannot be converted
				// to nvarchar(50), and GetNullableString accepts that NULL. A database without the
				// property returns no row at all, and ReadZeroOrOneAsync is the read used for that
				// case.
				dalrevoShopDbTag	= await cmd.ReadZeroOrOneAsync( rdr => rdr.GetNullableString( "DalrevoShopDbTag" ), cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			}

			DateTime	created;
			Guid		sbGuid;
			string		serverName;
			using ( var cmd = c.CreateCommand() )
			{
				// DB_ID() with no argument is the current database, so the filter selects the
				// connected database's own row. SERVERPROPERTY('ServerName') returns the instance
				// name for the server that answered.
				cmd.CommandText = @"
SELECT
	d.""name"",
	d.create_date,
	d.service_broker_guid,
	SERVERPROPERTY( 'ServerName' ) AS ServerName,
	NULL AS ShopDbTag
FROM
	sys.databases AS d
WHERE
	d.database_id = DB_ID();
";
				var r2			= await cmd.ReadSingleAsync( ReadShopDbIdentsPart2, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
				created			= r2.created;
				sbGuid			= r2.sbGuid;
				serverName		= r2.serverName;
			}

			AppSchemaVersionRow rec;
			using ( var cmd = c.CreateCommand() )
			{
				cmd.CommandText	= AppSchemaVersionQuery.GetAppSchemaVersionSql();

				// The release version and date used in the DTO come from this row; the SQL and its
				// reader are in AppSchemaVersionQuery.
				rec				= await cmd.ReadSingleAsync( AppSchemaVersionQuery.ReadAppSchemaVersionRowByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			}

			var result			= ( licNo, dalrevoShopDbTag, serverName, created, sbGuid, rec );
			return result;
		}

		private static int ReadShopDbIdents_LicNos( SqlDataReader rdr )
		{
			var licNo		= rdr.GetInt32( "LICNO" );
			return licNo;
		}

		private static ( string databaseName, DateTime created, Guid sbGuid, string serverName ) ReadShopDbIdentsPart2( SqlDataReader rdr )
		{
			var databaseName	= rdr.GetString( "name" );
			var created			= rdr.GetDateTime( "create_date" );
			var sbGuid			= rdr.GetGuid( "service_broker_guid" );
			var serverName		= rdr.GetString( "ServerName" );

			var result			= ( databaseName, created, sbGuid, serverName );
			return result;
		}

		/// <summary>
		/// Returns techs and writers in one list. UNION ALL stacks rows from both tables and tags
		/// each with TableName so a caller can tell them apart. Null names and Inactive flags are
		/// replaced with an empty string and 0 so the reader can use non-nullable getters, and rows
		/// whose identifier is null are left out.
		/// </summary>
		public async Task<IReadOnlyList<WelnerexUser_ROWriter_UpDto>> GetUsersAsync( CancellationToken cancellationToken )
		{
			using var c = await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText = @"

SELECT
	N'dbo.Tech'                AS TableName,
	t.TECH                     AS Identifier,
	ISNULL( t.TECH_NAME, N'' ) AS DisplayName,
	ISNULL( t.Inactive, 0 )    AS Inactive,
	t.""Hidden"",
	t.row_GUID,
	t.ROVERSION,
	CONVERT( bigint, t.ROVERSION ) AS ROWVERSION_Int64,
	t.CSGUID,
	t.LICNO
FROM
	dbo.Tech AS t
WHERE
	t.TECH IS NOT NULL

UNION ALL

SELECT
	N'dbo.Writer'               AS TableName,
	w.WRITER                    AS Identifier,
	ISNULL( w.WRITER_NAM, N'' ) AS DisplayName,
	ISNULL( w.Inactive, 0 )     AS Inactive,
	w.""Hidden"",
	w.row_GUID,
	w.ROVERSION,
	CONVERT( bigint, w.ROVERSION ) AS ROWVERSION_Int64,
	w.CSGUID,
	w.LICNO
FROM
	dbo.Writer AS w
WHERE
	w.WRITER IS NOT NULL
";
			// Without an ORDER BY, SQL Server does not guarantee the order of UNION ALL output, so
			// the list order should not be relied on.
			var result		= await cmd.ReadListAsync( ReadUsersQueryRowToUserDto, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
			return result;
		}

		/// <summary>
		/// Hidden is read with GetBoolean, so the Hidden column must be non-null in both dbo.Tech
		/// and dbo.Writer for every selected row.
		/// </summary>
		private static WelnerexUser_ROWriter_UpDto ReadUsersQueryRowToUserDto( SqlDataReader rdr )
		{
			var tableName			= rdr.GetString( "TableName" );
			var identifier			= rdr.GetString( "Identifier" );
			var displayName			= rdr.GetString( "DisplayName" );
			var inactive			= rdr.GetBoolean( "Inactive" );
			var hidden				= rdr.GetBoolean( "Hidden" );
			var rowGuid				= rdr.GetGuid( "row_GUID" );
			var roVersion			= rdr.GetInt64( "ROWVERSION_Int64" );
			var csGuid				= rdr.GetGuid( "CSGUID" );
			var licNo				= rdr.GetInt32( "LICNO" );

			var userDto				= new WelnerexUser_ROWriter_UpDto(
				tableName				: tableName,
				identifier				: identifier,
				displayName			: displayName,
				inactive			: inactive,
				hidden				: hidden,
				rowGuid					: rowGuid,
				rowVersion				: roVersion,
				csGuid				: csGuid,
				licNo				: licNo
			);
			return userDto;
		}

		/// <summary>
		/// Numbers each status by physical row order. Every row's implicitNumber is its zero-based
		/// position after sorting by the location converted to bigint, so rows whose locations
		/// convert to 30, 10 and 20 get the numbers 2, 0 and 1.
		/// </summary>
		public async Task<IReadOnlyList<WelnerexWorkOrderStatusValue_ROWriter_UpDto>> GetWorkOrderStatusesAsync( CancellationToken cancellationToken )
		{
			using var c			= await OpenConnectionAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd		= c.CreateCommand();

			// %%physloc%% returns each row's physical location as binary, and TRY_CONVERT turns it
			// into a bigint for sorting.
			cmd.CommandText		= @"
SELECT
	%%physloc%% AS PhysLoc,
	TRY_CONVERT( bigint, %%physloc%% ) AS PhysLoc_Int64,
/*	ISNULL( s.""STATUS"", N'' ) AS ""STATUS"",*/
	s.""STATUS"",
	s.row_GUID,
	s.ROVERSION,
	CONVERT( bigint, s.ROVERSION ) AS ROVERSION_Int64,
	s.CSGUID,
	s.LICNO,
	s.""Hidden""
FROM
	dbo.StatList AS s
";

			var tempList		= new List<TempStatListRow>();

			using ( var rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
			{
				while ( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
				{
					var _				= rdr.GetBytes( "PhysLoc" );
					var physLoc			= rdr.GetNullableInt64( "PhysLoc_Int64" );
					var status			= rdr.GetNullableString( "STATUS" );

					var rowGuid			= rdr.GetGuid( "row_GUID" );
					var roVersion		= rdr.GetInt64( "ROVERSION_Int64" );
					var csGuid			= rdr.GetGuid( "CSGUID" );
					var licNo			= rdr.GetInt32( "LICNO" );
					var hidden			= rdr.GetBoolean( "Hidden" );

					// TRY_CONVERT gives NULL when the conversion fails. Those rows are dropped
					// here and take no number, so the remaining rows are numbered without gaps.
					if ( physLoc.HasValue )
					{
						// unchecked reinterprets the signed bigint as ulong, so a negative value
						// such as -1 becomes 18446744073709551615 and sorts after every positive
						// location instead of before.
						var temp		= new TempStatListRow(
							physLoc			: unchecked(	(ulong)physLoc.Value	),
							status			: status,
							rowGuid			: rowGuid,
							roVersion		: roVersion,
							csGuid			: csGuid,
							licNo			: licNo,
							hidden			: hidden
						);
						tempList.Add( temp );
					}
				}
			}

			// OrderBy is a stable sort on the ulong location, and the index in Select supplies 0,
			// 1, 2 and so on in that sorted order.
			var linqList	= tempList
				.OrderBy( r => r.PhysLoc )
				.Select( ( r, idx ) => new WelnerexWorkOrderStatusValue_ROWriter_UpDto(
					implicitNumber				: idx,
					statusDesc				: r.Status,
					hidden				: r.Hidden,
					rowGuid				: r.RowGuid,
					rowVersion			: r.RoVersion,
					csGuid				: r.CsGuid,
					licNo				: r.LicNo
				) )
				.ToList();

			return linqList;
		}

		/// <summary>
		/// Holds one status row between reading and sorting, keeping the location as ulong so that
		/// OrderBy compares unsigned values.
		/// </summary>
		private class TempStatListRow
		{
			public TempStatListRow( ulong physLoc, string? status, Guid rowGuid, long roVersion, Guid csGuid, int licNo, bool hidden )
			{
				this.PhysLoc			= physLoc;
				this.Status				= status;
				this.RowGuid			= rowGuid;
				this.RoVersion			= roVersion;
				this.CsGuid				= csGuid;
				this.LicNo				= licNo;
				this.Hidden				= hidden;
			}
			public ulong PhysLoc { get; }
			public string? Status { get; }
			public Guid RowGuid { get; }
			public long RoVersion { get; }
			public Guid CsGuid { get; }
			public int LicNo { get; }
			public bool Hidden { get; }
		}

		public string Name => DataResources.Data_ROWriterSql;

		public string WindowTitleName => DataResources.Data_ROWriter_Title;

		public DatabaseType DatabaseType => DatabaseType.SqlServer;

		public TargetSystem TargetSystem => TargetSystem.ROWriterSql;

		/// <summary>
		/// Set once by a constructor. It is an empty string when the second constructor receives
		/// null.
		/// </summary>
		public string ConnectionString { get; }

		/// <summary>
		/// Returns this same instance, which implements IRepairOrdersDataSource itself.
		/// </summary>
		public IRepairOrdersDataSource RepairOrders => this;

		public IMultipleShopDataSource? Shops => null;

		/// <summary>
		/// Takes the connection string from sqlParams; both arguments are required and are checked
		/// for null.
		/// </summary>
		public ROWriterSqlDataSource( ISqlServerUtilityService sqlUtility, SqlConnectionParams sqlParams )
		{
			this.sqlUtility		= sqlUtility ?? throw new ArgumentNullException( nameof( sqlUtility ) );
			if ( sqlParams is null )
			{
				throw new ArgumentNullException( nameof( sqlParams ) );
			}
			this.ConnectionString	= sqlParams.ConnectionString;
		}

		/// <summary>
		/// Accepts a connection string that may be invalid or null, and stores null as an empty
		/// string. The constructor checks nothing else, so a bad string first fails when a
		/// connection is opened or TestDatabaseAsync runs.
		/// </summary>
		public ROWriterSqlDataSource( ISqlServerUtilityService sqlUtility, string? potentiallyInvalidConnectionString )
		{
			this.sqlUtility		= sqlUtility ?? throw new ArgumentNullException( nameof( sqlUtility ) );
			this.ConnectionString	= potentiallyInvalidConnectionString ?? string.Empty;
		}

		/// <summary>
		/// Explicit interface member: this source supplies no SignalR request options.
		/// </summary>
		IDataSourceSignalRHttpRequestOptions? IDataSource.SignalRHttpRequestOptions => null;

		/*+*/internal static IReadOnlyList<SqlTableName> RequiredTables { get; } = SqlTableName.CreateArray(
				"Appoints",
				"Customer",
				"ERO",
				"RO",
				"Vehicle"
			);

		/// <summary>
		/// Connects and tests for database's presence, connectivity, and permissions.
		/// </summary>
		public Task<DatabaseTestResult> TestDatabaseAsync( CancellationToken cancellationToken )
		{
			// Passes the stored connection string and the five RequiredTables names to the utility
			// service's test.
			return this.sqlUtility.TestSqlServerDatabaseAsync( this.ConnectionString, RequiredTables, cancellationToken );
		}

		/*+*/internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig(
			TargetSystem.ROWriterSql,
			false,
			null,
			null,
			null,
			"ROWip",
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
			null,
			null,
			null,
			null,
			"Server=(local)\\SQLEXPRESS;Database=ROWriter;User Id=sa;Password=<password>;",
			null
		);

		/// <summary>
		/// Given default parameters, either returns a single item list containing the default parameters - or if network discovery is implemented: a list of available servers that support these parameters.
		/// </summary>
		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync( long token, bool networkDiscovery, CancellationToken cancellationToken )
		{
			// Passes the token and the network-discovery flag through unchanged, with
			// PrototypeConfig as the default configuration and RequiredTables as the tables to
			// require.
			var result = this.sqlUtility.GetSqlServerConfigDefaultsAsync( token, networkDiscovery, defaultConfig: ROWriterSqlDataSource.PrototypeConfig, requiredTables: ROWriterSqlDataSource.RequiredTables, cancellationToken: cancellationToken );
			return result;
		}

		/// <param name="status">
		/// Enumeration of "What is the status that I want to query for \[all repair orders assigned to that status\]?", because different target-systems treat their statuses differently, so there's no sense having a one-size-fits-all solution to this.
		/// </param>
		public IReadOnlyList<RepairOrder>? GetCachedRepairOrders( RepairOrderStatus status )
		{
			// ROWriter-SQL has no caching
			return null;
		}

		/// <param name="status">
		/// Enumeration of "What is the status that I want to query for \[all repair orders assigned to that status\]?", because different target-systems treat their statuses differently, so there's no sense having a one-size-fits-all solution to this.
		/// </param>
		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync( RepairOrderStatus status, CancellationToken cancellationToken )
		{
			// status must be non-null, and its ConfigIdentifier must parse as a ROWriterStatus, or
			// InvalidOperationException is thrown. The parsed value chooses the SQL.
			if ( status is null )
			{
				throw new ArgumentNullException( nameof( status ) );
			}

			if ( !EnumParser.TryParse( status.ConfigIdentifier, out ROWriterStatus statusValue ) )
			{
				throw new InvalidOperationException( $"Unexpected { nameof( ROWriterStatus ) } text: \"{ status.ConfigIdentifier }\"." );
			}

			// Opens through sqlUtility directly rather than OpenConnectionAsync, with the same
			// connection string; the phone-field read and the repair-order query share this one
			// connection.
			using var c = await this.sqlUtility.OpenNewConnectionAsync( this.ConnectionString, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			// Phone fields are read fresh on every call here, with no cache, and handed to each
			// row's conversion.
			var phoneFields			= await GetPhoneFieldsAsync( c, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText = ROWriterWelnerexQueries.GetRepairOrdersSql( statusValue );

			List<WorkOrdersRow> flatDenormalizedRows	= await cmd.ReadListAsync( WorkOrdersQuery.ReadWorkOrdersRowByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			// Each flat row becomes exactly one RepairOrder; unlike Normalize, no entity
			// deduplication is done.
			var result				= flatDenormalizedRows
				.Select( r => RepairOrdersRowUtility.ToRepairOrder( r, phoneFields ) )
				.ToList();

			return result;
		}

		/// <summary>
		/// Reads status values with their counts and converts each row. Any row whose status text
		/// does not parse throws, and the whole call fails.
		/// </summary>
		public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync( CancellationToken cancellationToken )
		{
			using var c = await this.sqlUtility.OpenNewConnectionAsync( this.ConnectionString, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			using var cmd = c.CreateCommand();

			cmd.CommandText = StatusValuesQuery.GetStatusValuesSql();

			var statusValueCountRows	= await cmd.ReadListAsync( StatusValuesQuery.ReadStatusValuesRowByColumnName, cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

			var result		= statusValueCountRows
				.Select( ToRepairOrderStatus )
				.ToList()
				;
			return result;
		}

		/// <summary>
		/// Marks ROWip as the data source's default status, the same name PrototypeConfig carries;
		/// every other status gets isDataSourceDefault false, and row.Count is passed through
		/// unchanged.
		/// </summary>
		private static RepairOrderStatus ToRepairOrderStatus( StatusValuesRow row )
		{
			if ( !EnumParser.TryParse( row.ROWriterStatus, out ROWriterStatus value ) )
			{
				throw new InvalidOperationException( $"Unexpected { nameof( ROWriterStatus ) } text: \"{ row.ROWriterStatus }\"." );
			}

			var result		= RepairOrderStatus.FromEnum(
				value,
				row.Count,
				isDataSourceDefault: value == ROWriterStatus.ROWip
			);
			return result;
		}
	}
}

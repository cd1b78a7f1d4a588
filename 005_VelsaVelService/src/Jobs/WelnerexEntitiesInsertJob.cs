using VelsaVel.Services.Welnerex;
using VelsaVel.Data;
using VelsaVel.Model;
using VelsaVel.Services.DalrevoWebServices;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrevo.Welnerex.Dtos;
using static VelsaVel.Services.Reporting.ProgressExtensions;

namespace VelsaVel.Service.Jobs
{
	/// <summary>
	/// Applies appointment inserts queued on the Welnerex service to the local shop database and
	/// reports receipts back.
	/// </summary>
	public static class WelnerexEntitiesInsertJob
	{
		public static async Task CheckForAndApplyPendingEntityInsertsAsync(
			IWelnerexDataSource welnerexDataSource,
			ConfiguredWelnerexSvcClient welnerexClient,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			if (welnerexDataSource == null) throw new ArgumentNullException(nameof(welnerexDataSource));
			if (welnerexClient == null) throw new ArgumentNullException(nameof(welnerexClient));

			progress?.Report("Starting CheckForAndApplyPendingEntityInsertsAsync...");

			/*
			 * Ping our <Welnerex REST Service> and ask if there is any new data available:
			 */
			var pendingEntityInserts = await welnerexClient.GetPendingEntityInsertsAsync(cancellationToken).ConfigureAwait(false);
			progress?.ReportFmt(
				"Got {0:N0} new Entity Inserts ({1:N0} Appointment).",
				pendingEntityInserts.TotalCount,
				pendingEntityInserts.AppointmentInserts.Count);

			/*
			 * If so, iterate through appointmentInserts:
			 */
			if (pendingEntityInserts.AppointmentInserts.Count > 0)
			{
				// We'll use this list of receipts to POST back into the DownDto REST Service to indicate that we've
				// applied those inserts:
				var apptReceipts = new List<WelnerexAppointmentInsert_ReceiptDto>();

				// Inserts run one at a time in the order received; if one throws, no receipts are
				// posted for this run, including the ones already applied.
				foreach (var apptInsert in pendingEntityInserts.AppointmentInserts)
				{
					var apptReceipt = await welnerexDataSource.AddNewAppointmentAsync(apptInsert, cancellationToken).ConfigureAwait(false);
					apptReceipts.Add(apptReceipt);
				}

				// POST receipts, indicating that these are the Appointments (by Appoint_Id) that we've inserted into our DB
				// so that we don't insert it again. These receipts will be applied server-side upon the next POST.
				var allReceiptsDto = new WelnerexEntityInserts_ReceiptsDto(appointmentsInsertsReceipts: apptReceipts);
				// The receipts must follow the local inserts, because only receipted inserts are
				// marked as applied server-side; inserts without a receipt stay pending.
				await welnerexClient.PostEntityInsertReceiptsAsync(allReceiptsDto, cancellationToken).ConfigureAwait(false);
				progress?.ReportFmt("POSTed {0:N0} insert receipts to Web Service.", allReceiptsDto.TotalCount);
			}
		}
	}

}

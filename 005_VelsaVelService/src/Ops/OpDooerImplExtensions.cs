/*
 * Routes an op object to the matching handler method on an implementation interface, with one
 * extension method each for the Welnerex, legacy and meta op families. Each method checks its
 * arguments, switches on the op's runtime type, awaits the single matching handler and passes
 * progress and cancellation through. The Nothing and ClearChannel ops of each family are accepted
 * and do nothing. Unknown types are handled differently by family: Welnerex and meta ops throw
 * NotSupportedException, while legacy ops are only reported by type name.
 */
using VelsaVel.Data;
using VelsaVel.Model;
using VelsaVel.Services.Reporting;
using Meldanor.Utility;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Service.Ops
{
	internal static class OpDooerImplExtensions
	{
		public static async Task Do_IWelnerexOpDooerImpl_Async(
			this IWelnerexOpDooerImpl impl,
			WelnerexOp op,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			if (impl == null) throw new ArgumentNullException(nameof(impl));
			if (op == null) throw new ArgumentNullException(nameof(op));

			// All Welnerex op types are sealed, so no op can match two cases and case order does
			// not matter. InsertAppointmentsWelnerexOp has no case and falls to default.
			switch (op)
			{
				case SetupShopDbWelnerexOp typedOp: await impl.Do_RunSetupShopDbWelnerexOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case PendingDataCheckWelnerexOp typedOp: await impl.Do_PendingDataCheckWelnerexOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case PushShopDbContextWelnerexOp typedOp: await impl.Do_PushShopDbContextWelnerexOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case PushWorkOrdersWelnerexOp typedOp: await impl.Do_PushWorkOrdersWelnerexOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				// PushWorkOrderWelnerexOp is the only non-singleton case. It carries the
				// RepairOrderNumber that its handler needs.
				case PushWorkOrderWelnerexOp typedOp: await impl.Do_PushWorkOrderWelnerexOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case PushLaborOpsGraphWelnerexOp typedOp: await impl.Do_PushLaborOpsGraphWelnerexOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;

				case NothingWelnerexOp _:
				case ClearChannelWelnerexOp _:
					// No-Op
					break;

				// An unknown Welnerex op is an error and throws, while an unknown legacy op below is
				// only logged.
				default:
					throw new NotSupportedException($"Unsupported {nameof(WelnerexOp)} subtype: \"{op.GetType().FullName}\"");
			}
		}

		public static async Task Do_ILegacyOpDooerImpl_Async(
			this ILegacyOpDooerImpl impl,
			LegacyOp op,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			if (impl == null) throw new ArgumentNullException(nameof(impl));
			if (op == null) throw new ArgumentNullException(nameof(op));

			switch (op)
			{
				case SetupLegacyOp typedOp: await impl.Do_LegacySetupDbOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case PushLegacyRepairOrdersOp typedOp: await impl.Do_PushLegacyRepairOrdersOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case PushLegacyRepairOrderOp typedOp: await impl.Do_PushLegacyRepairOrderOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case PushMatchingLegacyRepairOrdersOp typedOp: await impl.Do_PushMatchingLegacyRepairOrdersOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;

				case NothingLegacyOp _:
				case ClearChannelLegacyOp _:
					// No-Op
					break;

				// Unlike the Welnerex and meta families, an unknown legacy op is reported and ignored,
				// so the caller keeps running.
				default:
					progress?.ReportFmt("Unsupported {0} subtype: \"{1}\"", nameof(LegacyOp), op.GetType().FullName);
					break;
			}
		}

		public static async Task Do_IMetaOpDooerImpl_Async(
			this IMetaOpDooerImpl impl,
			MetaOp op,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			if (impl == null) throw new ArgumentNullException(nameof(impl));
			if (op == null) throw new ArgumentNullException(nameof(op));

			// Only the meta dispatcher logs the op's ShortName on entry, before the switch. That
			// means no-op and unsupported meta ops also leave a trace.
			var shortName = op.ShortName;
			progress?.Report($"{nameof(Do_IMetaOpDooerImpl_Async)}( op: {shortName} )");

			switch (op)
			{
				case SignalRPingPongMetaOp typedOp: await impl.Do_SignalRPingPongMetaOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case ClearWelnerexStateMetaOp typedOp: await impl.Do_ClearWelnerexStateMetaOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;
				case FailFastMetaOp typedOp: await impl.Do_FailFastMetaOp_Async(typedOp, progress, cancellationToken).ConfigureAwait(false); break;

				case NothingMetaOp _:
				case ClearChannelMetaOp _:
					// No-Op
					break;

				// As in the Welnerex dispatcher, an unknown meta op throws with its full type
				// name.
				default:
					throw new NotSupportedException($"Unsupported {nameof(MetaOp)} subtype: \"{op.GetType().FullName}\"");
			}
		}
	}
}

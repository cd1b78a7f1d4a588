/*
 * Declares internal handler interfaces, one per op family, with one method for each concrete op
 * type. Each method takes that exact type plus the same progress and cancellation parameters as
 * IOpDooer.DoOpAsync, and returns a Task. An implementation therefore gets a strongly typed method
 * per op. Method names do not always repeat the op type name, so match handlers by parameter type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Service.Ops
{
    /// <summary>
    /// One method per Welnerex op type, each taking that exact op type.
    /// </summary>
    internal interface IWelnerexOpDooerImpl
    {
        /// <summary>
        /// Takes SetupShopDbWelnerexOp, although the method name adds Run.
        /// </summary>
        Task Do_RunSetupShopDbWelnerexOp_Async(SetupShopDbWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_PendingDataCheckWelnerexOp_Async(PendingDataCheckWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_PushShopDbContextWelnerexOp_Async(PushShopDbContextWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_PushWorkOrdersWelnerexOp_Async(PushWorkOrdersWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_PushWorkOrderWelnerexOp_Async(PushWorkOrderWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_PushLaborOpsGraphWelnerexOp_Async(PushLaborOpsGraphWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken);
    }

    internal interface ILegacyOpDooerImpl
    {
        /// <summary>
        /// Handles SetupLegacyOp, the op LegacyOpFamily exposes as SetupOp, despite the different
        /// method name.
        /// </summary>
        Task Do_LegacySetupDbOp_Async(SetupLegacyOp op, IProgress<string> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Takes the singleton interval op; the next method takes the per-order op holding an RO
        /// number.
        /// </summary>
        Task Do_PushLegacyRepairOrdersOp_Async(PushLegacyRepairOrdersOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_PushLegacyRepairOrderOp_Async(PushLegacyRepairOrderOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_PushMatchingLegacyRepairOrdersOp_Async(PushMatchingLegacyRepairOrdersOp op, IProgress<string> progress, CancellationToken cancellationToken);
    }

    internal interface IMetaOpDooerImpl
    {
        Task Do_SignalRPingPongMetaOp_Async(SignalRPingPongMetaOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_ClearWelnerexStateMetaOp_Async(ClearWelnerexStateMetaOp op, IProgress<string> progress, CancellationToken cancellationToken);

        Task Do_FailFastMetaOp_Async(FailFastMetaOp op, IProgress<string> progress, CancellationToken cancellationToken);
    }
}

/*
 * Defines the ops the shop-database loop carries. Every kind except the single-order push is a
 * singleton with a private constructor, which is enough because VelsaVelOpDooer dispatches on
 * runtime type, not on instance data. ShortName feeds job names such as PushRepairOrders[3], and
 * LongName feeds the "Now doing" log line.
 */
using System;
using VelsaVel.Model;
using VelsaVel.Service.Ops;

namespace VelsaVel.Service
{
    public abstract class WelnerexShopDbOp : IOp
    {
        protected WelnerexShopDbOp()
        {
        }

        public abstract string ShortName { get; }
        public abstract string LongName { get; }

    }

    /// <summary>
    /// Passed to the shop loop as its interval op; VelsaVelOpDooer runs it as the full repair-order
    /// push.
    /// </summary>
    public sealed class IntervalShopDbOp : WelnerexShopDbOp
    {
        private IntervalShopDbOp()
        {
        }

        public static IntervalShopDbOp Instance { get; } = new IntervalShopDbOp();

        public override string ShortName => "Interval";
        public override string LongName => "Poll Interval Op";
    }

    /// <summary>
    /// Passed to the shop loop as its clear op.
    /// </summary>
    public sealed class ClearChannelOp : WelnerexShopDbOp
    {
        private ClearChannelOp()
        {
        }

        public static ClearChannelOp Instance { get; } = new ClearChannelOp();

        public override string ShortName => "ClearChannel";
        public override string LongName => "ClearChannel";
    }


    /// <summary>
    /// Queued first at startup. It runs the setup script and then maintenance, only when Welnerex
    /// services are configured.
    /// </summary>
    public sealed class RunSetupShopDbWelnerexShopDbOp : WelnerexShopDbOp
    {
        private RunSetupShopDbWelnerexShopDbOp()
        {
        }

        public static RunSetupShopDbWelnerexShopDbOp Instance { get; } = new RunSetupShopDbWelnerexShopDbOp();

        public override string ShortName => "RunSetupShopDb";
        public override string LongName => $"Ensure ShopDbTag (Users, Possible Statuses, etc)";
    }


    /// <summary>
    /// Queued at startup and on a hub resend request.
    /// </summary>
    public sealed class PushShopDbContextWelnerexShopDbOp : WelnerexShopDbOp
    {
        private PushShopDbContextWelnerexShopDbOp()
        {
        }

        public static PushShopDbContextWelnerexShopDbOp Instance { get; } = new PushShopDbContextWelnerexShopDbOp();

        public override string ShortName => "PushShopDbContext";
        public override string LongName => "Upload Shop context (Users, Possible Statuses, etc)";
    }



    /// <summary>
    /// Queued at startup except for one target system, on resend requests, and for contact,
    /// service-item or customer notifications.
    /// </summary>
    public sealed class PushRepairOrdersWelnerexShopDbOp : WelnerexShopDbOp
    {
        private PushRepairOrdersWelnerexShopDbOp()
        {
        }

        public static PushRepairOrdersWelnerexShopDbOp Instance { get; } = new PushRepairOrdersWelnerexShopDbOp();

        public override string ShortName => "PushRepairOrders";
        public override string LongName => $"Upload legacy RepairOrders and WorkOrders";
    }

    /// <summary>
    /// Queued at startup and on resend requests; it runs only when Welnerex services are
    /// configured.
    /// </summary>
    public sealed class PushLaborOpsGraphWelnerexShopDbOp : WelnerexShopDbOp
    {
        private PushLaborOpsGraphWelnerexShopDbOp()
        {
        }

        public static PushLaborOpsGraphWelnerexShopDbOp Instance { get; } = new PushLaborOpsGraphWelnerexShopDbOp();


        public override string ShortName => "PushLaborOpsGraph";
        public override string LongName => $"Upload entire LaborOps graph";
    }

    /// <summary>
    /// Queued last at startup and on each pending-data notification from the hub.
    /// </summary>
    public sealed class PendingDataCheckWelnerexShopDbOp: WelnerexShopDbOp
    {
        private PendingDataCheckWelnerexShopDbOp()
        {
        }

        public static PendingDataCheckWelnerexShopDbOp Instance { get; } = new PendingDataCheckWelnerexShopDbOp();

       public override string ShortName => "PendingData";
        public override string LongName => $"Check for and apply any pending DALREVO-to-CRM data updates.";
    }

    

    /// <summary>
    /// The only kind created per request, carrying the order id from a hub item notification; a
    /// null id is rejected.
    /// </summary>
    public sealed class PushRepairOrderWelnerexShopDbOp : WelnerexShopDbOp
    {
        public PushRepairOrderWelnerexShopDbOp(DalrevoIdentifier repairOrderNumber)
        {
            this.RepairOrderNumber = repairOrderNumber ?? throw new ArgumentNullException(nameof(repairOrderNumber));
        }

        public DalrevoIdentifier RepairOrderNumber { get; }

        public override string ShortName => "PushRepairOrder";
        public override string LongName => $"Upload repair order";
    }

    
}

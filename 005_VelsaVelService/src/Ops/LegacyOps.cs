/*
 * Defines the two legacy ops that carry data, so a new instance is made per request rather than
 * shared. Their constructors reject null reference arguments.
 */
using VelsaVel.Model;
using Meldanor.Utility;
using System;

namespace VelsaVel.Service.Ops
{
    public sealed class PushLegacyRepairOrderOp : LegacyOp
    {
        public DalrevoIdentifier RONumber { get; }

        public PushLegacyRepairOrderOp(DalrevoIdentifier roNumber)
        {
            this.RONumber = roNumber ?? throw new ArgumentNullException(nameof(roNumber));
        }

        /// <summary>
        /// Unlike the other ShortName values, this one embeds the RO number via FmtInv, so each
        /// instance names its own repair order.
        /// </summary>
        public override string ShortName => "PushLegacyRepairOrderOp" + "(repairOrder: {0})".FmtInv(RONumber);
    }

    public sealed class PushMatchingLegacyRepairOrdersOp : LegacyOp
    {
        public TargetSystem TargetSystem { get; }

        public string ItemType { get; }

        public DalrevoIdentifier ItemId { get; }

        public PushMatchingLegacyRepairOrdersOp(TargetSystem targetSystem, string itemType, DalrevoIdentifier itemId) {
            this.TargetSystem = targetSystem;
            this.ItemType = itemType ?? throw new ArgumentNullException(nameof(itemType));
            this.ItemId = itemId ?? throw new ArgumentNullException(nameof(itemId));
        }

        /// <summary>
        /// ShortName omits the target and item, so instances built with different arguments share
        /// one name.
        /// </summary>
        public override string ShortName => "PushMatchingLegacyRepairOrdersOp";
    }
}

/*
 * Defines the Welnerex op types and a family object that groups them into named lists. Most ops
 * are stateless singletons with a private constructor and a static Instance, and they compare
 * equal only by reference. PushWorkOrderWelnerexOp is the exception: it is created per repair
 * order number. WelnerexOpFamily exposes the ops to run first, the ops to run on each interval,
 * and separate setup, nothing and clear-channel ops.
 */
using System;
using System.Collections.Generic;

#nullable enable

namespace VelsaVel.Service.Ops
{
	/// <summary>
	/// Base of all Welnerex ops; each subtype must supply a short name used in logs.
	/// </summary>
	public abstract class WelnerexOp : IOp
	{
		protected WelnerexOp()
		{
		}

		public abstract string ShortName { get; }
	}

	/// <summary>
	/// Equality by reference is enough here: with private constructors and one static Instance per
	/// subtype, two ops are equal only when they are the same singleton.
	/// </summary>
	public abstract class SingletonWelnerexOp : WelnerexOp, ISingletonOp<WelnerexOp>
	{
		protected SingletonWelnerexOp()
		{
		}

		public WelnerexOp AsBaseOp => this;

		public bool Equals(WelnerexOp? other)
		{
			return ReferenceEquals(this, other);
		}
	}

	public sealed class WelnerexOpFamily : IOpFamily<WelnerexOp>
	{
		private WelnerexOpFamily()
		{
		}

		/// <summary>
		/// Static initializers here and in each op class create every singleton once, before its
		/// first use.
		/// </summary>
		public static WelnerexOpFamily Instance { get; } = new WelnerexOpFamily();

		public enum AppointsApproach
		{
			None,
			One,
			Two
		}

		/// <summary>
		/// ActiveAppointsApproach always returns Two.
		/// </summary>
		public static AppointsApproach ActiveAppointsApproach => AppointsApproach.Two;

		/// <summary>
		/// InitialOps holds four ops and IntervalOps two. The context push and labor-ops push
		/// appear only in InitialOps, while the work-order push and pending-data check appear in
		/// both lists. Each array is built once, when the family instance is created.
		/// </summary>
		public IReadOnlyList<ISingletonOp<WelnerexOp>> InitialOps { get; } =
			new ISingletonOp<WelnerexOp>[]
			{
				PushShopDbContextWelnerexOp.Instance,
				PushLaborOpsGraphWelnerexOp.Instance,
				PushWorkOrdersWelnerexOp.Instance,
				PendingDataCheckWelnerexOp.Instance,
			};

		public IReadOnlyList<ISingletonOp<WelnerexOp>> IntervalOps { get; } =
			new ISingletonOp<WelnerexOp>[]
			{
				PushWorkOrdersWelnerexOp.Instance,
				PendingDataCheckWelnerexOp.Instance,
			};

		/// <summary>
		/// SetupOp, NothingOp and ClearChannelOp each forward to a static Instance, so every read
		/// returns the same object.
		/// </summary>
		public ISingletonOp<WelnerexOp> SetupOp => SetupShopDbWelnerexOp.Instance;

		public ISingletonOp<WelnerexOp> NothingOp => NothingWelnerexOp.Instance;

		public ISingletonOp<WelnerexOp> ClearChannelOp => ClearChannelWelnerexOp.Instance;
	}


	public sealed class NothingWelnerexOp : SingletonWelnerexOp
	{
		private NothingWelnerexOp()
		{
		}

		public static NothingWelnerexOp Instance { get; } = new NothingWelnerexOp();

		public override string ShortName => nameof(NothingWelnerexOp);
	}

	public sealed class ClearChannelWelnerexOp : SingletonWelnerexOp
	{
		private ClearChannelWelnerexOp()
		{
		}

		public static ClearChannelWelnerexOp Instance { get; } = new ClearChannelWelnerexOp();

		public override string ShortName => nameof(ClearChannelWelnerexOp);
	}

	public sealed class SetupShopDbWelnerexOp : SingletonWelnerexOp
	{
		private SetupShopDbWelnerexOp()
		{
		}

		public static SetupShopDbWelnerexOp Instance { get; } = new SetupShopDbWelnerexOp();

		public override string ShortName => nameof(SetupShopDbWelnerexOp);
	}

	public sealed class PendingDataCheckWelnerexOp : SingletonWelnerexOp
	{
		private PendingDataCheckWelnerexOp()
		{
		}

		public static PendingDataCheckWelnerexOp Instance { get; } = new PendingDataCheckWelnerexOp();

		public override string ShortName => nameof(PendingDataCheckWelnerexOp);
	}

	public sealed class PushShopDbContextWelnerexOp : SingletonWelnerexOp
	{
		private PushShopDbContextWelnerexOp()
		{
		}

		public static PushShopDbContextWelnerexOp Instance { get; } = new PushShopDbContextWelnerexOp();

		public override string ShortName => nameof(PushShopDbContextWelnerexOp);
	}

	public sealed class PushWorkOrdersWelnerexOp : SingletonWelnerexOp
	{
		private PushWorkOrdersWelnerexOp()
		{
		}

		public static PushWorkOrdersWelnerexOp Instance { get; } = new PushWorkOrdersWelnerexOp();

		public override string ShortName => nameof(PushWorkOrdersWelnerexOp);
	}

	/// <summary>
	/// This op is not a singleton. A new one is made for each repair order, a null number throws in
	/// the constructor, and because it does not implement ISingletonOp it cannot be put in the
	/// family lists.
	/// </summary>
	public sealed class PushWorkOrderWelnerexOp : WelnerexOp
	{
		public PushWorkOrderWelnerexOp(
			VelsaVel.Model.DalrevoIdentifier repairOrderNumber)
		{
			this.RepairOrderNumber = repairOrderNumber ?? throw new ArgumentNullException(nameof(repairOrderNumber));
		}

		public override string ShortName => nameof(PushWorkOrderWelnerexOp);

		public VelsaVel.Model.DalrevoIdentifier RepairOrderNumber { get; }
	}

	public sealed class PushLaborOpsGraphWelnerexOp : SingletonWelnerexOp
	{
		private PushLaborOpsGraphWelnerexOp()
		{
		}

		public static PushLaborOpsGraphWelnerexOp Instance { get; } = new PushLaborOpsGraphWelnerexOp();

		public override string ShortName => nameof(PushLaborOpsGraphWelnerexOp);
	}

	/// <summary>
	/// This op has no case in the Welnerex dispatcher, so dispatching it throws NotSupportedException.
	/// </summary>
	public sealed class InsertAppointmentsWelnerexOp : SingletonWelnerexOp
	{
		private InsertAppointmentsWelnerexOp()
		{
		}

		public static InsertAppointmentsWelnerexOp Instance { get; } = new InsertAppointmentsWelnerexOp();

		public override string ShortName => nameof(InsertAppointmentsWelnerexOp);
	}
}

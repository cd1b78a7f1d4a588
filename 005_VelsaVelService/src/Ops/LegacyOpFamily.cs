#nullable enable

namespace VelsaVel.Service.Ops
{
	public abstract class LegacyOp : IOp
	{
		protected LegacyOp()
		{
		}

		public abstract string ShortName { get; }
	}

	/// <summary>
	/// Legacy counterpart of the singleton Welnerex op, with equality by reference.
	/// </summary>
	public abstract class SingletonLegacyOp : LegacyOp, ISingletonOp<LegacyOp>
	{
		protected SingletonLegacyOp()
		{
		}

		public LegacyOp AsBaseOp => this;

		public bool Equals(LegacyOp? other)
		{
			return ReferenceEquals(this, other);
		}
	}
}

/*
 * Six numbered phone slots for a row returned by the RO query. Each slot is split into three
 * strings, Ac, Phone and Ext, and the shared number suffix ties the parts of one slot together.
 */
namespace VelsaVel.Data.Common.ROWriter
{
	/// <summary>
	/// The RO query returns this data.
	/// </summary>
	public interface IROWriterRO
	{
		string Ac1          { get; }
		string Phone1       { get; }
		string Ext1         { get; }

		string Ac2          { get; }
		string Phone2       { get; }
		string Ext2         { get; }

		string Ac3          { get; }
		string Phone3       { get; }
		string Ext3         { get; }

		string Ac4          { get; }
		string Phone4       { get; }
		string Ext4         { get; }

		string Ac5          { get; }
		string Phone5       { get; }
		string Ext5         { get; }

		string Ac6          { get; }
		string Phone6       { get; }
		string Ext6         { get; }
	}
}

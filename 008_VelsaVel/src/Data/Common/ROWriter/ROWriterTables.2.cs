using VelsaVel.Data.Access.Mitchell;
using VelsaVel.Model;

namespace VelsaVel.Data.Common.ROWriter
{
	/// <summary>
	/// Constant for use with <see cref="IStatusValuesRow.ROWriterTable"/>.
	/// </summary>
	public enum ROWriterTable : int
	{
		/// <summary>Table value for RO 'RO' and 'ERO' status types</summary>
		RO_and_ERO,

		/// <summary>Table value for RO 'HRO' status types</summary>
		HRO,

		/// <summary>Table value for RO 'ERO' status types</summary>
		ERO,

		/// <summary>Table value for RO 'RO' status types</summary>
		RO
	}


	/// <summary>
	/// The status values query returns this data.
	/// </summary>
	public interface IStatusValuesRow
	{
		string TableName     { get; }
		string Status        { get; }
		/// <summary>
		/// This tells which table the status counts come from. A combined value is used when the
		/// counts cover both RO and ERO.
		/// </summary>
		ROWriterTable ROWriterTable { get; }
		int CountAllInt      { get; }
		/// <summary>
		/// This is the count limited to records from a starting date, next to the overall count.
		/// </summary>
		int CountFromDateInt { get; }
	}
}

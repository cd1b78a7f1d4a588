namespace VelsaVel.Data.Common.ROWriter
{
	/// <summary>
	/// A row that holds up to six phone numbers.
	/// </summary>
	public interface IPhonesRow
	{
		/// <summary>
		/// These are slots 1 to 6 in order. An empty slot may be null.
		/// </summary>
		string Phone1       { get; }
		string Phone2       { get; }
		string Phone3       { get; }
		string Phone4       { get; }
		string Phone5       { get; }
		string Phone6       { get; }
	}
}

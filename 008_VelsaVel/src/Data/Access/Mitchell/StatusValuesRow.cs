namespace VelsaVel.Data.Access.Mitchell
{
	/// <summary>
	/// Object representing the results of the status values query.
	/// </summary>
	public class StatusValuesRow
	{
		/// <summary>
		/// A Type of null or blank is dropped by the caller before any status is built.
		/// </summary>
		public StatusValuesRow( string type, int? count )
		{
			Type = type;
			Count = count;
		}


		public string Type   { get; }
		public int?   Count  { get; }
	}
}

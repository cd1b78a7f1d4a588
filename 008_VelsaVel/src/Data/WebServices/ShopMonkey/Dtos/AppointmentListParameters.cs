/*
 * Builds the query pairs for listing appointments, on top of the common list parameters ordered by
 * AppointmentOrderBy.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos
{
	using System;
	using System.Collections.Generic;
	using Meldanor.Utility;

	public class AppointmentListParameters : CommonListParameters<AppointmentOrderBy>
	{
		public int? CustomerId { get; set; }

		public int? VehicleId { get; set; }

		public DateTime? StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public override IEnumerable<KeyValuePair<string, string>> Enumerate()
		{
			// Base pairs are yielded first, so the shared parameters come before any appointment
			// filter.
			foreach(var kvp in base.Enumerate())
			{
				yield return kvp;
			}

			// A CustomerId pair is added only when the value is set, keyed by the property name.
			if(this.CustomerId is { } customerId)
			{
				yield return new KeyValuePair<string, string>(nameof(this.CustomerId), customerId.FmtInv());
			}
		}
	}
}

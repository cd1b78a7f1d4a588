/*
 * Maps a workflow status from the service onto the app's RepairOrderStatus, keeping the status id
 * and an optional date range.
 */
using System;
using System.Linq;

using VelsaVel.Data.WebServices.ShopMonkey.Types;
using VelsaVel.Model;

namespace VelsaVel.Data.WebServices.ShopMonkey {
	public class ShopMonkeyRepairOrderStatus : RepairOrderStatus {
		/// <summary>
		/// A null name throws inside the base-call arguments, before the base constructor runs. The
		/// name fills two base arguments and ListGroupKey.
		/// </summary>
		public ShopMonkeyRepairOrderStatus(
			SMWorkflowStatusId workflowStatusId,
			string name,
			bool isDefault,
			DateTimeOffset? from,
			DateTimeOffset? to,
			int count
		) : base((string)workflowStatusId, name ?? throw new ArgumentNullException(nameof(name)), count, name, isDefault) {
			this.WorkflowStatusId = workflowStatusId;
			this.DateFrom = from;
			this.DateTo = to;
			this.ListGroupKey = name;
		}

		public SMWorkflowStatusId WorkflowStatusId { get; }

		public DateTimeOffset? DateFrom { get; }

		public DateTimeOffset? DateTo { get; }
	}
}

using VelsaVel.Data.WebServices.TekMetric.Dtos;
using VelsaVel.Model;
using Meldanor.Utility;
using System;

namespace VelsaVel.Data.WebServices.TekMetric
{
  // Currently IsReadOnly is a guess as to what is read-only until a webservices "ROStatus" is discovered. Though
  // their also isn't a way to update the ROStatus via the API. (*Unless you do it from within the RepairOrder* OR once
  // the RepairOrder.FinalInvoiceDate is set, set the ROStatus to PostedAndPaid or PostedNotPaid via ROStatus update.)
  public class TekMetricRepairOrderStatus : RepairOrderStatus
  {
    /// <summary>
    /// Name and code are both the serialized status string; only WorkInProgress is passed as true
    /// for the last base flag.
    /// </summary>
    public TekMetricRepairOrderStatus(RepairOrderStatusValue status,
      DateTimeOffset? from, DateTimeOffset? to, int count, TimeSpan timeTaken)
      : base(
          status.GetSerializedString(),
          status.GetDescription(true),
          count,
          status.GetSerializedString(),
          status == RepairOrderStatusValue.WorkInProgress)
    {
      TekMetricStatus = status;
      DateFrom = from;
      DateTo = to;
      TimeTaken = timeTaken;
    }

    public RepairOrderStatusValue TekMetricStatus { get; }

    public DateTimeOffset? DateFrom { get; }
    public DateTimeOffset? DateTo { get; }

    /// <summary>
    /// Time the status query took; visible only inside this assembly.
    /// </summary>
    internal TimeSpan TimeTaken { get; }

    public (RepairOrderStatusValue Value, DateTimeOffset? DateFrom, DateTimeOffset? DateTo) ToTuple()
    {
      return (TekMetricStatus, DateFrom, DateTo);
    }
  }
}

/*
 * TekMetric repair order statuses numbered 1 to 7, each with an EnumMember wire string and a
 * Description label.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos;

public enum RepairOrderStatusValue
{
  [Description("Estimate")]
  [EnumMember(Value="estimate")]
  Estimate = 1,
  [Description("In Progress")]
  [EnumMember(Value="workInProgress")]
  WorkInProgress = 2,
  [Description("Complete")]
  [EnumMember(Value="complete")]
  Complete = 3,
  [Description("Saved")]
  [EnumMember(Value="savedForLater")]
  SavedForLater = 4,
  [Description("Posted")]
  [EnumMember(Value="posted")]
  Posted = 5,
  /// <summary>
  /// The label is shortened to A.R., while the wire value spells out accountsReceivable.
  /// </summary>
  [Description("A.R.")]
  [EnumMember(Value="accountsReceivable")]
  AccountsReceivable = 6,
  [Description("Deleted")]
  [EnumMember(Value="deleted")]
  Deleted = 7,
}

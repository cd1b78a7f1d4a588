/*
 * ShopWare repair order status, which Newtonsoft.Json reads and writes as its EnumMember string,
 * for example InProgress as in_progress.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos;

[JsonConverter(typeof(StringEnumConverter))]
public enum SWRepairOrderStatus
{
  [EnumMember(Value = "estimate")]
  Estimate,
  [EnumMember(Value = "in_progress")]
  InProgress,
  [EnumMember(Value = "invoice")]
  Invoice,
}

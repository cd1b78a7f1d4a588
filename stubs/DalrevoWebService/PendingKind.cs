// Stand-in for the Dalrevo web service's pending (write-back) work: the four kinds a shop's service fetches,
// and the receipts that clear them. Bodies are read and written through 006's own DTOs, so what is queued and
// answered has their shape; an item is one entry of a list, known by its id and version members.
using Dalrevo.Welnerex.Dtos;

namespace DalrevoWebService;

public sealed record PendingList(string DownName, string ReceiptsName, string IdName, string VersionName);

public sealed record PendingKind(string Route, string ReceiptsRoute, Type DownDto, Type ReceiptsDto, params PendingList[] Lists)
{
    public static readonly IReadOnlyList<PendingKind> All = new[]
    {
        new PendingKind("LaborItems", "LaborItemsReceipts", typeof(WelnerexLaborItemsList_DownDto), typeof(WelnerexLaborItemsList_ReceiptsDto),
            new PendingList("laborItems", "laborItems", "welnerexLaborItemId", "welnerexLaborItemVersion")),
        new PendingKind("Notes", "NotesReceipts", typeof(WelnerexNotesList_DownDto), typeof(WelnerexNotesList_ReceiptsDto),
            new PendingList("workOrderNotes", "workOrderNotesReceipts", "welnerexWorkOrderNoteId", "welnerexWorkOrderNoteVersion"),
            new PendingList("customerNotes", "customerNotesReceipts", "welnerexCustomerNoteId", "welnerexCustomerNoteVersion"),
            new PendingList("vehicleNotes", "vehicleNotesReceipts", "welnerexVehicleNoteId", "welnerexVehicleNoteVersion")),
        new PendingKind("WorkOrderStatus", "WorkOrderStatusReceipts", typeof(WelnerexEntityUpdates_DownDto), typeof(WelnerexEntityUpdates_ReceiptsDto),
            new PendingList("workOrderUpdates", "workOrdersUpdatesReceipts", "welnerexWorkOrderId", "welnerexWorkOrderVersion"),
            new PendingList("vehicleUpdates", "vehiclesUpdatesReceipts", "welnerexVehicleId", "welnerexVehicleVersion")),
        new PendingKind("PendingInserts", "InsertsReceipts", typeof(WelnerexEntityInserts_DownDto), typeof(WelnerexEntityInserts_ReceiptsDto),
            new PendingList("appointmentInserts", "appointmentsInsertsReceipts", "welnerexAppointmentId", "welnerexAppointmentVersion")),
    };

    /// <summary>What the GET answers when nothing is queued: every list, empty.</summary>
    public JObject Empty() => new JObject(Lists.Select(l => new JProperty(l.DownName, new JArray())));

    /// <summary>Adds the items of a down body to what is queued; an item replaces a queued one with the same id. Returns the count added.</summary>
    public int Queue(JObject pending, JObject downBody)
    {
        var added = 0;
        foreach (var list in Lists)
        {
            var queued = (JArray)pending[list.DownName]!;
            foreach (var item in downBody[list.DownName]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                foreach (var old in queued.Children<JObject>().Where(q => JToken.DeepEquals(q[list.IdName], item[list.IdName])).ToList())
                    old.Remove();
                queued.Add(item);
                added++;
            }
        }
        return added;
    }

    /// <summary>Drops the queued items whose id and version a receipt names. Returns the count dropped.</summary>
    public int Clear(JObject pending, JObject receiptsBody)
    {
        var cleared = 0;
        foreach (var list in Lists)
        {
            var queued = (JArray)pending[list.DownName]!;
            foreach (var receipt in receiptsBody[list.ReceiptsName]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                foreach (var done in queued.Children<JObject>()
                             .Where(q => JToken.DeepEquals(q[list.IdName], receipt[list.IdName]) && JToken.DeepEquals(q[list.VersionName], receipt[list.VersionName]))
                             .ToList())
                {
                    done.Remove();
                    cleared++;
                }
            }
        }
        return cleared;
    }
}

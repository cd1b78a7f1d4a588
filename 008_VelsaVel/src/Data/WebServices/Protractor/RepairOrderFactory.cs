/*
 * Builds the shared RepairOrder model from one Protractor work order. Customer phones come from
 * the contact's flattened Phone1/Phone2, plus any AdditionalPhones found on a matching entry in
 * the preloaded contact lookup. Customer concerns are built from the work order's own "Concern"
 * service packages. Vehicle, date and invoice fields are copied across, and the free-text note and
 * concerns are attached afterwards as named notes.
 */
namespace VelsaVel.Data.WebServices.Protractor;

using System;
using System.Collections.Generic;
using System.Linq;
using VelsaVel.Data.WebServices.Protractor.Dtos;
using VelsaVel.Dtos;
using VelsaVel.Model;
using Meldanor.Utility;

using static Dalrevo.Kanban.Dtos.Extensions;

static class RepairOrderFactory
{
    public static RepairOrder CreateRepairOrder(
        ProtractorWorkOrder wi,
        IReadOnlyDictionary<Guid, ProtractorContactDetails> contactsById)
    {
        if (wi == null) { throw new ArgumentNullException(nameof(wi)); }
        if (contactsById == null) { throw new ArgumentNullException(nameof(contactsById)); }

        if (wi.Contact == null)
        {
            throw new ArgumentException("Contact (Customer) data is not present.", nameof(wi));
        }
#nullable enable
        // The two flattened contact phones always come first. Additional phones are appended after
        // them, in collection order.
        List<PhoneNumber> phones = new()
        {
            PhoneNumber.FromNullableString(
                wi.Contact.Phone1Title,
                wi.Contact.Phone1,
                extensionNumber: null),
            PhoneNumber.FromNullableString(
                wi.Contact.Phone2Title,
                wi.Contact.Phone2,
                extensionNumber: null),
        };

        // Concerns stays null when no usable Concern descriptions exist.
        string? concerns = null; // Optionally obtained:

        // The lookup is keyed by contact ID. A missing or null entry leaves just the two base
        // phones.
        if (contactsById.TryGetValue(wi.Contact.Id, out var contact) && contact != null)
        {
            var ap = contact.AdditionalPhones?.ItemCollection;
            if (ap != null && ap.Count > 0)
            {
                // Builds the number text as "AreaCode-PhoneNumber". For example, area 555 with
                // number 5550100 gives "555-5550100", and the extension is passed separately. Null
                // results are dropped.
                var phonesToAdd = ap
                    .Where(ap => ap != null)
                    .Select(ap => PhoneNumber.FromNullableString(
                        ap.Title,
                        $"{ap.BasePhoneNumber?.AreaCode}-{ap.BasePhoneNumber?.PhoneNumber}",
                        ap.BasePhoneNumber?.Extension))
                    .Where(pn => pn != null)
                    .ToList();

                phones.AddRange(phonesToAdd);
            }
        }

        // Instead of having a dedicated step to obtain the Concerns,
        // just flatten into that field in the master kanban model
        // from the other data already being processed (the repair
        // order data already being fetched).
        //
        concerns = WorkOrderServicePackageConcerns(wi);

        // Identifiers are wrapped as DalrevoIdentifier values under the "Protractor/" prefix.
        // Vehicle year is computed only when a ServiceItem exists. Creation time stays null
        // without a Header, while scheduled and promised times are always converted to UTC.
        var repairOrder = new RepairOrder(
            DalrevoIdentifier.FromGuid(wi.Id),
            prefix: "Protractor/",
            repairOrderNumber: DalrevoIdentifier.FromNumber(wi.WorkOrderNumber),
            wi.WorkflowStage ?? "Unknown", // strongly-typed status is ignored in favour of wi.WorkflowStage string
            DalrevoIdentifier.FromGuid(wi.Contact.Id),
            wi.Contact.Name?.FirstName,
            wi.Contact.Name?.LastName,
            DalrevoIdentifier.Empty,
            wi.ServiceItem?.Make,
            wi.ServiceItem?.Model,
            wi.ServiceItem is { } si ? RepairOrder.GetVehicleYear(si.Year) : (int?)null,
            new[] { wi.InUsage, wi.OutUsage, wi.ServiceItem?.Usage }.FirstOrDefault(),
            phones.GetPresentCustomerPhones(),
            DalrevoIdentifier.FromNumber(wi.InvoiceNumber),
            null,
            wi.Header?.CreationTime.UtcDateTime,
            null,
            wi.ScheduledTime.UtcDateTime,
            null,
            null,
            null,
            promisedDateTime: wi.PromisedTime.UtcDateTime,
            actualCost: null,
            estimatedLaborCost: null,
            estimatedPartsCost: null,
            waiterName: null,
            wi.Contact.Company,
            wi.Contact.Email,
            region: null,
            wi.ServiceItem?.PlateRegistration,
            wi.ServiceItem?.Lookup,
            wi.ServiceItem?.Vin);

        // Notes are added after construction, so the null concerns case is still passed through
        // here.
        repairOrder.Notes.Add("RepairOrderNotes", AddRange.Any, wi.Note);
        repairOrder.Notes.Add("CustomerConcerns", AddRange.Any, concerns);

        return repairOrder;


        // Keeps packages whose Chapter is exactly "Concern" (a case-sensitive compare) and whose
        // header description passes IsSet. Each kept description is trimmed.
        static string? WorkOrderServicePackageConcerns(ProtractorWorkOrder wi)
        {
            // Can be empty, or all whitespace
            if (wi.ServicePackages != null
                && wi.ServicePackages.Items != null
                && wi.ServicePackages.Items is { } items)
            {
                var all = items
                    .Where(i => i.Chapter == "Concern")
                    .Where(i => i.ServicePackageHeader != null)
                    .Where(i => i.ServicePackageHeader!.Description.IsSet())
                    .Select(i => i.ServicePackageHeader!.Description!.Trim())
                    .ToList();

                if (all.Count > 0)
                {
                    // Separates descriptions with a blank line. For example, " Noise " and "Leak"
                    // become "Noise\r\n\r\nLeak".
                    return all.StringJoin("\r\n\r\n");
                }
            }

            // This covers a missing ServicePackages block, a missing item list, and no qualifying
            // Concern descriptions.
            return null;
        }
    }
}

/*
 * Turns a ProtractorQuery and a work-order count into a RepairOrderStatus. The mode name serves as
 * both the database and config identifier, the query's Type name becomes the list group key, and
 * the query is kept for later fetching.
 */
namespace VelsaVel.Data.WebServices.Protractor;

using System;
using VelsaVel.Model;

public class ProtractorRepairOrderStatus : RepairOrderStatus
{
    /// <summary>
    /// Only Scheduled_Today is flagged as the data-source default. For example, Scheduled_Today
    /// gives identifiers "Scheduled_Today", ListGroupKey "Scheduled" and default true.
    /// </summary>
    internal static ProtractorRepairOrderStatus Create(ProtractorQuery query, int count)
    {
        if (query == null) { throw new ArgumentNullException(nameof(query)); }

        return new(
            query,
            query.Mode.ToString(),
            query.Description,
            count,
            configIdentifier: query.Mode.ToString(),
            isDataSourceDefault: query.Mode is ProtractorStatusMode.Scheduled_Today);
    }

    private ProtractorRepairOrderStatus(
        ProtractorQuery query,
        string databaseIdentifier,
        string description,
        int count,
        string configIdentifier,
        bool isDataSourceDefault) : base(
            databaseIdentifier,
            description,
            count,
            configIdentifier,
            isDataSourceDefault)
    {
        this.Query = query ?? throw new ArgumentNullException(nameof(query));
        // Every InProgress mode shares the same group key, and so does every Scheduled mode, which
        // lets statuses from different periods be grouped.
        this.ListGroupKey = query.Type.ToString();
    }

    internal ProtractorQuery Query { get; }
}

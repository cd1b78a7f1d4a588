/*
 * Declares the data-source side of Welnerex shop synchronization: setting up and maintaining the
 * shop database, reads that return shop identifiers, shop context, active work orders and the
 * labor ops graph, and writes that each apply one incoming change and return a receipt. Three
 * reads take an IProgress<string> for status text. Every method takes a CancellationToken with no
 * default, so callers must always pass one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrevo.Welnerex.Dtos;

namespace VelsaVel.Data;

/// <summary>Data source operations for Welnerex shop synchronization.</summary>
public interface IWelnerexDataSource
{
    WelnerexTargetSystem WelnerexTargetSystem { get; }

    Task SetUpShopDbAsync(CancellationToken cancellationToken);

    Task DoMaintenanceAsync(CancellationToken cancellationToken);

    Task<WelnerexShopDbIdents> GetShopDbIdentsAsync(CancellationToken cancellationToken);

    Task<WelnerexShopDbContext_UpDto> GetShopDbContextAsync(IProgress<string> progress, CancellationToken cancellationToken);

    /// <summary>
    /// Unlike the other reads, this one takes a WelnerexDataSourceState and returns a
    /// WorkOrderGraph rather than a DTO.
    /// </summary>
    Task<WorkOrderGraph> GetActiveWorkOrdersAsync(WelnerexDataSourceState state, IProgress<string> progress, CancellationToken cancellationToken);

    Task<WelnerexLaborOpsGraph_UpDto> GetLaborOpsGraphAsync(IProgress<string> progress, CancellationToken cancellationToken);

    /// <summary>
    /// Each write method from here down takes one _DownDto and returns the matching _ReceiptDto
    /// type.
    /// </summary>
    Task<WelnerexLaborItem_ReceiptDto> AddNewLaborItemAsync(WelnerexLaborItem_DownDto newLaborItem, CancellationToken cancellationToken);

    Task<WelnerexWorkOrderNote_ReceiptDto> UpdateWorkOrderNoteAsync(WelnerexWorkOrderNote_DownDto workOrderNote, CancellationToken cancellationToken);

    Task<WelnerexCustomerNote_ReceiptDto> UpdateCustomerNoteAsync(WelnerexCustomerNote_DownDto customerNote, CancellationToken cancellationToken);

    Task<WelnerexVehicleNote_ReceiptDto> UpdateVehicleNoteAsync(WelnerexVehicleNote_DownDto vehicleNote, CancellationToken cancellationToken);

    Task<WelnerexWorkOrderUpdate_ReceiptDto> UpdateWorkOrderAsync(WelnerexWorkOrderUpdate_DownDto workOrderUpdate, CancellationToken cancellationToken);

    Task<WelnerexVehicleUpdate_ReceiptDto> UpdateVehicleAsync(WelnerexVehicleUpdate_DownDto vehicleUpdate, CancellationToken cancellationToken);

    Task<WelnerexAppointmentInsert_ReceiptDto> AddNewAppointmentAsync(WelnerexAppointmentInsert_DownDto newAppointment, CancellationToken cancellationToken);
}

using System;
using System.Collections.Generic;
using System.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Dtos;
using VelsaVel.Model;
using VelsaVel.Dtos;
using Dalrevo.Kanban.Dtos.Extensions;
using PhoneNumber = VelsaVel.Model.PhoneNumber;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
    /// <summary>
    /// Maps between Shop Monkey DTO classes and integration domain model classes.
    /// </summary>
    ///
    /// <remarks>
    /// Note that the mapping result instances may not contain sub-graph instances.
    /// They may contain foreign-key IDs of such sub-graph instances.
    /// For example, <see cref="ToRepairOrder(SMRepairOrder,SMCustomer,SMVehicle)"/>returns a <c>RepairOrder</c> which may or may not contain nested instances of <c>Vehicle</c> and <c>Customer</c>.
    /// Instead it will contain only ID foreign-key values for them.
    /// ONLY the corresponding DTOs passed-in as arguments are used towards determining the result.
    /// Accordingly particular information not present in said arguments will have resulting default/null values.
    /// </remarks>
    public static class ShopMonkeyDtoMapping
    {
        // - Public Methods

        public static Shop ToShop(SMLocationInfo locInfo)
        {
            if ( locInfo == null ) throw new ArgumentNullException(nameof(locInfo));

            return new Shop(
                        shopId: DalrevoIdentifier.FromText( locInfo.LocationId!, allowZero: false ),
                        name: locInfo.Name!
                    );
        }

        public static Shop ToShop(SMLocation dto)
        {
            if ( dto == null ) throw new ArgumentNullException(nameof(dto));

            return new Shop(
                        shopId: DalrevoIdentifier.FromText( dto.LocationId!, allowZero: false ),
                        name: dto.Name!
                    );
        }

        /// <summary>
        /// customer and vehicle may be null; their fields then map to null and the result keeps
        /// only the IDs found on roDto.
        /// </summary>
        public static RepairOrder ToRepairOrder(SMRepairOrder roDto, SMCustomer? customer, SMVehicle? vehicle)
        {
            if ( roDto == null ) throw new ArgumentNullException( nameof(roDto) );

            // Extract customer's phone numbers
            IReadOnlyList<PhoneNumber> vehicleOwner_PhoneNumbers = Array.Empty<PhoneNumber>();
            {
                if ( customer != null )
                {
                    // A null or empty PhoneNumbers list leaves the shared empty array in place,
                    // not a new list.
                    if ( (customer.PhoneNumbers?.Count ?? 0) > 0 )
                    {
                        // Entries for which FromNullableString returns null are dropped, so the
                        // result can be shorter than the source list.
                        vehicleOwner_PhoneNumbers =
                            customer.PhoneNumbers
                                    .Select(
                                        p => PhoneNumber.FromNullableString( p.UserDefinedType, p.Number )
                                    )
                                    .Where(
                                        pn => pn != null
                                    )
                                    .ToList();
                    }
                }
            }

            // Mileage, from: MileageIn/MileageOut
            int? mileage = default;
            // MileageIn wins when it is at least 1; zero or negative readings count as absent, so
            // MileageOut is used next. Math.Round uses banker's rounding, so 12345.5 becomes 12346
            // and 12344.5 becomes 12344.
            if ( roDto.MileageIn.HasValue && roDto.MileageIn.Value >= 1 )
            {
                // The cast does not check for overflow, so a reading above int.MaxValue will not
                // fit.
                mileage = (int)Math.Round( roDto.MileageIn.Value );
            }
            else if ( roDto.MileageOut.HasValue && roDto.MileageOut.Value >= 1 )
            {
                mileage = (int)Math.Round( roDto.MileageOut.Value );
            }

            DateTime? invoicedAtUtc = default;
            if ( roDto.CompletedDate != null )
            {
                // CompletedDate is copied as it is, with no conversion to UTC.
                invoicedAtUtc = roDto.CompletedDate;
            }

            // The owner and vehicle IDs are read from roDto, not from the customer and vehicle
            // arguments, so they are filled even when those arguments are null.
            var retval = new RepairOrder(
                             primaryKey: roDto.OrderId.Value.ToTextDalrevoIdentifier( allowZero: false ),
                             primaryKeyPrefix: "ShopMonkey/",
                             repairOrderNumber: DalrevoIdentifier.FromText( roDto.Number!, allowZero: false ),
                             status: roDto.WorkflowStatus.Name!,
                             customerId: roDto.Customer?.CustomerId?.Value?.ToTextDalrevoIdentifier(allowZero: false),
                             customerFirstName: customer?.FirstName!,
                             customerLastName: customer?.LastName!,
                             vehicleId: roDto.Vehicle?.VehicleId?.Value?.ToTextDalrevoIdentifier(allowZero: false),
                             vehicleMake: vehicle?.Make!,
                             vehicleModel: vehicle?.Model!,
                             vehicleYear: vehicle?.Year,
                             vehicleMileage: mileage,
                             customerPhones: vehicleOwner_PhoneNumbers,
                             vehiclePlateIssuer: vehicle?.LicensePlateState,
                             vehiclePlate: vehicle?.LicensePlate,
                             vehicleVin: vehicle?.Vin,
                             dateCreated: roDto.CreatedDate,
                             dateFinished: invoicedAtUtc,
                             amountBilled: roDto.TotalCostCents / 100m,
                             customerEmail: customer?.Emails?.FirstOrDefault2()?.Email
                         );
            
            // The notes are added after construction because they go into the Notes collection of
            // the finished RepairOrder.
            VelsaVel.Dtos.DtoMapping.Add(retval.Notes, "Recommendations", AddRange.Any, roDto.Recommendation);
            VelsaVel.Dtos.DtoMapping.Add(retval.Notes, "CustomerConcerns", AddRange.Any, roDto.Complaint);
            
            return retval;
        }
    }
}

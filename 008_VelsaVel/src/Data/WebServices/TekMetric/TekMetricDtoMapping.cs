/*
 * Converts TekMetric response objects into the application's model types. ToRepairOrder joins a
 * repair order with its optional customer and vehicle records: it gathers phone numbers, picks a
 * mileage figure, and fills names from the customer record, falling back to contact names. The
 * other mappers copy a few fields after a null check.
 */
#nullable enable

using VelsaVel.Data.WebServices.TekMetric.Dtos;
using VelsaVel.Model;
using VelsaVel.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using RepairOrder = VelsaVel.Model.RepairOrder;
using Shop = VelsaVel.Model.Shop;

namespace VelsaVel.Data.WebServices.TekMetric
{
	public static class TekMetricDtoMapping
	{
		#region Top-level response data

		/// <summary>
		/// Only TotalElements is taken from the response; the other arguments are copied into the
		/// status as they are.
		/// </summary>
		public static TekMetricRepairOrderStatus ToRepairOrderStatus(
			RepairOrderStatusValue status,
			DateTimeOffset? from,
			DateTimeOffset? to,
			ListResponse<Dtos.RepairOrder> response,
			TimeSpan timeTaken)
		{
			if (response == null) { throw new ArgumentNullException(nameof(response)); }
			return new TekMetricRepairOrderStatus(status, from, to, response.TotalElements, timeTaken);
		}

		#endregion

		#region Individual entities

		public static Shop ToShop(Dtos.Shop dto)
		{
			if (dto == null) { throw new ArgumentNullException(nameof(dto)); }
			// The third constructor argument is always null for shops mapped from TekMetric.
			return new Shop(
				shopId: DalrevoIdentifier.FromNumber(dto.ShopId),
				name: dto.Name,
				null
				);
		}

		public static RepairOrder ToRepairOrder(Dtos.RepairOrder dto, Dtos.Customer? customer, Dtos.Vehicle? vehicle)
		{
			if (dto == null) { throw new ArgumentNullException(nameof(dto)); }

			IReadOnlyList<PhoneNumber> phoneNumberList = Array.Empty<PhoneNumber>();
			// Phone entries that FromNullableString turns into null are dropped by WhereNotNull,
			// so the list can end up empty even when the customer has phones.
			if (customer != null && customer.Phone != null && customer.Phone.Count > 0) { phoneNumberList = customer.Phone.Select(p => PhoneNumber.FromNullableString(p.Type, p.Number)).WhereNotNull().ToList(); }

			// Readings below 1 count as missing, and MilesIn wins over MilesOut. Example: MilesIn
			// 0.4 and MilesOut 12345.6 give 12346. Math.Round on a decimal rounds halves to even,
			// so 2.5 gives 2.
			int? milesIn = null; if (dto.MilesIn.HasValue && dto.MilesIn.Value >= 1m) { milesIn = (int)Math.Round(dto.MilesIn.Value); } else if (dto.MilesOut.HasValue && dto.MilesOut.Value >= 1m) { milesIn = (int)Math.Round(dto.MilesOut.Value); }

			// The customer's own first and last names take precedence, and the contact names are
			// used only when those are null or blank, as resolved by Coalesce below.
			string? customerPreferredOrFirst = customer?.FirstName, customerPreferredOrLast = customer?.LastName, customerFirstOrLast = customer?.ContactFirstName, customerLastOrLast = customer?.ContactLastName;
			return new RepairOrder(
				primaryKey: dto.RepairOrderId.ToDalrevoIdentifier(),
				primaryKeyPrefix: "TekMetric/",
				repairOrderNumber: dto.RepairOrderNumber.ToDalrevoIdentifier(),
				status: dto.RepairOrderStatus.Name,
				customerId: dto.CustomerId.ToDalrevoIdentifier(),
				customerFirstName: customerPreferredOrFirst.Coalesce(customerFirstOrLast),
				customerLastName: customerPreferredOrLast.Coalesce(customerLastOrLast),
				vehicleId: dto.VehicleId.ToDalrevoIdentifier(),
				vehicleYear: vehicle?.ModelYear,
				vehicleMake: vehicle?.Make,
				vehicleModel: vehicle?.Model,
				vehicleMileage: milesIn,
				customerPhones: phoneNumberList,
				dateCreated: dto.CreatedDate,
				dateFinished: dto.CompletedDate,
				amountBilled: dto.AmountPaidDec,
				customerEmail: customer?.Email,
				vehiclePlateIssuer: vehicle?.LicensePlateState,
				vehiclePlate: vehicle?.LicensePlate,
				vehicleVin: vehicle?.Vin
			);
		}

		#endregion
	}
}

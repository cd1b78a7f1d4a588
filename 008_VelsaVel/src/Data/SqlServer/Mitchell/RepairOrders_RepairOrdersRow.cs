/*
 * Maps one Mitchell repair-order row, whose key columns are mostly nullable, into the shared
 * RepairOrder model. ToRepairOrder takes phones already grouped by customer id, looks up this
 * row's customer, and passes them with the converted identifiers to the RepairOrder constructor.
 */
using System;
using System.Collections.Generic;
using VelsaVel.Model;

namespace VelsaVel.Data.SqlServer.Mitchell
{
	public class RepairOrders_RepairOrdersRow
	{
		public RepairOrder ToRepairOrder( IReadOnlyDictionary<int, IReadOnlyList<PhoneNumber>> phonesByCustomerId )
		{
			// A null map throws ArgumentNullException here, before any identifier is built.
			if( phonesByCustomerId == null )
				throw new ArgumentNullException( nameof(phonesByCustomerId) );
			
			var rowGuid = this.RepairOrderId.ToDalrevoIdentifier();
			var database = "MitchellSql/";
			var roNo = this.RecordNumberId.ToDalrevoIdentifier();
			var status = this.Phase;
			var custFirstName = FirstName;
			var custLastName = LastName;
			var vehMfg = Make;
			var vehModel = Model;
			var vehYear = Year;
			var vehMileageOut = OdometerIn;

			// A null CustId is replaced by key -1 for the lookup, because the dictionary key is a
			// non-nullable int.
			var custPhones          = phonesByCustomerId.TryGetValueOrEmpty( this.CustId ?? -1 );
			// EstimateId is converted to an identifier and passed as the fifteenth constructor
			// argument, a slot that the MIMERIX and ROWriter mappings leave null.
			var vehInServiceDateOrN = this.EstimateId.ToDalrevoIdentifier();
			// TimeIn goes into argument 19, the slot the MIMERIX mapping fills with ArrivedOn, not
			// slot 16, where that mapping puts CreatedOn.
			var createdOn           =  this.TimeIn;
			var custRowGuid         = this.CustId.ToDalrevoIdentifier();
			var custName            = custFirstName;
			var custLastName2       = custLastName;
			var custEmail           = EmailAddress;
			var custCompanyName     = Company;
			var vehRowGuid          = this.VehicleId.ToDalrevoIdentifier();
			var vehMfg2             = vehMfg;
			var vehModel2           = vehModel;
			var vehMileageOut2      = vehMileageOut;
			var vehPhoneNumbers     = custPhones;
			var vehYear2            = vehYear;
			// The row has no license-state column, so the state is passed as null.
			var vehLicenseState     = (string) null;
			var vehLicenseTag       = License;
			var vehVin              = Vin;

			return new RepairOrder(
				rowGuid,
				database,
				roNo,
				status,
				custRowGuid,
				custName,
				custLastName2,
				vehRowGuid,
				vehMfg2,
				vehModel2,
				vehYear2,
				vehMileageOut2,
				vehPhoneNumbers,
				null,
				vehInServiceDateOrN,
				null,
				null,
				null,
				createdOn,
				null,
				null,
				null,
				null,
				null,
				null,
				null,
				custCompanyName,
				custEmail,
				null,
				vehLicenseState,
				vehLicenseTag,
				vehVin
			);
		}

		/// <summary>
		/// Constructor parameters keep the row's column order. Because these are nullable ints,
		/// RecordNumberId, EstimateId, CustId, VehicleId, Year and OdometerIn may all be missing.
		/// </summary>
		public RepairOrders_RepairOrdersRow( int repairOrderId, int? recordNumberId, int? estimateId, System.DateTime? timeIn, int? custId, string firstName, string lastName, string emailAddress, string company, string make, string model, string subModel, int? vehicleId, int? year, string vin, string license, string phase, int? odometerIn )
		{
			this.RepairOrderId = repairOrderId;
			this.RecordNumberId = recordNumberId;
			this.EstimateId = estimateId;
			this.TimeIn = timeIn;
			this.CustId = custId;
			this.FirstName = firstName;
			this.LastName = lastName;
			this.EmailAddress = emailAddress;
			this.Company = company;
			this.Make = make;
			this.Model = model;
			this.SubModel = subModel;
			this.VehicleId = vehicleId;
			this.Year = year;
			this.Vin = vin;
			this.License = license;
			this.Phase = phase;
			this.OdometerIn = odometerIn;
		}

		public int RepairOrderId { get; }
		public int? RecordNumberId { get; }
		public int? EstimateId { get; }
		public System.DateTime? TimeIn { get; }
		public int? CustId { get; }
		public string FirstName { get; }
		public string LastName { get; }
		public string EmailAddress { get; }
		public string Company { get; }
		public string Make { get; }
		public string Model { get; }
		public string SubModel { get; }
		public int? VehicleId { get; }
		public int? Year { get; }
		public string Vin { get; }
		public string License { get; }
		public string Phase { get; }
		public int? OdometerIn { get; }
	}
}

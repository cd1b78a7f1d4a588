using System;
using System.Linq;
using System.Text;
using Dbf;
using VelsaVel.Model;
using Meldanor.Utility;

namespace VelsaVel.Data.XBase.FreedomsoftTraction
{
    // NOTE: The Traction DB is apparently designed for 1) Extremely old versions of dBase, circa 1983 and 2) Clipper. 
    //       We enable the code page 1252 flag to ignore the warning message thrown by the Dbf driver when it doesn't recognize the Clipper code page.

    /// <summary>Types to support reading from Traction files using the Dbf driver. We read from Elevate DBv1 APS files
    /// which, even though they are XBase format, use a parallel system here that derives from old Clipper code.
    /// Even Elevate DB supports logicals, for example, but here we have to relive the string era.</summary>
    internal class TractionCustomer
    {
        public TractionCustomer(DalrevoIdentifier key,
            string company, string firstName, string lastName, 
            string email, PhoneNumber phoneHome, PhoneNumber phoneWork, PhoneNumber phoneFax, PhoneNumber phoneMobile)
        {
            Key = key;
            Company = company;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            PhoneHome = phoneHome;
            PhoneWork = phoneWork;
            PhoneFax = phoneFax;
            PhoneMobile = phoneMobile;
        }

        /// <summary>Unique identifier of this record in its original source system</summary>
        public DalrevoIdentifier Key { get; }

        /// <summary>Company or business name, or null</summary>
        public string Company { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public string Email { get; }

        public PhoneNumber PhoneHome { get; }

        public PhoneNumber PhoneWork { get; }

        public PhoneNumber PhoneFax { get; }

        public PhoneNumber PhoneMobile { get; }

        /// <summary>
        /// Fields are read by column position, so a change in the table's column order silently
        /// shifts every value below.
        /// </summary>
        public static TractionCustomer Read(DbfDataReader rdr)
        {
            string? orgKey = rdr.GetString(0);       // e.g., "0000000002"
            string? company = rdr.GetString(10);
            string? fn = rdr.GetString(12);
            string? ln = rdr.GetString(13);
            string? email = rdr.GetString(17);
            string? phoneHome = rdr.GetString(19);
            string? phoneWorkWithExt = rdr.GetString(20);
            string? phoneWorkExt = rdr.GetString(21);
            string? phoneFax = rdr.GetString(22);
            string? phoneMobile = rdr.GetString(23);
            // Column 24 is used only as a flag: any non-blank text marks the mobile number, and
            // the text itself is discarded.
            string? phoneMobileText = rdr.GetString(24);

            // Zero-padded keys such as "0000000002" keep their padding in the identifier's text.
            return new TractionCustomer(
                DalrevoIdentifier.FromText(orgKey, allowZero: false),
                company, fn, ln, email,
                PhoneNumber.FromNullableString("Home", phoneHome),
                PhoneNumber.FromNullableString("Work", phoneWorkWithExt, phoneWorkExt),
                PhoneNumber.FromNullableString("Fax", phoneFax),
                PhoneNumber.FromNullableString("Mobile", phoneMobile, null, !string.IsNullOrWhiteSpace(phoneMobileText)));
        }
    }

    internal class TractionVehicle
    {
        public TractionVehicle(DalrevoIdentifier key, DalrevoIdentifier customerKey,
            int? year, string make, string model, string? vin, int? miles, string? tag, string? state)
        {
            Key = key;
            CustomerKey = customerKey;
            Year = year;
            Make = make;
            Model = model;
            Vin = vin;
            Miles = miles;
            Tag = tag;
            State = state;
        }
        public DalrevoIdentifier Key { get; }
        public DalrevoIdentifier CustomerKey { get; }
        public int? Year { get; }
        public string Make { get; }
        public string Model { get; }
        public string? Vin { get; }
        public int? Miles { get; }
        public string? Tag { get; }
        public string? State { get; }

        /// <summary>
        /// Columns are read by fixed position; columns 3, 6, 7, 9 and 11 to 23 are skipped.
        /// </summary>
        public static TractionVehicle Read(DbfDataReader rdr)
        {
            string? vehKey = rdr.GetString(0);          // E.g., "0000000003"
            string? customerKey = rdr.GetString(1);     // E.g., "0000000002"
            string? year = rdr.GetString(2);
            string? make = rdr.GetString(4);
            string? model = rdr.GetString(5);
            string? vin = rdr.GetString(8);
            decimal? miles = rdr.GetNullableDecimal(10);
            string? state = rdr.GetString(24);

            // Make and model are passed with the null-forgiving operator, so a blank column can
            // still reach the constructor as null.
            return new TractionVehicle(
                key: DalrevoIdentifier.FromText(vehKey, allowZero: false),
                customerKey: DalrevoIdentifier.FromText(customerKey, allowZero: false),
                year: RepairOrder.GetVehicleYear(year),         // E.g., "BMW 316i (1991)" or "Lincoln Continental 4.6 V8 (2000)"
                make: make!,        // E.g., "BMW", "Lincoln" or "Ford"
                model: model!,      // E.g., "316i", "Continental 4.6 V8" or "F-150 XLT 7"
                vin: vin,           // Max 20 char VIN. E.g., "WBAAT71020BC56768"
                miles: miles.ToVehicleOdometer(),      // E.g., "90000". Traction seems to store this as float which we convert to an integer representation.
                tag: null,
                state: state);      // E.g., "XY"
        }
    }

    internal class TractionOrder
    {
        public TractionOrder(DalrevoIdentifier key,
            DalrevoIdentifier invoice, string customerName, DateTime dateAdded, char status,
            DalrevoIdentifier customerKey, DalrevoIdentifier vehKey, string vehMake, string vehModel, int? vehYear, string vehTag, int? vehOdo)
        {
            // Every reference argument except the year and odometer is required; a null from any
            // column makes the whole record fail to load.
            Key = key ?? throw new ArgumentNullException(nameof(key));
            Invoice = invoice ?? throw new ArgumentNullException(nameof(invoice));
            CustomerName = customerName ?? throw new ArgumentNullException(nameof(customerName));
            DateAdded = dateAdded;
            Status = status;
            CustomerKey = customerKey ?? throw new ArgumentNullException(nameof(customerKey));
            VehKey = vehKey ?? throw new ArgumentNullException(nameof(vehKey));
            VehMake = vehMake ?? throw new ArgumentNullException(nameof(vehMake));
            VehModel = vehModel ?? throw new ArgumentNullException(nameof(vehModel));
            VehYear = vehYear;
            VehTag = vehTag ?? throw new ArgumentNullException(nameof(vehTag));
            VehOdo = vehOdo;
        }

        public DalrevoIdentifier Key { get; }

        public DalrevoIdentifier Invoice { get; }

        public string CustomerName { get; }
        public DateTime DateAdded { get; }
        public char Status { get; }

        public DalrevoIdentifier CustomerKey { get; }
        public DalrevoIdentifier VehKey { get; }
        public string VehMake { get; }
        public string VehModel { get; }
        public int? VehYear { get; }
        public string? VehTag { get; }
        public int? VehOdo { get; }

        /// <summary>
        /// Columns are read by fixed position and not in column order; the date sits far out at
        /// column 38.
        /// </summary>
        public static TractionOrder ReadRepairOrder(DbfDataReader rdr)
        {
            string? orderedKey = rdr.GetString(0);        // E.g., "0000000001"
            string? invoice = rdr.GetString(1);
            string? customerName = rdr.GetString(14);
            DateTime orderDate = rdr.GetDateTime(38);
            string? status = rdr.GetString(16);
            string? customerKey = rdr.GetString(4);
            string? vehKey = rdr.GetString(8);
            string? vehMake = rdr.GetString(11);
            string? vehModel = rdr.GetString(12);
            string? vehYear = rdr.GetString(10);
            string? vehTag = rdr.GetString(13);
            decimal? vehOdo = rdr.GetNullableDecimal(9);

            return new TractionOrder(
                key: DalrevoIdentifier.FromText(orderedKey, allowZero: false),
                invoice: DalrevoIdentifier.FromText(invoice, allowZero: false),
                customerName: customerName.Trim(),
                dateAdded: orderDate.SpecifyLocalKind(),
                status: status[0],
                customerKey: DalrevoIdentifier.FromText(customerKey, allowZero: false),
                vehKey: DalrevoIdentifier.FromText(vehKey, allowZero: false),
                vehMake: vehMake,
                vehModel: vehModel,
                vehYear: RepairOrder.GetVehicleYear(vehYear),
                vehTag: vehTag,
                vehOdo: vehOdo.ToVehicleOdometer());
        }
    }
}

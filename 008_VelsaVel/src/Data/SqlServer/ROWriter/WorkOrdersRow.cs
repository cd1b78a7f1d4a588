/*
 * Holds one repair-order row joined with its vehicle and customer columns and turns it into upload
 * DTOs. The work-order conversion trims the RO number, splits odometer text, picks a created time
 * and attaches notes. The expanded conversion also adds customer and vehicle DTOs, but only when
 * their key columns are present and their CS GUID is new to a caller-owned set. That set is
 * mutated, so a caller reusing it across rows gets each customer and vehicle at most once.
 * PhoneFields supplies the labels paired with the phone and email columns.
 */
using Dalrevo.Welnerex.Dtos;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace VelsaVel.Data.SqlServer.ROWriter;

public class WorkOrdersRow
{
    /// <summary>
    /// Converts a <paramref name="roNo" /> from the IntegratedR.O. Writer database into that intended to be
    /// PUT into the Hub.
    /// </summary>
    /// <param name="roNo">RO #, for instance <c>Q0000005</c></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"><paramref name="roNo" /> is <see langword="null" />.</exception>
    /// <exception cref="ArgumentException"><paramref name="roNo" /> is empty or whitespace.</exception>
    public static string TrimROWriterRONO(string roNo)
    {
        // Throws the exception that the IsInvalid check produces, before any trimming starts.
        if (roNo.IsInvalid("roNo", out ArgumentException? ex)) throw ex;

        /* As of 2022-10-04, the Hub requires "within the tenancy" RO #s to be unique (i.e., not get rejected, HTTP
         * 422 "unprocessable content."), and it disallows leading zeros. So we must fix the current RO #s with
         * that in mind. */

        bool isQ = roNo.StartsWithOrd('Q');
        // The Q prefix is set aside before whitespace and leading zeros are stripped, so only the
        // digits lose their zeros. For example, Q0000005 becomes 5, and 00120 becomes 120.
        // Trailing zeros stay, so Q0001200 keeps 1200.
        string intNo = (isQ ? roNo.Substring(1) : roNo).Trim().TrimStart('0');
        // The Q prefix is put back, so Q0000005 yields Q5. An all-zero number such as 000 yields
        // an empty string.
        return isQ ? "Q" + intNo : intNo;
    }

    /// <summary>
    /// Builds the work-order DTO from the RO columns alone. The customer and vehicle columns are
    /// not read here.
    /// </summary>
    public WelnerexWorkOrder_UpDto To_WelnerexWorkOrder_UpDto()
    {
        // The trimmed number becomes the DTO identifier, while the untrimmed RO_RO_NO is also kept
        // in the ROWriter section.
        string raoX = TrimROWriterRONO(RO_RO_NO);

        // Customer pay, no warranty number and not-deleted are fixed values for every row.
        bool isCustomerPay = true;
        string? warrantyNo = null;

        // Each odometer text is split into a numeric value and any non-numeric text, which comes
        // back through the out parameter.
        decimal? odometerInDec = RoMileagein.ToVehicleOdometerDec(out string? nonNumericOdometerIn);
        decimal? odometerOutDec = RoMilage.ToVehicleOdometerDec(out string? nonNumericOdometerOut);
        // Coalesce receives the mileage-in text first and the mileage-out text second, and the
        // result is the single non-numeric odometer value sent.
        string? nonNumericOdometer = nonNumericOdometerIn.Coalesce(nonNumericOdometerOut);

        bool isDeleted = false;
        // RoRecStatus is turned into a flag as any non-zero value. The notes are materialized with
        // ToList, so the lazy iterator runs once, at conversion time.
        return new(raoX, isCustomerPay, warrantyNo, null, odometerInDec, odometerOutDec, nonNumericOdometer, 
            new(isDeleted, null, GetROWriterCreated(RoCreated, RoRodate), null, null, RoArrived, null, RoPayDate, 
                RoPromised, RoClosed), new(RoCsguid, RoLicno, RoRowGuid, RO_RO_NO, RO_RowVersion_Int64, RoCustNo, 
                RoVehNo, RoWriter, RoPrimarytech, RoStatus, RoRecStatus != 0, RoMileagein, RoMilage,
                To_WelnerexWorkOrderNotes_UpDto().ToList()));
    }

    /// <summary>
    /// Threshold for treating a timestamp as date-only; the comparison that uses it is inclusive.
    /// </summary>
    private static readonly TimeSpan _1s = TimeSpan.FromSeconds(1);

    /// <summary>
    /// With no RO date, the created timestamp is used unchanged.
    /// </summary>
    private static DateTime GetROWriterCreated(DateTime roCreated, DateTime? nullableRODate)
    {
        if (nullableRODate is null) return roCreated;

        DateTime roDate = nullableRODate.Value;
        return GetROWriterCreated(roCreated, roDate);
    }

    /// <summary>
    /// If the RO date sits at midnight (up to one second past) on the same calendar day as the
    /// created timestamp, the created timestamp wins; an RO date at 00:00:00 with created at 14:30
    /// the same day gives 14:30. In every other case the lesser of the two is returned, so an RO
    /// date at midnight on an earlier day is chosen over a later created time.
    /// </summary>
    private static DateTime GetROWriterCreated(DateTime roCreated, DateTime roDate)
    {
        if (roDate.TimeOfDay <= _1s) // if between (inclusive) midnight and 00:00:01, like an old timestamp
        {
            if (roCreated.Date == roDate.Date) // if the dates are the same
            {
                // just use the created timestamp
                return roCreated;
            }

            // else -- take the lesser (EDB probably intends for this time to be left out)
            return Math2.Min(roCreated, roDate);
        }
        else
        {
            // Here the RO date has a real time of day, and the lesser value is taken just as in
            // the different-day branch above.
            return Math2.Min(roCreated, roDate);
        }
    }

    /// <summary>
    /// Returns the work order every time. The customer and vehicle parts are each null unless they
    /// pass their own checks.
    /// </summary>
    public (WelnerexWorkOrder_UpDto WorkOrder, WelnerexCustomer_UpDto? Customer, WelnerexVehicle_UpDto? Vehicle)
        To_ExpandedWelnerexWorkOrder_UpDto(PhoneFields phoneFields, HashSet<Guid> seenEntitiesCSGUID)
    {
        // Both arguments are checked up front because the customer and vehicle steps use them.
        if (phoneFields is null) throw new ArgumentNullException(nameof(phoneFields));
        if (seenEntitiesCSGUID is null) throw new ArgumentNullException(nameof(seenEntitiesCSGUID));

        WelnerexWorkOrder_UpDto woDto = To_WelnerexWorkOrder_UpDto();

        // Customer is tried before vehicle, and both add to the same set, so the order decides
        // which call records a CS GUID first.
        WelnerexCustomer_UpDto? cDto = TryGet_WelnerexCustomer_UpDto(phoneFields, seenEntitiesCSGUID);
        WelnerexVehicle_UpDto? vDto = TryGet_WelnerexVehicle_UpDto(seenEntitiesCSGUID);

        return (woDto, cDto, vDto);
    }

    /// <summary>
    /// Hands the address columns to TryCreate and wraps the result in a list of one, or an empty
    /// list when TryCreate returns null. The method never returns null despite its return type.
    /// </summary>
    private IReadOnlyList<WelnerexCustomerStreetAddress_UpDto>? Address_To_WelnerexStreetAddressDtos()
    {
        var stAddr = WelnerexCustomerStreetAddress_UpDto.TryCreate(CustomerAddress, null, CustomerAddrcity,
            CustomerAddrstate, CustomerAddrzip, null, null, null);

        return stAddr is not null ? [stAddr] : [];
    }

    /// <summary>
    /// Unset text counts as zero digits; otherwise every digit character is counted, so 555-12
    /// gives 5.
    /// </summary>
    private static int GetDigitCharCount(string? s) =>
        !s.IsSet() ? 0 : s.Where(x => char.IsDigit(x)).Count();

    /// <summary>
    /// Needs at least four digits in the phone text, which screens out filler such as N/A. The area
    /// code and number are joined with a hyphen from the parts present, and the description joins
    /// the extension with Primary when flagged. For example, area code 555, number 1234567,
    /// extension 12 and primary give 555-1234567 with description 12; Primary.
    /// </summary>
    private static WelnerexCustomerPhoneNumber_UpDto? TryProcessROWriterCustomerPhone(
        string? acX, string? phoneX, string? extX, string? fieldX, bool isPrimary)
    {
        /* Sometimes OTHERPHONE is sparsely populated with rows, having e.g., Empty, Empty, Empty, N/A, N/A, N/A
         * for columns 1-6. */
        bool hasValidOTHERPHONE = phoneX.IsSet() && GetDigitCharCount(phoneX) >= 4;
        if (!hasValidOTHERPHONE) return null;

        string? acX2 = acX?.Trim();
        // The null-forgiving operator rests on the IsSet check above having passed.
        string phoneX2 = phoneX!.Trim();
        // The label from PhoneFields is trimmed, and an empty string is used when it is absent.
        string fieldX2 = fieldX?.Trim() ?? string.Empty;
        string descr = StringJoiner.JoinPresent("; ", extX, isPrimary ? "Primary" : null);

        return new WelnerexCustomerPhoneNumber_UpDto(
            StringJoiner.JoinPresent("-", acX2, phoneX2)!,
            descr, fieldX2);
    }

    /// <summary>
    /// Runs the six phone slots in order, and the result keeps slot order with unusable slots
    /// dropped.
    /// </summary>
    private IReadOnlyList<WelnerexCustomerPhoneNumber_UpDto>? Phones_To_WelnerexAddressesDtos(PhoneFields phoneFields)
    {
        // The display column holds a zero-based slot index: 0 marks phone 1 as primary and 5 marks
        // phone 6. Text that does not parse, or a number outside 0 to 5, marks no slot as primary.
        int? primaryIndex = null; // OTHPRI
        if (int.TryParse(CustomerPhonedisplay, System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture, out int primaryInt))
        {
            primaryIndex = primaryInt;
        }

        // Capacity matches the six possible slots.
        var list = new List<WelnerexCustomerPhoneNumber_UpDto>(6);

        WelnerexCustomerPhoneNumber_UpDto? phone;
        phone = TryProcessROWriterCustomerPhone(
            CustomerAc1, CustomerPhone1, CustomerExt1, phoneFields.Phone1, primaryIndex == 0);
        WelnerexCustomerPhoneNumber_UpDto? phone2 = TryProcessROWriterCustomerPhone(
            CustomerAc2, CustomerPhone2, CustomerExt2, phoneFields.Phone2, primaryIndex == 1);
        WelnerexCustomerPhoneNumber_UpDto? phone3 = TryProcessROWriterCustomerPhone(
            CustomerAc3, CustomerPhone3, CustomerExt3, phoneFields.Phone3, primaryIndex == 2);
        WelnerexCustomerPhoneNumber_UpDto? phone4 = TryProcessROWriterCustomerPhone(
            CustomerAc4, CustomerPhone4, CustomerExt4, phoneFields.Phone4, primaryIndex == 3);
        WelnerexCustomerPhoneNumber_UpDto? phone5 = TryProcessROWriterCustomerPhone(
            CustomerAc5, CustomerPhone5, CustomerExt5, phoneFields.Phone5, primaryIndex == 4);
        WelnerexCustomerPhoneNumber_UpDto? phone6 = TryProcessROWriterCustomerPhone(
            CustomerAc6, CustomerPhone6, CustomerExt6, phoneFields.Phone6, primaryIndex == 5);

        if (phone is not null) list.Add(phone);
        if (phone2 is not null) list.Add(phone2);
        if (phone3 is not null) list.Add(phone3);
        if (phone4 is not null) list.Add(phone4);
        if (phone5 is not null) list.Add(phone5);
        if (phone6 is not null) list.Add(phone6);

        // Always returns a list, possibly empty, never null.
        return list.Count > 0 ? list : [];
    }

    /// <summary>
    /// Pairs each email column with its PhoneFields label and leaves filtering and construction to
    /// TryCreateMany.
    /// </summary>
    private IReadOnlyList<WelnerexCustomerEmailAddress_UpDto>? Emails_To_WelnerexAddressesDtos(PhoneFields phoneFields)
    {
        return WelnerexCustomerEmailAddress_UpDto.TryCreateMany(
            (CustomerEmail1, phoneFields.Email1), (CustomerEmail2, phoneFields.Email2),
            (CustomerEmail3, phoneFields.Email3));
    }

    /// <summary>
    /// Returns null when the customer number, license number or row GUID is missing, when the CS
    /// GUID is null, or when that CS GUID is already in the set.
    /// </summary>
    private WelnerexCustomer_UpDto? TryGet_WelnerexCustomer_UpDto(PhoneFields phoneFields, HashSet<Guid> seenEntitiesCSGUID)
    {
        bool hasCustomer = RoCustNo is not null && CustomerLicno is not null && CustomerRowGuid is not null;
        if (!hasCustomer) return null;

        // HashSet.Add both tests and records the GUID, so a successful build also marks the
        // customer as seen for later calls that share the set.
        if (CustomerCsguid is Guid customerCSGUID && seenEntitiesCSGUID.Add(customerCSGUID))
        {
            // Passes first name, last name and business name, sends missing notes as an empty
            // string and a null hidden flag as false. The row version is not among the checked
            // columns, so a null there makes .Value throw InvalidOperationException.
            return new(
                new(null, CustomerFname, null, CustomerLname, null),
                CustomerBname, null, 
                Address_To_WelnerexStreetAddressDtos(), Phones_To_WelnerexAddressesDtos(phoneFields),
                Emails_To_WelnerexAddressesDtos(phoneFields),
                new WelnerexCustomer_ROWriter_UpDto(RoCustNo!, customerCSGUID, CustomerLicno!.Value,
                    CustomerRowGuid!.Value, CustomerRoversionInt64!.Value, CustomerCnotes ?? string.Empty,
                    CustomerHidden.GetValueOrDefault()));
        }
        else return null;
    }

    /// <summary>
    /// Mirrors the customer step: the vehicle number, license number and row GUID must be present
    /// and the CS GUID must be new to the shared set, otherwise null is returned.
    /// </summary>
    private WelnerexVehicle_UpDto? TryGet_WelnerexVehicle_UpDto(HashSet<Guid> seenEntitiesCSGUID)
    {
        bool hasVehicle = VehicleVehNo is not null && VehicleLicno is not null && VehicleRowGuid is not null;
        if (!hasVehicle) return null;

        if (VehicleCsguid is Guid vehicleCSGUID && seenEntitiesCSGUID.Add(vehicleCSGUID))
        {
            string? vin = VehicleVin;

            // The make passed to Coalesce puts the description first and the raw make second.
            // Model, year, licence and state fall back to empty strings, and the VIN passes
            // through as is, possibly null. The vehicle row version is read with .Value, so it
            // must be present whenever the checked columns are.
            return new(
                VehicleMakedesc.Coalesce(VehicleMake), VehicleModel ?? string.Empty, VehicleYear ?? string.Empty,
                VehicleLicense ?? string.Empty, VehicleState ?? string.Empty, vin,
                new(VehicleVehNo!, VehicleCustNo, VehicleFleetNo, VehicleMake, null, VehicleMakedesc, VehicleEngine,
                    VehicleTrans, vehicleCSGUID, VehicleLicno!.Value, VehicleRowGuid!.Value,
                    VehicleRoversionInt64!.Value, VehicleVnotes));
        }
        else return null;
    }
    /// <summary>
    /// Feeds this row's four note columns into the static overload.
    /// </summary>
    public IEnumerable<WelnerexWorkOrderNote_ROWriter_UpDto> To_WelnerexWorkOrderNotes_UpDto() =>
        To_WelnerexWorkOrderNotes_UpDto(RoRecomends, RoComments, RoConcerns, RoFtnotes);

    /// <summary>
    /// A lazy iterator that yields at most four notes with fixed labels, in the order RECOMENDS,
    /// COMMENTS, CONCERNS, FTNotes. Any column that is not set is skipped, so a row with only
    /// comments yields one note.
    /// </summary>
    public static IEnumerable<WelnerexWorkOrderNote_ROWriter_UpDto> To_WelnerexWorkOrderNotes_UpDto(string? recommends,
        string? comments, string? concerns, string? ftNotes)
    {
        if (recommends.IsSet()) yield return new WelnerexWorkOrderNote_ROWriter_UpDto("RECOMENDS", recommends);
        if (comments.IsSet()) yield return new WelnerexWorkOrderNote_ROWriter_UpDto("COMMENTS", comments);
        if (concerns.IsSet()) yield return new WelnerexWorkOrderNote_ROWriter_UpDto("CONCERNS", concerns);
        if (ftNotes.IsSet()) yield return new WelnerexWorkOrderNote_ROWriter_UpDto("FTNotes", ftNotes);
    }

    /// <summary>
    /// RO columns; RO_RO_NO must be non-empty text or the work-order conversion throws through
    /// TrimROWriterRONO.
    /// </summary>
    public Guid RoRowGuid { get; }
    public Guid RoCsguid { get; }
    public int RoLicno { get; }
    public long RO_RowVersion_Int64 { get; }
    public int RoRecStatus { get; }
    public string RO_RO_NO { get; }
    public string? RoMilage { get; }
    public string? RoMileagein { get; }
    public DateTime? RoRodate { get; }
    public DateTime RoCreated { get; }
    public DateTime? RoArrived { get; }
    public DateTime? RoPromised { get; }
    public DateTime? RoPayDate { get; }
    public DateTime? RoClosed { get; }
    public string? RoStatus { get; }
    public string? RoVehNo { get; }
    public string? RoCustNo { get; }
    public string? RoWriter { get; }
    public string? RoPrimarytech { get; }
    public string? RoRecomends { get; }
    public string? RoComments { get; }
    public string? RoConcerns { get; }
    public string? RoFtnotes { get; }

    /// <summary>
    /// Vehicle columns are all nullable. When the vehicle number, license number or row GUID is
    /// absent, no vehicle DTO is produced.
    /// </summary>
    public Guid? VehicleRowGuid { get; }
    public Guid? VehicleCsguid { get; }
    public int? VehicleLicno { get; }
    public long? VehicleRoversionInt64 { get; }
    public string? VehicleVehNo { get; }
    public string? VehicleCustNo { get; }
    public string? VehicleFleetNo { get; }
    public string? VehicleVin { get; }
    public string? VehicleMake { get; }
    public string? VehicleMakedesc { get; }
    public string? VehicleModel { get; }
    public string? VehicleEngine { get; }
    public string? VehicleTrans { get; }
    public string? VehicleYear { get; }
    public string? VehicleState { get; }
    public string? VehicleLicense { get; }
    public string? VehicleVnotes { get; }

    /// <summary>
    /// Customer columns are all nullable. When the license number or row GUID is absent, or the RO
    /// has no customer number, no customer DTO is produced.
    /// </summary>
    public Guid? CustomerCsguid { get; }
    public Guid? CustomerRowGuid { get; }
    public int? CustomerLicno { get; }
    public long? CustomerRoversionInt64 { get; }
    public string? CustomerCnotes { get; }
    public bool? CustomerHidden { get; }
    public string? CustomerFname { get; }
    public string? CustomerLname { get; }
    public string? CustomerBname { get; }
    public string? CustomerEmail1 { get; }
    public string? CustomerEmail2 { get; }
    public string? CustomerEmail3 { get; }
    public string? CustomerAddress { get; }
    public string? CustomerAddrcity { get; }
    public string? CustomerAddrstate { get; }
    public string? CustomerAddrzip { get; }
    /// <summary>
    /// Text parsed as the zero-based index of the primary phone slot.
    /// </summary>
    public string? CustomerPhonedisplay { get; }
    /// <summary>
    /// Six area-code, number and extension triples, read in slot order by the phone conversion.
    /// </summary>
    public string? CustomerAc1 { get; }
    public string? CustomerPhone1 { get; }
    public string? CustomerExt1 { get; }
    public string? CustomerAc2 { get; }
    public string? CustomerPhone2 { get; }
    public string? CustomerExt2 { get; }
    public string? CustomerAc3 { get; }
    public string? CustomerPhone3 { get; }
    public string? CustomerExt3 { get; }
    public string? CustomerAc4 { get; }
    public string? CustomerPhone4 { get; }
    public string? CustomerExt4 { get; }
    public string? CustomerAc5 { get; }
    public string? CustomerPhone5 { get; }
    public string? CustomerExt5 { get; }
    public string? CustomerAc6 { get; }
    public string? CustomerPhone6 { get; }
    public string? CustomerExt6 { get; }

    /// <summary>
    /// Takes one parameter per property in declaration order and only assigns them, so every check
    /// on this data happens later, in the conversion methods.
    /// </summary>
    public WorkOrdersRow(Guid roRowGuid, Guid roCsguid, int roLicno, long rO_RowVersion_Int64,
        int roRecStatus, string rO_RO_NO, string? roMilage, string? roMileagein, DateTime? roRodate,
        DateTime roCreated, DateTime? roArrived, DateTime? roPromised, DateTime? roPayDate, DateTime? roClosed,
        string? roStatus, string? roVehNo, string? roCustNo, string? roWriter, string? roPrimarytech,
        string? roRecomends, string? roComments, string? roConcerns, string? roFtnotes, Guid? vehicleRowGuid,
        Guid? vehicleCsguid, int? vehicleLicno, long? vehicleRoversionInt64, string? vehicleVehNo,
        string? vehicleCustNo, string? vehicleFleetNo, string? vehicleVin, string? vehicleMake,
        string? vehicleMakedesc, string? vehicleModel, string? vehicleEngine, string? vehicleTrans,
        string? vehicleYear, string? vehicleState, string? vehicleLicense, string? vehicleVnotes,
        Guid? customerCsguid, Guid? customerRowGuid, int? customerLicno, long? customerRoversionInt64,
        string? customerCnotes, bool? customerHidden, string? customerFname, string? customerLname,
        string? customerBname, string? customerEmail1, string? customerEmail2, string? customerEmail3,
        string? customerAddress, string? customerAddrcity, string? customerAddrstate, string? customerAddrzip,
        string? customerPhonedisplay, string? customerAc1, string? customerPhone1, string? customerExt1,
        string? customerAc2, string? customerPhone2, string? customerExt2, string? customerAc3,
        string? customerPhone3, string? customerExt3, string? customerAc4, string? customerPhone4,
        string? customerExt4, string? customerAc5, string? customerPhone5, string? customerExt5,
        string? customerAc6, string? customerPhone6, string? customerExt6)
    {
        RoRowGuid = roRowGuid;
        RoCsguid = roCsguid;
        RoLicno = roLicno;
        RO_RowVersion_Int64 = rO_RowVersion_Int64;
        RoRecStatus = roRecStatus;
        RO_RO_NO = rO_RO_NO;
        RoMilage = roMilage;
        RoMileagein = roMileagein;
        RoRodate = roRodate;
        RoCreated = roCreated;
        RoArrived = roArrived;
        RoPromised = roPromised;
        RoPayDate = roPayDate;
        RoClosed = roClosed;
        RoStatus = roStatus;
        RoVehNo = roVehNo;
        RoCustNo = roCustNo;
        RoWriter = roWriter;
        RoPrimarytech = roPrimarytech;
        RoRecomends = roRecomends;
        RoComments = roComments;
        RoConcerns = roConcerns;
        RoFtnotes = roFtnotes;
        VehicleRowGuid = vehicleRowGuid;
        VehicleCsguid = vehicleCsguid;
        VehicleLicno = vehicleLicno;
        VehicleRoversionInt64 = vehicleRoversionInt64;
        VehicleVehNo = vehicleVehNo;
        VehicleCustNo = vehicleCustNo;
        VehicleFleetNo = vehicleFleetNo;
        VehicleVin = vehicleVin;
        VehicleMake = vehicleMake;
        VehicleMakedesc = vehicleMakedesc;
        VehicleModel = vehicleModel;
        VehicleEngine = vehicleEngine;
        VehicleTrans = vehicleTrans;
        VehicleYear = vehicleYear;
        VehicleState = vehicleState;
        VehicleLicense = vehicleLicense;
        VehicleVnotes = vehicleVnotes;
        CustomerCsguid = customerCsguid;
        CustomerRowGuid = customerRowGuid;
        CustomerLicno = customerLicno;
        CustomerRoversionInt64 = customerRoversionInt64;
        CustomerCnotes = customerCnotes;
        CustomerHidden = customerHidden;
        CustomerFname = customerFname;
        CustomerLname = customerLname;
        CustomerBname = customerBname;
        CustomerEmail1 = customerEmail1;
        CustomerEmail2 = customerEmail2;
        CustomerEmail3 = customerEmail3;
        CustomerAddress = customerAddress;
        CustomerAddrcity = customerAddrcity;
        CustomerAddrstate = customerAddrstate;
        CustomerAddrzip = customerAddrzip;
        CustomerPhonedisplay = customerPhonedisplay;
        CustomerAc1 = customerAc1;
        CustomerPhone1 = customerPhone1;
        CustomerExt1 = customerExt1;
        CustomerAc2 = customerAc2;
        CustomerPhone2 = customerPhone2;
        CustomerExt2 = customerExt2;
        CustomerAc3 = customerAc3;
        CustomerPhone3 = customerPhone3;
        CustomerExt3 = customerExt3;
        CustomerAc4 = customerAc4;
        CustomerPhone4 = customerPhone4;
        CustomerExt4 = customerExt4;
        CustomerAc5 = customerAc5;
        CustomerPhone5 = customerPhone5;
        CustomerExt5 = customerExt5;
        CustomerAc6 = customerAc6;
        CustomerPhone6 = customerPhone6;
        CustomerExt6 = customerExt6;
    }
}

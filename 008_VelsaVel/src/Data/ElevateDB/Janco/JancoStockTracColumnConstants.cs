namespace VelsaVel.Data.ElevateDB.Janco;

// Method follows arbitrary/inconsistent ordering, brought in from web service in order
// to keep the code "shallow" in that each method
// that accepts a Row instance as dynamic will use the BrokeredRow.As<T>.asPropertyValue<T2>
// which uses dynamic method invocation and does not respond well to advanced
// instance discovery rules.
internal static class JancoStockTracSqlCols
{

	/// <summary>
	/// Zero-based ordinal positions of the columns in the repair order query result. Each value
	/// must match the column order of the SELECT that reads them, so a column added or moved there
	/// means renumbering here. The numbers must stay contiguous and unique, or rows are read from
	/// the wrong field.
	/// </summary>
	public const int TableName = 0;
	public const int DocNum = 1;
	public const int InvNum = 2;
	public const int EstNum = 3;
	public const int AcctDate = 4;
	public const int SysDate = 5;
	public const int DatePromised = 6;
	public const int OrigEstDate = 7;
	public const int DocType = 8;
	public const int CustNum = 9;
	public const int CustSubNum = 10;
	public const int HeaderCustomerFirstName = 11;
	public const int HeaderCustomerLastName = 12;
	public const int UserCustNum = 13;
	public const int CustomerBusiness = 14;
	public const int CustomerFirstName = 15;
	public const int CustomerLastName = 16;
	public const int Email1 = 17;
	public const int Email2 = 18;
	public const int VehNum = 19;
	public const int OdomIn = 20;
	public const int OdomOut = 21;
	public const int HeaderVehicleMake = 22;
	public const int HeaderVehicleModel = 23;
	public const int HeaderVehicleModelYear = 24;
	public const int HeaderVehiclePlate = 25;
	public const int HeaderVehicleVin = 26;
	public const int VehicleMake = 27;
	public const int VehicleModel = 28;
	public const int VehicleModelYear = 29;
	public const int VehiclePlate = 30;
	public const int VehiclePlateIssuer = 31;
	public const int VehicleVin = 32;
	public const int PhoneType1 = 33;
	public const int Phone1 = 34;
	public const int Ext1 = 35;
	public const int PhoneType2 = 36;
	public const int Phone2 = 37;
	public const int Ext2 = 38;
	public const int PhoneType3 = 39;
	public const int Phone3 = 40;
	public const int Ext3 = 41;

}

/// <summary>
/// Ordinals of the phone query result. The same rule applies: they must follow that query's column
/// order exactly.
/// </summary>
internal static class JancoStockTracPhoneSqlCols
{
	public const int CustNum = 0;
	public const int CustSubNum = 1;
	public const int Priority = 2;
	public const int PhoneType = 3;
	public const int PhoneNumber = 4;
	public const int Extension = 5;

}

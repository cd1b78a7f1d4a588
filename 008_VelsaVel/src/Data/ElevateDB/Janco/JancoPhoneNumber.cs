/*
 * Builds customer phone records from two query shapes: the three phone slots on an estimate or
 * invoice header row, and rows of the customer phone table. Both readers return null for a row
 * with no customer number, or with neither a number nor an extension. Otherwise they go through
 * the constructor, which trims the number and extension.
 */
using System;

using Elevate.ElevateDB.Data;

using VelsaVel.Model;

using Sfcd.Utility;

namespace VelsaVel.Data.ElevateDB.Janco
{
	internal class JancoPhoneNumber
	{
		public String             CustNum { get; }
		public Int32              CustSubNum { get; }
		public Int32              Priority { get; }
		public Int32              PhoneType { get; }
		public String?            PhoneNumber { get; }
		public String?            Extension { get; }

		/// <summary>
		/// PhoneType is never null here, so a stored 0 (the default for a missing type) gives
		/// "Unknown", never "Phone".
		/// </summary>
		public String PhoneTypeKind => GetPhoneKind( PhoneType );

		public VelsaVel.Model.PhoneNumber ToPhoneNumber() => VelsaVel.Model.PhoneNumber.FromNullableString( this.PhoneTypeKind, this.PhoneNumber, this.Extension );

		public static String GetPhoneKind( Int32? phoneType )
		{
			if( !phoneType.HasValue ) return "Phone";

			return phoneType.Value switch
			{
				1 => "Home",
				2 => "Work",
				3 => "Cell",
				4 => "Pager",
				5 => "Fax",
				_ => "Unknown"
			};
		}

		/// <summary>
		/// Ordinals 9 and 10 are CustNum and CustSubNum in the repair order select. The other three
		/// indexes pick one PhoneTypeN/PhoneN/ExtN triple, and n is stored as the Priority.
		/// </summary>
		public static JancoPhoneNumber? TryReadFrom_ESTIMHeader_or_INVOIHeader( EDBDataReader rdr, Int32 n, Int32 typeIdx, Int32 numberIdx, Int32 extIdx )
		{
			// HeaderCustNum varchar 12
			String? custNum = rdr.GetNullableString( 9 );

			// A NULL CustSubNum is treated as 1.
			Int32 custSubNum = rdr.GetNullableInt32( 10 ).GetValueOrDefault( 1 );

			Int32 phoneType  = rdr.GetNullableInt32( typeIdx ).GetValueOrDefault();
			String? phoneNumber = rdr.GetNullableString( numberIdx );
			String? ext   = rdr.GetNullableString( extIdx );

			// It's critical that we have a CustNum:
			if( custNum.IsSet() )
			{
				// Only create a record when there's a phone number or an extension:
				if( phoneNumber.IsSet() || ext.IsSet() )
				{
					return new JancoPhoneNumber( custNum, custSubNum, n, phoneType, phoneNumber, ext );
				}
			}

			// else
			return null;
		}

		/// <summary>
		/// Reads columns in the order of the customer phone select: CustNum, CustSubNum, Priority,
		/// PhoneType, PhoneNumber, Extension. A NULL priority becomes 0.
		/// </summary>
		public static JancoPhoneNumber? TryRead_CUSTOPhone( EDBDataReader rdr )
		{
			String? custNum = rdr.GetNullableString( 0 );
			Int32 custSubNum = rdr.GetNullableInt32( 1 ).GetValueOrDefault( 1 );
			Int32? priority  = rdr.GetNullableInt32( 2 );
			String? phoneNumber   = rdr.GetNullableString( 4 );
			String? ext = rdr.GetNullableString( 5 );
			Int32 phoneType  = rdr.GetNullableInt32( 3 ).GetValueOrDefault();

			if( custNum.IsSet() )
			{
				if( phoneNumber.IsSet() || ext.IsSet() )
				{
					return new JancoPhoneNumber( custNum, custSubNum, priority.GetValueOrDefault(), phoneType, phoneNumber, ext );
				}
			}

			// else
			return null;
		}

		public JancoPhoneNumber( String? custNum, Int32 custSubNum, Int32 priority, Int32 phoneType, String? phoneNumber, String? extension )
		{
			this.CustNum     = custNum     ?? throw new ArgumentNullException( nameof(custNum) );
			this.CustSubNum  = custSubNum;
			this.Priority    = priority;
			this.PhoneType   = phoneType;
			this.PhoneNumber = phoneNumber?.Trim();
			this.Extension   = extension?.Trim();
		}
	}
}

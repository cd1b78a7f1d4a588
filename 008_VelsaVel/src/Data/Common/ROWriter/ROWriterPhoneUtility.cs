/*
 * Turns the six area-code, phone and extension slots of a repair-order row into phone numbers,
 * passing slot n together with the phones row's matching PhoneN value to
 * PhoneNumber.FromNullableString. GetROWriterPhoneNumbers builds one entry per slot through
 * CreateROWriterPhoneNumber, which yields null for an empty slot, and then passes the six-entry
 * array to GetPresentCustomerPhones.
 */
using System;
using System.Collections.Generic;

using VelsaVel.Model;

using Meldanor.Utility;

namespace VelsaVel.Data.Common.ROWriter
{
	public static class ROWriterPhoneUtility
	{
		public static IReadOnlyList<PhoneNumber> GetROWriterPhoneNumbers(this IROWriterRO ro, IPhonesRow phones)
		{
			if (ro == null) throw new ArgumentNullException(nameof(ro));
			if (phones == null) throw new ArgumentNullException(nameof(phones));

			return new[] {
				CreateROWriterPhoneNumber(phones, 1, ro.Ac1, ro.Phone1, ro.Ext1),
				CreateROWriterPhoneNumber(phones, 2, ro.Ac2, ro.Phone2, ro.Ext2),
				CreateROWriterPhoneNumber(phones, 3, ro.Ac3, ro.Phone3, ro.Ext3),
				CreateROWriterPhoneNumber(phones, 4, ro.Ac4, ro.Phone4, ro.Ext4),
				CreateROWriterPhoneNumber(phones, 5, ro.Ac5, ro.Phone5, ro.Ext5),
				CreateROWriterPhoneNumber(phones, 6, ro.Ac6, ro.Phone6, ro.Ext6),
			}.GetPresentCustomerPhones();
		}

		public static PhoneNumber CreateROWriterPhoneNumber(this IPhonesRow phonesRow, int n, string ac, string phone, string ext)
		{
			if (phonesRow == null) throw new ArgumentNullException(nameof(phonesRow));
			// A slot counts as empty only when all three parts are null or whitespace; an
			// extension alone is enough to build a number.
			if (ac.IsNullOrWhiteSpace() && phone.IsNullOrWhiteSpace() && ext.IsNullOrWhiteSpace()) return null;

			// Area code and number are joined with a dash, e.g. "555" and "1234" give "555-1234".
			string phoneWithAC = StringJoiner.JoinPresent("-", ac, phone);

			// n must match the slot the values came from, so slot 3 is paired with Phone3; any n
			// outside 1 to 6 throws.
			switch (n) {
				case 1: return PhoneNumber.FromNullableString(phonesRow.Phone1, phoneWithAC, ext);
				case 2: return PhoneNumber.FromNullableString(phonesRow.Phone2, phoneWithAC, ext);
				case 3: return PhoneNumber.FromNullableString(phonesRow.Phone3, phoneWithAC, ext);
				case 4: return PhoneNumber.FromNullableString(phonesRow.Phone4, phoneWithAC, ext);
				case 5: return PhoneNumber.FromNullableString(phonesRow.Phone5, phoneWithAC, ext);
				case 6: return PhoneNumber.FromNullableString(phonesRow.Phone6, phoneWithAC, ext);
				default:
					throw new ArgumentOutOfRangeException(nameof(n), n, "Value must be 1-6 (inclusive).");
			}
		}
	}
}

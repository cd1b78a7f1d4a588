/*
 * Turns loosely formatted phone data (a kind label, a number, an optional extension and an SMS
 * flag) into immutable values with a digits-only form and a North American display form. The
 * static factories filter and clean raw strings, then call the constructor, which does all the
 * normalizing. The string utilities join area and local parts, split a trailing label off a
 * number, and guess from a label whether the line can receive texts. Equality and hashing use only
 * the normalized kind, digits and notes, so two entries that differ only in punctuation compare
 * equal.
 */
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace VelsaVel.Model
{
    /// <summary>
    /// Two instances are equal when Kind, NumberDigits and Notes match; IsSms, the raw Number and
    /// the raw Extension do not take part.
    /// </summary>
    public sealed class PhoneNumber : IEquatable<PhoneNumber>
    {
        #region Construction

        /// <summary>
        /// Null inputs become empty strings, so every string property is non-null after
        /// construction.
        /// </summary>
        public PhoneNumber(string kind, bool? isSms, string number, string extension)
        {
            this.Kind = (kind ?? "").Trim();
            this.IsSms = isSms;
            this.Number = (number ?? "").Trim();
            this.Extension = (extension ?? "").Trim();

            // A blank kind falls back to the default label "Phone".
            if (this.Kind.IsNullOrWhiteSpace())
                this.Kind = "Phone";

            // An extension with any letter other than 'x' counts as a free-text note. Only the
            // main number's digits are kept, and the extension text moves to Notes; for example,
            // extension "ask for desk" leaves NumberDigits as the number's digits alone.
            if (this.Extension.Any(c => char.IsLetter(c) && c != 'x'))
            {
                this.NumberDigits = Number.Where(c => char.IsDigit(c)).ToArray().CharsToString();
                this.Notes = this.Extension;
            }
            else
            {
                // Otherwise the extension's digits are appended. Number "555-123-4567" with
                // extension "x12" gives "555123456712", which GetNanpFormat shows as "+1
                // 555-123-4567 x 12".
                this.NumberDigits = ((IEnumerable<char>)[]).Concat(Number.Where(c => char.IsDigit(c))).Concat(this.Extension.Where(c => char.IsDigit(c))).ToArray().CharsToString();
                this.Notes = "";
            }

            this.NumberNanp = GetNanpFormat(this.NumberDigits);

            // The kind and notes go on the first line and the formatted number on the second; this
            // is what ToString returns.
            this.MultilineSummary = "{0} {1}\r\n{2}".Fmt(Kind, Notes, NumberNanp);
        }

        /// <summary>
        /// Formats a digit string as "+1 AAA-BBB-CCCC", adding " x EXT" when digits remain. A
        /// leading '1' is read as the country code: "15551234567" and "5551234567" both become "+1
        /// 555-123-4567". Any length the branches do not match comes back unchanged as plain
        /// digits.
        /// </summary>
        private static string GetNanpFormat(string digits)
        {
            if (string.IsNullOrWhiteSpace(digits))
                return "";

            if (digits[0] == '1')
            {
                if (digits.Length == 11)
                    return "+1 {0}-{1}-{2}".FmtInv(digits.Substring(1, 3), digits.Substring(4, 3), digits.Substring(7, 4));

                if (digits.Length > 11)
                    return "+1 {0}-{1}-{2} x {3}".FmtInv(digits.Substring(1, 3), digits.Substring(4, 3), digits.Substring(7, 4), digits.Substring(11));

                return digits;
            }

            if (digits.Length == 10)
                return "+1 {0}-{1}-{2}".FmtInv(digits.Substring(0, 3), digits.Substring(3, 3), digits.Substring(6, 4));

            // We also accept 10-digit +1 NP phone numbers.
            if (digits.Length > 11)
                return "+1 {0}-{1}-{2} x {3}".FmtInv(digits.Substring(0, 3), digits.Substring(3, 3), digits.Substring(6, 4), digits.Substring(10));

            // This covers, for example, 11 digits that do not start with '1', and any count below
            // 10.
            return digits;
        }
        #endregion Construction
        #region Data members

        public string Kind { get; }
        public bool? IsSms { get; }
        public string Number { get; }
        public string Extension { get; }
        public string Notes { get; }

        public string NumberDigits { get; }
        public string NumberNanp { get; }
        public string MultilineSummary { get; }
        /// <summary>
        /// Needs at least seven digits. The factories accept six-digit numbers, so an instance can
        /// exist with IsSet false.
        /// </summary>
        public bool IsSet => NumberDigits.Length >= 7;

        public override string ToString() => MultilineSummary;

        public override bool Equals(object? obj) => obj is PhoneNumber other && this.Equals(other);
        public bool Equals(PhoneNumber? other) => other is not null
            && Kind == other.Kind
            && NumberDigits == other.NumberDigits
            && Notes == other.Notes;

        /// <summary>
        /// Mixes the same three fields that Equals compares, so equal instances always produce
        /// equal hash codes.
        /// </summary>
        public override int GetHashCode() => ((unchecked(454383837 * -1521134295)
            + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Kind)) * -1521134295
            + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(NumberDigits)) * -1521134295
            + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Notes);
        #endregion Data members

        #region String handling utilities
        #region Extended string 'format' utilities converting nullables
        /// <summary>
        /// True only for text that contains at least one letter or digit; punctuation alone, such
        /// as "--", is rejected.
        /// </summary>
        public static bool IsPhoneNumberComponent([NotNullWhen(true)] string? value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;

            return value.Any(c => char.IsLetterOrDigit(c));
        }

        /// <summary>
        /// Joins the two local parts with '-' when both hold a letter or digit, keeps whichever one
        /// does otherwise, then attaches the area code through the two-argument overload. ("555",
        /// "123", "4567") gives "555-123-4567".
        /// </summary>
        public static string? Concat(string? area, string? localPart1, string? localPart2)
        {
            var isLegalPart1 = IsPhoneNumberComponent(localPart1);
            var isLegalPart2 = IsPhoneNumberComponent(localPart2);

            string? localPart = null;

            if (isLegalPart1 && isLegalPart2) localPart = localPart1 + "-" + localPart2;
            else if (isLegalPart1) localPart = localPart1;
            else if (isLegalPart2) localPart = localPart2;

            return Concat(area, localPart);
        }

        /// <summary>
        /// Trims each part that passes IsPhoneNumberComponent and puts '-' between the area and
        /// local part only when both are present. Returns null rather than an empty string when
        /// neither part qualifies.
        /// </summary>
        public static string? Concat(string? area, string? localPart)
        {
            var sb = new System.Text.StringBuilder();

            if (IsPhoneNumberComponent(area))
                sb.Append(area.Trim());

            if (IsPhoneNumberComponent(localPart))
            {
                if (sb.Length > 0)
                    sb.Append('-');
                sb.Append(localPart.Trim());
            }

            if (sb.Length == 0)
                return null;

            return sb.ToString();
        }
        #endregion Extended string 'format' utilities converting nullables

        /// <summary>
        /// Splits text such as "555-123-4567 Work" into the number and a trailing label. The label
        /// replaces originalLabel when it is not blank.
        /// </summary>
        [return: NotNullIfNotNull(nameof(numberWithLabelAtEnd))]
        public static PhoneNumber? FromNullableStringWithOverriddenLabel(string? numberWithLabelAtEnd, string originalLabel)
        {
            if (originalLabel is null)
                throw new ArgumentNullException(nameof(originalLabel));

            if (!numberWithLabelAtEnd.IsSet())
                return null;

            var numberSb = new System.Text.StringBuilder(numberWithLabelAtEnd.Length);
            var labelSb = new System.Text.StringBuilder(numberWithLabelAtEnd.Length);

            var digitCount = 0;
            foreach (char ch in numberWithLabelAtEnd)
            {
                // Characters go to the number until ten digits have been counted. The count rises
                // after the append, so the tenth digit still lands in the number, and everything
                // after it becomes the label.
                if (digitCount < 10)
                {
                    numberSb.Append(ch);
                }
                else
                {
                    labelSb.Append(ch);
                }

                if (char.IsDigit(ch))
                    digitCount++;
            }

            // Trims spaces and dashes from both ends, so "555-123-4567 - Work" yields the label
            // "Work".
            string label = labelSb.ToString().Trim().Trim('-').Trim();
            if (string.IsNullOrWhiteSpace(label))
                label = originalLabel;

            string number = numberSb.ToString().Trim().Trim('-').Trim();

            return FromNullableString(label, number);
        }
        public static PhoneNumber? FromNullableString(string? kind, string? number)
            => FromNullableString(kind, number, default);
        #region True string handling (kind, number, extension, flag)
        /// <summary>
        /// The SMS flag comes from the kind text, before any " phone" suffix is removed in the
        /// overload below.
        /// </summary>
        public static PhoneNumber? FromNullableString(string? kind, string? number, string? extension)
        {
            var isSms = IsSmsDescription(kind);

            return FromNullableString(kind, number, extension, isSms);
        }

        /// <summary>
        /// Returns null for a null number or one with fewer than six digits; extension digits do
        /// not count toward that limit.
        /// </summary>
        public static PhoneNumber? FromNullableString(string? kind, string? number, string? extension, bool isSms)
        {
            if (number is null)
                return null;

            int digitCount = number.Count(c => char.IsDigit(c));
            if (digitCount < 6)
                return null;

            // A kind ending in " phone" (any case) loses that suffix, so "Mobile Phone" is stored
            // as "Mobile".
            if (kind?.EndsWith(" phone", StringComparison.OrdinalIgnoreCase) == true)
            {
                kind = kind.Substring(0, kind.Length - 6);
            }

            // The constructor replaces a null kind or extension with an empty string.
            return new PhoneNumber(kind!, isSms, number, extension!);
        }
        #endregion True string handling
        #endregion String handling utilities

        /// <summary>
        /// Returns true when the trimmed label, or any of its whitespace-separated words, appears
        /// in the SMS word set. For example, "Work cell" is true because of "cell".
        /// </summary>
        public static bool IsSmsDescription(string? text)
        {
            if (text is null)
                return false;

            if (string.IsNullOrWhiteSpace(text))
                return false;

            text = text.Trim();

            if (text.Any(c => char.IsWhiteSpace(c)))
            {
                return text.Split().Any(w => _smsDescriptions.Contains(w));
            }
            else
            {
                return _smsDescriptions.Contains(text);
            }
        }

        /// <summary>
        /// Matching is case-insensitive under the current culture.
        /// </summary>
        static readonly HashSet<string> _smsDescriptions = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase)
        {
            "cell",
            "cellular",
            "mobile",
            "mobile phone",
            "cell phone",
            "cellular phone",
            "text", "sms",
            "portable",
            "iphone", "android",
            "pager",
            "page",
            "buzzer",
            "beeper",
        };
    }
}

/*
 * Holds a string that has passed a standard Base64 check, so a constructed value uses only the
 * standard alphabet with correctly placed padding. IsValidBase64String scans each character once
 * and counts data characters and trailing '=' separately. It also reports when a '-' or '_' points
 * to Base64Url input, so the constructor can word its error. The length properties work from the
 * stored text, while DecodedOctetLength and ToBase64Url hand off to Base64Conversions. Equality
 * and hashing are ordinal on the text.
 */
using System;


namespace Dalrevo.Welnerex.AuthX.Internal {
   public readonly struct Base64String : IEquatable<Base64String> {
      public static Base64String Encode(byte[] bytes) {
         var base64 = Convert.ToBase64String(bytes);
         return new Base64String(base64);
      }


      /// <summary>
      ///    Indicates whether or not the given <see cref="string"/> appears to be a valid Base64 string.
      /// </summary>
      public static bool IsValidBase64String(string value, out bool base64UrlDetected) {
         if (value == null) {
            throw new ArgumentNullException(nameof(value));
         }
         var length = value.Length;
         var sextetLength = 0;
         var paddingLength = 0;

         for (var i = 0; i < value.Length; ++i) {
            var c = value[i];

            // The first character outside the standard alphabet and '=' ends the scan. The out
            // flag is true only if that character is '-' or '_'.
            if (c is (>= '0' and <= '9')
                  or (>= 'A' and <= 'Z')
                  or (>= 'a' and <= 'z')
                  or '+'
                  or '/'
                  or '=') {
               // character is within valid range.
            } else {
               base64UrlDetected = c is '-' or '_';
               return false;
            }

            if (c is '=') {
               // An '=' counts as padding only in the last position, or in the second-to-last when
               // another '=' follows it. So 'QQ=A' fails here.
               var isPadding = (i == length - 1)
                               || (i == length - 2 && value[i + 1] == '=');

               if (isPadding) {
                  paddingLength++;
               } else {
                  base64UrlDetected = false;
                  return false;
               }
            } else {
               sextetLength++;
            }
         }

         base64UrlDetected = false;

         // Each 4 characters encode 3 bytes, so the data-character count mod 4 fixes the padding.
         // 'QQ==' has 2 data characters and needs 2 '=', while 'QUI=' has 3 and needs 1. A
         // remainder of 1 never passes, and 'QUJD=' fails because 4 data characters allow no
         // padding. The empty string passes.
         var comparable = sextetLength % 4;

         return comparable switch {
            0 => paddingLength == 0,
            1 => false,
            2 => paddingLength == 2,
            3 => paddingLength == 1,
            _ => false,
         };
      }


      public Base64String(string b64) {
         if (b64 == null) {
            throw new ArgumentNullException(nameof(b64));
         }

         if (!IsValidBase64String(b64, out var base64UrlDetected)) {
            var msg = base64UrlDetected ? "Expected a Base64 string but encountered a Base64Url string."
                         : "Expected a Base64 string but encountered something else.";
            throw new ArgumentException(msg, nameof(b64));
         }

         this.Value = b64;
      }


      public string Value { get; }

      public int EncodedLength => this.Value.Length;

      public int PaddingLength {
         get {
            var length = this.Value.Length;
            // Strings shorter than 4 report no padding. Any padded string that passed validation
            // is at least 4 long, because padding only follows a remainder of 2 or 3.
            return length >= 4 && this.Value[length - 1] == '=' ? (this.Value[length - 2] == '=' ? 2 : 1) : 0;
         }
      }

      /// <summary>
      /// Get the number of sextets, which is simply the length of the encoded string EXCLUDING padding.
      /// </summary>
      public int SextetLength => this.EncodedLength - this.PaddingLength;

      /// <summary>
      /// Get the octet length of the decoded value. Equivalently, the returned value is the number of BYTES this
      /// value will be when decoded using a call to <see cref="Decode" />.
      /// </summary>
      public int DecodedOctetLength => Base64Conversions.DetermineOctetLength(this.SextetLength);


      public Base64UrlString ToBase64Url() {
         return Base64Conversions.ToBase64Url(this.Value, this.PaddingLength);
      }

      public override string ToString() {
         // A default(Base64String) has a null Value and prints as an empty string.
         return this.Value ?? String.Empty;
      }

      public byte[] Decode() {
         if (this.Value == null) {
            throw new InvalidOperationException("This Base64String value is in an invalid state.");
         }

         return Convert.FromBase64String(this.Value);
      }

      public override bool Equals(object obj) {
         return (obj is Base64String other) && this.Equals(other);
      }

      public bool Equals(Base64String other) {
         return StringComparer.Ordinal.Equals(this.Value, other.Value);
      }

      public override int GetHashCode() {
         return String.IsNullOrEmpty(this.Value) ? 0 : StringComparer.Ordinal.GetHashCode(this.Value);
      }

      public static bool operator ==(Base64String left, Base64String right) {
         return left.Equals(right);
      }

      public static bool operator !=(Base64String left, Base64String right) {
         return !left.Equals(right);
      }
   }
}

using System;
using System.Diagnostics.CodeAnalysis;


namespace Dalrevo.Welnerex.AuthX.Internal {
   /// <summary>
   /// Holds unpadded URL-safe Base64, which uses '-' and '_' where standard Base64 uses '+' and
   /// '/'.
   /// </summary>
   public readonly struct Base64UrlString : IEquatable<Base64UrlString> {
      public static Base64UrlString Encode(byte[] bytes) {
         if (bytes == null) {
            throw new ArgumentNullException(nameof(bytes));
         }

         // This encodes to padded standard Base64 first, then converts using that value's known
         // padding length.
         return Base64String.Encode(bytes).ToBase64Url();
      }

      public static bool TryCreate([NotNullWhen(true)] string potentiallyBase64Url,
                                   [NotNullWhen(true)] out Base64UrlString? value) {
         // Null, empty and whitespace-only input are rejected here before character validation
         // runs.
         if (!String.IsNullOrWhiteSpace(potentiallyBase64Url)
               && IsValidBase64UrlString(potentiallyBase64Url, out _)) {
            value = new Base64UrlString(potentiallyBase64Url);
            return true;
         }

         value = null;
         return false;
      }

      static bool IsValidBase64UrlString(string value, out bool base64Detected) {
         for (var i = 0; i < value.Length; ++i) {
            var c = value[i];

            // '=' is not allowed, so padded input never validates. '+', '/' or '=' flags standard
            // Base64 for the error message.
            if (c is (>= '0' and <= '9') or (>= 'A' and <= 'Z') or (>= 'a' and <= 'z') or '-' or '_') {
               // character is known to be valid.
            } else {
               // character is not known to be valid.
               base64Detected = c is '+' or '/' or '=';
               return false;
            }
         }

         base64Detected = false;

         // We cannot have a length with 1 mod 4 for base64url. But since we are not strictly requiring padded string
         // being provided, we can't say for sure if we're OK or not until we try to decode it. That's not particularly
         // germane at this stage, so let's do minimal validation.

         var comparable = value.Length % 4;

         return comparable switch {
            0 or 2 or 3 => true,
            1 => false,
            // there's no other realistic option, since we know the modulus is only 0/1/2/3 above!
            _ => throw new InvalidOperationException("`length mod 4 not 0-3`, therefore the universe is imploding."),
         };
      }


      public Base64UrlString(string b64Url) {
         if (b64Url == null) {
            throw new ArgumentNullException(nameof(b64Url));
         }

         if (!IsValidBase64UrlString(b64Url, out var base64Detected)) {
            var msg = base64Detected ? "Expected a Base64Url string but encountered a Base64 string."
                         : "Expected a Base64Url string but encountered something else.";
            throw new ArgumentException(msg, nameof(b64Url));
         }

         this.Value = b64Url;
      }


      public string Value { get; }

      public int EncodedLength => this.Value.Length;

      public int PaddingLength {
         get {
            var offset = this.Value.Length % 4;

            // This is the number of '=' that standard Base64 would need. Remainder 2 gives 2, and
            // remainder 3 gives 1; for example, "QUI" needs one. Constructed values never have
            // remainder 1, so the throw only guards unexpected lengths.
            return offset switch {
               0 => 0,
               2 => 2,
               3 => 1,
               _ => throw
                       new InvalidOperationException(
                        $"Invalid length for a Base64Url string: `length mod 4` must be either 0, 2 or 3, but encountered {offset}."),
            };
         }
      }

      /// <summary>
      /// Get the 'sextet length' of THIS string. Standard base64url is unpadded and therefore there is no distinction
      /// between <see cref="SextetLength" /> and <see cref="EncodedLength" /> in this type. We use this to keep consistent
      /// with how <see cref="Base64String" /> works, allowing you to query this in a "format-oblivious" manner, as it were.
      /// </summary>
      public int SextetLength => this.EncodedLength;

      /// <summary>
      /// Get the octet length of the decoded value. Equivalently, the returned value is the number of BYTES this
      /// value will be when decoded using a call to <see cref="Decode" />.
      /// </summary>
      public int DecodedOctetLength => Base64Conversions.DetermineOctetLength(this.SextetLength);


      public Base64String ToBase64() {
         return Base64Conversions.ToBase64(this.Value);
      }

      public override string ToString() {
         return this.Value ?? String.Empty;
      }

      public byte[] Decode() {
         // Decoding goes through the standard Base64 form, so failures come from that conversion
         // or from Base64String.Decode.
         return this.ToBase64().Decode();
      }

      public override bool Equals(object obj) {
         return (obj is Base64UrlString other) && this.Equals(other);
      }

      public bool Equals(Base64UrlString other) {
         // The comparison is ordinal and case-sensitive, and it is not normalised, so "QQ" and
         // "qq" are different values.
         return StringComparer.Ordinal.Equals(this.Value, other.Value);
      }

      public override int GetHashCode() {
         return String.IsNullOrEmpty(this.Value) ? 0 : StringComparer.Ordinal.GetHashCode(this.Value);
      }

      public static bool operator ==(Base64UrlString left, Base64UrlString right) {
         return left.Equals(right);
      }

      public static bool operator !=(Base64UrlString left, Base64UrlString right) {
         return !left.Equals(right);
      }
   }
}

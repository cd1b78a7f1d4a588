/*
 * Wraps a 64-byte signing key in an immutable value type. The constructor checks the length and
 * copies the caller's array. Equality compares the bytes, and the hash mixes in every byte.
 */
using System;
using System.Linq;


namespace Dalrevo.Welnerex.AuthX {
   /// <summary>
   /// Holds a 64-byte signing key. The constructor enforces the length, so the only invalid state
   /// is default(DalrevoHmacSha256Key), whose array is null.
   /// </summary>
   public readonly struct DalrevoHmacSha256Key : IEquatable<DalrevoHmacSha256Key> {
      public const int OctetLength = 64;

      readonly byte[] bytes;


      public DalrevoHmacSha256Key(byte[] keyBytes) {
         if (keyBytes == null) {
            throw new ArgumentNullException(nameof(keyBytes));
         }

         if (keyBytes.Length != OctetLength) {
            throw new ArgumentException($"Key must be {OctetLength} bytes in length.", nameof(keyBytes));
         }

         // ToArray makes a private copy, so the caller can later clear or reuse the array it
         // passed in without changing the key.
         this.bytes = keyBytes.ToArray();
      }

      internal byte[] GetBytes() {
         // Callers get an exception here instead of a null array.
         return this.bytes ?? throw new InvalidOperationException("Invalid state detected (this struct is default).");
      }

      public bool Validate() {
         return this.bytes != null && this.bytes.Length == OctetLength;
      }

      public override string ToString() {
         return this.Validate() ? "(Valid)" : "(Invalid)";
      }

      public override int GetHashCode() {
         if (this.bytes == null) {
            return 0;
         }

         // Starts from the 32-bit FNV offset basis, then for each byte multiplies by the FNV prime
         // and XORs the byte in. The unchecked blocks let the product wrap instead of throwing.
         var hash = unchecked((int)2166136261);

         for (var i = 0; i < this.bytes.Length; i++) {
            unchecked {
               hash = (hash * 16777619) ^ this.bytes[i];
            }
         }

         return hash;
      }

      public override bool Equals(object obj) {
         return (obj is DalrevoHmacSha256Key other) && this.Equals(other);
      }

      public bool Equals(DalrevoHmacSha256Key other) {
         // A default key is unequal to everything, even another default key or itself, although
         // its hash is 0.
         return this.bytes != null
                && other.bytes != null
                && this.bytes.SequenceEqual(other.bytes);
      }

      public static bool operator ==(DalrevoHmacSha256Key left, DalrevoHmacSha256Key right) {
         return left.Equals(right);
      }

      public static bool operator !=(DalrevoHmacSha256Key left, DalrevoHmacSha256Key right) {
         return !left.Equals(right);
      }
   }
}

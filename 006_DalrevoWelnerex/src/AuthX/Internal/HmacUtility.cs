/*
 * Signs and verifies HMAC-SHA256 tags for two token layouts. JWS signing hashes the UTF-8 bytes of
 * the encoded header and payload joined by a dot, while Snep signing hashes the decoded payload
 * bytes. Each verifier recomputes the tag the same way and passes it with the decoded input
 * signature to ByteArraysEqual. A fresh HMACSHA256 instance is built per call, so no state is
 * shared between calls.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;


namespace Dalrevo.Welnerex.AuthX.Internal
{
    public static class HmacUtility
    {
        /// <summary>
        /// Generates a cryptographic hash using HMAC-SHA256 over the composition of the given JWS header, payload and a shared secret key.
        /// The resulting signature must be identical to the given signature if the header and payload are trustworthy.
        /// </summary>
        public static bool TryAuthenticateHmacSha256AsJws(
            DalrevoHmacSha256Key hmacSha256Key,
            Base64UrlString header,
            Base64UrlString payload,
            Base64UrlString signature)
        {
            // The recomputed tag is always non-empty, but if the supplied signature decodes to
            // zero bytes, ByteArraysEqual throws instead of returning false.
            var signatureBytes = ComputeHmacSignatureForJwsAsBytes(hmacSha256Key, header, payload);
            var inputSignatureBytes = signature.Decode();
            return ByteArraysEqual(signatureBytes, inputSignatureBytes);
        }

        public static bool TryAuthenticateHmacSha256AsSnepToken(
            DalrevoHmacSha256Key hmacSha256Key,
            Base64UrlString payload,
            Base64UrlString signature)
        {
            var payloadBytes = payload.Decode();
            var computedSignatureBytes = ComputeHmacSignature(hmacSha256Key, payloadBytes);
            var inputSignatureBytes = signature.Decode();
            return ByteArraysEqual(computedSignatureBytes, inputSignatureBytes);
        }

        public static Base64UrlString ComputeHmacSignatureForJws(
            DalrevoHmacSha256Key hmacSha256Key,
            Base64UrlString header,
            Base64UrlString payload)
        {
            var signatureBytes = ComputeHmacSignatureForJwsAsBytes(hmacSha256Key, header, payload);
            var signature = Base64UrlString.Encode(signatureBytes);
            return signature;
        }

        private static byte[] ComputeHmacSignatureForJwsAsBytes(
            DalrevoHmacSha256Key hmacSha256Key,
            Base64UrlString header,
            Base64UrlString payload)
        {
            // The still-encoded text is signed, not decoded bytes, so re-encoding the same data
            // differently changes the tag; for example, header "abc" and payload "def" sign
            // "abc.def".
            var headerDotPayload = header.Value + "." + payload.Value;
            byte[] bytes = Encoding2.Utf8NoBom.GetBytes(headerDotPayload);
            return ComputeHmacSignature(hmacSha256Key, bytes);
        }

        public static Base64UrlString ComputeHmacSignatureForSnep(
            DalrevoHmacSha256Key hmacSha256Key,
            Base64UrlString payload)
        {
            // Unlike the JWS path, the payload is decoded first and only its raw bytes are hashed.
            var payloadBytes = payload.Decode();
            var signatureBytes = ComputeHmacSignature(hmacSha256Key, payloadBytes);
            var signature = Base64UrlString.Encode(signatureBytes);
            return signature;
        }

        private static byte[] ComputeHmacSignature(
            DalrevoHmacSha256Key hmacSha256Key,
            byte[] bytes)
        {
            var key = hmacSha256Key.GetBytes();
            // The key bytes are read per call, and the using block disposes the hasher after one
            // hash.
            using (var hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(bytes);
            }
        }

        public static bool ByteArraysEqual(byte[] x, byte[] y)
        {
            if (x == null)
                throw new ArgumentNullException(nameof(x));
            if (y == null)
                throw new ArgumentNullException(nameof(y));
            
            // Empty or identical-instance arrays are rejected with exceptions rather than
            // compared.
            if (x.Length == 0 || y.Length == 0)
                throw new ArgumentException("Neither array reference can be empty.");
            if (x == y)
                throw new ArgumentException("Both array references cannot point to the same array object instance.");

            if (x.Length != y.Length)
                return false;

            int diff = 0;
            for (int i = 0; i < x.Length; ++i) {
                // XOR differences are ORed across every byte, so the loop runs the full length;
                // for x={1,2} and y={1,3}, diff becomes 1 and the result is false.
                diff |= x[i] ^ y[i];
            }

            return diff == 0;
        }
    }
}

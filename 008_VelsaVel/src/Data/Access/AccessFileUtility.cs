/*
 * Reads the first 32 bytes of a file and classifies it as an Access database format from a fixed
 * signature and a version field. The public async method wraps a private worker so that I/O,
 * permission, security and argument failures all come back as InvalidOrUnknown. The worker opens
 * the file for shared read and hands the header to the classifier. The classifier checks the
 * header against the two signature tables and then maps the version value to an enum member.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.Access
{
    public static class AccessFileUtility
    {
        private static readonly IReadOnlyList<byte> _accessJetSignature = new byte[] {
            0x00, 0x01, 0x00, 0x00, // Magic Token
            0x53, 0x74, 0x61, 0x6E, 0x64, 0x61, 0x72, 0x64, 0x20, 0x4A, 0x65, 0x74, 0x20, 0x44, 0x42 // "Standard Jet DB"
        };

        private static readonly IReadOnlyList<byte> _accessAceSignature = new byte[] {
            0x00, 0x01, 0x00, 0x00, // Magic Token
            0x53, 0x74, 0x61, 0x6E, 0x64, 0x61, 0x72, 0x64, 0x20, 0x41, 0x43, 0x45, 0x20, 0x44, 0x42 // "Standard ACE DB"
        };

        /// <summary>
        /// Compares only the shared prefix of the header and the signature. For example, with the
        /// 32-byte header and a 19-byte signature, bytes 0 to 18 are checked and the remaining
        /// header bytes are ignored.
        /// </summary>
        private static Boolean AccessHeaderMatches(ArraySegment<Byte> header, IReadOnlyList<Byte> signature)
        {
            Byte[] bytes = header.Array;
            Int32 offset = header.Offset;

            Int32 len = Math.Min(header.Count, signature.Count);
            for (Int32 i = 0; i < len; i++)
            {
                // The segment offset is added because the segment may begin inside its backing
                // array rather than at index 0.
                if (bytes[offset + i] != signature[i]) return false;
            }

            return true;
        }

        /// <summary>
        /// A null file throws before the try block, so ArgumentNullException reaches the caller.
        /// OperationCanceledException is not in the catch list, so cancellation is still raised to
        /// the caller.
        /// </summary>
        public static async Task<AccessFormatVersion> DetermineAccessDatabaseFormatAndVersionAsync(FileInfo file, CancellationToken cancellationToken = default)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));

            try
            {
                return await DetermineAccessDatabaseFormatAndVersionImplAsync(file, cancellationToken).ConfigureAwait(false);
            }
            catch (IOException) { return AccessFormatVersion.InvalidOrUnknown; }
            catch (UnauthorizedAccessException) { return AccessFormatVersion.InvalidOrUnknown; }
            catch (SecurityException) { return AccessFormatVersion.InvalidOrUnknown; }
            catch (InvalidOperationException) { return AccessFormatVersion.InvalidOrUnknown; }
            catch (ArgumentException) { return AccessFormatVersion.InvalidOrUnknown; }
        }

        private static async Task<AccessFormatVersion> DetermineAccessDatabaseFormatAndVersionImplAsync(FileInfo file, CancellationToken cancellationToken)
        {
            // Refresh discards cached file metadata so that Exists reflects the disk at this
            // moment.
            file.Refresh();
            if (!file.Exists) return AccessFormatVersion.InvalidOrUnknown;

            // FileShare.ReadWrite lets the header be read while another process has the database
            // open for writing.
            using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, bufferSize: 0x20000, useAsync: true))
            {
                Byte[] header = new Byte[32];
                Int32 headerRead = await fs.ReadAsync(header, 0, header.Length, cancellationToken).ConfigureAwait(false);
                // Any result under 32 bytes, including an empty file, is rejected here. This check
                // also guarantees that bytes 20 to 23 exist for the version read that follows.
                if (headerRead < header.Length) return AccessFormatVersion.InvalidOrUnknown;

                return DetermineAccessFileVersionFromFileHeader(new ArraySegment<Byte>(header, 0, headerRead));
            }
        }

        private static AccessFormatVersion DetermineAccessFileVersionFromFileHeader(ArraySegment<Byte> header)
        {
            if (header.Array == null) throw new ArgumentException("ArraySegment<Byte>.Array is null.", nameof(header));

            // Reads four bytes at offset 20 in the platform's byte order. On a little-endian
            // machine, the bytes 01 00 00 00 give 1, which maps to Jet40 under the first
            // signature.
            UInt32 jetVersionInt = BitConverter.ToUInt32(header.Array, 20);
            if (AccessHeaderMatches(header, _accessJetSignature))
            {
                if (jetVersionInt == 0x00000000u) return AccessFormatVersion.Jet30;
                if (jetVersionInt == 0x00000001u) return AccessFormatVersion.Jet40;
                return AccessFormatVersion.JetUnknown;
            }
            else if (AccessHeaderMatches(header, _accessAceSignature))
            {
                // Version 2 must match all four bytes. Versions 3 to 5 are checked on the low byte
                // only, so a value of 0x00000104 still maps to Ace15.
                if (jetVersionInt == 0x00000002u) return AccessFormatVersion.Ace12;
                if ((jetVersionInt & 0x000000FFu) == 0x00000003u) return AccessFormatVersion.Ace14;
                if ((jetVersionInt & 0x000000FFu) == 0x00000004u) return AccessFormatVersion.Ace15;
                if ((jetVersionInt & 0x000000FFu) == 0x00000005u) return AccessFormatVersion.Ace16;
                return AccessFormatVersion.AceUnknown;
            }

            // Reached when neither signature matches the header.
            return AccessFormatVersion.InvalidOrUnknown;
        }
    }
}

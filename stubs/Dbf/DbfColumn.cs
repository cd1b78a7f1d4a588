// Part of the replacement for the Dbf library (dBase file reader): one field descriptor of a dBase table and
// how its bytes in a record become a value.
using System.Globalization;
using System.IO;
using System.Text;

namespace Dbf.Dbf
{
    public sealed class DbfColumn
    {
        internal DbfColumn(string name, char type, int offset, int length, int decimalCount)
        {
            this.Name = name;
            this.Type = type;
            this.Offset = offset;
            this.Length = length;
            this.DecimalCount = decimalCount;
        }

        public string Name { get; }

        /// <summary>The dBase type letter: C character, N and F numeric, D date, L logical; others are not read.</summary>
        public char Type { get; }

        /// <summary>Where the field starts in a record, counting the deleted flag as byte 0.</summary>
        public int Offset { get; }

        public int Length { get; }

        public int DecimalCount { get; }

        public Type ClrType => this.Type switch
        {
            'C' => typeof(string),
            'N' or 'F' => typeof(decimal),
            'D' => typeof(DateTime),
            'L' => typeof(bool),
            _ => typeof(object),
        };

        /// <summary>
        /// The field's value in the record, or DBNull where the field is blank (dBase has no other null): character
        /// text loses its trailing blanks, numbers and dates are read as written.
        /// </summary>
        internal object Read(byte[] record, Encoding encoding)
        {
            if (this.Type == 'C')
            {
                string text = encoding.GetString(record, this.Offset, this.Length).TrimEnd(' ', '\0');
                return text.Length == 0 ? DBNull.Value : text;
            }

            string raw = Encoding.ASCII.GetString(record, this.Offset, this.Length).Trim(' ', '\0');
            switch (this.Type)
            {
                case 'N':
                case 'F':
                    if (raw.Length == 0) return DBNull.Value;
                    return decimal.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);

                case 'D':
                    if (raw.Length == 0 || raw == "00000000") return DBNull.Value;
                    return DateTime.ParseExact(raw, "yyyyMMdd", CultureInfo.InvariantCulture);

                case 'L':
                    switch (raw.Length == 0 ? '?' : char.ToUpperInvariant(raw[0]))
                    {
                        case 'T': case 'Y': return true;
                        case 'F': case 'N': return false;
                        default: return DBNull.Value;
                    }

                default:
                    throw new NotSupportedException("Column " + this.Name + " has dBase type '" + this.Type + "', which this reader does not read.");
            }
        }

        /// <summary>Reads one 32-byte field descriptor; the field starts at <paramref name="offset"/> in a record.</summary>
        internal static DbfColumn Parse(byte[] descriptor, int offset)
        {
            int nameLength = Array.IndexOf(descriptor, (byte)0, 0, 11);
            string name = Encoding.ASCII.GetString(descriptor, 0, nameLength < 0 ? 11 : nameLength).Trim();
            char type = char.ToUpperInvariant((char)descriptor[11]);
            int length = descriptor[16];
            int decimalCount = descriptor[17];

            // Clipper and FoxPro keep character fields longer than 255 bytes with the high byte in the decimal count.
            if (type == 'C')
            {
                length += decimalCount << 8;
                decimalCount = 0;
            }

            if (name.Length == 0 || length == 0)
            {
                throw new InvalidDataException("Invalid dBase field descriptor '" + name + "'.");
            }

            return new DbfColumn(name, type, offset, length, decimalCount);
        }
    }
}

// Part of the replacement for the Dbf library (dBase file reader): the header of a dBase III/IV table, with
// its record count and layout, field descriptors and code page mark.
using System.IO;

namespace Dbf.Dbf
{
    public sealed class DbfHeader
    {
        // dBase language driver marks (header byte 29) and the Windows code pages they stand for.
        private static readonly Dictionary<byte, int> codePagesByLanguageDriver = new Dictionary<byte, int>
        {
            [0x01] = 437, [0x02] = 850, [0x03] = 1252, [0x04] = 10000, [0x57] = 1252, [0x58] = 1252, [0x59] = 1252,
            [0x64] = 852, [0x65] = 866, [0x66] = 865, [0x67] = 861, [0x6A] = 737, [0x6B] = 857, [0x78] = 950,
            [0x79] = 949, [0x7A] = 936, [0x7B] = 932, [0x7C] = 874, [0x7D] = 1255, [0x7E] = 1256, [0xC8] = 1250,
            [0xC9] = 1251, [0xCA] = 1254, [0xCB] = 1253,
        };

        private DbfHeader(byte version, long recordCount, int headerLength, int recordLength, byte languageDriver, IReadOnlyList<DbfColumn> columns)
        {
            this.Version = version;
            this.RecordCount = recordCount;
            this.HeaderLength = headerLength;
            this.RecordLength = recordLength;
            this.LanguageDriver = languageDriver;
            this.Columns = columns;
        }

        public byte Version { get; }

        /// <summary>Records in the file, the deleted ones included.</summary>
        public long RecordCount { get; }

        /// <summary>Where the first record starts.</summary>
        public int HeaderLength { get; }

        /// <summary>Bytes per record, the deleted flag included.</summary>
        public int RecordLength { get; }

        public byte LanguageDriver { get; }

        public IReadOnlyList<DbfColumn> Columns { get; }

        /// <summary>The code page the language driver mark names, or null where the file names none this reader knows.</summary>
        public int? CodePage => codePagesByLanguageDriver.TryGetValue(this.LanguageDriver, out int codePage) ? codePage : null;

        /// <summary>Reads the header from the start of <paramref name="stream"/>.</summary>
        /// <exception cref="InvalidDataException">The stream does not hold a dBase table.</exception>
        public static DbfHeader Read(Stream stream)
        {
            byte[] fixedPart = ReadBlock(stream, 32);
            long recordCount = (uint)(fixedPart[4] | (fixedPart[5] << 8) | (fixedPart[6] << 16) | (fixedPart[7] << 24));
            int headerLength = fixedPart[8] | (fixedPart[9] << 8);
            int recordLength = fixedPart[10] | (fixedPart[11] << 8);

            List<DbfColumn> columns = new List<DbfColumn>();
            int offset = 1;
            for (int position = 32; position + 32 < headerLength; position += 32)
            {
                int first = stream.ReadByte();
                if (first == 0x0D) break;
                if (first < 0) throw new InvalidDataException("The dBase header ends before its field descriptors do.");

                byte[] descriptor = new byte[32];
                descriptor[0] = (byte)first;
                Array.Copy(ReadBlock(stream, 31), 0, descriptor, 1, 31);
                DbfColumn column = DbfColumn.Parse(descriptor, offset);
                columns.Add(column);
                offset += column.Length;
            }

            if (columns.Count == 0 || offset > recordLength)
            {
                throw new InvalidDataException("Not a dBase table: its header lengths do not match its field descriptors.");
            }

            return new DbfHeader(fixedPart[0], recordCount, headerLength, recordLength, fixedPart[29], columns);
        }

        private static byte[] ReadBlock(Stream stream, int count)
        {
            byte[] block = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(block, read, count - read);
                if (n == 0) throw new InvalidDataException("The dBase header is cut short.");
                read += n;
            }

            return block;
        }
    }
}

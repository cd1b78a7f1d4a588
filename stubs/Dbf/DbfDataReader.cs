// Replacement for the Dbf library's DbfDataReader: reads the live records of one dBase III/IV table (.dbf
// file) front to back as a data reader. Character, numeric, float, date and logical fields are read; a blank
// field reads as DBNull, and GetString gives null for it.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using Dbf.Dbf;

namespace Dbf
{
    public sealed class DbfDataReader : DbDataReader
    {
        private readonly FileStream stream;
        private readonly DbfHeader header;
        private readonly Encoding encoding;
        private readonly byte[] record;
        private long recordsRead;
        private bool onRecord;
        private bool closed;

        /// <summary>Opens the table at <paramref name="path"/> for reading, sharing it with programs that write it.</summary>
        /// <param name="encoding">How character fields are decoded; null takes the code page that the file's language
        /// driver mark names.</param>
        /// <exception cref="NotSupportedException">No encoding is given and the file names no code page this reader knows
        /// (as Clipper's files do); give one, for example code page 1252.</exception>
        /// <exception cref="InvalidDataException">The file is no dBase table.</exception>
        public DbfDataReader(string path, Encoding? encoding = null)
        {
            this.stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            try
            {
                this.header = DbfHeader.Read(this.stream);
                int? codePage = this.header.CodePage;
                if (encoding is null && codePage is null)
                {
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture,
                        "The dBase table {0} has code page mark 0x{1:X2}, which names no known code page; give an encoding to read it.",
                        path, this.header.LanguageDriver));
                }

                this.encoding = encoding ?? Encoding.GetEncoding(codePage!.Value);
                this.record = new byte[this.header.RecordLength];
                this.stream.Position = this.header.HeaderLength;
            }
            catch
            {
                this.stream.Dispose();
                throw;
            }
        }

        public override int Depth => 0;

        public override int FieldCount => this.header.Columns.Count;

        public override bool HasRows => this.header.RecordCount > 0;

        public override bool IsClosed => this.closed;

        public override int RecordsAffected => -1;

        public override object this[int ordinal] => this.GetValue(ordinal);

        public override object this[string name] => this.GetValue(this.GetOrdinal(name));

        /// <summary>Moves to the next record that is not marked deleted.</summary>
        public override bool Read()
        {
            if (this.IsClosed) throw new InvalidOperationException("The reader is closed.");

            this.onRecord = false;
            while (this.recordsRead < this.header.RecordCount)
            {
                int read = 0;
                while (read < this.record.Length)
                {
                    int n = this.stream.Read(this.record, read, this.record.Length - read);
                    if (n == 0) break;
                    read += n;
                }

                // The file may end early with its end-of-file mark (0x1A); anything else cut short is damage.
                if (read == 0 || this.record[0] == 0x1A) return false;
                if (read < this.record.Length) throw new InvalidDataException("The dBase table ends inside a record.");

                this.recordsRead++;
                if (this.record[0] != (byte)'*')
                {
                    this.onRecord = true;
                    return true;
                }
            }

            return false;
        }

        public override bool NextResult() => false;

        public override object GetValue(int ordinal)
        {
            if (!this.onRecord) throw new InvalidOperationException("There is no current record; call Read first.");

            return this.header.Columns[ordinal].Read(this.record, this.encoding);
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, this.FieldCount);
            for (int i = 0; i < count; i++) values[i] = this.GetValue(i);
            return count;
        }

        public override bool IsDBNull(int ordinal) => this.GetValue(ordinal) is DBNull;

        /// <summary>The text of a character field, or null where it is blank.</summary>
        public override string GetString(int ordinal)
        {
            object value = this.GetValue(ordinal);
            return value is DBNull ? null! : (string)value;
        }

        public override bool GetBoolean(int ordinal) => (bool)this.GetValue(ordinal);

        public override DateTime GetDateTime(int ordinal) => (DateTime)this.GetValue(ordinal);

        public override decimal GetDecimal(int ordinal) => (decimal)this.GetValue(ordinal);

        public override double GetDouble(int ordinal) => Convert.ToDouble(this.GetValue(ordinal), CultureInfo.InvariantCulture);

        public override float GetFloat(int ordinal) => Convert.ToSingle(this.GetValue(ordinal), CultureInfo.InvariantCulture);

        public override byte GetByte(int ordinal) => Convert.ToByte(this.GetValue(ordinal), CultureInfo.InvariantCulture);

        public override short GetInt16(int ordinal) => Convert.ToInt16(this.GetValue(ordinal), CultureInfo.InvariantCulture);

        public override int GetInt32(int ordinal) => Convert.ToInt32(this.GetValue(ordinal), CultureInfo.InvariantCulture);

        public override long GetInt64(int ordinal) => Convert.ToInt64(this.GetValue(ordinal), CultureInfo.InvariantCulture);

        public override char GetChar(int ordinal) => Convert.ToChar(this.GetValue(ordinal), CultureInfo.InvariantCulture);

        public override long GetBytes(int ordinal, long dataOffset, byte[]? buffer, int bufferOffset, int length) => throw new NotSupportedException();

        public override long GetChars(int ordinal, long dataOffset, char[]? buffer, int bufferOffset, int length) => throw new NotSupportedException();

        public override Guid GetGuid(int ordinal) => throw new NotSupportedException();

        public override string GetName(int ordinal) => this.header.Columns[ordinal].Name;

        public override string GetDataTypeName(int ordinal) => this.header.Columns[ordinal].Type.ToString();

        public override Type GetFieldType(int ordinal) => this.header.Columns[ordinal].ClrType;

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < this.header.Columns.Count; i++)
            {
                if (string.Equals(this.header.Columns[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
            }

            throw new IndexOutOfRangeException("The dBase table has no column " + name + ".");
        }

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override void Close()
        {
            this.stream.Dispose();
            this.closed = true;
            this.onRecord = false;
        }
    }
}

// Part of the stand-ins for the Advantage and ElevateDB ADO.NET providers (stubs/Advantage.Data.Provider,
// stubs/Elevate.ElevateDB.Data), which link this file: the list of parameters their commands hold.
using System.Collections;
using System.Data.Common;

namespace Stubs.Common
{
    internal sealed class ParameterList<TParameter> : DbParameterCollection
        where TParameter : DbParameter
    {
        private readonly List<TParameter> items = new List<TParameter>();

        public override int Count => this.items.Count;

        public override object SyncRoot => ((ICollection)this.items).SyncRoot;

        public override int Add(object value)
        {
            this.items.Add((TParameter)value);
            return this.items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values) this.Add(value);
        }

        public override void Clear() => this.items.Clear();

        public override bool Contains(object value) => value is TParameter p && this.items.Contains(p);

        public override bool Contains(string value) => this.IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)this.items).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => this.items.GetEnumerator();

        public override int IndexOf(object value) => value is TParameter p ? this.items.IndexOf(p) : -1;

        public override int IndexOf(string parameterName) =>
            this.items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));

        public override void Insert(int index, object value) => this.items.Insert(index, (TParameter)value);

        public override void Remove(object value) => this.items.Remove((TParameter)value);

        public override void RemoveAt(int index) => this.items.RemoveAt(index);

        public override void RemoveAt(string parameterName) => this.items.RemoveAt(this.IndexOfExisting(parameterName));

        protected override DbParameter GetParameter(int index) => this.items[index];

        protected override DbParameter GetParameter(string parameterName) => this.items[this.IndexOfExisting(parameterName)];

        protected override void SetParameter(int index, DbParameter value) => this.items[index] = (TParameter)value;

        protected override void SetParameter(string parameterName, DbParameter value) =>
            this.items[this.IndexOfExisting(parameterName)] = (TParameter)value;

        private int IndexOfExisting(string parameterName)
        {
            int index = this.IndexOf(parameterName);
            if (index < 0) throw new IndexOutOfRangeException("No parameter named '" + parameterName + "'.");
            return index;
        }
    }
}

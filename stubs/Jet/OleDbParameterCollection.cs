// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: the parameters of an
// OleDbCommand, in the order of the statement's '?' marks.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        private List<OleDbParameter> lstParameters = new List<OleDbParameter>();

        internal OleDbParameterCollection()
        {
        }

        public new OleDbParameter this[int index]
        {
            get { return lstParameters[index]; }
            set { lstParameters[index] = value; }
        }

        public new OleDbParameter this[string name]
        {
            // A name that is not present makes IndexOf give -1, and the list then throws
            // ArgumentOutOfRangeException. The real collection throws IndexOutOfRangeException.
            get { return lstParameters[IndexOf(name)]; }
            set { lstParameters[IndexOf(name)] = value; }
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            lstParameters.Add(value);
            return value;
        }

        public OleDbParameter Add(string name, OleDbType type)
        {
            return Add(new OleDbParameter(name, type));
        }

        public OleDbParameter Add(string name, OleDbType type, int size)
        {
            return Add(new OleDbParameter(name, type, size));
        }

        public OleDbParameter AddWithValue(string name, object value)
        {
            return Add(new OleDbParameter(name, value));
        }

        public override int Add(object value)
        {
            // A null is added here, and so is a parameter already held by another collection; the
            // real collection throws ArgumentNullException and ArgumentException for these.
            lstParameters.Add((OleDbParameter)value);
            return lstParameters.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object o in values)
                Add(o);
        }

        public override void Clear()
        {
            lstParameters.Clear();
        }

        public override bool Contains(object value)
        {
            return lstParameters.Contains(value as OleDbParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)lstParameters).CopyTo(array, index);
        }

        public override int Count
        {
            get { return lstParameters.Count; }
        }

        public override IEnumerator GetEnumerator()
        {
            return lstParameters.GetEnumerator();
        }

        protected override DbParameter GetParameter(int index)
        {
            return lstParameters[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return lstParameters[IndexOf(parameterName)];
        }

        public override int IndexOf(object value)
        {
            return lstParameters.IndexOf(value as OleDbParameter);
        }

        public override int IndexOf(string parameterName)
        {
            for (int i = 0; i < lstParameters.Count; i++)
                if (string.Compare(lstParameters[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            return -1;
        }

        public override void Insert(int index, object value)
        {
            lstParameters.Insert(index, (OleDbParameter)value);
        }

        public override bool IsFixedSize
        {
            get { return false; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool IsSynchronized
        {
            get { return false; }
        }

        public override void Remove(object value)
        {
            lstParameters.Remove(value as OleDbParameter);
        }

        public override void RemoveAt(int index)
        {
            lstParameters.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            lstParameters.RemoveAt(IndexOf(parameterName));
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            lstParameters[index] = (OleDbParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            lstParameters[IndexOf(parameterName)] = (OleDbParameter)value;
        }

        public override object SyncRoot
        {
            get { return ((ICollection)lstParameters).SyncRoot; }
        }
    }
}

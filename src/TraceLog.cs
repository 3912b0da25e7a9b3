/*
 * Keeps per-action trace settings and writes them out as trace text. TraceList holds TraceLog
 * records keyed by ActionID, and each TraceLog holds performers keyed by their PageID and
 * ControlID pair. Both classes grow and shrink plain arrays by copying into a new array one slot
 * larger or smaller, and they use null for an empty collection. A TraceList is serialized as a
 * whole into a byte array and rebuilt from it, so both classes write custom serialization entries
 * whose keys must match their protected constructors. WriteLog on the list picks the record for
 * one action, and that record prints each performer's current property values.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace EP
{
    // record trace logs of performers, one log per control action
    [Serializable]
    public class TraceList: System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Null stands for an empty list, so every access goes through Count, which treats null as
        /// zero.
        /// </summary>
        protected TraceLog[] records = null;

        public TraceList()
        {
        }

        public int Count
        {
            get
            {
                if (records == null)
                    return 0;
                else
                    return records.Length;
            }
        }

        /// <summary>
        /// An index outside the range returns null instead of throwing.
        /// </summary>
        public TraceLog this[int index]
        {
            get
            {
                if (index >= 0 && index < Count)
                    return records[index];
                else
                    return null;
            }
        }

        /// <summary>
        /// Only the first record with a matching ActionID is removed. For example, with n=3 and a
        /// match at i=1, v[0]=records[0] and v[1]=records[2].
        /// </summary>
        public void Delete(int id)
        {
            int i, n = Count;
            for (i = 0; i < n; i++)
            {
                if (records[i].ActionID == id)
                {
                    // Removing the only record resets the array to null rather than leaving an
                    // empty array.
                    if (n == 1)
                        records = null;
                    else
                    {
                        TraceLog[] v = new TraceLog[n - 1];
                        int k;
                        for (k = 0; k < n; k++)
                            if (k < i)
                                v[k] = records[k];
                            else if (k > i)
                                v[k - 1] = records[k];
                        records = v;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true only when a new record is appended; a null argument returns false and
        /// changes nothing.
        /// </summary>
        public bool Add(TraceLog v)
        {
            if (v != null)
            {
                int i;
                if (records == null)
                {
                    i = 0;
                    records = new TraceLog[1];
                }
                else
                {
                    i = records.Length;
                    TraceLog[] vv = new TraceLog[i + 1];
                    for (int k = 0; k < i; k++)
                        if (records[k].ActionID == v.ActionID)
                        {
                            // A record with the same ActionID is replaced where it stands and
                            // false is returned, so the list keeps at most one record per action.
                            // The enlarged copy is discarded.
                            records[k] = v;
                            return false;
                        }
                        else
                            vv[k] = records[k];
                    records = vv;
                }
                records[i] = v;
                return true;
            }
            else
                return false;
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            int i, n = Count;
            // Entries are "n" for the count and "v0", "v1", … for the records, in order; the
            // deserializing constructor reads exactly these keys.
            info.AddValue("n", n);
            for (i = 0; i < n; i++)
                info.AddValue("v" + i.ToString(), records[i], typeof(TraceLog));
        }

        protected TraceList(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            int i, n = info.GetInt32("n");
            // A stored count of zero leaves records null, which keeps the empty case the same as a
            // new list.
            if (n > 0)
            {
                records = new TraceLog[n];
                for (i = 0; i < n; i++)
                    records[i] = (TraceLog)info.GetValue("v" + i.ToString(), typeof(TraceLog));
            }
        }

        // copy to memory
        public byte[] CopyToMem()
        {
            System.Runtime.Serialization.IFormatter f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream m = new System.IO.MemoryStream();
            f.Serialize(m, this);
            m.Close();
            // MemoryStream.ToArray still returns the contents after Close, so the order of these
            // two calls is harmless.
            byte[] d = m.ToArray();
            return d;
        }

        // get from memory
        public static TraceList GetFromMem(byte[] bs)
        {
            TraceList o = null;
            if (bs != null)
            {
                System.IO.MemoryStream m = new System.IO.MemoryStream(bs);
                System.Runtime.Serialization.IFormatter f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                o = (TraceList)f.Deserialize(m);
                m.Close();
            }
            return o;
        }


        /// <summary>
        /// Writes only the first record whose ActionID equals nActID; if none matches, nothing is
        /// written.
        /// </summary>
        public void WriteLog(int nActID, string sIndent)
        {
            TraceLog log;
            int i, n = Count;
            for (i = 0; i < n; i++)
            {
                log = this[i];
                if (log != null && log.ActionID == nActID)
                {
                    log.WriteLog(sIndent);
                    break;
                }
            }
        }
    }

    [Serializable]
    public class TraceLog: System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// ActionID is the key TraceList uses to find, replace and delete this record.
        /// </summary>
        public int ActionID = 0;
        /// <summary>
        /// When false, WriteLog writes nothing, but the performers are still kept and serialized.
        /// </summary>
        public bool Enabled = true;
        protected EPControl.clsPerformer[] LogObjects = null;

        public TraceLog()
        {
        }

        public int Count
        {
            get
            {
                if (LogObjects == null)
                    return 0;
                else
                    return LogObjects.Length;
            }
        }

        public EPControl.clsPerformer this[int index]
        {
            get
            {
                if (index >= 0 && index < Count)
                    return LogObjects[index];
                else
                    return null;
            }
        }

        /// <summary>
        /// Matches on both PageID and ControlID, not on the object reference, and removes only the
        /// first match; the last removal resets the array to null.
        /// </summary>
        public void Delete(EPControl.clsPerformer v)
        {
            int i, n = Count;
            for (i = 0; i < n; i++)
            {
                if (LogObjects[i].ControlID == v.ControlID && LogObjects[i].PageID == v.PageID)
                {
                    if (n == 1)
                        LogObjects = null;
                    else
                    {
                        EPControl.clsPerformer[] os = new EPControl.clsPerformer[n - 1];
                        int k;
                        for (k = 0; k < n; k++)
                            if (k < i)
                                os[k] = LogObjects[k];
                            else if (k > i)
                                os[k - 1] = LogObjects[k];
                        LogObjects = os;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike TraceList.Add, a duplicate PageID and ControlID pair is rejected and the existing
        /// performer is kept, returning false.
        /// </summary>
        public bool Add(EPControl.clsPerformer v)
        {
            if (v != null)
            {
                int i;
                if (LogObjects == null)
                {
                    i = 0;
                    LogObjects = new EPControl.clsPerformer[1];
                }
                else
                {
                    i = LogObjects.Length;
                    EPControl.clsPerformer[] os = new EPControl.clsPerformer[i + 1];
                    for (int k = 0; k < i; k++)
                        if (LogObjects[k].ControlID == v.ControlID && LogObjects[k].PageID == v.PageID)
                            return false;
                        else
                            os[k] = LogObjects[k];
                    LogObjects = os;
                }
                LogObjects[i] = v;
                return true;
            }
            else
                return false;
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The keys "id", "en", "c" and "v0", "v1", … must stay in step with the deserializing
            // constructor below.
            info.AddValue("id", ActionID);
            info.AddValue("en", Enabled);
            int i, n = Count;
            info.AddValue("c", n);
            for (i = 0; i < n; i++)
                info.AddValue("v" + i.ToString(), LogObjects[i], typeof(EPControl.clsPerformer));
        }

        protected TraceLog(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            ActionID = info.GetInt32("id");
            Enabled = info.GetBoolean("en");
            int i, n = info.GetInt32("c");
            if (n > 0)
            {
                LogObjects = new EPControl.clsPerformer[n];
                for (i = 0; i < n; i++)
                    LogObjects[i] = (EPControl.clsPerformer)info.GetValue("v" + i.ToString(), typeof(EPControl.clsPerformer));
            }
        }

        /// <summary>
        /// Writes lines without timestamps, each prefixed with sIndent. Nothing is written when the
        /// record is disabled or has no performers.
        /// </summary>
        public void WriteLog(string sIndent)
        {
            if (!Enabled)
                return;
            int i, n = Count, j, m;
            if (n > 0)
            {
                EPControl.IPerformer o;
                EPControl.clsPerformer p;
                string s;
                frmMain.objApp.WriteTraceNoTime(sIndent + "===Start Performer Trace===");
                for (i = 0; i < n; i++)
                {
                    // The heading is "Performer i:". A null slot adds "null". A performer with no
                    // current owner adds PageID-ControlID, for example "Performer 0:3-12:null".
                    // Otherwise the heading stands alone.
                    s = "Performer " + i.ToString() + ":";
                    p = this[i];
                    if (p == null)
                    {
                        s += "null";
                        o = null;
                    }
                    else
                    {
                        o = p.OwnerCurrent;
                        if (o == null)
                            s += p.PageID.ToString() + "-" + p.ControlID.ToString() + ":null";
                    }
                    frmMain.objApp.WriteTraceNoTime(sIndent + s);
                    if (o != null)
                    {
                        m = o.Count;
                        // When the owner exists, its InstanceName line is followed by one
                        // "name:value" line per property, in index order from 0 to o.Count-1.
                        frmMain.objApp.WriteTraceNoTime(sIndent + o.InstanceName);
                        for (j = 0; j < m; j++)
                        {
                            s = o.GetPropertyName(j);
                            s += ":";
                            // Each value comes from the property's core value and is turned into
                            // text by clsProperty.ToString.
                            s += EPControl.clsProperty.ToString(o[j].objProperty.getCoreValue());
                            frmMain.objApp.WriteTraceNoTime(sIndent + s);
                        }
                    }
                }
                // The closing line is written only when the opening line was, so the two always
                // come in pairs.
                frmMain.objApp.WriteTraceNoTime(sIndent + "===End Performer Trace===");
            }
        }
    }
}

/*
 * Keeps two lists of PropertyDesignValue default-property entries, one for the whole domain and
 * one for the current application, and moves each between memory and a binary "Data" registry
 * value through the inherited registry helpers. ForApp chooses which list and which key are used
 * by the list property, ValueCount, GetValueType, AddType, LoadData and SaveData, so set it before
 * those calls. GetDefaults reads both lists whatever ForApp holds, checking the application list
 * first. It therefore only sees lists that were loaded or filled earlier while ForApp held each
 * value.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WindowsUtility;
using EPControl;

namespace EP
{
    /// <summary>
    /// for performer property defaults
    /// for the domian
    ///  - registry 
    ///    HKEY_CURRENT_USER\Software\Lorvaza\EP\DefaultProperties
    ///  - value
    ///    name
    ///      Data
    ///     type
    ///      REG_BINARY
    ///  - value
    ///       contents
    ///         list of IProperties objects
    /// for the application
    ///  - registry 
    ///    HKEY_CURRENT_USER\Software\Lorvaza\EP\{application}\DefaultProperties
    ///  - value
    ///    name
    ///      Data
    ///     type
    ///      REG_BINARY
    ///  - value
    ///       contents
    ///         list of IProperties objects
    /// </summary>
    public class PerformerDefaults : WindowsUtility.WinUtilEP, EPControl.IDefaultsProvider
    {
        /// <summary>
        /// Name of the registry value that holds the serialized list under whichever key is
        /// current.
        /// </summary>
        const string ITEM_Data = "Data";
        /// <summary>
        /// Domain-wide list. It is null until it is loaded or first added to, and null again after
        /// LoadData finds no readable data.
        /// </summary>
        ArrayList DefaultProperties = null;
        /// <summary>
        /// Application list, kept apart from the domain list so GetDefaults can prefer its entries.
        /// </summary>
        ArrayList DefaultPropertiesApp = null;

        bool bForApp = false;
        public PerformerDefaults()
            : base("DefaultProperties")
        {
        }
        /// <summary>
        /// Routes reads and writes to one of the two lists by bForApp, so when AddType creates a
        /// new ArrayList it fills only the list of the current mode.
        /// </summary>
        public ArrayList list
        {
            get
            {
                if (bForApp)
                {
                    return DefaultPropertiesApp;
                }
                else
                {
                    return DefaultProperties;
                }
            }
            set
            {
                if (bForApp)
                {
                    DefaultPropertiesApp = value;
                }
                else
                {
                    DefaultProperties = value;
                }
            }
        }
        public bool ForApp
        {
            get
            {
                return bForApp;
            }
            // Besides the flag, switches sKey between the application path built from
            // clsAppReg.sPrjFile and the same "DefaultProperties" name the constructor passes to
            // the base class.
            set
            {
                bForApp = value;
                if (bForApp)
                { sKey = clsAppReg.sPrjFile + "\\DefaultProperties"; }
                else
                { sKey = "DefaultProperties"; }
            }
        }
        #region IDefaultsProvider Members

        public int ValueCount
        {
            get
            {
                // A list that was never loaded or created counts as empty rather than throwing.
                if (list == null)
                {
                    return 0;
                }
                else
                {
                    return list.Count;
                }
            }
        }

        public PropertyDesignValue GetValueType(int i)
        {
            if (list != null)
            {
                // Out-of-range indexes, including negatives, give null instead of an exception.
                // The cast assumes every item is a PropertyDesignValue.
                if (i >= 0 && i < list.Count)
                {
                    return (PropertyDesignValue)list[i];
                }
            }
            return null;
        }

        public PropertyDesignValue GetValueType(IProperties p)
        {
            if (list != null)
            {
                // Matching uses the exact runtime type of p against each entry's Properties
                // object, so a subclass does not match its base type's entry. p is only
                // dereferenced when a list exists, and items that are not PropertyDesignValue are
                // skipped by the as cast.
                Type tp = p.GetType();
                int n = list.Count;
                for (int i = 0; i < n; i++)
                {
                    PropertyDesignValue pv = list[i] as PropertyDesignValue;
                    if (pv != null)
                    {
                        if (tp.Equals(pv.Properties.GetType()))
                        {
                            return pv;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Appends without checking for an entry of the same type. Calling it twice with the same
        /// type leaves two entries, and GetValueType then returns the earlier one.
        /// </summary>
        public void AddType(PropertyDesignValue v)
        {
            if (list == null)
            {
                list = new ArrayList();
            }
            list.Add(v);
        }
        /// <summary>
        /// Unlike the overload above, returns the existing entry when the current list already
        /// holds one for p's exact type. Only otherwise does it wrap p in a new PropertyDesignValue
        /// and append it.
        /// </summary>
        public PropertyDesignValue AddType(IProperties p)
        {
            PropertyDesignValue pv = GetValueType(p);
            if (pv == null)
            {
                pv = new PropertyDesignValue(p);
                if (list == null)
                {
                    list = new ArrayList();
                }
                list.Add(pv);
            }
            return pv;
        }
        public void LoadData()
        {
            // The current list is cleared first, so a missing value or a failed deserialization
            // leaves it null and ValueCount reads 0 instead of keeping stale entries.
            if (bForApp)
            {
                DefaultPropertiesApp = null;
            }
            else
            {
                DefaultProperties = null;
            }
            byte[] bs = GetRegValueBytes(ITEM_Data);
            if (bs != null)
            {
                // Any deserialization error, including data that is not an ArrayList, is swallowed
                // and the list stays null.
                try
                {
                    MemoryStream ms = new MemoryStream(bs);
                    System.Runtime.Serialization.IFormatter f = new BinaryFormatter();
                    if (bForApp)
                    {
                        DefaultPropertiesApp = (ArrayList)f.Deserialize(ms);
                    }
                    else
                    {
                        DefaultProperties = (ArrayList)f.Deserialize(ms);
                    }
                }
                catch
                {
                }
            }
        }

        public void SaveData()
        {
            bool hasValue = false;
            byte[] bs = null;
            if (bForApp)
            {
                hasValue = DefaultPropertiesApp != null;
            }
            else
            {
                hasValue = DefaultProperties != null;
            }
            // A null list writes nothing, so the value already stored in the registry is kept
            // rather than cleared.
            if (hasValue)
            {
                try
                {
                    System.Runtime.Serialization.IFormatter f = new BinaryFormatter();
                    MemoryStream ms = new MemoryStream();
                    if (bForApp)
                    {
                        f.Serialize(ms, DefaultPropertiesApp);
                    }
                    else
                    {
                        f.Serialize(ms, DefaultProperties);
                    }
                    // MemoryStream.ToArray still returns the written bytes after Close, so closing
                    // first loses nothing.
                    ms.Close();
                    bs = ms.ToArray();
                }
                catch (Exception)
                {
                    // A serialization failure also skips the write, leaving the stored value
                    // untouched.
                    hasValue = false;
                }
            }
            if (hasValue)
            {
                SetRegValue(ITEM_Data, bs);
            }
        }

        public PropertyDesignValue GetDefaults(Type tp)
        {
            // The application list is searched first, so when both lists hold an entry for the
            // same type the application one is returned. A type found only in the domain list
            // falls through to the second loop.
            if (DefaultPropertiesApp != null)
            {
                int count = DefaultPropertiesApp.Count;
                for (int i = 0; i < count; i++)
                {
                    PropertyDesignValue pv = DefaultPropertiesApp[i] as PropertyDesignValue;
                    if (pv != null)
                    {
                        if (tp.Equals(pv.Properties.GetType()))
                        {
                            return pv;
                        }
                    }
                }
            }
            if (DefaultProperties != null)
            {
                int count = DefaultProperties.Count;
                for (int i = 0; i < count; i++)
                {
                    PropertyDesignValue pv = DefaultProperties[i] as PropertyDesignValue;
                    if (pv != null)
                    {
                        if (tp.Equals(pv.Properties.GetType()))
                        {
                            return pv;
                        }
                    }
                }
            }
            // Null when neither list has been loaded or neither holds an entry of exactly type tp.
            return null;
        }

        #endregion
    }
}

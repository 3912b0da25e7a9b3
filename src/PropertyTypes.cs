/*
 * Maps the runtime type of a property's core value to the clsPropertyDesc that handles such
 * values. Font always gets a fresh clsPropFontDesc instead of a table entry.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using EPControl;

namespace EP
{
    /// <summary>
    /// value type -->[clsPropertyDesc]
    /// </summary>
    public class PropertyTypes
    {
        protected Hashtable propType = new Hashtable();
        public PropertyTypes()
        {
        }
        public void AddPropType(clsPropertyDesc pdc)
        {
            object obj = pdc.objProperty.getCoreValue();
            if (obj != null)
            {
                Type vt = obj.GetType();
                object t = propType[vt];
                // Only the first descriptor registered for a value type is kept. Later ones for
                // the same type, and ones whose core value is null, are ignored.
                if (t == null)
                {
                    propType.Add(vt, pdc);
                }
            }
        }
        public clsPropertyDesc GetPropType(Type tp)
        {
            if (tp.Equals(typeof(System.Drawing.Font)))
            {
                return new clsPropFontDesc();
            }
            // Hashtable returns null for a type that was never registered.
            return (clsPropertyDesc)propType[tp];
        }
    }
}

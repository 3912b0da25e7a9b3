/*
 * Keeps a most-recent-first history of performer properties, each paired with the text to show for
 * it. AddProperty puts the new entry at the front and drops the older entry for the same page,
 * performer and property, so each property appears once.
 */
using System.Collections;
using WindowsUtility;
using EPControl;

namespace EP
{
    public class PropertyCache
    {
        public string Display;
        public clsPerformerProp Property;
        public PropertyCache(clsPerformerProp p, string text)
        {
            Property = p;
            Display = text;
        }
        /// <summary>
        /// Lets list controls show the display text.
        /// </summary>
        public override string ToString()
        {
            return Display;
        }
    }
    public class PropertyCacheList : ArrayList
    {
        public PropertyCacheList()
            : base()
        {
        }
        public void AddProperty(clsPerformerProp prop, string text)
        {
            this.Insert(0, new PropertyCache(prop, text));
            // Scanning starts at index 1 so the new entry is skipped, and only the first older
            // match is removed. For example, [A, B] plus a new A gives [A', A, B] and then [A',
            // B].
            for (int i = 1; i < this.Count; i++)
            {
                PropertyCache pc = this[i] as PropertyCache;
                if (pc.Property.PageID == prop.PageID &&
                    pc.Property.PerformerID == prop.PerformerID &&
                    pc.Property.PropertyID == prop.PropertyID)
                {
                    this.RemoveAt(i);
                    break;
                }
            }
        }
    }
}

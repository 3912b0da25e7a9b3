/*
 * Keeps the links drawn on a map form in an ArrayList that takes only LinkLine items through Add.
 * CreateMapItem returns an existing link for a source and destination pair, or builds one, using a
 * circle when both ends are the same object. It then wires the link's mouse-down to
 * OnLinkObjMouseDown and shifts the link if a reverse link exists. The other methods loop over the
 * links to paint, scroll, offset, hit test and set selection or highlight, and they skip any entry
 * that is not a LinkLine.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
    public class MapLinkList : System.Collections.ArrayList
    {
        /// <summary>
        /// Raised with the clicked link as sender, forwarded from each link this list creates.
        /// </summary>
        public event EventHandler OnLinkObjMouseDown;
        public void ClearSelections()
        {
            LinkLine item;
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null)
                {
                    item.Unselect();
                }
            }
        }
        /// <summary>
        /// Only links that start at the destination's source can end up selected. For an action
        /// destination, a link is selected when it ends at that action's owner. Otherwise it is
        /// selected when its FindDestination accepts dest.Actions. Each link is left either
        /// selected or unselected.
        /// </summary>
        public void MakeSelections(EventLinkDest dest)
        {
            LinkLine item;
            int n = Count;
            MapObject source = dest.LinkSource.LinkSource;
            EventLinkDestAction destAction = dest as EventLinkDestAction;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null)
                {
                    if (MapObject.IsNotSame(item.objStart, source))
                    {
                        item.Unselect();
                    }
                    else
                    {
                        if (destAction != null)
                        {
                            if (MapObject.IsSame(destAction.ActionOwner, item.objEnd))
                            {
                                item.Select();
                            }
                            else
                            {
                                item.Unselect();
                            }
                        }
                        else
                        {
                            if (item.FindDestination(dest.Actions))
                            {
                                item.Select();
                            }
                            else
                            {
                                item.Unselect();
                            }
                        }
                    }
                }
            }
        }
        public void OnPaint(PaintEventArgs e)
        {
            LinkLine item;
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null)
                {
                    // Links are drawn in list order, so later links appear on top.
                    item.Draw(e.Graphics);
                }
            }
        }
        /// <summary>
        /// Returns the first link in list order that reports a hit, so where links overlap the
        /// earlier one wins even though it is drawn underneath. Returns null when none is hit.
        /// </summary>
        public LinkLine HitTest(int x, int y)
        {
            LinkLine item;
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null && item.HitTest(x, y))
                {
                    return item;
                }
            }
            return null;
        }
        public LinkLine CreateMapItem(Form frmMap, MapObject source, MapObject dest)
        {
            // Links are matched by page and control IDs, not by reference, so asking again for the
            // same directed pair returns the stored link.
            LinkLine item = FindLinkObject(source.PageID, source.ControlID, dest.PageID, dest.ControlID);
            if (item == null)
            {
                // Reference equality decides the circle form.
                if (source == dest)
                {
                    item = new LinkCircle();
                }
                else
                {
                    item = new LinkLine();
                }
                item.SetDrawOwner(frmMap);
                item.AssignMapObjects(source, dest);
                item.OnDrawMouseDown += new EventHandler(item_OnDrawMouseDown);
                Add(item);
                // Without this test, a link whose two ends share IDs would find itself as its own
                // reverse and be shifted. Only the new link is shifted, and the existing reverse
                // link is left as it is.
                if (source.PageID != dest.PageID || source.ControlID != dest.ControlID)
                {
                    LinkLine link = FindLinkObject(dest.PageID, dest.ControlID, source.PageID, source.ControlID);
                    if (link != null)
                    {
                        item.Shift();
                    }
                }
            }
            return item;
        }
        public void OnOwnerScroll()
        {
            LinkLine item;
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null)
                {
                    item.OnOwnerScroll();
                }
            }
        }
        public void SetOffsetX(int dx)
        {
            LinkLine item;
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null)
                {
                    // Every link gets the same offset.
                    item.OffsetX = dx;
                }
            }
        }
        public void SetOffsetY(int dy)
        {
            LinkLine item;
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null)
                {
                    item.OffsetY = dy;
                }
            }
        }
        /// <summary>
        /// Direction matters: A to B does not match B to A. The first match in list order is
        /// returned.
        /// </summary>
        public LinkLine FindLinkObject(int SourcePageID, int SourceControlID, int DestPageID, int DestControlID)
        {
            LinkLine item;
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null)
                {
                    if (item.objStart.PageID == SourcePageID &&
                        item.objStart.ControlID == SourceControlID &&
                        item.objEnd.PageID == DestPageID &&
                        item.objEnd.ControlID == DestControlID)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public override int Add(object value)
        {
            if (value is LinkLine)
            {
                return base.Add(value);
            }
            // Any other type is refused with a plain Exception.
            throw new Exception("Invalid map link item");
        }

        private void item_OnDrawMouseDown(object sender, EventArgs e)
        {
            if (OnLinkObjMouseDown != null)
                OnLinkObjMouseDown(sender, e);
        }

        public void ClearHighlight()
        {
            LinkLine item;
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                item = this[i] as LinkLine;
                if (item != null)
                {
                    // Only highlighted links are unhighlighted and Reset, but every link is
                    // unselected.
                    if (item.Highlighted)
                    {
                        item.Highlighted = false;
                        item.Reset();
                    }
                    item.Unselect();
                }
            }
        }
    }
    
}

/*
 * Holds a task, a list position and an else flag, and reports whether the position is the last
 * one.
 */
using System;

namespace EP
{
    public class CallStackNode
    {
        public EPControl.clsTask objTask;
        public int ListPosition;
        public bool IsElse = false;

        public CallStackNode(EPControl.clsTask task, int position, bool isElse)
        {
            objTask = task;
            ListPosition = position;
            IsElse = isElse;
        }

        public bool IsLast
        {
            get
            {
                // A null task counts as last; otherwise position 2 is last when Count(IsElse)
                // returns 3.
                if (objTask == null)
                    return true;
                else
                    return ListPosition == (objTask.Count(IsElse) - 1);
            }
        }

    }
}

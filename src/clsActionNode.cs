using EP;

namespace EP
{
    /// <summary>
    /// Summary description for clsActionNode.
    /// </summary>
    public class clsActGroup
    {
        /// <summary>
        /// A group points to its parent through ParentID; the zero defaults give a root group with
        /// no name.
        /// </summary>
        public int GroupID = 0;
        public int ParentID = 0;
        public string GroupName = "";
        public clsActGroup()
        {
        }
    }
    public class clsActionNode
    {
        public int GroupID = 0;
        public int PrjID = 0;
        public clsActionNode()
        {
        }
    }
}

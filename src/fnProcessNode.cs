/*
 * Callback that handles one Windows Forms TreeNode and returns nothing.
 */
using System.Windows.Forms;

namespace EP
{
    public delegate void fnProcessNode(TreeNode nd);
}

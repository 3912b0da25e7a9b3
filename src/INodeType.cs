/*
 * Lets a tree node's header object report which performer owns it.
 */
using EPControl;

namespace EP
{
    public interface INodeType
    {
         /// <summary>
         /// Read-only, and may be null when the header has no owner linked.
         /// </summary>
         IPerformer OwnerPerformer { get;}
         
    }
}

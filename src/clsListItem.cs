/*
 * List entry holding an index, name, description and an attached object, shown by its name.
 */
namespace EP
{
    public class clsListItem
    {
        public int index = 0;
        public string name = "";
        public string description = "";
        public object data = null;

        public clsListItem()
        {
        }
        public override string ToString()
        {
            // A null name displays as empty text.
            if (name == null)
            {
                return "";
            }
            return name;
        }
    }
}

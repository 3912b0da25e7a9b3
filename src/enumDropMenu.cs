/*
 * Fixed values from zero to three keep each member's integer the same if the members are
 * reordered.
 */
namespace EP
{
    public enum enumDropMenu
    {
        CANCEL = 0,
        COPY = 1,
        MOVE = 2,
        DELETE = 3
    }
}

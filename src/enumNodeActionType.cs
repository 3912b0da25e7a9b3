/*
 * Names three node action kinds, None, IF and ELSE, numbered zero to two.
 */
namespace EP
{
    public enum enumNodeActionType
    {
        None,
        IF,
        ELSE
    }
}

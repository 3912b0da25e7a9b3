/*
 * Five selection kinds numbered from zero, so an unset field reads as None.
 */
namespace EP
{
    public enum enumDesignSelectionType
    {
        None,Single,MultiPleStart,Multiple,MultipleEnd
    }
}

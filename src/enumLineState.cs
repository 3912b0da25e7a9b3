/*
 * Line states with explicit values from zero to three; Design is zero and so the default.
 */
namespace EP
{
    public enum enumLineState
    {
        Design = 0, Unexecuted = 1, BreakPoint = 2, Executed = 3,
    }
}

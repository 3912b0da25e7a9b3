/*
 * Four states with implicit values from zero, making DESIGN the default for unset fields.
 */
namespace EP
{
    public enum enumMapDebugState
    {
        DESIGN, RUN, PAUSE,DISABLE
    }
}

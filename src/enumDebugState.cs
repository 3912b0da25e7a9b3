/*
 * Nine debug states numbered from zero with NONE first; four of them carry a RECORD prefix.
 */
namespace EP
{
    public enum enumDebugState
    {
        NONE,PLAY,STEP, PAUSE, STOP,RECORD, RECORDSTOP, RECORDSTEP, RECORDPAUSE,
    }
}

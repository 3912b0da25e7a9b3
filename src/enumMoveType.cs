/*
 * Four move kinds numbered from zero, with each reset member following the two plain ones.
 */
namespace EP
{
    public enum enumMoveType
    {
        Activator,
        Follower,
        ResetActivator,
        ResetFollower
    }
}

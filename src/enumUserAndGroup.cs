/*
 * Tells a user from a group: USER is 0, GROUP is 1.
 */
namespace EP
{
    public enum enumUserAndGroup
    {
        USER,
        GROUP
    }
}

/*
 * Three setup kinds, numbered zero to two in declaration order.
 */
namespace EP
{
    public enum enumSetupType
    {
        RunFromCD,
        Package,
        ThirdParty
    }
}

/*
 * Lists three application kinds, numbered from zero with Desktop as the default.
 */
namespace EP
{
    public enum enumAppTypes
    {
        Desktop,Kiosk,WebSite
    }
}

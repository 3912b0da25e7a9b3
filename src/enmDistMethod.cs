/*
 * Lists four distribution choices, with NONE as the zero and default value.
 */
namespace EP
{
    public enum enmDistMethod
    {
        NONE,LAN,FTP,EMAIL
    }
}

/*
 * Internal list of five button kinds, from NEW at 0 to HELP at 4.
 */
namespace EP
{
    enum enumUserLstBUTTONS
    {
        NEW,
        EDIT,
        DELETE,
        RIGHTS,
        HELP
    }
}

/*
 * Callback type taking one clsLanguage object and returning nothing.
 */
using EPControl;

namespace EP
{
    public delegate void fnAddLanguage(clsLanguage objLan);
}

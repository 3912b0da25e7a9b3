/*
 * Callback type that receives a clsLanguage object and returns an integer.
 */
using EPControl;

namespace EP
{
    public delegate int fnCheckEditLanguage(clsLanguage objLang);
}

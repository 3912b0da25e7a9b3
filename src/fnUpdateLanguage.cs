/*
 * Callback taking a clsLanguage object, the same shape as fnAddLanguage.
 */
using EPControl;

namespace EP
{
    public delegate void fnUpdateLanguage(clsLanguage objLan);
}

/*
 * Callback taking an id, an isAct flag and the description text.
 */
namespace EP
{
    public delegate void fnOnSaveDesc(int id, bool isAct, string desc);
}

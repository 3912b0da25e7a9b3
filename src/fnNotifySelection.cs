/*
 * Callback receiving a designer and a selection type, returning nothing.
 */
namespace EP
{
    public delegate void
        fnNotifySelection(clsEPDesigner designer, enumDesignSelectionType tp);
}

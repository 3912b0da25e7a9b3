namespace EP
{
    /// <summary>
    /// Indexes of menu texts in the shared menu text table (EPControl.ep.objMenus). Used as
    /// (ushort) text indexes, e.g. the root node of the performer list in the toolbox.
    /// </summary>
    public enum MENUS
    {
        PERFORMERS = 18
    }
}

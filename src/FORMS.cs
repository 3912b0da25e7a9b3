namespace EP
{
    /// <summary>
    /// Indexes of form titles in the shared form text table (EPControl.ep.objUIForms). Used as
    /// (ushort) text indexes, e.g. the title of the performer toolbox.
    /// </summary>
    public enum FORMS
    {
        TOOLBOX = 4
    }
}

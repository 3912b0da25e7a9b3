// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: the schema rowset that
// the code asks OleDbConnection.GetOleDbSchemaTable for (the foreign keys, DBA.cs
// RemoveTaskActionConstraint). The Guid is the real OLE DB DBSCHEMA_FOREIGN_KEYS.
namespace System.Data.OleDb
{
    public sealed class OleDbSchemaGuid
    {
        public static readonly Guid Foreign_Keys = new Guid("c8b522c4-5cf3-11ce-ade5-00aa0044773d");
    }
}

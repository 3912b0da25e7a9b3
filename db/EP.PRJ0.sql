-- Schema of EP.PRJ0, the template every new application file (.ezp) is copied from
-- (frmMain.CreatePrj, then clsPrjDB.CreateBasePrj). The build makes EP.PRJ0 beside ep.exe from this
-- file with sqlite3; the Jet stand-in (stubs/Jet) opens it. Column types: INTEGER = Jet Long,
-- TINYINT = Jet Byte, BIT = Jet Yes/No, VARCHAR(n)/TEXT = Jet Text/Memo (compared without regard to
-- case, as Jet does), no type = a Memo column that also receives bytes through Binary parameters
-- (serialized objects, read back by clsADODB.GetBytes).

CREATE TABLE Config (
    DataName VARCHAR(50) COLLATE NOCASE PRIMARY KEY,
    DataValue
);

CREATE TABLE Project (
    PrjID INTEGER PRIMARY KEY,
    ParentID INTEGER,
    PrjName VARCHAR(50) COLLATE NOCASE,
    HomePageID INTEGER,
    Protected TINYINT
);

CREATE TABLE PageTemplate (
    LocalID INTEGER PRIMARY KEY AUTOINCREMENT,
    PageTemplateID INTEGER NOT NULL UNIQUE,
    PrjID INTEGER,
    PageTemplateName VARCHAR(50) COLLATE NOCASE,
    [Page]
);
CREATE INDEX PageTemplatePrjID ON PageTemplate (PrjID);

CREATE TABLE [Page] (
    PageID INTEGER PRIMARY KEY,
    PageTemplateID INTEGER,
    PageName VARCHAR(50) COLLATE NOCASE
);
CREATE INDEX PagePageTemplateID ON [Page] (PageTemplateID);

CREATE TABLE Actions (
    PrjID INTEGER,
    ActionID INTEGER PRIMARY KEY,
    ActionName VARCHAR(50) COLLATE NOCASE,
    PageID INTEGER,
    ComponentID INTEGER,
    MethodID INTEGER,
    [Parameters],
    Status INTEGER,
    Description TEXT COLLATE NOCASE
);
CREATE INDEX ActionsPage ON Actions (PageID, ComponentID);

CREATE TABLE Tasks (
    PrjID INTEGER,
    TaskID INTEGER PRIMARY KEY,
    TaskName VARCHAR(50) COLLATE NOCASE,
    EventArgument TEXT COLLATE NOCASE,
    Status INTEGER,
    [Enabled],
    Description TEXT COLLATE NOCASE
);

-- THEN list of a task; a negative ActionID means "run task -ActionID".
CREATE TABLE TaskActions (
    TaskID INTEGER,
    ActionID INTEGER,
    ActionOrder INTEGER
);
CREATE INDEX TAMainIndex ON TaskActions (TaskID, ActionID, ActionOrder);

-- ELSE list of a task, same layout.
CREATE TABLE TaskActions2 (
    TaskID INTEGER,
    ActionID INTEGER,
    ActionOrder INTEGER
);
CREATE INDEX TAMainIndex2 ON TaskActions2 (TaskID, ActionID, ActionOrder);

CREATE TABLE [Events] (
    LinkID INTEGER PRIMARY KEY AUTOINCREMENT,
    PageID INTEGER,
    ControlID INTEGER,
    EventID INTEGER,
    TaskID INTEGER,
    IsAction TINYINT
);
CREATE INDEX EventsPage ON [Events] (PageID, ControlID);

CREATE TABLE ActionGroup (
    GroupID INTEGER PRIMARY KEY,
    ParentID INTEGER,
    GroupName VARCHAR(50) COLLATE NOCASE
);

CREATE TABLE ActGroup (
    ActionID INTEGER,
    GroupID INTEGER
);

CREATE TABLE TaskGroup (
    TaskID INTEGER,
    GroupID INTEGER
);

CREATE TABLE Account (
    AccID INTEGER PRIMARY KEY,
    AccName VARCHAR(50) COLLATE NOCASE,
    [Login] VARCHAR(50) COLLATE NOCASE,
    [Password] VARCHAR(18) COLLATE NOCASE,
    AccRights INTEGER,
    AccRights2 INTEGER,
    AccRights3 INTEGER,
    GroupID INTEGER,
    email VARCHAR(50) COLLATE NOCASE,
    tel VARCHAR(50) COLLATE NOCASE,
    Address TEXT COLLATE NOCASE
);

CREATE TABLE UserGroup (
    GroupID INTEGER PRIMARY KEY,
    GroupName VARCHAR(50) COLLATE NOCASE,
    ParentID INTEGER,
    AccRights INTEGER,
    AccRights2 INTEGER,
    AccRights3 INTEGER,
    Notes TEXT COLLATE NOCASE
);

CREATE TABLE PrjAccess (
    AccID INTEGER,
    PrjID INTEGER,
    AccRights INTEGER,
    AccRights2 INTEGER,
    AccRights3 INTEGER
);

CREATE TABLE GroupPrjAccess (
    GroupID INTEGER,
    PrjID INTEGER,
    AccRights INTEGER,
    AccRights2 INTEGER,
    AccRights3 INTEGER
);

CREATE TABLE PageAccess (
    AccID INTEGER,
    PageTemplateID INTEGER,
    AccRights INTEGER,
    AccRights2 INTEGER,
    AccRights3 INTEGER
);

CREATE TABLE GroupPageAccess (
    GroupID INTEGER,
    PageTemplateID INTEGER,
    AccRights INTEGER,
    AccRights2 INTEGER,
    AccRights3 INTEGER
);

-- 1 = the serialized application, 101..7999 run data, 8001 previous folder, 8100 tracing.
CREATE TABLE [AppData] (
    DataID INTEGER PRIMARY KEY,
    [DataValue]
);

CREATE TABLE [LicData] (
    VendorID INTEGER,
    AppID INTEGER,
    [DataValue]
);

CREATE TABLE LanguageCode (
    LanguageID INTEGER PRIMARY KEY,
    LanguageCode VARCHAR(5) COLLATE NOCASE,
    LanguageName VARCHAR(80) COLLATE NOCASE,
    InUse BIT,
    Status INTEGER,
    [Image]
);

CREATE TABLE DBConnections (
    ConnectionID INTEGER PRIMARY KEY,
    ConnectionName TEXT COLLATE NOCASE,
    ConnectionString TEXT COLLATE NOCASE,
    ServerType INTEGER,
    UserPassword TEXT,
    DBPassword TEXT
);

CREATE TABLE DBMLConnection (
    ConnectionID INTEGER,
    LanguageID INTEGER,
    ConnectionString TEXT COLLATE NOCASE,
    UserPassword TEXT,
    DBPassword TEXT
);

CREATE TABLE DBTables (
    TableID INTEGER PRIMARY KEY,
    ConnectionID INTEGER
);

CREATE TABLE [Files] (
    FileID INTEGER PRIMARY KEY,
    Drive TEXT COLLATE NOCASE,
    Filename TEXT COLLATE NOCASE,
    Filetype INTEGER,
    RecordStatus INTEGER
);

CREATE TABLE Assembly (
    AssemblyID INTEGER PRIMARY KEY,
    FileID INTEGER,
    Version INTEGER
);

CREATE TABLE Assembly2Page (
    AssemblyID INTEGER,
    PageTemplateID INTEGER,
    ControlType VARCHAR(80) COLLATE NOCASE
);

CREATE TABLE ComponentType (
    ComponentType INTEGER PRIMARY KEY,
    AssemblyID INTEGER,
    TypeName TEXT COLLATE NOCASE,
    Description TEXT COLLATE NOCASE,
    rootType TEXT COLLATE NOCASE
);

CREATE TABLE InterfaceAssembly (
    LinkID INTEGER PRIMARY KEY,
    AssemblyID INTEGER,
    InterfaceName TEXT COLLATE NOCASE
);

-- Positions of objects on the event map (clsPrjDB also makes it when a file lacks it).
CREATE TABLE objMap (
    ParentID INTEGER,
    PageID INTEGER,
    ControlID INTEGER,
    X INTEGER,
    Y INTEGER
);
CREATE UNIQUE INDEX idx_objMap ON objMap (ParentID, PageID, ControlID);

-- The format version (clsPrjDB.GetDBVersion; above 1.1 the licence records of LicData are checked)
-- and the base project, which CreateBasePrj completes (home page, original-machine rows).
INSERT INTO Config (DataName, DataValue) VALUES ('DBVersion', '1.2');
INSERT INTO Project (PrjID, ParentID, PrjName) VALUES (1, NULL, 'Base project');

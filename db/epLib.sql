-- Schema of epLib.mdb, the template a new library file (.eplib) is copied from (frmLib, "Create a
-- new library"). The build makes epLib.mdb beside ep.exe from this file with sqlite3; the Jet
-- stand-in (stubs/Jet) opens it. Types as in EP.PRJ0.sql; the logic tables carry PrjID, which holds
-- the library item's ItemID.

CREATE TABLE Library (
    ItemID INTEGER PRIMARY KEY,
    ItemName TEXT COLLATE NOCASE,
    ItemDescription TEXT COLLATE NOCASE,
    ItemData,
    ItemEnablers,
    ItemType INTEGER,
    Connections
);

CREATE TABLE Category (
    CatID INTEGER PRIMARY KEY AUTOINCREMENT,
    ParentID INTEGER,
    CatName TEXT COLLATE NOCASE
);

CREATE TABLE CatLib (
    CatID INTEGER,
    ItemID INTEGER
);

CREATE TABLE Actions (
    PrjID INTEGER,
    ActionID INTEGER,
    ActionName VARCHAR(50) COLLATE NOCASE,
    PageID INTEGER,
    ComponentID INTEGER,
    MethodID INTEGER,
    [Parameters],
    Description TEXT COLLATE NOCASE
);

CREATE TABLE Tasks (
    PrjID INTEGER,
    TaskID INTEGER,
    TaskName VARCHAR(50) COLLATE NOCASE,
    [Enabled],
    Description TEXT COLLATE NOCASE
);

CREATE TABLE TaskActions (
    PrjID INTEGER,
    TaskID INTEGER,
    ActionID INTEGER,
    ActionOrder INTEGER
);

CREATE TABLE TaskActions2 (
    PrjID INTEGER,
    TaskID INTEGER,
    ActionID INTEGER,
    ActionOrder INTEGER
);

CREATE TABLE [Events] (
    PrjID INTEGER,
    PageID INTEGER,
    ControlID INTEGER,
    EventID INTEGER,
    TaskID INTEGER,
    IsAction TINYINT
);

-- Source path -> copied path while a library is distributed (LibDist).
CREATE TABLE tmpFiles (
    filePathOrigin TEXT COLLATE NOCASE,
    filePathNew TEXT COLLATE NOCASE
);

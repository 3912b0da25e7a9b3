-- Schema of dist.mdb, the template of an application's distribution registry
-- (<project>dist.mdb, clsDBDist). The build makes dist.mdb beside ep.exe from this file with
-- sqlite3; the Jet stand-in (stubs/Jet) opens it. DATETIME columns receive dates written as text;
-- the stand-in reads them back as dates. clsDBDist adds the target 'Default' when it finds none.

CREATE TABLE Targets (
    TargetID INTEGER PRIMARY KEY AUTOINCREMENT,
    TargetName TEXT COLLATE NOCASE,
    TargetFolder TEXT COLLATE NOCASE,
    ReleaseMethod TINYINT,
    FTPHost VARCHAR(50) COLLATE NOCASE,
    FTPUser VARCHAR(30) COLLATE NOCASE,
    FTPPassword VARCHAR(30),
    Folder VARCHAR(30) COLLATE NOCASE,
    EmailAddress TEXT COLLATE NOCASE,
    LastRelease DATETIME
);

CREATE TABLE [Files] (
    FileID INTEGER PRIMARY KEY AUTOINCREMENT,
    TargetID INTEGER,
    OriginalPath TEXT COLLATE NOCASE,
    DistributePath TEXT COLLATE NOCASE,
    FileDatetime DATETIME,
    NewDateTime DATETIME,
    Status INTEGER,
    Copied BIT
);
CREATE INDEX FilesTarget ON [Files] (TargetID);

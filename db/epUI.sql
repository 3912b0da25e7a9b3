-- epUI.mdb: the UI text database beside ep.exe (read and written by EPControl.clsUIText).
-- A text's ID is its set's CategoryID + SubsetID + its index in the set; UITexts holds the default
-- (program) text of each ID, UITranslations its text in each language (Windows language ID).
CREATE TABLE UILanguages (
  LangID INTEGER PRIMARY KEY,
  LangCode TEXT,
  LangName TEXT,
  LangImage BLOB
);
CREATE TABLE UICategories (
  CategoryID INTEGER PRIMARY KEY,
  CategoryName TEXT
);
CREATE TABLE UISubsets (
  CategoryID INTEGER NOT NULL,
  SubsetID INTEGER NOT NULL,
  SubsetName TEXT,
  PRIMARY KEY (CategoryID, SubsetID)
);
CREATE TABLE UITexts (
  TextID INTEGER PRIMARY KEY,
  CategoryID INTEGER NOT NULL,
  SubsetID INTEGER NOT NULL,
  DefaultText TEXT
);
CREATE TABLE UITranslations (
  TextID INTEGER NOT NULL,
  LangID INTEGER NOT NULL,
  UIText TEXT,
  PRIMARY KEY (TextID, LangID)
);
INSERT INTO UILanguages (LangID, LangCode, LangName) VALUES (1033, 'en', 'English');

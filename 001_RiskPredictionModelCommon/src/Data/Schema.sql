-- The five tables that RiskPredictionModelContext reads; one column for each model property.
CREATE TABLE BetaData (
    Key INTEGER PRIMARY KEY AUTOINCREMENT,
    BetaSetName TEXT,
    Period1 REAL NOT NULL,
    Period2 REAL NOT NULL,
    Age_G1 REAL NOT NULL,
    Age_G2 REAL NOT NULL,
    Age_G3 REAL NOT NULL,
    Age_G4 REAL NOT NULL,
    Age_G5 REAL NOT NULL,
    Age_G6 REAL NOT NULL,
    Age_G7 REAL NOT NULL,
    Age_G8 REAL NOT NULL,
    Age_G9 REAL NOT NULL,
    Age_G10 REAL NOT NULL,
    Age_G11 REAL NOT NULL,
    IsBirth REAL NOT NULL,
    BirthNumber REAL NOT NULL,
    BBD REAL NOT NULL,
    FH_BC REAL NOT NULL,
    Menarche1 REAL NOT NULL,
    Menarche2 REAL NOT NULL,
    Menarche3 REAL NOT NULL,
    Menarche4 REAL NOT NULL,
    Menarche5 REAL NOT NULL,
    Menarche6 REAL NOT NULL,
    Breastfeed REAL NOT NULL,
    Height REAL NOT NULL,
    BMI1 REAL NOT NULL,
    BMI2 REAL NOT NULL,
    BMI3 REAL NOT NULL,
    Alcohol REAL NOT NULL,
    Intercept REAL NOT NULL
);

CREATE TABLE DataSets (
    Key INTEGER PRIMARY KEY AUTOINCREMENT,
    DataSetName TEXT,
    Name TEXT,
    I INTEGER NOT NULL,
    P REAL NOT NULL
);

CREATE TABLE MissingData (
    Key INTEGER PRIMARY KEY AUTOINCREMENT,
    Type INTEGER,
    BirthNumberI INTEGER,
    BirthNumberP REAL,
    BreastfeedP REAL,
    Combine REAL,
    BirthI INTEGER,
    BirthP REAL,
    AlcoholI INTEGER,
    AlcoholP REAL,
    FHBCI INTEGER,
    FHBCP REAL,
    BBDI INTEGER,
    BBDP REAL,
    BMII INTEGER,
    BMIP REAL,
    MenarcheI INTEGER,
    MenarcheP REAL
);

CREATE TABLE MissingDataLookup (
    Key INTEGER PRIMARY KEY AUTOINCREMENT,
    Id INTEGER NOT NULL,
    Var TEXT,
    VarP TEXT,
    Type INTEGER NOT NULL,
    Value INTEGER NOT NULL
);

CREATE TABLE RiskRate (
    Key INTEGER PRIMARY KEY AUTOINCREMENT,
    RiskRateType TEXT,
    Age INTEGER NOT NULL,
    Risk REAL NOT NULL
);

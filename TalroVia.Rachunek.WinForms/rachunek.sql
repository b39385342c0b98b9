-- Database of the Rachunek program (006) on MariaDB 10.11: the tables and columns that the
-- Rachunek module (TalroVia/src/Rachunek), the KSeF and JPK_FA code it uses and the library
-- (Galnevex.Library) read and write, and the dictionary rows its jobs need.
-- Runs on an empty database and again on a filled one: tables are created when missing, rows are
-- added when their id is free.
--   scripts/mariadb.sh rachunek rachunek rachunek
--   mysql -h 127.0.0.1 -u rachunek -prachunek rachunek < TalroVia.Rachunek.WinForms/rachunek.sql
-- Conventions of the library: the identity of table T is its first column ID_T (ids from
-- DataBase.GetId, above 2^31), a link to table U is ID_U; yes/no columns are BOOLEAN, money is
-- DECIMAL(19,4), quantities, prices and rates DECIMAL(19,6). Every column but the identity takes
-- NULL: DataBase.Insert adds rows with the columns its callers leave unset.

SET NAMES utf8mb4 COLLATE utf8mb4_polish_ci;

-- ---------------------------------------------------------------------------------------------
-- Library tables
-- ---------------------------------------------------------------------------------------------

-- Settings (Settings.cs); ID__USER is set for per-user values, PATH is cut to 96 characters.
CREATE TABLE IF NOT EXISTS _SETTING (
    ID__SETTING BIGINT NOT NULL,
    PATH VARCHAR(96),
    VAL MEDIUMTEXT,
    ID__USER BIGINT,
    PRIMARY KEY (ID__SETTING),
    KEY PATH (PATH)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Users (UserContext.cs, Login.cs, GridUsers.cs, EditorUser.cs).
CREATE TABLE IF NOT EXISTS _USER (
    ID__USER BIGINT NOT NULL,
    LOGIN VARCHAR(255),
    PASSWORD VARCHAR(255),
    NAME VARCHAR(255),
    ACTIVE BOOLEAN,
    PERMISSION_ADD BOOLEAN,
    PERMISSION_EDIT BOOLEAN,
    PERMISSION_DELETE BOOLEAN,
    PERMISSION_CONFIGURATION BOOLEAN,
    PRIMARY KEY (ID__USER)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Register of user operations (OperationRegister.cs, BrowserOperationRegister.cs; the columns of
-- Main.CreateRegisterOperation).
CREATE TABLE IF NOT EXISTS _REGISTER (
    ID__REGISTER BIGINT NOT NULL,
    ID__USER BIGINT,
    DT DATETIME,
    WINDOW VARCHAR(32),
    OPERATION VARCHAR(255),
    DETAILS VARCHAR(255),
    TABLE_NAME VARCHAR(255),
    IDENTITY BIGINT,
    PRIMARY KEY (ID__REGISTER)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Reminders (Reminder.cs, BrowserReminder.cs, EditorReminder.cs).
CREATE TABLE IF NOT EXISTS _REMINDER (
    ID__REMINDER BIGINT NOT NULL,
    DATE_START DATETIME,
    DESCRIPTION MEDIUMTEXT,
    ENABLED BOOLEAN,
    PRIMARY KEY (ID__REMINDER)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Attachments of records (GridAttachment, EditorAttachment: ID_KEY is the record's id) and the
-- Store (Store.cs: TABLE_NAME '(STORE)', FILENAME '(identity)'), e.g. the logo, the stamp and the
-- KSeF certificates.
CREATE TABLE IF NOT EXISTS _ATTACHMENT (
    ID__ATTACHMENT BIGINT NOT NULL,
    ID_KEY BIGINT,
    TABLE_NAME VARCHAR(255),
    FILENAME VARCHAR(255),
    TYPE VARCHAR(255),
    DESCRIPTION MEDIUMTEXT,
    DATETIME_CREATE DATETIME,
    DATA LONGBLOB,
    PRIMARY KEY (ID__ATTACHMENT),
    KEY ID_KEY (ID_KEY),
    KEY FILENAME (FILENAME)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Extra fields of KONTRAHENT and KARTOTEKA (BrowseAttributes.Galnevex.cs; the values are kept as
-- <A{id}>value</A{id}> in the table's ATTRIBUTES column). DATA_TYPE is an AttributeType constant.
CREATE TABLE IF NOT EXISTS _ATTRIBUTE (
    ID__ATTRIBUTE BIGINT NOT NULL,
    TABLE_NAME VARCHAR(255),
    IDENTYFIER VARCHAR(255),
    DATA_TYPE INT,
    REQUIRED BOOLEAN,
    VISIBLE BOOLEAN,
    PRIMARY KEY (ID__ATTRIBUTE)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Old storage of the print logo and stamp, moved to the Store by Rachunek.UpdateDataBase.
CREATE TABLE IF NOT EXISTS _BUFFER (
    ID__BUFFER BIGINT NOT NULL,
    NAME VARCHAR(255),
    CONTENT MEDIUMTEXT,
    PRIMARY KEY (ID__BUFFER)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Saved views and their columns (GridGridPreferencesColumnEditor.cs; the columns of the DDL in
-- Ksiegowosc.DataBaseReorganization).
CREATE TABLE IF NOT EXISTS _VIEW (
    ID__VIEW BIGINT NOT NULL,
    PATH VARCHAR(250),
    ID__VIEW_COLUMN_SORT BIGINT,
    SORT_DESCENDING INT,
    TYPE INT,
    HEIGHT DOUBLE,
    PRIMARY KEY (ID__VIEW)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

CREATE TABLE IF NOT EXISTS _VIEW_COLUMN (
    ID__VIEW_COLUMN BIGINT NOT NULL,
    ID__VIEW BIGINT,
    COLUMN_NAME VARCHAR(64),
    CAPTION VARCHAR(64),
    WIDTH DOUBLE,
    DISPLAY_INDEX INT,
    VISIBLE BOOLEAN,
    PRIMARY KEY (ID__VIEW_COLUMN)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Default e-mail texts (DefaultMails.cs, BrowserDefaultMails.cs, EditorDefaultMails.cs). SUBJECT
-- names the text in the list; %COLUMN% in CONTENT takes that column of the printed document,
-- %DOKUMENT_NAZWA% the print name.
CREATE TABLE IF NOT EXISTS EMAIL (
    ID_EMAIL BIGINT NOT NULL,
    SUBJECT VARCHAR(255),
    CONTENT MEDIUMTEXT,
    PRIMARY KEY (ID_EMAIL)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- ---------------------------------------------------------------------------------------------
-- Documents
-- ---------------------------------------------------------------------------------------------

-- Document headers (Rachunek: EditorDokument, BrowserDokumenty, BrowserNaleznosci,
-- EditorNaleznosc, GeneratorNumeru, Ksiegowanie, ReportsRachunek, the Wydruk* printouts; 006
-- FormBrowserDokumenty; KSeF.cs, KSeF/KSeFExport.cs, KSeFExport.cs, JPKFA4.cs).
-- ID_DOKUMENT is a TalroVia.Rachunek.Dokument kind (1 to 6); MNOZNIK -1 (SetDefault);
-- ZAKSIEGOWANY a StatusKsiegowania value; STATUS_KSEF a StatusKSeF code; TYP_KOREKTY a
-- TypSkutkuKorekty value; PODMIOT3_ROLA a Podmiot3Rola value.
CREATE TABLE IF NOT EXISTS NAGLOWEK (
    ID_NAGLOWEK BIGINT NOT NULL,
    ID_DOKUMENT BIGINT,
    NUMER VARCHAR(255),
    NUMER_DZIEN INT,
    NUMER_MIESIAC INT,
    NUMER_ROK INT,
    NUMER_DODATKOWY VARCHAR(255),
    DATA_WYSTAWIENIA DATETIME,
    DATA_SPRZEDAZY DATETIME,
    MIEJSCE_WYSTAWIENIA VARCHAR(255),
    OSOBA_WYSTAWIAJACA VARCHAR(255),
    OSOBA_ODBIERAJACA VARCHAR(255),
    JST BOOLEAN,
    ID_KONTRAHENT BIGINT,
    PLATNIK_NIP VARCHAR(255),
    PLATNIK_PESEL VARCHAR(255),
    PLATNIK_NAZWA MEDIUMTEXT,
    PLATNIK_ADRES VARCHAR(255),
    PLATNIK_KOD VARCHAR(255),
    PLATNIK_MIEJSCOWOSC VARCHAR(255),
    PLATNIK_KRAJ VARCHAR(255),
    ID_PODMIOT3 BIGINT,
    PODMIOT3_NIP VARCHAR(255),
    PODMIOT3_PESEL VARCHAR(255),
    PODMIOT3_NAZWA MEDIUMTEXT,
    PODMIOT3_ADRES VARCHAR(255),
    PODMIOT3_KOD VARCHAR(255),
    PODMIOT3_MIEJSCOWOSC VARCHAR(255),
    PODMIOT3_KRAJ VARCHAR(255),
    PODMIOT3_ROLA INT,
    ID_ADRESAT BIGINT,
    ADRESAT_NAZWA MEDIUMTEXT,
    ADRESAT_ADRES VARCHAR(255),
    ADRESAT_KOD VARCHAR(255),
    ADRESAT_MIEJSCOWOSC VARCHAR(255),
    ADRESAT_KRAJ VARCHAR(255),
    ADRESAT_EMAIL VARCHAR(255),
    PLATNOSC_IDENTYFIKATOR VARCHAR(255),
    ZAPLACONO BOOLEAN,
    DATA_TERMIN DATETIME,
    DNI_TERMIN INT,
    KONTO VARCHAR(255),
    BANK VARCHAR(255),
    SWIFT VARCHAR(255),
    WALUTA_IDENTYFIKATOR VARCHAR(255),
    WALUTA_SYMBOL VARCHAR(255),
    WALUTA_DATA DATETIME,
    WALUTA_TABELA VARCHAR(255),
    WALUTA_KURS DECIMAL(19,6),
    MNOZNIK INT,
    WARTOSC DECIMAL(19,4),
    WARTOSC_WALUTA DECIMAL(19,4),
    SUMA_PRZED DECIMAL(19,4),
    SUMA_PRZED_WALUTA DECIMAL(19,4),
    SUMA_PO DECIMAL(19,4),
    SUMA_PO_WALUTA DECIMAL(19,4),
    UWAGI MEDIUMTEXT,
    NOTATKI MEDIUMTEXT,
    ROZLICZONY BOOLEAN,
    ROZLICZENIE_DATA DATETIME,
    ROZLICZENIE_PLATNOSC_IDENTYFIKATOR VARCHAR(255),
    ROZLICZENIE_NUMER VARCHAR(255),
    ID_NAGLOWEK_POWIAZANY BIGINT,
    POWOD_KOREKTY MEDIUMTEXT,
    TYP_KOREKTY INT,
    NUMER_KOREKTY VARCHAR(255),
    DATA_KOREKTY DATETIME,
    DATA_SPRZEDAZY_KOREKTY DATETIME,
    REALIZOWANY BOOLEAN,
    WYSLANY BOOLEAN,
    FISKALIZOWANY BOOLEAN,
    ZAKSIEGOWANY INT,
    KSEF_REFERENCE_NUMBER VARCHAR(255),
    KSEF_KORYGOWANA VARCHAR(255),
    KSEF_HASH VARCHAR(255),
    ELEMENT_REFERENCE_NUMBER VARCHAR(255),
    SESSION_REFERENCE_NUMBER VARCHAR(255),
    STATUS_KSEF INT,
    WYSLANY_DO_KSEF BOOLEAN,
    PRIMARY KEY (ID_NAGLOWEK),
    KEY DATA_WYSTAWIENIA (DATA_WYSTAWIENIA),
    KEY ID_KONTRAHENT (ID_KONTRAHENT),
    KEY KSEF_REFERENCE_NUMBER (KSEF_REFERENCE_NUMBER)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Document lines (PozycjaView.cs: BrowserPozycje, EditorPozycja; EditorDokument, Ksiegowanie,
-- the printouts, KSeF and JPK_FA export). ROZNICOWA marks the negated copy of a corrected line;
-- RYCZALT_KOLUMNA is a StawkaRyczaltu value, KSIEGA_KOLUMNA a KolumnaPrzychoduKsiega value.
CREATE TABLE IF NOT EXISTS POZYCJA (
    ID_POZYCJA BIGINT NOT NULL,
    ID_NAGLOWEK BIGINT,
    ID_KARTOTEKA BIGINT,
    LP INT,
    MNOZNIK INT,
    KOD VARCHAR(255),
    PKWIU VARCHAR(255),
    NAZWA MEDIUMTEXT,
    JM_IDENTYFIKATOR VARCHAR(255),
    ILOSC DECIMAL(19,6),
    CENA DECIMAL(19,6),
    CENA_WALUTA DECIMAL(19,6),
    RABAT DECIMAL(19,6),
    WARTOSC DECIMAL(19,4),
    WARTOSC_WALUTA DECIMAL(19,4),
    ROZNICOWA BOOLEAN,
    RYCZALT_KOLUMNA INT,
    RYCZALT_UWAGI VARCHAR(255),
    KSIEGA_KOLUMNA INT,
    KSIEGA_OPIS VARCHAR(255),
    PRIMARY KEY (ID_POZYCJA),
    KEY ID_NAGLOWEK (ID_NAGLOWEK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Kinds of document by name, for the file names of KSeF.ZapiszFaktury (the kinds of
-- TalroVia.Rachunek.Dokument).
CREATE TABLE IF NOT EXISTS DOKUMENT (
    ID_DOKUMENT BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    PRIMARY KEY (ID_DOKUMENT)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Columns of the document printout (WydrukProducent.cs: BrowserKolumny, EditorKolumna;
-- WydrukDokument.cs). NAZWA is the POZYCJA column, SZEROKOSC its width in percent (3 to 12; the
-- NAZWA column takes what the others leave).
CREATE TABLE IF NOT EXISTS WYDRUK (
    ID_WYDRUK BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    TYTUL VARCHAR(255),
    SZEROKOSC DOUBLE,
    WIDOCZNOSC BOOLEAN,
    PRIORYTET INT,
    PRIMARY KEY (ID_WYDRUK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- ---------------------------------------------------------------------------------------------
-- Contractors and goods
-- ---------------------------------------------------------------------------------------------

-- Contractors (BrowserKontrahenci, EditorKontrahent, EditorDokument.ZapiszKontrahenta).
CREATE TABLE IF NOT EXISTS KONTRAHENT (
    ID_KONTRAHENT BIGINT NOT NULL,
    ID_KONTRAHENT_KATEGORIA BIGINT,
    IDENTYFIKATOR VARCHAR(255),
    NIP VARCHAR(255),
    PESEL VARCHAR(255),
    NAZWA MEDIUMTEXT,
    ADRES MEDIUMTEXT,
    KOD VARCHAR(255),
    MIEJSCOWOSC VARCHAR(255),
    ID_KRAJ BIGINT,
    JST BOOLEAN,
    ADRESAT_NAZWA VARCHAR(255),
    ADRESAT_ADRES VARCHAR(255),
    ADRESAT_KOD VARCHAR(255),
    ADRESAT_MIEJSCOWOSC VARCHAR(255),
    ID_ADRESAT_KRAJ BIGINT,
    OSOBA_KONTAKTOWA VARCHAR(255),
    TELEFON VARCHAR(255),
    FAKS VARCHAR(255),
    EMAIL VARCHAR(255),
    WWW VARCHAR(255),
    UWAGI MEDIUMTEXT,
    ATTRIBUTES MEDIUMTEXT,
    PRIMARY KEY (ID_KONTRAHENT),
    KEY NIP (NIP)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Kinds of contractor (BrowserKontrahenciRodzaje, EditorKontrahentRodzaj); ID_..._ID is the
-- parent, 0 for none.
CREATE TABLE IF NOT EXISTS KONTRAHENT_KATEGORIA (
    ID_KONTRAHENT_KATEGORIA BIGINT NOT NULL,
    ID_KONTRAHENT_KATEGORIA_ID BIGINT,
    IDENTYFIKATOR VARCHAR(255),
    PRIMARY KEY (ID_KONTRAHENT_KATEGORIA)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Goods and services (KartotekaProducent.cs: BrowserKartoteki, EditorKartoteka,
-- EditorKartotekaPrzecena; EditorPozycja.ZapiszKartoteke, EditorDokument.BarcodeRead).
CREATE TABLE IF NOT EXISTS KARTOTEKA (
    ID_KARTOTEKA BIGINT NOT NULL,
    ID_KARTOTEKA_KATEGORIA BIGINT,
    IDENTYFIKATOR VARCHAR(255),
    NAZWA MEDIUMTEXT,
    KOD VARCHAR(255),
    PKWIU VARCHAR(255),
    EAN VARCHAR(255),
    ID_JM BIGINT,
    CENA1 DECIMAL(19,6),
    CENA2 DECIMAL(19,6),
    CENA3 DECIMAL(19,6),
    CENA4 DECIMAL(19,6),
    RYCZALT_KOLUMNA INT,
    RYCZALT_UWAGI VARCHAR(255),
    KSIEGA_KOLUMNA INT,
    KSIEGA_OPIS VARCHAR(255),
    ATTRIBUTES MEDIUMTEXT,
    PRIMARY KEY (ID_KARTOTEKA),
    KEY EAN (EAN)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Categories of goods and services (TreeTowaryUslugiKategorie, EditorTowaryUslugiKategorie);
-- ID_..._ID is the parent, 0 for none.
CREATE TABLE IF NOT EXISTS KARTOTEKA_KATEGORIA (
    ID_KARTOTEKA_KATEGORIA BIGINT NOT NULL,
    ID_KARTOTEKA_KATEGORIA_ID BIGINT,
    IDENTYFIKATOR VARCHAR(255),
    PRIMARY KEY (ID_KARTOTEKA_KATEGORIA)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- ---------------------------------------------------------------------------------------------
-- Dictionaries
-- ---------------------------------------------------------------------------------------------

-- Units (BrowserJM, EditorJM).
CREATE TABLE IF NOT EXISTS JM (
    ID_JM BIGINT NOT NULL,
    IDENTYFIKATOR VARCHAR(255),
    NAZWA VARCHAR(255),
    PRIMARY KEY (ID_JM)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Payment forms (BrowserFormyPlatnosci, EditorFormyPlatnosci); ZAPLACONO: paid at once, so a
-- document with this form is paid (EditorDokument.ValueChanged).
CREATE TABLE IF NOT EXISTS PLATNOSC (
    ID_PLATNOSC BIGINT NOT NULL,
    IDENTYFIKATOR VARCHAR(255),
    ZAPLACONO BOOLEAN,
    PRIMARY KEY (ID_PLATNOSC)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Countries (BrowserKraje, EditorKraje); SKROT is the ISO code that KSeF export writes.
CREATE TABLE IF NOT EXISTS KRAJ (
    ID_KRAJ BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    SKROT VARCHAR(255),
    KRAJ_UE BOOLEAN,
    PRIMARY KEY (ID_KRAJ)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Currencies (BrowserWaluty, EditorWaluta); KURS is the NBP mid rate that BrowserWaluty fetches
-- for the currencies listed here, WALUTA_UZYTA marks a currency used on a document.
CREATE TABLE IF NOT EXISTS WALUTA (
    ID_WALUTA BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    IDENTYFIKATOR VARCHAR(255),
    SYMBOL VARCHAR(255),
    KURS DECIMAL(19,6),
    PRZELICZNIK INT,
    WALUTA_UZYTA BOOLEAN,
    PRIMARY KEY (ID_WALUTA)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Remarks to documents (BrowserUwagi, EditorUwagi; 006 FormEditorDokument copies TRESC into
-- NAGLOWEK.UWAGI).
CREATE TABLE IF NOT EXISTS UWAGI (
    ID_UWAGI BIGINT NOT NULL,
    TRESC MEDIUMTEXT,
    PRIMARY KEY (ID_UWAGI)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Reasons of correction (BrowserPowodKorekty, EditorPowodKorekty; picked into
-- NAGLOWEK.POWOD_KOREKTY).
CREATE TABLE IF NOT EXISTS POWOD_KOREKTY (
    ID_POWOD_KOREKTY BIGINT NOT NULL,
    UWAGI MEDIUMTEXT,
    PRIMARY KEY (ID_POWOD_KOREKTY)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Tax offices (ConfigurationRachunek "Urząd skarbowy podatnika", JPKFA4: KodUrzedu).
CREATE TABLE IF NOT EXISTS URZAD_SKARBOWY (
    ID_URZAD_SKARBOWY BIGINT NOT NULL,
    KOD VARCHAR(255),
    NAZWA VARCHAR(255),
    PRIMARY KEY (ID_URZAD_SKARBOWY)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- ---------------------------------------------------------------------------------------------
-- KSeF
-- ---------------------------------------------------------------------------------------------

-- Invoices listed in KSeF (KSeF.cs, BrowserDokumentyKSeF, EditorRozliczDokumentKSeF,
-- EditorDokumentKSeFInformacje, EditorNaleznosc, BrowserDokumenty.WyslijDoKSeFClick).
-- DOCUMENT_TYPE is a DokumentKSeFTyp value.
CREATE TABLE IF NOT EXISTS _KSEF_DOCUMENT (
    ID__KSEF_DOCUMENT BIGINT NOT NULL,
    ID__KSEF_DOCUMENT_TYPE BIGINT,
    DOCUMENT_TYPE INT,
    KSEF_NUMBER VARCHAR(255),
    INVOICE_NUMBER VARCHAR(255),
    INVOICE_HASH VARCHAR(255),
    IDENTIFIER_VALUE VARCHAR(255),
    CONTRACTOR_IDENTIFIER VARCHAR(255),
    CONTRACTOR_NAME MEDIUMTEXT,
    CURRENCY_IDENTIFIER VARCHAR(255),
    NET_AMOUNT DECIMAL(19,4),
    VAT_AMOUNT DECIMAL(19,4),
    GROSS_AMOUNT DECIMAL(19,4),
    ISSUE_DATE DATETIME,
    INVOICING_DATE DATETIME,
    ACQUISITION_DATE DATETIME,
    PERMANENT_STORAGE_DATE DATETIME,
    XML MEDIUMTEXT,
    DOWNLOADED BOOLEAN,
    PAID BOOLEAN,
    DATE_PAID DATETIME,
    ATTENTION MEDIUMTEXT,
    PRIMARY KEY (ID__KSEF_DOCUMENT),
    KEY KSEF_NUMBER (KSEF_NUMBER)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Kinds of KSeF invoice (DokumentKSeFRodzaj: sale 1001 to 1012, purchase +1000, related +2000).
CREATE TABLE IF NOT EXISTS _KSEF_DOCUMENT_TYPE (
    ID__KSEF_DOCUMENT_TYPE BIGINT NOT NULL,
    IDENTIFIER VARCHAR(255),
    NAME VARCHAR(255),
    PRIMARY KEY (ID__KSEF_DOCUMENT_TYPE)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- ---------------------------------------------------------------------------------------------
-- Rows
-- ---------------------------------------------------------------------------------------------

-- The one user: active and without a password, so UserContext.Initialize logs in by itself.
-- Id 1 is the user EditorUser never deactivates; "admin" is UserContext's default last login.
INSERT IGNORE INTO _USER (ID__USER, LOGIN, PASSWORD, NAME, ACTIVE, PERMISSION_ADD, PERMISSION_EDIT, PERMISSION_DELETE, PERMISSION_CONFIGURATION) VALUES
    (1, 'admin', '', 'Administrator', TRUE, TRUE, TRUE, TRUE, TRUE);

-- E-mail texts of the printouts: 100 document (WydrukDokument), 200 transfer order
-- (WydrukPoleceniePrzelewu), 300 payment receipt (WydrukDowodWplaty), 400 payment demand
-- (WydrukWezwanieDoZaplaty), 500 interest note (WydrukNotaOdsetkowa).
INSERT IGNORE INTO EMAIL (ID_EMAIL, SUBJECT, CONTENT) VALUES
    (100, 'Dokument', 'Dzień dobry,\r\n\r\nw załączeniu przesyłamy dokument %DOKUMENT_NAZWA% nr %NUMER% z dnia %DATA_WYSTAWIENIA% na kwotę %WARTOSC_WALUTA% %WALUTA_SYMBOL%, płatny do dnia %DATA_TERMIN%.\r\n\r\nZ poważaniem'),
    (200, 'Polecenie przelewu', 'Dzień dobry,\r\n\r\nw załączeniu przesyłamy polecenie przelewu do dokumentu %DOKUMENT_NAZWA% nr %NUMER% na kwotę %WARTOSC_WALUTA% %WALUTA_SYMBOL%.\r\n\r\nZ poważaniem'),
    (300, 'Dowód wpłaty', 'Dzień dobry,\r\n\r\nw załączeniu przesyłamy dowód wpłaty do dokumentu %DOKUMENT_NAZWA% nr %NUMER% na kwotę %WARTOSC_WALUTA% %WALUTA_SYMBOL%.\r\n\r\nZ poważaniem'),
    (400, 'Wezwanie do zapłaty', 'Dzień dobry,\r\n\r\nw załączeniu przesyłamy wezwanie do zapłaty należności z dokumentu %DOKUMENT_NAZWA% nr %NUMER% z dnia %DATA_WYSTAWIENIA%, której termin płatności minął %DATA_TERMIN%.\r\n\r\nZ poważaniem'),
    (500, 'Nota odsetkowa', 'Dzień dobry,\r\n\r\nw załączeniu przesyłamy notę odsetkową za nieterminową zapłatę dokumentu %DOKUMENT_NAZWA% nr %NUMER% z dnia %DATA_WYSTAWIENIA%.\r\n\r\nZ poważaniem');

-- The kinds of TalroVia.Rachunek.Dokument.
INSERT IGNORE INTO DOKUMENT (ID_DOKUMENT, NAZWA) VALUES
    (1, 'Rachunek'),
    (2, 'Rachunek korekta'),
    (3, 'Rachunek w walucie'),
    (4, 'Rachunek korekta w walucie'),
    (5, 'Rachunek proforma'),
    (6, 'Rachunek proforma w walucie');

-- The printout's columns in print order; WydrukDokument shows LP, NAZWA, JM_IDENTYFIKATOR, ILOSC,
-- CENA and WARTOSC always, KOD, PKWIU and RABAT when a line fills them, EAN never.
INSERT IGNORE INTO WYDRUK (ID_WYDRUK, NAZWA, TYTUL, SZEROKOSC, WIDOCZNOSC, PRIORYTET) VALUES
    (1, 'LP', 'Lp', 4, TRUE, 1),
    (2, 'NAZWA', 'Nazwa towaru lub usługi', 12, TRUE, 2),
    (3, 'KOD', 'Kod', 10, TRUE, 3),
    (4, 'PKWIU', 'PKWiU / CN', 10, TRUE, 4),
    (5, 'EAN', 'Kod kreskowy', 12, FALSE, 5),
    (6, 'JM_IDENTYFIKATOR', 'JM', 6, TRUE, 6),
    (7, 'ILOSC', 'Ilość', 9, TRUE, 7),
    (8, 'CENA', 'Cena', 12, TRUE, 8),
    (9, 'RABAT', 'Rabat [%]', 7, TRUE, 9),
    (10, 'WARTOSC', 'Wartość', 12, TRUE, 10);

-- Kind 1000 is the one EditorDokument.ZapiszKontrahenta gives the buyers it saves.
INSERT IGNORE INTO KONTRAHENT_KATEGORIA (ID_KONTRAHENT_KATEGORIA, ID_KONTRAHENT_KATEGORIA_ID, IDENTYFIKATOR) VALUES
    (1000, 0, 'Odbiorcy');

-- EditorPozycja.ZapiszKartoteke puts new goods into the category of the lowest id.
INSERT IGNORE INTO KARTOTEKA_KATEGORIA (ID_KARTOTEKA_KATEGORIA, ID_KARTOTEKA_KATEGORIA_ID, IDENTYFIKATOR) VALUES
    (1, 0, 'Towary'),
    (2, 0, 'Usługi');

INSERT IGNORE INTO JM (ID_JM, IDENTYFIKATOR, NAZWA) VALUES
    (1, 'szt.', 'sztuka'),
    (2, 'usł.', 'usługa'),
    (3, 'godz.', 'godzina'),
    (4, 'kpl.', 'komplet'),
    (5, 'opak.', 'opakowanie'),
    (6, 'kg', 'kilogram'),
    (7, 't', 'tona'),
    (8, 'm', 'metr'),
    (9, 'mb', 'metr bieżący'),
    (10, 'm2', 'metr kwadratowy'),
    (11, 'm3', 'metr sześcienny'),
    (12, 'l', 'litr'),
    (13, 'km', 'kilometr');

-- Identifiers as KSeF export reads them (gotówka, karta, czek, kredyt, przelew, mobilna); a
-- deferred form (ZAPLACONO FALSE) leaves the document unpaid; "przelew" needs an account.
INSERT IGNORE INTO PLATNOSC (ID_PLATNOSC, IDENTYFIKATOR, ZAPLACONO) VALUES
    (1, 'gotówka', TRUE),
    (2, 'przelew', FALSE),
    (3, 'karta płatnicza', TRUE),
    (4, 'płatność mobilna', TRUE),
    (5, 'za pobraniem', FALSE),
    (6, 'kredyt kupiecki', FALSE),
    (7, 'czek', FALSE),
    (8, 'kompensata', FALSE);

-- Poland under the name the code looks for ("Polska") and the other EU member states.
INSERT IGNORE INTO KRAJ (ID_KRAJ, NAZWA, SKROT, KRAJ_UE) VALUES
    (1, 'Polska', 'PL', TRUE),
    (2, 'Austria', 'AT', TRUE),
    (3, 'Belgia', 'BE', TRUE),
    (4, 'Bułgaria', 'BG', TRUE),
    (5, 'Chorwacja', 'HR', TRUE),
    (6, 'Cypr', 'CY', TRUE),
    (7, 'Czechy', 'CZ', TRUE),
    (8, 'Dania', 'DK', TRUE),
    (9, 'Estonia', 'EE', TRUE),
    (10, 'Finlandia', 'FI', TRUE),
    (11, 'Francja', 'FR', TRUE),
    (12, 'Grecja', 'GR', TRUE),
    (13, 'Hiszpania', 'ES', TRUE),
    (14, 'Irlandia', 'IE', TRUE),
    (15, 'Litwa', 'LT', TRUE),
    (16, 'Luksemburg', 'LU', TRUE),
    (17, 'Łotwa', 'LV', TRUE),
    (18, 'Malta', 'MT', TRUE),
    (19, 'Niderlandy', 'NL', TRUE),
    (20, 'Niemcy', 'DE', TRUE),
    (21, 'Portugalia', 'PT', TRUE),
    (22, 'Rumunia', 'RO', TRUE),
    (23, 'Słowacja', 'SK', TRUE),
    (24, 'Słowenia', 'SI', TRUE),
    (25, 'Szwecja', 'SE', TRUE),
    (26, 'Węgry', 'HU', TRUE),
    (27, 'Włochy', 'IT', TRUE);

-- The currencies of TalroVia.Faktura.Waluta that can be chosen, with its symbols; PLN is the
-- domestic one (rate 1, left out of the currency field of a document).
INSERT IGNORE INTO WALUTA (ID_WALUTA, NAZWA, IDENTYFIKATOR, SYMBOL, KURS, PRZELICZNIK, WALUTA_UZYTA) VALUES
    (1, 'Polski złoty', 'PLN', 'zł', 1, 1, FALSE),
    (2, 'Euro', 'EUR', '€', NULL, 1, FALSE),
    (3, 'Dolar amerykański', 'USD', '$', NULL, 1, FALSE),
    (4, 'Funt brytyjski', 'GBP', '£', NULL, 1, FALSE),
    (5, 'Frank szwajcarski', 'CHF', 'CHF', NULL, 1, FALSE),
    (6, 'Forint węgierski', 'HUF', 'HUF', NULL, 1, FALSE),
    (7, 'Hrywna ukraińska', 'UAH', 'UAH', NULL, 1, FALSE),
    (8, 'Jen japoński', 'JPY', '¥', NULL, 1, FALSE),
    (9, 'Korona czeska', 'CZK', 'CZK', NULL, 1, FALSE),
    (10, 'Korona duńska', 'DKK', 'DKK', NULL, 1, FALSE),
    (11, 'Korona islandzka', 'ISK', 'ISK', NULL, 1, FALSE),
    (12, 'Korona norweska', 'NOK', 'NOK', NULL, 1, FALSE),
    (13, 'Korona szwedzka', 'SEK', 'SEK', NULL, 1, FALSE),
    (14, 'Lej rumuński', 'RON', 'RON', NULL, 1, FALSE),
    (15, 'Lew bułgarski', 'BGN', 'BGN', NULL, 1, FALSE);

INSERT IGNORE INTO POWOD_KOREKTY (ID_POWOD_KOREKTY, UWAGI) VALUES
    (1, 'Błąd w cenie'),
    (2, 'Błąd w ilości'),
    (3, 'Zwrot towaru'),
    (4, 'Udzielenie rabatu'),
    (5, 'Błędne dane nabywcy');

-- DokumentKSeFRodzaj: the same twelve kinds for sale (1001), purchase (2001) and related (3001)
-- invoices.
INSERT IGNORE INTO _KSEF_DOCUMENT_TYPE (ID__KSEF_DOCUMENT_TYPE, IDENTIFIER, NAME) VALUES
    (1001, 'Vat', 'Faktura podstawowa'),
    (1002, 'Zal', 'Faktura zaliczkowa'),
    (1003, 'Kor', 'Faktura korygująca'),
    (1004, 'Roz', 'Faktura końcowa'),
    (1005, 'Upr', 'Faktura uproszczona'),
    (1006, 'KorZal', 'Faktura zaliczkowa korekta'),
    (1007, 'KorRoz', 'Faktura końcowa korekta'),
    (1008, 'VatPef', 'Faktura PEF'),
    (1009, 'VatPefSp', 'Faktura PEF specjalizowana'),
    (1010, 'KorPef', 'Faktura PEF korekta'),
    (1011, 'VatRr', 'Faktura RR'),
    (1012, 'KorVatRr', 'Faktura RR korekta'),
    (2001, 'Vat', 'Faktura podstawowa'),
    (2002, 'Zal', 'Faktura zaliczkowa'),
    (2003, 'Kor', 'Faktura korygująca'),
    (2004, 'Roz', 'Faktura końcowa'),
    (2005, 'Upr', 'Faktura uproszczona'),
    (2006, 'KorZal', 'Faktura zaliczkowa korekta'),
    (2007, 'KorRoz', 'Faktura końcowa korekta'),
    (2008, 'VatPef', 'Faktura PEF'),
    (2009, 'VatPefSp', 'Faktura PEF specjalizowana'),
    (2010, 'KorPef', 'Faktura PEF korekta'),
    (2011, 'VatRr', 'Faktura RR'),
    (2012, 'KorVatRr', 'Faktura RR korekta'),
    (3001, 'Vat', 'Faktura podstawowa'),
    (3002, 'Zal', 'Faktura zaliczkowa'),
    (3003, 'Kor', 'Faktura korygująca'),
    (3004, 'Roz', 'Faktura końcowa'),
    (3005, 'Upr', 'Faktura uproszczona'),
    (3006, 'KorZal', 'Faktura zaliczkowa korekta'),
    (3007, 'KorRoz', 'Faktura końcowa korekta'),
    (3008, 'VatPef', 'Faktura PEF'),
    (3009, 'VatPefSp', 'Faktura PEF specjalizowana'),
    (3010, 'KorPef', 'Faktura PEF korekta'),
    (3011, 'VatRr', 'Faktura RR'),
    (3012, 'KorVatRr', 'Faktura RR korekta');

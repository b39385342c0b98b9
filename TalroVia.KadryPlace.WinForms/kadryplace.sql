-- Database of the KadryPlace program (008, Kadry i płace) on MariaDB 10.11: the tables and
-- columns that the KadryPlace module (TalroVia/src/KadryPlace), the e-declarations it offers
-- (BrowserEdeklaracje, the PIT-11, PIT-4R and IFT-1R forms) and the library (Galnevex.Library)
-- read and write, and the dictionary rows its jobs need.
-- Runs on an empty database and again on a filled one: tables are created when missing, rows are
-- added when their id is free.
--   scripts/mariadb.sh kadryplace kadryplace kadryplace
--   mysql -h 127.0.0.1 -u kadryplace -pkadryplace kadryplace < TalroVia.KadryPlace.WinForms/kadryplace.sql
-- Conventions of rachunek.sql: the identity of table T is its first column ID_T (ids from
-- DataBase.GetId), a link to table U is ID_U; yes/no columns are BOOLEAN, money is DECIMAL(19,4),
-- rates and shares DECIMAL(19,6); a time is kept as hours X_G and minutes X_M. Every column but
-- the identity takes NULL.
-- The reorganisation helpers of KadryPlace.Reorganization.cs and KadryPlace.UpdateSettings.cs
-- (older column layouts moved into this one) are called nowhere: KadryPlace has no
-- DataBaseReorganization. The columns only they touch (UMOWA.IMIE, PRACOWNIK.JEST_PPK,
-- WYPLATA.PPK_PRACODAWCA_PROCENT...) are left out.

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

-- ---------------------------------------------------------------------------------------------
-- Employees, contracts, attendance and pay
-- ---------------------------------------------------------------------------------------------

-- Employees (EditorPracownik, BrowserPracownicy; PracownikZatrudnienie keeps DATA_OD, DATA_DO and
-- ZATRUDNIONY from the contracts; the prints and KEDU read them as P). RODZAJ_DOKUMENTU is a
-- DokumentTozsamosci value. The tax and insurance columns are the defaults EditorPracownik writes
-- for a new employee.
CREATE TABLE IF NOT EXISTS PRACOWNIK (
    ID_PRACOWNIK BIGINT NOT NULL,
    PESEL VARCHAR(255),
    NIP VARCHAR(255),
    NAZWISKO VARCHAR(255),
    IMIE VARCHAR(255),
    IMIE2 VARCHAR(255),
    IMIE_OJCA VARCHAR(255),
    IMIE_MATKI VARCHAR(255),
    DATA_URODZENIA DATETIME,
    RODZAJ_DOKUMENTU INT,
    NUMER_DOKUMENTU VARCHAR(255),
    ID_KRAJ BIGINT,
    KONTO VARCHAR(255),
    ID_URZAD_SKARBOWY BIGINT,
    ADRES MEDIUMTEXT,
    KOD_POCZTOWY VARCHAR(255),
    MIEJSCOWOSC VARCHAR(255),
    GMINA VARCHAR(255),
    POWIAT VARCHAR(255),
    WOJEWODZTWO VARCHAR(255),
    ZAMIESZKANIE_ADRES VARCHAR(255),
    ZAMIESZKANIE_KOD_POCZTOWY VARCHAR(255),
    ZAMIESZKANIE_MIEJSCOWOSC VARCHAR(255),
    ZAMIESZKANIE_GMINA VARCHAR(255),
    ZAMIESZKANIE_POWIAT VARCHAR(255),
    ZAMIESZKANIE_WOJEWODZTWO VARCHAR(255),
    KORESPONDENCJA_ADRES VARCHAR(255),
    KORESPONDENCJA_KOD_POCZTOWY VARCHAR(255),
    KORESPONDENCJA_MIEJSCOWOSC VARCHAR(255),
    KORESPONDENCJA_GMINA VARCHAR(255),
    KORESPONDENCJA_POWIAT VARCHAR(255),
    KORESPONDENCJA_WOJEWODZTWO VARCHAR(255),
    TELEFON VARCHAR(255),
    EMAIL VARCHAR(255),
    DATA_BHP DATETIME,
    DATA_BADANIA DATETIME,
    DATA_OD DATETIME,
    DATA_DO DATETIME,
    ZATRUDNIONY BOOLEAN,
    ILOSC_DNI_URLOPU INT,
    KOD_UBEZPIECZENIA VARCHAR(255),
    UWZGLEDNIJ_KWOTE_WOLNA BOOLEAN,
    MINIMALNA_PODSTAWA_CHOROBOWEGO BOOLEAN,
    ID_KOSZT_UZYSKANIA BIGINT,
    PROG_PODATKOWY INT,
    KWOTA_ZMNIEJSZAJACA_PODATEK INT,
    PPK_PRACOWNIK_PROCENT DECIMAL(19,6),
    ULGA_DLA_SREDNIEJ_RODZAJ INT,
    PRIMARY KEY (ID_PRACOWNIK),
    KEY PESEL (PESEL)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Contracts and annexes (EditorUmowa, EditorUmowaNowa, EditorUmowaAneks, EditorSwiadectwoPracy,
-- BrowserUmowy; Wynagrodzenia, KEDU, the prints read them as U). ID_ZATRUDNIENIE is a
-- RodzajZatrudnienia value, ID_PLATNOSC a FormaPlatnosciWynagrodzenia value, ID_KOSZT_UZYSKANIA a
-- KosztUzyskania value, PROG_PODATKOWY a RodzajPodatku value, ID_ZWOLNIENIE a RodzajZwolnienia
-- value; HARMONOGRAM_<day> is the day's working time, GODZINY_<day>_START/KONIEC its hours;
-- ETATOZN and BRUTTO are written on saving; SWIADECTWO_PRACY holds the work certificate as XML.
CREATE TABLE IF NOT EXISTS UMOWA (
    ID_UMOWA BIGINT NOT NULL,
    ID_PRACOWNIK BIGINT,
    ID_ZATRUDNIENIE BIGINT,
    ANEKS BOOLEAN,
    ID_UMOWA_ANEKSOWANA BIGINT,
    KOLEJNOSC_ANEKSU INT,
    DATA_UMOWY DATETIME,
    DATA_ZATRUDNIENIA DATETIME,
    DATA_WYGASNIECIA DATETIME,
    WIDOCZNA_DATA_WYGASNIECIA BOOLEAN,
    ID_DZIAL BIGINT,
    ID_STANOWISKO BIGINT,
    RODZAJ MEDIUMTEXT,
    MIEJSCE MEDIUMTEXT,
    ETAT INT,
    ETAT_PRZEZ INT,
    ETATOZN VARCHAR(255),
    PELEN_ETAT INT,
    PELEN_ETAT_MIN INT,
    RODZAJ_WYNAGRODZENIA INT,
    PLACA_PODSTAWOWA DECIMAL(19,4),
    DODATEK1 DECIMAL(19,4),
    DODATEK2 DECIMAL(19,4),
    DODATEK3 DECIMAL(19,4),
    STAWKA_GODZINOWA DECIMAL(19,4),
    BRUTTO DECIMAL(19,4),
    DODATEK DECIMAL(19,4),
    INNE_SWIADCZENIA DECIMAL(19,4),
    UBEZPIECZENIE DECIMAL(19,4),
    ZAJECIE_KOMORNICZE DECIMAL(19,4),
    INNE DECIMAL(19,4),
    ID_PLATNOSC BIGINT,
    INNE_WARUNKI MEDIUMTEXT,
    PRZYCZYNY MEDIUMTEXT,
    INNE_POSTANOWIENIA MEDIUMTEXT,
    PRZEDLUZENIE_MIESIAC BOOLEAN,
    PRZEDLUZENIE_URLOP BOOLEAN,
    OKRES_PO_PROBIE MEDIUMTEXT,
    MAKSYMALNA_ILOSC_GODZIN INT,
    ILOSC_DNI_URLOPU INT,
    OKRES_WYPOWIEDZENIA INT,
    TYGODNIE_WYPOWIEDZENIA INT,
    TERMIN_PLATNOSCI INT,
    KARA_UMOWNA DECIMAL(19,4),
    HARMONOGRAM_PONIEDZIALEK_G INT,
    HARMONOGRAM_PONIEDZIALEK_M INT,
    HARMONOGRAM_WTOREK_G INT,
    HARMONOGRAM_WTOREK_M INT,
    HARMONOGRAM_SRODA_G INT,
    HARMONOGRAM_SRODA_M INT,
    HARMONOGRAM_CZWARTEK_G INT,
    HARMONOGRAM_CZWARTEK_M INT,
    HARMONOGRAM_PIATEK_G INT,
    HARMONOGRAM_PIATEK_M INT,
    HARMONOGRAM_SOBOTA_G INT,
    HARMONOGRAM_SOBOTA_M INT,
    HARMONOGRAM_NIEDZIELA_G INT,
    HARMONOGRAM_NIEDZIELA_M INT,
    GODZINY_PONIEDZIALEK_START_G INT,
    GODZINY_PONIEDZIALEK_START_M INT,
    GODZINY_PONIEDZIALEK_KONIEC_G INT,
    GODZINY_PONIEDZIALEK_KONIEC_M INT,
    GODZINY_WTOREK_START_G INT,
    GODZINY_WTOREK_START_M INT,
    GODZINY_WTOREK_KONIEC_G INT,
    GODZINY_WTOREK_KONIEC_M INT,
    GODZINY_SRODA_START_G INT,
    GODZINY_SRODA_START_M INT,
    GODZINY_SRODA_KONIEC_G INT,
    GODZINY_SRODA_KONIEC_M INT,
    GODZINY_CZWARTEK_START_G INT,
    GODZINY_CZWARTEK_START_M INT,
    GODZINY_CZWARTEK_KONIEC_G INT,
    GODZINY_CZWARTEK_KONIEC_M INT,
    GODZINY_PIATEK_START_G INT,
    GODZINY_PIATEK_START_M INT,
    GODZINY_PIATEK_KONIEC_G INT,
    GODZINY_PIATEK_KONIEC_M INT,
    GODZINY_SOBOTA_START_G INT,
    GODZINY_SOBOTA_START_M INT,
    GODZINY_SOBOTA_KONIEC_G INT,
    GODZINY_SOBOTA_KONIEC_M INT,
    GODZINY_NIEDZIELA_START_G INT,
    GODZINY_NIEDZIELA_START_M INT,
    GODZINY_NIEDZIELA_KONIEC_G INT,
    GODZINY_NIEDZIELA_KONIEC_M INT,
    KOD_UBEZPIECZENIA VARCHAR(255),
    KOD_ZAWODU VARCHAR(255),
    UWZGLEDNIJ_EMERYTALNE BOOLEAN,
    UWZGLEDNIJ_RENTOWE BOOLEAN,
    UWZGLEDNIJ_CHOROBOWE BOOLEAN,
    UWZGLEDNIJ_ZDROWOTNE BOOLEAN,
    UWZGLEDNIJ_WYPADKOWE BOOLEAN,
    UWZGLEDNIJ_FUNDUSZ_PRACY BOOLEAN,
    UWZGLEDNIJ_FGSP BOOLEAN,
    ODPROWADZAJ_FEP BOOLEAN,
    MINIMALNA_PODSTAWA_CHOROBOWEGO BOOLEAN,
    ZASILEK_PO14 BOOLEAN,
    UWZGLEDNIJ_KWOTE_WOLNA BOOLEAN,
    ZEROWY_PIT BOOLEAN,
    PIT0_SENIOR BOOLEAN,
    PRZENIESIENIE_PRAW BOOLEAN,
    PONIZEJ_PODATEK_ZRYCZALTOWANY BOOLEAN,
    ID_KOSZT_UZYSKANIA BIGINT,
    PROCENT_TWORCA DECIMAL(19,6),
    PROG_PODATKOWY INT,
    ULGA_DLA_SREDNIEJ_RODZAJ INT,
    KWOTA_ZMNIEJSZAJACA_PODATEK INT,
    JEST_PPK BOOLEAN,
    PPK_PRACOWNIK_PROCENT DECIMAL(19,6),
    UWAGI MEDIUMTEXT,
    UKRYJ_NA_LISCIE BOOLEAN,
    ZWOLNIONY BOOLEAN,
    DATA_ZWOLNIENIA DATETIME,
    ID_ZWOLNIENIE BIGINT,
    PODSTAWA_ZWOLNIENIA MEDIUMTEXT,
    SWIADECTWO_PRACY MEDIUMTEXT,
    PRIMARY KEY (ID_UMOWA),
    KEY ID_PRACOWNIK (ID_PRACOWNIK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Attendance lists, one per contract and month (Wynagrodzenia.AktywujMiesiac, EditorObecnosci,
-- ObecnoscHelper, BrowserListyObecnosci). The day counters after SILA_WYZSZA_M are named by the
-- IDENTYFIKATOR and WSPOLNY of NIEOBECNOSC (each day adds one to both of its kind).
CREATE TABLE IF NOT EXISTS OBECNOSC (
    ID_OBECNOSC BIGINT NOT NULL,
    ID_PRACOWNIK BIGINT,
    ID_UMOWA BIGINT,
    ID_MIESIAC BIGINT,
    ROK INT,
    MIESIAC INT,
    PELNY_MIESIAC BOOLEAN,
    ILOSC_FAKTYCZNA_G INT,
    ILOSC_FAKTYCZNA_M INT,
    ILOSC_CALKOWITA_G INT,
    ILOSC_CALKOWITA_M INT,
    ILOSC_NORMATYWNA_G INT,
    ILOSC_NORMATYWNA_M INT,
    NORMATYWNA_ILOSC_DNI INT,
    NADGODZINY50_G INT,
    NADGODZINY50_M INT,
    NADGODZINY100_G INT,
    NADGODZINY100_M INT,
    SWIETA_G INT,
    SWIETA_M INT,
    DNI_WOLNE_G INT,
    DNI_WOLNE_M INT,
    NOCKI_G INT,
    NOCKI_M INT,
    DUZYR_G INT,
    DUZYR_M INT,
    MLODOCIANY_G INT,
    MLODOCIANY_M INT,
    INNE_G INT,
    INNE_M INT,
    PRZERWA_G INT,
    PRZERWA_M INT,
    PLATNA_OPIEKA_DZIECKO_G INT,
    PLATNA_OPIEKA_DZIECKO_M INT,
    SILA_WYZSZA_G INT,
    SILA_WYZSZA_M INT,
    OBECNY INT,
    URLOP_WYPOCZYNKOWY INT,
    URLOP_NA_ZADANIE INT,
    URLOP_SZKOLENIOWY INT,
    URLOP_MACIERZYNSKI INT,
    URLOP_OJCOWSKI INT,
    URLOP_WYCHOWAWCZY INT,
    URLOP_RODZICIELSKI INT,
    URLOP_RODZICIELSKI_815 INT,
    URLOP_BEZPLATNY INT,
    URLOP_OPIEKUNCZY INT,
    URLOP_OKOLICZNOSCIOWY INT,
    ZWOLNIENIE INT,
    CHOROBOWE INT,
    NIEZDOLNOSC_ROBOCZE INT,
    ZASILEK_REHABILITACYJNY INT,
    OPIEKA INT,
    USPRAWIEDLIWIONE INT,
    NIEOBECNOSC_USPRAWIEDLIWIONA_BEZPLATNA INT,
    NIEUSPRAWIEDLIWIONE INT,
    DELEGACJA INT,
    PAKIET_MOBILNOSCI INT,
    HONOROWE_KRWIODASTWO INT,
    PRZESTOJ INT,
    INNE INT,
    PRIMARY KEY (ID_OBECNOSC),
    KEY ID_UMOWA (ID_UMOWA),
    KEY ID_MIESIAC (ID_MIESIAC)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Attendance days (Wynagrodzenia.AktywujMiesiac, EditorDzien, OperacjeObecnosci,
-- BrowserEwidencjaCzasuPracy). ID_NIEOBECNOSC is the kind of day; NIEDOTYCZY marks a day outside
-- the contract.
CREATE TABLE IF NOT EXISTS OBECNOSC_DZIEN (
    ID_OBECNOSC_DZIEN BIGINT NOT NULL,
    ID_OBECNOSC BIGINT,
    ID_NIEOBECNOSC BIGINT,
    DZIEN INT,
    ROK INT,
    MIESIAC INT,
    DATA DATETIME,
    OBECNY BOOLEAN,
    NIEDOTYCZY BOOLEAN,
    GODZINY_START_G INT,
    GODZINY_START_M INT,
    GODZINY_KONIEC_G INT,
    GODZINY_KONIEC_M INT,
    ILOSC_FAKTYCZNA_G INT,
    ILOSC_FAKTYCZNA_M INT,
    ILOSC_NORMATYWNA_G INT,
    ILOSC_NORMATYWNA_M INT,
    NADGODZINY50_G INT,
    NADGODZINY50_M INT,
    NADGODZINY100_G INT,
    NADGODZINY100_M INT,
    SWIETA_G INT,
    SWIETA_M INT,
    DNI_WOLNE_G INT,
    DNI_WOLNE_M INT,
    NOCKI_G INT,
    NOCKI_M INT,
    DUZYR_G INT,
    DUZYR_M INT,
    MLODOCIANY_G INT,
    MLODOCIANY_M INT,
    INNE_G INT,
    INNE_M INT,
    PRZERWA_G INT,
    PRZERWA_M INT,
    PLATNA_OPIEKA_DZIECKO_G INT,
    PLATNA_OPIEKA_DZIECKO_M INT,
    SILA_WYZSZA_G INT,
    SILA_WYZSZA_M INT,
    ZWROT_DELEGACJI DECIMAL(19,4),
    KOMENTARZ MEDIUMTEXT,
    PRIMARY KEY (ID_OBECNOSC_DZIEN),
    KEY ID_OBECNOSC (ID_OBECNOSC)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Pay, one row per contract and month (Wynagrodzenia, EditorPlaca, BrowserPlace, the payroll
-- prints, KEDU, KsiegowanieListPlac, the PIT forms). The contribution and tax switches are copied
-- from the contract when the pay is computed.
CREATE TABLE IF NOT EXISTS WYPLATA (
    ID_WYPLATA BIGINT NOT NULL,
    ID_PRACOWNIK BIGINT,
    ID_UMOWA BIGINT,
    ID_MIESIAC BIGINT,
    ROK INT,
    MIESIAC INT,
    DATA DATETIME,
    ZAPLACONO BOOLEAN,
    ID_PLATNOSC BIGINT,
    RECZNE_WPROWADZANIE BOOLEAN,
    RODZAJ_WYNAGRODZENIA INT,
    PLACA_PODSTAWOWA DECIMAL(19,4),
    DODATEK1 DECIMAL(19,4),
    DODATEK2 DECIMAL(19,4),
    DODATEK3 DECIMAL(19,4),
    STAWKA_GODZINOWA DECIMAL(19,4),
    NADGODZINY DECIMAL(19,4),
    NOCKI DECIMAL(19,4),
    URLOP DECIMAL(19,4),
    WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES DECIMAL(19,4),
    WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI DECIMAL(19,4),
    ZASILEK DECIMAL(19,4),
    TYLKO_ZASILEK BOOLEAN,
    PODSTAWA_CHOROBOWEGO DECIMAL(19,4),
    SREDNIA DECIMAL(19,4),
    SREDNIA_WYLICZONA DECIMAL(19,4),
    KWOTA_URLOP DECIMAL(19,4),
    KWOTA_URLOP_WYLICZONA DECIMAL(19,4),
    EKWIWALENT_URLOPOWY DECIMAL(19,4),
    EKWIWALENT_DNI DECIMAL(19,6),
    PODSTAWA_EKWIWALENT DECIMAL(19,4),
    PODSTAWA_CALOSCI_EKWIWALENTU DECIMAL(19,4),
    SWIADCZENIE_PODLEGAJACE_ZUS DECIMAL(19,4),
    SWIADCZENIE_PODLEGAJACE_PDOF DECIMAL(19,4),
    DODATEK DECIMAL(19,4),
    INNE_SWIADCZENIA DECIMAL(19,4),
    ZWROT_DELEGACJI DECIMAL(19,4),
    WIRTUALNA_DIETA DECIMAL(19,4),
    JEST_DELEGACJA BOOLEAN,
    BRUTTO DECIMAL(19,4),
    STOSUNEK DECIMAL(19,6),
    PELNY_MIESIAC BOOLEAN,
    UWZGLEDNIJ_EMERYTALNE BOOLEAN,
    UWZGLEDNIJ_RENTOWE BOOLEAN,
    UWZGLEDNIJ_CHOROBOWE BOOLEAN,
    UWZGLEDNIJ_ZDROWOTNE BOOLEAN,
    UWZGLEDNIJ_WYPADKOWE BOOLEAN,
    UWZGLEDNIJ_FUNDUSZ_PRACY BOOLEAN,
    UWZGLEDNIJ_FGSP BOOLEAN,
    ODPROWADZAJ_FEP BOOLEAN,
    UWZGLEDNIJ_KWOTE_WOLNA BOOLEAN,
    ZEROWY_PIT BOOLEAN,
    PIT0_SENIOR BOOLEAN,
    PONIZEJ_PODATEK_ZRYCZALTOWANY BOOLEAN,
    ALGORYTM2021 BOOLEAN,
    ID_KOSZT_UZYSKANIA BIGINT,
    PROCENT_TWORCA DECIMAL(19,6),
    PROG_PODATKOWY INT,
    ULGA_DLA_SREDNIEJ_RODZAJ INT,
    ULGA_DLA_SREDNIEJ DECIMAL(19,4),
    KWOTA_ZMNIEJSZAJACA_PODATEK INT,
    PODSTAWA_NALICZANIA_SPOLECZNEGO DECIMAL(19,4),
    SKLADKA_UBEZPIECZENIA_EMERYTALNEGO DECIMAL(19,4),
    SKLADKA_UBEZPIECZENIA_RENTOWEGO DECIMAL(19,4),
    SKLADKA_UBEZPIECZENIA_CHOROBOWEGO DECIMAL(19,4),
    SUMA_UBEZPIECZEN_SPOLECZNYCH DECIMAL(19,4),
    SPOLECZNE_DO_ODLICZENIA DECIMAL(19,4),
    PODSTAWA_NALICZANIA_ZDROWOTNEGO DECIMAL(19,4),
    SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO DECIMAL(19,4),
    ODLICZENIE_SKLADKI_ZDROWOTNEJ DECIMAL(19,4),
    KOSZT_UZYSKANIA DECIMAL(19,4),
    PODSTAWA_OPODATKOWANIA DECIMAL(19,4),
    KWOTA_ZMNIEJSZAJACA_ZALICZKE DECIMAL(19,4),
    ZALICZKA_PODATEK DECIMAL(19,4),
    POBRANA_ZALICZKA DECIMAL(19,4),
    JEST_PPK BOOLEAN,
    PPK_PRACOWNIK DECIMAL(19,4),
    PPK_PRACODAWCA DECIMAL(19,4),
    UBEZPIECZENIE DECIMAL(19,4),
    ZAJECIE_KOMORNICZE DECIMAL(19,4),
    INNE DECIMAL(19,4),
    POTRACENIA DECIMAL(19,4),
    WYPLATA DECIMAL(19,4),
    PRACODAWCA_SKLADKA_EMERYTALNA DECIMAL(19,4),
    PRACODAWCA_SKLADKA_RENTOWA DECIMAL(19,4),
    PRACODAWCA_SKLADKA_CHOROBOWA DECIMAL(19,4),
    PRACODAWCA_SKLADKA_WYPADKOWA DECIMAL(19,4),
    PRACODAWCA_FP DECIMAL(19,4),
    PRACODAWCA_FGSP DECIMAL(19,4),
    PRACODAWCA_FEP DECIMAL(19,4),
    SUMA_SKLADEK_PRACODAWCY DECIMAL(19,4),
    CALKOWITY_KOSZT DECIMAL(19,4),
    NUMER_RACHUNKU INT,
    ZWOLNIONY BOOLEAN,
    DATA_ZWOLNIENIA DATETIME,
    PRIMARY KEY (ID_WYPLATA),
    KEY ID_UMOWA (ID_UMOWA),
    KEY ID_MIESIAC (ID_MIESIAC)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Months of the payroll (Wynagrodzenia.AktywujMiesiac, BrowserWidokOkresow); ZAMKNIETY locks the
-- month, ZAKSIEGOWANY is a StatusKsiegowania value (KsiegowanieListPlac).
CREATE TABLE IF NOT EXISTS MIESIAC (
    ID_MIESIAC BIGINT NOT NULL,
    ROK INT,
    MIESIAC INT,
    ZAMKNIETY BOOLEAN,
    ZAKSIEGOWANY INT,
    PRIMARY KEY (ID_MIESIAC)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Contract templates (Pracownicy_Umowy.cs: BrowserWzorceUmow, EditorWzorzecUmowy; EditorUmowaNowa
-- copies them into a new contract).
CREATE TABLE IF NOT EXISTS WZOR_UMOWY (
    ID_WZOR_UMOWY BIGINT NOT NULL,
    IDENTYFIKATOR VARCHAR(255),
    ID_ZATRUDNIENIE BIGINT,
    ID_DZIAL BIGINT,
    ID_STANOWISKO BIGINT,
    RODZAJ MEDIUMTEXT,
    MIEJSCE MEDIUMTEXT,
    RODZAJ_WYNAGRODZENIA INT,
    PLACA_PODSTAWOWA DECIMAL(19,4),
    DODATEK1 DECIMAL(19,4),
    DODATEK2 DECIMAL(19,4),
    DODATEK3 DECIMAL(19,4),
    STAWKA_GODZINOWA DECIMAL(19,4),
    INNE_WARUNKI MEDIUMTEXT,
    INNE_POSTANOWIENIA MEDIUMTEXT,
    PRZYCZYNY MEDIUMTEXT,
    OKRES_WYPOWIEDZENIA INT,
    TYGODNIE_WYPOWIEDZENIA INT,
    ID_PLATNOSC BIGINT,
    TERMIN_PLATNOSCI INT,
    KARA_UMOWNA DECIMAL(19,4),
    MAKSYMALNA_ILOSC_GODZIN INT,
    PRIMARY KEY (ID_WZOR_UMOWY)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- ZUS declarations as KEDU files (BrowserDeklaracjeZUS, EditorDeklaracjaZUS, GridDokumentyZUS);
-- RODZAJ is a RodzajDeklaracjiZUS value.
CREATE TABLE IF NOT EXISTS DEKLARACJA_ZUS (
    ID_DEKLARACJA_ZUS BIGINT NOT NULL,
    RODZAJ INT,
    ROK INT,
    MIESIAC INT,
    OKRES VARCHAR(255),
    DOKUMENTY MEDIUMTEXT,
    XML MEDIUMTEXT,
    PRIMARY KEY (ID_DEKLARACJA_ZUS)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- The e-declarations register (BrowserEdeklaracje, EditorDokumentyElektroniczne and the forms,
-- as in faktura.sql); ID_PRACOWNIK links a PIT-11 or IFT-1R to its employee (BrowserPracownicy
-- shows an employee's declarations below the list).
CREATE TABLE IF NOT EXISTS _JPK_REGISTER (
    ID__JPK_REGISTER BIGINT NOT NULL,
    AUTHORIZATION2 INT,
    DATE_CREATE DATETIME,
    DATE_DELIVERY DATETIME,
    DATE_SEND DATETIME,
    DATE_UPDATE DATETIME,
    DELIVERED BOOLEAN,
    DOCUMENT_TYPE INT,
    FORM_CODE INT,
    IS_UPO BOOLEAN,
    MESSAGE MEDIUMTEXT,
    PERIOD VARCHAR(255),
    PURPOSE_SUBMITTING INT,
    REFERENCE_NUMBER VARCHAR(255),
    STATUS INT,
    UPO MEDIUMTEXT,
    XML MEDIUMTEXT,
    ID_PRACOWNIK BIGINT,
    PRIMARY KEY (ID__JPK_REGISTER)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- ---------------------------------------------------------------------------------------------
-- Dictionaries
-- ---------------------------------------------------------------------------------------------

-- Kinds of contract (RodzajZatrudnienia); the lists show NAZWA through ID_ZATRUDNIENIE.
CREATE TABLE IF NOT EXISTS ZATRUDNIENIE (
    ID_ZATRUDNIENIE BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    PRIMARY KEY (ID_ZATRUDNIENIE)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Ways of ending a contract (RodzajZwolnienia; the work certificate prints NAZWA).
CREATE TABLE IF NOT EXISTS ZWOLNIENIE (
    ID_ZWOLNIENIE BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    PRIMARY KEY (ID_ZWOLNIENIE)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Kinds of attendance day (RodzajNieobecnosci; EditorDzien, EditorWpiszNieobecnosci, the
-- attendance prints). IDENTYFIKATOR and WSPOLNY name the OBECNOSC counters the kind adds to, KOD
-- is the ZUS code KEDU writes for a benefit period, SYMBOL the mark on the attendance lists; rows
-- 31 and 32 are the user's own kinds (ConfigurationKadryPlace).
CREATE TABLE IF NOT EXISTS NIEOBECNOSC (
    ID_NIEOBECNOSC BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    SYMBOL VARCHAR(255),
    IDENTYFIKATOR VARCHAR(255),
    WSPOLNY VARCHAR(255),
    KOD VARCHAR(255),
    PRIORYTET INT,
    PRIMARY KEY (ID_NIEOBECNOSC)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Departments (BrowserDzialy, EditorDzial; UMOWA.ID_DZIAL).
CREATE TABLE IF NOT EXISTS DZIAL (
    ID_DZIAL BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    PRIMARY KEY (ID_DZIAL)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Positions (BrowserStanowiska, EditorStanowisko; UMOWA.ID_STANOWISKO).
CREATE TABLE IF NOT EXISTS STANOWISKO (
    ID_STANOWISKO BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    PRIMARY KEY (ID_STANOWISKO)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Countries (BrowserKraje, EditorKraje; PRACOWNIK.ID_KRAJ, the country issuing the document).
CREATE TABLE IF NOT EXISTS KRAJ (
    ID_KRAJ BIGINT NOT NULL,
    NAZWA VARCHAR(255),
    SKROT VARCHAR(255),
    PRIMARY KEY (ID_KRAJ)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Tax offices (BrowserUrzedySkarbowe, EditorUrzadSkarbowy; PRACOWNIK.ID_URZAD_SKARBOWY, the
-- setting DaneFirmy/UrzadSkarbowy by NAZWA; the PIT forms write KOD as KodUrzedu). It ships empty,
-- as in rachunek.sql: the official list of offices is not at hand.
CREATE TABLE IF NOT EXISTS URZAD_SKARBOWY (
    ID_URZAD_SKARBOWY BIGINT NOT NULL,
    KOD VARCHAR(255),
    TYP INT,
    NAZWA VARCHAR(255),
    ADRES VARCHAR(255),
    KOD_POCZTOWY VARCHAR(255),
    MIEJSCOWOSC VARCHAR(255),
    WOJEWODZTWO VARCHAR(255),
    TELEFON VARCHAR(255),
    FAX VARCHAR(255),
    EMAIL VARCHAR(255),
    PRIMARY KEY (ID_URZAD_SKARBOWY)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- ---------------------------------------------------------------------------------------------
-- Rows
-- ---------------------------------------------------------------------------------------------

-- The one user: active and without a password, so UserContext.Initialize logs in by itself.
INSERT IGNORE INTO _USER (ID__USER, LOGIN, PASSWORD, NAME, ACTIVE, PERMISSION_ADD, PERMISSION_EDIT, PERMISSION_DELETE, PERMISSION_CONFIGURATION) VALUES
    (1, 'admin', '', 'Administrator', TRUE, TRUE, TRUE, TRUE, TRUE);

-- RodzajZatrudnienia.
INSERT IGNORE INTO ZATRUDNIENIE (ID_ZATRUDNIENIE, NAZWA) VALUES
    (1, 'Okres próbny'),
    (2, 'Czas określony'),
    (3, 'Czas nieokreślony'),
    (4, 'Zastępstwo'),
    (5, 'Umowa zlecenia'),
    (6, 'Umowa o dzieło'),
    (7, 'Umowa zlecenia z ewidencją czasu pracy'),
    (8, 'Osoba współpracująca');

-- RodzajZwolnienia.
INSERT IGNORE INTO ZWOLNIENIE (ID_ZWOLNIENIE, NAZWA) VALUES
    (1, 'Dyscyplinarnie'),
    (2, 'Wygaśnięcie umowy'),
    (3, 'Wypowiedzenie pracodawcy'),
    (4, 'Wypowiedzenie pracownika'),
    (5, 'Z upływem czasu'),
    (6, 'Za porozumieniem stron');

-- The kinds of RodzajNieobecnosci (ids as its constants; 36 is none). The counters are those of
-- the attendance list's columns of the same name (BrowserListyObecnosci, the yearly time record);
-- the sickness kinds share CHOROBOWE, which ObecnoscHelper also counts on working days, on-demand
-- leave counts in the annual leave too, and the two own kinds count as presence
-- (RodzajNieobecnosci.Obecnosc); 31 is the remote work the work certificate counts
-- (DaneSwiadectwaPracy). The time records give the marks of two kinds: "P" for presence (its hours
-- printed beside it) and a space for a day free by the calendar (printed as Ś, S or N, left out of
-- the legend). The code gives no other SYMBOL and no KOD: they stay empty.
INSERT IGNORE INTO NIEOBECNOSC (ID_NIEOBECNOSC, NAZWA, SYMBOL, IDENTYFIKATOR, WSPOLNY, PRIORYTET) VALUES
    (1, 'Dzień ustawowo wolny od pracy', ' ', NULL, NULL, 1),
    (2, 'Obecny w pracy', 'P', 'OBECNY', NULL, 2);
INSERT IGNORE INTO NIEOBECNOSC (ID_NIEOBECNOSC, NAZWA, IDENTYFIKATOR, WSPOLNY, PRIORYTET) VALUES
    (3, 'Urlop wypoczynkowy', 'URLOP_WYPOCZYNKOWY', NULL, 3),
    (4, 'Urlop macierzyński (ZUS 100%)', 'URLOP_MACIERZYNSKI', NULL, 4),
    (5, 'Urlop wychowawczy', 'URLOP_WYCHOWAWCZY', NULL, 5),
    (6, 'Urlop bezpłatny', 'URLOP_BEZPLATNY', NULL, 6),
    (7, 'Urlop okolicznościowy', 'URLOP_OKOLICZNOSCIOWY', NULL, 7),
    (8, 'Niepłatne zwolnienie od pracy', 'ZWOLNIENIE', NULL, 8),
    (9, 'Choroba pracownika 80%', NULL, 'CHOROBOWE', 9),
    (10, 'Opieka nad dzieckiem lub innym członkiem rodziny', 'OPIEKA', NULL, 10),
    (11, 'Nieobecność usprawiedliwiona', 'USPRAWIEDLIWIONE', NULL, 11),
    (12, 'Nieobecność nieusprawiedliwiona', 'NIEUSPRAWIEDLIWIONE', NULL, 12),
    (13, 'Delegacja krajowa', 'DELEGACJA', NULL, 13),
    (14, 'Nieobecność płatna', NULL, NULL, 14),
    (15, 'Choroba pracownika 100%', NULL, 'CHOROBOWE', 15),
    (16, 'Choroba pracownika (ZUS 80%)', NULL, 'CHOROBOWE', 16),
    (17, 'Choroba pracownika (ZUS 100%)', NULL, 'CHOROBOWE', 17),
    (18, 'Urlop na żądanie', 'URLOP_NA_ZADANIE', 'URLOP_WYPOCZYNKOWY', 18),
    (19, 'Dzień wolny za sobotę', NULL, NULL, 19),
    (20, 'Dzień wolny za pracę w dniu ustawowo wolnym', NULL, NULL, 20),
    (21, 'Urlop rodzicielski 60%', 'URLOP_RODZICIELSKI', NULL, 21),
    (22, 'Nieobecność usprawiedliwiona bezpłatna', 'NIEOBECNOSC_USPRAWIEDLIWIONA_BEZPLATNA', NULL, 22),
    (23, 'Urlop ojcowski', 'URLOP_OJCOWSKI', NULL, 23),
    (24, 'Choroba pracownika 70%', NULL, 'CHOROBOWE', 24),
    (25, 'Choroba pracownika (ZUS 70%)', NULL, 'CHOROBOWE', 25),
    (26, 'Zasiłek rehabilitacyjny', 'ZASILEK_REHABILITACYJNY', NULL, 26),
    (27, 'Urlop macierzyński (ZUS 80%)', 'URLOP_MACIERZYNSKI', NULL, 27),
    (28, 'Zasiłek rehabilitacyjny 75%', 'ZASILEK_REHABILITACYJNY', NULL, 28),
    (29, 'Urlop szkoleniowy', 'URLOP_SZKOLENIOWY', NULL, 29),
    (30, 'Zasiłek Covid-19', NULL, NULL, 30),
    (31, 'Praca zdalna okazjonalna', NULL, 'OBECNY', 31),
    (32, 'Własne oznaczenie obecności 2', NULL, 'OBECNY', 32),
    (33, 'Przestój ekonomiczny', 'PRZESTOJ', NULL, 33),
    (34, 'Wypadek przy pracy (ZUS 100%)', NULL, 'CHOROBOWE', 34),
    (35, 'Delegacja zagraniczna', 'PAKIET_MOBILNOSCI', NULL, 35),
    (37, 'Urlop macierzyński (ZUS 81,5%)', 'URLOP_MACIERZYNSKI', NULL, 37),
    (38, 'Urlop rodzicielski 70%', 'URLOP_RODZICIELSKI', NULL, 38),
    (39, 'Zgon pracownika', NULL, NULL, 39),
    (40, 'Honorowe krwiodawstwo', 'HONOROWE_KRWIODASTWO', NULL, 40),
    (41, 'Urlop rodzicielski 81,5%', 'URLOP_RODZICIELSKI_815', NULL, 41),
    (42, 'Urlop opiekuńczy', 'URLOP_OPIEKUNCZY', NULL, 42);

-- Poland under the name EditorPracownik looks for ("Polska") and the other EU member states.
INSERT IGNORE INTO KRAJ (ID_KRAJ, NAZWA, SKROT) VALUES
    (1, 'Polska', 'PL'),
    (2, 'Austria', 'AT'),
    (3, 'Belgia', 'BE'),
    (4, 'Bułgaria', 'BG'),
    (5, 'Chorwacja', 'HR'),
    (6, 'Cypr', 'CY'),
    (7, 'Czechy', 'CZ'),
    (8, 'Dania', 'DK'),
    (9, 'Estonia', 'EE'),
    (10, 'Finlandia', 'FI'),
    (11, 'Francja', 'FR'),
    (12, 'Grecja', 'GR'),
    (13, 'Hiszpania', 'ES'),
    (14, 'Irlandia', 'IE'),
    (15, 'Litwa', 'LT'),
    (16, 'Luksemburg', 'LU'),
    (17, 'Łotwa', 'LV'),
    (18, 'Malta', 'MT'),
    (19, 'Niderlandy', 'NL'),
    (20, 'Niemcy', 'DE'),
    (21, 'Portugalia', 'PT'),
    (22, 'Rumunia', 'RO'),
    (23, 'Słowacja', 'SK'),
    (24, 'Słowenia', 'SI'),
    (25, 'Szwecja', 'SE'),
    (26, 'Węgry', 'HU'),
    (27, 'Włochy', 'IT');

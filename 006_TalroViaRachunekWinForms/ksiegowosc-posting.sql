-- Database of the accounting program that the Rachunek program posts bills into
-- (004_TalroVia/src/Rachunek/Ksiegowanie.cs), on MariaDB 10.11: only the tables and columns the
-- posting code reads and writes. Same conventions as rachunek.sql; runs again on a filled database.
--   scripts/mariadb.sh ksiega ksiega ksiega
--   mysql -h 127.0.0.1 -u ksiega -pksiega ksiega < 006_TalroViaRachunekWinForms/ksiegowosc-posting.sql
-- The posting code finds this database by the company's NIP in _SETTING (PATH 'DaneFirmy.NIP') and
-- reads there 'Program.Name' (KSIEGA.EXE or RYCZALT.EXE), 'Ksiega.Rodzaj' (0 monthly, else
-- quarterly periods), 'Integracja.KolumnaPrzychod', 'Integracja.StawkaRyczaltu' and
-- 'Integracja.Zdarzenie'.

SET NAMES utf8mb4 COLLATE utf8mb4_polish_ci;

-- Settings of the accounting program (Ksiegowanie.BazaDanych, Konfiguracja).
CREATE TABLE IF NOT EXISTS _SETTING (
    ID__SETTING BIGINT NOT NULL,
    PATH VARCHAR(96),
    VAL MEDIUMTEXT,
    ID__USER BIGINT,
    PRIMARY KEY (ID__SETTING),
    KEY PATH (PATH)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Settlement periods; a period with RODZAJ 1 is closed (Ksiegowanie.OkresZamkniety).
CREATE TABLE IF NOT EXISTS OKRES (
    ID_OKRES BIGINT NOT NULL,
    RODZAJ INT,
    ROK INT,
    MIESIAC INT,
    KWARTAL INT,
    PRIMARY KEY (ID_OKRES)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Revenue and expense ledger (Ksiegowanie.ZaksiegujKsiega, WyksiegujKsiega); a posted bill is
-- the row with its ID_NAGLOWEK.
CREATE TABLE IF NOT EXISTS KSIEGA (
    ID_KSIEGA BIGINT NOT NULL,
    ID_NAGLOWEK BIGINT,
    LP INT,
    DATA DATETIME,
    DATA_UJECIA DATETIME,
    NUMER VARCHAR(255),
    KSEF VARCHAR(255),
    NIP VARCHAR(255),
    FIRMA MEDIUMTEXT,
    ADRES VARCHAR(255),
    SPRZEDAZ DECIMAL(19,4),
    SPRZEDAZ_INNE DECIMAL(19,4),
    RAZEM_PRZYCHOD DECIMAL(19,4),
    ZAKUP DECIMAL(19,4),
    ZAKUP_KOSZTY DECIMAL(19,4),
    WYNAGRODZENIA DECIMAL(19,4),
    WYDATKI DECIMAL(19,4),
    RAZEM_WYDATKI DECIMAL(19,4),
    WYDATKI_INNE DECIMAL(19,4),
    BADANIA_KOSZT DECIMAL(19,4),
    ZAPLACONO BOOLEAN,
    DATA_TERMIN DATETIME,
    OPIS MEDIUMTEXT,
    ZRODLO_DOKUMENTU INT,
    RODZAJ INT,
    RODZAJ_ZDARZENIA INT,
    INWENTARYZACJA BOOLEAN,
    NIEUWZGLEDNIAJ_ZDROWOTNE BOOLEAN,
    PRIMARY KEY (ID_KSIEGA),
    KEY ID_NAGLOWEK (ID_NAGLOWEK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- Flat-rate income register (Ksiegowanie.ZaksiegujRyczalt, WyksiegujRyczalt); one amount column
-- per rate.
CREATE TABLE IF NOT EXISTS RYCZALT (
    ID_RYCZALT BIGINT NOT NULL,
    ID_NAGLOWEK BIGINT,
    LP INT,
    DATA_WPISU DATETIME,
    DATA_PRZYCHODU DATETIME,
    NUMER VARCHAR(255),
    KSEF VARCHAR(255),
    NIP VARCHAR(255),
    STAWKA30 DECIMAL(19,4),
    STAWKA55 DECIMAL(19,4),
    STAWKA85 DECIMAL(19,4),
    STAWKA100 DECIMAL(19,4),
    STAWKA120 DECIMAL(19,4),
    STAWKA125 DECIMAL(19,4),
    STAWKA140 DECIMAL(19,4),
    STAWKA150 DECIMAL(19,4),
    STAWKA170 DECIMAL(19,4),
    STAWKA200 DECIMAL(19,4),
    RAZEM DECIMAL(19,4),
    UWAGI MEDIUMTEXT,
    ZAPLACONO BOOLEAN,
    DATA_TERMIN DATETIME,
    ZRODLO_DOKUMENTU INT,
    RODZAJ_WPISU INT,
    NIEUWZGLEDNIAJ_ZDROWOTNE BOOLEAN,
    PRIMARY KEY (ID_RYCZALT),
    KEY ID_NAGLOWEK (ID_NAGLOWEK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

-- KSeF invoices of the accounting program; a posted bill's invoice is marked DOWNLOADED so it is
-- not taken over a second time.
CREATE TABLE IF NOT EXISTS _KSEF_DOCUMENT (
    ID__KSEF_DOCUMENT BIGINT NOT NULL,
    KSEF_NUMBER VARCHAR(255),
    DOWNLOADED BOOLEAN,
    PRIMARY KEY (ID__KSEF_DOCUMENT),
    KEY KSEF_NUMBER (KSEF_NUMBER)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_polish_ci;

/*
 * Links invoices held in the program's own database to a separate accounting database, and writes
 * each invoice there as one register row or removes that row again. Polacz opens the accounting
 * database named in Settings and keeps it in the shared static driver `ksiegowosc`. Konfiguracja
 * and the date overload of OkresZamkniety read through that driver, so Polacz must have succeeded
 * before either is called. Detekcja, Sciezka and BazaDanych find an installed accounting program
 * and the database whose stored NIP matches this company's NIP, then save that choice to Settings.
 * Zaksieguj and Wyksieguj pick the KSIEGA or RYCZALT path from JestKsiega.
 */
using System;
using System.Data;
using System.IO;

using Galnevex.Library;
using TalroVia.Ksiegowosc;

namespace TalroVia.Rachunek
{
  public class Ksiegowanie
    {
    /// <summary>
    /// Driver for the accounting database, shared by every method here. Polacz replaces it whenever
    /// the configured database changes or the last open failed.
    /// </summary>
    public static DataBaseDriver ksiegowosc        = null;
    /// <summary>
    /// True only after Open and CreateDataSet both succeeded on the current `ksiegowosc`. Polacz
    /// clears it before each new attempt.
    /// </summary>
    public static bool           jestPolaczenie    = false;

    /// <summary>
    /// Returns true when the accounting database is open. An open connection is reused if it points
    /// at the database named in Settings; otherwise a new driver instance is opened.
    /// </summary>
    private static bool Polacz()
      {
      string bazaDanych = Settings.ReadString("Ksiegowanie", "BazaDanych", "");

      // Integration must be switched on, a program must be chosen (nonzero), and a database must
      // be named. If any is missing, the method returns false without touching the existing driver
      // or flag.
      if (!Settings.ReadBool("Ksiegowanie", "Integracja", false) || Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 0 || bazaDanych == "")
        return false;

      // Reuses the connection only if it points at the same database and the last open succeeded,
      // so a changed setting forces a reconnect.
      if (ksiegowosc is not null && ksiegowosc.DataBaseName == bazaDanych && jestPolaczenie)
        return true;

      ksiegowosc        = DataBase.GetNewInstance();
      jestPolaczenie    = false;

      // A file database must exist; on the server engine the setting is a connection string.
      if (File.Exists(bazaDanych) || DataBaseManager.DataBaseEngine == DataBaseEngine.MySQL)
        {
        try
          {
          // Any exception from Open or CreateDataSet leaves the flag false, and the caller sees
          // that as "no connection".
          ksiegowosc.Open(bazaDanych);
          ksiegowosc.CreateDataSet();

          jestPolaczenie = true;
          }
        catch (Exception)
          {
          jestPolaczenie = false;
          }
        }
      return jestPolaczenie;
      }

    /// <summary>
    /// Runs only while no program is saved in Settings. For each known program it checks for an
    /// installation folder and a database whose NIP matches this company, then saves the program,
    /// the database and the integration flag.
    /// </summary>
    public static void Detekcja()
      {
      if (Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 0)
        {
        ProgramyKsiegowe programyKsiegowe = new ProgramyKsiegowe();

        // The loop never breaks, so if several programs match, the last one found is the one left
        // in Settings.
        foreach (DataFieldListItem program in programyKsiegowe)
          {
          string sciezka = Sciezka(program.Id);

          if (sciezka.Length > 0)
            {
            string bazaDanych = BazaDanych(sciezka);

            if (bazaDanych != "")
              {
              Settings.WriteLong  ("Ksiegowanie", "ProgramKsiegowy", program.Id           );
              Settings.WriteString("Ksiegowanie", "BazaDanych",      bazaDanych           );
              Settings.WriteBool  ("Ksiegowanie", "Integracja",      true                 );
              }
            }
          }
        }
      }

    /// <summary>
    /// Returns the first database in `sciezka` whose stored `DaneFirmy.NIP` has the same digits as
    /// this company's NIP, or "" if none matches. For example, "123-456-78-90" and "1234567890"
    /// both reduce to "1234567890" and count as equal.
    /// </summary>
    public static string BazaDanych(string sciezka)
      {
      if (sciezka.Length == 0)
        return "";

      DataBaseDriver temp = DataBase.GetNewInstance();

      // On the server engine the books' database is the one named by their own connection.xml.
      string[] bazy = DataBaseManager.DataBaseEngine != DataBaseEngine.MySQL ? Directory.GetFiles(sciezka, "*.mdb")
        : File.Exists(Path.Combine(sciezka, "connection.xml")) ? new[] { DataBaseManager.SingleDataBaseNameIn(sciezka) } : new string[0];

      foreach (string plikMDB in bazy)
        {
        // Skips the file whose name matches the template database's file name.
        if (Path.GetFileName(plikMDB) != Path.GetFileName(DataBaseManager.TemplateFileName))
          {
          try
            {
            temp.Open(plikMDB);

            // OnlyNumbers strips everything except digits from both sides, so differences in
            // formatting do not block a match.
            string nipKsiegowy = Utils.OnlyNumbers(Utils.ToString(temp.SimpleSelect("VAL", "_SETTING", "PATH = 'DaneFirmy.NIP'"))),
                   nipWlasny   = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP"));

            temp.Close();

            // An empty NIP in the accounting database never matches, even when this company's NIP
            // is also empty.
            if (nipKsiegowy.Length > 0 && nipKsiegowy == nipWlasny)
              return plikMDB;
            }
          catch (Exception)
            {
            }
          }
        }
      return "";
      }

    /// <summary>
    /// Returns the Id of the first known program that has an installation folder, or 0 if none
    /// does.
    /// </summary>
    public static int ProgramKsiegowy()
      {
      ProgramyKsiegowe programyKsiegowe = new ProgramyKsiegowe();

      foreach (DataFieldListItem program in programyKsiegowe)
        {
        if (Sciezka(program.Id) != "")
          return (int) program.Id;
        }
      return 0;
      }

    /// <summary>
    /// Looks first in a sibling folder of the working directory, then in a fixed folder on drive C.
    /// It returns the first folder that contains the program's executable, or "" if the program Id
    /// is unknown or nothing is found.
    /// </summary>
    public static string Sciezka(long programKsiegowy)
      {
      if (programKsiegowy == ProgramyKsiegowe.Ksiega)
        {
        if (File.Exists("..\\Ksiega\\Ksiega.exe"))
          return "..\\Ksiega";

        if (File.Exists("C:\\Ksiega\\Ksiega.exe"))
          return @"C:\Ksiega";
        }
      else if (programKsiegowy == ProgramyKsiegowe.Ryczalt)
        {
        if (File.Exists("..\\Ryczalt\\Ryczalt.exe"))
          return "..\\Ryczalt";

        if (File.Exists("C:\\Ryczalt\\Ryczalt.exe"))
          return "C:\\Ryczalt";
        }
      else if (programKsiegowy == ProgramyKsiegowe.MalaKsiegowosc)
        {
        if (File.Exists("..\\MalaKsiegowosc\\Biuro.exe"))
          return "..\\MalaKsiegowosc";

        if (File.Exists(@"C:\MalaKsiegowosc\Biuro.exe"))
          return @"C:\MalaKsiegowosc";
        }
      return "";
      }

    public static string Konfiguracja(string section, string key)
      {
      // Reads VAL from the accounting database's _SETTING table where PATH is "section.key".
      // Quotes are doubled and a null section or key becomes "". Only call it after Polacz has
      // succeeded, because it uses `ksiegowosc` directly.
      return Utils.ToString(ksiegowosc.SimpleSelect("VAL", "_SETTING", "PATH LIKE '" + (section ?? "").Replace("'", "''") + "." + (key ?? "").Replace("'", "''") + "'"));
      }

    public static bool JestRyczalt()
      {
      if (!Polacz())
        return false;

      // True if the accounting program reports its name as RYCZALT.EXE (case-insensitive), or if
      // the saved program setting is 2, whatever name is stored.
      return Konfiguracja("Program", "Name").ToUpper() == "RYCZALT.EXE" || Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 2;
      }

    public static bool JestKsiega()
      {
      if (!Polacz())
        return false;

      // True if the accounting program reports its name as KSIEGA.EXE, or if the saved program
      // setting is 1. Zaksieguj and Wyksieguj check this first.
      return Konfiguracja("Program", "Name").ToUpper() == "KSIEGA.EXE"  || Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 1;
      }

    /// <summary>
    /// Looks up the invoice's issue date in NAGLOWEK and checks that date's period. With no
    /// connection the period counts as closed, so callers refuse to change anything.
    /// </summary>
    public static bool OkresZamkniety(long idNaglowek)
      {
      if (!Polacz())
        return true;

      return OkresZamkniety(DataBase.SimpleSelect("DATA_WYSTAWIENIA", "NAGLOWEK", "ID_NAGLOWEK = " + idNaglowek.ToString()));
      }

    /// <summary>
    /// A period counts as closed when OKRES holds a row with RODZAJ = 1 for it. Whether months or
    /// quarters are checked depends on the accounting setting "Ksiega.Rodzaj": 0 means monthly, any
    /// other value means quarterly.
    /// </summary>
    public static bool OkresZamkniety(object okres)
      {
      DateTime dataOkresu = Utils.ToDateTime(okres);

      if (Utils.ToInt(Konfiguracja("Ksiega", "Rodzaj")) == 0)
        return Utils.ToInt(ksiegowosc.SimpleSelect("RODZAJ", "OKRES", "RODZAJ = 1 AND ROK = " + dataOkresu.Year + " AND MIESIAC = " + dataOkresu.Month)) == 1;

      return Utils.ToInt(ksiegowosc.SimpleSelect("RODZAJ", "OKRES", "RODZAJ = 1 AND ROK = " + dataOkresu.Year + " AND KWARTAL = " + Utils.MonthToQuarter(dataOkresu.Month))) == 1;
      }

    /// <summary>
    /// Writes one RYCZALT row per invoice header, keyed by ID_NAGLOWEK. The checks run in this
    /// order: connection, register type, pro forma document, closed period. The first one that
    /// fails decides the returned status, and nothing has been written by then.
    /// </summary>
    public static KsiegowanieStatusOperacji ZaksiegujRyczalt(long idNaglowek)
      {
      if (!Polacz())
        return KsiegowanieStatusOperacji.BrakPolaczenia;

      if (!JestRyczalt())
        return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;

      DataRow   naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + idNaglowek);

      if (Dokument.Proforma(naglowek["ID_DOKUMENT"]))
        return KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu;


      if (OkresZamkniety(naglowek["DATA_WYSTAWIENIA"]))
        return KsiegowanieStatusOperacji.OkresZamkniety;

      decimal stawka30  = 0.0M, stawka55  = 0.0M, stawka85   = 0.0M, stawka100 = 0.0M,
              stawka120 = 0.0M, stawka125 = 0.0M, stawka150  = 0.0M, stawka140 = 0.0M,
              stawka170 = 0.0M, stawka200 = 0.0M;
      decimal razem  = 0.0M;
      string  uwagi  = "";

      foreach (DataRow pozycja in DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + idNaglowek).Rows)
        {
        // The sign comes from both the item and the header multiplier. For example, an item
        // multiplier of 1 with a header multiplier of -1 turns WARTOSC 100 into -100 in its rate
        // column.
        int mnoznik = Utils.ToInt(pozycja["MNOZNIK"]) * Utils.ToInt(naglowek["MNOZNIK"]);
        int stawka  = -1;

        // Items with no rate column of their own use the default rate taken from the accounting
        // setting "Integracja.StawkaRyczaltu".
        if (pozycja["RYCZALT_KOLUMNA"] == DBNull.Value)
          stawka = StawkaRyczaltu.Stawka(Konfiguracja("Integracja", "StawkaRyczaltu"));
        else
          stawka = Utils.ToInt(pozycja["RYCZALT_KOLUMNA"]);

        // A rate that matches no case is added to no column, so it is also left out of RAZEM.
        switch (stawka)
          {
          case StawkaRyczaltu.Stawka30:
            stawka30  += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka55:
            stawka55  += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka85:
            stawka85  += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka100:
            stawka100 += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka120:
            stawka120 += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka125:
            stawka125 += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka140:
            stawka140 += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka150:
            stawka150 += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka170:
            stawka170 += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case StawkaRyczaltu.Stawka200:
            stawka200 += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;
          }

        // Notes from each item are joined with ", " and a note already contained in the text is
        // skipped. Because IndexOf("") returns 0, an empty note is never added.
        if (uwagi.IndexOf(pozycja["RYCZALT_UWAGI"].ToString()) < 0)
          {
          if (uwagi.Length > 0)
            uwagi += ", ";

          uwagi += pozycja["RYCZALT_UWAGI"];
          }
        }

      razem = stawka30 + stawka55 + stawka85 + stawka100 + stawka120 + stawka125 + stawka140 + stawka150 + stawka170 + stawka200;

      // If the invoice already has a row, it is updated in place. The fixed fields and LP are set
      // only when a new row is created, so a row that is posted again keeps its number.
      DataRow ryczalt = ksiegowosc.TopSelect("*", "RYCZALT", "ID_NAGLOWEK = " + idNaglowek);

      if (ryczalt is null)
        {
        ryczalt = ksiegowosc.Insert("RYCZALT");

        ryczalt["ID_NAGLOWEK"         ] = idNaglowek;
        ryczalt["ZRODLO_DOKUMENTU"    ] = 1;
        ryczalt["RODZAJ_WPISU"        ] = 1;
        ryczalt["NIEUWZGLEDNIAJ_ZDROWOTNE"] = false;

        // LP is one more than the highest LP already used in the sales year. For example, if the
        // highest LP for that year is 41, the new row gets 42.
        ryczalt["LP"                  ] = Utils.ToInt(ksiegowosc.SimpleSelect("MAX(LP)", "RYCZALT", "YEAR(DATA_PRZYCHODU) = " + Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year)) + 1;
        }
      else
        ryczalt.BeginEdit();

      ryczalt["DATA_WPISU"  ] = naglowek["DATA_WYSTAWIENIA"];
      ryczalt["DATA_PRZYCHODU"] = naglowek["DATA_SPRZEDAZY"  ];
      ryczalt["NUMER"       ] = naglowek["NUMER"       ];

      // KSEF is written only when the header has a reference number, so an existing value is not
      // overwritten with an empty one.
      if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
        ryczalt["KSEF"        ] = naglowek["KSEF_REFERENCE_NUMBER"];

      ryczalt["NIP"         ] = naglowek["PLATNIK_NIP" ];
      ryczalt["STAWKA30"    ] = stawka30;
      ryczalt["STAWKA55"    ] = stawka55;
      ryczalt["STAWKA85"    ] = stawka85;
      ryczalt["STAWKA100"   ] = stawka100;
      ryczalt["STAWKA170"   ] = stawka170;
      ryczalt["STAWKA200"   ] = stawka200;
      ryczalt["STAWKA125"   ] = stawka125;
      ryczalt["STAWKA150"   ] = stawka150;
      ryczalt["STAWKA140"   ] = stawka140;
      ryczalt["STAWKA120"   ] = stawka120;
      ryczalt["RAZEM"       ] = razem;
      ryczalt["UWAGI"       ] = uwagi;
      ryczalt["ZAPLACONO"   ] = naglowek["ROZLICZONY"];
      ryczalt["DATA_TERMIN" ] = naglowek["DATA_TERMIN"];

      // The accounting row is saved before the header is marked, so the header is flagged as
      // posted (1) only after the write succeeded.
      ksiegowosc.Post(ryczalt);

      naglowek.BeginEdit();
      naglowek["ZAKSIEGOWANY"] = 1;
      DataBase.Post(naglowek);

      // Marks the matching document in the accounting database's _KSEF_DOCUMENT table as
      // downloaded. Wyksieguj sets this back to FALSE.
      if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
        ksiegowosc.Command(String.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]).Replace("'", "''")));

      return KsiegowanieStatusOperacji.Zaksiegowano;
      }

    /// <summary>
    /// Removes the invoice's RYCZALT row, clears DOWNLOADED for its KSEF number, and sets
    /// ZAKSIEGOWANY to 2 on the header.
    /// </summary>
    public static KsiegowanieStatusOperacji WyksiegujRyczalt(long idNaglowek)
      {
      if (!Polacz())
        return KsiegowanieStatusOperacji.BrakPolaczenia;

      if (!JestRyczalt())
        return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;

      // The closed-period check reads the header's issue date through the id overload, so it runs
      // the same test as posting.
      if (OkresZamkniety(idNaglowek))
        return KsiegowanieStatusOperacji.OkresZamkniety;

      ksiegowosc.Delete("RYCZALT", "ID_NAGLOWEK = " + idNaglowek);

      string ksef = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", String.Format("ID_NAGLOWEK = {0}", idNaglowek)));

      if (ksef != "")
        ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + ksef.Replace("'", "''") + "'");

      DataBase.Command("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = " + idNaglowek);

      return KsiegowanieStatusOperacji.Wyksiegowano;
      }

    /// <summary>
    /// Same flow as ZaksiegujRyczalt, but the amounts go into the KSIEGA table's two income columns
    /// instead of rate columns.
    /// </summary>
    public static KsiegowanieStatusOperacji ZaksiegujKsiega(long idNaglowek)
      {
      if (!Polacz())
        return KsiegowanieStatusOperacji.BrakPolaczenia;

      if (!JestKsiega())
        return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;

      DataRow   naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + idNaglowek);

      if (Dokument.Proforma(naglowek["ID_DOKUMENT"]))
        return KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu;

      if (OkresZamkniety(naglowek["DATA_WYSTAWIENIA"]))
        return KsiegowanieStatusOperacji.OkresZamkniety;

      decimal sprzedaz       = 0.0M,
              sprzedazInne   = 0.0M;
      string  opis           = "";

      foreach (DataRow pozycja in DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + idNaglowek).Rows)
        {
        // The multiplier works as in the RYCZALT path: item multiplier times header multiplier, so
        // a negative header reverses every amount.
        int mnoznik = Utils.ToInt(pozycja["MNOZNIK"]) * Utils.ToInt(naglowek["MNOZNIK"]);
        int kolumna = Utils.ToInt(pozycja["KSIEGA_KOLUMNA"]);

        // A column of 0 means "not set". In that case the configured "Integracja.KolumnaPrzychod"
        // is mapped to a column, and any value other than the two income columns adds nothing to
        // the totals.
        if (kolumna == 0)
          kolumna = KolumnaPrzychoduKsiega.Kolumna(Utils.ToInt(Konfiguracja("Integracja", "KolumnaPrzychod")));

        switch (kolumna)
          {
          case KolumnaPrzychoduKsiega.WartoscSprzedanychTowarowUslug:
            sprzedaz     += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;

          case KolumnaPrzychoduKsiega.PozostalePrzychody:
            sprzedazInne += (decimal) pozycja["WARTOSC"] * mnoznik;
            break;
          }

        // Item descriptions are joined like RYCZALT notes, and an empty description is never
        // appended.
        if (opis.IndexOf(pozycja["KSIEGA_OPIS"].ToString()) < 0)
          {
          if (opis.Length > 0)
            opis += ", ";

          opis += pozycja["KSIEGA_OPIS"];
          }

        // While the text is still empty after an item, the configured default event from
        // "Integracja.Zdarzenie" is used. Later descriptions are then appended after ", ".
        if (opis == "")
          opis += Konfiguracja("Integracja", "Zdarzenie");
        }

      DataRow ksiega = ksiegowosc.TopSelect("*", "KSIEGA", "ID_NAGLOWEK = " + idNaglowek);

      if (ksiega is null)
        {
        ksiega = ksiegowosc.Insert("KSIEGA");

        // LP is counted per year of DATA_UJECIA and is assigned only to new rows. DATA_UJECIA is
        // set from the sales date below, so the year used for the count matches the year stored.
        ksiega["LP"  ] = Utils.ToInt(ksiegowosc.SimpleSelect("MAX(LP)", "KSIEGA", "YEAR(DATA_UJECIA) = " + Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year)) + 1;
        }
      else
        ksiega.BeginEdit();

      ksiega["DATA"         ] = naglowek["DATA_SPRZEDAZY"];
      ksiega["DATA_UJECIA"  ] = naglowek["DATA_SPRZEDAZY"];
      ksiega["NUMER"        ] = naglowek["NUMER"       ];

      if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
        ksiega["KSEF"         ] = naglowek["KSEF_REFERENCE_NUMBER"];

      ksiega["NIP"          ] = naglowek["PLATNIK_NIP"  ];
      ksiega["FIRMA"        ] = naglowek["PLATNIK_NAZWA"];
      ksiega["ADRES"        ] = naglowek["PLATNIK_ADRES"];

      ksiega["SPRZEDAZ"     ] = sprzedaz;
      ksiega["SPRZEDAZ_INNE"] = sprzedazInne;
      ksiega["RAZEM_PRZYCHOD"] = sprzedaz + sprzedazInne;

      // Expense columns are written as 0 every time, because a sales invoice carries only income.
      ksiega["ZAKUP"        ] = 0;
      ksiega["ZAKUP_KOSZTY" ] = 0;
      ksiega["WYNAGRODZENIA"] = 0;
      ksiega["WYDATKI"      ] = 0;
      ksiega["RAZEM_WYDATKI"] = 0;
      ksiega["WYDATKI_INNE" ] = 0;
      ksiega["BADANIA_KOSZT"] = 0;

      ksiega["ZAPLACONO"    ]= naglowek["ROZLICZONY" ];
      ksiega["DATA_TERMIN"  ] = naglowek["DATA_TERMIN"];
      ksiega["OPIS"         ] = opis;
      ksiega["ID_NAGLOWEK"  ] = idNaglowek;

      ksiega["ZRODLO_DOKUMENTU"       ] = 1;
      ksiega["RODZAJ"       ] = 1;
      ksiega["RODZAJ_ZDARZENIA"     ] = 1;

      ksiega["INWENTARYZACJA"       ] = false;
      ksiega["NIEUWZGLEDNIAJ_ZDROWOTNE"] = false;

      // As in the RYCZALT path, the header is marked only after the KSIEGA row has been saved.
      ksiegowosc.Post(ksiega);

      naglowek.BeginEdit();
      naglowek["ZAKSIEGOWANY"] = 1;
      DataBase.Post(naglowek);

      if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
        ksiegowosc.Command(String.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]).Replace("'", "''")));

      return KsiegowanieStatusOperacji.Zaksiegowano;
      }

    public static KsiegowanieStatusOperacji WyksiegujKsiega(long idNaglowek)
      {
      if (!Polacz())
        return KsiegowanieStatusOperacji.BrakPolaczenia;

      if (!JestKsiega())
        return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;

      if (OkresZamkniety(idNaglowek))
        return KsiegowanieStatusOperacji.OkresZamkniety;

      ksiegowosc.Delete("KSIEGA", "ID_NAGLOWEK = " + idNaglowek);

      string ksef = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", String.Format("ID_NAGLOWEK = {0}", idNaglowek)));

      if (ksef != "")
        ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + ksef.Replace("'", "''") + "'");

      DataBase.Command("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = " + idNaglowek);

      return KsiegowanieStatusOperacji.Wyksiegowano;
      }

    /// <summary>
    /// Uses the KSIEGA path when JestKsiega is true and the RYCZALT path otherwise;
    /// ZaksiegujRyczalt then checks its own register type. Any exception is returned as Blad
    /// instead of being thrown.
    /// </summary>
    public static KsiegowanieStatusOperacji Zaksieguj(long idNaglowek)
      {
      try
        {
        if (JestKsiega())
          return ZaksiegujKsiega(idNaglowek);

        return ZaksiegujRyczalt(idNaglowek);
        }
      catch(Exception)
        {
        return KsiegowanieStatusOperacji.Blad;
        }
      }

    /// <summary>
    /// Mirrors Zaksieguj for removal: same choice of path, and every exception becomes Blad.
    /// </summary>
    public static KsiegowanieStatusOperacji Wyksieguj(long idNaglowek)
      {
      try
        {
        if (JestKsiega())
          return WyksiegujKsiega(idNaglowek);

        return WyksiegujRyczalt(idNaglowek);
        }
      catch (Exception)
        {
        return KsiegowanieStatusOperacji.Blad;
        }
      }

    public static bool JestPolaczenie
      {
      get
        {
        // Tries to connect only while the flag is false. Once it is true, it is returned without
        // checking the connection again.
        if (!jestPolaczenie)
          Polacz();

        return jestPolaczenie;
        }
      }
    }
  }

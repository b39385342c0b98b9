/*
 * Copies invoices from the program's own database, reached through the static DataBase, into a
 * separate bookkeeping database held in the static ksiegowosc driver, and removes those entries
 * again. Polacz opens that second database from the Ksiegowanie settings and caches it, and the
 * posting and removal paths call it before touching ksiegowosc. Zaksieguj loads a NAGLOWEK row,
 * checks closed periods, writes the VAT sales and purchase register rows first, and passes their
 * new ids to the KSIEGA or RYCZALT ledger entry. It then marks the header ZAKSIEGOWANY = 1, while
 * removal sets 2. Existing entries are found by ID_NAGLOWEK or by a matching non-empty KSEF
 * number, so posting twice updates instead of duplicating. Detekcja, BazaDanych and Sciezka locate
 * an installed bookkeeping program and the database whose stored NIP equals the company's NIP.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using System.Dynamic;
using System.Globalization;

using Galnevex.Library;
using TalroVia.Ksiegowosc;

namespace TalroVia.Faktura
{
	/// <summary>
	/// Static-only class. All state lives in the three static fields below and is shared by every
	/// caller in the process.
	/// </summary>
	public class Ksiegowanie
	{
		/// <summary>
		/// Driver for the bookkeeping database, as opposed to DataBase, which holds NAGLOWEK,
		/// POZYCJA and the other invoice tables. Polacz replaces it when the configured database
		/// changes or the last open failed.
		/// </summary>
		private static Galnevex.Library.DataBaseDriver ksiegowosc;

		/// <summary>
		/// True only after both Open and CreateDataSet succeeded on the current driver. Polacz uses
		/// it to decide whether the cached driver can be reused.
		/// </summary>
		private static bool jestPolaczenie;

		/// <summary>
		/// Copy of the invoice database's VAT table. ZaksiegujVATSprzedaz reloads it before each
		/// use, and CzyStawkaVatOSS reads it, so that helper must not run before the reload.
		/// </summary>
		private static DataTable slownikVAT;

		/// <summary>
		/// Makes a value usable inside a '...' SQL literal by doubling single quotes, e.g. O'Brien
		/// becomes O''Brien. Convert.ToString turns null into "", and the KSEF &lt;&gt; '' clause
		/// in the lookups then keeps an empty number from matching anything.
		/// </summary>
		private static string Cytuj(object wartosc)
		{
			return Convert.ToString(wartosc).Replace("'", "''");
		}

		/// <summary>
		/// The connection is opened only when integration is on, a program is chosen and a database
		/// path is set. An open connection to the same database is reused. Otherwise a new driver
		/// is created, and a file database must exist. Any failure while opening is swallowed, leaving
		/// jestPolaczenie false.
		/// </summary>
		private static bool Polacz()
		{
			// The path is read before the enable checks because it serves both as the third
			// condition and as the key for reusing an open driver.
			string bazaDanych = Settings.ReadString("Ksiegowanie", "BazaDanych", "");
			bool brakIntegracji = !Settings.ReadBool("Ksiegowanie", "Integracja", false);
			// The three conditions are tested in turn, and brakIntegracji ends up true as soon as
			// one fails: integration off, program 0, or an empty path.
			if (!brakIntegracji)
			{
				brakIntegracji = Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 0;
				if (!brakIntegracji)
				{
					brakIntegracji = bazaDanych == "";
				}
			}
			bool result;
			if (!brakIntegracji)
			{
				// Reuse requires an exact string match between the driver's DataBaseName and the
				// configured path, plus a live flag. Changing the setting therefore forces a new
				// driver on the next call.
				if (Ksiegowanie.ksiegowosc != null && Ksiegowanie.ksiegowosc.DataBaseName == bazaDanych && Ksiegowanie.jestPolaczenie)
				{
					return true;
				}
				// The flag is cleared together with the driver swap, so a failed open below cannot
				// leave a stale true from the previous driver.
				Ksiegowanie.ksiegowosc = DataBase.GetNewInstance();
				Ksiegowanie.jestPolaczenie = false;
				// The file must exist except under the MySQL engine, where bazaDanych is passed to
				// Open as given. A missing file skips the open and returns false without an
				// exception.
				if (File.Exists(bazaDanych) || DataBaseManager.DataBaseEngine == DataBaseEngine.MySQL)
				{
					try
					{
						Ksiegowanie.ksiegowosc.Open(bazaDanych);
						// CreateDataSet runs only after Open succeeds. An exception from either
						// call lands in the catch, and the flag stays false.
						Ksiegowanie.ksiegowosc.CreateDataSet();
						Ksiegowanie.jestPolaczenie = true;
					}
					catch (Exception)
					{
						Ksiegowanie.jestPolaczenie = false;
					}
				}
				// The result mirrors the flag, so callers see false both for a skipped open and
				// for a failed one.
				result = Ksiegowanie.jestPolaczenie;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static void Detekcja()
		{
			// Detection runs only while no program is configured (ProgramKsiegowy 0). Once a
			// program is saved, later calls do nothing.
			if (Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 0)
			{
				// The loop does not stop after writing the settings, so when several programs have
				// a matching database, the settings end up pointing at the last one.
				foreach (DataFieldListItem programKsiegowy in new ProgramyKsiegowe())
				{
					// Sciezka returns "" for a program that is not installed, and that program is
					// skipped.
					string sciezka = Ksiegowanie.Sciezka(programKsiegowy.Id);
					if (sciezka.Length <= 0)
					{
						continue;
					}
					// BazaDanych returns "" unless a database in that folder carries this
					// company's NIP, so an installed program with no matching database is not
					// selected.
					string bazaDanych = Ksiegowanie.BazaDanych(sciezka);
					if (bazaDanych == "")
					{
						continue;
					}
					// Program id, database path and the integration switch are written together,
					// which satisfies all three conditions Polacz checks.
					Settings.WriteLong("Ksiegowanie", "ProgramKsiegowy", programKsiegowy.Id);
					Settings.WriteString("Ksiegowanie", "BazaDanych", bazaDanych);
					Settings.WriteBool("Ksiegowanie", "Integracja", true);
				}
			}
		}

		/// <summary>
		/// Returns the first .mdb in the folder, other than the template, whose stored company NIP
		/// equals this company's NIP after both are reduced to digits (on the server engine the database
		/// named by the folder's connection.xml). A database with no NIP never
		/// matches. Files that fail to open are skipped. Returns "" when nothing matches.
		/// </summary>
		public static string BazaDanych(string sciezka)
		{
			// nipBazy does double duty: it holds each database's NIP inside the loop and is reused
			// as the "" return value when nothing matches.
			string nipBazy;
			if (sciezka.Length != 0)
			{
				// A single driver instance is opened and closed for each candidate in turn.
				DataBaseDriver baza = DataBase.GetNewInstance();
				// Under file engines every .mdb in the folder is a candidate. Under MySQL there is
				// at most one candidate: the name from DataBaseManager.SingleDataBaseNameIn, and
				// only if connection.xml exists there. Otherwise the list is empty and the method
				// returns "".
				string[] pliki = DataBaseManager.DataBaseEngine != DataBaseEngine.MySQL ? Directory.GetFiles(sciezka, "*.mdb")
					: File.Exists(Path.Combine(sciezka, "connection.xml")) ? new[] { DataBaseManager.SingleDataBaseNameIn(sciezka) } : new string[0];
				for (int i = 0; i < pliki.Length; i++)
				{
					string plik = pliki[i];
					// Only file names are compared, so the template database is skipped even
					// though its path differs from the folder being scanned.
					if (Path.GetFileName(plik) != Path.GetFileName(DataBaseManager.TemplateFileName))
					{
						try
						{
							baza.Open(plik);
							// The company's NIP is stored in the candidate's _SETTING table under
							// the path DaneFirmy.NIP. Reducing both sides to digits lets, for
							// example, 123-456-78-90 and 1234567890 compare equal.
							nipBazy = Utils.OnlyNumbers(Utils.ToString(baza.SimpleSelect("VAL", "_SETTING", "PATH = 'DaneFirmy.NIP'", "", "")));
							string nipFirmy = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
							// The database is closed before the comparison, so the shared driver
							// is free for the next candidate when this one does not match.
							baza.Close();
							// An empty stored NIP is rejected even when the company's own NIP is
							// also empty, so two blanks never count as a match.
							if (nipBazy.Length <= 0 || !(nipBazy == nipFirmy))
							{
								continue;
							}
							// The first match in the order Directory.GetFiles returns wins, and
							// later files are not opened.
							return plik;
						}
						catch (Exception)
						{
						}
					}
				}
				// Reached when no candidate matched, when every candidate threw, or when the list
				// was empty.
				nipBazy = "";
			}
			else
			{
				nipBazy = "";
			}
			return nipBazy;
		}

		/// <summary>
		/// Returns the id of the first program in ProgramyKsiegowe whose folder Sciezka can find,
		/// or 0 if none is installed. The long id is cast down to int for the caller.
		/// </summary>
		public static int ProgramKsiegowy()
		{
			foreach (DataFieldListItem programKsiegowy in new ProgramyKsiegowe())
			{
				if (Ksiegowanie.Sciezka(programKsiegowy.Id) == "")
				{
					continue;
				}
				return (int)programKsiegowy.Id;
			}
			return 0;
		}

		/// <summary>
		/// Each of the three known ids is looked up first in a sibling folder relative to the
		/// process's current directory, then in a folder at the root of C:. The folder is returned
		/// only if the expected executable exists there. Any other id, including 0, gives "".
		/// </summary>
		public static string Sciezka(long programKsiegowy)
		{
			if (programKsiegowy == 1)
			{
				if (File.Exists("..\\Ksiega\\Ksiega.exe"))
				{
					return "..\\Ksiega";
				}
				if (File.Exists("C:\\Ksiega\\Ksiega.exe"))
				{
					return "C:\\Ksiega";
				}
			}
			else if (programKsiegowy == 2)
			{
				if (File.Exists("..\\Ryczalt\\Ryczalt.exe"))
				{
					return "..\\Ryczalt";
				}
				if (File.Exists("C:\\Ryczalt\\Ryczalt.exe"))
				{
					return "C:\\Ryczalt";
				}
			}
			else if (programKsiegowy == 3)
			{
				if (File.Exists("..\\MalaKsiegowosc\\Biuro.exe"))
				{
					return "..\\MalaKsiegowosc";
				}
				if (File.Exists("C:\\MalaKsiegowosc\\Biuro.exe"))
				{
					return "C:\\MalaKsiegowosc";
				}
			}
			return "";
		}

		/// <summary>
		/// Reads one VAL from the bookkeeping database's _SETTING table, where PATH is section and
		/// key joined by a dot. For example, ("Program", "Name") queries PATH = 'Program.Name'.
		/// Without a connection the result is "", which callers treat as an empty or zero setting.
		/// </summary>
		public static string Konfiguracja(string section, string key)
		{
			if (!Ksiegowanie.Polacz())
			{
				return "";
			}
			// section and key are inserted without Cytuj, and every caller in this class passes
			// fixed literals.
			return Utils.ToString(Ksiegowanie.ksiegowosc.SimpleSelect("VAL", "_SETTING", string.Concat(new string[] { "PATH = '", section, ".", key, "'" }), "", ""));
		}

		/// <summary>
		/// The VAT registers count as available whenever a connection exists. No further check of
		/// the bookkeeping program is made.
		/// </summary>
		private static bool JestVAT()
		{
			if (!Ksiegowanie.Polacz())
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Either test is enough: the bookkeeping database names RYCZALT.EXE in any letter case, or
		/// the local setting says program 2. Both this and JestKsiega can be true at once, for
		/// example when the database names KSIEGA.EXE while the setting says 2, and Zaksieguj then
		/// posts to both ledgers.
		/// </summary>
		public static bool JestRyczalt()
		{
			if (!Ksiegowanie.Polacz())
			{
				return false;
			}
			return Konfiguracja("Program", "Name").ToUpper() == "RYCZALT.EXE" || Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 2;
		}

		/// <summary>
		/// Counterpart of JestRyczalt for KSIEGA.EXE or program 1. Wyksieguj checks this first, so
		/// this ledger wins during removal when both are true.
		/// </summary>
		public static bool JestKsiega()
		{
			if (!Ksiegowanie.Polacz())
			{
				return false;
			}
			return Konfiguracja("Program", "Name").ToUpper() == "KSIEGA.EXE" || Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 1;
		}

		/// <summary>
		/// Used by the removal paths, which know only the header id. It takes the period from the
		/// header's DATA_WYSTAWIENIA, whereas Zaksieguj passes DATA_SPRZEDAZY to the other
		/// overload. Without a connection the period counts as closed, so callers refuse to
		/// proceed.
		/// </summary>
		private static bool OkresDochodowyZamkniety(long idNaglowek)
		{
			bool zamkniety;
			if (Ksiegowanie.Polacz())
			{
				zamkniety = Ksiegowanie.OkresDochodowyZamkniety(DataBase.SimpleSelect("DATA_WYSTAWIENIA", "NAGLOWEK", string.Concat("ID_NAGLOWEK = ", idNaglowek.ToString()), "", ""));
			}
			else
			{
				zamkniety = true;
			}
			return zamkniety;
		}

		/// <summary>
		/// Assumes ksiegowosc is already connected, because it queries the driver directly and does
		/// no connection check of its own. A non-zero Ksiega.Rodzaj setting selects quarterly
		/// periods; otherwise the lookup is monthly, e.g. a date in May looks for MIESIAC = 5 of
		/// that year.
		/// </summary>
		private static bool OkresDochodowyZamkniety(object okres)
		{
			DateTime data = Utils.ToDateTime(okres);
			if (Utils.ToInt(Konfiguracja("Ksiega", "Rodzaj")) != 0)
			{
				return Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", string.Concat(new string[] { "RODZAJ = 1 AND ROK = ", data.Year.ToString(), " AND KWARTAL = ", Utils.MonthToQuarter(data.Month).ToString() }), "", "")) == 1;
			}
			// The filter already requires RODZAJ = 1, so the comparison is true only when such an
			// OKRES row exists for the period. The VAT variant uses RODZAJ = 2 in the same way.
			return Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", string.Concat(new string[] { "RODZAJ = 1 AND ROK = ", data.Year.ToString(), " AND MIESIAC = ", data.Month.ToString() }), "", "")) == 1;
		}

		/// <summary>
		/// VAT counterpart of the income-period check for a header id: it uses DATA_WYSTAWIENIA and
		/// treats a missing connection as closed.
		/// </summary>
		private static bool OkresVATZamkniety(long idNaglowek)
		{
			bool zamkniety;
			if (Ksiegowanie.Polacz())
			{
				zamkniety = Ksiegowanie.OkresVATZamkniety(DataBase.SimpleSelect("DATA_WYSTAWIENIA", "NAGLOWEK", string.Concat("ID_NAGLOWEK = ", idNaglowek.ToString()), "", ""));
			}
			else
			{
				zamkniety = true;
			}
			return zamkniety;
		}

		/// <summary>
		/// Same lookup as OkresDochodowyZamkniety, but driven by the VAT.Rodzaj setting and RODZAJ
		/// = 2 periods. It also needs an open connection before it is called.
		/// </summary>
		private static bool OkresVATZamkniety(object okres)
		{
			DateTime data = Utils.ToDateTime(okres);
			if (Utils.ToInt(Ksiegowanie.Konfiguracja("VAT", "Rodzaj")) != 0)
			{
				return Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", string.Concat(new string[] { "RODZAJ = 2 AND ROK = ", data.Year.ToString(), " AND KWARTAL = ", Utils.MonthToQuarter(data.Month).ToString() }), "", "")) == 2;
			}
			return Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", string.Concat(new string[] { "RODZAJ = 2 AND ROK = ", data.Year.ToString(), " AND MIESIAC = ", data.Month.ToString() }), "", "")) == 2;
		}

		/// <summary>
		/// Membership test over ID_DOKUMENT values. A document type outside the list gets no
		/// RYCZALT entry from Zaksieguj. Order does not matter.
		/// </summary>
		private static bool PodlegaRyczalt(long idDokument)
		{
			return idDokument == 1 || idDokument == 240 || idDokument == 2 || idDokument == 3 || idDokument == 5 || idDokument == 237 || idDokument == 7 || idDokument == 8 || idDokument == 255 || idDokument == 254 || idDokument == 17 || idDokument == 18 || idDokument == 19 || idDokument == 20 || idDokument == 22 || idDokument == 28 || idDokument == 230 || idDokument == 29 || idDokument == 30 || idDokument == 40 || idDokument == 50 || idDokument == 100 || idDokument == 130 || idDokument == 140 || idDokument == 150 || idDokument == 160 || idDokument == 200 || idDokument == 210 || idDokument == 250 || idDokument == 251 || idDokument == 249 || idDokument == 248 || idDokument == 252 || idDokument == 253 || idDokument == 243 || idDokument == 242 || idDokument == 241 || idDokument == 239 || idDokument == 238 || idDokument == 101 || idDokument == 102;
		}

		/// <summary>
		/// Same kind of membership test for KSIEGA. Values that appear twice in the expression do
		/// not change the result.
		/// </summary>
		private static bool PodlegaKsiega(long idDokument)
		{
			return idDokument == 1 || idDokument == 240 || idDokument == 2 || idDokument == 3 || idDokument == 5 || idDokument == 237 || idDokument == 7 || idDokument == 8 || idDokument == 17 || idDokument == 18 || idDokument == 19 || idDokument == 20 || idDokument == 255 || idDokument == 254 || idDokument == 22 || idDokument == 28 || idDokument == 230 || idDokument == 29 || idDokument == 30 || idDokument == 40 || idDokument == 50 || idDokument == 100 || idDokument == 130 || idDokument == 140 || idDokument == 150 || idDokument == 160 || idDokument == 200 || idDokument == 210 || idDokument == 251 || idDokument == 249 || idDokument == 248 || idDokument == 238 || idDokument == 97 || idDokument == 9 || idDokument == 88 || idDokument == 87 || idDokument == 10 || idDokument == 11 || idDokument == 13 || idDokument == 16 || idDokument == 90 || idDokument == 23 || idDokument == 80 || idDokument == 81 || idDokument == 82 || idDokument == 84 || idDokument == 86 || idDokument == 250 || idDokument == 89 || idDokument == 210 || idDokument == 240 || idDokument == 250 || idDokument == 255 || idDokument == 254 || idDokument == 251 || idDokument == 249 || idDokument == 248 || idDokument == 243 || idDokument == 242 || idDokument == 241 || idDokument == 239 || idDokument == 92 || idDokument == 94 || idDokument == 95 || idDokument == 96 || idDokument == 101 || idDokument == 102;
		}

		/// <summary>
		/// Document types that get a VATSPRZEDAZ row. Some types, such as 82 and 89, also appear in
		/// PodlegaVATZakupy, so those documents are written to both registers.
		/// </summary>
		public static bool PodlegaVATSprzedaz(long idDokument)
		{
			return idDokument == 2 || idDokument == 15 || idDokument == 3 || idDokument == 5 || idDokument == 7 || idDokument == 8 || idDokument == 255 || idDokument == 254 || idDokument == 17 || idDokument == 18 || idDokument == 19 || idDokument == 20 || idDokument == 21 || idDokument == 220 || idDokument == 22 || idDokument == 28 || idDokument == 230 || idDokument == 29 || idDokument == 30 || idDokument == 40 || idDokument == 50 || idDokument == 100 || idDokument == 130 || idDokument == 140 || idDokument == 160 || idDokument == 200 || idDokument == 210 || idDokument == 250 || idDokument == 251 || idDokument == 252 || idDokument == 253 || idDokument == 238 || idDokument == 89 || idDokument == 82;
		}

		/// <summary>
		/// Document types that get a VATZAKUPY row during Zaksieguj.
		/// </summary>
		public static bool PodlegaVATZakupy(long idDokument)
		{
			return idDokument == 10 || idDokument == 11 || idDokument == 13 || idDokument == 16 || idDokument == 90 || idDokument == 23 || idDokument == 80 || idDokument == 81 || idDokument == 82 || idDokument == 84 || idDokument == 86 || idDokument == 89 || idDokument == 91 || idDokument == 93 || idDokument == 92 || idDokument == 94 || idDokument == 95 || idDokument == 96 || idDokument == 97;
		}

		/// <summary>
		/// Sums the invoice positions into ten rate columns of one RYCZALT row, then creates or
		/// updates that row. idRejestrVAT is stored as the link to the VAT sales entry, and
		/// idRyczalt returns the saved row's key.
		/// </summary>
		private static KsiegowanieStatusOperacji ZaksiegujRyczalt(DataRow naglowek, long idRejestrVAT, out long idRyczalt)
		{
			DataRow ewidencja;

			// One accumulator per STAWKA column. Each starts at zero, so a column with no
			// positions is written as 0 rather than left null.
			decimal stawka55 = 0M;
			decimal stawka85 = 0M;
			decimal stawka100 = 0M;
			decimal stawka120 = 0M;
			decimal stawka125 = 0M;
			decimal stawka140 = 0M;
			decimal stawka150 = 0M;
			decimal stawka170 = 0M;
			decimal stawka200 = 0M;
			decimal razem = 0M;
			string uwagi = "";
			decimal stawka30 = 0M;
			// Only rows whose SKLADNIK is not TRUE are summed, which leaves component rows of a
			// set out of the totals.
			foreach (DataRow row in DataBase.Select("*", "POZYCJA", string.Concat("SKLADNIK <> TRUE AND ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", "", 0, 0).Rows)
			{
				// The sign comes from both the row's and the header's MNOZNIK. For example, row 1
				// times header -1 turns a net value of 100.00 into -100.00.
				int mnoznik = Utils.ToInt(row["MNOZNIK"]) * Utils.ToInt(naglowek["MNOZNIK"]);
				decimal wartosc;
				// For margin documents the taxable amount is gross minus VAT instead of net. For
				// example, gross 123.00 with VAT 23.00 gives 100.00.
				if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
				{
					wartosc = Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]) * mnoznik;
				}
				else
				{
					wartosc = (Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) - Utils.ToDecimal(row["WARTOSC_VAT_PLN"])) * mnoznik;
				}
				// A column stored on the position takes priority. Only when RYCZALT_KOLUMNA is
				// NULL is the default read from the bookkeeping setting Integracja.StawkaRyczaltu
				// and converted by StawkaRyczaltu.Stawka.
				int kolumna = -1;
				if (row["RYCZALT_KOLUMNA"] != DBNull.Value)
				{
					kolumna = Utils.ToInt(row["RYCZALT_KOLUMNA"]);
				}
				else
				{
					kolumna = StawkaRyczaltu.Stawka(Ksiegowanie.Konfiguracja("Integracja", "StawkaRyczaltu"));
				}
				// Column numbers do not follow the order of the fields: 7 feeds stawka125, 8 feeds
				// stawka150, 9 feeds stawka140 and 10 feeds stawka120. Any other number, including
				// the -1 start value, adds nothing, so that amount is also missing from razem.
				switch (kolumna)
				{
					case 1:
					{
						stawka30 += wartosc;
						break;
					}
					case 2:
					{
						stawka55 += wartosc;
						break;
					}
					case 3:
					{
						stawka85 += wartosc;
						break;
					}
					case 4:
					{
						stawka100 += wartosc;
						break;
					}
					case 10:
					{
						stawka120 += wartosc;
						break;
					}
					case 7:
					{
						stawka125 += wartosc;
						break;
					}
					case 9:
					{
						stawka140 += wartosc;
						break;
					}
					case 8:
					{
						stawka150 += wartosc;
						break;
					}
					case 5:
					{
						stawka170 += wartosc;
						break;
					}
					case 6:
					{
						stawka200 += wartosc;
						break;
					}
				}
				// Builds a comma-separated list of distinct remarks. Because the test is a
				// substring search, a remark already contained in the text is skipped, e.g. A
				// after AB. An empty remark, or DBNull, which prints as "", gives IndexOf 0 and is
				// never appended.
				if (uwagi.IndexOf(row["RYCZALT_UWAGI"].ToString()) < 0)
				{
					if (uwagi.Length > 0)
					{
						uwagi = string.Concat(uwagi, ", ");
					}
					uwagi = string.Concat(uwagi, row["RYCZALT_UWAGI"]?.ToString());
				}
			}
			// RAZEM is the sum of exactly the ten buckets, so it equals the stored columns and
			// ignores unmapped positions.
			razem = stawka30 + stawka55 + stawka85 + stawka100 + stawka120 + stawka125 + stawka140 + stawka150 + stawka170 + stawka200;
			// Finds an existing entry either by header id or by the same non-empty KSEF number.
			// Reposting therefore updates the row, and an entry created earlier from the KSEF side
			// is reused rather than duplicated.
			ewidencja = Ksiegowanie.ksiegowosc.TopSelect("*", "RYCZALT", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", naglowek["ID_NAGLOWEK"], Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])), "", "");
			if (ewidencja == null)
			{
				// ID_NAGLOWEK, the source and kind flags and LP are set only for a new row. A row
				// found through KSEF keeps its own ID_NAGLOWEK and LP.
				ewidencja = Ksiegowanie.ksiegowosc.Insert("RYCZALT", null);
				ewidencja["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
				ewidencja["ZRODLO_DOKUMENTU"] = 1;
				ewidencja["RODZAJ_WPISU"] = 1;
				ewidencja["NIEUWZGLEDNIAJ_ZDROWOTNE"] = false;
				// LP continues the numbering within the sale year. For example, if the highest LP
				// already used for that year's DATA_PRZYCHODU is 41, the new row gets 42.
				ewidencja["LP"] = Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "RYCZALT", string.Concat("YEAR(DATA_PRZYCHODU) = ", Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString()), "", "")) + 1;
			}
			else
			{
				// An existing row is put into edit mode before the common assignments below, so
				// Post saves them as an update.
				ewidencja.BeginEdit();
			}
			ewidencja["DATA_WPISU"] = Utils.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date;
			ewidencja["DATA_PRZYCHODU"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			ewidencja["NUMER"] = naglowek["NUMER"];
            // KSEF is written only when the invoice has one, so reposting an invoice without a
            // number does not wipe a value the entry already holds.
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                ewidencja["KSEF"] = naglowek["KSEF_REFERENCE_NUMBER"];
            }
            ewidencja["NIP"] = naglowek["PLATNIK_NIP"];
			ewidencja["STAWKA30"] = stawka30;
			ewidencja["STAWKA55"] = stawka55;
			ewidencja["STAWKA85"] = stawka85;
			ewidencja["STAWKA100"] = stawka100;
			ewidencja["STAWKA170"] = stawka170;
			ewidencja["STAWKA200"] = stawka200;
			ewidencja["STAWKA125"] = stawka125;
			ewidencja["STAWKA150"] = stawka150;
			ewidencja["STAWKA140"] = stawka140;
			ewidencja["STAWKA120"] = stawka120;
			ewidencja["RAZEM"] = razem;
			ewidencja["UWAGI"] = uwagi;
			ewidencja["ZAPLACONO"] = naglowek["ROZLICZONY"];
			ewidencja["DATA_TERMIN"] = Utils.ToDateTime(naglowek["DATA_TERMIN"]).Date;
			// Receives the VATSPRZEDAZ key created earlier in Zaksieguj, or 0 when no sales
			// register entry was written.
			ewidencja["ID_REJESTRVAT"] = idRejestrVAT;
			Ksiegowanie.ksiegowosc.Post(ewidencja);
			// The key is read after Post, so a newly inserted row reports the id it received on
			// saving.
			idRyczalt = Utils.ToLong(ewidencja["ID_RYCZALT"]);
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                // Marks the matching KSEF document in the bookkeeping database as taken over.
                // WyksiegujRyczalt sets the flag back to FALSE.
                Ksiegowanie.ksiegowosc.Command(string.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])));
            }
            return KsiegowanieStatusOperacji.Zaksiegowano;
		}

		/// <summary>
		/// Runs its own checks in order (connection, the flat-rate program, then an open income
		/// period) and returns the first failing status before deleting anything.
		/// </summary>
		private static KsiegowanieStatusOperacji WyksiegujRyczalt(long idNaglowek)
		{
			if (!Ksiegowanie.Polacz())
			{
				return KsiegowanieStatusOperacji.BrakPolaczenia;
			}
			if (!Ksiegowanie.JestRyczalt())
			{
				return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;
			}
			if (Ksiegowanie.OkresDochodowyZamkniety(idNaglowek))
			{
				return KsiegowanieStatusOperacji.OkresZamkniety;
			}
            // The KSEF number is read from the invoice database because only the id is passed in.
            // Deletion uses the same id-or-KSEF rule as posting, so it also removes an entry that
            // was linked only by KSEF.
            string ksef = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", idNaglowek), "", ""));
            Ksiegowanie.ksiegowosc.Delete("RYCZALT", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", idNaglowek, Ksiegowanie.Cytuj(ksef)));
            if (ksef != "")
            {
                Ksiegowanie.ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + Ksiegowanie.Cytuj(ksef) + "'");
            }

            // Status 2 is written to the invoice header, which is distinct from 1, the value
            // Zaksieguj sets.
            DataBase.Command(string.Concat("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = ", idNaglowek.ToString()));
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// Builds one KSIEGA row from the positions, with an income side for sales documents and an
		/// expense side for purchase and margin documents. idVATSprzedaz or idVATZakupy becomes
		/// ID_REJESTRVAT, depending on which side ran last, and idKsiega returns the saved key.
		/// </summary>
		private static KsiegowanieStatusOperacji ZaksiegujKsiega(DataRow naglowek, long idVATSprzedaz, long idVATZakupy, out long idKsiega)
		{
			string uwagi;
			decimal sprzedaz;
			decimal sprzedazInne;
			decimal zakup;
			decimal zakupKoszty;
			decimal wynagrodzenia;
			decimal wydatki;
			decimal wydatkiInne;
			decimal badaniaKoszt;
			string opisPrzychod;
			string opisRozchod;
            string uwagiPrzychod;
            string uwagiRozchod;
			long idRejestrVAT;
			int rodzaj;
            DataRow ewidencja;
            // Every bucket and text starts empty. idRejestrVAT 0 and rodzaj 1 remain if neither
            // side applies to the document.
            sprzedaz = 0M;
			sprzedazInne = 0M;
			zakup = 0M;
			zakupKoszty = 0M;
			wynagrodzenia = 0M;
			wydatki = 0M;
			wydatkiInne = 0M;
			badaniaKoszt = 0M;
			opisPrzychod = "";
			opisRozchod = "";
			uwagiPrzychod = "";
			uwagiRozchod = "";
			idRejestrVAT = 0;
			rodzaj = 1;
			// Same position filter and sign rule as ZaksiegujRyczalt. Both sides below can run for
			// the same row when the document passes both tests.
			foreach (DataRow row in DataBase.Select("*", "POZYCJA", string.Concat("SKLADNIK <> TRUE AND ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", "", 0, 0).Rows)
			{
				int mnoznik = Utils.ToInt(row["MNOZNIK"]) * Utils.ToInt(naglowek["MNOZNIK"]);
				decimal wartosc;
				if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
				{
					if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
					{
						wartosc = Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]) * mnoznik;
					}
					else
					{
						wartosc = (Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) - Utils.ToDecimal(row["WARTOSC_VAT_PLN"])) * mnoznik;
					}
					// Column 0 means no choice on the position. The default then comes from the
					// bookkeeping setting Integracja.KolumnaPrzychod via
					// KolumnaPrzychoduKsiega.Kolumna. Only results 1 and 2 are summed.
					int kolumnaPrzychod = Utils.ToInt(row["KSIEGA_KOLUMNA_PRZYCHOD"]);
					if (kolumnaPrzychod == 0)
					{
						kolumnaPrzychod = KolumnaPrzychoduKsiega.Kolumna(Utils.ToInt(Ksiegowanie.Konfiguracja("Integracja", "KolumnaPrzychod")));
					}
					switch (kolumnaPrzychod)
					{
						case 1:
						{
							sprzedaz += wartosc;
							break;
						}
						case 2:
						{
							sprzedazInne += wartosc;
							break;
						}
						default:
						{
							break;
						}
					}
					// The same distinct substring rule as the flat-rate remarks is applied to
					// descriptions and remarks here.
					if (opisPrzychod.IndexOf(row["KSIEGA_OPIS_PRZYCHOD"].ToString()) < 0)
					{
						if (opisPrzychod.Length > 0)
						{
							opisPrzychod = string.Concat(opisPrzychod, ", ");
						}
						opisPrzychod = string.Concat(opisPrzychod, row["KSIEGA_OPIS_PRZYCHOD"]?.ToString());
					}
					// If no position has supplied a description yet, the configured
					// Integracja.Zdarzenie text is used. A later position's own description is
					// then appended after it, e.g. giving "event text, X".
					if (opisPrzychod == "")
					{
						opisPrzychod = string.Concat(opisPrzychod, Ksiegowanie.Konfiguracja("Integracja", "Zdarzenie"));
					}
					if (uwagiPrzychod.IndexOf(row["KSIEGA_UWAGI_PRZYCHOD"].ToString()) < 0)
					{
						if (uwagiPrzychod.Length > 0)
						{
							uwagiPrzychod = string.Concat(uwagiPrzychod, ", ");
						}
						uwagiPrzychod = string.Concat(uwagiPrzychod, row["KSIEGA_UWAGI_PRZYCHOD"]?.ToString());
					}
					// On the income side the entry links to the sales register and is stored with
					// RODZAJ 1.
					idRejestrVAT = idVATSprzedaz;
					rodzaj = 1;
				}
				if (Dokument.Zakup(naglowek["ID_DOKUMENT"]) || Dokument.Marza(naglowek["ID_DOKUMENT"]))
				{
					// Margin documents book the purchase price CENA_ZAKUPU. Otherwise a company
					// without the DaneFirmy.VAT flag books the full gross, and a VAT payer books
					// gross minus VAT. For example, gross 123.00 with VAT 23.00 gives 123.00 and
					// 100.00 respectively.
					if (Dokument.Marza(naglowek["ID_DOKUMENT"]))
					{
						wartosc = Utils.ToDecimal(row["CENA_ZAKUPU"]) * mnoznik;
					}
					else if (!Settings.ReadBool("DaneFirmy", "VAT", false))
					{
						wartosc = Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) * mnoznik;
					}
					else
					{
						wartosc = (Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) - Utils.ToDecimal(row["WARTOSC_VAT_PLN"])) * mnoznik;
					}
					// An unset expense column takes Integracja.KolumnaRozchod from the bookkeeping
					// database, converted with the same KolumnaPrzychoduKsiega.Kolumna helper as
					// the income side. Only values 1 to 6 reach a bucket.
					int kolumnaRozchod = Utils.ToInt(row["KSIEGA_KOLUMNA_ROZCHOD"]);
					if (kolumnaRozchod == 0)
					{
						kolumnaRozchod = KolumnaPrzychoduKsiega.Kolumna(Utils.ToInt(Ksiegowanie.Konfiguracja("Integracja", "KolumnaRozchod")));
					}
					switch (kolumnaRozchod)
					{
						case 0:
						{
							break;
						}
						case 1:
						{
							zakup += wartosc;
							break;
						}
						case 2:
						{
							zakupKoszty += wartosc;
							break;
						}
						case 3:
						{
							wynagrodzenia += wartosc;
							break;
						}
						case 4:
						{
							wydatki += wartosc;
							break;
						}
						case 5:
						{
							wydatkiInne += wartosc;
							break;
						}
						case 6:
						{
							badaniaKoszt += wartosc;
							break;
						}
						default:
						{
							break;
						}
					}
					if (opisRozchod.IndexOf(row["KSIEGA_OPIS_ROZCHOD"].ToString()) < 0)
					{
						if (opisRozchod.Length > 0)
						{
							opisRozchod = string.Concat(opisRozchod, ", ");
						}
						opisRozchod = string.Concat(opisRozchod, row["KSIEGA_OPIS_ROZCHOD"]?.ToString());
					}
					if (opisRozchod == "")
					{
						opisRozchod = string.Concat(opisRozchod, Ksiegowanie.Konfiguracja("Integracja", "ZdarzenieRozchod"));
					}
					if (uwagiRozchod.IndexOf(row["KSIEGA_UWAGI_ROZCHOD"].ToString()) < 0)
					{
						if (uwagiRozchod.Length > 0)
						{
							uwagiRozchod = string.Concat(uwagiRozchod, ", ");
						}
						uwagiRozchod = string.Concat(uwagiRozchod, row["KSIEGA_UWAGI_ROZCHOD"]?.ToString());
					}
					// Margin documents keep the sales link and RODZAJ 1 even after passing through
					// the expense side. Only plain purchases switch to the purchase register and
					// RODZAJ 2.
					if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
					{
						idRejestrVAT = idVATZakupy;
						rodzaj = 2;
					}
				}
			}
			// Income text comes first and expense text second, with a separator only when both are
			// present. Two empty sides give "".
			string opis = opisPrzychod;
			if (opis != "" && opisRozchod != "")
			{
				opis = string.Concat(opis, ", ");
			}
			opis = string.Concat(opis, opisRozchod);
			uwagi = uwagiPrzychod;
			if (uwagi != "" && uwagiRozchod != "")
			{
				uwagi = string.Concat(uwagi, ", ");
			}
			uwagi = string.Concat(uwagi, uwagiRozchod);
			// The existing entry is looked up by header id or KSEF number, as in the other posting
			// methods.
			ewidencja = Ksiegowanie.ksiegowosc.TopSelect("*", "KSIEGA", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", naglowek["ID_NAGLOWEK"], Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])), "", "");
			if (ewidencja == null)
			{
				ewidencja = Ksiegowanie.ksiegowosc.Insert("KSIEGA", null);
				// For a new row, LP is numbered within the year of DATA_UJECIA, taking the sale
				// year as the target.
				ewidencja["LP"] = Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "KSIEGA", string.Concat("YEAR(DATA_UJECIA) = ", Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString()), "", "")) + 1;
			}
			else
			{
				ewidencja.BeginEdit();
			}
			// Outside the cash method both dates are the sale date. Under the cash method,
			// UstawDatyKasowoPIT decides the dates and reports false for an unpaid invoice with no
			// payment, and the method then stops without saving.
			if (!Dokument.MetodaKasowaPIT(naglowek["ID_DOKUMENT"]))
			{
				ewidencja["DATA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
				ewidencja["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			}
			else if (!Ksiegowanie.UstawDatyKasowoPIT(naglowek, ewidencja, false))
			{
				// idKsiega must be assigned on every return because it is an out parameter. 0
				// tells the caller nothing was posted.
				idKsiega = 0;
				return KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu;
			}
			ewidencja["NUMER"] = naglowek["NUMER"];
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                ewidencja["KSEF"] = naglowek["KSEF_REFERENCE_NUMBER"];
            }
            ewidencja["NIP"] = naglowek["PLATNIK_NIP"];
			ewidencja["FIRMA"] = naglowek["PLATNIK_NAZWA"];
			ewidencja["ADRES"] = string.Concat(new string[] { naglowek["PLATNIK_KOD"].ToString(), " ", naglowek["PLATNIK_MIEJSCOWOSC"].ToString(), ", ", naglowek["PLATNIK_ADRES"].ToString() });
			ewidencja["SPRZEDAZ"] = sprzedaz;
			ewidencja["SPRZEDAZ_INNE"] = sprzedazInne;
			// Total income is the sum of the two income buckets, e.g. 100.00 + 20.00 = 120.00.
			ewidencja["RAZEM_PRZYCHOD"] = sprzedaz + sprzedazInne;
			ewidencja["ZAKUP"] = zakup;
			ewidencja["ZAKUP_KOSZTY"] = zakupKoszty;
			ewidencja["WYNAGRODZENIA"] = wynagrodzenia;
			ewidencja["WYDATKI"] = wydatki;
			// This total covers only wynagrodzenia and wydatki, e.g. 30.00 + 50.00 = 80.00. zakup,
			// zakupKoszty, wydatkiInne and badaniaKoszt are stored in their own columns outside
			// it.
			ewidencja["RAZEM_WYDATKI"] = wynagrodzenia + wydatki;
			ewidencja["WYDATKI_INNE"] = wydatkiInne;
			ewidencja["BADANIA_KOSZT"] = badaniaKoszt;
			ewidencja["ZAPLACONO"] = naglowek["ROZLICZONY"];
			ewidencja["DATA_TERMIN"] = Utils.ToDateTime(naglowek["DATA_TERMIN"]).Date;
			ewidencja["OPIS"] = opis;
			ewidencja["UWAGI"] = uwagi;
			// Unlike RYCZALT, the header id is written on every save, so a row found through KSEF
			// is relinked to this header.
			ewidencja["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
			ewidencja["ZRODLO_DOKUMENTU"] = 1;
			ewidencja["RODZAJ"] = rodzaj;
			ewidencja["RODZAJ_ZDARZENIA"] = 1;
            ewidencja["INWENTARYZACJA"] = false;
            ewidencja["NIEUWZGLEDNIAJ_ZDROWOTNE"] = false;
            ewidencja["ID_REJESTRVAT"] = idRejestrVAT;
            Ksiegowanie.ksiegowosc.Post(ewidencja);
			// Read after Post so that a new row returns the key it received on saving.
			idKsiega = Utils.ToLong(ewidencja["ID_KSIEGA"]);
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                Ksiegowanie.ksiegowosc.Command(string.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])));
            }
            return KsiegowanieStatusOperacji.Zaksiegowano;
		}

		/// <summary>
		/// Mirror of WyksiegujRyczalt for the KSIEGA table, with the same order of checks, the same
		/// KSEF reset and the same ZAKSIEGOWANY = 2 update.
		/// </summary>
		private static KsiegowanieStatusOperacji WyksiegujKsiega(long idNaglowek)
		{
			if (!Ksiegowanie.Polacz())
			{
				return KsiegowanieStatusOperacji.BrakPolaczenia;
			}
			if (!Ksiegowanie.JestKsiega())
			{
				return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;
			}
			if (Ksiegowanie.OkresDochodowyZamkniety(idNaglowek))
			{
				return KsiegowanieStatusOperacji.OkresZamkniety;
			}
            // Uses the header's KSEF number so that a KSIEGA entry linked only by KSEF is removed
            // as well.
            string ksef = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", idNaglowek), "", ""));
            Ksiegowanie.ksiegowosc.Delete("KSIEGA", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", idNaglowek, Ksiegowanie.Cytuj(ksef)));
            if (ksef != "")
            {
                Ksiegowanie.ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + Ksiegowanie.Cytuj(ksef) + "'");
            }
			DataBase.Command(string.Concat("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = ", idNaglowek.ToString()));
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// Accepts three spellings of a whole-number rate, e.g. 23 matches "23%", "23 %" and "23".
		/// Whole decimals print without a separator, so the current culture does not affect these
		/// callers.
		/// </summary>
		private static bool Dopasuj(object stawka, decimal procent)
		{
			string identyfikator = stawka.ToString();
			return identyfikator == string.Concat(procent.ToString(), "%") || identyfikator == string.Concat(procent.ToString(), " %") || identyfikator == procent.ToString();
		}

		private static bool Dopasuj(object stawka, string oznaczenie)
		{
			// Both sides are upper-cased, so the comparison ignores letter case.
			oznaczenie = oznaczenie.ToUpper();
			string identyfikator = stawka.ToString().ToUpper();
			string zKropkami = "";
			// Builds a form with a dot after every character, spaces included. For example, "np"
			// becomes "N.P." and "np i" becomes "N.P. .I.".
			for (int i = 0; i < oznaczenie.Length; i++)
			{
				zKropkami = string.Concat(zKropkami, oznaczenie[i].ToString(), ".");
			}
			// Matches the plain code, the code with one trailing dot, or the fully dotted form.
			// For example, "zw" accepts "ZW", "zw." and "Z.W.".
			return identyfikator == oznaczenie || identyfikator == string.Concat(oznaczenie, ".") || identyfikator == zKropkami;
		}

		/// <summary>
		/// Sets the VAT register's DATA_UJECIA under the cash method. A header flagged ZAPLACONO
		/// uses the issue date. Otherwise the newest SPLATA date is used. With no payment at all it
		/// returns false, unless wymuszony is set, in which case it falls back to the sale date.
		/// Both callers here pass false.
		/// </summary>
		private static bool UstawDateUjeciaKasowoVAT(DataRow naglowek, DataRow rejestr, bool wymuszony)
		{
			if (!Utils.ToBool(naglowek["ZAPLACONO"]))
			{
				// Sorting by DATA DESC and taking the top row yields the latest payment date.
				DataRow splata = DataBase.TopSelect("DATA", "SPLATA", string.Concat("ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "DATA DESC", "");
				if (splata == null)
				{
					if (!wymuszony)
					{
						return false;
					}
					rejestr["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
				}
				else
				{
					rejestr["DATA_UJECIA"] = Utils.ToDateTime(splata["DATA"]).Date;
				}
			}
			else
			{
				rejestr["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date;
			}
			return true;
		}

		/// <summary>
		/// Income-ledger version of the cash-method rule. It sets both DATA and DATA_UJECIA, and a
		/// paid header uses the sale date rather than the issue date.
		/// </summary>
		private static bool UstawDatyKasowoPIT(DataRow naglowek, DataRow ewidencja, bool wymuszony)
		{
			if (!Utils.ToBool(naglowek["ZAPLACONO"]))
			{
				DataRow splata = DataBase.TopSelect("DATA", "SPLATA", string.Concat("ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "DATA DESC", "");
				if (splata == null)
				{
					if (!wymuszony)
					{
						return false;
					}
					ewidencja["DATA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
					ewidencja["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
				}
				else
				{
					ewidencja["DATA"] = Utils.ToDateTime(splata["DATA"]).Date;
					ewidencja["DATA_UJECIA"] = Utils.ToDateTime(splata["DATA"]).Date;
				}
			}
			else
			{
				ewidencja["DATA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
				ewidencja["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			}
			return true;
		}

		/// <summary>
		/// An OSS rate is one whose STAWKA and KRAJ pair appears in slownikVAT for a foreign payer.
		/// An empty country or POLSKA is never OSS.
		/// </summary>
		private static bool CzyStawkaVatOSS(DataRow sumy, DataRow naglowek)
		{
			decimal stawka = Utils.ToDecimal(sumy["VAT_STAWKA"]);
			string kraj = naglowek["PLATNIK_KRAJ"].ToString().Trim().ToUpper();
			// The rate is formatted with the invariant culture so the filter gets a dot as decimal
			// separator whatever the user's locale. The country is escaped with Cytuj before going
			// into the LIKE pattern.
			return (kraj == "POLSKA" ? true : kraj == "") ? false : Ksiegowanie.slownikVAT.Select(string.Concat(new string[] { "STAWKA = ", stawka.ToString(CultureInfo.InvariantCulture), " AND KRAJ LIKE '", Ksiegowanie.Cytuj(kraj), "'" })).Length != 0;
		}

		/// <summary>
		/// Creates or updates the VATSPRZEDAZ row. It fills the rate buckets from ZESTAWIENIE_VAT,
		/// and for foreign consumers in the EU it also keeps the VAT_OSS rows in step with the
		/// invoice's OSS rates. idVATSprzedaz returns the register key.
		/// </summary>
		private static KsiegowanieStatusOperacji ZaksiegujVATSprzedaz(DataRow naglowek, out long idVATSprzedaz)
		{
			decimal uslugi;
			decimal towary;
			string kraj;
			string nip;
			bool nabywcaOSS;
			bool jestStawkaOSS;
            // The existing row is found by header id or by KSEF number, as in the ledger methods.
            DataRow rejestr = Ksiegowanie.ksiegowosc.TopSelect("*", "VATSPRZEDAZ", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", naglowek["ID_NAGLOWEK"], Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])), "", "");
            if (rejestr == null)
            {
                rejestr = Ksiegowanie.ksiegowosc.Insert("VATSPRZEDAZ", null);
                rejestr["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
                rejestr["ID_VATSPRZEDAZ_RODZAJ"] = Dokument.Glowny(naglowek["ID_DOKUMENT"]);
                rejestr["LP"] = Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "VATSPRZEDAZ", string.Concat("YEAR(DATA_UJECIA) = ", Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString()), "", "")) + 1;
            }
            else
            {
                // On an update every rate bucket is cleared first, so a rate that has disappeared
                // from the invoice no longer shows its old amount.
                rejestr.BeginEdit();
                rejestr["NETTO23"] = DBNull.Value;
                rejestr["VAT23"] = DBNull.Value;
                rejestr["BRUTTO23"] = DBNull.Value;
                rejestr["NETTO8"] = DBNull.Value;
                rejestr["VAT8"] = DBNull.Value;
                rejestr["BRUTTO8"] = DBNull.Value;
                rejestr["NETTO5"] = DBNull.Value;
                rejestr["VAT5"] = DBNull.Value;
                rejestr["BRUTTO5"] = DBNull.Value;
                rejestr["EKSPORT0"] = DBNull.Value;
                rejestr["KRAJOWA0"] = DBNull.Value;
                rejestr["SPRZEDAZ_ZWOLNIONA"] = DBNull.Value;
                rejestr["ODWROTNE_OBCIAZENIE"] = DBNull.Value;
                rejestr["WDT"] = DBNull.Value;
                rejestr["WSU"] = DBNull.Value;
            }
            rejestr["DATA_WYSTAWIENIA"] = Utils.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date;
            rejestr["DATA_SPRZEDAZY"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
            // Accrual documents use the sale date, or DATA_ZALICZKI for an advance invoice.
            // Cash-method documents go through UstawDateUjeciaKasowoVAT and are not posted if it
            // returns false.
            if (!Dokument.MetodaKasowaVAT(naglowek["ID_DOKUMENT"]))
            {
                if (!Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
                {
                    rejestr["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
                }
                else
                {
                    rejestr["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_ZALICZKI"]).Date;
                }
            }
            else if (!Ksiegowanie.UstawDateUjeciaKasowoVAT(naglowek, rejestr, false))
            {
                idVATSprzedaz = 0;
                return KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu;
            }
            rejestr["NUMER"] = naglowek["NUMER"];
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                rejestr["KSEF"] = naglowek["KSEF_REFERENCE_NUMBER"];
            }
            rejestr["FIRMA"] = naglowek["PLATNIK_NAZWA"];
            rejestr["ADRES"] = string.Concat(new string[] { naglowek["PLATNIK_KOD"].ToString(), " ", naglowek["PLATNIK_MIEJSCOWOSC"].ToString(), ", ", naglowek["PLATNIK_ADRES"].ToString() });
            rejestr["NIP"] = naglowek["PLATNIK_NIP"];
            // Tax due and gross sales come directly from the header totals in PLN instead of being
            // summed from the buckets.
            rejestr["PODATEK_NALEZNY"] = naglowek["SUMA_VAT_PLN"];
            rejestr["SPRZEDAZ_BRUTTO"] = naglowek["SUMA_BRUTTO_PLN"];
            rejestr["SPLIT_PAYMENT"] = naglowek["SPLIT_PAYMENT"];
            rejestr["ZAPLACONO"] = naglowek["ROZLICZONY"];
            rejestr["JEST_WNT"] = Dokument.NabycieWewnatrzwspolnotowe(naglowek["ID_DOKUMENT"]);
            rejestr["DATA_TERMIN"] = Utils.ToDateTime(naglowek["DATA_TERMIN"]).Date;
            rejestr["JEST_VATOSS"] = false;
            rejestr["JEST_KOREKTA_OSS"] = false;
            rejestr["OZNACZENIA_GTU"] = naglowek["GTU"];
            rejestr["OZNACZENIA_PROCEDUR"] = naglowek["PROCEDURA"];
            rejestr["OZNACZENIE_SPRZEDAZY"] = naglowek["OZNACZENIE_SPRZEDAZY"];
            // Both totals start at zero, which is also what the WDT/WSU split below sees for
            // documents outside the currency and reverse-charge group.
            uslugi = new decimal(0);
            towary = new decimal(0);
            if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) || Dokument.OdwrotneObciazenie(naglowek["ID_DOKUMENT"]))
            {
                // In warehouse-sale mode, goods and services are told apart by the card's USLUGA
                // flag; otherwise by card category 1 versus 2. towary holds the first total and
                // uslugi the second.
                if (!Faktura.JestSprzedazMagazyn)
                {
                    towary = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", string.Concat("K.ID_KARTOTEKA_KATEGORIA = 1 AND N.ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", ""));
                    uslugi = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", string.Concat("K.ID_KARTOTEKA_KATEGORIA = 2 AND N.ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", ""));
                }
                else
                {
                    towary = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", string.Concat("K.USLUGA <> TRUE AND N.ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", ""));
                    uslugi = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", string.Concat("K.USLUGA = TRUE AND N.ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", ""));
                }
                // Any service value marks the row as services (1). Otherwise any goods value marks
                // it as goods (0). When both are zero, RODZAJ_OO keeps whatever the row already
                // held. Documents outside this group always get -1.
                if (uslugi != new decimal(0))
                {
                    rejestr["RODZAJ_OO"] = 1;
                }
                else if (towary != new decimal(0))
                {
                    rejestr["RODZAJ_OO"] = 0;
                }
            }
            else
            {
                rejestr["RODZAJ_OO"] = -1;
            }
            // Only the RODZAJ = 1 summary rows of this invoice are read. The same table is reused
            // below for the OSS check and to prune VAT_OSS rows.
            DataTable zestawienieVAT = DataBase.Select("*", "ZESTAWIENIE_VAT", string.Concat("RODZAJ = 1 AND ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", "", 0, 0);
            // Reloaded here because CzyStawkaVatOSS, called in the loop, reads slownikVAT.
            Ksiegowanie.slownikVAT = DataBase.Select("*", "VAT", "", "", "", 0, 0);
            foreach (DataRow wierszVAT in zestawienieVAT.Rows)
            {
                // The first matching branch wins. A 23, 8 or 5 rate that is an OSS rate for the
                // payer's country fails its branch and also matches none of the later ones, so it
                // lands in no domestic bucket and is handled only through VAT_OSS. Values are
                // assigned, not added, so each bucket holds the last matching row.
                if (Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], new decimal(23)) && !Ksiegowanie.CzyStawkaVatOSS(wierszVAT, naglowek))
                {
                    rejestr["VAT23"] = wierszVAT["WARTOSC_VAT_PLN"];
                    rejestr["NETTO23"] = wierszVAT["WARTOSC_NETTO_PLN"];
                    rejestr["BRUTTO23"] = wierszVAT["WARTOSC_BRUTTO_PLN"];
                }
                else if (Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], new decimal(8)) && !Ksiegowanie.CzyStawkaVatOSS(wierszVAT, naglowek))
                {
                    rejestr["VAT8"] = wierszVAT["WARTOSC_VAT_PLN"];
                    rejestr["NETTO8"] = wierszVAT["WARTOSC_NETTO_PLN"];
                    rejestr["BRUTTO8"] = wierszVAT["WARTOSC_BRUTTO_PLN"];
                }
                else if (Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], new decimal(5)) && !Ksiegowanie.CzyStawkaVatOSS(wierszVAT, naglowek))
                {
                    rejestr["VAT5"] = wierszVAT["WARTOSC_VAT_PLN"];
                    rejestr["NETTO5"] = wierszVAT["WARTOSC_NETTO_PLN"];
                    rejestr["BRUTTO5"] = wierszVAT["WARTOSC_BRUTTO_PLN"];
                }
                else if (Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], new decimal(0)) || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "np") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "np i") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "np ii") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "0% kraj") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "0 kr") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "0 wdt") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "0% wdt") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "0 ex") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "0% exp"))
                {
                    // Documents that are not in foreign currency always put zero-rated amounts
                    // into KRAJOWA0, whatever their identifier.
                    if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                    {
                        if (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]))
                        {
                            // For intra-community supplies, "np ii" goes to WSU with ART100 set,
                            // and "0 wdt" goes to WDT. Any other zero identifier splits into WDT
                            // goods and WSU services using the totals computed earlier.
                            if (Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "np ii"))
                            {
                                rejestr["ART100"] = true;
                                rejestr["WSU"] = wierszVAT["WARTOSC_NETTO_PLN"];
                            }
                            else if (Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "0 wdt") || Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "0% wdt"))
                            {
                                rejestr["WDT"] = wierszVAT["WARTOSC_NETTO_PLN"];
                            }
                            else
                            {
                                rejestr["ART100"] = true;
                                rejestr["WDT"] = towary;
                                rejestr["WSU"] = uslugi;
                                // When the goods/services split found nothing, e.g. positions
                                // without matching cards, the whole net amount of the row goes to
                                // WDT so that it is not lost.
                                if (uslugi == new decimal(0) && towary == new decimal(0))
                                {
                                    rejestr["WDT"] = wierszVAT["WARTOSC_NETTO_PLN"];
                                }
                            }
                        }
                        else if (!Dokument.Eksport(naglowek["ID_DOKUMENT"]))
                        {
                            string krajPlatnika = naglowek["PLATNIK_KRAJ"].ToString();
                            // A currency invoice that is neither an intra-community supply nor an
                            // export still counts as domestic zero-rated when the payer's country
                            // is empty or POLSKA, and as export otherwise.
                            if (krajPlatnika == "" || krajPlatnika.ToUpper() == "POLSKA")
                            {
                                rejestr["KRAJOWA0"] = wierszVAT["WARTOSC_NETTO_PLN"];
                            }
                            else
                            {
                                rejestr["EKSPORT0"] = wierszVAT["WARTOSC_NETTO_PLN"];
                            }
                        }
                        else
                        {
                            rejestr["EKSPORT0"] = wierszVAT["WARTOSC_NETTO_PLN"];
                        }
                    }
                    else
                    {
                        rejestr["KRAJOWA0"] = wierszVAT["WARTOSC_NETTO_PLN"];
                    }
                }
                else if (Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "zw"))
                {
                    rejestr["SPRZEDAZ_ZWOLNIONA"] = wierszVAT["WARTOSC_NETTO_PLN"];
                }
                else if (Ksiegowanie.Dopasuj(wierszVAT["VAT_IDENTYFIKATOR"], "oo"))
                {
                    rejestr["ODWROTNE_OBCIAZENIE"] = wierszVAT["WARTOSC_NETTO_PLN"];
                }
            }
            // An OSS buyer is a consumer in another EU country: EU country, not Poland, no NIP,
            // and neither an intra-community supply nor an export document.
            kraj = naglowek["PLATNIK_KRAJ"].ToString().Trim();
            nip = naglowek["PLATNIK_NIP"].ToString().Trim();
            nabywcaOSS = Utils.IsUECountry(kraj) && !kraj.Equals("POLSKA", StringComparison.OrdinalIgnoreCase) && string.IsNullOrWhiteSpace(nip) && !Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && !Dokument.Eksport(naglowek["ID_DOKUMENT"]);
            jestStawkaOSS = false;
            // The register is flagged as OSS only if at least one summary row actually carries an
            // OSS rate. Otherwise it is posted as an ordinary entry.
            if (nabywcaOSS)
            {
                foreach (DataRow wierszVAT in zestawienieVAT.Rows)
                {
                    if (!Ksiegowanie.CzyStawkaVatOSS(wierszVAT, naglowek))
                    {
                        continue;
                    }
                    jestStawkaOSS = true;
                    break;
                }
            }
            if (!nabywcaOSS || !jestStawkaOSS)
            {
                Ksiegowanie.ksiegowosc.Post(rejestr);
            }
            else
            {
                // The row is posted before any VAT_OSS work so that ID_VATSPRZEDAZ exists for the
                // child rows to reference.
                KalkulatorCen kalkulatorCen = new KalkulatorCen();
                rejestr["JEST_VATOSS"] = true;
                rejestr["JEST_KOREKTA_OSS"] = Dokument.Korekta(naglowek["ID_DOKUMENT"]);
                Ksiegowanie.ksiegowosc.Post(rejestr);
                decimal przelicznik;
                // The header's exchange rate is the default divisor. For a non-EUR invoice it is
                // replaced by the EUR mid rate that REST().NBPA returns for the day
                // Utils.BeforeWorkingDay gives for WALUTA_DATA. If no rate comes back, the header
                // rate stays.
                przelicznik = Utils.ToDecimal(naglowek["WALUTA_KURS"]);
                if (naglowek["WALUTA_IDENTYFIKATOR"].ToString() != "EUR")
                {
                    RateA kursEUR = (new REST()).NBPA(Utils.BeforeWorkingDay(Utils.ToDate(naglowek["WALUTA_DATA"])), "EUR");
                    if (kursEUR != null)
                    {
                        przelicznik = kursEUR.Mid;
                    }
                }
                foreach (DataRow wierszVAT in zestawienieVAT.Rows)
                {
                    if (!Ksiegowanie.CzyStawkaVatOSS(wierszVAT, naglowek))
                    {
                        continue;
                    }
                    // Each OSS rate needs a STAWKA_VAT row in the bookkeeping database for that
                    // identifier and country. A missing one is created, with its PODSTAWOWA flag
                    // copied from the matching row of the invoice VAT table.
                    DataTable stawkiVAT = Ksiegowanie.ksiegowosc.Select("*", "STAWKA_VAT", string.Format("IDENTYFIKATOR = '{0}' AND KRAJ = '{1}'", Ksiegowanie.Cytuj(wierszVAT["VAT_IDENTYFIKATOR"]), Ksiegowanie.Cytuj(naglowek["PLATNIK_KRAJ"])), "", "", 0, 0);
                    DataRow stawkaVAT = null;
                    if (stawkiVAT.Rows.Count != 0)
                    {
                        stawkaVAT = stawkiVAT.Rows[0];
                    }
                    else
                    {
                        stawkaVAT = Ksiegowanie.ksiegowosc.Insert("STAWKA_VAT", (DataRow stawka) =>
                        {
                            stawka["IDENTYFIKATOR"] = wierszVAT["VAT_IDENTYFIKATOR"];
                            stawka["STAWKA"] = wierszVAT["VAT_STAWKA"];
                            stawka["KRAJ"] = naglowek["PLATNIK_KRAJ"];
                            stawka["PODSTAWOWA"] = Utils.ToBool(DataBase.SimpleSelect("PODSTAWOWA", "VAT", string.Format("IDENTYFIKATOR = '{0}' AND KRAJ = '{1}'", Ksiegowanie.Cytuj(wierszVAT["VAT_IDENTYFIKATOR"]), Ksiegowanie.Cytuj(naglowek["PLATNIK_KRAJ"])), "", ""));
                            stawka["AKTYWNA"] = true;
                        });
                    }
                    // At most one VAT_OSS row per register entry and rate is kept. The first match
                    // is updated, and a new row is inserted when none exists.
                    DataTable istniejaceOSS = Ksiegowanie.ksiegowosc.Select("*", "VAT_OSS", string.Format("ID_VATSPRZEDAZ = {0} AND ID_STAWKA_VAT = {1}", rejestr["ID_VATSPRZEDAZ"], stawkaVAT["ID_STAWKA_VAT"]), "", "", 0, 0);
                    if (istniejaceOSS.Rows.Count != 0)
                    {
                        DataRow istniejacaOSS = istniejaceOSS.Rows[0];
                        istniejacaOSS.BeginEdit();
                        // A header with WYLICZANIE 1 starts from net, and any other value starts
                        // from gross. The starting amount is converted and rounded to two places,
                        // and the other two are derived by KalkulatorCen. For example, gross
                        // 430.00 PLN at rate 4.30 gives BRUTTO 100.00 in EUR.
                        if (Utils.ToInt(naglowek["WYLICZANIE"]) != 1)
                        {
                            istniejacaOSS["BRUTTO"] = Utils.Round2((Utils.ToDecimal(wierszVAT["WARTOSC_BRUTTO_PLN"]) / przelicznik));
                            istniejacaOSS["VAT"] = kalkulatorCen.ObliczVATOdBrutto(Utils.ToDecimal(istniejacaOSS["BRUTTO"]), Utils.ToDecimal(wierszVAT["VAT_STAWKA"]), 2);
                            istniejacaOSS["NETTO"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(istniejacaOSS["BRUTTO"]), Utils.ToDecimal(wierszVAT["VAT_STAWKA"]), 2);
                        }
                        else
                        {
                            istniejacaOSS["NETTO"] = Utils.Round2((Utils.ToDecimal(wierszVAT["WARTOSC_NETTO_PLN"]) / przelicznik));
                            istniejacaOSS["VAT"] = kalkulatorCen.ObliczVATOdNetto(Utils.ToDecimal(istniejacaOSS["NETTO"]), Utils.ToDecimal(wierszVAT["VAT_STAWKA"]), 2);
                            istniejacaOSS["BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(istniejacaOSS["NETTO"]), Utils.ToDecimal(wierszVAT["VAT_STAWKA"]), 2);
                        }
                        Ksiegowanie.ksiegowosc.Post(istniejacaOSS);
                    }
                    else
                    {
                        // Same calculation as the update branch, done inside the initializer. The
                        // early return skips the net-based branch.
                        Ksiegowanie.ksiegowosc.Insert("VAT_OSS", (DataRow oss) =>
                        {
                            oss["ID_VATSPRZEDAZ"] = rejestr["ID_VATSPRZEDAZ"];
                            oss["ID_STAWKA_VAT"] = stawkaVAT["ID_STAWKA_VAT"];
                            if (Utils.ToInt(naglowek["WYLICZANIE"]) != 1)
                            {
                                oss["BRUTTO"] = Utils.Round2((Utils.ToDecimal(wierszVAT["WARTOSC_BRUTTO_PLN"]) / przelicznik));
                                oss["VAT"] = kalkulatorCen.ObliczVATOdBrutto(Utils.ToDecimal(oss["BRUTTO"]), Utils.ToDecimal(wierszVAT["VAT_STAWKA"]), 2);
                                oss["NETTO"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(oss["BRUTTO"]), Utils.ToDecimal(wierszVAT["VAT_STAWKA"]), 2);
                                return;
                            }
                            oss["NETTO"] = Utils.Round2((Utils.ToDecimal(wierszVAT["WARTOSC_NETTO_PLN"]) / przelicznik));
                            oss["VAT"] = kalkulatorCen.ObliczVATOdNetto(Utils.ToDecimal(oss["NETTO"]), Utils.ToDecimal(wierszVAT["VAT_STAWKA"]), 2);
                            oss["BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(oss["NETTO"]), Utils.ToDecimal(wierszVAT["VAT_STAWKA"]), 2);
                        });
                    }
                }
                // After the upsert, any VAT_OSS line whose identifier no longer appears on the
                // invoice is deleted, so a removed rate does not linger.
                DataTable pozycjeOSS = Ksiegowanie.ksiegowosc.Select("O.ID_VAT_OSS, V.IDENTYFIKATOR", "VAT_OSS O LEFT OUTER JOIN STAWKA_VAT V ON O.ID_STAWKA_VAT = V.ID_STAWKA_VAT", string.Format("O.ID_VATSPRZEDAZ = {0}", rejestr["ID_VATSPRZEDAZ"]), "", "", 0, 0);
                foreach (DataRow pozycjaOSS in pozycjeOSS.Rows)
                {
                    if (zestawienieVAT.Select(string.Format("VAT_IDENTYFIKATOR = '{0}'", Ksiegowanie.Cytuj(pozycjaOSS["IDENTYFIKATOR"]))).Length != 0)
                    {
                        continue;
                    }
                    Ksiegowanie.ksiegowosc.Delete("VAT_OSS", Utils.ToLong(pozycjaOSS["ID_VAT_OSS"]));
                }
            }
            // The key of the register row is read after it was posted in either branch.
            idVATSprzedaz = Utils.ToLong(rejestr["ID_VATSPRZEDAZ"]);
            // The KSEF document is marked as taken over, as in the other posting methods.
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                Ksiegowanie.ksiegowosc.Command(string.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])));
            }
            return KsiegowanieStatusOperacji.Zaksiegowano;
		}

		/// <summary>
		/// Checks the connection and the VAT period, but not JestVAT. The OSS child rows are
		/// deleted before their parent register row.
		/// </summary>
		private static KsiegowanieStatusOperacji WyksiegujVATSprzedaz(long idNaglowek)
		{
			if (!Ksiegowanie.Polacz())
			{
				return KsiegowanieStatusOperacji.BrakPolaczenia;
			}
			if (Ksiegowanie.OkresVATZamkniety(idNaglowek))
			{
				return KsiegowanieStatusOperacji.OkresZamkniety;
			}
            string ksef = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", idNaglowek), "", ""));
            // Only one register id is fetched, so if both an id match and a KSEF match exist, only
            // the row returned first is deleted here.
            long idVATSprzedaz = Utils.ToLong(Ksiegowanie.ksiegowosc.SimpleSelect("ID_VATSPRZEDAZ", "VATSPRZEDAZ", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", idNaglowek, Ksiegowanie.Cytuj(ksef)), "", ""));
            Ksiegowanie.ksiegowosc.Delete("VAT_OSS", string.Concat("ID_VATSPRZEDAZ = ", idVATSprzedaz.ToString()));
			Ksiegowanie.ksiegowosc.Delete("VATSPRZEDAZ", string.Concat("ID_VATSPRZEDAZ = ", idVATSprzedaz.ToString()));
            if (ksef != "")
            {
                Ksiegowanie.ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + Ksiegowanie.Cytuj(ksef) + "'");
            }

            DataBase.Command(string.Concat("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = ", idNaglowek.ToString()));
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// Creates or updates the VATZAKUPY row for the document. Each 23, 8 and 5 rate is written
		/// both to the *_WPISANE columns and to the plain ones, and 7 has only plain columns.
		/// </summary>
		private static KsiegowanieStatusOperacji ZaksiegujVATZakupy(DataRow naglowek, out long idVATZakupy)
		{
			DataRow rejestr = Ksiegowanie.ksiegowosc.TopSelect("*", "VATZAKUPY", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", naglowek["ID_NAGLOWEK"], Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])), "", "");
			if (rejestr == null)
			{
				rejestr = Ksiegowanie.ksiegowosc.Insert("VATZAKUPY", null);
				rejestr["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
				rejestr["ID_VATZAKUPY_RODZAJ"] = Dokument.Glowny(naglowek["ID_DOKUMENT"]);
				rejestr["LP"] = Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "VATZAKUPY", string.Concat("YEAR(DATA_UJECIA) = ", Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString()), "", "")) + 1;
			}
			else
			{
				// On an update every rate column and ZAKUPY0 is cleared first, so rates that have
				// vanished from the invoice do not keep old values.
				rejestr.BeginEdit();
				rejestr["NETTO23_WPISANE"] = DBNull.Value;
				rejestr["VAT23_WPISANE"] = DBNull.Value;
				rejestr["BRUTTO23_WPISANE"] = DBNull.Value;
				rejestr["NETTO23"] = DBNull.Value;
				rejestr["VAT23"] = DBNull.Value;
				rejestr["BRUTTO23"] = DBNull.Value;
				rejestr["NETTO8_WPISANE"] = DBNull.Value;
				rejestr["VAT8_WPISANE"] = DBNull.Value;
				rejestr["BRUTTO8_WPISANE"] = DBNull.Value;
				rejestr["NETTO8"] = DBNull.Value;
				rejestr["VAT8"] = DBNull.Value;
				rejestr["BRUTTO8"] = DBNull.Value;
				rejestr["NETTO7"] = DBNull.Value;
				rejestr["VAT7"] = DBNull.Value;
				rejestr["BRUTTO7"] = DBNull.Value;
				rejestr["NETTO5_WPISANE"] = DBNull.Value;
				rejestr["VAT5_WPISANE"] = DBNull.Value;
				rejestr["BRUTTO5_WPISANE"] = DBNull.Value;
				rejestr["NETTO5"] = DBNull.Value;
				rejestr["VAT5"] = DBNull.Value;
				rejestr["BRUTTO5"] = DBNull.Value;
				rejestr["ZAKUPY0"] = DBNull.Value;
			}
			rejestr["DATA_WYSTAWIENIA"] = Utils.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date;
			// The date of receipt takes the header's sale date. DATA_UJECIA uses it too unless the
			// cash method applies.
			rejestr["DATA_OTRZYMANIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			if (!Dokument.MetodaKasowaVAT(naglowek["ID_DOKUMENT"]))
			{
				rejestr["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			}
			else if (!Ksiegowanie.UstawDateUjeciaKasowoVAT(naglowek, rejestr, false))
			{
				idVATZakupy = 0;
				return KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu;
			}
			rejestr["NUMER"] = naglowek["NUMER"];
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                rejestr["KSEF"] = naglowek["KSEF_REFERENCE_NUMBER"];
            }
            rejestr["FIRMA"] = naglowek["PLATNIK_NAZWA"];
			rejestr["ADRES"] = string.Concat(new string[] { naglowek["PLATNIK_KOD"].ToString(), " ", naglowek["PLATNIK_MIEJSCOWOSC"].ToString(), ", ", naglowek["PLATNIK_ADRES"].ToString() });
			rejestr["NIP"] = naglowek["PLATNIK_NIP"];
			// Gross value and deductible VAT are taken from the header totals in PLN.
			rejestr["WARTOSC_BRUTTO"] = naglowek["SUMA_BRUTTO_PLN"];
			rejestr["ODLICZENIE"] = naglowek["SUMA_VAT_PLN"];
			rejestr["JEST_WNT"] = Dokument.NabycieWewnatrzwspolnotowe(naglowek["ID_DOKUMENT"]);
			rejestr["ZAPLACONO"] = naglowek["ROZLICZONY"];
			rejestr["DATA_TERMIN"] = Utils.ToDateTime(naglowek["DATA_TERMIN"]).Date;
			rejestr["SPLIT_PAYMENT"] = naglowek["SPLIT_PAYMENT"];
			// The purchase marking is filled from the header's OZNACZENIE_SPRZEDAZY field, the
			// same field the sales register uses.
			rejestr["OZNACZENIE_ZAKUPU"] = naglowek["OZNACZENIE_SPRZEDAZY"];
			rejestr["SPLIT_PAYMENT"] = naglowek["SPLIT_PAYMENT"];
			// Uses only the RODZAJ = 1 summary rows, as the sales register does. Unlike there,
			// there is no OSS filtering.
			foreach (DataRow row in DataBase.Select("*", "ZESTAWIENIE_VAT", string.Concat("RODZAJ = 1 AND ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", "", 0, 0).Rows)
			{
				if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(23)))
				{
					rejestr["NETTO23_WPISANE"] = row["WARTOSC_NETTO_PLN"];
					rejestr["VAT23_WPISANE"] = row["WARTOSC_VAT_PLN"];
					rejestr["BRUTTO23_WPISANE"] = row["WARTOSC_BRUTTO_PLN"];
					rejestr["NETTO23"] = row["WARTOSC_NETTO_PLN"];
					rejestr["VAT23"] = row["WARTOSC_VAT_PLN"];
					rejestr["BRUTTO23"] = row["WARTOSC_BRUTTO_PLN"];
				}
				else if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(8)))
				{
					rejestr["NETTO8_WPISANE"] = row["WARTOSC_NETTO_PLN"];
					rejestr["VAT8_WPISANE"] = row["WARTOSC_VAT_PLN"];
					rejestr["BRUTTO8_WPISANE"] = row["WARTOSC_BRUTTO_PLN"];
					rejestr["NETTO8"] = row["WARTOSC_NETTO_PLN"];
					rejestr["VAT8"] = row["WARTOSC_VAT_PLN"];
					rejestr["BRUTTO8"] = row["WARTOSC_BRUTTO_PLN"];
				}
				else if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(7)))
				{
					rejestr["NETTO7"] = row["WARTOSC_NETTO_PLN"];
					rejestr["VAT7"] = row["WARTOSC_VAT_PLN"];
					rejestr["BRUTTO7"] = row["WARTOSC_BRUTTO_PLN"];
				}
				else if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(5)))
				{
					rejestr["NETTO5_WPISANE"] = row["WARTOSC_NETTO_PLN"];
					rejestr["VAT5_WPISANE"] = row["WARTOSC_VAT_PLN"];
					rejestr["BRUTTO5_WPISANE"] = row["WARTOSC_BRUTTO_PLN"];
					rejestr["NETTO5"] = row["WARTOSC_NETTO_PLN"];
					rejestr["VAT5"] = row["WARTOSC_VAT_PLN"];
					rejestr["BRUTTO5"] = row["WARTOSC_BRUTTO_PLN"];
				}
				else if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(0)) || Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], "zw") || Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], "np"))
				{
					// Zero, exempt and out-of-scope rates share the single ZAKUPY0 column, and a
					// later such row replaces the earlier value.
					rejestr["ZAKUPY0"] = row["WARTOSC_NETTO_PLN"];
				}
			}
			Ksiegowanie.ksiegowosc.Post(rejestr);
			// The id is read after Post so that a new row returns its saved key.
			idVATZakupy = Utils.ToLong(rejestr["ID_VATZAKUPY"]);
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                Ksiegowanie.ksiegowosc.Command(string.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])));
            }
            return KsiegowanieStatusOperacji.Zaksiegowano;
		}

		/// <summary>
		/// Removal needs the VAT register to be available and the VAT period to be open.
		/// </summary>
		public static KsiegowanieStatusOperacji WyksiegujVATZakupy(long idNaglowek)
		{
			if (!Ksiegowanie.Polacz())
			{
				return KsiegowanieStatusOperacji.BrakPolaczenia;
			}
			if (!Ksiegowanie.JestVAT())
			{
				return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;
			}
			if (Ksiegowanie.OkresVATZamkniety(idNaglowek))
			{
				return KsiegowanieStatusOperacji.OkresZamkniety;
			}
            // As in the other removals, the KSEF number lets the delete also catch a register row
            // linked only by that number.
            string ksef = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", idNaglowek), "", ""));
            Ksiegowanie.ksiegowosc.Delete("VATZAKUPY", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", idNaglowek, Ksiegowanie.Cytuj(ksef)));
            if (ksef != "")
            {
                Ksiegowanie.ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + Ksiegowanie.Cytuj(ksef) + "'");
            }

            // The header is flagged 2 even if the delete matched no row.
            DataBase.Command(string.Concat("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = ", idNaglowek.ToString()));
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// Removes both VAT registers. The two statuses they return are not inspected, and
		/// Wyksiegowano is returned in every case.
		/// </summary>
		private static KsiegowanieStatusOperacji WyksiegujVAT(long idNaglowek)
		{
			Ksiegowanie.WyksiegujVATSprzedaz(idNaglowek);
			Ksiegowanie.WyksiegujVATZakupy(idNaglowek);
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// Posting order: connection, header row, an income-period check by DATA_SPRZEDAZY, a
		/// VAT-period check by DATA_REJESTR, VAT registers, then KSIEGA and/or RYCZALT, and finally
		/// ZAKSIEGOWANY = 1. A closed income period stops the call before any VAT row is written.
		/// </summary>
		public static KsiegowanieStatusOperacji Zaksieguj(long idNaglowek)
		{
			long idVATSprzedaz;
			long idVATZakupy;
			long idKsiega;
			long idRyczalt;
			KsiegowanieStatusOperacji status;
			// Any exception, including one from a helper part-way through, becomes Blad. Rows
			// already posted before the failure stay in place.
			try
			{
				if (!Ksiegowanie.Polacz())
				{
					status = KsiegowanieStatusOperacji.BrakPolaczenia;
				}
				else
				{
					// If no header has this id, the first indexing of naglowek throws, and the
					// catch returns Blad.
					DataRow naglowek = DataBase.TopSelect("*", "NAGLOWEK", string.Concat("ID_NAGLOWEK = ", idNaglowek.ToString()), "", "");
					idVATSprzedaz = 0;
					idVATZakupy = 0;
					idKsiega = 0;
					idRyczalt = 0;
					// This early check keeps a closed income period from letting VAT entries
					// through on their own. It uses the sale date, not the issue date the removal
					// path uses.
					if (((Ksiegowanie.JestKsiega() && Ksiegowanie.PodlegaKsiega(Utils.ToLong(naglowek["ID_DOKUMENT"]))) || (Ksiegowanie.JestRyczalt() && Ksiegowanie.PodlegaRyczalt(Utils.ToLong(naglowek["ID_DOKUMENT"])))) && Ksiegowanie.OkresDochodowyZamkniety(naglowek["DATA_SPRZEDAZY"]))
					{
						return KsiegowanieStatusOperacji.OkresZamkniety;
					}
					// VAT registers are written before the ledgers because the ledgers need the
					// ids these calls produce through their out parameters.
					if (Ksiegowanie.JestVAT())
					{
						if (Ksiegowanie.OkresVATZamkniety(naglowek["DATA_REJESTR"]))
						{
							return KsiegowanieStatusOperacji.OkresZamkniety;
						}
						// The two tests are independent, so a document type listed in both tables
						// gets both a sales and a purchase entry.
						if (Ksiegowanie.PodlegaVATSprzedaz(Utils.ToLong(naglowek["ID_DOKUMENT"])))
						{
							Ksiegowanie.ZaksiegujVATSprzedaz(naglowek, out idVATSprzedaz);
						}
						if (Ksiegowanie.PodlegaVATZakupy(Utils.ToLong(naglowek["ID_DOKUMENT"])))
						{
							Ksiegowanie.ZaksiegujVATZakupy(naglowek, out idVATZakupy);
						}
					}
					if (Ksiegowanie.JestKsiega() && Ksiegowanie.PodlegaKsiega(Utils.ToLong(naglowek["ID_DOKUMENT"])))
					{
						if (Ksiegowanie.OkresDochodowyZamkniety(naglowek["DATA_SPRZEDAZY"]))
						{
							return KsiegowanieStatusOperacji.OkresZamkniety;
						}
						// The VAT ids are still 0 here when no register entry was written, and the
						// ledger then stores 0 as its link.
						Ksiegowanie.ZaksiegujKsiega(naglowek, idVATSprzedaz, idVATZakupy, out idKsiega);
					}
					// Not an else branch: when both JestKsiega and JestRyczalt are true, the
					// document goes into both ledgers.
					if (Ksiegowanie.JestRyczalt() && Ksiegowanie.PodlegaRyczalt(Utils.ToLong(naglowek["ID_DOKUMENT"])))
					{
						if (Ksiegowanie.OkresDochodowyZamkniety(naglowek["DATA_SPRZEDAZY"]))
						{
							return KsiegowanieStatusOperacji.OkresZamkniety;
						}
						Ksiegowanie.ZaksiegujRyczalt(naglowek, idVATSprzedaz, out idRyczalt);
					}
					// The status is saved on the header in the invoice database. This is reached
					// only if no earlier step returned or threw.
					naglowek.BeginEdit();
					naglowek["ZAKSIEGOWANY"] = 1;
					DataBase.Post(naglowek);
					status = KsiegowanieStatusOperacji.Zaksiegowano;
				}
			}
			catch (Exception)
			{
				status = KsiegowanieStatusOperacji.Blad;
			}
			return status;
		}

		/// <summary>
		/// JestKsiega opens the connection, so this needs no explicit Polacz. Only one income
		/// ledger is cleared, and KSIEGA takes precedence. The VAT check comes after the ledger
		/// removal, so a closed VAT period can return OkresZamkniety after the ledger entry is
		/// already gone.
		/// </summary>
		public static KsiegowanieStatusOperacji Wyksieguj(long idNaglowek)
		{
			KsiegowanieStatusOperacji status;
			try
			{
				if (Ksiegowanie.JestKsiega())
				{
					if (Ksiegowanie.OkresDochodowyZamkniety(idNaglowek))
					{
						return KsiegowanieStatusOperacji.OkresZamkniety;
					}
					Ksiegowanie.WyksiegujKsiega(idNaglowek);
				}
				else if (Ksiegowanie.JestRyczalt())
				{
					if (Ksiegowanie.OkresDochodowyZamkniety(idNaglowek))
					{
						return KsiegowanieStatusOperacji.OkresZamkniety;
					}
					Ksiegowanie.WyksiegujRyczalt(idNaglowek);
				}
				// Without a connection, both ledger tests are false and this check sees a closed
				// period, so the method returns OkresZamkniety rather than BrakPolaczenia.
				if (Ksiegowanie.OkresVATZamkniety(idNaglowek))
				{
					return KsiegowanieStatusOperacji.OkresZamkniety;
				}
				Ksiegowanie.WyksiegujVAT(idNaglowek);
				status = KsiegowanieStatusOperacji.Wyksiegowano;
			}
			catch (Exception)
			{
				status = KsiegowanieStatusOperacji.Blad;
			}
			return status;
		}

		/// <summary>
		/// Mirrors one contractor into the bookkeeping KONTRAHENT table, keyed by
		/// ID_KONTRAHENT_ZEWN. It updates the linked row if present and inserts one otherwise. A
		/// missing invoice-side contractor makes the copying throw, which returns Blad.
		/// </summary>
		public static KsiegowanieStatusOperacji ZapiszKontrahenta(long idKontrahent)
		{
			KsiegowanieStatusOperacji status;
			try
			{
				if (!Ksiegowanie.Polacz())
				{
					status = KsiegowanieStatusOperacji.BrakPolaczenia;
				}
				else
				{
					DataRow kontrahentFaktura = DataBase.TopSelect("*", "KONTRAHENT", string.Concat("ID_KONTRAHENT = ", idKontrahent.ToString()), "", "");
					DataRow kontrahentKsiegowosc = Ksiegowanie.ksiegowosc.TopSelect("*", "KONTRAHENT", string.Concat("ID_KONTRAHENT_ZEWN = ", idKontrahent.ToString()), "", "");
					if (kontrahentKsiegowosc == null)
					{
						DataBase.Post(Ksiegowanie.ksiegowosc.Insert("KONTRAHENT", (DataRow kontrahent) => {
							kontrahent["ID_KONTRAHENT_KATEGORIA"] = kontrahentFaktura["ID_KONTRAHENT_KATEGORIA"];
							kontrahent["ID_KONTRAHENT_ZEWN"] = idKontrahent;
							kontrahent["ID_KONTRAHENT_KATEGORIA"] = kontrahentFaktura["ID_KONTRAHENT_KATEGORIA"];
							kontrahent["IDENTYFIKATOR"] = kontrahentFaktura["IDENTYFIKATOR"];
							kontrahent["NAZWA"] = kontrahentFaktura["NAZWA"];
							kontrahent["OSOBA_KONTAKTOWA"] = kontrahentFaktura["OSOBA_KONTAKTOWA"];
							kontrahent["NIP"] = kontrahentFaktura["NIP"];
							kontrahent["ADRES"] = kontrahentFaktura["ADRES"];
							kontrahent["KOD"] = kontrahentFaktura["KOD"];
							kontrahent["MIEJSCOWOSC"] = kontrahentFaktura["MIEJSCOWOSC"];
							kontrahent["KONTO"] = kontrahentFaktura["KONTO"];
							kontrahent["TELEFON"] = kontrahentFaktura["TELEFON"];
							kontrahent["FAKS"] = kontrahentFaktura["FAKS"];
							kontrahent["EMAIL"] = kontrahentFaktura["EMAIL"];
							kontrahent["WWW"] = kontrahentFaktura["WWW"];
							kontrahent["UWAGI"] = kontrahentFaktura["UWAGI"];
							// The three type flags come from codes on the invoice side: category 1
							// marks a supplier, and RODZAJ_ODBIORCA values 1 and 2000 set the
							// recipient and office flags.
							kontrahent["RODZAJ_DOSTAWCA"] = (Utils.ToLong(kontrahentFaktura["ID_KONTRAHENT_KATEGORIA"]) == 1);
							kontrahent["RODZAJ_ODBIORCA"] = (Utils.ToLong(kontrahentFaktura["RODZAJ_ODBIORCA"]) == 1);
							kontrahent["RODZAJ_URZAD"] = (Utils.ToLong(kontrahentFaktura["RODZAJ_ODBIORCA"]) == 2000);
							kontrahent["PODMIOT_POWIAZANY"] = Utils.ToBool(kontrahentFaktura["PODMIOT_POWIAZANY"]);
						}));
					}
					else
					{
						// The update branch copies the same fields as the insert, so both paths
						// leave the bookkeeping row identical to the invoice contractor.
						kontrahentKsiegowosc.BeginEdit();
						kontrahentKsiegowosc["ID_KONTRAHENT_ZEWN"] = idKontrahent;
						kontrahentKsiegowosc["ID_KONTRAHENT_KATEGORIA"] = kontrahentFaktura["ID_KONTRAHENT_KATEGORIA"];
						kontrahentKsiegowosc["IDENTYFIKATOR"] = kontrahentFaktura["IDENTYFIKATOR"];
						kontrahentKsiegowosc["NAZWA"] = kontrahentFaktura["NAZWA"];
						kontrahentKsiegowosc["OSOBA_KONTAKTOWA"] = kontrahentFaktura["OSOBA_KONTAKTOWA"];
						kontrahentKsiegowosc["NIP"] = kontrahentFaktura["NIP"];
						kontrahentKsiegowosc["ADRES"] = kontrahentFaktura["ADRES"];
						kontrahentKsiegowosc["KOD"] = kontrahentFaktura["KOD"];
						kontrahentKsiegowosc["MIEJSCOWOSC"] = kontrahentFaktura["MIEJSCOWOSC"];
						kontrahentKsiegowosc["KONTO"] = kontrahentFaktura["KONTO"];
						kontrahentKsiegowosc["TELEFON"] = kontrahentFaktura["TELEFON"];
						kontrahentKsiegowosc["FAKS"] = kontrahentFaktura["FAKS"];
						kontrahentKsiegowosc["EMAIL"] = kontrahentFaktura["EMAIL"];
						kontrahentKsiegowosc["WWW"] = kontrahentFaktura["WWW"];
						kontrahentKsiegowosc["UWAGI"] = kontrahentFaktura["UWAGI"];
						kontrahentKsiegowosc["RODZAJ_DOSTAWCA"] = (Utils.ToLong(kontrahentFaktura["ID_KONTRAHENT_KATEGORIA"]) == 1);
						kontrahentKsiegowosc["RODZAJ_ODBIORCA"] = (Utils.ToLong(kontrahentFaktura["RODZAJ_ODBIORCA"]) == 1);
						kontrahentKsiegowosc["RODZAJ_URZAD"] = (Utils.ToLong(kontrahentFaktura["RODZAJ_ODBIORCA"]) == 2000);
						kontrahentKsiegowosc["PODMIOT_POWIAZANY"] = Utils.ToBool(kontrahentFaktura["PODMIOT_POWIAZANY"]);
						Ksiegowanie.ksiegowosc.Post(kontrahentKsiegowosc);
					}
					status = KsiegowanieStatusOperacji.Zaksiegowano;
				}
			}
			catch (Exception)
			{
				status = KsiegowanieStatusOperacji.Blad;
			}
			return status;
		}

		/// <summary>
		/// Reconnects only while the flag is false. Once true, it returns true without rereading
		/// the settings, so a changed database path is noticed only when another method calls
		/// Polacz.
		/// </summary>
		public static bool JestPolaczenie
		{
			get
			{
				if (!Ksiegowanie.jestPolaczenie)
				{
					Ksiegowanie.Polacz();
				}
				return Ksiegowanie.jestPolaczenie;
			}
		}
	}
}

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
	public class Ksiegowanie
	{
		private static Galnevex.Library.DataBaseDriver ksiegowosc;

		private static bool jestPolaczenie;

		private static DataTable slownikVAT;

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal. A null value
		/// becomes an empty string.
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
			string str = Settings.ReadString("Ksiegowanie", "BazaDanych", "");
			bool flag = !Settings.ReadBool("Ksiegowanie", "Integracja", false);
			if (!flag)
			{
				flag = Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", (long)0) == (long)0;
				if (!flag)
				{
					flag = str == "";
				}
			}
			bool flag1 = flag;
			bool result;
			if (!flag1)
			{
				// The cached driver is reused only when it points to the same database name and
				// the last open succeeded.
				if (Ksiegowanie.ksiegowosc != null && Ksiegowanie.ksiegowosc.DataBaseName == str && Ksiegowanie.jestPolaczenie)
				{
					result = true;
					return result;
				}
				Ksiegowanie.ksiegowosc = DataBase.GetNewInstance();
				Ksiegowanie.jestPolaczenie = false;
				if (File.Exists(str) || DataBaseManager.DataBaseEngine == DataBaseEngine.MySQL)
				{
					try
					{
						Ksiegowanie.ksiegowosc.Open(str);
						Ksiegowanie.ksiegowosc.CreateDataSet();
						Ksiegowanie.jestPolaczenie = true;
					}
					catch (Exception)
					{
						Ksiegowanie.jestPolaczenie = false;
					}
				}
				result = Ksiegowanie.jestPolaczenie;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Runs only when no accounting program is set yet. Each detected program overwrites the
		/// settings, so the last one found in the list is the one kept.
		/// </summary>
		public static void Detekcja()
		{
			if (Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", (long)0) == (long)0)
			{
				foreach (DataFieldListItem programiKsiegowe in new ProgramyKsiegowe())
				{
					string str = Ksiegowanie.Sciezka(programiKsiegowe.Id);
					if (str.Length <= 0)
					{
						continue;
					}
					string str1 = Ksiegowanie.BazaDanych(str);
					if (str1 == "")
					{
						continue;
					}
					Settings.WriteLong("Ksiegowanie", "ProgramKsiegowy", programiKsiegowe.Id);
					Settings.WriteString("Ksiegowanie", "BazaDanych", str1);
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
			string str;
			string str1;
			if (sciezka.Length != 0)
			{
				DataBaseDriver newInstance = DataBase.GetNewInstance();
				string[] files = DataBaseManager.DataBaseEngine != DataBaseEngine.MySQL ? Directory.GetFiles(sciezka, "*.mdb")
					: File.Exists(Path.Combine(sciezka, "connection.xml")) ? new[] { DataBaseManager.SingleDataBaseNameIn(sciezka) } : new string[0];
				for (int i = 0; i < (int)files.Length; i++)
				{
					string str2 = files[i];
					if (Path.GetFileName(str2) != Path.GetFileName(DataBaseManager.TemplateFileName))
					{
						try
						{
							newInstance.Open(str2);
							str1 = Utils.OnlyNumbers((object)Utils.ToString(newInstance.SimpleSelect("VAL", "_SETTING", "PATH = 'DaneFirmy.NIP'", "", "")));
							string str3 = Utils.OnlyNumbers((object)Settings.ReadString("DaneFirmy", "NIP", ""));
							newInstance.Close();
							if (str1.Length <= 0 || !(str1 == str3))
							{
								continue;
							}
							str = str2;
							return str;
						}
						catch (Exception)
						{
						}
					}
				}
				str1 = "";
			}
			else
			{
				str1 = "";
			}
			return str1;
		}

		/// <summary>
		/// Returns the id of the first program whose installation folder exists, or 0 when none is
		/// found.
		/// </summary>
		public static int ProgramKsiegowy()
		{
			foreach (DataFieldListItem programiKsiegowe in new ProgramyKsiegowe())
			{
				if (Ksiegowanie.Sciezka(programiKsiegowe.Id) == "")
				{
					continue;
				}
				return (int)programiKsiegowe.Id;
			}
			return 0;
		}

		/// <summary>
		/// Looks for the program folder beside the current directory first and then at the root of
		/// C:. An unknown program id gives "".
		/// </summary>
		public static string Sciezka(long programKsiegowy)
		{
			if (programKsiegowy == (long)1)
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
			else if (programKsiegowy == (long)2)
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
			else if (programKsiegowy == (long)3)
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
		/// Reads a value from the accounting database's _SETTING table, keyed "section.key".
		/// Returns "" without a connection.
		/// </summary>
		public static string Konfiguracja(string section, string key)
		{
			if (!Ksiegowanie.Polacz())
			{
				return "";
			}
			return Utils.ToString(Ksiegowanie.ksiegowosc.SimpleSelect("VAL", "_SETTING", string.Concat(new string[] { "PATH = '", section, ".", key, "'" }), "", ""));
		}

		private static bool JestVAT()
		{
			if (!Ksiegowanie.Polacz())
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Either the accounting database names its program as the flat-rate executable, or the
		/// local setting selects program 2.
		/// </summary>
		public static bool JestRyczalt()
		{
			if (!Ksiegowanie.Polacz())
			{
				return false;
			}
			return Konfiguracja("Program", "Name").ToUpper() == "RYCZALT.EXE" || Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", (long)0) == 2;
		}

		/// <summary>
		/// Either the accounting database names its program as the book executable, or the local
		/// setting selects program 1.
		/// </summary>
		public static bool JestKsiega()
		{
			if (!Ksiegowanie.Polacz())
			{
				return false;
			}
			return Konfiguracja("Program", "Name").ToUpper() == "KSIEGA.EXE" || Settings.ReadInt("Ksiegowanie", "ProgramKsiegowy", (long)0) == 1;
		}

		/// <summary>
		/// An unreachable database counts as a closed period, so posting and removal are refused.
		/// </summary>
		private static bool OkresDochodowyZamkniety(long idNaglowek)
		{
			bool flag;
			if (Ksiegowanie.Polacz())
			{
				flag = Ksiegowanie.OkresDochodowyZamkniety(DataBase.SimpleSelect("DATA_WYSTAWIENIA", "NAGLOWEK", string.Concat("ID_NAGLOWEK = ", idNaglowek.ToString()), "", ""));
			}
			else
			{
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// A non-zero Ksiega.Rodzaj setting means quarterly settlement, so closing is looked up by
		/// quarter instead of month. RODZAJ 1 marks income periods.
		/// </summary>
		private static bool OkresDochodowyZamkniety(object okres)
		{
			DateTime dateTime = Utils.ToDateTime(okres);
			if (Utils.ToInt(Konfiguracja("Ksiega", "Rodzaj")) != 0)
			{
				return Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", string.Concat(new string[] { "RODZAJ = 1 AND ROK = ", dateTime.Year.ToString(), " AND KWARTAL = ", Utils.MonthToQuarter(dateTime.Month).ToString() }), "", "")) == 1;
			}
			return Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", string.Concat(new string[] { "RODZAJ = 1 AND ROK = ", dateTime.Year.ToString(), " AND MIESIAC = ", dateTime.Month.ToString() }), "", "")) == 1;
		}

		private static bool OkresVATZamkniety(long idNaglowek)
		{
			bool flag;
			if (Ksiegowanie.Polacz())
			{
				flag = Ksiegowanie.OkresVATZamkniety(DataBase.SimpleSelect("DATA_WYSTAWIENIA", "NAGLOWEK", string.Concat("ID_NAGLOWEK = ", idNaglowek.ToString()), "", ""));
			}
			else
			{
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// Same lookup for VAT periods: RODZAJ 2, with quarterly mode taken from VAT.Rodzaj.
		/// </summary>
		private static bool OkresVATZamkniety(object okres)
		{
			DateTime dateTime = Utils.ToDateTime(okres);
			if (Utils.ToInt(Ksiegowanie.Konfiguracja("VAT", "Rodzaj")) != 0)
			{
				return Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", string.Concat(new string[] { "RODZAJ = 2 AND ROK = ", dateTime.Year.ToString(), " AND KWARTAL = ", Utils.MonthToQuarter(dateTime.Month).ToString() }), "", "")) == 2;
			}
			return Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", string.Concat(new string[] { "RODZAJ = 2 AND ROK = ", dateTime.Year.ToString(), " AND MIESIAC = ", dateTime.Month.ToString() }), "", "")) == 2;
		}

		/// <summary>
		/// Document types posted to the flat-rate income register.
		/// </summary>
		private static bool PodlegaRyczalt(long idDokument)
		{
			return idDokument == 1 || idDokument == 240 || idDokument == 2 || idDokument == 3 || idDokument == 5 || idDokument == 237 || idDokument == 7 || idDokument == 8 || idDokument == 255 || idDokument == 254 || idDokument == 17 || idDokument == 18 || idDokument == 19 || idDokument == 20 || idDokument == 22 || idDokument == 28 || idDokument == 230 || idDokument == 29 || idDokument == 30 || idDokument == 40 || idDokument == 50 || idDokument == 100 || idDokument == 130 || idDokument == 140 || idDokument == 150 || idDokument == 160 || idDokument == 200 || idDokument == 210 || idDokument == 250 || idDokument == 251 || idDokument == 249 || idDokument == 248 || idDokument == 252 || idDokument == 253 || idDokument == 243 || idDokument == 242 || idDokument == 241 || idDokument == 239 || idDokument == 238 || idDokument == 101 || idDokument == 102;
		}

		/// <summary>
		/// Document types posted to the revenue-and-expense book; some ids appear twice, which has
		/// no effect.
		/// </summary>
		private static bool PodlegaKsiega(long idDokument)
		{
			return idDokument == 1 || idDokument == 240 || idDokument == 2 || idDokument == 3 || idDokument == 5 || idDokument == 237 || idDokument == 7 || idDokument == 8 || idDokument == 17 || idDokument == 18 || idDokument == 19 || idDokument == 20 || idDokument == 255 || idDokument == 254 || idDokument == 22 || idDokument == 28 || idDokument == 230 || idDokument == 29 || idDokument == 30 || idDokument == 40 || idDokument == 50 || idDokument == 100 || idDokument == 130 || idDokument == 140 || idDokument == 150 || idDokument == 160 || idDokument == 200 || idDokument == 210 || idDokument == 251 || idDokument == 249 || idDokument == 248 || idDokument == 238 || idDokument == 97 || idDokument == 9 || idDokument == 88 || idDokument == 87 || idDokument == 10 || idDokument == 11 || idDokument == 13 || idDokument == 16 || idDokument == 90 || idDokument == 23 || idDokument == 80 || idDokument == 81 || idDokument == 82 || idDokument == 84 || idDokument == 86 || idDokument == 250 || idDokument == 89 || idDokument == 210 || idDokument == 240 || idDokument == 250 || idDokument == 255 || idDokument == 254 || idDokument == 251 || idDokument == 249 || idDokument == 248 || idDokument == 243 || idDokument == 242 || idDokument == 241 || idDokument == 239 || idDokument == 92 || idDokument == 94 || idDokument == 95 || idDokument == 96 || idDokument == 101 || idDokument == 102;
		}

		/// <summary>
		/// Document types posted to the sales VAT register.
		/// </summary>
		public static bool PodlegaVATSprzedaz(long idDokument)
		{
			return idDokument == 2 || idDokument == 15 || idDokument == 3 || idDokument == 5 || idDokument == 7 || idDokument == 8 || idDokument == 255 || idDokument == 254 || idDokument == 17 || idDokument == 18 || idDokument == 19 || idDokument == 20 || idDokument == 21 || idDokument == 220 || idDokument == 22 || idDokument == 28 || idDokument == 230 || idDokument == 29 || idDokument == 30 || idDokument == 40 || idDokument == 50 || idDokument == 100 || idDokument == 130 || idDokument == 140 || idDokument == 160 || idDokument == 200 || idDokument == 210 || idDokument == 250 || idDokument == 251 || idDokument == 252 || idDokument == 253 || idDokument == 238 || idDokument == 89 || idDokument == 82;
		}

		/// <summary>
		/// Document types posted to the purchase VAT register. 82 and 89 also appear in the sales
		/// list, so these types go to both registers.
		/// </summary>
		public static bool PodlegaVATZakupy(long idDokument)
		{
			return idDokument == 10 || idDokument == 11 || idDokument == 13 || idDokument == 16 || idDokument == 90 || idDokument == 23 || idDokument == 80 || idDokument == 81 || idDokument == 82 || idDokument == 84 || idDokument == 86 || idDokument == 89 || idDokument == 91 || idDokument == 93 || idDokument == 92 || idDokument == 94 || idDokument == 95 || idDokument == 96 || idDokument == 97;
		}

		/// <summary>
		/// Builds one flat-rate income entry from all non-component rows of the header, summing
		/// amounts per rate column. idRejestrVAT links the entry to the sales VAT entry, or 0 when
		/// none was posted.
		/// </summary>
		private static KsiegowanieStatusOperacji ZaksiegujRyczalt(DataRow naglowek, long idRejestrVAT, out long idRyczalt)
		{
			DataRow dataRow;

			decimal num = 0M;
			decimal num1 = 0M;
			decimal num2 = 0M;
			decimal num3 = 0M;
			decimal num4 = 0M;
			decimal num5 = 0M;
			decimal num6 = 0M;
			decimal num7 = 0M;
			decimal num8 = 0M;
			decimal num9 = 0M;
			string str = "";
			decimal num10 = 0M;
			foreach (DataRow row in DataBase.Select("*", "POZYCJA", string.Concat("SKLADNIK <> TRUE AND ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", "", 0, 0).Rows)
			{
				// Sign multiplier: the row multiplier times the header multiplier. For example, a
				// row with 1 and a correction header with -1 turns 100.00 net into -100.00.
				int num11 = Utils.ToInt(row["MNOZNIK"]) * Utils.ToInt(naglowek["MNOZNIK"]);
				object obj = null;
				// Margin documents take gross minus VAT as the amount, instead of the net column.
				if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
				{
					obj = Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]) * num11;
				}
				else
				{
					obj = (Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) - Utils.ToDecimal(row["WARTOSC_VAT_PLN"])) * num11;
				}
				// A row with no flat-rate column of its own uses the default rate from the
				// accounting program's integration settings.
				int num12 = -1;
				if (row["RYCZALT_KOLUMNA"] != DBNull.Value)
				{
					num12 = Utils.ToInt(row["RYCZALT_KOLUMNA"]);
				}
				else
				{
					num12 = StawkaRyczaltu.Stawka(Ksiegowanie.Konfiguracja("Integracja", "StawkaRyczaltu"));
				}
				// Only the listed column numbers reach a rate total. Any other value is dropped
				// from every column and from RAZEM.
				switch (num12)
				{
					case 1:
					{
						num10 += Convert.ToDecimal(obj);
						break;
					}
					case 2:
					{
						num += Convert.ToDecimal(obj);
						break;
					}
					case 3:
					{
						num1 += Convert.ToDecimal(obj);
						break;
					}
					case 4:
					{
						num2 += Convert.ToDecimal(obj);
						break;
					}
					case 10:
					{
						num3 += Convert.ToDecimal(obj);
						break;
					}
					case 7:
					{
						num4 += Convert.ToDecimal(obj);
						break;
					}
					case 9:
					{
						num5 += Convert.ToDecimal(obj);
						break;
					}
					case 8:
					{
						num6 += Convert.ToDecimal(obj);
						break;
					}
					case 5:
					{
						num7 += Convert.ToDecimal(obj);
						break;
					}
					case 6:
					{
						num8 += Convert.ToDecimal(obj);
						break;
					}
				}
				// A remark is appended only if it is not already a substring of the text so far.
				// An empty remark is always a substring, so it is never added.
				if (str.IndexOf(row["RYCZALT_UWAGI"].ToString()) < 0)
				{
					if (str.Length > 0)
					{
						str = string.Concat(str, ", ");
					}
					str = string.Concat(str, row["RYCZALT_UWAGI"]?.ToString());
				}
			}
			// RAZEM is the plain sum of all ten rate totals.
			num9 = num10 + num + num1 + num2 + num3 + num4 + num5 + num6 + num7 + num8;
			// The existing entry is matched either by header id or by the same non-empty KSeF
			// number. This makes re-posting update the entry instead of adding a second one,
			// including when the document was imported under another header.
			dataRow = Ksiegowanie.ksiegowosc.TopSelect("*", "RYCZALT", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", naglowek["ID_NAGLOWEK"], Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])), "", "");
			if (dataRow == null)
			{
				dataRow = Ksiegowanie.ksiegowosc.Insert("RYCZALT", null);
				dataRow["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
				dataRow["ZRODLO_DOKUMENTU"] = 1;
				dataRow["RODZAJ_WPISU"] = 1;
				dataRow["NIEUWZGLEDNIAJ_ZDROWOTNE"] = false;
				// A new entry's LP is the highest LP already used in the sale-date year, plus one.
				// Updated entries keep their LP.
				dataRow["LP"] = Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "RYCZALT", string.Concat("YEAR(DATA_PRZYCHODU) = ", Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString()), "", "")) + 1;
			}
			else
			{
				dataRow.BeginEdit();
			}
			dataRow["DATA_WPISU"] = Utils.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date;
			dataRow["DATA_PRZYCHODU"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			dataRow["NUMER"] = naglowek["NUMER"];
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                dataRow["KSEF"] = naglowek["KSEF_REFERENCE_NUMBER"];
            }
            dataRow["NIP"] = naglowek["PLATNIK_NIP"];
			dataRow["STAWKA30"] = num10;
			dataRow["STAWKA55"] = num;
			dataRow["STAWKA85"] = num1;
			dataRow["STAWKA100"] = num2;
			dataRow["STAWKA170"] = num7;
			dataRow["STAWKA200"] = num8;
			dataRow["STAWKA125"] = num4;
			dataRow["STAWKA150"] = num6;
			dataRow["STAWKA140"] = num5;
			dataRow["STAWKA120"] = num3;
			dataRow["RAZEM"] = num9;
			dataRow["UWAGI"] = str;
			dataRow["ZAPLACONO"] = naglowek["ROZLICZONY"];
			dataRow["DATA_TERMIN"] = Utils.ToDateTime(naglowek["DATA_TERMIN"]).Date;
			dataRow["ID_REJESTRVAT"] = idRejestrVAT;
			// The new row's id is available only after Post, so it is read afterwards.
			Ksiegowanie.ksiegowosc.Post(dataRow);
			idRyczalt = Utils.ToLong(dataRow["ID_RYCZALT"]);
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                // The matching e-invoice is marked as downloaded in the accounting database;
                // removal sets the flag back to FALSE.
                Ksiegowanie.ksiegowosc.Command(string.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])));
            }
            return KsiegowanieStatusOperacji.Zaksiegowano;
		}

		/// <summary>
		/// Removes the flat-rate entry, matched by header id or the header's KSeF number. It then
		/// marks the invoicing header with ZAKSIEGOWANY = 2. Nothing is removed when there is no
		/// connection, when the database is not a flat-rate one, or when the income period is
		/// closed.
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
            string str = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", idNaglowek), "", ""));
            Ksiegowanie.ksiegowosc.Delete("RYCZALT", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", idNaglowek, Ksiegowanie.Cytuj(str)));
            if (str != "")
            {
                Ksiegowanie.ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + Ksiegowanie.Cytuj(str) + "'");
            }

            DataBase.Command(string.Concat("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = ", idNaglowek.ToString()));
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// Builds one revenue-and-expense book entry. Sales rows fill the revenue columns and
		/// purchase rows fill the cost columns. A margin document passes through both branches, so
		/// its entry carries revenue and cost together. RODZAJ is 1 for a sale and 2 for a
		/// purchase, and ID_REJESTRVAT points to the VAT entry of the same kind.
		/// </summary>
		private static KsiegowanieStatusOperacji ZaksiegujKsiega(DataRow naglowek, long idVATSprzedaz, long idVATZakupy, out long idKsiega)
		{
			string uwagi;
			decimal sprzedaz;
			decimal num;
			decimal zakup;
			decimal num1;
			decimal wynagrodzenia;
			decimal wydatki;
			decimal num2;
			decimal badaniaKoszt;
			string str;
			string str1;
            string str2;
            string str3;
			long num3;
			int num4;
            DataRow dataRow;
            sprzedaz = 0M;
			num = 0M;
			zakup = 0M;
			num1 = 0M;
			wynagrodzenia = 0M;
			wydatki = 0M;
			num2 = 0M;
			badaniaKoszt = 0M;
			str = "";
			str1 = "";
			str2 = "";
			str3 = "";
			num3 = (long)0;
			num4 = 1;
			foreach (DataRow row in DataBase.Select("*", "POZYCJA", string.Concat("SKLADNIK <> TRUE AND ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", "", 0, 0).Rows)
			{
				int num5 = Utils.ToInt(row["MNOZNIK"]) * Utils.ToInt(naglowek["MNOZNIK"]);
				object obj;
				obj = null;
				if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
				{
					if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
					{
						obj = Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]) * num5;
					}
					else
					{
						obj = (Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) - Utils.ToDecimal(row["WARTOSC_VAT_PLN"])) * num5;
					}
					int num7 = Utils.ToInt(row["KSIEGA_KOLUMNA_PRZYCHOD"]);
					if (num7 == 0)
					{
						num7 = KolumnaPrzychoduKsiega.Kolumna(Utils.ToInt(Ksiegowanie.Konfiguracja("Integracja", "KolumnaPrzychod")));
					}
					switch (num7)
					{
						case 1:
						{
							sprzedaz += Convert.ToDecimal(obj);
							break;
						}
						case 2:
						{
							num += Convert.ToDecimal(obj);
							break;
						}
						default:
						{
							break;
						}
					}
					if (str.IndexOf(row["KSIEGA_OPIS_PRZYCHOD"].ToString()) < 0)
					{
						if (str.Length > 0)
						{
							str = string.Concat(str, ", ");
						}
						str = string.Concat(str, row["KSIEGA_OPIS_PRZYCHOD"]?.ToString());
					}
					// When no row gives a description, the default event text from the integration
					// settings is used.
					if (str == "")
					{
						str = string.Concat(str, Ksiegowanie.Konfiguracja("Integracja", "Zdarzenie"));
					}
					if (str2.IndexOf(row["KSIEGA_UWAGI_PRZYCHOD"].ToString()) < 0)
					{
						if (str2.Length > 0)
						{
							str2 = string.Concat(str2, ", ");
						}
						str2 = string.Concat(str2, row["KSIEGA_UWAGI_PRZYCHOD"]?.ToString());
					}
					num3 = idVATSprzedaz;
					num4 = 1;
				}
				// Cost basis: the purchase price for margin documents. Otherwise it is gross when
				// the company is not a VAT payer in settings, because such a company cannot deduct
				// VAT, and net of VAT when it is.
				if (Dokument.Zakup(naglowek["ID_DOKUMENT"]) || Dokument.Marza(naglowek["ID_DOKUMENT"]))
				{
					if (Dokument.Marza(naglowek["ID_DOKUMENT"]))
					{
						obj = Utils.ToDecimal(row["CENA_ZAKUPU"]) * num5;
					}
					else if (!Settings.ReadBool("DaneFirmy", "VAT", false))
					{
						obj = Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) * num5;
					}
					else
					{
						obj = (Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) - Utils.ToDecimal(row["WARTOSC_VAT_PLN"])) * num5;
					}
					int num6 = Utils.ToInt(row["KSIEGA_KOLUMNA_ROZCHOD"]);
					if (num6 == 0)
					{
						num6 = KolumnaPrzychoduKsiega.Kolumna(Utils.ToInt(Ksiegowanie.Konfiguracja("Integracja", "KolumnaRozchod")));
					}
					switch (num6)
					{
						case 0:
						{
							break;
						}
						case 1:
						{
							zakup += Convert.ToDecimal(obj);
							break;
						}
						case 2:
						{
							num1 += Convert.ToDecimal(obj);
							break;
						}
						case 3:
						{
							wynagrodzenia += Convert.ToDecimal(obj);
							break;
						}
						case 4:
						{
							wydatki += Convert.ToDecimal(obj);
							break;
						}
						case 5:
						{
							num2 += Convert.ToDecimal(obj);
							break;
						}
						case 6:
						{
							badaniaKoszt += Convert.ToDecimal(obj);
							break;
						}
						default:
						{
							break;
						}
					}
					if (str1.IndexOf(row["KSIEGA_OPIS_ROZCHOD"].ToString()) < 0)
					{
						if (str1.Length > 0)
						{
							str1 = string.Concat(str1, ", ");
						}
						str1 = string.Concat(str1, row["KSIEGA_OPIS_ROZCHOD"]?.ToString());
					}
					if (str1 == "")
					{
						str1 = string.Concat(str1, Ksiegowanie.Konfiguracja("Integracja", "ZdarzenieRozchod"));
					}
					if (str3.IndexOf(row["KSIEGA_UWAGI_ROZCHOD"].ToString()) < 0)
					{
						if (str3.Length > 0)
						{
							str3 = string.Concat(str3, ", ");
						}
						str3 = string.Concat(str3, row["KSIEGA_UWAGI_ROZCHOD"]?.ToString());
					}
					// A margin document keeps the sales VAT link and RODZAJ 1 even though its cost
					// columns are filled.
					if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
					{
						num3 = idVATZakupy;
						num4 = 2;
					}
				}
			}
			string str4 = str;
			if (str4 != "" && str1 != "")
			{
				str4 = string.Concat(str4, ", ");
			}
			str4 = string.Concat(str4, str1);
			uwagi = str2;
			if (uwagi != "" && str3 != "")
			{
				uwagi = string.Concat(uwagi, ", ");
			}
			uwagi = string.Concat(uwagi, str3);
			dataRow = Ksiegowanie.ksiegowosc.TopSelect("*", "KSIEGA", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", naglowek["ID_NAGLOWEK"], Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])), "", "");
			if (dataRow == null)
			{
				dataRow = Ksiegowanie.ksiegowosc.Insert("KSIEGA", null);
				dataRow["LP"] = Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "KSIEGA", string.Concat("YEAR(DATA_UJECIA) = ", Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString()), "", "")) + 1;
			}
			else
			{
				dataRow.BeginEdit();
			}
			// Under the cash PIT method, an unpaid document with no repayment is not booked, and
			// idKsiega is 0.
			if (!Dokument.MetodaKasowaPIT(naglowek["ID_DOKUMENT"]))
			{
				dataRow["DATA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
				dataRow["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			}
			else if (!Ksiegowanie.UstawDatyKasowoPIT(naglowek, dataRow, false))
			{
				idKsiega = (long)0;
				return KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu;
			}
			dataRow["NUMER"] = naglowek["NUMER"];
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                dataRow["KSEF"] = naglowek["KSEF_REFERENCE_NUMBER"];
            }
            dataRow["NIP"] = naglowek["PLATNIK_NIP"];
			dataRow["FIRMA"] = naglowek["PLATNIK_NAZWA"];
			// The address is composed as postal code, a space, the town, a comma and the street
			// line.
			dataRow["ADRES"] = string.Concat(new string[] { naglowek["PLATNIK_KOD"].ToString(), " ", naglowek["PLATNIK_MIEJSCOWOSC"].ToString(), ", ", naglowek["PLATNIK_ADRES"].ToString() });
			dataRow["SPRZEDAZ"] = sprzedaz;
			dataRow["SPRZEDAZ_INNE"] = num;
			dataRow["RAZEM_PRZYCHOD"] = sprzedaz + num;
			dataRow["ZAKUP"] = zakup;
			dataRow["ZAKUP_KOSZTY"] = num1;
			dataRow["WYNAGRODZENIA"] = wynagrodzenia;
			dataRow["WYDATKI"] = wydatki;
			// RAZEM_WYDATKI adds only wages and other expenses. Purchase of goods and side costs
			// are not part of it.
			dataRow["RAZEM_WYDATKI"] = wynagrodzenia + wydatki;
			dataRow["WYDATKI_INNE"] = num2;
			dataRow["BADANIA_KOSZT"] = badaniaKoszt;
			dataRow["ZAPLACONO"] = naglowek["ROZLICZONY"];
			dataRow["DATA_TERMIN"] = Utils.ToDateTime(naglowek["DATA_TERMIN"]).Date;
			dataRow["OPIS"] = str4;
			dataRow["UWAGI"] = uwagi;
			dataRow["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
			dataRow["ZRODLO_DOKUMENTU"] = 1;
			dataRow["RODZAJ"] = num4;
			dataRow["RODZAJ_ZDARZENIA"] = 1;
            dataRow["INWENTARYZACJA"] = false;
            dataRow["NIEUWZGLEDNIAJ_ZDROWOTNE"] = false;
            dataRow["ID_REJESTRVAT"] = num3;
            Ksiegowanie.ksiegowosc.Post(dataRow);
			idKsiega = Utils.ToLong(dataRow["ID_KSIEGA"]);
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                Ksiegowanie.ksiegowosc.Command(string.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])));
            }
            return KsiegowanieStatusOperacji.Zaksiegowano;
		}

		/// <summary>
		/// Same order as the flat-rate removal: connection, then form of accounting, then closed
		/// income period. After that the entry matched by header id or KSeF number is deleted.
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
            string str = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", idNaglowek), "", ""));
            Ksiegowanie.ksiegowosc.Delete("KSIEGA", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", idNaglowek, Ksiegowanie.Cytuj(str)));
            if (str != "")
            {
                Ksiegowanie.ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + Ksiegowanie.Cytuj(str) + "'");
            }
			DataBase.Command(string.Concat("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = ", idNaglowek.ToString()));
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// Matches a VAT identifier against a numeric rate, accepting forms such as "23", "23%" and
		/// "23 %". decimal.ToString keeps the scale of the value passed, so new decimal(23) prints
		/// "23".
		/// </summary>
		private static bool Dopasuj(object stawka, decimal procent)
		{
			string str = stawka.ToString();
			return str == string.Concat(procent.ToString(), "%") || str == string.Concat(procent.ToString(), " %") || str == procent.ToString();
		}

		/// <summary>
		/// Matches a letter code case-insensitively as written, with a trailing dot, or with a dot
		/// after every character. For example, "np" accepts "NP", "NP." and "N.P.". Spaces are also
		/// dotted in the last form.
		/// </summary>
		private static bool Dopasuj(object stawka, string oznaczenie)
		{
			oznaczenie = oznaczenie.ToUpper();
			string str = stawka.ToString().ToUpper();
			string str1 = "";
			for (int i = 0; i < oznaczenie.Length; i++)
			{
				str1 = string.Concat(str1, oznaczenie[i].ToString(), ".");
			}
			return str == oznaczenie || str == string.Concat(oznaczenie, ".") || str == str1;
		}

		/// <summary>
		/// Cash-method VAT date rules. A paid document uses its issue date. An unpaid one uses its
		/// latest repayment date. With no repayment, false is returned, unless the call is forced,
		/// in which case the sale date is used.
		/// </summary>
		private static bool UstawDateUjeciaKasowoVAT(DataRow naglowek, DataRow rejestr, bool wymuszony)
		{
			if (!Utils.ToBool(naglowek["ZAPLACONO"]))
			{
				DataRow dataRow = DataBase.TopSelect("DATA", "SPLATA", string.Concat("ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "DATA DESC", "");
				if (dataRow == null)
				{
					if (!wymuszony)
					{
						return false;
					}
					rejestr["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
				}
				else
				{
					rejestr["DATA_UJECIA"] = Utils.ToDateTime(dataRow["DATA"]).Date;
				}
			}
			else
			{
				rejestr["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date;
			}
			return true;
		}

		/// <summary>
		/// Same rules for the PIT book, except that a paid document uses the sale date, and both
		/// DATA and DATA_UJECIA are set.
		/// </summary>
		private static bool UstawDatyKasowoPIT(DataRow naglowek, DataRow ewidencja, bool wymuszony)
		{
			if (!Utils.ToBool(naglowek["ZAPLACONO"]))
			{
				DataRow dataRow = DataBase.TopSelect("DATA", "SPLATA", string.Concat("ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "DATA DESC", "");
				if (dataRow == null)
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
					ewidencja["DATA"] = Utils.ToDateTime(dataRow["DATA"]).Date;
					ewidencja["DATA_UJECIA"] = Utils.ToDateTime(dataRow["DATA"]).Date;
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
		/// A rate counts as OSS only for a foreign buyer country, where an empty country or
		/// "POLSKA" both count as domestic. The row's numeric rate must also exist in the VAT
		/// dictionary for that country. The rate is formatted invariantly so that "23.00" is not
		/// written as "23,00" into the filter. The country is matched with LIKE after quote
		/// doubling.
		/// </summary>
		private static bool CzyStawkaVatOSS(DataRow sumy, DataRow naglowek)
		{
			decimal vATSTAWKA = Utils.ToDecimal(sumy["VAT_STAWKA"]);
			string str = naglowek["PLATNIK_KRAJ"].ToString().Trim().ToUpper();
			return (str == "POLSKA" ? true : str == "") ? false : Ksiegowanie.slownikVAT.Select(string.Concat(new string[] { "STAWKA = ", vATSTAWKA.ToString(CultureInfo.InvariantCulture), " AND KRAJ LIKE '", Ksiegowanie.Cytuj(str), "'" })).Length != 0;
		}

		/// <summary>
		/// Posts or updates one sales VAT register entry for the document header. An existing entry
		/// is found by header id or by a non-empty KSeF number, so one e-invoice never produces two
		/// entries. Under the cash method, an unpaid document with no repayment is left unposted
		/// and the out id is 0.
		/// </summary>
		private static KsiegowanieStatusOperacji ZaksiegujVATSprzedaz(DataRow naglowek, out long idVATSprzedaz)
		{
			decimal num;
			decimal num1;
			string str;
			string str1;
			bool flag;
			bool flag1;
            DataRow dataRow = Ksiegowanie.ksiegowosc.TopSelect("*", "VATSPRZEDAZ", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", naglowek["ID_NAGLOWEK"], Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])), "", "");
            if (dataRow == null)
            {
                dataRow = Ksiegowanie.ksiegowosc.Insert("VATSPRZEDAZ", null);
                dataRow["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
                dataRow["ID_VATSPRZEDAZ_RODZAJ"] = Dokument.Glowny(naglowek["ID_DOKUMENT"]);
                dataRow["LP"] = Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "VATSPRZEDAZ", string.Concat("YEAR(DATA_UJECIA) = ", Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString()), "", "")) + 1;
            }
            else
            {
                // Re-posting clears every rate column first, so a rate dropped from the invoice
                // does not keep its old amount in the register.
                dataRow.BeginEdit();
                dataRow["NETTO23"] = DBNull.Value;
                dataRow["VAT23"] = DBNull.Value;
                dataRow["BRUTTO23"] = DBNull.Value;
                dataRow["NETTO8"] = DBNull.Value;
                dataRow["VAT8"] = DBNull.Value;
                dataRow["BRUTTO8"] = DBNull.Value;
                dataRow["NETTO5"] = DBNull.Value;
                dataRow["VAT5"] = DBNull.Value;
                dataRow["BRUTTO5"] = DBNull.Value;
                dataRow["EKSPORT0"] = DBNull.Value;
                dataRow["KRAJOWA0"] = DBNull.Value;
                dataRow["SPRZEDAZ_ZWOLNIONA"] = DBNull.Value;
                dataRow["ODWROTNE_OBCIAZENIE"] = DBNull.Value;
                dataRow["WDT"] = DBNull.Value;
                dataRow["WSU"] = DBNull.Value;
            }
            dataRow["DATA_WYSTAWIENIA"] = Utils.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date;
            dataRow["DATA_SPRZEDAZY"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
            if (!Dokument.MetodaKasowaVAT(naglowek["ID_DOKUMENT"]))
            {
                if (!Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
                {
                    dataRow["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
                }
                else
                {
                    // For an advance invoice, the register date is the advance date rather than
                    // the sale date.
                    dataRow["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_ZALICZKI"]).Date;
                }
            }
            else if (!Ksiegowanie.UstawDateUjeciaKasowoVAT(naglowek, dataRow, false))
            {
                idVATSprzedaz = (long)0;
                return KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu;
            }
            dataRow["NUMER"] = naglowek["NUMER"];
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                dataRow["KSEF"] = naglowek["KSEF_REFERENCE_NUMBER"];
            }
            dataRow["FIRMA"] = naglowek["PLATNIK_NAZWA"];
            dataRow["ADRES"] = string.Concat(new string[] { naglowek["PLATNIK_KOD"].ToString(), " ", naglowek["PLATNIK_MIEJSCOWOSC"].ToString(), ", ", naglowek["PLATNIK_ADRES"].ToString() });
            dataRow["NIP"] = naglowek["PLATNIK_NIP"];
            dataRow["PODATEK_NALEZNY"] = naglowek["SUMA_VAT_PLN"];
            dataRow["SPRZEDAZ_BRUTTO"] = naglowek["SUMA_BRUTTO_PLN"];
            dataRow["SPLIT_PAYMENT"] = naglowek["SPLIT_PAYMENT"];
            dataRow["ZAPLACONO"] = naglowek["ROZLICZONY"];
            dataRow["JEST_WNT"] = Dokument.NabycieWewnatrzwspolnotowe(naglowek["ID_DOKUMENT"]);
            dataRow["DATA_TERMIN"] = Utils.ToDateTime(naglowek["DATA_TERMIN"]).Date;
            dataRow["JEST_VATOSS"] = false;
            dataRow["JEST_KOREKTA_OSS"] = false;
            dataRow["OZNACZENIA_GTU"] = naglowek["GTU"];
            dataRow["OZNACZENIA_PROCEDUR"] = naglowek["PROCEDURA"];
            dataRow["OZNACZENIE_SPRZEDAZY"] = naglowek["OZNACZENIE_SPRZEDAZY"];
            num = new decimal(0);
            num1 = new decimal(0);
            if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) || Dokument.OdwrotneObciazenie(naglowek["ID_DOKUMENT"]))
            {
                // In warehouse-sale mode, goods and services are told apart by the card's USLUGA
                // flag; otherwise by card category 1 versus 2. num1 holds the first total and num
                // the second.
                if (!Faktura.JestSprzedazMagazyn)
                {
                    num1 = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", string.Concat("K.ID_KARTOTEKA_KATEGORIA = 1 AND N.ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", ""));
                    num = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", string.Concat("K.ID_KARTOTEKA_KATEGORIA = 2 AND N.ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", ""));
                }
                else
                {
                    num1 = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", string.Concat("K.USLUGA <> TRUE AND N.ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", ""));
                    num = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", string.Concat("K.USLUGA = TRUE AND N.ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", ""));
                }
                // RODZAJ_OO is set to 1 when any services are present and to 0 when there are only
                // goods. If both totals are zero the column is left as it was. Documents that are
                // neither in foreign currency nor reverse charge always get -1.
                if (num != new decimal(0))
                {
                    dataRow["RODZAJ_OO"] = 1;
                }
                else if (num1 != new decimal(0))
                {
                    dataRow["RODZAJ_OO"] = 0;
                }
            }
            else
            {
                dataRow["RODZAJ_OO"] = -1;
            }
            DataTable dataTable = DataBase.Select("*", "ZESTAWIENIE_VAT", string.Concat("RODZAJ = 1 AND ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", "", 0, 0);
            // The VAT dictionary must be loaded before the loop, because CzyStawkaVatOSS reads it.
            // It is reloaded on every sales posting, so dictionary changes made between postings
            // are picked up.
            Ksiegowanie.slownikVAT = DataBase.Select("*", "VAT", "", "", "", 0, 0);
            foreach (DataRow rows in dataTable.Rows)
            {
                // A 23, 8 or 5 rate that belongs to OSS is kept out of the domestic rate columns
                // and falls through to the later branches.
                if (Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], new decimal(23)) && !Ksiegowanie.CzyStawkaVatOSS(rows, naglowek))
                {
                    dataRow["VAT23"] = rows["WARTOSC_VAT_PLN"];
                    dataRow["NETTO23"] = rows["WARTOSC_NETTO_PLN"];
                    dataRow["BRUTTO23"] = rows["WARTOSC_BRUTTO_PLN"];
                }
                else if (Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], new decimal(8)) && !Ksiegowanie.CzyStawkaVatOSS(rows, naglowek))
                {
                    dataRow["VAT8"] = rows["WARTOSC_VAT_PLN"];
                    dataRow["NETTO8"] = rows["WARTOSC_NETTO_PLN"];
                    dataRow["BRUTTO8"] = rows["WARTOSC_BRUTTO_PLN"];
                }
                else if (Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], new decimal(5)) && !Ksiegowanie.CzyStawkaVatOSS(rows, naglowek))
                {
                    dataRow["VAT5"] = rows["WARTOSC_VAT_PLN"];
                    dataRow["NETTO5"] = rows["WARTOSC_NETTO_PLN"];
                    dataRow["BRUTTO5"] = rows["WARTOSC_BRUTTO_PLN"];
                }
                else if (Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], new decimal(0)) || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "np") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "np i") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "np ii") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "0% kraj") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "0 kr") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "0 wdt") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "0% wdt") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "0 ex") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "0% exp"))
                {
                    if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                    {
                        if (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]))
                        {
                            if (Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "np ii"))
                            {
                                dataRow["ART100"] = true;
                                dataRow["WSU"] = rows["WARTOSC_NETTO_PLN"];
                            }
                            else if (Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "0 wdt") || Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "0% wdt"))
                            {
                                dataRow["WDT"] = rows["WARTOSC_NETTO_PLN"];
                            }
                            else
                            {
                                // If the VAT identifier is neither "np ii" nor a WDT variant, the
                                // net amount is split between WDT and WSU using the goods and
                                // services totals computed above. When both totals are zero, for
                                // example when no item has a category or service flag, the whole
                                // row net goes to WDT.
                                dataRow["ART100"] = true;
                                dataRow["WDT"] = num1;
                                dataRow["WSU"] = num;
                                if (num == new decimal(0) && num1 == new decimal(0))
                                {
                                    dataRow["WDT"] = rows["WARTOSC_NETTO_PLN"];
                                }
                            }
                        }
                        else if (!Dokument.Eksport(naglowek["ID_DOKUMENT"]))
                        {
                            string item = naglowek["PLATNIK_KRAJ"].ToString();
                            if (item == "" || item.ToUpper() == "POLSKA")
                            {
                                dataRow["KRAJOWA0"] = rows["WARTOSC_NETTO_PLN"];
                            }
                            else
                            {
                                dataRow["EKSPORT0"] = rows["WARTOSC_NETTO_PLN"];
                            }
                        }
                        else
                        {
                            dataRow["EKSPORT0"] = rows["WARTOSC_NETTO_PLN"];
                        }
                    }
                    else
                    {
                        dataRow["KRAJOWA0"] = rows["WARTOSC_NETTO_PLN"];
                    }
                }
                else if (Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "zw"))
                {
                    dataRow["SPRZEDAZ_ZWOLNIONA"] = rows["WARTOSC_NETTO_PLN"];
                }
                else if (Ksiegowanie.Dopasuj(rows["VAT_IDENTYFIKATOR"], "oo"))
                {
                    dataRow["ODWROTNE_OBCIAZENIE"] = rows["WARTOSC_NETTO_PLN"];
                }
            }
            str = naglowek["PLATNIK_KRAJ"].ToString().Trim();
            str1 = naglowek["PLATNIK_NIP"].ToString().Trim();
            // OSS treatment applies only when all of these hold: the buyer's country is in the EU
            // and is not Poland, the buyer has no NIP, and the document is neither an
            // intra-community supply nor an export. At least one VAT row must also match an OSS
            // rate for that country; otherwise the entry is posted as a plain domestic one.
            flag = Utils.IsUECountry(str) && !str.Equals("POLSKA", StringComparison.OrdinalIgnoreCase) && string.IsNullOrWhiteSpace(str1) && !Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && !Dokument.Eksport(naglowek["ID_DOKUMENT"]);
            flag1 = false;
            if (flag)
            {
                foreach (DataRow dataRow5 in dataTable.Rows)
                {
                    if (!Ksiegowanie.CzyStawkaVatOSS(dataRow5, naglowek))
                    {
                        continue;
                    }
                    flag1 = true;
                    break;
                }
            }
            if (!flag || !flag1)
            {
                Ksiegowanie.ksiegowosc.Post(dataRow);
            }
            else
            {
                KalkulatorCen kalkulatorCen = new KalkulatorCen();
                dataRow["JEST_VATOSS"] = true;
                dataRow["JEST_KOREKTA_OSS"] = Dokument.Korekta(naglowek["ID_DOKUMENT"]);
                // The sales entry is posted before any VAT_OSS rows are written, because those
                // rows are keyed by ID_VATSPRZEDAZ and the key exists only after Post.
                Ksiegowanie.ksiegowosc.Post(dataRow);
                decimal przelicznik;
                // The conversion rate defaults to the invoice's own rate, which is already EUR
                // when the invoice is in EUR. For any other currency, the NBP table A mid rate for
                // EUR is taken for the working day before the currency date. If that lookup
                // returns null, the invoice's own rate stays in use.
                przelicznik = Utils.ToDecimal(naglowek["WALUTA_KURS"]);
                if (naglowek["WALUTA_IDENTYFIKATOR"].ToString() != "EUR")
                {
                    RateA rateA = (new REST()).NBPA(Utils.BeforeWorkingDay(Utils.ToDate(naglowek["WALUTA_DATA"])), "EUR");
                    if (rateA != null)
                    {
                        przelicznik = rateA.Mid;
                    }
                }
                foreach (DataRow dataRow6 in dataTable.Rows)
                {
                    if (!Ksiegowanie.CzyStawkaVatOSS(dataRow6, naglowek))
                    {
                        continue;
                    }
                    // The accounting database's STAWKA_VAT entry for this identifier and buyer
                    // country is created on first use. Its PODSTAWOWA flag is copied from the
                    // invoicing VAT dictionary for the same identifier and country.
                    DataTable dataTables = Ksiegowanie.ksiegowosc.Select("*", "STAWKA_VAT", string.Format("IDENTYFIKATOR = '{0}' AND KRAJ = '{1}'", Ksiegowanie.Cytuj(dataRow6["VAT_IDENTYFIKATOR"]), Ksiegowanie.Cytuj(naglowek["PLATNIK_KRAJ"])), "", "", 0, 0);
                    DataRow dataRow7 = null;
                    if (dataTables.Rows.Count != 0)
                    {
                        dataRow7 = dataTables.Rows[0];
                    }
                    else
                    {
                        dataRow7 = Ksiegowanie.ksiegowosc.Insert("STAWKA_VAT", (DataRow stawka) =>
                        {
                            stawka["IDENTYFIKATOR"] = dataRow6["VAT_IDENTYFIKATOR"];
                            stawka["STAWKA"] = dataRow6["VAT_STAWKA"];
                            stawka["KRAJ"] = naglowek["PLATNIK_KRAJ"];
                            stawka["PODSTAWOWA"] = Utils.ToBool(DataBase.SimpleSelect("PODSTAWOWA", "VAT", string.Format("IDENTYFIKATOR = '{0}' AND KRAJ = '{1}'", Ksiegowanie.Cytuj(dataRow6["VAT_IDENTYFIKATOR"]), Ksiegowanie.Cytuj(naglowek["PLATNIK_KRAJ"])), "", ""));
                            stawka["AKTYWNA"] = true;
                        });
                    }
                    // There is at most one VAT_OSS line per sales entry and rate. An existing line
                    // is recalculated in place rather than duplicated.
                    DataTable dataTables1 = Ksiegowanie.ksiegowosc.Select("*", "VAT_OSS", string.Format("ID_VATSPRZEDAZ = {0} AND ID_STAWKA_VAT = {1}", dataRow["ID_VATSPRZEDAZ"], dataRow7["ID_STAWKA_VAT"]), "", "", 0, 0);
                    if (dataTables1.Rows.Count != 0)
                    {
                        DataRow dataRow8 = dataTables1.Rows[0];
                        dataRow8.BeginEdit();
                        // WYLICZANIE = 1 means the document was calculated from net, so net is
                        // converted first and VAT and gross are derived from it. Any other value
                        // is calculated from gross.
                        if (Utils.ToInt(naglowek["WYLICZANIE"]) != 1)
                        {
                            // Gross-based calculation: gross is converted and rounded to two
                            // places, then VAT and net are derived from it. For example, 1230.00
                            // PLN at 4.00 gives 307.50 EUR gross, from which VAT and net are
                            // computed at the row's rate.
                            dataRow8["BRUTTO"] = Utils.Round2((Utils.ToDecimal(dataRow6["WARTOSC_BRUTTO_PLN"]) / przelicznik));
                            dataRow8["VAT"] = kalkulatorCen.ObliczVATOdBrutto(Utils.ToDecimal(dataRow8["BRUTTO"]), Utils.ToDecimal(dataRow6["VAT_STAWKA"]), 2);
                            dataRow8["NETTO"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(dataRow8["BRUTTO"]), Utils.ToDecimal(dataRow6["VAT_STAWKA"]), 2);
                        }
                        else
                        {
                            dataRow8["NETTO"] = Utils.Round2((Utils.ToDecimal(dataRow6["WARTOSC_NETTO_PLN"]) / przelicznik));
                            dataRow8["VAT"] = kalkulatorCen.ObliczVATOdNetto(Utils.ToDecimal(dataRow8["NETTO"]), Utils.ToDecimal(dataRow6["VAT_STAWKA"]), 2);
                            dataRow8["BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(dataRow8["NETTO"]), Utils.ToDecimal(dataRow6["VAT_STAWKA"]), 2);
                        }
                        Ksiegowanie.ksiegowosc.Post(dataRow8);
                    }
                    else
                    {
                        Ksiegowanie.ksiegowosc.Insert("VAT_OSS", (DataRow oss) =>
                        {
                            oss["ID_VATSPRZEDAZ"] = dataRow["ID_VATSPRZEDAZ"];
                            oss["ID_STAWKA_VAT"] = dataRow7["ID_STAWKA_VAT"];
                            if (Utils.ToInt(naglowek["WYLICZANIE"]) != 1)
                            {
                                oss["BRUTTO"] = Utils.Round2((Utils.ToDecimal(dataRow6["WARTOSC_BRUTTO_PLN"]) / przelicznik));
                                oss["VAT"] = kalkulatorCen.ObliczVATOdBrutto(Utils.ToDecimal(oss["BRUTTO"]), Utils.ToDecimal(dataRow6["VAT_STAWKA"]), 2);
                                oss["NETTO"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(oss["BRUTTO"]), Utils.ToDecimal(dataRow6["VAT_STAWKA"]), 2);
                                return;
                            }
                            oss["NETTO"] = Utils.Round2((Utils.ToDecimal(dataRow6["WARTOSC_NETTO_PLN"]) / przelicznik));
                            oss["VAT"] = kalkulatorCen.ObliczVATOdNetto(Utils.ToDecimal(oss["NETTO"]), Utils.ToDecimal(dataRow6["VAT_STAWKA"]), 2);
                            oss["BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(oss["NETTO"]), Utils.ToDecimal(dataRow6["VAT_STAWKA"]), 2);
                        });
                    }
                }
                // VAT_OSS lines whose rate identifier no longer appears in the document's VAT
                // summary are deleted. Without this, a rate removed from the invoice would keep
                // its old OSS line on re-posting.
                DataTable dataTables2 = Ksiegowanie.ksiegowosc.Select("O.ID_VAT_OSS, V.IDENTYFIKATOR", "VAT_OSS O LEFT OUTER JOIN STAWKA_VAT V ON O.ID_STAWKA_VAT = V.ID_STAWKA_VAT", string.Format("O.ID_VATSPRZEDAZ = {0}", dataRow["ID_VATSPRZEDAZ"]), "", "", 0, 0);
                foreach (DataRow dataRow9 in dataTables2.Rows)
                {
                    if (dataTable.Select(string.Format("VAT_IDENTYFIKATOR = '{0}'", Ksiegowanie.Cytuj(dataRow9["IDENTYFIKATOR"]))).Length != 0)
                    {
                        continue;
                    }
                    Ksiegowanie.ksiegowosc.Delete("VAT_OSS", Utils.ToLong(dataRow9["ID_VAT_OSS"]));
                }
            }
            idVATSprzedaz = Utils.ToLong(dataRow["ID_VATSPRZEDAZ"]);
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                Ksiegowanie.ksiegowosc.Command(string.Format("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = TRUE WHERE KSEF_NUMBER = '{0}'", Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])));
            }
            return KsiegowanieStatusOperacji.Zaksiegowano;
		}

		/// <summary>
		/// VAT_OSS lines are deleted before their sales entry, because they refer to it by
		/// ID_VATSPRZEDAZ. When no entry is found, the id read is 0.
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
            string str = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", idNaglowek), "", ""));
            long num = Utils.ToLong(Ksiegowanie.ksiegowosc.SimpleSelect("ID_VATSPRZEDAZ", "VATSPRZEDAZ", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", idNaglowek, Ksiegowanie.Cytuj(str)), "", ""));
            Ksiegowanie.ksiegowosc.Delete("VAT_OSS", string.Concat("ID_VATSPRZEDAZ = ", num.ToString()));
			Ksiegowanie.ksiegowosc.Delete("VATSPRZEDAZ", string.Concat("ID_VATSPRZEDAZ = ", num.ToString()));
            if (str != "")
            {
                Ksiegowanie.ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + Ksiegowanie.Cytuj(str) + "'");
            }

            DataBase.Command(string.Concat("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = ", idNaglowek.ToString()));
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// Posts or updates the purchase VAT register entry, matched by header id or KSeF number.
		/// Rates 23, 8 and 5 fill both the entered and the effective columns; 7 has only effective
		/// columns.
		/// </summary>
		private static KsiegowanieStatusOperacji ZaksiegujVATZakupy(DataRow naglowek, out long idVATZakupy)
		{
			DataRow dataRow = Ksiegowanie.ksiegowosc.TopSelect("*", "VATZAKUPY", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", naglowek["ID_NAGLOWEK"], Ksiegowanie.Cytuj(naglowek["KSEF_REFERENCE_NUMBER"])), "", "");
			if (dataRow == null)
			{
				dataRow = Ksiegowanie.ksiegowosc.Insert("VATZAKUPY", null);
				dataRow["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
				dataRow["ID_VATZAKUPY_RODZAJ"] = Dokument.Glowny(naglowek["ID_DOKUMENT"]);
				dataRow["LP"] = Utils.ToInt(Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "VATZAKUPY", string.Concat("YEAR(DATA_UJECIA) = ", Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString()), "", "")) + 1;
			}
			else
			{
				// Clearing the rate columns before refilling stops a dropped rate from keeping its
				// amount.
				dataRow.BeginEdit();
				dataRow["NETTO23_WPISANE"] = DBNull.Value;
				dataRow["VAT23_WPISANE"] = DBNull.Value;
				dataRow["BRUTTO23_WPISANE"] = DBNull.Value;
				dataRow["NETTO23"] = DBNull.Value;
				dataRow["VAT23"] = DBNull.Value;
				dataRow["BRUTTO23"] = DBNull.Value;
				dataRow["NETTO8_WPISANE"] = DBNull.Value;
				dataRow["VAT8_WPISANE"] = DBNull.Value;
				dataRow["BRUTTO8_WPISANE"] = DBNull.Value;
				dataRow["NETTO8"] = DBNull.Value;
				dataRow["VAT8"] = DBNull.Value;
				dataRow["BRUTTO8"] = DBNull.Value;
				dataRow["NETTO7"] = DBNull.Value;
				dataRow["VAT7"] = DBNull.Value;
				dataRow["BRUTTO7"] = DBNull.Value;
				dataRow["NETTO5_WPISANE"] = DBNull.Value;
				dataRow["VAT5_WPISANE"] = DBNull.Value;
				dataRow["BRUTTO5_WPISANE"] = DBNull.Value;
				dataRow["NETTO5"] = DBNull.Value;
				dataRow["VAT5"] = DBNull.Value;
				dataRow["BRUTTO5"] = DBNull.Value;
				dataRow["ZAKUPY0"] = DBNull.Value;
			}
			dataRow["DATA_WYSTAWIENIA"] = Utils.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date;
			dataRow["DATA_OTRZYMANIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			if (!Dokument.MetodaKasowaVAT(naglowek["ID_DOKUMENT"]))
			{
				dataRow["DATA_UJECIA"] = Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Date;
			}
			else if (!Ksiegowanie.UstawDateUjeciaKasowoVAT(naglowek, dataRow, false))
			{
				idVATZakupy = (long)0;
				return KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu;
			}
			dataRow["NUMER"] = naglowek["NUMER"];
            if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]) != "")
            {
                dataRow["KSEF"] = naglowek["KSEF_REFERENCE_NUMBER"];
            }
            dataRow["FIRMA"] = naglowek["PLATNIK_NAZWA"];
			dataRow["ADRES"] = string.Concat(new string[] { naglowek["PLATNIK_KOD"].ToString(), " ", naglowek["PLATNIK_MIEJSCOWOSC"].ToString(), ", ", naglowek["PLATNIK_ADRES"].ToString() });
			dataRow["NIP"] = naglowek["PLATNIK_NIP"];
			dataRow["WARTOSC_BRUTTO"] = naglowek["SUMA_BRUTTO_PLN"];
			dataRow["ODLICZENIE"] = naglowek["SUMA_VAT_PLN"];
			dataRow["JEST_WNT"] = Dokument.NabycieWewnatrzwspolnotowe(naglowek["ID_DOKUMENT"]);
			dataRow["ZAPLACONO"] = naglowek["ROZLICZONY"];
			dataRow["DATA_TERMIN"] = Utils.ToDateTime(naglowek["DATA_TERMIN"]).Date;
			dataRow["SPLIT_PAYMENT"] = naglowek["SPLIT_PAYMENT"];
			dataRow["OZNACZENIE_ZAKUPU"] = naglowek["OZNACZENIE_SPRZEDAZY"];
			dataRow["SPLIT_PAYMENT"] = naglowek["SPLIT_PAYMENT"];
			foreach (DataRow row in DataBase.Select("*", "ZESTAWIENIE_VAT", string.Concat("RODZAJ = 1 AND ID_NAGLOWEK = ", naglowek["ID_NAGLOWEK"]?.ToString()), "", "", 0, 0).Rows)
			{
				if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(23)))
				{
					dataRow["NETTO23_WPISANE"] = row["WARTOSC_NETTO_PLN"];
					dataRow["VAT23_WPISANE"] = row["WARTOSC_VAT_PLN"];
					dataRow["BRUTTO23_WPISANE"] = row["WARTOSC_BRUTTO_PLN"];
					dataRow["NETTO23"] = row["WARTOSC_NETTO_PLN"];
					dataRow["VAT23"] = row["WARTOSC_VAT_PLN"];
					dataRow["BRUTTO23"] = row["WARTOSC_BRUTTO_PLN"];
				}
				else if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(8)))
				{
					dataRow["NETTO8_WPISANE"] = row["WARTOSC_NETTO_PLN"];
					dataRow["VAT8_WPISANE"] = row["WARTOSC_VAT_PLN"];
					dataRow["BRUTTO8_WPISANE"] = row["WARTOSC_BRUTTO_PLN"];
					dataRow["NETTO8"] = row["WARTOSC_NETTO_PLN"];
					dataRow["VAT8"] = row["WARTOSC_VAT_PLN"];
					dataRow["BRUTTO8"] = row["WARTOSC_BRUTTO_PLN"];
				}
				else if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(7)))
				{
					dataRow["NETTO7"] = row["WARTOSC_NETTO_PLN"];
					dataRow["VAT7"] = row["WARTOSC_VAT_PLN"];
					dataRow["BRUTTO7"] = row["WARTOSC_BRUTTO_PLN"];
				}
				else if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(5)))
				{
					dataRow["NETTO5_WPISANE"] = row["WARTOSC_NETTO_PLN"];
					dataRow["VAT5_WPISANE"] = row["WARTOSC_VAT_PLN"];
					dataRow["BRUTTO5_WPISANE"] = row["WARTOSC_BRUTTO_PLN"];
					dataRow["NETTO5"] = row["WARTOSC_NETTO_PLN"];
					dataRow["VAT5"] = row["WARTOSC_VAT_PLN"];
					dataRow["BRUTTO5"] = row["WARTOSC_BRUTTO_PLN"];
				}
				else if (Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], new decimal(0)) || Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], "zw") || Ksiegowanie.Dopasuj(row["VAT_IDENTYFIKATOR"], "np"))
				{
					dataRow["ZAKUPY0"] = row["WARTOSC_NETTO_PLN"];
				}
			}
			Ksiegowanie.ksiegowosc.Post(dataRow);
			idVATZakupy = Utils.ToLong(dataRow["ID_VATZAKUPY"]);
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
            string str = Utils.ToString(DataBase.SimpleSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", idNaglowek), "", ""));
            Ksiegowanie.ksiegowosc.Delete("VATZAKUPY", string.Format("ID_NAGLOWEK = {0} OR (KSEF = '{1}' AND NOT KSEF IS NULL AND KSEF <> '')", idNaglowek, Ksiegowanie.Cytuj(str)));
            if (str != "")
            {
                Ksiegowanie.ksiegowosc.Command("UPDATE _KSEF_DOCUMENT SET DOWNLOADED = FALSE WHERE KSEF_NUMBER = '" + Ksiegowanie.Cytuj(str) + "'");
            }

            DataBase.Command(string.Concat("UPDATE NAGLOWEK SET ZAKSIEGOWANY = 2 WHERE ID_NAGLOWEK = ", idNaglowek.ToString()));
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// The results of both removals are ignored, and Wyksiegowano is always returned.
		/// </summary>
		private static KsiegowanieStatusOperacji WyksiegujVAT(long idNaglowek)
		{
			Ksiegowanie.WyksiegujVATSprzedaz(idNaglowek);
			Ksiegowanie.WyksiegujVATZakupy(idNaglowek);
			return KsiegowanieStatusOperacji.Wyksiegowano;
		}

		/// <summary>
		/// VAT entries are posted first, because their ids are passed on to the book and flat-rate
		/// entries. The flat-rate entry receives only the sales VAT id. The closed-VAT check uses
		/// DATA_REJESTR, while the income checks use the sale date. Any exception becomes Blad. The
		/// header is marked ZAKSIEGOWANY = 1 only after every applicable posting has run.
		/// </summary>
		public static KsiegowanieStatusOperacji Zaksieguj(long idNaglowek)
		{
			long num;
			long num1;
			long num2;
			long num3;
			KsiegowanieStatusOperacji ksiegowanieStatusOperacji;
			try
			{
				if (!Ksiegowanie.Polacz())
				{
					ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.BrakPolaczenia;
				}
				else
				{
					DataRow dataRow = DataBase.TopSelect("*", "NAGLOWEK", string.Concat("ID_NAGLOWEK = ", idNaglowek.ToString()), "", "");
					num = (long)0;
					num1 = (long)0;
					num2 = (long)0;
					num3 = (long)0;
					if (((Ksiegowanie.JestKsiega() && Ksiegowanie.PodlegaKsiega(Utils.ToLong(dataRow["ID_DOKUMENT"]))) || (Ksiegowanie.JestRyczalt() && Ksiegowanie.PodlegaRyczalt(Utils.ToLong(dataRow["ID_DOKUMENT"])))) && Ksiegowanie.OkresDochodowyZamkniety(dataRow["DATA_SPRZEDAZY"]))
					{
						ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.OkresZamkniety;
						return ksiegowanieStatusOperacji;
					}
					if (Ksiegowanie.JestVAT())
					{
						if (Ksiegowanie.OkresVATZamkniety(dataRow["DATA_REJESTR"]))
						{
							ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.OkresZamkniety;
							return ksiegowanieStatusOperacji;
						}
						if (Ksiegowanie.PodlegaVATSprzedaz(Utils.ToLong(dataRow["ID_DOKUMENT"])))
						{
							Ksiegowanie.ZaksiegujVATSprzedaz(dataRow, out num);
						}
						if (Ksiegowanie.PodlegaVATZakupy(Utils.ToLong(dataRow["ID_DOKUMENT"])))
						{
							Ksiegowanie.ZaksiegujVATZakupy(dataRow, out num1);
						}
					}
					if (Ksiegowanie.JestKsiega() && Ksiegowanie.PodlegaKsiega(Utils.ToLong(dataRow["ID_DOKUMENT"])))
					{
						if (Ksiegowanie.OkresDochodowyZamkniety(dataRow["DATA_SPRZEDAZY"]))
						{
							ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.OkresZamkniety;
							return ksiegowanieStatusOperacji;
						}
						Ksiegowanie.ZaksiegujKsiega(dataRow, num, num1, out num2);
					}
					if (Ksiegowanie.JestRyczalt() && Ksiegowanie.PodlegaRyczalt(Utils.ToLong(dataRow["ID_DOKUMENT"])))
					{
						if (Ksiegowanie.OkresDochodowyZamkniety(dataRow["DATA_SPRZEDAZY"]))
						{
							ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.OkresZamkniety;
							return ksiegowanieStatusOperacji;
						}
						Ksiegowanie.ZaksiegujRyczalt(dataRow, num, out num3);
					}
					dataRow.BeginEdit();
					dataRow["ZAKSIEGOWANY"] = 1;
					DataBase.Post(dataRow);
					ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.Zaksiegowano;
				}
			}
			catch (Exception)
			{
				ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.Blad;
			}
			return ksiegowanieStatusOperacji;
		}

		/// <summary>
		/// Income postings are removed before VAT postings. Only one of the book and the flat-rate
		/// register is handled, with the book taking precedence. Any exception becomes Blad.
		/// </summary>
		public static KsiegowanieStatusOperacji Wyksieguj(long idNaglowek)
		{
			KsiegowanieStatusOperacji ksiegowanieStatusOperacji;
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
				if (Ksiegowanie.OkresVATZamkniety(idNaglowek))
				{
					return KsiegowanieStatusOperacji.OkresZamkniety;
				}
				Ksiegowanie.WyksiegujVAT(idNaglowek);
				ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.Wyksiegowano;
			}
			catch (Exception)
			{
				ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.Blad;
			}
			return ksiegowanieStatusOperacji;
		}

		/// <summary>
		/// Copies a contractor into the accounting database, linked by ID_KONTRAHENT_ZEWN, and
		/// updates the existing copy if there is one. Category 1 sets the supplier flag.
		/// RODZAJ_ODBIORCA 1 sets the customer flag and 2000 sets the office flag.
		/// </summary>
		public static KsiegowanieStatusOperacji ZapiszKontrahenta(long idKontrahent)
		{
			KsiegowanieStatusOperacji ksiegowanieStatusOperacji;
			try
			{
				if (!Ksiegowanie.Polacz())
				{
					ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.BrakPolaczenia;
				}
				else
				{
					DataRow dataRow = DataBase.TopSelect("*", "KONTRAHENT", string.Concat("ID_KONTRAHENT = ", idKontrahent.ToString()), "", "");
					DataRow dataRow1 = Ksiegowanie.ksiegowosc.TopSelect("*", "KONTRAHENT", string.Concat("ID_KONTRAHENT_ZEWN = ", idKontrahent.ToString()), "", "");
					if (dataRow1 == null)
					{
						DataBase.Post(Ksiegowanie.ksiegowosc.Insert("KONTRAHENT", (DataRow kontrahent) => {
							kontrahent["ID_KONTRAHENT_KATEGORIA"] = dataRow["ID_KONTRAHENT_KATEGORIA"];
							kontrahent["ID_KONTRAHENT_ZEWN"] = idKontrahent;
							kontrahent["ID_KONTRAHENT_KATEGORIA"] = dataRow["ID_KONTRAHENT_KATEGORIA"];
							kontrahent["IDENTYFIKATOR"] = dataRow["IDENTYFIKATOR"];
							kontrahent["NAZWA"] = dataRow["NAZWA"];
							kontrahent["OSOBA_KONTAKTOWA"] = dataRow["OSOBA_KONTAKTOWA"];
							kontrahent["NIP"] = dataRow["NIP"];
							kontrahent["ADRES"] = dataRow["ADRES"];
							kontrahent["KOD"] = dataRow["KOD"];
							kontrahent["MIEJSCOWOSC"] = dataRow["MIEJSCOWOSC"];
							kontrahent["KONTO"] = dataRow["KONTO"];
							kontrahent["TELEFON"] = dataRow["TELEFON"];
							kontrahent["FAKS"] = dataRow["FAKS"];
							kontrahent["EMAIL"] = dataRow["EMAIL"];
							kontrahent["WWW"] = dataRow["WWW"];
							kontrahent["UWAGI"] = dataRow["UWAGI"];
							kontrahent["RODZAJ_DOSTAWCA"] = (Utils.ToLong(dataRow["ID_KONTRAHENT_KATEGORIA"]) == (long)1);
							kontrahent["RODZAJ_ODBIORCA"] = (Utils.ToLong(dataRow["RODZAJ_ODBIORCA"]) == (long)1);
							kontrahent["RODZAJ_URZAD"] = (Utils.ToLong(dataRow["RODZAJ_ODBIORCA"]) == (long)2000);
							kontrahent["PODMIOT_POWIAZANY"] = Utils.ToBool(dataRow["PODMIOT_POWIAZANY"]);
						}));
					}
					else
					{
						dataRow1.BeginEdit();
						dataRow1["ID_KONTRAHENT_ZEWN"] = idKontrahent;
						dataRow1["ID_KONTRAHENT_KATEGORIA"] = dataRow["ID_KONTRAHENT_KATEGORIA"];
						dataRow1["IDENTYFIKATOR"] = dataRow["IDENTYFIKATOR"];
						dataRow1["NAZWA"] = dataRow["NAZWA"];
						dataRow1["OSOBA_KONTAKTOWA"] = dataRow["OSOBA_KONTAKTOWA"];
						dataRow1["NIP"] = dataRow["NIP"];
						dataRow1["ADRES"] = dataRow["ADRES"];
						dataRow1["KOD"] = dataRow["KOD"];
						dataRow1["MIEJSCOWOSC"] = dataRow["MIEJSCOWOSC"];
						dataRow1["KONTO"] = dataRow["KONTO"];
						dataRow1["TELEFON"] = dataRow["TELEFON"];
						dataRow1["FAKS"] = dataRow["FAKS"];
						dataRow1["EMAIL"] = dataRow["EMAIL"];
						dataRow1["WWW"] = dataRow["WWW"];
						dataRow1["UWAGI"] = dataRow["UWAGI"];
						dataRow1["RODZAJ_DOSTAWCA"] = (Utils.ToLong(dataRow["ID_KONTRAHENT_KATEGORIA"]) == (long)1);
						dataRow1["RODZAJ_ODBIORCA"] = (Utils.ToLong(dataRow["RODZAJ_ODBIORCA"]) == (long)1);
						dataRow1["RODZAJ_URZAD"] = (Utils.ToLong(dataRow["RODZAJ_ODBIORCA"]) == (long)2000);
						dataRow1["PODMIOT_POWIAZANY"] = Utils.ToBool(dataRow["PODMIOT_POWIAZANY"]);
						Ksiegowanie.ksiegowosc.Post(dataRow1);
					}
					ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.Zaksiegowano;
				}
			}
			catch (Exception)
			{
				ksiegowanieStatusOperacji = KsiegowanieStatusOperacji.Blad;
			}
			return ksiegowanieStatusOperacji;
		}

		/// <summary>
		/// Reading this property tries to connect when there is no connection yet, so it may open
		/// the database.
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

/*
 * Sets up the accounting application's main window and migrates an existing database and its
 * settings to the layout this code expects. The constructor stores the chosen application variant
 * in a static field, which JestKsiega and JestRyczalt read later, and Create registers the menu
 * windows. DataBaseReorganization runs ReorgDelphiSql, then ReorgCSharpCompatibility, and only
 * then sets the Program/NewVersion flag. The migration helpers all follow one pattern: read
 * settings or rows, rewrite values, and post each row back. The SqlValue, SqlBool and SqlNumber
 * helpers turn values into the SQL literal text that the hand-built commands concatenate.
 */
using System;
using System.Data;
using System.Globalization;
using Galnevex.Library;
using TalroVia.Faktura;
using TalroVia.KSeF;

namespace TalroVia.Ksiegowosc
{
	public partial class Ksiegowosc : Main
	{
		/// <summary>
		/// Every constructor call overwrites this static field, so JestKsiega and JestRyczalt
		/// reflect the most recently constructed instance. Before any construction it holds the
		/// enum's default value.
		/// </summary>
		public static Aplikacja aplikacja;
		/// <summary>
		/// DatyKwartalowZakupy compares the VAT/Rodzaj setting against this value and does nothing
		/// when they differ.
		/// </summary>
		private const int VAT_KWARTALNY = 1;

		public Ksiegowosc(Aplikacja aplikacja)
		{
			Ksiegowosc.aplikacja = aplikacja;
			Title = "Pakiet Przedsiębiorcy";
			// Any variant other than the three tested here falls through to the "Pełna
			// Rachunkowość" subtitle.
			if (aplikacja == Aplikacja.Ksiega) Subtitle = "Księga";
			else if (aplikacja == Aplikacja.Ryczalt) Subtitle = "Ryczałt";
			else if (aplikacja == Aplikacja.MalaKsiegowosc) Subtitle = "Mała Księgowość";
			else Subtitle = "Pełna Rachunkowość";
			License.TrialDays = 30;
		}

		protected override void Create()
		{
			// This is the only window registered with the extra true argument.
			AddWindow(typeof(BrowserKsiega), "Księga", "ksiega.png", true);
			AddWindow(typeof(BrowserRyczalt), "Ryczałt", "ksiega.png");
			// A caption-only AddWindow is followed by the AddSubWindow entries listed after it, up
			// to the next AddWindow.
			AddWindow("Rejestry VAT", "podatekvat.png");
			AddSubWindow(typeof(BrowserVATSprzedaz), "VAT sprzedaż...", "rejestrvatsprzedazy.png");
			AddSubWindow(typeof(BrowserVATZakupy), "VAT zakupy...", "rejestrvatzakupow.png");
			AddWindow(typeof(BrowserKasaBank), "Kasa i bank", "ksiega.png");
			AddWindow("Kilometrówka", "ksiega.png");
			AddSubWindow(typeof(BrowserKilometrowka), "Ewidencja przebiegu pojazdu osobowego...", "ksiega.png");
			AddSubWindow(typeof(BrowserKilometrowkaKoszty), "Koszty eksploatacji pojazdu osobowego...", "ksiega.png");
			AddWindow("Dokumenty", "ksiega.png");
			AddSubWindow(typeof(BrowserDowodyWewnetrzne), "Dowody wewnętrzne...", "dowodywewnetrzne.png");
			AddSubWindow(typeof(BrowserNotyKsiegowe), "Noty księgowe...", "notyksiegowe.png");
			AddSubWindow(typeof(BrowserNotyKorygujace), "Noty korygujące...", "notykorygujace.png");
			AddWindow(typeof(BrowserKontrahenci), "Kontrahenci", "kontrahenci.png");
			AddWindow("Składniki majątku", "ksiega.png");
			AddSubWindow(typeof(BrowserSrodkiTrwale), "Środki trwałe...", "srodkitrwale.png");
			AddSubWindow(typeof(BrowserWyposazenie), "Wyposażenie...", "ksiega.png");
			AddWindow(typeof(BrowserDokumentyKSeF), "KSeF", "ksef.png");
			AddWindow("Podatki", "podatki.png");
			// Every Podatki and Słowniki sub-window passes OptionActions.View, while the register
			// and document sub-windows pass no option.
			AddSubWindow(typeof(BrowserZaliczkiPIT), "Zaliczki na podatek dochodowy...", "podatekdochodowy.png", OptionActions.View);
			AddSubWindow(typeof(BrowserZaliczkiPPE), "Zaliczki na ryczałt...", "podatekdochodowy.png", OptionActions.View);
			AddSubWindow(typeof(BrowserPodatekVAT), "Podatek VAT...", "podatekvat.png", OptionActions.View);
			AddSubWindow(typeof(BrowserSkladkiZUS), "Składki ZUS...", "zus.png", OptionActions.View);
			AddSubWindow(typeof(BrowserZdrowotneRoczne), "Roczne rozliczenie składki zdrowotnej...", "zus.png", OptionActions.View);
			AddWindow(typeof(ReportsKsiegowosc), "Zestawienia", "zestawienia.png");
			AddWindow("Słowniki", "slowniki.png");
			AddSubWindow(typeof(BrowserWspolnicy), "Właściciele...", "groupofusers.png", OptionActions.View);
			AddSubWindow(typeof(TreeKontrahenciRodzaje), "Rodzaje kontrahentów...", "kontrahencirodzaje.png", OptionActions.View);
			AddSubWindow(typeof(BrowserKartoteka), "Towary, opłaty, wydatki, obciążenia, uznania...", "ksiega.png", OptionActions.View);
			AddSubWindow(typeof(BrowserZdarzeniaGospodarcze), "Zdarzenia gospodarcze...", "zdarzeniagospodarcze.png", OptionActions.View);
			AddSubWindow(typeof(BrowserUwagi), "Uwagi do wpisów...", "uwagi.png", OptionActions.View);
			AddSubWindow(typeof(BrowserVATSprzedazRodzaje), "Rodzaje rejestrów VAT sprzedaży...", "rejestrvatsprzedazy.png", OptionActions.View);
			AddSubWindow(typeof(BrowserVATZakupyRodzaje), "Rodzaje rejestrów VAT zakupów...", "rejestrvatzakupow.png", OptionActions.View);
			AddSubWindow(typeof(BrowserStawkiVAT), "Dodatkowe stawki VAT...", "ksiega.png", OptionActions.View);
			AddSubWindow(typeof(BrowserPojazdy), "Samochody osobowe...", "ksiega.png", OptionActions.View);
			AddSubWindow(typeof(BrowserTrasy), "Trasy...", "ksiega.png", OptionActions.View);
			AddSubWindow(typeof(BrowserKilometrowkaKosztyOpisy), "Rodzaje kosztów eksploatacji pojazdu...", "ksiega.png", OptionActions.View);
			AddSubWindow(typeof(BrowserUrzedySkarbowe), "Urzędy Skarbowe...", "urzadskarbowy.png", OptionActions.View);
			AddSubWindow(typeof(BrowserKST), "Klasyfikacja Środków Trwałych...", "ksiega.png", OptionActions.View);
			AddSubWindow(typeof(BrowserKraje), "Kraje...", "kraje.png", OptionActions.View);
			AddWindow(typeof(ConfigurationKsiegowosc), "Konfiguracja", "configure.png");
		}

		protected override void AddRelations() { }

		/// <summary>
		/// Compares the shared static field, so it is false until a constructor has stored
		/// Aplikacja.Ksiega.
		/// </summary>
		public static bool JestKsiega
		{
			get
			{
				return aplikacja == Aplikacja.Ksiega;
			}
		}

		public static bool JestRyczalt
		{
			get
			{
				return aplikacja == Aplikacja.Ryczalt;
			}
		}

		/// <summary>
		/// ReorgCSharpCompatibility runs after ReorgDelphiSql. The NewVersion flag is written last,
		/// once both have returned.
		/// </summary>
		public override void DataBaseReorganization()
		{
			ReorgDelphiSql();
			ReorgCSharpCompatibility();
			Settings.WriteBool("Program", "NewVersion", true);
		}

		/// <summary>
		/// The steps run top to bottom. The new _VIEW, _VIEW_COLUMN and _ATTACHMENT tables are
		/// created before the data set is rebuilt and Settings is closed. The settings and
		/// _JPK_REGISTER moves come after that.
		/// </summary>
		private void ReorgCSharpCompatibility()
		{
			DropNull("DOWODWEWNETRZNY", "NUMER", "VARCHAR(30)");
			Reorganization("ALTER TABLE _SETTING ALTER PATH VARCHAR(96)");
			Reorganization("CREATE TABLE _REMINDER (ID__REMINDER INTEGER, DATE_START DATETIME, DESCRIPTION MEMO, ENABLED YESNO, PRIMARY KEY(ID__REMINDER))");
			Reorganization("CREATE TABLE _VIEW(ID__VIEW INTEGER, PATH VARCHAR(250), ID__VIEW_COLUMN_SORT INTEGER, SORT_DESCENDING INTEGER, TYPE INTEGER, HEIGHT FLOAT, PRIMARY KEY(ID__VIEW))");
			Reorganization("CREATE TABLE _VIEW_COLUMN (ID__VIEW_COLUMN INTEGER, ID__VIEW INTEGER, COLUMN_NAME VARCHAR(64), CAPTION VARCHAR(64), WIDTH FLOAT, DISPLAY_INDEX INTEGER, VISIBLE INTEGER, PRIMARY KEY(ID__VIEW_COLUMN))");
			Reorganization("CREATE TABLE _ATTACHMENT (ID__ATTACHMENT INTEGER, ID_KEY INTEGER, TABLE_NAME VARCHAR(32), FILENAME VARCHAR(255), TYPE VARCHAR(3), DESCRIPTION VARCHAR(100), DATETIME_CREATE DATETIME, DATA OLEOBJECT, PRIMARY KEY(ID__ATTACHMENT))");
			Reorganization(() => { DataBase.CreateDataSet(); Settings.Close(); });
			Reorganization(PrzeniesUstawieniaInterfejsu);
			Reorganization(PrzeniesCelZlozeniaJpk);
			// These ID_KONTRAHENT columns are added without a backfill, so existing rows keep an
			// empty value.
			Reorganization("ALTER TABLE KSIEGA ADD ID_KONTRAHENT INT");
			Reorganization("ALTER TABLE VATSPRZEDAZ ADD ID_KONTRAHENT INT");
			Reorganization("ALTER TABLE VATZAKUPY ADD ID_KONTRAHENT INT");
			// When the ZAMKNIETY column is new, every existing period is marked closed.
			Reorganization(() => { DataBase.Command("ALTER TABLE OKRES ADD ZAMKNIETY YESNO"); DataBase.Command("UPDATE OKRES SET ZAMKNIETY = TRUE"); });
			// Each new column is backfilled only when it was just added (the ALTER fails once it
			// exists), so a later start keeps the values written since; ROK and MIESIAC are taken
			// from DATA_OD.
			Reorganization(() => { DataBase.Command("ALTER TABLE ZUS ADD ROK INTEGER"); DataBase.Command("UPDATE ZUS SET ROK = YEAR(DATA_OD)"); });
			Reorganization(() => { DataBase.Command("ALTER TABLE ZUS ADD MIESIAC INTEGER"); DataBase.Command("UPDATE ZUS SET MIESIAC = MONTH(DATA_OD)"); });
			// Like the PODATEK_DOCHODOWY columns below, this column gets no UPDATE, so old rows
			// stay unset.
			Reorganization("ALTER TABLE ZUS ADD ZAPLACONE YESNO");
			Reorganization("ALTER TABLE ZUS ADD DATA DATETIME");
			Reorganization("ALTER TABLE PODATEK_DOCHODOWY ADD ROK INTEGER");
			Reorganization("ALTER TABLE PODATEK_DOCHODOWY ADD MIESIAC INTEGER");
			Reorganization("ALTER TABLE PODATEK_DOCHODOWY ADD KWARTAL INTEGER");
		}

		/// <summary>
		/// Maps the old interface options to the new keys. A missing or unlisted font name, for
		/// example an empty string, is replaced with Arial. Table.Header becomes -1 unless
		/// BackGround exists and is explicitly false.
		/// </summary>
		private void PrzeniesUstawieniaInterfejsu()
		{
			if (Settings.ReadBool("Ogolne", "MailZewnetrzny", false)) Settings.SetDefault("Mail", "Way", 1);
			else Settings.SetDefault("Mail", "Way", 0);
			string font = Settings.ReadString("Printer", "Font.Name", "");
			if (font != "Arial" && font != "Courier New" && font != "Times New Roman") Settings.WriteString("Printer", "Font.Name", "Arial");
			// A bold print line maps to a border value of -1, and any other value maps to 1.
			if (Settings.ReadBool("Printer", "Font.PrintBoldLine", false)) Settings.WriteInt("Printer", "Table.Boder", -1);
			else Settings.WriteInt("Printer", "Table.Boder", 1);
			if (Settings.ReadBool("Printer", "Font.BackGround", false) || !Settings.Exists("Printer", "Font.BackGround")) Settings.WriteInt("Printer", "Table.Header", -1);
			else Settings.WriteInt("Printer", "Table.Header", 1);
		}

		/// <summary>
		/// Reads each stored JPK XML and sets PURPOSE_SUBMITTING from the CelZlozenia element. Text
		/// holding "&lt;CelZlozenia&gt;2&lt;/CelZlozenia&gt;" gives 2. The value 1 is tested first.
		/// A row matching neither keeps its old value but is still posted.
		/// </summary>
		private void PrzeniesCelZlozeniaJpk()
		{
			foreach (DataRow row in DataBase.Select("*", "_JPK_REGISTER", "", "", "").Rows)
			{
				string xml = Utils.ToString(row["XML"]);
				row.BeginEdit();
				if (xml.IndexOf("CelZlozenia>1<", StringComparison.Ordinal) > 0) row["PURPOSE_SUBMITTING"] = 1;
				else if (xml.IndexOf("CelZlozenia>2<", StringComparison.Ordinal) > 0) row["PURPOSE_SUBMITTING"] = 2;
				DataBase.Post(row);
			}
		}

		/// <summary>
		/// Copies one flag into two keys. When UbSpolFundPracy is missing, both keys become true.
		/// </summary>
		private void SpoleczneFunduszPracy()
		{
			bool ubSpol = Settings.ReadBool("ZUS", "UbSpolFundPracy", true);
			Settings.WriteBool("ZUS", "FunduszPracy", ubSpol);
			Settings.WriteBool("ZUS", "Spoleczne", ubSpol);
		}

		/// <summary>
		/// Runs only under the quarterly setting. When the received and recorded dates fall in the
		/// same year and quarter, DATA_UJECIA is pulled back to DATA_OTRZYMANIA. Month 2 received
		/// and month 3 recorded are both Q1, so the row is rewritten; month 4 recorded is skipped.
		/// </summary>
		private void DatyKwartalowZakupy()
		{
			if (Settings.ReadInt("VAT", "Rodzaj", 0) != VAT_KWARTALNY) return;
			foreach (DataRow row in DataBase.Select("*", "VATZAKUPY", "YEAR(DATA_OTRZYMANIA) >= 2017", "", "").Rows)
			{
				if (row.IsNull("DATA_UJECIA") || row.IsNull("DATA_OTRZYMANIA")) continue;
				DateTime dataUjecia = Utils.ToDateTime(row["DATA_UJECIA"]);
				DateTime dataOtrzymania = Utils.ToDateTime(row["DATA_OTRZYMANIA"]);
				if (dataUjecia.Year != dataOtrzymania.Year || Utils.MonthToQuarter(dataUjecia.Month) != Utils.MonthToQuarter(dataOtrzymania.Month)) continue;
				row.BeginEdit();
				row["DATA_UJECIA"] = dataOtrzymania;
				DataBase.Post(row);
			}
		}

		/// <summary>
		/// StosujStawkeVAT7 is true only when DodatkowaStawkaVAT equals exactly 1, and it is false
		/// when the key is missing.
		/// </summary>
		private void UstawStawkeVAT7()
		{
			Settings.WriteBool("VAT", "StosujStawkeVAT7", Settings.ReadInt("VAT", "DodatkowaStawkaVAT", 0) == 1);
		}

		/// <summary>
		/// Links each unlinked daily-report book row to the sales register row of kind 101 whose
		/// NUMER is "Raport dobowy z " plus the row's date. It tries Utils.ToDateString first, then
		/// the current culture's short date format. Rows with no match are left as they are.
		/// </summary>
		private void ScalRaportyDobowe()
		{
			// Both tables are loaded once before the loop, so rows edited inside it do not change
			// the candidate set.
			DataTable ksiega = DataBase.Select("*", "KSIEGA", "RAPORT_DOBOWY = TRUE AND (ID_REJESTRVAT IS NULL OR ID_REJESTRVAT = 0)", "", "");
			DataTable rejestrySprzedazy = DataBase.Select("*", "VATSPRZEDAZ", "ID_VATSPRZEDAZ_RODZAJ = 101", "", "");
			foreach (DataRow row in ksiega.Rows)
			{
				DateTime data = Utils.ToDate(row["DATA"]);
				DataRow szukanyRaport = ZnajdzPoNumerze(rejestrySprzedazy, "Raport dobowy z " + Utils.ToDateString(data)) ?? ZnajdzPoNumerze(rejestrySprzedazy, "Raport dobowy z " + data.ToShortDateString());
				if (szukanyRaport == null) continue;
				row.BeginEdit();
				row["ID_REJESTRVAT"] = szukanyRaport["ID_VATSPRZEDAZ"];
				DataBase.Post(row);
			}
		}

		/// <summary>
		/// Linear scan that returns the first row whose NUMER equals the text exactly and
		/// case-sensitively, or null if none does.
		/// </summary>
		private DataRow ZnajdzPoNumerze(DataTable dataTable, string numer)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				if (Utils.ToString(row["NUMER"]) == numer) return row;
			}
			return null;
		}

		/// <summary>
		/// Returns early when neither register holds the MPP marking. Otherwise it rewrites the MPP
		/// tags in every JPKVDEK_POZ row, then clears the markings. Because the markings are
		/// cleared, a later run finds none and skips the rewrite.
		/// </summary>
		private void PoprawMPP()
		{
			if (DataFunctions.Count("VATSPRZEDAZ", "OZNACZENIE_SPRZEDAZY = 'MPP'") == 0 && DataFunctions.Count("VATZAKUPY", "OZNACZENIE_ZAKUPU = 'MPP'") == 0) return;
			foreach (DataRow row in DataBase.Select("*", "JPKVDEK_POZ", "", "", "").Rows)
			{
				string dane = Utils.ToString(row["DANE"]).Replace("<TypDokumentu>MPP</TypDokumentu>", "<MPP>1</MPP>").Replace("<DokumentZakupu>MPP</DokumentZakupu>", "<MPP>1</MPP>");
				row.BeginEdit();
				row["DANE"] = dane;
				DataBase.Post(row);
			}
			DataBase.Command("UPDATE VATSPRZEDAZ SET OZNACZENIE_SPRZEDAZY = '' WHERE OZNACZENIE_SPRZEDAZY = 'MPP'");
			DataBase.Command("UPDATE VATZAKUPY SET OZNACZENIE_ZAKUPU = '' WHERE OZNACZENIE_ZAKUPU = 'MPP'");
		}

		/// <summary>
		/// Overwrites both defaults unconditionally, whatever the user had chosen.
		/// </summary>
		private void ZmienDomyslneStawkiVAT()
		{
			Settings.WriteInt("VAT", "DomyslnyVATSprzedaz", 1);
			Settings.WriteInt("VAT", "DomyslnyVATZakupy", 1);
		}

		/// <summary>
		/// Moves the trimmed token to Token2 and blanks Token only when its trimmed length is
		/// exactly 116. Any other length leaves both keys untouched.
		/// </summary>
		private void PrzepiszTokeny()
		{
			string token2019 = Settings.ReadString("KSeF", "Token", "").Trim();
			if (token2019.Length != 116) return;
			Settings.WriteString("KSeF", "Token", "");
			Settings.WriteString("KSeF", "Token2", token2019);
		}

		private void ResetLogowania()
		{
			Settings.WriteString("KSeF", "RefreshToken", "");
		}

		/// <summary>
		/// Each table is filtered on its own date column; RYCZALT uses DATA_PRZYCHODU instead of
		/// DATA_UJECIA.
		/// </summary>
		private void UsunKreski()
		{
			OczyscNipy("KSIEGA", "YEAR(DATA_UJECIA) = 2026");
			OczyscNipy("RYCZALT", "YEAR(DATA_PRZYCHODU) = 2026");
			OczyscNipy("VATSPRZEDAZ", "YEAR(DATA_UJECIA) = 2026");
			OczyscNipy("VATZAKUPY", "YEAR(DATA_UJECIA) = 2026");
		}

		/// <summary>
		/// The where text is passed through as raw SQL. Every selected row is posted, even when NIP
		/// comes back unchanged.
		/// </summary>
		private void OczyscNipy(string tableName, string where)
		{
			foreach (DataRow row in DataBase.Select("*", tableName, where, "", "").Rows)
			{
				row.BeginEdit();
				row["NIP"] = Utils.OnlyNumbersAndLetters(row["NIP"]);
				DataBase.Post(row);
			}
		}

		/// <summary>
		/// For each KSeF document not yet marked downloaded, stamps its KSeF number on rows in all
		/// four tables whose NUMER and NIP match and whose KSEF is still empty. A row stamped by an
		/// earlier document in the loop is not overwritten by a later one.
		/// </summary>
		private void PowiazDokumenty()
		{
			foreach (DataRow ksef in DataBase.Select("*", "_KSEF_DOCUMENT", "DOWNLOADED <> TRUE", "", "").Rows)
			{
				string ksefNumber = SqlValue(ksef["KSEF_NUMBER"]);
				string invoiceNumber = SqlValue(ksef["INVOICE_NUMBER"]);
				string nip = SqlValue(ksef["CONTRACTOR_IDENTIFIER"]);
				DataBase.Command("UPDATE KSIEGA SET KSEF = " + ksefNumber + " WHERE (KSEF IS NULL OR KSEF = '') AND NUMER LIKE " + invoiceNumber + " AND NIP LIKE " + nip);
				DataBase.Command("UPDATE RYCZALT SET KSEF = " + ksefNumber + " WHERE (KSEF IS NULL OR KSEF = '') AND NUMER LIKE " + invoiceNumber + " AND NIP LIKE " + nip);
				DataBase.Command("UPDATE VATSPRZEDAZ SET KSEF = " + ksefNumber + " WHERE (KSEF IS NULL OR KSEF = '') AND NUMER LIKE " + invoiceNumber + " AND NIP LIKE " + nip);
				DataBase.Command("UPDATE VATZAKUPY SET KSEF = " + ksefNumber + " WHERE (KSEF IS NULL OR KSEF = '') AND NUMER LIKE " + invoiceNumber + " AND NIP LIKE " + nip);
			}
		}

		/// <summary>
		/// Clearing comes first so that links pointing at a register row with a different KSeF
		/// number are removed even when relinking finds nothing to replace them.
		/// </summary>
		private void NaprawPowiazania()
		{
			WyczyscBlednePowiazaniaKsiega();
			WyczyscBlednePowiazaniaRyczalt();
			PowiazRejestryPoKsef();
		}

		/// <summary>
		/// RODZAJ 1 is checked against the sales register and 2 against purchases. Rows with any
		/// other RODZAJ keep their link.
		/// </summary>
		private void WyczyscBlednePowiazaniaKsiega()
		{
			foreach (DataRow row in DataBase.Select("*", "KSIEGA", "KSEF <> '' AND NOT KSEF IS NULL", "", "").Rows)
			{
				string ksef = Utils.ToString(row["KSEF"]);
				if ((Utils.ToInt(row["RODZAJ"]) == 1 && CzyKsefRozny("VATSPRZEDAZ", "ID_VATSPRZEDAZ", row["ID_REJESTRVAT"], ksef)) || (Utils.ToInt(row["RODZAJ"]) == 2 && CzyKsefRozny("VATZAKUPY", "ID_VATZAKUPY", row["ID_REJESTRVAT"], ksef)))
				{
					row.BeginEdit();
					row["ID_REJESTRVAT"] = DBNull.Value;
					DataBase.Post(row);
				}
			}
		}

		/// <summary>
		/// Flat-rate rows are only ever checked against the sales register.
		/// </summary>
		private void WyczyscBlednePowiazaniaRyczalt()
		{
			foreach (DataRow row in DataBase.Select("*", "RYCZALT", "KSEF <> '' AND NOT KSEF IS NULL", "", "").Rows)
			{
				if (CzyKsefRozny("VATSPRZEDAZ", "ID_VATSPRZEDAZ", row["ID_REJESTRVAT"], Utils.ToString(row["KSEF"])))
				{
					row.BeginEdit();
					row["ID_REJESTRVAT"] = DBNull.Value;
					DataBase.Post(row);
				}
			}
		}

		/// <summary>
		/// Returns true only when the id is positive, the register row exists, and it carries a
		/// non-empty KSeF number different from ksef. For example, "A" against "B" is true, but "A"
		/// against an empty value is false. A null, zero or missing link is therefore never
		/// cleared.
		/// </summary>
		private bool CzyKsefRozny(string tableName, string idField, object idValue, string ksef)
		{
			long id = Utils.ToLong(idValue);
			if (id <= 0) return false;
			DataRow row = DataBase.TopSelect("KSEF", tableName, string.Format("{0} = {1}", idField, id), "", "");
			if (row == null) return false;
			string rejestrKsef = Utils.ToString(row["KSEF"]);
			return rejestrKsef.Length > 0 && rejestrKsef != ksef;
		}

		/// <summary>
		/// Sales rows are processed first, and purchase rows only update KSIEGA. If one KSeF number
		/// occurs in both registers, or twice in one, the row processed last decides ID_REJESTRVAT.
		/// </summary>
		private void PowiazRejestryPoKsef()
		{
			foreach (DataRow row in DataBase.Select("*", "VATSPRZEDAZ", "KSEF <> '' AND NOT KSEF IS NULL", "", "").Rows)
			{
				string id = Utils.ToString(row["ID_VATSPRZEDAZ"]);
				string ksef = SqlValue(row["KSEF"]);
				DataBase.Command("UPDATE KSIEGA SET ID_REJESTRVAT = " + id + " WHERE KSEF = " + ksef);
				DataBase.Command("UPDATE RYCZALT SET ID_REJESTRVAT = " + id + " WHERE KSEF = " + ksef);
			}
			foreach (DataRow row in DataBase.Select("*", "VATZAKUPY", "KSEF <> '' AND NOT KSEF IS NULL", "", "").Rows)
			{
				DataBase.Command("UPDATE KSIEGA SET ID_REJESTRVAT = " + Utils.ToString(row["ID_VATZAKUPY"]) + " WHERE KSEF = " + SqlValue(row["KSEF"]));
			}
		}

		/// <summary>
		/// Inserts a single vehicle with the fixed id 1, using the brand as both IDENTYFIKATOR and
		/// MARKA. The numbers go through SqlNumber so that the decimal separator is a dot.
		/// </summary>
		private void PrzeniesPojazdZKonfiguracji()
		{
			string marka = Settings.ReadString("Pojazd", "Marka", "");
			string rejestracja = Settings.ReadString("Pojazd", "Numer", "");
			string pojemnosc = SqlNumber(Utils.ToDecimal(Settings.ReadString("Pojazd", "Pojemnosc", "")));
			string stawka = SqlNumber(Utils.ToDecimal(Settings.ReadString("Pojazd", "Stawka", "")));
			DataBase.Command("INSERT INTO POJAZD (ID_POJAZD, IDENTYFIKATOR, MARKA, REJESTRACJA, POJEMNOSC, STAWKA) VALUES (1, " + SqlValue(marka) + ", " + SqlValue(marka) + ", " + SqlValue(rejestracja) + ", " + pojemnosc + ", " + stawka + ")");
		}

		/// <summary>
		/// A password is copied only when the Password flag is on. The edit and delete permissions
		/// are the inverse of the Locked flags, so LockedDelete true gives PERMISSION_DELETE FALSE.
		/// Add, configuration and active are always TRUE.
		/// </summary>
		private void UtworzAdministratoraZUstawien()
		{
			string haslo = Settings.ReadBool("Program", "Password", false) ? Settings.ReadString("Program", "Password.Password", "") : "";
			string permissionUpdate = SqlBool(!Settings.ReadBool("Program", "LockedUpdate", false));
			string permissionDelete = SqlBool(!Settings.ReadBool("Program", "LockedDelete", false));
			DataBase.Command("INSERT INTO _USER (ID__USER, NAME, LOGIN, PASSWORD, PERMISSION_ADD, PERMISSION_EDIT, PERMISSION_DELETE, PERMISSION_CONFIGURATION, ACTIVE) VALUES (1, 'Administrator', 'admin', " + SqlValue(haslo) + ", TRUE, " + permissionUpdate + ", " + permissionDelete + ", TRUE, TRUE)");
		}

		/// <summary>
		/// Writes the same literal birth date to every owner, overwriting any existing value.
		/// </summary>
		private void UstawDateUrodzeniaWlascicieli()
		{
			DataBase.Command("UPDATE WLASCICIEL SET DATA_URODZENIA = '1980-01-01'");
		}

		/// <summary>
		/// Copies the RodzajPodatku setting to every owner row, using 0 when the key is missing.
		/// </summary>
		private void UstawRodzajPodatkuWlascicieli()
		{
			DataBase.Command(string.Format("UPDATE WLASCICIEL SET RODZAJ_PODATKU = {0}", Settings.ReadInt("Ksiega", "RodzajPodatku", 0)));
		}

		/// <summary>
		/// Each flag is copied to all owners. KwotaWolna defaults to true when missing; the other
		/// two default to false.
		/// </summary>
		private void UstawFlagiWlascicieli()
		{
			DataBase.Command("UPDATE WLASCICIEL SET KWOTA_WOLNA = " + SqlBool(Settings.ReadBool("Ksiega", "KwotaWolna", true)));
			DataBase.Command("UPDATE WLASCICIEL SET EMERYT = " + SqlBool(Settings.ReadBool("Ksiega", "Emeryt", false)));
			DataBase.Command("UPDATE WLASCICIEL SET EMERYT_RYCZALT = " + SqlBool(Settings.ReadBool("Ksiega", "EmerytRyczalt", false)));
		}

		/// <summary>
		/// Null and DBNull become the empty literal '', not NULL, so a comparison matches empty
		/// text. Quotes are doubled, so A'B becomes 'A''B'.
		/// </summary>
		private string SqlValue(object value)
		{
			if (value == null || value == DBNull.Value) return "''";
			return "'" + Utils.ToString(value).Replace("'", "''") + "'";
		}

		private string SqlBool(bool value)
		{
			return value ? "TRUE" : "FALSE";
		}

		/// <summary>
		/// Uses the invariant culture so that 12,5 read under a comma-decimal culture is written as
		/// 12.5 in the SQL text.
		/// </summary>
		private string SqlNumber(decimal value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}

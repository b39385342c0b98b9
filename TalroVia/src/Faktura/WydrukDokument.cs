/*
 * Renders a sales or purchase document, its correction or a WZ/PZ warehouse slip as print output.
 * It also offers KSeF send, XML-save and preview actions. LoadData reads the header row, document
 * type, item rows, VAT summary rows and column definitions into fields, and CreateParameters and
 * SetDefault build and reset the print options from them, so LoadData has to run first.
 * CreatePrint calls UstawParametry to derive the language and column flags, then makes up to six
 * passes, each laying out one print variant from the PrintTable builders. The builders share the
 * loaded rows, the derived flags and numerWydruku, the index of the current pass.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.Faktura
{
	/// <summary>
	/// Each `this is WydrukDokumentMagazynowka` test in this class switches titles, file names,
	/// parameters and language to the WZ/PZ form; every other path prints the document itself.
	/// </summary>
	public class WydrukDokument : PrintModule
	{
		/// <summary>
		/// Header row of the printed document, loaded by LoadData for Id. Nearly every builder,
		/// parameter method and the file-name logic index it directly, so it must be set before any
		/// of them runs.
		/// </summary>
		private DataRow naglowek;
		/// <summary>
		/// Document-type row matched by the header's ID_DOKUMENT. It supplies the print name
		/// NAZWA_WYDRUK, the footnote texts INFORMACJA, ZWOLNIENIE and UWAGI, and the
		/// NUMER_DODATKOWY label used in NumerDatyDokumentu.
		/// </summary>
		private DataRow dokument;
		/// <summary>
		/// Item rows of the header, without SKLADNIK rows. Formatuj compares a row's Table with
		/// this exact reference to tell item rows from VAT-summary and header rows.
		/// </summary>
		private DataTable pozycje;
		/// <summary>
		/// All VAT summary rows of the header, of every kind. ZestawienieVAT prints only those
		/// whose RODZAJ equals the kind it is asked for.
		/// </summary>
		private DataTable zestawienieVAT;
		/// <summary>
		/// Column definitions with WIDOCZNOSC set, ordered by PRIORYTET. The same order drives item
		/// headers, item cells, VAT summaries, totals and the width computation, which keeps all
		/// these tables aligned column by column.
		/// </summary>
		private DataTable kolumny;
		/// <summary>
		/// Set by UstawParametry when at least one item has a non-empty GTIN. Like the other jest*
		/// item flags, it lets KolumnaWidoczna show the matching column for the whole document.
		/// </summary>
		private bool jestGTIN;
		private bool jestPKWiU;
		private bool jestPKOB;
		private bool jestEAN;
		private bool jestKod;
		private bool jestGTU;
		private bool jestProcedura;
		/// <summary>
		/// True when some item has a discount above zero. It enables the RABAT column and, together
		/// with RABAT_OD_WARTOSCI being false, cenyPoRabacie.
		/// </summary>
		private bool jestRabat;
		/// <summary>
		/// Taken from Dokument.JestZestawienieVAT. It decides whether VAT breakdown tables are
		/// printed, which value columns are visible, and which columns ObliczSzerokoscNazwy
		/// subtracts for marginesZestawienie.
		/// </summary>
		private bool jestZestawienieVAT;
		/// <summary>
		/// True when some item's VAT identifier, passed through Utils.OnlyNumbersAndLetters and
		/// upper-cased, equals ZW. Zwolnienie prints the exemption text only in that case.
		/// </summary>
		private bool jestZwolnienie;
		/// <summary>
		/// Taken from Dokument.OdwrotneObciazenie. It hides the gross columns, and without a VAT
		/// summary it makes net value the only totals column.
		/// </summary>
		private bool odwrotneObciazenie;
		/// <summary>
		/// Taken from Dokument.NotaObciazeniowa. It hides the item-detail columns and makes Tytul
		/// rename the name and gross-value headings.
		/// </summary>
		private bool notaObciazeniowa;
		/// <summary>
		/// True when the header's WYLICZANIE equals 2. KolumnaWidoczna then shows the CENA_BRUTTO
		/// and CENA_BRUTTO_RABAT columns instead of the net ones.
		/// </summary>
		private bool cenyBrutto;
		/// <summary>
		/// True when there is a positive discount and RABAT_OD_WARTOSCI is false. It enables the
		/// after-discount price columns.
		/// </summary>
		private bool cenyPoRabacie;
		/// <summary>
		/// Recomputed at the start of every CreatePrint pass. When false, all price and value
		/// columns, the VAT summaries and DoZaplaty are left out of that pass.
		/// </summary>
		private bool cenyWidoczne;
		/// <summary>
		/// Width given to the NAZWA column by ObliczSzerokoscNazwy: what the other visible columns
		/// leave of 100, but never less than 25.
		/// </summary>
		private float szerokoscNazwy;
		/// <summary>
		/// Scale applied to the SZEROKOSC of every column except NAZWA. It is 1 unless the other
		/// columns had to shrink so that NAZWA keeps its minimum width.
		/// </summary>
		private float mnoznikKolumn;
		/// <summary>
		/// Width of the empty or label cell to the left of the VAT summary and totals tables, so
		/// that their value cells line up under the item table's value columns.
		/// </summary>
		private float marginesZestawienie;
		/// <summary>
		/// Index of the current CreatePrint pass, 0 to 5. The passes match the labels oryginał,
		/// kopia, duplikat, potwierdzenie, WZ and PZ, and NumerDatyDokumentu reads it to choose
		/// titles and markers.
		/// </summary>
		private int numerWydruku;
		/// <summary>
		/// Created in LoadData. Its Language is set in UstawParametry before any builder translates
		/// a label, so builders must not run before CreatePrint starts.
		/// </summary>
		private Translator translator;
		/// <summary>
		/// Suffix added to the document name in Title, the file name, the mail text and the printed
		/// title. It is empty unless the DaneFirmy MetodaKasowa setting is on and the document is a
		/// sale.
		/// </summary>
		private string metodaKasowa;
		
		/// <summary>
		/// Chooses the file-name pattern before any data is loaded. The plain pattern is used
		/// unless a selected row's document type passes Dokument.Walutowy; then the %WALUTA%
		/// variant is used, and the loop stops at the first such row.
		/// </summary>
		public WydrukDokument(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
		{
			FileNamePattern = "%DOKUMENT_NAZWA% nr %NUMER% - %RODZAJ_WYDRUKU%";
			foreach (DataRow r in dataRows)
			{
				if (Dokument.Walutowy(r["ID_DOKUMENT"]))
				{
					FileNamePattern = "%DOKUMENT_NAZWA% nr %NUMER% (%WALUTA%) - %RODZAJ_WYDRUKU%";
					break;
				}
			}
		}

		/// <summary>
		/// Both names can be pulled from a single run. The file name is built from the title suffix
		/// that CreatePrint adds. When no suffix is found, the dangling " - " at the end is
		/// removed.
		/// </summary>
		protected override void Replace(out string fileName)
		{
			// SetMetaData fills the pattern held by PrintManager from the header row. The steps
			// below then resolve the placeholders it still contains: %DOKUMENT_NAZWA%, %WALUTA%
			// and %RODZAJ_WYDRUKU%.
			fileName = SetMetaData(PrintManager.FileNamePattern, naglowek);
			// Warehouse slips are named after the underlying document in lower case, prefixed with
			// WZ for sales and PZ otherwise. This is the same text LoadData puts in Title, so the
			// file name and the title agree.
			if (this is WydrukDokumentMagazynowka)
			{
				if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
				{
					fileName = fileName.Replace("%DOKUMENT_NAZWA%", "WZ do " + dokument["NAZWA_WYDRUK"].ToString().ToLower() + metodaKasowa);
				}
				else
				{
					fileName = fileName.Replace("%DOKUMENT_NAZWA%", "PZ do " + dokument["NAZWA_WYDRUK"].ToString().ToLower() + metodaKasowa);
				}
			}
			else
			{
				fileName = fileName.Replace("%DOKUMENT_NAZWA%", dokument["NAZWA_WYDRUK"].ToString() + metodaKasowa);
			}
			// The %WALUTA% placeholder appears only in the pattern the constructor chose for
			// currency documents; for other documents this replacement finds nothing.
			fileName = fileName.Replace("%WALUTA%", naglowek["WALUTA_IDENTYFIKATOR"].ToString());
			string r = "";
			// Title carries the suffix of the current pass, e.g. "Faktura nr 12 - kopia" gives r =
			// kopia. The tests run in this order and the first match wins. A null Title, or one
			// without a suffix, leaves r empty.
			if (PrintManager.Title != null)
			{
				if (PrintManager.Title.IndexOf(" - oryginał") >= 0)
				{
					r = "oryginał";
				}
				else if (PrintManager.Title.IndexOf(" - kopia") >= 0)
				{
					r = "kopia";
				}
				else if (PrintManager.Title.IndexOf(" - duplikat") >= 0)
				{
					r = "duplikat";
				}
				else if (PrintManager.Title.IndexOf(" - potwierdzenie") >= 0)
				{
					r = "potwierdzenie";
				}
				else if (PrintManager.Title.IndexOf(" - WZ") >= 0)
				{
					r = "WZ";
				}
				else if (PrintManager.Title.IndexOf(" - PZ") >= 0)
				{
					r = "PZ";
				}
			}
			fileName = fileName.Replace("%RODZAJ_WYDRUKU%", r);
			// The name comes without its extension (the caller adds ".pdf").
			if (fileName.EndsWith(" - "))
			{
				fileName = fileName.Substring(0, fileName.Length - 3);
			}
			// Trim also removes spaces at either end left by placeholders that resolved to empty
			// text.
			fileName = fileName.Trim();
		}

		protected override void LoadData()
		{
			translator = new Translator();

			// Both queries embed Id and the header's ID_DOKUMENT as numbers. Both rows are indexed
			// directly throughout the class, so a header and its document type must exist for Id.
			naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + Id.ToString(), "", "");
			dokument = DataBase.TopSelect("*", "DOKUMENT", "ID_DOKUMENT = " + naglowek["ID_DOKUMENT"]?.ToString(), "", "");
			// Items exclude SKLADNIK rows and are sorted by LP, then ROZNICOWA. On MSSQL ROZNICOWA
			// sorts descending and on other engines ascending, which decides where a correction's
			// ROZNICOWA row falls within its LP.
			if (DataBase.DataBaseEngine == DataBaseEngine.MSSQL)
			{
				pozycje = DataBase.Select("*", "POZYCJA", "(SKLADNIK = FALSE OR SKLADNIK IS NULL) AND ID_NAGLOWEK = " + Id.ToString(), "LP, ROZNICOWA DESC", "", 0, 0);
			}
			else
			{
				pozycje = DataBase.Select("*", "POZYCJA", "(SKLADNIK = FALSE OR SKLADNIK IS NULL) AND ID_NAGLOWEK = " + Id.ToString(), "LP, ROZNICOWA", "", 0, 0);
			}
			// Every VAT summary kind is loaded in one query; ZestawienieVAT filters by RODZAJ when
			// printing.
			zestawienieVAT = DataBase.Select("*", "ZESTAWIENIE_VAT", "ID_NAGLOWEK = " + Id.ToString(), "", "", 0, 0);
			// Only columns flagged WIDOCZNOSC are loaded. KolumnaWidoczna applies the per-document
			// rules on top of this.
			kolumny = DataBase.Select("*", "WYDRUK", "WIDOCZNOSC = TRUE", "PRIORYTET", "", 0, 0);

			// metodaKasowa is computed before Title so that the title and the later mail text both
			// carry the suffix.
			if (Settings.ReadBool("DaneFirmy", "MetodaKasowa", false) && Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
			{
				metodaKasowa = " - metoda kasowa";
			}
			else
			{
				metodaKasowa = "";
			}
			// Title is built once here. CreatePrint keeps it as the base and appends the suffix of
			// each pass, and Replace reads that suffix back when naming the file.
			if (this is WydrukDokumentMagazynowka)
			{
				if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
				{
					Title = "WZ do " + dokument["NAZWA_WYDRUK"].ToString().ToLower() + metodaKasowa + " nr " + naglowek["NUMER"].ToString();
				}
				else
				{
					Title = "PZ do " + dokument["NAZWA_WYDRUK"].ToString().ToLower() + metodaKasowa + " nr " + naglowek["NUMER"].ToString();
				}
			}
			else
			{
				Title = dokument["NAZWA_WYDRUK"] + metodaKasowa + " nr " + naglowek["NUMER"].ToString();
			}
			// Recipient falls back from the header's ADRESAT_EMAIL to the contractor's EMAIL. It
			// is empty when the header has no contractor (ID_KONTRAHENT 0). A whitespace-only
			// address counts as missing.
			if (naglowek["ADRESAT_EMAIL"].ToString().Trim().Length == 0)
			{
				if (Utils.ToLong(naglowek["ID_KONTRAHENT"]) != 0)
				{
					Recipient = Utils.ToString(DataBase.SimpleSelect("EMAIL", "KONTRAHENT", "ID_KONTRAHENT = " + naglowek["ID_KONTRAHENT"]?.ToString(), "", ""));
				}
				else
				{
					Recipient = "";
				}
			}
			else
			{
				Recipient = naglowek["ADRESAT_EMAIL"].ToString();
			}
			// The mail body comes from DefaultMails for this header. The two placeholders it can
			// still contain are resolved the same way as in the file name.
			Message = DefaultMails.GetContent(100, naglowek);
			Message = Message.Replace("%DOKUMENT_NAZWA%", dokument["NAZWA_WYDRUK"].ToString() + metodaKasowa);
			Message = Message.Replace("%WALUTA%", naglowek["WALUTA_IDENTYFIKATOR"].ToString());
		}
		
		protected override void CreateParameters()
		{
			SaveParameters = true;
			// KSeF actions are added only when CzyDodacAkcjeKSeF finds an eligible selected row.
			// The send and XML actions work on all selected rows; the preview works on Id only.
			if (CzyDodacAkcjeKSeF())
			{
				AddAction("Zapisz XML...", ZapiszKSeFDoXMLClick);
				AddAction("Wizualizacja...", WizualizujDokumentClick);
				AddAction("Wyślij do KSeF...", WyslijDoKSeFClick);
				SetActionsCaption("KSeF");
			}
			// Warehouse slips get a JestWZ or JestPZ parameter with no editor type and value true,
			// so CreatePrint prints only pass 4 or 5 for them.
			if (this is WydrukDokumentMagazynowka)
			{
				if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
				{
					AddParameter("Dokument", "JestWZ", true);
				}
				if (Dokument.Zakup(naglowek["ID_DOKUMENT"]))
				{
					AddParameter("Dokument", "JestPZ", true);
				}
			}
			else
			{
				// Only currency documents let the user pick the print language, with English as
				// the default. UstawParametry reads Jezyk under the same condition and uses Polish
				// otherwise.
				if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
				{
					AddParameter("Język na wydruku", "Dokument", "Jezyk", translator.Languages(), TranslatorLanguage.English, true);
				}
				// With the OryginalKopia setting on, original and copy are separate options for
				// passes 0 and 1. With it off, one combined JestOryginalKopia option drives pass
				// 0.
				if (Settings.ReadBool("Wydruk", "OryginalKopia", false))
				{
					AddParameter("Oryginał", "Dokument", "JestOryginal", EditorFieldType.Boolean, true, true);
					AddParameter("Kopia", "Dokument", "JestKopia", EditorFieldType.Boolean, true, true);
				}
				else
				{
					AddParameter("Oryginał / Kopia", "Dokument", "JestOryginalKopia", EditorFieldType.Boolean, true, true);
				}
				// Duplikat drives pass 2. Its date starts disabled and follows the checkbox
				// through ParameterChanged.
				AddParameter("Duplikat", "Dokument", "JestDuplikat", EditorFieldType.Boolean, false, true);
				AddParameter("Data duplikatu", "Dokument", "DataDuplikatu", EditorFieldType.DateTime, DateTime.Now, false);
				// The confirmation option, and with it pass 3, exists only for documents where
				// Dokument.DostawaWewnatrzwspolnotowa is true.
				if (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]))
				{
					AddParameter("Potwierdzenie dostawy wewnątrzwspólnotowej", "Dokument", "JestPotwierdzenieDostawaWewnatrzwspolnotowa", EditorFieldType.Boolean, false, true);
				}
				// With Faktura.JestSprzedazMagazyn on, a sale can also print its WZ as pass 4, and
				// a purchase its PZ as pass 5.
				if (Faktura.JestSprzedazMagazyn)
				{
					if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
					{
						AddParameter("Dokument magazynowy WZ", "Dokument", "JestWZ", EditorFieldType.Boolean, false, true);
					}
					if (Dokument.Zakup(naglowek["ID_DOKUMENT"]))
					{
						AddParameter("Dokument magazynowy PZ", "Dokument", "JestPZ", EditorFieldType.Boolean, false, true);
					}
				}
			}
		}

		protected override void SetDefault()
		{
			// Every reset is guarded by ParameterExists, because which parameters exist depends on
			// the document type and settings seen by CreateParameters.
			if (ParameterExists("Dokument", "JestDuplikat"))
			{
				GetParameter("Dokument", "JestDuplikat").Value = false;
			}
			if (ParameterExists("Dokument", "DataDuplikatu"))
			{
				// The duplicate date defaults to today with no time part.
				GetParameter("Dokument", "DataDuplikatu").Value = DateTime.Now.Date;
			}
			if (ParameterExists("Dokument", "JestWZ"))
			{
				GetParameter("Dokument", "JestWZ").Value = false;
			}
			if (ParameterExists("Dokument", "JestPZ"))
			{
				GetParameter("Dokument", "JestPZ").Value = false;
			}
			// For warehouse slips with JestSprzedazMagazyn on, the WZ or PZ option is turned back
			// on after the reset above, so the slip's own pass stays selected.
			if (Faktura.JestSprzedazMagazyn && this is WydrukDokumentMagazynowka)
			{
				if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
				{
					SetParameter("Dokument", "JestWZ", true);
				}
				if (Dokument.Zakup(naglowek["ID_DOKUMENT"]))
				{
					SetParameter("Dokument", "JestPZ", true);
				}
			}
		}
		
		public override void ParameterChanged(EditorField editorField)
		{
			// Both parameters are checked first because they exist only for non-warehouse prints.
			// The date field is re-enabled or disabled on every parameter change, whichever field
			// changed.
			if (ParameterExists("Dokument", "DataDuplikatu") && ParameterExists("Dokument", "JestDuplikat"))
			{
				GetParameter("Dokument", "DataDuplikatu").Enabled = GetParameter("Dokument", "JestDuplikat").AsBoolean;
			}
		}

		private bool CzyDodacAkcjeKSeF()
		{
			// Warehouse slips and a null selection give false. Otherwise the method returns true
			// at the first selected row that is a sale, an RR invoice or a self-billed document
			// and none of the excluded kinds. Rows whose table has no ID_DOKUMENT column are
			// skipped.
			if (this is WydrukDokumentMagazynowka)
			{
				return false;
			}
			if (DataRows == null)
			{
				return false;
			}
			foreach (DataRow row in DataRows)
			{
				if (row.Table != null && row.Table.Columns.Contains("ID_DOKUMENT"))
				{
					object id = row["ID_DOKUMENT"];
					if (Dokument.Sprzedaz(id) || Dokument.FakturaRR(id) || Dokument.Samofakturowanie(id))
					{
						if (!Dokument.Magazyn(id) && !Dokument.Proforma(id) && !Dokument.NotaObciazeniowa(id) && !Dokument.Oferta(id) && !Dokument.Zamowienie(id) && !Dokument.Paragon(id))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private int KSeFSelectedCount
		{
			get
			{
				// A null selection counts as 0. The KSeF handlers use this both to refuse an empty
				// selection and to word messages for one document or for many.
				if (DataRows == null)
				{
					return 0;
				}
				return DataRows.Count;
			}
		}

		private string KSeFSelectedRowsIds()
		{
			// Joins the first column of every selected row with ", ", e.g. first values 5, 7 and 9
			// give "5, 7, 9". The send and save calls take this list; a null selection gives an
			// empty string.
			string ids = "";
			if (DataRows == null)
			{
				return ids;
			}
			foreach (DataRow row in DataRows)
			{
				if (ids.Length > 0)
				{
					ids += ", ";
				}
				ids += row[0].ToString();
			}
			return ids;
		}
		
		private void WyslijDoKSeFClick(object sender, EventArgs e)
		{
			// Validation is all-or-nothing: the first selected row that fails a check shows a
			// warning and ends the method, so nothing is sent.
			if (KSeFSelectedCount == 0)
			{
				Controller.Warning("Nie wybrano żadnych dokumentów do wysłania.");
				return;
			}
			// Sending is refused while a database transaction is open; the message points the user
			// to the main view.
			if (DataBase.IsTransaction())
			{
				Controller.Warning("Wysyłkę do KSeF można realizować wyłącznie z głównego widoku.");
				return;
			}
			foreach (DataRow row in DataRows)
			{
				// Purchases are rejected unless they are RR invoices or self-billed, the same two
				// purchase kinds CzyDodacAkcjeKSeF accepts.
				if (Dokument.Zakup(row["ID_DOKUMENT"]) && !Dokument.FakturaRR(row["ID_DOKUMENT"]) && !Dokument.Samofakturowanie(row["ID_DOKUMENT"]))
				{
					// Each check words its warning for a single document, or names the offending
					// NUMER when several are selected.
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Nie można wysyłać do KSeF dokumentów zakupu.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} to dokument zakupu. Dokumenty zakupu nie podlegają wysyłce do KSeF.", row["NUMER"]));
					}
					return;
				}
				if (Dokument.Magazyn(row["ID_DOKUMENT"]))
				{
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Nie można wysyłać do KSeF dokumentów magazynowych.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} to dokument magazynowy. Dokumenty magazynowe nie podlegają wysyłce do KSeF.", row["NUMER"]));
					}
					return;
				}
				if (Dokument.Proforma(row["ID_DOKUMENT"]))
				{
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Nie można wysyłać do KSeF dokumentów proforma.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} to proforma. Proformy nie podlegają wysyłce do KSeF.", row["NUMER"]));
					}
					return;
				}
				if (Dokument.NotaObciazeniowa(row["ID_DOKUMENT"]))
				{
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Nie można wysyłać do KSeF not obciążeniowych.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} to nota obciążeniowa. Noty obciążeniowe nie podlegają wysyłce do KSeF.", row["NUMER"]));
					}
					return;
				}
				if (Dokument.Oferta(row["ID_DOKUMENT"]))
				{
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Nie można wysyłać do KSeF ofert.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} to oferta. Oferty nie podlegają wysyłce do KSeF.", row["NUMER"]));
					}
					return;
				}
				if (Dokument.Zamowienie(row["ID_DOKUMENT"]))
				{
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Nie można wysyłać do KSeF zamówień.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} to zamówienie. Zamówienia nie podlegają wysyłce do KSeF.", row["NUMER"]));
					}
					return;
				}
				if (Dokument.Paragon(row["ID_DOKUMENT"]))
				{
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Nie można wysyłać do KSeF paragonów.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} to paragon. Paragony nie podlegają wysyłce do KSeF.", row["NUMER"]));
					}
					return;
				}
				// Rows already flagged WYSLANY_DO_KSEF are rejected. The two lookups below also
				// catch an earlier send of the same number recorded elsewhere.
				if (Utils.ToBool(row["WYSLANY_DO_KSEF"]))
				{
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Dokument został już wysłany do KSeF.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} był już wysłany do KSeF.", row["NUMER"]));
					}
					return;
				}
				// Issue dates later than today are rejected; today itself passes.
				if (Utils.ToDate(row["DATA_WYSTAWIENIA"]) > DateTime.Today.Date)
				{
					if (KSeFSelectedCount == 1)
					{
						Controller.Warning("Data wystawienia nie może być datą przyszłą. KSeF nie przyjmuje takich faktur.");
					}
					else
					{
						Controller.Warning(String.Format("Dokument o numerze {0} ma przyszłą datę wystawienia. KSeF nie przyjmuje takich faktur.", row["NUMER"]));
					}
					return;
				}
				// Looks for the number among sent records in _KSEF_DOCUMENT and then among flagged
				// headers. Single quotes in NUMER are doubled so the value stays inside the SQL
				// string literal; these two checks show the same message for one or many
				// documents.
				if (DataBase.TopSelect("*", "_KSEF_DOCUMENT", String.Format("DOCUMENT_TYPE = 1 AND INVOICE_NUMBER = '{0}'", Utils.ToString(row["NUMER"]).Replace("'", "''")), "", "") != null)
				{
					Controller.Warning(String.Format("Dokument o numerze {0} był już wysłany do KSeF.", row["NUMER"]));
					return;
				}
				if (DataBase.TopSelect("*", "NAGLOWEK", String.Format("NUMER = '{0}' AND WYSLANY_DO_KSEF = TRUE", Utils.ToString(row["NUMER"]).Replace("'", "''")), "", "") != null)
				{
					Controller.Warning(String.Format("Dokument o numerze {0} był już wysłany do KSeF.", row["NUMER"]));
					return;
				}
				DataTable dt;
				// Reads every item's VAT identifier together with its document type's ZWOLNIENIE
				// text, joined through the header, to find exempt items whose type has no legal
				// basis set.
				dt = DataBase.Select("P.VAT_IDENTYFIKATOR, N.NUMER, D.ZWOLNIENIE, N.ID_DOKUMENT", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT", String.Format("P.ID_NAGLOWEK = {0}", row["ID_NAGLOWEK"]), "", "", 0, 0);
				foreach (DataRow dr in dt.Rows)
				{
					// Items on documents for which Dokument.Rachunek is true are not checked for
					// an exemption basis.
					if (!Dokument.Rachunek(dr["ID_DOKUMENT"]))
					{
						// An item needs a basis when Utils.OnlyNumbersAndLetters of its VAT
						// identifier, upper-cased, is ZW and the type's ZWOLNIENIE is blank or
						// whitespace.
						if (Utils.OnlyNumbersAndLetters(dr["VAT_IDENTYFIKATOR"]).ToUpper() == "ZW" && Utils.ToString(dr["ZWOLNIENIE"]).Trim().Length == 0)
						{
							string question;
							if (KSeFSelectedCount == 1)
							{
								question = "Na dokumencie wystąpiła sprzedaż zwolniona z VAT. Nie zdefiniowano podstawy prawnej zwolnienia. Czy chcesz podać teraz podstawę prawną zwolnienia z VAT?";
							}
							else
							{
								question = String.Format("Na dokumencie o numerze {0} wystąpiła sprzedaż zwolniona z VAT. Nie zdefiniowano podstawy prawnej zwolnienia. Czy chcesz podać teraz podstawę prawną zwolnienia z VAT?", row["NUMER"]);
							}
							// If the user agrees and UzupelnijPodstawePrawnaZwolnienia returns
							// true, the whole handler runs again from the start, so every check
							// repeats on the updated data. Whatever the answer, this call then
							// returns without sending.
							if (Controller.QuestionYesNo(question))
							{
								if (EditorUstawieniaDokumentow.UzupelnijPodstawePrawnaZwolnienia(Utils.ToLong(row["ID_DOKUMENT"])))
								{
									WyslijDoKSeFClick(sender, e);
								}
							}
							return;
						}
					}
				}
			}
			// The final question is worded by selection size. The ids go to KSeF.WyslijFaktury
			// with RefreshParentView passed as the callback.
			if ((KSeFSelectedCount == 1 && Controller.QuestionYesNo("Czy jesteś pewien, że chcesz wysłać zaznaczony dokument do KSeF?")) || (KSeFSelectedCount > 1 && Controller.QuestionYesNo("Czy jesteś pewien, że chcesz wysłać zaznaczone dokumenty do KSeF?")))
			{
				TalroVia.KSeF.KSeF.WyslijFaktury(KSeFSelectedRowsIds(), RefreshParentView);
			}
		}

		private void ZapiszKSeFDoXMLClick(object sender, EventArgs e)
		{
			// Saving XML only refuses an empty selection; none of the send checks apply here.
			if (KSeFSelectedCount == 0)
			{
				Controller.Warning("Nie wybrano żadnych dokumentów do zapisu.");
				return;
			}
			TalroVia.KSeF.KSeF.ZapiszFaktury(KSeFSelectedRowsIds());
		}

		private void WizualizujDokumentClick(object sender, EventArgs e)
		{
			// Preview re-reads the header for the current Id; the selection count only guards
			// against an empty selection.
			if (KSeFSelectedCount == 0)
			{
				Controller.Warning("Nie wybrano żadnych dokumentów do wizualizacji.");
				return;
			}
			string xml;
				
			TalroVia.KSeF.KSeFExport exp = new TalroVia.KSeF.KSeFExport();
			DataRow row = DataBase.TopSelect("*", "NAGLOWEK", String.Format("ID_NAGLOWEK = {0}", Id), "", "");
			// With no KSeF reference number, and unless STATUS_KSEF holds the value tested here,
			// the XML is built locally by KSeFExport and shown as a preview after a warning.
			if (row["KSEF_REFERENCE_NUMBER"].ToString() == "" && Utils.ToInt(row["STATUS_KSEF"]) != 440)
			{
				Controller.Warning("Ten dokument nie został wysłany do KSeF. Przedstawiona wizualizacja stanowi jedynie podgląd jak ostatecznie będzie wyglądał w KSeF ten dokument.");
				xml = exp.Export(row);
				TalroVia.KSeF.KSeF.Wizualizuj(xml, row["KSEF_REFERENCE_NUMBER"].ToString(), row["KSEF_HASH"].ToString());
				return;
			}
			// Otherwise the invoice is fetched from KSeF by its reference number. An empty result
			// ends in an error message instead of a preview.
			xml = TalroVia.KSeF.KSeF.PobierzFakture(row["KSEF_REFERENCE_NUMBER"].ToString());
			if (!String.IsNullOrEmpty(xml))
			{
				TalroVia.KSeF.KSeF.Wizualizuj(xml, row["KSEF_REFERENCE_NUMBER"].ToString(), row["KSEF_HASH"].ToString());
				return;
			}
			Controller.Error("Nie można w tej chwili wygenerować wizualizacji.");
		}

		private PrintTable Logo()
		{
			// Returns null when the logo setting is off or no image is stored; CreatePrint adds
			// the result as returned.
			if (!Settings.ReadBool("Wydruk", "JestLogo", false))
			{
				return null;
			}
			System.IO.Stream stream = Store.ReadStream("Wydruk.Logo");
			if (stream == null)
			{
				return null;
			}
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			// LogoSzerokosc is the image's share of a 100-unit row; the empty text cells take up
			// the rest.
			float w = Settings.ReadFloat("Wydruk", "LogoSzerokosc", 0);
			// LogoRownaj 0 places the image left, 1 centres it between two equal fillers and 2
			// places it right; e.g. width 30 centred gives cells 35, 30 and 35. Any other value
			// leaves the row without cells.
			switch (Settings.ReadInt("Wydruk", "LogoRownaj", 0))
			{
			case 0:
				t.Add(new PrintImage(PrintManager.Printer, stream, w));
				t.Add(PrintFunctions.Text("", 100 - w, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				break;
				
			case 1:
				t.Add(PrintFunctions.Text("", (100 - w) / 2, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				t.Add(new PrintImage(PrintManager.Printer, stream, w));
				t.Add(PrintFunctions.Text("", (100 - w) / 2, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				break;
				
			case 2:
				t.Add(PrintFunctions.Text("", 100 - w, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				t.Add(new PrintImage(PrintManager.Printer, stream, w));
				break;
			}
			t.Close();
			return t;
		}
		
		private PrintTable Sprzedawca()
		{
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			// The heading over the FIRMA_* data depends on direction. Outgoing documents use the
			// seller label, or Wystawca for debit notes. The purchase correction note uses a
			// combined label, and other incoming documents use the buyer label from settings.
			if (Dokument.Rozchod(naglowek["ID_DOKUMENT"]))
			{
				if (Dokument.NotaObciazeniowa(naglowek["ID_DOKUMENT"]))
				{
					t.Add(PrintFunctions.Text(translator.Translate("Wystawca", false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				}
				else
				{
					t.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "OznaczenieSprzedawca", ""), false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				}
			}
			else if (Utils.ToLong(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
			{
				t.Add(PrintFunctions.Text(translator.Translate("Wystawca noty", false, false) + " (" + translator.Translate(Settings.ReadString("Wydruk", "OznaczenieNabywca", ""), false, false) + "):", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
			}
			else
			{
				t.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "OznaczenieNabywca", ""), false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
			}
			t.NewRow();
			// Name, address and postcode-with-town rows are always printed. Each identifier row
			// below appears only when its value is non-empty.
			t.Add(PrintFunctions.BoldText(naglowek["FIRMA_NAZWA"].ToString().Trim(), 50));
			t.NewRow();
			t.Add(PrintFunctions.BoldText(naglowek["FIRMA_ADRES"].ToString(), 50));
			t.NewRow();
			t.Add(PrintFunctions.BoldText(naglowek["FIRMA_KOD"].ToString() + " " + naglowek["FIRMA_MIEJSCOWOSC"].ToString(), 50));
			// GLN, SME, the extra identifier and the contact details come from the DaneFirmy
			// settings; the other identifiers come from the header's FIRMA_* fields.
			if (Settings.ReadString("DaneFirmy", "GLN", "") != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("GLN", false, false), Settings.ReadString("DaneFirmy", "GLN", ""), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["FIRMA_NIP"].ToString().Trim() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("NIP", false, false), naglowek["FIRMA_NIP"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["FIRMA_REGON"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("REGON", false, false), naglowek["FIRMA_REGON"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["FIRMA_KRS"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("KRS", false, false), naglowek["FIRMA_KRS"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["FIRMA_KAPITAL"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("Kapitał zakładowy", false, false), naglowek["FIRMA_KAPITAL"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			// SME is printed only when Faktura.JestSprzedazMagazyn is on and the setting holds a
			// value.
			if (Faktura.JestSprzedazMagazyn && Settings.ReadString("DaneFirmy", "SME", "") != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("SME", false, false), Settings.ReadString("DaneFirmy", "SME", ""), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["FIRMA_BDO"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("BDO", false, false), naglowek["FIRMA_BDO"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["FIRMA_EORI"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("EORI", false, false), naglowek["FIRMA_EORI"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["FIRMA_REX"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("REX", false, false), naglowek["FIRMA_REX"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (Settings.ReadString("DaneFirmy", "DodatkowyIdentyfikatorNazwa", "") != "" && Settings.ReadString("DaneFirmy", "DodatkowyIdentyfikator", "") != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate(Settings.ReadString("DaneFirmy", "DodatkowyIdentyfikatorNazwa", ""), false, false), Settings.ReadString("DaneFirmy", "DodatkowyIdentyfikator", ""), 50, StringAlignment.Near, 8, false));
			}
			// Bank details appear here only for outgoing documents. For incoming ones, Nabywca
			// prints them under the counterparty instead.
			if (Dokument.Rozchod(naglowek["ID_DOKUMENT"]))
			{
				if (naglowek["BANK"].ToString() != "")
				{
					t.NewRow();
					// A currency document with a currency account that differs from KONTO labels
					// the domestic bank and account (PLN), and the currency rows below carry the
					// currency identifier.
					if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["KONTO_WALUTOWE"].ToString() != "" && naglowek["KONTO"].ToString() != naglowek["KONTO_WALUTOWE"].ToString())
					{
						t.Add(PrintFunctions.DoubleText(translator.Translate("Bank", false, false) + " (PLN)", naglowek["BANK"].ToString(), 50, StringAlignment.Near, 8, false));
					}
					else
					{
						t.Add(PrintFunctions.DoubleText(translator.Translate("Bank", false, false), naglowek["BANK"].ToString(), 50, StringAlignment.Near, 8, false));
					}
				}
				if (naglowek["KONTO"].ToString() != "")
				{
					t.NewRow();
					if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["KONTO_WALUTOWE"].ToString() != "" && naglowek["KONTO"].ToString() != naglowek["KONTO_WALUTOWE"].ToString())
					{
						t.Add(PrintFunctions.DoubleText(translator.Translate("Konto", false, false) + " (PLN)", naglowek["KONTO"].ToString(), 50, StringAlignment.Near, 8, false));
					}
					else
					{
						t.Add(PrintFunctions.DoubleText(translator.Translate("Konto", false, false), naglowek["KONTO"].ToString(), 50, StringAlignment.Near, 8, false));
					}
				}
				// The currency block follows only for currency documents whose KONTO and
				// KONTO_WALUTOWE differ. Within it, SWIFT is tagged (PLN) only when a currency
				// account is set.
				if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["KONTO"].ToString() != naglowek["KONTO_WALUTOWE"].ToString())
				{
					if (naglowek["SWIFT"].ToString() != "")
					{
						t.NewRow();
						if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["KONTO_WALUTOWE"].ToString() != "")
						{
							t.Add(PrintFunctions.DoubleText(translator.Translate("SWIFT", false, false) + " (PLN)", naglowek["SWIFT"].ToString(), 100, StringAlignment.Near, 8, false));
						}
						else
						{
							t.Add(PrintFunctions.DoubleText(translator.Translate("SWIFT", false, false), naglowek["SWIFT"].ToString(), 100, StringAlignment.Near, 8, false));
						}
					}
					if (naglowek["BANK_WALUTOWE"].ToString() != "")
					{
						t.NewRow();
						t.Add(PrintFunctions.DoubleText(translator.Translate("Bank", false, false) + " (" + naglowek["WALUTA_IDENTYFIKATOR"]?.ToString() + ")", naglowek["BANK_WALUTOWE"].ToString(), 50, StringAlignment.Near, 8, false));
					}
					if (naglowek["KONTO_WALUTOWE"].ToString() != "")
					{
						t.NewRow();
						t.Add(PrintFunctions.DoubleText(translator.Translate("Konto", false, false) + " (" + naglowek["WALUTA_IDENTYFIKATOR"]?.ToString() + ")", naglowek["KONTO_WALUTOWE"].ToString(), 50, StringAlignment.Near, 8, false));
					}
					if (naglowek["SWIFT_WALUTOWE"].ToString() != "")
					{
						t.NewRow();
						t.Add(PrintFunctions.DoubleText(translator.Translate("SWIFT", false, false) + " (" + naglowek["WALUTA_IDENTYFIKATOR"]?.ToString() + ")", naglowek["SWIFT_WALUTOWE"].ToString(), 100, StringAlignment.Near, 8, false));
					}
				}
			}
			// Contact details print either here or in Wystawca, never both, because JestWystawca
			// selects the block that carries them.
			if (!JestWystawca())
			{
				if (Settings.ReadString("DaneFirmy", "Telefon", "") != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("Telefon", false, false), Settings.ReadString("DaneFirmy", "Telefon", ""), 50, StringAlignment.Near, 8, false));
				}
				if (Settings.ReadString("DaneFirmy", "Faks", "") != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("Faks", false, false), Settings.ReadString("DaneFirmy", "Faks", ""), 50, StringAlignment.Near, 8, false));
				}
				if (Settings.ReadString("DaneFirmy", "Email", "") != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("E-mail", false, false), Settings.ReadString("DaneFirmy", "Email", ""), 50, StringAlignment.Near, 8, false));
				}
				if (Settings.ReadString("DaneFirmy", "www", "") != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("web", false, false), Settings.ReadString("DaneFirmy", "www", ""), 50, StringAlignment.Near, 8, false));
				}
			}
			t.Close();
			
			return t;
		}

		private PrintTable Wystawca()
		{
			// Issuer block that Szablon1 adds when JestWystawca is true. All of its data comes
			// from the Wystawca settings section, and the Rola row appears only for a positive
			// role number.
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			t.Add(PrintFunctions.Text(translator.Translate("Wystawca", false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
			t.NewRow();
			t.Add(PrintFunctions.BoldText(Settings.ReadString("Wystawca", "NazwaFirmy", "").Trim(), 50));
			t.NewRow();
			t.Add(PrintFunctions.BoldText(Settings.ReadString("Wystawca", "Adres", ""), 50));
			t.NewRow();
			t.Add(PrintFunctions.BoldText(Settings.ReadString("Wystawca", "Kod", "") + " " + Settings.ReadString("Wystawca", "Miejscowosc", ""), 50));
			if (Settings.ReadString("Wystawca", "GLN", "") != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("GLN", false, false), Settings.ReadString("Wystawca", "GLN", ""), 50, StringAlignment.Near, 8, false));
			}
			if (Settings.ReadString("Wystawca", "NIP", "") != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("NIP", false, false), Settings.ReadString("Wystawca", "NIP", ""), 50, StringAlignment.Near, 8, false));
			}
			if (Settings.ReadString("Wystawca", "REGON", "") != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("REGON", false, false), Settings.ReadString("Wystawca", "REGON", ""), 50, StringAlignment.Near, 8, false));
			}
			if (Settings.ReadInt("Wystawca", "Rola", 0) > 0)
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("Rola", false, false), TalroVia.Rachunek.Podmiot3RolaWystawcy.Nazwa(Settings.ReadInt("Wystawca", "Rola", 0)), 50, StringAlignment.Near, 8, false));
			}
			if (JestWystawca())
			{
				if (Settings.ReadString("DaneFirmy", "Telefon", "") != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("Telefon", false, false), Settings.ReadString("DaneFirmy", "Telefon", ""), 50, StringAlignment.Near, 8, false));
				}
				if (Settings.ReadString("DaneFirmy", "Faks", "") != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("Faks", false, false), Settings.ReadString("DaneFirmy", "Faks", ""), 50, StringAlignment.Near, 8, false));
				}
				if (Settings.ReadString("DaneFirmy", "Email", "") != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("E-mail", false, false), Settings.ReadString("DaneFirmy", "Email", ""), 50, StringAlignment.Near, 8, false));
				}
				if (Settings.ReadString("DaneFirmy", "www", "") != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("web", false, false), Settings.ReadString("DaneFirmy", "www", ""), 50, StringAlignment.Near, 8, false));
				}
			}
			t.Close();
			return t;
		}
		
		private PrintTable Nabywca()
		{
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			// The heading mirrors Sprzedawca for the PLATNIK_* data. Outgoing documents use the
			// buyer label (Nabywca on debit notes), and the purchase correction note uses an
			// issuer label. RR invoices get their own fixed label, and other incoming documents
			// use the seller label.
			if (Dokument.Rozchod(naglowek["ID_DOKUMENT"]))
			{
				if (Dokument.NotaObciazeniowa(naglowek["ID_DOKUMENT"]))
				{
					t.Add(PrintFunctions.Text(translator.Translate("Nabywca", false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				}
				else
				{
					t.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "OznaczenieNabywca", ""), false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				}
			}
			else if (Utils.ToLong(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
			{
				t.Add(PrintFunctions.Text(translator.Translate("Wystawca faktury", false, false) + " (" + translator.Translate(Settings.ReadString("Wydruk", "OznaczenieSprzedawca", ""), false, false) + "):", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
			}
			else if (Dokument.FakturaRR(naglowek["ID_DOKUMENT"]))
			{
				t.Add(PrintFunctions.Text(translator.Translate("Dane rolnika ryczałtowego", false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
			}
			else
			{
				t.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "OznaczenieSprzedawca", ""), false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
			}
			t.NewRow();
			// Name, address and postcode-with-town rows print even when empty. JestNabywca decides
			// in Szablon1 whether this block is used at all.
			t.Add(PrintFunctions.BoldText(naglowek["PLATNIK_NAZWA"].ToString().Trim(), 50));
			t.NewRow();
			t.Add(PrintFunctions.BoldText(naglowek["PLATNIK_ADRES"].ToString(), 50));
			t.NewRow();
			t.Add(PrintFunctions.BoldText(naglowek["PLATNIK_KOD"].ToString() + " " + naglowek["PLATNIK_MIEJSCOWOSC"].ToString(), 50));
			// Country is printed on currency documents, or on domestic ones when the
			// KrajNaKrajowych setting is on.
			if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) || Settings.ReadBool("Dokument", "KrajNaKrajowych", false))
			{
				if (naglowek["PLATNIK_KRAJ"].ToString() != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.BoldText(translator.Translate(translator.Translate(naglowek["PLATNIK_KRAJ"].ToString(), false, false), false, false), 50));
				}
			}
			if (naglowek["PLATNIK_GLN"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("GLN", false, false), naglowek["PLATNIK_GLN"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["PLATNIK_NIP"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("NIP", false, false), naglowek["PLATNIK_NIP"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			// The JST and GRUPA_VAT flags add fixed Polish lines that do not go through the
			// translator.
			if (Utils.ToBool(naglowek["JST"]))
			{
				t.NewRow();
				t.Add(PrintFunctions.BoldText("Jednostka samorządu terytorialnego", 50));
			}
			if (Utils.ToBool(naglowek["GRUPA_VAT"]))
			{
				t.NewRow();
				t.Add(PrintFunctions.BoldText("Członek grupy VAT", 50));
			}
			if (naglowek["PLATNIK_PESEL"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("PESEL", false, false), naglowek["PLATNIK_PESEL"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			// Counterparty bank details are printed for incoming documents, the case where
			// Sprzedawca leaves them out. The currency rows follow only on currency documents.
			if (Dokument.Przychod(naglowek["ID_DOKUMENT"]))
			{
				if (naglowek["BANK"].ToString() != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("Bank", false, false), naglowek["BANK"].ToString(), 50, StringAlignment.Near, 8, false));
				}
				if (naglowek["KONTO"].ToString() != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("Konto", false, false), naglowek["KONTO"].ToString(), 50, StringAlignment.Near, 8, false));
				}
				if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
				{
					if (naglowek["SWIFT"].ToString() != "")
					{
						t.NewRow();
						t.Add(PrintFunctions.DoubleText(translator.Translate("SWIFT", false, false), naglowek["SWIFT"].ToString(), 100, StringAlignment.Near, 8, false));
					}
					if (naglowek["BANK_WALUTOWE"].ToString() != "")
					{
						t.NewRow();
						t.Add(PrintFunctions.DoubleText(translator.Translate("Bank konta walutowego", false, false), naglowek["BANK_WALUTOWE"].ToString(), 50, StringAlignment.Near, 8, false));
					}
					if (naglowek["KONTO_WALUTOWE"].ToString() != "")
					{
						t.NewRow();
						t.Add(PrintFunctions.DoubleText(translator.Translate("Konto walutowe", false, false), naglowek["KONTO_WALUTOWE"].ToString(), 50, StringAlignment.Near, 8, false));
					}
					if (naglowek["SWIFT_WALUTOWE"].ToString() != "")
					{
						t.NewRow();
						t.Add(PrintFunctions.DoubleText(translator.Translate("SWIFT", false, false), naglowek["SWIFT_WALUTOWE"].ToString(), 100, StringAlignment.Near, 8, false));
					}						
				}
			}		
			t.Close();
			return t;
		}

		private PrintTable Adresat()
		{
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			// The heading always prints. Address rows appear only when non-empty, and two Space
			// rows pad the bottom. Szablon1 calls this only when JestAdresat finds all four
			// address fields filled.
			t.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "OznaczenieAdresat", ""), false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
			if (naglowek["ADRESAT_NAZWA"].ToString().Length > 0)
			{
                t.NewRow();
                t.Add(PrintFunctions.BoldText(naglowek["ADRESAT_NAZWA"].ToString().Trim(), 50));
            }
			if (naglowek["ADRESAT_ADRES"].ToString().Length > 0)
			{
				t.NewRow();
				t.Add(PrintFunctions.BoldText(naglowek["ADRESAT_ADRES"].ToString(), 50));
			}
			if (naglowek["ADRESAT_KOD"].ToString().Length > 0 || naglowek["ADRESAT_MIEJSCOWOSC"].ToString().Length > 0)
			{
				t.NewRow();
				t.Add(PrintFunctions.BoldText(naglowek["ADRESAT_KOD"].ToString() + " " + naglowek["ADRESAT_MIEJSCOWOSC"].ToString(), 50));
			}
			if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) || Settings.ReadBool("Dokument", "KrajNaKrajowych", false))
			{
				if (naglowek["ADRESAT_KRAJ"].ToString() != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.BoldText(translator.Translate(naglowek["ADRESAT_KRAJ"].ToString(), false, false), 50));
				}
			}
			if (naglowek["ADRESAT_GLN"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("GLN", false, false), naglowek["ADRESAT_GLN"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.Close();
			return t;
		}

		private PrintTable Podmiot3()
		{
			// pusta records that nothing has been printed under a heading yet, so a separating
			// Space goes between extra entries but not before the first one.
			bool pusta = true;
			PrintTable t = PrintFunctions.Cross();
			DataTable dt = DataBase.Select("*", "NAGLOWEK_PODMIOT3", String.Format("ID_NAGLOWEK = {0}", Id), "", "", 0, 0);
			// With no NAGLOWEK_PODMIOT3 rows, the header's own PODMIOT3_* fields get the heading
			// from settings. With extra rows, those fields print without a heading and each extra
			// row brings its own fixed heading.
			if (dt.Rows.Count == 0)
			{
				pusta = false;
				t.NewRow();
				t.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "OznaczeniePodmiot3", ""), false, false) + ":", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
			}
			if (naglowek["PODMIOT3_NAZWA"].ToString().Length > 0)
			{
				t.NewRow();
				t.Add(PrintFunctions.BoldText(naglowek["PODMIOT3_NAZWA"].ToString().Trim(), 50));
			}
			if (naglowek["PODMIOT3_ADRES"].ToString().Length > 0)
			{
				t.NewRow();
				t.Add(PrintFunctions.BoldText(naglowek["PODMIOT3_ADRES"].ToString(), 50));
			}
			if (naglowek["PODMIOT3_KOD"].ToString().Length > 0 || naglowek["PODMIOT3_MIEJSCOWOSC"].ToString().Length > 0)
			{
				t.NewRow();
				t.Add(PrintFunctions.BoldText(naglowek["PODMIOT3_KOD"].ToString() + " " + naglowek["PODMIOT3_MIEJSCOWOSC"].ToString(), 50));
			}
			if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) || Settings.ReadBool("Dokument", "KrajNaKrajowych", false))
			{
				if (naglowek["PODMIOT3_KRAJ"].ToString() != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.BoldText(translator.Translate(naglowek["PODMIOT3_KRAJ"].ToString(), false, false), 50));
				}
			}
			if (naglowek["PODMIOT3_GLN"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("GLN", false, false), naglowek["PODMIOT3_GLN"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (naglowek["PODMIOT3_NIP"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("NIP", false, false), naglowek["PODMIOT3_NIP"].ToString(), 50, StringAlignment.Near, 8, false));
			}
			if (Utils.ToInt(naglowek["PODMIOT3_ROLA"]) > 0)
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("Rola", false, false), TalroVia.Rachunek.Podmiot3Rola.Nazwa(Utils.ToInt(naglowek["PODMIOT3_ROLA"])), 50, StringAlignment.Near, 8, false));
			}
			// Each extra row prints name, address, town, NIP and role unconditionally, country
			// only on currency documents, and GLN only when set. E.g. two rows give two "Podmiot
			// trzeci:" blocks with one Space between them.
			foreach (DataRow p in dt.Rows)
			{
				if (!pusta)
				{
					t.NewRow();
					t.Add(PrintFunctions.Space());
				}
				pusta = false;
				t.NewRow();
				t.Add(PrintFunctions.Text("Podmiot trzeci:", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				t.NewRow();
				t.Add(PrintFunctions.BoldText(p["NAZWA"].ToString().Trim(), 50));
				t.NewRow();
				t.Add(PrintFunctions.BoldText(p["ADRES"].ToString(), 50));
				t.NewRow();
				t.Add(PrintFunctions.BoldText(p["KOD"].ToString() + " " + p["MIEJSCOWOSC"].ToString(), 50));
				if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && p["KRAJ"].ToString() != "")
				{
					t.NewRow();
					t.Add(PrintFunctions.BoldText(translator.Translate(p["KRAJ"].ToString(), false, false), 50));
				}
				if (p["GLN"].ToString().Length > 0)
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("GLN", false, false), p["GLN"].ToString(), 50, StringAlignment.Near, 8, false));
				}
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("NIP", false, false), p["NIP"].ToString(), 50, StringAlignment.Near, 8, false));
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("Rola", false, false), TalroVia.Rachunek.Podmiot3Rola.Nazwa(Utils.ToInt(p["ROLA"])), 50, StringAlignment.Near, 8, false));
			}
			t.Close();
			return t;
		}
		
		private PrintTable NumerDatyDokumentu()
		{
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			// Builds the right-hand column of the page head: title, KSeF number, references,
			// markers, then place and dates. Documents for which Dokument.Marza is true get a
			// title naming the procedure; all others go through the pass-specific titles below.
			if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
			{
				int size;

				// The title font drops from 12 to 9 for intra-community deliveries that are
				// corrections or printed with MetodaKasowa on. && binds tighter than ||, so each
				// side of || is one pair of conditions.
				if (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && Settings.ReadBool("DaneFirmy", "MetodaKasowa", false) || Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && Dokument.Korekta(naglowek["ID_DOKUMENT"]))
				{
					size = 9;
				}
				else
				{
					size = 12;
				}
				// Passes 3, 4 and 5 replace the document name with a fixed title. The pass number
				// is tested first, so each parameter is read only in its own pass, which runs only
				// when that parameter exists.
				if (numerWydruku == 3 && GetParameter("Dokument", "JestPotwierdzenieDostawaWewnatrzwspolnotowa").AsBoolean)
				{
					// In multi-language prints the Polish text comes first and the translated line
					// follows. The same pattern appears wherever IsTranslate and IsMultiLanguage
					// are tested together.
					if (translator.IsTranslate && translator.IsMultiLanguage)
					{
						t.Add(PrintFunctions.Text("Potwierdzenie dostawy wewnątrzwspólnotowej", 50, 0, StringAlignment.Far, false, FontStyle.Bold, size));
						t.NewRow();
					}
					t.Add(PrintFunctions.Text(translator.Translate("Potwierdzenie dostawy wewnątrzwspólnotowej", false, true), 50, 0, StringAlignment.Far, false, FontStyle.Bold, size));
				}
				else if (numerWydruku == 4 && GetParameter("Dokument", "JestWZ").AsBoolean)
				{
					t.Add(PrintFunctions.Text(translator.Translate("Wydanie na zewnątrz", false, false), 50, 0, StringAlignment.Far, false, FontStyle.Bold, size));
				}
				else if (numerWydruku == 5 && GetParameter("Dokument", "JestPZ").AsBoolean)
				{
					t.Add(PrintFunctions.Text(translator.Translate("Przyjęcie z zewnątrz", false, false), 50, 0, StringAlignment.Far, false, FontStyle.Bold, size));
				}
				else
				{
					if (translator.IsTranslate && translator.IsMultiLanguage)
					{
						t.Add(PrintFunctions.Text(dokument["NAZWA_WYDRUK"]?.ToString() + metodaKasowa + " nr " + naglowek["NUMER"]?.ToString(), 50, 0, StringAlignment.Far, false, FontStyle.Bold, size));
						t.NewRow();
					}
					t.Add(PrintFunctions.Text(translator.Translate(dokument["NAZWA_WYDRUK"].ToString(), false, true) + translator.Translate(metodaKasowa, false, true) + " " + translator.Translate("nr", false, true) + " " + naglowek["NUMER"].ToString(), 50, 0, StringAlignment.Far, false, FontStyle.Bold, size));
				}
			}
			else
			{
				// StopkaMarza is used as a 1-based index into ProceduraMarzy; the default 2 reads
				// entry 1.
				ProceduraMarzy procedura = new ProceduraMarzy();
				string p = procedura[Settings.ReadInt("Wydruk", "StopkaMarza", 2) - 1].Value;
				t.Add(PrintFunctions.Text(translator.Translate(dokument["NAZWA_WYDRUK"].ToString(), false, false) + " " + translator.Translate(p, false, false) + " " + translator.Translate("nr", false, false) + " " + naglowek["NUMER"].ToString(), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 9));
			}
			// A document that already has a KSeF reference number shows it in bold under the
			// title.
			if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]).Length > 0)
			{
				t.NewRow();
				t.Add(PrintFunctions.Text(naglowek["KSEF_REFERENCE_NUMBER"].ToString(), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
			}
			// Passes 3 to 5 add a line naming the document's number and issue date.
			if (numerWydruku == 3 && GetParameter("Dokument", "JestPotwierdzenieDostawaWewnatrzwspolnotowa").AsBoolean)
			{
				t.NewRow();
				if (translator.IsTranslate && translator.IsMultiLanguage)
				{
					t.Add(PrintFunctions.Text("Dotyczy dostawy wewnątrzwspólnotowej nr " + naglowek["NUMER"].ToString() + " z dnia " + Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
					t.NewRow();
				}
				t.Add(PrintFunctions.Text(translator.Translate("Dotyczy dostawy wewnątrzwspólnotowej nr ", false, true) + " " + naglowek["NUMER"].ToString() + " " + translator.Translate("z dnia", false, true) + " " + Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
			}
			else if ( (numerWydruku == 4 && GetParameter("Dokument", "JestWZ").AsBoolean) || (numerWydruku == 5 && GetParameter("Dokument", "JestPZ").AsBoolean))
			{
				t.NewRow();
				t.Add(PrintFunctions.Text(translator.Translate("Dotyczy ", false, false) + " " + dokument["NAZWA"]?.ToString() + " nr " + naglowek["NUMER"]?.ToString() + " " + translator.Translate("z", false, false) + " " + Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
			}
			// A related-document line is printed only when the document links to a single source
			// (DOTYCZY_WIELU false). Several sources are listed by Dotyczy instead.
			if (Dokument.JestPowiazany(naglowek["ID_DOKUMENT"]) || naglowek["NUMER_KOREKTY"].ToString() != "")
			{
				if (!Utils.ToBool(naglowek["DOTYCZY_WIELU"]))
				{
					// A final invoice that is not a correction names its advance invoice, that
					// invoice's date, and the advance amount with the currency symbol.
					if (Dokument.Koncowa(naglowek["ID_DOKUMENT"]) && !Dokument.Korekta(naglowek["ID_DOKUMENT"]))
					{
						t.NewRow();
						t.Add(PrintFunctions.Text(translator.Translate("Dotyczy faktury zaliczkowej nr ", false, false) + naglowek["NUMER_KOREKTY"].ToString() + "\n" + translator.Translate("z dnia", false, false) + " " + Utils.ToDateString(naglowek["DATA_KOREKTY"]) + " " + translator.Translate("z kwotą zaliczki", false, false) + " " + Utils.ToCurrencyString(naglowek["ZALICZKA"], 2) + " " + naglowek["WALUTA_SYMBOL"]?.ToString(), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
					}
					else if ( (Settings.ReadBool("Wydruk", "DrukujDaneZrodlowego", false) && !Dokument.Proforma(naglowek["ID_DOKUMENT_POWIAZANY"])) || Dokument.Korekta(naglowek["ID_DOKUMENT"]))
					{
						// opis keeps the first match in this order: the document's own type
						// (invoice to a receipt, intra-community delivery, invoice to WZ or PZ,
						// final invoice), then the related document's type (offer, order,
						// proforma). The generic text stays when nothing matches.
						string opis = "Dotyczy dokumentu nr";

						if (Utils.ToInt(naglowek["ID_DOKUMENT"]) == Dokument.DokumentSprzedazFakturaDoParagonu)
						{
							opis = "Dotyczy paragonu nr";
						}
						else if (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]))
						{
							opis = "Dotyczy dostawy wewnątrzwspólnotowej nr";
						}
						else if (Utils.ToInt(naglowek["ID_DOKUMENT"]) == Dokument.DokumentSprzedazFakturaDoWZ)
						{
							opis = "Dotyczy wydania na zewnątrz nr";
						}
						else if (Utils.ToInt(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupFakturaDoPZ)
						{
							opis = "Dotyczy przyjęcia z zewnątrz nr";
						}
						else if (Dokument.Koncowa(naglowek["ID_DOKUMENT"]))
						{
							opis = "Dotyczy faktury końcowej nr";
						}
						else if (Dokument.Oferta(naglowek["ID_DOKUMENT_POWIAZANY"]))
						{
							opis = "Dotyczy oferty nr";
						}
						else if (Dokument.Zamowienie(naglowek["ID_DOKUMENT_POWIAZANY"]))
						{
							opis = "Dotyczy zamówienia nr";
						}
						else if (Dokument.Proforma(naglowek["ID_DOKUMENT_POWIAZANY"]))
						{
							opis = "Dotyczy faktury proforma nr";
						}
						t.NewRow();
						if (translator.IsTranslate && translator.IsMultiLanguage)
						{
							t.Add(PrintFunctions.Text(opis + " " + naglowek["NUMER_KOREKTY"].ToString() + " z dnia " + Utils.ToDateString(naglowek["DATA_KOREKTY"]), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
							t.NewRow();
						}
						t.Add(PrintFunctions.Text(translator.Translate(opis, false, true) + " " + naglowek["NUMER_KOREKTY"].ToString() + " " + translator.Translate("z dnia", false, true) + " " + Utils.ToDateString(naglowek["DATA_KOREKTY"]), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
					}
				}
			}
			// The line is printed only when the document type defines an extra-number label and
			// the header holds a value for it.
			if (dokument["NUMER_DODATKOWY"].ToString() != "" && naglowek["NUMER_DODATKOWY"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.Text(translator.Translate("Dotyczy", false, false) + " " + translator.Translate(dokument["NUMER_DODATKOWY"].ToString().ToLower(), false, false) + " " + naglowek["NUMER_DODATKOWY"].ToString(), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
			}
			if (Utils.ToBool(naglowek["SPLIT_PAYMENT"]))
			{
				t.NewRow();
				t.Add(PrintFunctions.Text(translator.Translate("Mechanizm podzielonej płatności", false, false), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
			}
			if (Utils.ToBool(naglowek["ODWROTNE_OBCIAZENIE"]))
			{
				t.NewRow();
				t.Add(PrintFunctions.Text(translator.Translate("Odwrotne obciążenie", false, false), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
			}
			// Mailed documents get no original or copy label. With OryginalKopia on, passes 0 and
			// 1 get their own label when ticked. With it off and DrukujEtykieteOryginalKopia on,
			// every pass except 2 gets the combined oryginał / kopia label.
			if (!IsMail)
			{
				if (Settings.ReadBool("Wydruk", "OryginalKopia", false) && Settings.ReadBool("Wydruk", "DrukujEtykieteOryginalKopia", false))
				{
					if (numerWydruku == 0 && GetParameter("Dokument", "JestOryginal").AsBoolean)
					{
						t.NewRow();
						t.Add(PrintFunctions.Text(translator.Translate("oryginał", false, false), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
					}
					else if (numerWydruku == 1 && GetParameter("Dokument", "JestKopia").AsBoolean)
					{
						t.NewRow();
						t.Add(PrintFunctions.Text(translator.Translate("kopia", false, false), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
					}
				}
				else if (numerWydruku != 2 && !Settings.ReadBool("Wydruk", "OryginalKopia", false) && Settings.ReadBool("Wydruk", "DrukujEtykieteOryginalKopia", false))
				{
					t.NewRow();
					t.Add(PrintFunctions.Text(translator.Translate("oryginał", false, false) + " / " + translator.Translate("kopia", false, false), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
				}
			}
			// The duplicate label shows on pass 2, or on the single mailed pass when Duplikat is
			// ticked, so a mailed duplicate is still marked. The duplicate date further down uses
			// the same test.
			if ( (numerWydruku == 2 && GetParameter("Dokument", "JestDuplikat").AsBoolean) || (numerWydruku == 0 && GetParameter("Dokument", "JestDuplikat").AsBoolean && IsMail))
			{
				t.NewRow();
				t.Add(PrintFunctions.Text(translator.Translate("duplikat", false, false), 50, 0, StringAlignment.Far, false, FontStyle.Bold, 8));
			}
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.NewRow();
			t.Add(PrintFunctions.DoubleText(translator.Translate("Miejsce wystawienia", false, false), naglowek["MIEJSCE_WYSTAWIENIA"].ToString(), 50, StringAlignment.Far, 8, false));
			t.NewRow();
			t.Add(PrintFunctions.DoubleText(translator.Translate("Data wystawienia", false, false), Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]), 50, StringAlignment.Far, 8, false));
			// DrukujDataSprzedazy sets the sale-date rule: -1 always prints it, 0 prints it only
			// when it differs from the issue date, and 2 prints month and year. E.g. setting 0
			// with equal dates prints nothing. Advance invoices skip this rule.
			if (Dokument.JestDataSprzedazy(naglowek["ID_DOKUMENT"]) && !(Dokument.Zaliczka(naglowek["ID_DOKUMENT"])))
			{
				if (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == -1 || (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == 0 && Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]) != Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"])))
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate(Dokument.OznaczenieDaty(naglowek["ID_DOKUMENT"]), false, false), Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]), 50, StringAlignment.Far, 8, false));
				}
				else if (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == 2)
				{
					t.NewRow();
					t.Add(PrintFunctions.DoubleText(translator.Translate("Miesiąc sprzedaży", false, false), Utils.ToMonthString(Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Month) + " " + Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year.ToString(), 50, StringAlignment.Far, 8, false));
				}
			}
			if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
			{
				// For advances the date prints unless setting 0 finds it equal to the issue date.
				// A date later than the issue date is labelled as the payment deadline, and an
				// equal or earlier one as the date received.
				if (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) != 0 || (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == 0 && Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]) != Utils.ToDateString(naglowek["DATA_ZALICZKI"])))
				{
					t.NewRow();
					if (Utils.ToDate(naglowek["DATA_ZALICZKI"]) > Utils.ToDate(naglowek["DATA_WYSTAWIENIA"]))
					{
						t.Add(PrintFunctions.DoubleText(translator.Translate("Termin zapłaty zaliczki", false, false), Utils.ToDateString(naglowek["DATA_ZALICZKI"]), 50, StringAlignment.Far, 8, false));
					}
					else
					{
						t.Add(PrintFunctions.DoubleText(translator.Translate("Data otrzymania zaliczki", false, false), Utils.ToDateString(naglowek["DATA_ZALICZKI"]), 50, StringAlignment.Far, 8, false));
					}
				}
			}
			if ( (numerWydruku == 2 && GetParameter("Dokument", "JestDuplikat").AsBoolean) || (numerWydruku == 0 && GetParameter("Dokument", "JestDuplikat").AsBoolean && IsMail))
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText("Data duplikatu", Utils.ToDateString(GetParameter("Dokument", "DataDuplikatu").AsDateTime), 50, StringAlignment.Far, 8, false));
			}
			t.Close();
			return t;
		}

		private PrintTable Platnosc()
		{
			PrintTable t = PrintFunctions.Cross();
			// The payment form is left out on the purchase correction note and when it is empty.
			if (Utils.ToLong(naglowek["ID_DOKUMENT"]) != Dokument.DokumentZakupNotaKorygujaca && naglowek["PLATNOSC_IDENTYFIKATOR"].ToString() != "")
			{
				t.NewRow();
				t.Add(PrintFunctions.DoubleText(translator.Translate("Forma płatności", false, false), translator.Translate(naglowek["PLATNOSC_IDENTYFIKATOR"].ToString(), false, false), 50, StringAlignment.Far, 8, false));
			}
			// IloscDniTerminu sets the due-date style: 0 the date, -1 the day count, 1 the date
			// with the count, and 2 hides the row. Any other value prints an empty value. E.g.
			// setting 1 with 14 days gives the date followed by (14 dni).
			if (Dokument.JestTerminPlatnosci(naglowek["ID_DOKUMENT"]) && Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) != 2)
			{
				string nazwaTerminu;
				// Offers print a validity date and advances an advance deadline under the same
				// rules. A paid document prints zapłacono instead of any date.
				if (! Dokument.Oferta(naglowek["ID_DOKUMENT"]))
				{
					if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
					{
						nazwaTerminu = "Termin zaliczki";
					}
					else
					{
						nazwaTerminu = "Termin płatności";
					}
				}
				else
				{
					nazwaTerminu = "Data ważności";
				}
				t.NewRow();
				if (Utils.ToBool(naglowek["ZAPLACONO"]))
				{
					t.Add(PrintFunctions.DoubleText(translator.Translate(nazwaTerminu, false, false), translator.Translate("zapłacono", false, false), 50, StringAlignment.Far, 8, false));
				}
				else
				{
					string nazwaDni = "dni";
					string wartoscTerminu = "";
					// Only a count of exactly 1 uses the singular dzień; every other count, 0
					// included, uses dni.
					if (Utils.ToInt(naglowek["DNI_TERMIN"]) == 1)
					{
						nazwaDni = "dzień";
					}
					switch (Settings.ReadInt("Wydruk", "IloscDniTerminu", 0))
					{
					case 0:
						wartoscTerminu = Utils.ToDateString(naglowek["DATA_TERMIN"]);
						break;
						
					case -1:
						wartoscTerminu = Utils.ToString(naglowek["DNI_TERMIN"]) + " " + translator.Translate(nazwaDni, false, false);
						break;
						
					case 1:
						wartoscTerminu = Utils.ToDateString(naglowek["DATA_TERMIN"]) + " (" + naglowek["DNI_TERMIN"].ToString() + " " + translator.Translate(nazwaDni, false, false) + ")";
						break;
					}
					t.Add(PrintFunctions.DoubleText(translator.Translate(nazwaTerminu, false, false), wartoscTerminu, 50, StringAlignment.Far, 8, false));
				}
			}
			t.Close();
			return t;
		}

		private PrintTable Pozycje()
		{
			// For each column that KolumnaWidoczna allows, the grid prints one header cell and one
			// cell per item, in kolumny order. The purchase correction note instead prints two
			// text columns, NOTA_KORYGOWANA and NOTA_PRAWIDLOWA.
			PrintTable t = PrintFunctions.Table();
			t.NewRow();
			if (Utils.ToLong(naglowek["ID_DOKUMENT"]) != Dokument.DokumentZakupNotaKorygujaca)
			{
				foreach (DataRow k in kolumny.Rows)
				{
					if (KolumnaWidoczna(k["NAZWA"].ToString()))
					{
						t.Add(PrintFunctions.HeaderSmall(Tytul(k), Szerokosc(k)), PrintFunctions.Borders, PrintFunctions.Fill);
					}
				}
				foreach (DataRow p in pozycje.Rows)
				{
					t.NewRow();
					foreach (DataRow k in kolumny.Rows)
					{
						if (KolumnaWidoczna(k["NAZWA"].ToString()))
						{
							// On corrections, ordinary rows drop their right border and ROZNICOWA
							// rows their left border. Formatuj also replaces the LP of a ROZNICOWA
							// row with the translated Po: label.
							if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
							{
								if (! Utils.ToBool(p["ROZNICOWA"]))
								{
									t.Add(PrintFunctions.Text(Formatuj(p, k["NAZWA"].ToString()), Szerokosc(k), 0.5f, Wyrownanie(k), Lamanie(k), FontStyle.Regular, 8), PrintFunctions.Borders & ~PrintCellBorders.Right);
								}
								else
								{
									t.Add(PrintFunctions.Text(Formatuj(p, k["NAZWA"].ToString()), Szerokosc(k), 0.5f, Wyrownanie(k), Lamanie(k), FontStyle.Regular, 8), PrintFunctions.Borders & ~PrintCellBorders.Left);
								}
							}
							else
							{
								t.Add(PrintFunctions.Text(Formatuj(p, k["NAZWA"].ToString()), Szerokosc(k), 0.5f, Wyrownanie(k), Lamanie(k), FontStyle.Regular, 8), PrintFunctions.Borders);
							}
						}
					}
				}
			}
			else
			{
				t.Add(PrintFunctions.HeaderSmall("Treść korygowana", 50), PrintFunctions.Borders, PrintFunctions.Fill);
				t.Add(PrintFunctions.HeaderSmall("Treść prawidłowa", 50), PrintFunctions.Borders, PrintFunctions.Fill);
				t.NewRow();
				t.Add(PrintFunctions.Text(naglowek["NOTA_KORYGOWANA"].ToString(), 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintFunctions.Borders);
				t.Add(PrintFunctions.Text(naglowek["NOTA_PRAWIDLOWA"].ToString(), 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintFunctions.Borders);
			}
			t.Close();
			return t;
		}
		
		/// <summary>
		/// Chooses the amounts a summary table shows: Waluta reads the document-currency fields,
		/// while PLN reads the _PLN fields and puts zł in the headings.
		/// </summary>
		private enum WidokZestawieniaVAT
		{
			Waluta,
			PLN
		}

		private PrintTable ZestawienieVAT(int rodzaj, WidokZestawieniaVAT widokZestawieniaVAT)
		{
			string nazwa = "Zestawienie VAT";
			// Only kind 1 gets a suffix: advance invoices, or final invoices that are not
			// corrections. CreatePrint prints the kind-4 summary before it for those documents.
			if (rodzaj == 1)
			{
				if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
				{
					nazwa += " (zaliczka)";
				}
				else if (Dokument.Koncowa(naglowek["ID_DOKUMENT"]) && !Dokument.Korekta(naglowek["ID_DOKUMENT"]))
				{
					nazwa += " (rozliczenie końcowe)";
				}
			}
			nazwa = translator.Translate(nazwa, false, false);
			PrintTable t = PrintFunctions.Table();
			t.NewRow();
			// The label cell is marginesZestawienie wide, so the VAT columns after it sit under
			// the same columns of the item table.
			t.Add(PrintFunctions.Text(nazwa + ":", marginesZestawienie, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
			foreach (DataRow k in kolumny.Rows)
			{
				if ( (KolumnaZestawienieVAT(k["NAZWA"].ToString())) && (KolumnaWidoczna(k["NAZWA"].ToString())) )
				{
					t.Add(PrintFunctions.HeaderSmall(Tytul(k, widokZestawieniaVAT == WidokZestawieniaVAT.PLN), Szerokosc(k)), PrintFunctions.Borders, PrintFunctions.Fill);
				}
			}
			// Only the first matching row carries the W tym label; later rows get an empty cell of
			// the same width. With no rows of this kind, only the heading row is printed.
			bool puste = true;
			foreach (DataRow zv in zestawienieVAT.Rows)
			{
				if (Utils.ToInt(zv["RODZAJ"]) == rodzaj)
				{
					t.NewRow();
					if (puste)
					{
						t.Add(PrintFunctions.Text(translator.Translate("W tym", false, false) + ":", marginesZestawienie, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
					}
					else
					{
						t.Add(PrintFunctions.Text("", marginesZestawienie, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
					}
					foreach (DataRow k in kolumny.Rows)
					{
						if ((KolumnaZestawienieVAT(k["NAZWA"].ToString())) && (KolumnaWidoczna(k["NAZWA"].ToString())))
						{
							t.Add(PrintFunctions.Text(Formatuj(zv, k["NAZWA"].ToString(), widokZestawieniaVAT == WidokZestawieniaVAT.PLN), Szerokosc(k), 0.5f, Wyrownanie(k), Lamanie(k), FontStyle.Regular, 8), PrintFunctions.Borders);
						}
					}
					puste = false;
				}
			}
			t.Close();
			return t;
		}
		
		private PrintTable Podsumowanie(int rodzaj, WidokZestawieniaVAT widokZestawieniaVAT)
		{
			// Returns null for the purchase correction note, which has no totals; CreatePrint adds
			// the result as returned.
			if (Utils.ToLong(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
			{
				return null;
			}
			// Kind 2 is labelled before-correction and kind 3 after-correction. Kind 1 is the
			// difference on corrections and the sum otherwise. KonwersjaKolumnyZestawieniaVAT maps
			// each kind to header fields, e.g. kind 3 reads ROZNICA_NETTO for the net column.
			string nazwa = "Suma";
			if (rodzaj == 2)
			{
				nazwa = "Przed korektą";
			}
			else if (rodzaj == 3)
			{
				nazwa = "Po korekcie";
			}
			else if (rodzaj == 1 && Dokument.Korekta(naglowek["ID_DOKUMENT"]))
			{
				nazwa = "Różnica";
			}
			PrintTable t = PrintFunctions.Table();
			t.NewRow();
			t.Add(PrintFunctions.Text(translator.Translate(nazwa, false, false) + ":", marginesZestawienie, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
			foreach (DataRow k in kolumny.Rows)
			{
				if ((KolumnaZestawienieVAT(k["NAZWA"].ToString())) && (KolumnaWidoczna(k["NAZWA"].ToString())))
				{
					// A total has no single VAT rate, so the rate column prints a dash.
					if (k["NAZWA"].ToString() != "VAT_IDENTYFIKATOR")
					{
						t.Add(PrintFunctions.Text(Formatuj(naglowek, KonwersjaKolumnyZestawieniaVAT(k["NAZWA"].ToString(), rodzaj), widokZestawieniaVAT == WidokZestawieniaVAT.PLN), Szerokosc(k), 0.5f, Wyrownanie(k), Lamanie(k), FontStyle.Regular, 8), PrintFunctions.Borders);
					}
					else
					{
						t.Add(PrintFunctions.Text("-", Szerokosc(k), 0.5f, Wyrownanie(k), Lamanie(k), FontStyle.Regular, 8), PrintFunctions.Borders);
					}
				}
			}
			t.Close();
			return t;
		}

		private PrintTable DoZaplaty()
		{
			if (Utils.ToLong(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
			{
				return null;
			}
			decimal doZaplaty, wpłata;
			string symbolWaluty, identyfikatorWaluty;
			// Currency documents without PLN_NA_WALUTOWYCH use document-currency amounts; all
			// others use the _PLN amounts in zł. The shown amount is DO_ZAPLATY minus WPLATA, e.g.
			// 1000 with 300 paid gives 700.
			if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && !Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]))
			{
				doZaplaty = Utils.ToDecimal(naglowek["DO_ZAPLATY"]) - Utils.ToDecimal(naglowek["WPLATA"]);
				wpłata = Utils.ToDecimal(naglowek["WPLATA"]);
				symbolWaluty = naglowek["WALUTA_SYMBOL"].ToString();
				identyfikatorWaluty = naglowek["WALUTA_IDENTYFIKATOR"].ToString();
			}
			else
			{
				doZaplaty = Utils.ToDecimal(naglowek["DO_ZAPLATY_PLN"]) - Utils.ToDecimal(naglowek["WPLATA_PLN"]);
				wpłata = Utils.ToDecimal(naglowek["WPLATA_PLN"]);
				symbolWaluty = "zł";
				identyfikatorWaluty = "PLN";
			}
			PrintTable s = PrintFunctions.Cross();
			s.NewRow();
			s.Add(PrintFunctions.Space());
			// A paid-in line appears only when something was paid. A non-negative remainder on a
			// non-warehouse document is then labelled Pozostało do zapłaty.
			if (wpłata != 0)
			{
				s.NewRow();
				s.Add(PrintFunctions.DoubleText(translator.Translate("Wpłacono", false, false), Utils.ToCurrencyString(wpłata, 2) + " " + symbolWaluty, 100, StringAlignment.Near, 8, false));
			}
			s.NewRow();
			// Warehouse documents show a document sum. A non-negative amount is an advance, paid
			// or due. A negative one is printed as a positive refund, e.g. -50 prints 50 under
			// Zwrócono or Do zwrotu, depending on ZAPLACONO.
			if (Dokument.Magazyn(naglowek["ID_DOKUMENT"]))
			{
				s.Add(PrintFunctions.DoubleText(translator.Translate("Suma dokumentu", false, false), Utils.ToCurrencyString(doZaplaty, 2) + " " + symbolWaluty, 100, StringAlignment.Near, 11, false));
			}
			else if (doZaplaty >= 0)
			{
				if (wpłata != 0)
				{
					s.Add(PrintFunctions.DoubleText(translator.Translate("Pozostało do zapłaty", false, false), Utils.ToCurrencyString(doZaplaty, 2) + " " + symbolWaluty, 100, StringAlignment.Near, 11, false));
				}
				else if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
				{
					s.Add(PrintFunctions.DoubleText(translator.Translate("Kwota zaliczki", false, false), Utils.ToCurrencyString(doZaplaty, 2) + " " + symbolWaluty, 100, StringAlignment.Near, 11, false));
				}
				else if (Utils.ToBool(naglowek["ZAPLACONO"]))
				{
					s.Add(PrintFunctions.DoubleText(translator.Translate("Zapłacono", false, false), Utils.ToCurrencyString(doZaplaty, 2) + " " + symbolWaluty, 100, StringAlignment.Near, 11, false));
				}
				else
				{
					s.Add(PrintFunctions.DoubleText(translator.Translate("Do zapłaty", false, false), Utils.ToCurrencyString(doZaplaty, 2) + " " + symbolWaluty, 100, StringAlignment.Near, 11, false));
				}
			}
			else if (Utils.ToBool(naglowek["ZAPLACONO"]))
			{
				s.Add(PrintFunctions.DoubleText(translator.Translate("Zwrócono", false, false), Utils.ToCurrencyString(-Utils.ToDecimal(doZaplaty), 2) + " " + symbolWaluty, 100, StringAlignment.Near, 11, false));
			}
			else
			{
				s.Add(PrintFunctions.DoubleText(translator.Translate("Do zwrotu", false, false), Utils.ToCurrencyString(-Utils.ToDecimal(doZaplaty), 2) + " " + symbolWaluty, 100, StringAlignment.Near, 11, false));
			}
			// The amount in words is printed only when the print is not translated. It uses the
			// absolute value and the currency identifier chosen above.
			if (!translator.IsTranslate)
			{
				s.NewRow();
				s.Add(PrintFunctions.DoubleText("Słownie", Utils.ToAmountInWords(System.Math.Abs(doZaplaty), identyfikatorWaluty, true), 100, StringAlignment.Near, 8, false));
			}
			s.Close();
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			t.Add(s);
			// The PLN block appears for a non-PLN currency document in two cases. Either
			// DrukujZestawienieVATPLN is on for a non-export document that is not an
			// intra-community delivery (or is one with DrukujKursWDT on), or the header has
			// PLN_NA_WALUTOWYCH set.
			if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && 
			    naglowek["WALUTA_IDENTYFIKATOR"].ToString() != "PLN" && 
			    (
			        (
			            Settings.ReadBool("Wydruk", "DrukujZestawienieVATPLN", false) && 
			            !Dokument.Eksport(naglowek["ID_DOKUMENT"]) &&
			            (
			                !Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"])
			                ||
			                (
			                    Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && 
			                    Settings.ReadBool("Wydruk", "DrukujKursWDT", false)
			                )
			            )
			        )
			        || 
			        (
			            Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && 
			            Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]) && 
			            naglowek["WALUTA_IDENTYFIKATOR"].ToString() != "PLN"
			        )
			    )
			   )
			{
				t.NewRow();
				t.Add(PrintFunctions.Space());
				if (!Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]))
				{
					// A correction whose exchange rate changed shows the earlier rate, table and
					// date, then the PLN value at the current rate. Otherwise one block gives the
					// PLN value with its rate, table and date.
					if (Dokument.Korekta(naglowek["ID_DOKUMENT"]) && Utils.ToDecimal(naglowek["WALUTA_KURS"]) != Utils.ToDecimal(naglowek["WALUTA_KURS_KOREKTA"]))
					{
						PrintTable p1 = PrintFunctions.Cross();
						p1.NewRow();
						p1.Add(PrintFunctions.DoubleText(translator.Translate("Przed korektą zastosowano kurs", true, false), Utils.ToCurrencyString(naglowek["WALUTA_KURS_KOREKTA"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
						p1.Add(PrintFunctions.DoubleText(translator.Translate("według tabeli kursowej", true, false), naglowek["WALUTA_TABELA_KOREKTA"]?.ToString() + " ", 100, StringAlignment.Near, 8, false));
						p1.Add(PrintFunctions.DoubleText(translator.Translate("z dnia", true, false), Utils.ToDateString(naglowek["WALUTA_DATA_KOREKTA"]), 100, StringAlignment.Near, 8, false));
						p1.Close();
						PrintTable p2 = PrintFunctions.Cross();
						p2.NewRow();
						p2.Add(PrintFunctions.DoubleText(translator.Translate("Wartość w PLN po korekcie", true, false), Utils.ToCurrencyString(naglowek["SUMA_BRUTTO_PLN"], 2) + " zł ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("według kursu", true, false), Utils.ToCurrencyString(naglowek["WALUTA_KURS"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("według tabeli kursowej", true, false), naglowek["WALUTA_TABELA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("z dnia", true, false), Utils.ToDateString(naglowek["WALUTA_DATA"]), 100, StringAlignment.Near, 8, false));
						p2.Close();
						t.NewRow();
						t.Add(p1);
						t.NewRow();
						t.Add(p2);
					}
					else
					{
						if (translator.IsTranslate && translator.IsMultiLanguage)
						{
							PrintTable p = PrintFunctions.Cross();
							p.NewRow();
							p.Add(PrintFunctions.DoubleText("Wartość w PLN", Utils.ToCurrencyString(naglowek["SUMA_BRUTTO_PLN"], 2) + " zł ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("według kursu", Utils.ToCurrencyString(naglowek["WALUTA_KURS"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("według tabeli kursowej", naglowek["WALUTA_TABELA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("z dnia", Utils.ToDateString(naglowek["WALUTA_DATA"]), 100, StringAlignment.Near, 8, false));
							p.Close();
							t.NewRow();
							t.Add(p);
						}
						PrintTable p2 = PrintFunctions.Cross();
						p2.NewRow();
						p2.Add(PrintFunctions.DoubleText(translator.Translate("Wartość w PLN", true, true), Utils.ToCurrencyString(naglowek["SUMA_BRUTTO_PLN"], 2) + " zł ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("według kursu", true, true), Utils.ToCurrencyString(naglowek["WALUTA_KURS"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("według tabeli kursowej", true, true), naglowek["WALUTA_TABELA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("z dnia", true, true), Utils.ToDateString(naglowek["WALUTA_DATA"]), 100, StringAlignment.Near, 8, false));
						p2.Close();
						t.NewRow();
						t.Add(p2);
					}
					// The PLN amount in words is printed for Polish-only and multi-language
					// prints, not for single-language translations.
					if (!translator.IsTranslate || (translator.IsTranslate && translator.IsMultiLanguage))
					{
						t.NewRow();
						t.Add(PrintFunctions.DoubleText("Słownie w PLN", Utils.ToAmountInWords(Utils.ToDecimal(naglowek["SUMA_BRUTTO_PLN"]), "PLN", true), 100, StringAlignment.Near, 8, false));
					}
				}
				else
				{
					// When the amounts are already in PLN, only the conversion rate is printed,
					// with before and after rates on a correction whose rate changed.
					if (translator.IsTranslate && translator.IsMultiLanguage)
					{
						PrintTable p = PrintFunctions.Cross();
						p.NewRow();
						if (Dokument.Korekta(naglowek["ID_DOKUMENT"]) && Utils.ToDecimal(naglowek["WALUTA_KURS"]) != Utils.ToDecimal(naglowek["WALUTA_KURS_KOREKTA"]))
						{
							p.Add(PrintFunctions.DoubleText("Przed korektą zastosowano kurs", Utils.ToCurrencyString(naglowek["WALUTA_KURS_KOREKTA"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("według tabeli kursowej", naglowek["WALUTA_TABELA_KOREKTA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("z dnia", Utils.ToDateString(naglowek["WALUTA_DATA_KOREKTA"]), 100, StringAlignment.Near, 8, false));
							p.NewRow();
							p.Add(PrintFunctions.DoubleText("Po korekcie zastosowano kurs", Utils.ToCurrencyString(naglowek["WALUTA_KURS"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("według tabeli kursowej", naglowek["WALUTA_TABELA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("z dnia", Utils.ToDateString(naglowek["WALUTA_DATA"]), 100, StringAlignment.Near, 8, false));
						}
						else
						{
							p.Add(PrintFunctions.DoubleText("Do przeliczenia zastosowano kurs", Utils.ToCurrencyString(naglowek["WALUTA_KURS"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("według tabeli kursowej", naglowek["WALUTA_TABELA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
							p.Add(PrintFunctions.DoubleText("z dnia", Utils.ToDateString(naglowek["WALUTA_DATA"]), 100, StringAlignment.Near, 8, false));
						}
						p.Close();
						t.NewRow();
						t.Add(p);
					}
					PrintTable p2 = PrintFunctions.Cross();
					p2.NewRow();
					if (Dokument.Korekta(naglowek["ID_DOKUMENT"]) && Utils.ToDecimal(naglowek["WALUTA_KURS"]) != Utils.ToDecimal(naglowek["WALUTA_KURS_KOREKTA"]))
					{
						p2.Add(PrintFunctions.DoubleText(translator.Translate("Przed korektą zastosowano kurs", true, true), Utils.ToCurrencyString(naglowek["WALUTA_KURS_KOREKTA"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("według tabeli kursowej", true, true), naglowek["WALUTA_TABELA_KOREKTA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("z dnia", true, true), Utils.ToDateString(naglowek["WALUTA_DATA_KOREKTA"]), 100, StringAlignment.Near, 8, false));
						p2.NewRow();
						p2.Add(PrintFunctions.DoubleText(translator.Translate("Po korekcie zastosowano kurs", true, true), Utils.ToCurrencyString(naglowek["WALUTA_KURS"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("według tabeli kursowej", true, true), naglowek["WALUTA_TABELA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("z dnia", true, true), Utils.ToDateString(naglowek["WALUTA_DATA"]), 100, StringAlignment.Near, 8, false));
					}
					else
					{
						p2.Add(PrintFunctions.DoubleText(translator.Translate("Do przeliczenia zastosowano kurs", true, true), Utils.ToCurrencyString(naglowek["WALUTA_KURS"], 4) + " zł ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("według tabeli kursowej", true, true), naglowek["WALUTA_TABELA"].ToString() + " ", 100, StringAlignment.Near, 8, false));
						p2.Add(PrintFunctions.DoubleText(translator.Translate("z dnia", true, true), Utils.ToDateString(naglowek["WALUTA_DATA"]), 100, StringAlignment.Near, 8, false));
					}
					p2.Close();
					t.NewRow();
					t.Add(p2);
				}
			}
			t.Close();
			return t;
		}

		private PrintTable OswiadczeniaRR()
		{
			// Collects every positive POTRACENIE row into one text, one line per row. With several
			// rows, each line gets a dash and the list prints in bold on its own row. With one
			// row, the amount ends the second statement inline.
			string wplata = "";
			DataTable dt = DataBase.Select("*", "POTRACENIE", "WARTOSC > 0 AND ID_NAGLOWEK = " + Id.ToString(), "", "", 0, 0);
			foreach (DataRow c in dt.Rows)
			{
				if (wplata != "")
				{
					wplata += "\r\n";
				}
				if (dt.Rows.Count > 1)
				{
					wplata += "- ";
				}
				wplata += "kwoty " + Utils.ToCurrencyString(c["WARTOSC"], 2) + " zł tytułem wpłaty na " + c["NAZWA"].ToString();
			}
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			// The statement texts are fixed Polish strings that do not go through the translator.
			// The two statements sit in 49-wide cells with a 2-wide spacer between them.
			t.Add(PrintFunctions.Text("Oświadczam, że jestem rolnikiem ryczałtowym zwolnionym od podatku od towarów i usług na podstawie art. 43 ust. 1 pkt 3 ustawy o podatku od towarów i usług.", 49, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
			if (wplata != "")
			{
				t.Add(PrintFunctions.Text("", 2, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
				if (dt.Rows.Count > 1)
				{
					t.Add(PrintFunctions.Text("Oświadczam, że zgodnie z ustawą o funduszach promocji produktów rolno-spożywczych z dnia 22 maja 2009 (Dz. U. nr 97 poz 799 z 2009r.) dokonałem naliczenia i pobrania od sprzedawcy:", 49, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
				}
				else
				{
					t.Add(PrintFunctions.Text("Oświadczam, że zgodnie z ustawą o funduszach promocji produktów rolno-spożywczych z dnia 22 maja 2009 (Dz. U. nr 97 poz 799 z 2009r.) dokonałem naliczenia i pobrania od sprzedawcy " + wplata + ".", 49, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
				}
			}
			if (dt.Rows.Count > 1)
			{
				t.NewRow();
				t.Add(PrintFunctions.Text("", 49, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
				if (wplata != "")
				{
					t.Add(PrintFunctions.Text("", 2, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
					t.Add(PrintFunctions.Text(wplata, 49, 0.5f, StringAlignment.Near, true, FontStyle.Bold, 8));
				}
			}
			t.Close();
			return t;
		}
		
		private PrintTable PodsumowanieJM()
		{
			// Sums ILOSC per unit over all POZYCJA rows of the header, grouped in SQL. E.g. items
			// of 2 szt, 3 szt and 1.5 kg give szt 5 and kg 1.5. The sums are formatted with the
			// PrecyzjaJM setting.
			DataTable dt = DataBase.Select("JM_IDENTYFIKATOR, SUM(ILOSC) AS SUMA", "POZYCJA", "ID_NAGLOWEK = " + Id.ToString(), "", "JM_IDENTYFIKATOR", 0, 0);
			PrintTable t = PrintFunctions.Table();
			t.NewRow();
			t.Add(PrintFunctions.Text(translator.Translate("Podsumowanie ilości według JM", false, false) + ":", 70, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
			t.Add(PrintFunctions.HeaderSmall(translator.Translate("JM", false, false), 15), PrintFunctions.Borders, PrintFunctions.Fill);
			t.Add(PrintFunctions.HeaderSmall(translator.Translate("Razem ilość", false, false), 15), PrintFunctions.Borders, PrintFunctions.Fill);
			foreach (DataRow r in dt.Rows)
			{
				t.NewRow();
				t.Add(PrintFunctions.Text("", 70, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
				t.Add(PrintFunctions.Text(r["JM_IDENTYFIKATOR"].ToString(), 15, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintFunctions.Borders);
				t.Add(PrintFunctions.Text(Utils.ToDoubleString(r["SUMA"].ToString(), Settings.ReadInt("Ogolne", "PrecyzjaJM", 0)), 15, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintFunctions.Borders);
			}
			t.Close();
			return t;
		}

		private PrintTable DodatkoweOpisy()
		{
			DataTable dt = DataBase.Select("*", "DODATKOWY_OPIS", String.Format("ID_NAGLOWEK = {0}", Id), "ID_DODATKOWY_OPIS", "", 0, 0);
			// Returns null when the header has no extra descriptions. Rows print as key and value
			// cells in ID_DODATKOWY_OPIS order, labelled once; the first table row holds only an
			// empty 60-wide cell.
			if (dt.Rows.Count == 0)
			{
				return null;
			}
			PrintTable t = PrintFunctions.Table();
			bool pusta = true;
			t.NewRow();
			t.Add(PrintFunctions.Text("", 60, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
			foreach (DataRow r in dt.Rows)
			{
				t.NewRow();
				if (pusta)
				{
					t.Add(PrintFunctions.Text(translator.Translate("Dodatkowe opisy", false, false) + ":", 60, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
				}
				else
				{
					t.Add(PrintFunctions.Text("", 60, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
				}
				t.Add(PrintFunctions.Text(r["KLUCZ"].ToString(), 15, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintFunctions.Borders);
				t.Add(PrintFunctions.Text(r["WARTOSC"].ToString(), 25, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintFunctions.Borders);
				pusta = false;
			}
			t.Close();
			return t;
		}
		
		private PrintTable Dotyczy()
		{
			// Returns null unless DrukujDaneZrodlowego is on or the document is a correction or a
			// final invoice.
			if (!Settings.ReadBool("Wydruk", "DrukujDaneZrodlowego", false) && !Dokument.Korekta(naglowek["ID_DOKUMENT"]) && !Dokument.Koncowa(naglowek["ID_DOKUMENT"]))
			{
				return null;
			}
			PrintTable t = PrintFunctions.Table();
			t.NewRow();
			t.Add(PrintFunctions.Text(translator.Translate("Dotyczy dokumentów", false, false) + ":", 60, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
			t.Add(PrintFunctions.HeaderSmall(translator.Translate("Dokument", false, false), 40), PrintFunctions.Borders, PrintFunctions.Fill);
			// DOTYCZY_DOKUMENTOW is a comma-separated list printed one trimmed entry per row, e.g.
			// "A/1, B/2" gives rows A/1 and B/2. An empty value still yields one empty row.
			string[] a = naglowek["DOTYCZY_DOKUMENTOW"].ToString().Split(new char[] {','});
			for (int i = 0; i < a.Length; i++)
			{
				t.NewRow();
				t.Add(PrintFunctions.Text("", 60, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
				t.Add(PrintFunctions.Text(a[i].Trim(), 40, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintFunctions.Borders);
			}
			t.Close();
			return t;
		}

		private PrintTable Podpisy()
		{
			// Returns null when neither signature is enabled. Otherwise both cells are added, and
			// a disabled side stays empty.
			if (!Settings.ReadBool("Wydruk", "DrukujOdbiorce", false) && !Settings.ReadBool("Wydruk", "DrukujWystawce", false))
			{
				return null;
			}
			string lewyPodpis = "";
			string prawyPodpis = "";
			string txt1 = translator.Translate("Podpis osoby upoważnionej do odbioru dokumentu", true, false);
			string txt2 = translator.Translate("Podpis osoby upoważnionej do wystawienia dokumentu", true, false);
			// Each signature line grows one underscore at a time until WrapWord would break it
			// within the caption's measured width, less 0.5. E.g. if 40 underscores fit and 41
			// wrap, the line has 40, so the line matches the caption's width.
			float width1 = PrintManager.Printer.TextWidth(txt1, 49) - 0.5f;
			float width2 = PrintManager.Printer.TextWidth(txt2, 49) - 0.5f;
			string slinia1 = "";
			string slinia2 = "";
			while (PrintManager.Printer.WrapWord(slinia1 + "_", width1).IndexOf("\n") < 0)
			{
				slinia1 = slinia1 + "_";
			}
			slinia1 = slinia1 + "\n";
			while (PrintManager.Printer.WrapWord(slinia2 + "_", width2).IndexOf("\n") < 0)
			{
				slinia2 = slinia2 + "_";
			}
			slinia2 = slinia2 + "\n";
			
			if (Settings.ReadBool("Wydruk", "DrukujOdbiorce", false))
			{
				// On the purchase correction note, the receiver side gains an agreement line and
				// the issuer side a blank line. This keeps one extra line on each side above the
				// signature lines.
				if (Utils.ToLong(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
				{
					lewyPodpis += "Zgadzam się z treścią noty korygującej\n";
				}
				lewyPodpis += naglowek["OSOBA_ODBIERAJACA"].ToString();
				lewyPodpis += "\n\n";
				lewyPodpis += slinia1;
				lewyPodpis += PrintManager.Printer.WrapLine(txt1, 50);
			}
			if (Settings.ReadBool("Wydruk", "DrukujWystawce", false))
			{
				if (Utils.ToLong(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
				{
					prawyPodpis += "\n";
				}
				prawyPodpis += naglowek["OSOBA_WYSTAWIAJACA"].ToString();
				prawyPodpis += "\n\n";
				prawyPodpis += slinia2;
				prawyPodpis += PrintManager.Printer.WrapLine(txt2, 50);
			}
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.Add(PrintFunctions.Space());
			t.NewRow();
			t.Add(PrintFunctions.Text(lewyPodpis, 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular, 8));
			t.Add(PrintFunctions.Text(prawyPodpis, 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular, 8));
			t.Close();
			return t;
		}
		
		private PrintTable Pieczec()
		{
			// Same layout as Logo, using the stamp image and the PieczecSzerokosc and
			// PieczecRownaj settings.
			if (!Settings.ReadBool("Wydruk", "JestPieczec", false))
			{
				return null;
			}
			System.IO.Stream stream = Store.ReadStream("Wydruk.Pieczec");
			if (stream == null)
			{
				return null;
			}
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			float w = Settings.ReadFloat("Wydruk", "PieczecSzerokosc", 0);
			switch (Settings.ReadInt("Wydruk", "PieczecRownaj", 0))
			{
			case 0:
				t.Add(new PrintImage(PrintManager.Printer, stream, w));
				t.Add(PrintFunctions.Text("", 100 - w, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				break;
				
			case 1:
				t.Add(PrintFunctions.Text("", (100 - w) / 2, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				t.Add(new PrintImage(PrintManager.Printer, stream, w));
				t.Add(PrintFunctions.Text("", (100 - w) / 2, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				break;
				
			case 2:
				t.Add(PrintFunctions.Text("", 100 - w, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
				t.Add(new PrintImage(PrintManager.Printer, stream, w));
				break;
			}
			t.Close();
			return t;
		}

		private PrintTable KodQR()
		{
			// The code is printed only for documents that are not purchases and have a KSeF
			// reference number, and not when Utils.IsCocoa is true.
			if (Dokument.Zakup(naglowek["ID_DOKUMENT"]))
			{
				return null;
			}
			if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]).Length == 0)
			{
				return null;
			}
			if (Utils.IsCocoa)
			{
				return null;
			}
			// KSEF_HASH is turned from Base64 into its URL-safe form: + becomes -, / becomes _,
			// and trailing = padding is dropped.
			string hash = naglowek["KSEF_HASH"].ToString().Replace('+', '-').Replace('/', '_').TrimEnd(new char[] { '=' });
			string nip;
			// For sales the NIP in the link comes from FIRMA_NIP, otherwise from PLATNIK_NIP, in
			// both cases passed through Utils.OnlyNumbers.
			if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
			{
				nip = Utils.OnlyNumbers(naglowek["FIRMA_NIP"]);
			}
			else
			{
				nip = Utils.OnlyNumbers(naglowek["PLATNIK_NIP"]);
			}
			// The link joins the fixed base address, the NIP, the issue date formatted dd-MM-yyyy
			// and the hash, separated by slashes.
			string adres = "https://qr.ksef.mf.gov.pl/invoice/" + nip + "/" + Utils.ToDate(naglowek["DATA_WYSTAWIENIA"]).ToString("dd-MM-yyyy") + "/" + hash;
			
			// QRCoder encodes the link with medium error correction at 20 pixels per module. The
			// image is printed 20 units wide after a Space.
			var qrGenerator = new QRCoder.QRCodeGenerator();
			var qrCodeData = qrGenerator.CreateQrCode(adres, QRCoder.QRCodeGenerator.ECCLevel.M);
			QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
			var qrCodeImage = qrCode.GetGraphic(20);
			
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.NewRow();
			t.Add(new PrintImage(PrintManager.Printer, qrCodeImage, 20));
			t.Close();
			return t;
		}

		private PrintTable Informacja()
		{
			// Prints the document type's INFORMACJA, translated and centred, after a Space. Blank
			// or whitespace-only text gives null.
			if (dokument["INFORMACJA"].ToString().Trim().Length == 0)
			{
				return null;
			}
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.NewRow();
			t.Add(PrintFunctions.Text(translator.Translate(dokument["INFORMACJA"].ToString(), false, false), 100, 0.5f, StringAlignment.Center, true, FontStyle.Regular, 8));
			t.Close();
			return t;
		}
		
		private PrintTable Zwolnienie()
		{
			// Needs both an exempt item (jestZwolnienie) and a non-blank ZWOLNIENIE text on the
			// document type; either missing gives null.
			if (! jestZwolnienie)
			{
				return null;
			}
			if (dokument["ZWOLNIENIE"].ToString().Trim().Length == 0)
			{
				return null;
			}
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.NewRow();
			t.Add(PrintFunctions.Text(translator.Translate(dokument["ZWOLNIENIE"].ToString(), false, false), 100, 0.5f, StringAlignment.Center, true, FontStyle.Regular, 8));
			t.Close();
			return t;
		}
		
		private PrintTable Uwagi1()
		{
			// Prints the document type's UWAGI without translation; Uwagi2 prints the header's own
			// UWAGI at the end of the page.
			if (dokument["UWAGI"].ToString().Trim().Length == 0)
			{
				return null;
			}
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.NewRow();
			t.Add(PrintFunctions.Text(dokument["UWAGI"].ToString(), 100, 0.5f, StringAlignment.Center, true, FontStyle.Regular, 8));
			t.Close();
			return t;
		}

		private PrintTable Uwagi2()
		{
			if (naglowek["UWAGI"].ToString().Trim().Length == 0)
			{
				return null;
			}
			int sizeUwagi = 8;
			// RozmiarUwag 0 gives 6 pt and 2 gives 10 pt; any other value keeps 8 pt.
			switch (Settings.ReadInt("Wydruk", "RozmiarUwag", 0))
			{
			case 0:
				sizeUwagi = 6;
				break;
				
			case 2:
				sizeUwagi = 10;
				break;
			}
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.NewRow();
			// WyrownanieUwag is cast straight to StringAlignment, where 0 is Near, 1 Center and 2
			// Far.
			t.Add(PrintFunctions.Text(naglowek["UWAGI"].ToString(), 100, 0.5f, (StringAlignment) Settings.ReadInt("Wydruk", "WyrownanieUwag", 0), true, FontStyle.Regular, sizeUwagi));
			t.Close();
			return t;
		}

		private bool JestWystawca()
		{
			// True for outgoing documents when any of the Wystawca Nazwa, Adres, Kod or
			// Miejscowosc settings is non-empty. Szablon1 then adds the Wystawca block, and
			// Sprzedawca leaves out the contact details.
			return Dokument.Rozchod(naglowek["ID_DOKUMENT"]) && (Settings.ReadString("Wystawca", "Nazwa", "") != "" || Settings.ReadString("Wystawca", "Adres", "") != "" || Settings.ReadString("Wystawca", "Kod", "") != "" || Settings.ReadString("Wystawca", "Miejscowosc", "") != "");
		}
		
		private bool JestNabywca()
		{
			// One non-empty buyer field is enough here. JestAdresat and the header part of
			// JestPodmiot3 need all four address fields.
			return naglowek["PLATNIK_NAZWA"].ToString() != "" || naglowek["PLATNIK_ADRES"].ToString() != "" || naglowek["PLATNIK_KOD"].ToString() != "" || naglowek["PLATNIK_MIEJSCOWOSC"].ToString() != "" || naglowek["PLATNIK_NIP"].ToString() != "" || naglowek["PLATNIK_PESEL"].ToString() != "";
		}
		
		private bool JestAdresat()
		{
			return naglowek["ADRESAT_NAZWA"].ToString() != "" && naglowek["ADRESAT_ADRES"].ToString() != "" && naglowek["ADRESAT_KOD"].ToString() != "" && naglowek["ADRESAT_MIEJSCOWOSC"].ToString() != "";
		}
		
		private bool JestPodmiot3()
		{
			// Also true when the header has any NAGLOWEK_PODMIOT3 rows, counted with a separate
			// query on each call.
			return (naglowek["PODMIOT3_NAZWA"].ToString() != "" && naglowek["PODMIOT3_ADRES"].ToString() != "" && naglowek["PODMIOT3_KOD"].ToString() != "" && naglowek["PODMIOT3_MIEJSCOWOSC"].ToString() != "") || (DataFunctions.Count("NAGLOWEK_PODMIOT3", String.Format("ID_NAGLOWEK = {0}", Id)) > 0);
		}

		private bool KolumnaWidoczna(string nazwa)
		{
			// Decides per document whether a loaded column is shown; names not listed here are
			// never shown. LP and NAZWA always show. Identifier columns need an item with a value
			// and no debit note, and price and value columns need cenyWidoczne.
			bool widoczna = false;

			if (nazwa == "LP")
			{
				widoczna = true;
			}
			else if (nazwa == "NAZWA")
			{
				widoczna = true;
			}
			else if (nazwa == "EAN" && jestEAN && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "KOD" && jestKod && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "GTIN" && jestGTIN && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "PKWIU" && jestPKWiU && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "PKOB" && jestPKOB && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "GTU" && jestGTU && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "PROCEDURA" && jestProcedura && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "CENA" && !cenyBrutto && cenyWidoczne && !notaObciazeniowa && (jestZestawienieVAT || odwrotneObciazenie))
			{
				widoczna = true;
			}
			else if (nazwa == "CENA_BRUTTO" && cenyBrutto && cenyWidoczne && !notaObciazeniowa && !odwrotneObciazenie)
			{
				widoczna = true;
			}
			else if (nazwa == "RABAT" && jestRabat && cenyWidoczne && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "CENA_NETTO_RABAT" && cenyPoRabacie && cenyWidoczne && !cenyBrutto && (jestZestawienieVAT || odwrotneObciazenie))
			{
				widoczna = true;
			}
			else if (nazwa == "CENA_BRUTTO_RABAT" && cenyPoRabacie && cenyWidoczne && cenyBrutto && !odwrotneObciazenie)
			{
				widoczna = true;
			}
			else if (nazwa == "ILOSC" && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "JM_IDENTYFIKATOR" && !notaObciazeniowa)
			{
				widoczna = true;
			}
			else if (nazwa == "WARTOSC_NETTO" && (jestZestawienieVAT || odwrotneObciazenie) && cenyWidoczne)
			{
				widoczna = true;
			}
			else if (nazwa == "VAT_IDENTYFIKATOR" && jestZestawienieVAT && cenyWidoczne)
			{
				widoczna = true;
			}
			else if (nazwa == "WARTOSC_VAT" && jestZestawienieVAT && cenyWidoczne)
			{
				widoczna = true;
			}
			else if (nazwa == "WARTOSC_BRUTTO" && !odwrotneObciazenie && cenyWidoczne)
			{
				widoczna = true;
			}
			return widoczna;
		}
		
		private bool KolumnaZestawienieVAT(string nazwa)
		{
			// The four columns that also appear in the VAT summary and totals tables; the rest of
			// the item grid is left out there.
			return nazwa == "WARTOSC_NETTO" || nazwa == "VAT_IDENTYFIKATOR" || nazwa == "WARTOSC_VAT" || nazwa == "WARTOSC_BRUTTO";
		}

		private string KonwersjaKolumnyZestawieniaVAT(string nazwa, int rodzaj)
		{
			// Maps an item column name to the header field for a totals kind: 4 to SUMA_*_PRZED, 2
			// to PRZED_*, 3 to ROZNICA_*, and any other kind to SUMA_*. E.g. WARTOSC_VAT with kind
			// 1 becomes SUMA_VAT; VAT_IDENTYFIKATOR passes through unchanged.
			if (rodzaj == 4)
			{
				nazwa = nazwa.Replace("WARTOSC_NETTO", "SUMA_NETTO_PRZED");
				nazwa = nazwa.Replace("WARTOSC_VAT", "SUMA_VAT_PRZED");
				nazwa = nazwa.Replace("WARTOSC_BRUTTO", "SUMA_BRUTTO_PRZED");
			}
			else if (rodzaj == 2)
			{
				nazwa = nazwa.Replace("WARTOSC_NETTO", "PRZED_NETTO");
				nazwa = nazwa.Replace("WARTOSC_VAT", "PRZED_VAT");
				nazwa = nazwa.Replace("WARTOSC_BRUTTO", "PRZED_BRUTTO");
			}
			else if (rodzaj == 3)
			{
				nazwa = nazwa.Replace("WARTOSC_NETTO", "ROZNICA_NETTO");
				nazwa = nazwa.Replace("WARTOSC_VAT", "ROZNICA_VAT");
				nazwa = nazwa.Replace("WARTOSC_BRUTTO", "ROZNICA_BRUTTO");
			}
			else
			{
				nazwa = nazwa.Replace("WARTOSC_", "SUMA_");
			}
			return nazwa;
		}

		private string Formatuj(DataRow pozycja, string nazwa, bool pln = false)
		{
			// Formats one cell from an item, VAT-summary or header row. The ReferenceEquals test
			// limits the final-invoice rule to item rows: items flagged DOTYCZY_DOKUMENTU print no
			// price or quantity.
			if (Dokument.Koncowa(naglowek["ID_DOKUMENT"]) && ReferenceEquals(pozycja.Table, pozycje))
			{
				if (Utils.ToBool(pozycja["DOTYCZY_DOKUMENTU"]))
				{
					if (nazwa == "CENA" || nazwa == "CENA_BRUTTO" || nazwa == "ILOSC")
					{
						return "";
					}
				}
			}
			if (nazwa == "CENA" || nazwa == "CENA_BRUTTO" || nazwa == "CENA_NETTO_RABAT" || nazwa == "CENA_BRUTTO_RABAT")
			{
				// With pln set, the field name gets a _PLN suffix, e.g. CENA reads CENA_PLN.
				// Prices use IloscMiejscCena.LiczbaMiejsc decimals and values use two.
				if (pln)
				{
					return Utils.ToCurrencyString(pozycja[nazwa + "_PLN"], IloscMiejscCena.LiczbaMiejsc);
				}
				else
				{
					return Utils.ToCurrencyString(pozycja[nazwa], IloscMiejscCena.LiczbaMiejsc);
				}
			}
			else if (nazwa == "WARTOSC_NETTO" || nazwa == "WARTOSC_VAT" || nazwa == "WARTOSC_BRUTTO"
			         || nazwa == "SUMA_NETTO" || nazwa == "SUMA_VAT" || nazwa== "SUMA_BRUTTO"
			         || nazwa == "SUMA_NETTO_PRZED" || nazwa == "SUMA_VAT_PRZED" || nazwa == "SUMA_BRUTTO_PRZED"
			         || nazwa == "ROZNICA_NETTO" || nazwa == "ROZNICA_VAT" || nazwa == "ROZNICA_BRUTTO"
			         || nazwa == "ROZNICA_NETTO" || nazwa == "ROZNICA_VAT" || nazwa == "ROZNICA_BRUTTO"
			         || nazwa == "PRZED_NETTO" || nazwa == "PRZED_VAT" || nazwa == "PRZED_BRUTTO"
			         || nazwa == "PRZED_NETTO" || nazwa == "PRZED_VAT" || nazwa == "PRZED_BRUTTO")
			{
				if (pln)
				{
					return Utils.ToCurrencyString(pozycja[nazwa + "_PLN"], 2);
				}
				else
				{
					return Utils.ToCurrencyString(pozycja[nazwa], 2);
				}
			}
			else if (nazwa == "RABAT")
			{
				// A zero discount prints as an empty cell; any other discount prints with one
				// decimal.
				if (Utils.ToDouble(pozycja[nazwa]) != 0)
				{
					return Utils.ToDoubleString(pozycja[nazwa].ToString(), 1);
				}
				else
				{
					return "";
				}
			}
			else if (nazwa == "ILOSC")
			{
				// Quantity precision comes from the PrecyzjaJM setting, the same one
				// PodsumowanieJM uses.
				return Utils.ToCurrencyString(pozycja[nazwa].ToString(), Settings.ReadInt("Ogolne", "PrecyzjaJM", 0));
			}
			else if (nazwa == "GTU")
			{
				return GTU.Symbol(Utils.ToInt(pozycja[nazwa]));
			}
			else if (nazwa == "PROCEDURA")
			{
				return Procedura.Symbol(Utils.ToInt(pozycja[nazwa]));
			}
			else if (Dokument.Korekta(naglowek["ID_DOKUMENT"]) && nazwa == "LP" && Utils.ToBool(pozycja["ROZNICOWA"]))
			{
				return translator.Translate("Po", false, false) + ":";
			}
			return pozycja[nazwa].ToString();
		}
		
		private string Tytul(DataRow kolumna, bool pln = false)
		{
			// Headings are the column's TYTUL, translated. Price and value headings get the
			// currency symbol in brackets, forced to zł when the PLN view is requested.
			string tytul = kolumna["TYTUL"].ToString();
			string nazwa = kolumna["NAZWA"].ToString();
			string symbolWaluty;
			if (pln)
			{
				symbolWaluty = "zł";
			}
			else
			{
				symbolWaluty = naglowek["WALUTA_SYMBOL"].ToString();
			}
			// Debit notes rename the name and gross-value headings. The KOD heading comes from the
			// Ogolne Cecha setting rather than TYTUL.
			if (nazwa == "NAZWA" && notaObciazeniowa)
			{
				return translator.Translate("Tytuł obciązenia", false, false);
			}
			else if (nazwa == "WARTOSC_BRUTTO" && notaObciazeniowa)
			{
				return translator.Translate("Kwota obciążenia", false, false) + " [" + symbolWaluty + "]";
			}
			else if (nazwa == "CENA" || nazwa == "CENA_BRUTTO" || nazwa == "CENA_NETTO_RABAT" || nazwa == "CENA_BRUTTO_RABAT" || nazwa == "WARTOSC_NETTO" || nazwa == "WARTOSC_VAT" || nazwa == "WARTOSC_BRUTTO")
			{
				return translator.Translate(tytul, false, false) + " [" + symbolWaluty + "]";
			}
			else if (nazwa == "KOD")
			{
				return translator.Translate(Settings.ReadString("Ogolne", "Cecha", ""), false, false);
			}
			return translator.Translate(tytul, false, false);
		}
		
		private float Szerokosc(DataRow kolumna)
		{
			// NAZWA takes the width left by ObliczSzerokoscNazwy. The others are SZEROKOSC times
			// mnoznikKolumn, e.g. 12 at multiplier 0.8 gives 9.6.
			if (kolumna["NAZWA"].ToString() == "NAZWA")
			{
				return szerokoscNazwy;
			}
			else
			{
				return Utils.ToFloat(kolumna["SZEROKOSC"]) * mnoznikKolumn;
			}
		}
		
		private StringAlignment Wyrownanie(DataRow kolumna)
		{
			string nazwa = kolumna["NAZWA"].ToString();
			// LP and the numeric columns are aligned Far, all others Near.
			if (nazwa == "LP" || nazwa == "CENA" || nazwa == "CENA_BRUTTO" || nazwa == "RABAT" || nazwa == "CENA_NETTO_RABAT" || nazwa == "CENA_BRUTTO_RABAT" || nazwa == "ILOSC" || nazwa == "WARTOSC_NETTO" || nazwa == "WARTOSC_VAT" || nazwa == "WARTOSC_BRUTTO")
			{
				return StringAlignment.Far;
			}
			else
			{
				return StringAlignment.Near;
			}
		}
		
		private bool Lamanie(DataRow kolumna)
		{
			string nazwa = kolumna["NAZWA"].ToString();
			// The text-like columns listed here pass true as the wrapping flag to
			// PrintFunctions.Text; all others pass false.
			if (nazwa == "NAZWA" || nazwa == "GTIN" || nazwa == "PKWIU" || nazwa == "PKOB" || nazwa == "KOD" || nazwa == "EAN" || nazwa == "JM_IDENTYFIKATOR")
			{
				return true;
			}
			return false;
		}
		
		private PrintTable Szablon1()
		{
			// Lays out the two-column page head. It puts a party block beside NumerDatyDokumentu,
			// then the optional Wystawca block, then the second party beside Platnosc, and finally
			// the third party beside the addressee. Empty Add() calls fill a cell so every row
			// keeps two columns.
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			// Outgoing documents and the purchase correction note start with the own firm
			// (Sprzedawca). Other incoming documents start with the counterparty when JestNabywca
			// is true, or fall back to the own firm.
			if (Dokument.Rozchod(naglowek["ID_DOKUMENT"]) || Utils.ToLong(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
			{
				t.Add(Sprzedawca());
			}
			else if (JestNabywca())
			{
				t.Add(Nabywca());
			}
			else
			{
				t.Add(Sprzedawca());
			}
			t.Add(NumerDatyDokumentu());
			if (JestWystawca())
			{
				t.NewRow();
				t.Add(PrintFunctions.Space());
				t.Add(PrintFunctions.Space());
				t.NewRow();
				t.Add(Wystawca());
				t.Add();
			}
			t.NewRow();
			t.Add(PrintFunctions.Space());
			t.Add(PrintFunctions.Space());
			t.NewRow();
			// The second party is the counterparty for outgoing documents and the correction note,
			// the own firm for incoming documents with a counterparty, and an empty cell
			// otherwise. When a counterparty exists, each party prints once.
			if ((JestNabywca() && Dokument.Rozchod(naglowek["ID_DOKUMENT"])) || Utils.ToLong(naglowek["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
			{
				t.Add(Nabywca());
			}
			else if (!Dokument.Rozchod(naglowek["ID_DOKUMENT"]) && JestNabywca())
			{
				t.Add(Sprzedawca());
			}
			else
			{
				t.Add();
			}
			t.Add(Platnosc());
			// The third-party and addressee row is added only when one of them exists; the missing
			// side becomes an empty cell.
			if (JestAdresat() || JestPodmiot3())
			{
				t.NewRow();
				t.Add(PrintFunctions.Space());
				t.Add(PrintFunctions.Space());
				t.NewRow();
				
				if (JestPodmiot3())
				{
					t.Add(Podmiot3());
				}
				else
				{
					t.Add();
				}
				if (JestAdresat())
				{
					t.Add(Adresat());
				}
				else
				{
					t.Add();
				}
			}
			t.Close();

			return t;
		}
		
		private void UstawParametry()
		{
			// The language comes from the Jezyk parameter only for non-warehouse currency
			// documents, the one case in which CreateParameters adds it. Everything else prints in
			// Polish.
			if (! (this is WydrukDokumentMagazynowka))
			{
				if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
				{
					translator.Language = (TranslatorLanguage) GetParameter("Dokument", "Jezyk").AsInt;
				}
				else
				{
					translator.Language = TranslatorLanguage.Polish;
				}
			}
			else
			{
				translator.Language = TranslatorLanguage.Polish;
			}
			// The type flags are re-read and the item flags reset before the scan, so a repeated
			// CreatePrint starts from a clean state.
			jestZestawienieVAT = Dokument.JestZestawienieVAT(naglowek["ID_DOKUMENT"]);
			odwrotneObciazenie = Dokument.OdwrotneObciazenie(naglowek["ID_DOKUMENT"]);
			notaObciazeniowa = Dokument.NotaObciazeniowa(naglowek["ID_DOKUMENT"]);
			cenyBrutto = Utils.ToInt(naglowek["WYLICZANIE"]) == 2;
			jestGTIN = false;
			jestKod = false;
			jestEAN = false;
			jestPKWiU = false;
			jestPKOB = false;
			jestGTU = false;
			jestProcedura = false;
			jestRabat = false;
			jestZwolnienie = false;
			// Each flag ORs over all items, so one item with a value shows the column for the
			// whole document, e.g. one GTIN among ten items sets jestGTIN.
			foreach (DataRow r in pozycje.Rows)
			{
				jestGTIN = jestGTIN || r["GTIN"].ToString().Length > 0;
				jestKod = jestKod || r["KOD"].ToString().Length > 0;
				jestEAN = jestEAN || r["EAN"].ToString().Length > 0;
				jestPKWiU = jestPKWiU || r["PKWIU"].ToString().Length > 0;
				jestPKOB = jestPKOB || r["PKOB"].ToString().Length > 0;
				jestGTU = jestGTU || Utils.ToLong(r["GTU"]) != 0;
				jestProcedura = jestProcedura || Utils.ToLong(r["PROCEDURA"]) != 0;
				jestRabat = jestRabat || Utils.ToDouble(r["RABAT"]) > 0;
				jestZwolnienie = jestZwolnienie || Utils.OnlyNumbersAndLetters(r["VAT_IDENTYFIKATOR"]).ToUpper() == "ZW";
			}
			cenyPoRabacie = jestRabat && !Utils.ToBool(naglowek["RABAT_OD_WARTOSCI"]);
		}

		private void ObliczSzerokoscNazwy()
		{
			// Sums the widths of the visible columns other than NAZWA, and NAZWA gets what is left
			// of 100. E.g. a sum of 60 gives NAZWA 40 and multiplier 1. A sum of 90 leaves 10,
			// below the minimum 25, so NAZWA gets 25 and the others scale by 75/90 ≈ 0.833.
			float szerokoscKolumn = 0;
			float szerokoscMinNazwa = 25;

			foreach (DataRow r in kolumny.Rows)
			{
				if (KolumnaWidoczna(r["NAZWA"].ToString()))
				{
					if (r["NAZWA"].ToString() != "NAZWA")
					{
						szerokoscKolumn += Utils.ToFloat(r["SZEROKOSC"]);
					}
				}
			}
			szerokoscNazwy = 100 - szerokoscKolumn;
			if (szerokoscNazwy < szerokoscMinNazwa)
			{
				szerokoscNazwy = szerokoscMinNazwa;
				// The division is reached only when the sum exceeds 75, so szerokoscKolumn is
				// never zero here.
				mnoznikKolumn = (100 - szerokoscMinNazwa) / szerokoscKolumn;
			}
			else
			{
				mnoznikKolumn = 1;
			}
			// marginesZestawienie is 100 minus the scaled widths of the totals columns. These are
			// all four VAT columns when there is a VAT summary; otherwise net value under reverse
			// charge, or gross value without it. E.g. widths 10, 5, 10 and 10 at multiplier 1
			// leave 65.
			marginesZestawienie = 100;
			foreach (DataRow r in kolumny.Rows)
			{
				if ((jestZestawienieVAT && KolumnaZestawienieVAT(r["NAZWA"].ToString())) || (!jestZestawienieVAT && ( (!odwrotneObciazenie && r["NAZWA"].ToString() == "WARTOSC_BRUTTO") || (odwrotneObciazenie && r["NAZWA"].ToString() == "WARTOSC_NETTO") )))
				{
					marginesZestawienie -= Utils.ToFloat(r["SZEROKOSC"]) * mnoznikKolumn;
				}
			}
		}
		
		public override void CreatePrint()
		{
			UstawParametry();
			// UstawParametry has just set the language; foot descriptions are switched off for any
			// print language other than Polish.
			PrintManager.DisableFootDescriptions = translator.Language != TranslatorLanguage.Polish;
			// title keeps the base Title from LoadData. Each pass sets Title to it plus its own
			// suffix, which Replace reads back when naming the file.
			string title = Title;
			bool drukujOryginalKopie;
			
			// Outside mail mode, if no variant is ticked, the original or combined original/copy
			// option is switched on below, so pass 0 can still print.
			if (base.IsMail)
			{
				drukujOryginalKopie = true;
			}
			else
			{
				if (ParameterExists("Dokument", "JestOryginal") && GetParameter("Dokument", "JestOryginal").AsBoolean)
				{
					drukujOryginalKopie = true;
				}
				else if (ParameterExists("Dokument", "JestKopia") && GetParameter("Dokument", "JestKopia").AsBoolean)
				{
					drukujOryginalKopie = true;
				}
				else if (ParameterExists("Dokument", "JestDuplikat") && GetParameter("Dokument", "JestDuplikat").AsBoolean)
				{
					drukujOryginalKopie = true;
				}
				else if (ParameterExists("Dokument", "JestPotwierdzenieDostawaWewnatrzwspolnotowa") && GetParameter("Dokument", "JestPotwierdzenieDostawaWewnatrzwspolnotowa").AsBoolean)
				{
					drukujOryginalKopie = true;
				}
				else if (ParameterExists("Dokument", "JestWZ") && GetParameter("Dokument", "JestWZ").AsBoolean)
				{
					drukujOryginalKopie = true;
				}
				else if (ParameterExists("Dokument", "JestPZ") && GetParameter("Dokument", "JestPZ").AsBoolean)
				{
					drukujOryginalKopie = true;
				}
				else
				{
					drukujOryginalKopie = (ParameterExists("Dokument", "JestOryginalKopia") && GetParameter("Dokument", "JestOryginalKopia").AsBoolean);
				}
			}
			if (!drukujOryginalKopie)
			{
				if (ParameterExists("Dokument", "JestOryginal"))
				{
					SetParameter("Dokument", "JestOryginal", true);
				}
				if (ParameterExists("Dokument", "JestOryginalKopia"))
				{
					SetParameter("Dokument", "JestOryginalKopia", true);
				}
			}
			// Six passes, one per variant. A pass prints only when its option exists and is
			// ticked, and mail mode prints pass 0 alone.
			for (numerWydruku = 0; numerWydruku < 6; numerWydruku++)
			{
				// Prices are hidden when DrukujCenyNaWZPZ is off and either the document is a WZ
				// or the pass is 3 or 4; with the setting on they show on every pass. E.g. with
				// the setting off, pass 4 hides prices.
				cenyWidoczne = (!Settings.ReadBool("Wydruk", "DrukujCenyNaWZPZ", false) && Dokument.WZ(naglowek["ID_DOKUMENT"])) || (!Settings.ReadBool("Wydruk", "DrukujCenyNaWZPZ", false) && (numerWydruku == 3 || numerWydruku == 4)) || (!Settings.ReadBool("Wydruk", "DrukujCenyNaWZPZ", false) && Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && numerWydruku == 3);
				cenyWidoczne = !cenyWidoczne;
				// Widths depend on cenyWidoczne through KolumnaWidoczna, so they are recomputed on
				// every pass.
				ObliczSzerokoscNazwy();
				if ( (!base.IsMail && numerWydruku == 0 && ParameterExists("Dokument", "JestOryginal") && GetParameter("Dokument", "JestOryginal").AsBoolean) ||
				   (!base.IsMail && numerWydruku == 1 && ParameterExists("Dokument", "JestKopia") && GetParameter("Dokument", "JestKopia").AsBoolean) ||
				   (!base.IsMail && numerWydruku == 2 && ParameterExists("Dokument", "JestDuplikat") && GetParameter("Dokument", "JestDuplikat").AsBoolean) ||
				   (!base.IsMail && numerWydruku == 3 && ParameterExists("Dokument", "JestPotwierdzenieDostawaWewnatrzwspolnotowa") && GetParameter("Dokument", "JestPotwierdzenieDostawaWewnatrzwspolnotowa").AsBoolean) ||
				   (!base.IsMail && numerWydruku == 4 && ParameterExists("Dokument", "JestWZ") && GetParameter("Dokument", "JestWZ").AsBoolean) ||
				   (!base.IsMail && numerWydruku == 5 && ParameterExists("Dokument", "JestPZ") && GetParameter("Dokument", "JestPZ").AsBoolean) ||
				   (!base.IsMail && numerWydruku == 0 && ParameterExists("Dokument", "JestOryginalKopia") && GetParameter("Dokument", "JestOryginalKopia").AsBoolean) ||
				   (base.IsMail && numerWydruku == 0) )
				{
					string oznaczenie = "";
					// With OryginalKopia on, every pass gets a suffix; with it off, passes 0 and 1
					// get none. Mailed prints never get a suffix, so Title stays the base title.
					if (Settings.ReadBool("Wydruk", "OryginalKopia", false))
					{
						switch (numerWydruku)
						{
						case 0:
							oznaczenie = "oryginał";
							break;
							
						case 1:
							oznaczenie = "kopia";
							break;
							
						case 2:
							oznaczenie = "duplikat";
							break;
							
						case 3:
							oznaczenie = "potwierdzenie";
							break;
							
						case 4:
							oznaczenie = "WZ";
							break;
							
						case 5:
							oznaczenie = "PZ";
							break;
						}
					}
					else
					{
						switch (numerWydruku)
						{
						case 0:
							oznaczenie = "";
							break;
							
						case 1:
							oznaczenie = "";
							break;
							
						case 2:
							oznaczenie = "duplikat";
							break;
							
						case 3:
							oznaczenie = "potwierdzenie";
							break;
							
						case 4:
							oznaczenie = "WZ";
							break;
							
						case 5:
							oznaczenie = "PZ";
							break;
						}
					}
					if (oznaczenie.Length > 0 && ! base.IsMail)
					{
						Title = title + " - " + oznaczenie;
					}
					else
					{
						Title = title;
					}
					BeginDocument();
					// The logo is skipped for documents for which Dokument.OdKontrahenta is true.
					if (!Dokument.OdKontrahenta(naglowek["ID_DOKUMENT"]))
				   	{
						PrintManager.Add(Logo());
					}
					PrintManager.Add(Szablon1());
					PrintManager.Add(PrintFunctions.Space());
					if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
					{
						PrintManager.Add(PrintFunctions.DoubleText(translator.Translate("Powód korekty", false, false), naglowek["POWOD_KOREKTY"].ToString(), 100, StringAlignment.Near, 8, false));
						PrintManager.Add(PrintFunctions.Space());
					}
					PrintManager.Add(Pozycje());
					// Totals, notes and the amount due are printed, except on intra-community
					// deliveries at pass 3 or later. Pass 3 still gets them with DrukujSumy on. &&
					// binds tighter than ||, which gives this reading.
					if (!Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) || (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && numerWydruku < 3 || numerWydruku == 3 && Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && Settings.ReadBool("Wydruk", "DrukujSumy", false)))
					{
						if (cenyWidoczne)
						{
							if (jestZestawienieVAT)
							{
								// Advance and final invoices that are not corrections get an extra
								// kind-4 summary and totals before the main ones.
								if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]) || Dokument.Koncowa(naglowek["ID_DOKUMENT"]))
								{
									if (!Dokument.Korekta(naglowek["ID_DOKUMENT"]))
									{
										PrintManager.Add(PrintFunctions.Space());
										PrintManager.Add(ZestawienieVAT(4, WidokZestawieniaVAT.Waluta));
										PrintManager.Add(PrintFunctions.Space());
										PrintManager.Add(Podsumowanie(4, WidokZestawieniaVAT.Waluta));
									}
								}
								PrintManager.Add(PrintFunctions.Space());
								PrintManager.Add(ZestawienieVAT(1, WidokZestawieniaVAT.Waluta));
								// Corrections add the before-correction and after-correction
								// totals; the kind-1 totals that follow are then labelled as the
								// difference.
								if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
								{
									PrintManager.Add(PrintFunctions.Space());
									PrintManager.Add(Podsumowanie(2, WidokZestawieniaVAT.Waluta));
									PrintManager.Add(Podsumowanie(3, WidokZestawieniaVAT.Waluta));
								}
								PrintManager.Add(PrintFunctions.Space());
								PrintManager.Add(Podsumowanie(1, WidokZestawieniaVAT.Waluta));
							}
							else
							{
								if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
								{
									PrintManager.Add(Podsumowanie(2, WidokZestawieniaVAT.Waluta));
									PrintManager.Add(Podsumowanie(3, WidokZestawieniaVAT.Waluta));
								}
								PrintManager.Add(Podsumowanie(1, WidokZestawieniaVAT.Waluta));
							}
							// A second summary in PLN is added for currency documents when
							// DrukujZestawienieVATPLN is on. Exports, intra-community deliveries
							// and documents without a VAT summary are left out.
							if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && Settings.ReadBool("Wydruk", "DrukujZestawienieVATPLN", false) && !Dokument.Eksport(naglowek["ID_DOKUMENT"]) && ! Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && jestZestawienieVAT)
							{
								PrintManager.Add(PrintFunctions.Space());
								PrintManager.Add(ZestawienieVAT(1, WidokZestawieniaVAT.PLN));
								if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
								{
									PrintManager.Add(PrintFunctions.Space());
									PrintManager.Add(Podsumowanie(2, WidokZestawieniaVAT.PLN));
									PrintManager.Add(Podsumowanie(3, WidokZestawieniaVAT.PLN));
								}
								PrintManager.Add(PrintFunctions.Space());
								PrintManager.Add(Podsumowanie(1, WidokZestawieniaVAT.PLN));
							}
						}
						PrintManager.Add(Informacja());
						PrintManager.Add(Zwolnienie());
						if (cenyWidoczne)
						{
							PrintManager.Add(DoZaplaty());
						}
						PrintManager.Add(Uwagi1());
						if (Dokument.FakturaRR(naglowek["ID_DOKUMENT"]))
						{
							PrintManager.Add(PrintFunctions.Space());
							PrintManager.Add(OswiadczeniaRR());
						}
					}
					// The list of linked documents is added when the header links several
					// documents and the document is not a final invoice; Dotyczy may still return
					// null.
					if (Utils.ToBool(naglowek["DOTYCZY_WIELU"]) && !Dokument.Koncowa(naglowek["ID_DOKUMENT"]))
					{
						PrintManager.Add(PrintFunctions.Space());
						PrintManager.Add(Dotyczy());
					}
					// Quantity totals per unit print on pass 3 of intra-community deliveries and
					// on warehouse documents, in both cases only when SumaJM is on.
					if ( (numerWydruku == 3 && Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"])) || Dokument.Magazyn(naglowek["ID_DOKUMENT"]))
					{
						if (Settings.ReadBool("Wydruk", "SumaJM", false))
						{
							PrintManager.Add(PrintFunctions.Space());
							PrintManager.Add(PodsumowanieJM());
						}
					}
					// These builders can return null; each result is added as returned, after the
					// totals section.
					PrintManager.Add(DodatkoweOpisy());
					PrintManager.Add(Podpisy());
					PrintManager.Add(Pieczec());
					PrintManager.Add(Uwagi2());
					PrintManager.Add(KodQR());
					EndDocument();
				}
			}
		}

		public override void AfterSendMail()
		{
			// Sets WYSLANY on the header for Id after sending; the KSeF checks use the separate
			// WYSLANY_DO_KSEF flag.
			DataBase.Command("UPDATE NAGLOWEK SET WYSLANY = TRUE WHERE ID_NAGLOWEK = " + Id.ToString());
		}
	}
}

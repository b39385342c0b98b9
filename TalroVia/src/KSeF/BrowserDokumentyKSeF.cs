/*
 * A grid over the KSeF invoice table that sorts by issue date, shows document totals, and acts on
 * the selected rows. It can start a download from KSeF, show one invoice, and save invoices to XML
 * files, fetching any XML not yet stored. It can move purchase invoices into the program's
 * documents, settle an invoice, or delete an entry. The constructor registers OdswiezWidok with
 * KSeF.ZmianaStanu. While KSeF is processing, that callback only updates the status line.
 * Otherwise it re-reads the list.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using Galnevex.Library;

namespace TalroVia.KSeF
{
	public class BrowserDokumentyKSeF : Browser
	{
		/// <summary>
		/// The invoices listed in KSeF (_KSEF_DOCUMENT), as KSeF.PobierzFaktury stores them. Rows
		/// come only from KSeF, so there is no adding; editing gives the notes.
		/// </summary>
		public BrowserDokumentyKSeF()
		{
			TableName = "_KSEF_DOCUMENT";
			Title = "KSeF";
			ImageFileName = "ksef.png";
			SortColumn = "ISSUE_DATE";
			SortDescending = true;

			// Editing a row opens the notes editor. Settling goes through RozliczClick and its own
			// editors.
			Editor = typeof(EditorDokumentKSeFInformacje);

			AddColumn("Typ dokumentu", "DOCUMENT_TYPE", new DokumentKSeFTyp());
			// A lookup into _KSEF_DOCUMENT_TYPE. The grid exposes it as
			// _KSEF_DOCUMENT_TYPE_IDENTIFIER, the name that SetDefaultVisible and OpenGrid refer
			// to.
			AddColumn("Rodzaj faktury", "IDENTIFIER", "_KSEF_DOCUMENT_TYPE");
			AddColumn("Numer dokumentu", "INVOICE_NUMBER", GridColumnType.Text);
			AddColumn("Numer KSeF", "KSEF_NUMBER", GridColumnType.Text);
			AddColumn("Data wystawienia", "ISSUE_DATE", GridColumnType.Date);
			AddColumn("Data wystawienia w KSeF", "INVOICING_DATE", GridColumnType.DateTime);
			AddColumn("Data przyjęcia w KSeF", "ACQUISITION_DATE", GridColumnType.DateTime);
			AddColumn("Data zapisu w KSeF", "PERMANENT_STORAGE_DATE", GridColumnType.DateTime);
			AddColumn("Identyfikator nabywcy", "IDENTIFIER_VALUE", GridColumnType.Text);
			AddColumn("Identyfikator kontrahenta", "CONTRACTOR_IDENTIFIER", GridColumnType.Text);
			AddColumn("Nazwa kontrahenta", "CONTRACTOR_NAME", GridColumnType.LongText);
			AddColumn("Wartość netto", "NET_AMOUNT", GridColumnType.Currency);
			AddColumn("Wartość VAT", "VAT_AMOUNT", GridColumnType.Currency);
			AddColumn("Wartość brutto", "GROSS_AMOUNT", GridColumnType.Currency);
			AddColumn("Waluta", "CURRENCY_IDENTIFIER", GridColumnType.Text);
			AddColumn("Pobrano", "DOWNLOADED", GridColumnType.Boolean);
			AddColumn("Rozliczony", "PAID", GridColumnType.Boolean);
			AddColumn("Data rozliczenia", "DATE_PAID", GridColumnType.Date);
			AddColumn("Notatki", "ATTENTION", GridColumnType.LongText);

			AddOption(PobierzKSeFClick, "Pobierz", "refresh.png", "&Pobierz dokumenty z KSeF...", "R,Control", "Kliknij, aby pobrać z KSeF listę dokumentów sprzedaży i zakupu...");
			AddOption(WizualizacjaClick, "Wizualizuj", "dokumenty.png", "&Wizualizuj dokument...", "D,Control", "Kliknij, aby zobaczyć dokument...");
			AddOption(ExportClick, "Zapisz do XML", "ksef.png", "&Zapisz dokument do XML...", "", "Kliknij, aby zapisać zaznaczone dokumenty do plików XML...", false);
			// Purchase invoices become documents of the invoice program; the bill program has none,
			// nor have the books (Ksiegowosc, no NAGLOWEK).
			if (Main.Subtitle != "Rachunek" && DataBase.DataSet.Tables.Contains("NAGLOWEK"))
			{
				AddOption(PrzeniesClick, "Przenieś", "forward.png", "Przenieś do &dokumentów...", "", "Kliknij, aby przenieść zaznaczone dokumenty zakupu do dokumentów...", false);
			}
			AddOptionSeparator();
			AddOption(RozliczClick, "Rozlicz", "rozliczenia.png", "Rozlic&z dokument...", "Z,Control", "Kliknij, aby rozliczyć dokument...");
			AddOption(UsunClick, "Usuń", "delete.png", "&Usuń wpis", "", "Kliknij, aby usunąć wpis z listy...");

			SetLeftTopTreeDate("Daty wystawienia", "ISSUE_DATE", "_KSEF_DOCUMENT");

			SetDefaultVisible("DOCUMENT_TYPE, _KSEF_DOCUMENT_TYPE_IDENTIFIER, INVOICE_NUMBER, KSEF_NUMBER, ISSUE_DATE, CONTRACTOR_NAME, GROSS_AMOUNT, CURRENCY_IDENTIFIER, PAID");
			// Both sums add GROSS_AMOUNT, split by DOCUMENT_TYPE, so sales and purchases are never
			// added together.
			AddSum("Suma sprzedaży brutto", "GROSS_AMOUNT", "", DataFunctions.WhereEquals("DOCUMENT_TYPE", DokumentKSeFTyp.Sprzedaz));
			AddSum("Suma zakupów brutto", "GROSS_AMOUNT", "", DataFunctions.WhereEquals("DOCUMENT_TYPE", DokumentKSeFTyp.Zakup));

			// Rows are only created by a KSeF download and only removed through UsunClick, so the
			// built-in insert, delete and paste are turned off.
			IsInsert = false;
			IsDelete = false;
			IsPaste = false;

			// While KSeF works only the state is shown; when it ends the list is read again.
			TalroVia.KSeF.KSeF.ZmianaStanu = OdswiezWidok;
		}

		/// <summary>
		/// Shows the KSeF status and refreshes statuses only when KSeF is both available and logged
		/// in. Otherwise the information line is left as it is.
		/// </summary>
		private void StatusKSeF()
		{
			if (TalroVia.KSeF.KSeF.Dostepny && TalroVia.KSeF.KSeF.Zalogowany)
			{
				SetInformation(TalroVia.KSeF.KSeF.Oznaczenie, TalroVia.KSeF.KSeF.Status, TalroVia.KSeF.KSeF.Ikona);
				TalroVia.KSeF.KSeF.OdswiezStatusy();
			}
		}

		public override void Open()
		{
			base.Open();
			StatusKSeF();
		}

		/// <summary>
		/// A sort on the lookup column can't be passed through by name. It is replaced by the
		/// qualified T746367966.IDENTIFIER expression, with DESC written into the text itself.
		/// </summary>
		public override void OpenGrid()
		{
			bool InvoiceTypeIdentifierSort = false;
			string dbSortColumn = SortColumn;
			bool dbSortDescending = SortDescending;
			if (SortColumn == "_KSEF_DOCUMENT_TYPE_IDENTIFIER")
			{
				if (SortDescending)
				{
					SortColumn = "T746367966.IDENTIFIER DESC";
				}
				else
				{
					SortColumn = "T746367966.IDENTIFIER";
				}
				// The direction is already part of the expression, so it is cleared here so that
				// the base call does not add it a second time.
				SortDescending = false;
				InvoiceTypeIdentifierSort = true;
			}
			base.OpenGrid();
			// The logical column and direction are restored after loading, so the grid keeps
			// showing the user's sort choice.
			if (InvoiceTypeIdentifierSort)
			{
				SortColumn = dbSortColumn;
				SortDescending = dbSortDescending;
			}
		}

		private void PobierzKSeFClick(object sender, EventArgs e)
		{
			TalroVia.KSeF.KSeF.PobierzFaktury();
		}

		private void PrzeniesClick(object sender, EventArgs e)
		{
			if (SelectedCount == 0)
			{
				Controller.Warning("Nie wybrano żadnych dokumentów do przeniesienia.");
				return;
			}
			// A row counts as a purchase when its buyer identifier equals the company NIP from
			// settings, after Utils.OnlyNumbers.
			string nip = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
			// All selected rows are checked before anything is moved. One sales invoice cancels
			// the whole move.
			foreach (DataRow row in SelectedRows)
			{
				if (row["IDENTIFIER_VALUE"].ToString() != nip)
				{
					if (SelectedCount == 1)
					{
						Controller.Warning("Przeniesieniu podlegają tylko dokumenty zakupu.");
					}
					else
					{
						Controller.Warning($"Dokument o numerze {row["INVOICE_NUMBER"]} nie jest dokumentem zakupu. Przeniesieniu podlegają tylko dokumenty zakupu.");
					}
					return;
				}
			}
			if (SelectedCount == 1)
			{
				if (!Controller.QuestionYesNo("Czy na pewno przenieść dokument?"))
				{
					return;
				}
			}
			else if (SelectedCount > 1)
			{
				if (!Controller.QuestionYesNo("Czy na pewno przenieść dokumenty?"))
				{
					return;
				}
			}
			// All selected ids are handed over in one call, and the list is then reopened to show
			// the result.
			TalroVia.KSeF.KSeF.PrzeniesDoDokumenty(SelectedRowsIds);
			Open();
		}

		private void ExportClick(object sender, EventArgs e)
		{
			if (SelectedCount == 0)
			{
				return;
			}
			// The rows are read again with the type name joined in, because DOKUMENT_NAZWA is
			// needed for the file name pattern.
			DataTable table = DataBase.Select("D.*, T.NAME AS DOKUMENT_NAZWA", "_KSEF_DOCUMENT D LEFT OUTER JOIN _KSEF_DOCUMENT_TYPE T ON T.ID__KSEF_DOCUMENT_TYPE = D.ID__KSEF_DOCUMENT_TYPE", $"D.ID__KSEF_DOCUMENT IN ({base.SelectedRowsIds})", "", "", 0, 0);
			if (table.Rows.Count == 0)
			{
				return;
			}
			string name = "%DOKUMENT_NAZWA% nr %NUMER%";
			// If any selected invoice is not in PLN, the pattern includes the currency for every
			// file.
			foreach (DataRow row in table.Rows)
			{
				if (row["CURRENCY_IDENTIFIER"].ToString() != "PLN")
				{
					name = "%DOKUMENT_NAZWA% nr %NUMER% (%WALUTA%)";
					break;
				}
			}
			// With a single invoice the pattern is filled in before the dialog, so the dialog
			// proposes a real name. With several invoices, the name the user picks is itself
			// treated as a pattern and filled in per row.
			if (table.Rows.Count == 1)
			{
				name = ZamienNazwy(table.Rows[0], name);
			}
			string selectedFileName = Controller.SaveFileBox(name, "Faktura ustrukturyzowana (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", name);
			if (string.IsNullOrEmpty(selectedFileName))
			{
				return;
			}
			new KSeFExport();
			int exported = 0;
			bool cancel = false;
			foreach (DataRow row2 in table.Rows)
			{
				// Invoices without stored XML are fetched from KSeF. A successful fetch is saved
				// back with DOWNLOADED set, so it is not fetched again.
				string xml = row2["XML"].ToString();
				if (xml.Length == 0)
				{
					int delay = 0;
					xml = TalroVia.KSeF.KSeF.PobierzFakture(row2["KSEF_NUMBER"].ToString());
					if (!string.IsNullOrEmpty(xml))
					{
						row2.BeginEdit();
						row2["XML"] = xml;
						row2["DOWNLOADED"] = true;
						DataBase.Post(row2);
					}
					else
					{
						// On failure the wait is taken from the Retry-After header, or 1 second if
						// there is none. The failure also marks the run as incomplete for the
						// final message.
						if (Internet.Headers != null && !string.IsNullOrEmpty(Internet.Headers["Retry-After"]))
						{
							delay = Utils.ToInt(Internet.Headers["Retry-After"]);
						}
						else
						{
							delay = 1;
						}
						cancel = true;
					}
					// The user is only asked when the wait is over a minute. For example,
					// Retry-After 180 gives "3 minuty" and Retry-After 90 gives "90 sekund".
					// Answering yes stops the loop; answering no sleeps the full delay. After a
					// successful fetch the delay stays 0, so there is no pause.
					if (delay > 60)
					{
						string czas;
						if (delay > 120)
						{
							czas = (delay / 60).ToString() + " minuty";
						}
						else
						{
							czas = delay.ToString() + " sekund";
						}
						if (Controller.QuestionYesNo("Z uwagi na limity możliwość pobierania dokumentów została zablokowana przez KSeF na " + czas + ". Czy chcesz przerwać dalsze pobieranie?"))
						{
							break;
						}
					}
					Thread.Sleep(delay * 1000);
				}
				// The fetch can return null or an empty string, and such rows are skipped. The
				// count covers only files actually written, all in the folder the user chose.
				if (xml != null && xml.Length > 0)
				{
					string fileName = ZamienNazwy(row2, Path.GetFileName(selectedFileName));
					File.WriteAllText(Path.Combine(Path.GetDirectoryName(selectedFileName), fileName), xml);
					exported++;
				}
			}
			// Without any failed fetch, the success message is shown. Otherwise the warning
			// depends on whether at least one file was written.
			if (!cancel)
			{
				if (exported == 1)
				{
					Controller.Information("Dokument został zapisany do pliku.");
				}
				else
				{
					Controller.Information("Dokumenty zostały zapisane do plików o nazwach według wprowadzonego wzorca.");
				}
			}
			else if (exported > 0)
			{
				Controller.Warning("Nie udało się zapisać wszystkich wskazanych dokumentów.");
			}
			else
			{
				Controller.Warning("Nie udało się zapisać żadnego dokumentu.");
			}
		}

		/// <summary>
		/// Replaces the four placeholders with the row's values and then passes the result through
		/// Utils.FilterFileName. A pattern with no placeholders comes back only filtered.
		/// </summary>
		private static string ZamienNazwy(DataRow faktura, string wzorzec)
		{
			wzorzec = wzorzec.Replace("%DOKUMENT_NAZWA%", faktura["DOKUMENT_NAZWA"].ToString());
			wzorzec = wzorzec.Replace("%NUMER%", faktura["INVOICE_NUMBER"].ToString());
			wzorzec = wzorzec.Replace("%NUMER_KSEF%", faktura["KSEF_NUMBER"].ToString());
			wzorzec = wzorzec.Replace("%WALUTA%", faktura["CURRENCY_IDENTIFIER"].ToString());
			return Utils.FilterFileName(wzorzec);
		}

		public void WizualizacjaClick(object sender, EventArgs e)
		{
			// Reads the current row from the database rather than the grid, so that the stored XML
			// and INVOICE_HASH are available.
			DataRow faktura = DataBase.TopSelect("*", "_KSEF_DOCUMENT", $"ID__KSEF_DOCUMENT = {Id}", "", "");
			string xml = faktura["XML"].ToString();
			if (xml.Length == 0)
			{
				xml = TalroVia.KSeF.KSeF.PobierzFakture(RowValueAsString("KSEF_NUMBER"));
				faktura.BeginEdit();
				faktura["XML"] = xml;
				faktura["DOWNLOADED"] = true;
				DataBase.Post(faktura);
				if (string.IsNullOrEmpty(xml))
				{
					Controller.Error("Nie udało się pobrać dokumentu.");
					return;
				}
			}
			TalroVia.KSeF.KSeF.Wizualizuj(xml, faktura["KSEF_NUMBER"].ToString(), faktura["INVOICE_HASH"].ToString());
		}

		public void RozliczClick(object sender, EventArgs e)
		{
			// If a header already references this KSeF number, settlement is done through that
			// document's editor. Otherwise (and in the books, which have no NAGLOWEK) only the PAID
			// flag on this entry is edited.
			DataRow naglowek = DataBase.DataSet.Tables.Contains("NAGLOWEK") ? DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereEquals("KSEF_REFERENCE_NUMBER", RowValueAsString("KSEF_NUMBER")), "", "") : null;
			if (naglowek != null)
			{
				// With a linked header, the bill program settles through its receivable editor and
				// the other programs through the document settlement editor. Both are opened on
				// that header's id.
				if (Main.Subtitle == "Rachunek")
				{
					if (Controller.Update(new Rachunek.EditorNaleznosc(), Utils.ToLong(naglowek["ID_NAGLOWEK"])))
					{
						Open();
					}
				}
				else if (Controller.Update(new Faktura.EditorDokumentRozlicz(), Utils.ToLong(naglowek["ID_NAGLOWEK"])))
				{
					Open();
				}
			}
			else if (Controller.Update(new EditorRozliczDokumentKSeF(), base.Id))
			{
				Open();
			}
		}

		public void UsunClick(object sender, EventArgs e)
		{
			if (Controller.QuestionYesNo("Czy na pewno chcesz usunąć zaznaczony wpis?"))
			{
				DataBase.Delete(base.TableName, base.Id);
				Open();
			}
		}

		/// <summary>
		/// Registered as KSeF.ZmianaStanu. It calls SynchronizeOpen only if it is set.
		/// </summary>
		private void OdswiezWidok()
		{
			if (TalroVia.KSeF.KSeF.Przetwarzanie)
			{
				SetInformation(TalroVia.KSeF.KSeF.Oznaczenie, TalroVia.KSeF.KSeF.Status, TalroVia.KSeF.KSeF.Ikona);
				return;
			}
			SynchronizeOpen?.Invoke();
		}
	}
}

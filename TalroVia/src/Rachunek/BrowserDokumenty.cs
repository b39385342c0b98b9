/*
 * Presents the NAGLOWEK document headers as a grid with a BrowserPozycje preview, and attaches the
 * actions that work on the current or selected rows: correcting, realizing proformas, settling,
 * posting to accounting, JPK_FA export, KSeF sending, visualization and XML export. The
 * constructor and DefiniujKolumny set up columns, sums and options once, and AfterSelect then
 * retargets the settle and posting options for each selected row. Paste, Delete and AfterDelete
 * keep accounting postings and linked headers in step with the rows they create or remove. KSeF
 * state reaches the browser through a change handler set in the constructor and through
 * StatusKSeF, which runs after setup and after every Open.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;
using TalroVia.KSeF;

namespace TalroVia.Rachunek
{
	public class BrowserDokumenty : Browser
	{
		/// <summary>
		/// When true, SetRowColor paints unsettled overdue rows red. It is read once from the
		/// PoTerminieNaCzerwono setting at the end of DefiniujKolumny.
		/// </summary>
		private bool wyroznijNierozliczone;

        /// <summary>
        /// Kept so AfterSelect can switch this option between the receivables editor and the
        /// proforma realization editor for each selected row.
        /// </summary>
        private Option optionRozlicz;
        /// <summary>
        /// Kept so AfterSelect can relabel it as posting or unposting, depending on the row's
        /// ZAKSIEGOWANY value.
        /// </summary>
        private Option optionKsiegowanie;

        public BrowserDokumenty()
		{
			TableName = "NAGLOWEK";
			Title = "Dokumenty";
            ImageFileName = "dokumenty.png";
			
			// The default sort is by header ID, newest first, then by issue date. OpenGrid
			// rewrites only the sorts on NUMER, DATA_WYSTAWIENIA and the two overdue columns.
			SortColumn = DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK DESC, DATA_WYSTAWIENIA";
            SortDescending = true;
            
            // While KSeF reports ongoing processing, the handler only shows its label, status and
            // icon. Once processing ends, it invokes SynchronizeOpen, when set, so the browser can
            // pick up the changed KSeF columns.
            KSeF.KSeF.ZmianaStanu = delegate
            {
                if (KSeF.KSeF.Przetwarzanie)
                {
                    SetInformation(KSeF.KSeF.Oznaczenie, KSeF.KSeF.Status, KSeF.KSeF.Ikona);
                }
                else
                {
                    SynchronizeOpen?.Invoke();
                }
            };

            DefiniujKolumny();

            AddGridPreview(new BrowserPozycje(null), "");

			SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NAGLOWEK");
		}

		protected void DefiniujKolumny()
		{
			Editor = typeof(EditorDokument);

            // Loaded without a caption so AfterDelete can read the linked header ID from the
            // current row. The three correction fields at the end are added the same way.
            AddColumn("ID_NAGLOWEK_POWIAZANY");
            AddColumn("Rodzaj dokumentu", "ID_DOKUMENT", new Dokument(false));
            AddColumn("Numer dokumentu", "NUMER", GridColumnType.Text);
            AddColumn("Dotyczy " + Settings.ReadString("Dokumenty", "NumerDodatkowy", ""), "NUMER_DODATKOWY", GridColumnType.Text);
            AddColumn("Osoba wystawiająca", "OSOBA_WYSTAWIAJACA", GridColumnType.Text);
            AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
            AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
            AddColumn("Nazwa nabywcy", "PLATNIK_NAZWA", GridColumnType.Memo);
            AddColumn("NIP nabywcy", "PLATNIK_NIP", GridColumnType.Text);
            AddColumn("PESEL nabywcy", "PLATNIK_PESEL", GridColumnType.Text);
            AddColumn("Adres nabywcy", "PLATNIK_ADRES", GridColumnType.Text);
            AddColumn("Kod pocztowy nabywcy", "PLATNIK_KOD", GridColumnType.Text);
            AddColumn("Miejscowość nabywcy", "PLATNIK_MIEJSCOWOSC", GridColumnType.Text);
            AddColumn("Kraj nabywcy", "PLATNIK_KRAJ", GridColumnType.Text);
            AddColumn("Nabywca będący JST", "JST", GridColumnType.Logic);
            AddColumn("NIP odbiorcy", "PODMIOT3_NIP", GridColumnType.Text);
            AddColumn("Nazwa odbiorcy", "PODMIOT3_NAZWA", GridColumnType.Memo);
            AddColumn("Adres odbiorcy", "PODMIOT3_ADRES", GridColumnType.Text);
            AddColumn("Kod pocztowy odbiorcy", "PODMIOT3_KOD", GridColumnType.Text);
            AddColumn("Miejscowość odbiorcy", "PODMIOT3_MIEJSCOWOSC", GridColumnType.Text);
            AddColumn("Kraj odbiorcy", "PODMIOT3_KRAJ", GridColumnType.Text);
            AddColumn("Rola odbiorcy", "PODMIOT3_ROLA", new Podmiot3Rola());
            AddColumn("Nazwa adresata", "ADRESAT_NAZWA", GridColumnType.Memo);
            AddColumn("Adres adresata", "ADRESAT_ADRES", GridColumnType.Text);
            AddColumn("Kod pocztowy adresata", "ADRESAT_KOD", GridColumnType.Text);
            AddColumn("Miejscowość adresata", "ADRESAT_MIEJSCOWOSC", GridColumnType.Text);
            AddColumn("Kraj adresata", "ADRESAT_KRAJ", GridColumnType.Text);
            AddColumn("E-mail", "ADRESAT_EMAIL", GridColumnType.Text);
            AddColumn("Suma [zł]", "WARTOSC", GridColumnType.Number);
            AddColumn("Suma", "WARTOSC_WALUTA", GridColumnType.Number);
            AddColumn("Symbol waluty", "WALUTA_SYMBOL", GridColumnType.Text);
            AddColumn("Identyfikator waluty", "WALUTA_IDENTYFIKATOR", GridColumnType.Text);
            AddColumn("Kurs walutowy", "WALUTA_KURS", GridColumnType.Rate);
            AddColumn("Forma płatności", "PLATNOSC_IDENTYFIKATOR", GridColumnType.Text);
            AddColumn("Termin płatności", "DATA_TERMIN", GridColumnType.Date);
            AddColumn("Liczba dni terminu płatności", "DNI_TERMIN", GridColumnType.Integer);
            AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.Logic);
            AddColumn("Rozliczony", "ROZLICZONY", GridColumnType.Logic);
            // The overdue columns are SQL expressions, so each engine gets its own date syntax.
            // Example: a document due three days ago with ROZLICZONY false gives PO_TERMINIE true
            // and ILOSC_DNI_PO_TERMINIE 3. Once it is settled, PO_TERMINIE is false and the day
            // count is NULL.
            if (DataBase.DataBaseEngine == DataBaseEngine.MySQL)
            {
                AddColumn(0,  "Przekroczony termin płatności", "DATE(DATA_TERMIN) < DATE(NOW) AND NOT ROZLICZONY", "PO_TERMINIE", GridColumnType.Logic);
                AddColumn(0,  "Liczba dni po terminie", "IF(DATE(DATA_TERMIN) < DATE(NOW) AND NOT ROZLICZONY, DATEDIFF(NOW, DATA_TERMIN), NULL)", "ILOSC_DNI_PO_TERMINIE", GridColumnType.Integer);
            }
            else
            {
                AddColumn(0, "Przekroczony termin płatności", "DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY", "PO_TERMINIE", GridColumnType.Logic);
                AddColumn(0, "Liczba dni po terminie", "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL)", "ILOSC_DNI_PO_TERMINIE", GridColumnType.Integer);
            }
            AddColumn("Status księgowania", "ZAKSIEGOWANY", new StatusKsiegowania());
            AddColumn("Wysłano e-mailem", "WYSLANY", GridColumnType.Logic);
            AddColumn("Fiskalizowany", "FISKALIZOWANY", GridColumnType.Logic);
            AddColumn("Realizowany", "REALIZOWANY", GridColumnType.Logic);
            AddColumn("Status KSeF", "STATUS_KSEF", new KSeF.StatusKSeF());
            AddColumn("Wysłano do KSeF", "WYSLANY_DO_KSEF", GridColumnType.Logic);
            AddColumn("Numer referencyjny KSeF", "KSEF_REFERENCE_NUMBER", GridColumnType.Text);
            AddColumn("Uwagi", "UWAGI", GridColumnType.Memo);
            AddColumn("Notatki", "NOTATKI", GridColumnType.Memo);
            AddColumn("POWOD_KOREKTY");
            AddColumn("NUMER_KOREKTY");
            AddColumn("DATA_KOREKTY");

            // The bottom sum is not added in the BrowserKartotekiDokumenty subclass. Otherwise it
            // totals WARTOSC in złoty and leaves out the proforma document types unless the
            // SumaProforma setting is on.
            if (!(this is BrowserKartotekiDokumenty))
			{
				if (Settings.ReadBool("Dokumenty", "SumaProforma", false))
                {
					AddSum("Podsumowanie", "WARTOSC", "zł", "");
				}
				else
				{
					AddSum("Podsumowanie", "WARTOSC", "zł", "NOT ID_DOKUMENT IN (" + Dokument.Proformy() + ")");
				}
			}

            // Visualization, XML export and sending to KSeF are grouped under the single K&SeF
            // option.
            Options optionsKSeF = new Options();
            optionsKSeF.Add(WizualizujDokumentClick, "Wizualizuj dokument...", "", "", "", "");
            optionsKSeF.Add(ZapiszKSeFDoXMLClick, "Zapisz dokument do XML...", "", "", "", "", false);
            optionsKSeF.AddSeparator();
            optionsKSeF.Add(WyslijDoKSeFClick, "Wyślij dokument do KSeF...", "", "", "", "", false);
            AddOption(optionsKSeF, "K&SeF", "ksef.png", "Krajowy System e-Faktur", "", "", false);

            AddOptionSeparator();

            AddOption(typeof(EditorDokumentKoryguj), OptionActions.New, "&Koryguj", "koryguj.png", "&Koryguj dokument...", "K,Control", "Kliknij, aby wystawić korektę dla dokumentu...");

			AddOption(typeof(EditorDokumentRealizuj), OptionActions.New, "&Realizuj", "realizuj.png", "&Realizuj proformę...", "R,Control", "Kliknij, aby wystawić dokument na podstawie proformy...");

			AddOption(JPKFA4Click, "&JPK_FA", "jpk.png", "Utwórz &JPK_FA...", "L,Control", "Kliknij, aby utworzyć JPK_FA na podstawie zaznaczonych dokumentów...", false);
	
			AddOptionSeparator();

			// Starts as the receivables editor in Edit mode; AfterSelect swaps it for each row.
			optionRozlicz = AddOption(typeof(EditorNaleznosc), OptionActions.Edit, "Rozlic&z", "rozliczenia.png", "Rozlic&z dokument...", "Z,Control", "Kliknij, aby rozliczyć dokument...");

            optionKsiegowanie = AddOption(KsiegowanieClick, "Za&księguj", "ksiegowanie.png", "&Księgowanie dokumentu...", "D,Control", "Kliknij, aby zaksięgować dokument...");

			// Only these columns are visible by default.
			SetDefaultVisible("ID_DOKUMENT, NUMER, DATA_WYSTAWIENIA, PLATNIK_NAZWA, PLATNIK_MIEJSCOWOSC, PLATNOSC_IDENTYFIKATOR, DATA_TERMIN, WARTOSC, STATUS_KSEF");

            wyroznijNierozliczone = Settings.ReadBool("Dokumenty", "PoTerminieNaCzerwono", false);

            // On Cocoa, the KSeF label and status are shown with the fixed ksef.png icon before
            // StatusKSeF runs. StatusKSeF replaces them when KSeF is available and logged in.
            if (Utils.IsCocoa)
            {
                SetInformation(KSeF.KSeF.Oznaczenie, KSeF.KSeF.Status, "ksef.png");
            }

            StatusKSeF();
        }

        /// <summary>
        /// Refreshes the KSeF information display and asks KSeF to refresh document statuses. It
        /// does this only when KSeF is available and a session is logged in, and otherwise leaves
        /// the display as it was. It is called at the end of DefiniujKolumny and after every Open.
        /// </summary>
        private void StatusKSeF()
        {
            if (KSeF.KSeF.Dostepny && KSeF.KSeF.Zalogowany)
            {
                SetInformation(KSeF.KSeF.Oznaczenie, KSeF.KSeF.Status, KSeF.KSeF.Ikona);
                KSeF.KSeF.OdswiezStatusy();
            }
        }

		protected override void Create()
		{
			base.Create();

			// The main document printout takes its caption from the Wydruk/Nazwa setting; the
			// other four printouts have fixed captions.
			AddPrint(Settings.ReadString("Wydruk", "Nazwa", ""), typeof(WydrukDokument), true, false);
			AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewu), false, false);
			AddPrint("Dowód wpłaty KP / BP", typeof(WydrukDowodWplaty), false, false);
			AddPrint("Wezwanie do zapłaty", typeof(WydrukWezwanieDoZaplaty), false, false);
			AddPrint("Nota odsetkowa", typeof(WydrukNotaOdsetkowa), false, false);
		}

		/// <summary>
		/// Copies the clipboard headers as new documents issued on a day the user picks. Their
		/// timestamps continue after the latest document already stored on that day. Each copy gets
		/// a new number and has its settlement, posting and KSeF fields cleared.
		/// </summary>
		public override void Paste()
		{
			Editor editor = new Editor();

            editor.ImageFileName = "dokumenty.png";
			editor.Title = "Dokumenty";
			editor.ButtonText = "&Wklej";

			editor.AddSection("Dane kopiowanych dokumentów");
			editor.AddDataField("Data wystawienia", "DATA", EditorFieldType.DateTime, true, 0, "", DateTime.Now);
				
			// Cancelling the date dialog ends the paste before the clipboard is read.
			if (!Controller.Open(editor))
			{
				return;
			}
			
			Collection<long> identities = Galnevex.Library.Clipboard.Paste(TableName);

			DateTime dataWystawienia;
			// Finds the latest issue timestamp already stored for the chosen day. When there is
			// none, DBNull comes back and the entered date itself becomes the starting point. The
			// sale date below is found the same way.
			object result = DataBase.SimpleSelect("MAX(DATA_WYSTAWIENIA)", "NAGLOWEK", "DATEVALUE(DATA_WYSTAWIENIA) = " + Utils.ToDoubleStringDot(editor["DATA"].AsDateTime.ToOADate(), 2), "", "");
			if (result == DBNull.Value)
			{
				dataWystawienia = editor["DATA"].AsDateTime;
			}
			else
			{
				dataWystawienia = Utils.ToDateTime(result);
			}

            DateTime dataSprzedazy;
            result = DataBase.SimpleSelect("MAX(DATA_SPRZEDAZY)", "NAGLOWEK", "DATEVALUE(DATA_SPRZEDAZY) = " + Utils.ToDoubleStringDot(editor["DATA"].AsDateTime.ToOADate(), 2), "", "");
            if (result == DBNull.Value)
            {
                dataSprzedazy = editor["DATA"].AsDateTime;
            }
            else
            {
                dataSprzedazy = Utils.ToDateTime(result);
            }

            if (identities != null)
			{
				//Wkleja rekord lub rekordy z bufora wymiany danych.

				if (identities.Count > 1)
				{
					// Several documents are pasted inside one transaction so they are committed
					// together. A single document is committed without a transaction.
					DataBase.BeginTransaction();
				}

				GeneratorNumeru generator = new GeneratorNumeru();
				foreach (long identity in identities)
				{
					EditorDokument editorDokument = new EditorDokument();
					editorDokument.Update(identity);

					// Each copy is one second later than the previous one, so copies keep their
					// paste order, but the time never passes into the next day. Example: starting
					// at 10:00:05, three copies get 10:00:06, 10:00:07 and 10:00:08. Starting at
					// 23:59:58, the first copy gets 23:59:59 and later copies keep 23:59:59,
					// because one more second gives a next-day date equal to AddDays(1).Date.
					if (dataWystawienia.AddSeconds(1).Date < dataWystawienia.AddDays(1).Date)
					{
						dataWystawienia = dataWystawienia.AddSeconds(1);
					}
                    editorDokument["DATA_WYSTAWIENIA"].Value = dataWystawienia;

                    if (dataSprzedazy.AddSeconds(1).Date < dataSprzedazy.AddDays(1).Date)
                    {
                        dataSprzedazy = dataSprzedazy.AddSeconds(1);
                    }
                    editorDokument["DATA_SPRZEDAZY"].Value = dataSprzedazy;
                    
                    // Must run after DATA_WYSTAWIENIA is set, because the number is generated from
                    // the document type and the new issue date read back from the editor. One
                    // generator is shared across the whole loop.
                    generator.Generuj(identity, editorDokument["ID_DOKUMENT"].AsLong, editorDokument["DATA_WYSTAWIENIA"].AsDateTime);
					
					editorDokument["NUMER"].Value = generator.Numer;
					editorDokument["NUMER_DZIEN"].Value = generator.Dzien;
					editorDokument["NUMER_MIESIAC"].Value = generator.Miesiac;
					editorDokument["NUMER_ROK"].Value = generator.Rok;

					// Copies start unposted, unrealized, unsent, not fiscalized and unsettled,
					// with no settlement details and no KSeF identity. This keeps a copied invoice
					// from being treated as already sent to KSeF by the checks in
					// WyslijDoKSeFClick.
					editorDokument["ZAKSIEGOWANY"].Value = 0;
					editorDokument["REALIZOWANY"].Value = false;
					editorDokument["WYSLANY"].Value = false;
					editorDokument["FISKALIZOWANY"].Value = false;
					editorDokument["ROZLICZONY"].Value = false;
					
					editorDokument["ROZLICZENIE_DATA"].Value = DBNull.Value;
					editorDokument["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].Value = DBNull.Value;
					editorDokument["ROZLICZENIE_NUMER"].Value = DBNull.Value;

                    editorDokument["KSEF_REFERENCE_NUMBER"].Value = DBNull.Value;
                    editorDokument["ELEMENT_REFERENCE_NUMBER"].Value = DBNull.Value;
                    editorDokument["STATUS_KSEF"].Value = DBNull.Value;
                    editorDokument["WYSLANY_DO_KSEF"].Value = false;
                    editorDokument["KSEF_HASH"].Value = DBNull.Value;
                    editorDokument["SESSION_REFERENCE_NUMBER"].Value = DBNull.Value;

                    editorDokument.Commit();
					
					if (Settings.ReadBool("Ksiegowanie", "AutomatycznaKsiegowanie", false))
					{
						// Zaksięgowuje dany dokument.
						Ksiegowanie.Zaksieguj(identity);
					}
				}

				if (identities.Count > 1)
				{
					DataBase.Commit();
				}

				Open();
			}
		}

		/// <summary>
		/// Left empty, so the base class's after-paste handling does not run; Paste reopens the
		/// browser itself.
		/// </summary>
		public override void AfterPaste(Collection<long> identities)
		{
		}

		/// <summary>
		/// Unposts each selected document from accounting before the rows are removed, whatever the
		/// automatic posting setting is.
		/// </summary>
		public override void Delete()
		{
			foreach (DataRow row in SelectedRows)
			{
				Ksiegowanie.Wyksieguj(Utils.ToLong(row["ID_NAGLOWEK"]));
			}

			base.Delete();
		}

		public override void AfterDelete()
		{
			base.AfterDelete();

			// When the deleted document was created from another header, that header's REALIZOWANY
			// flag is cleared so it counts as not realized again.
			if (Utils.ToLong(Row["ID_NAGLOWEK_POWIAZANY"]) > 0)
			{
				DataBase.Command("UPDATE NAGLOWEK SET REALIZOWANY = FALSE WHERE ID_NAGLOWEK = " + Utils.ToLong(Row["ID_NAGLOWEK_POWIAZANY"]).ToString());
			}
			
			//Wyksięgowuje dany dokument.
			if (Settings.ReadBool("Ksiegowanie", "AutomatycznaKsiegowanie", false))
			{
				Ksiegowanie.Wyksieguj(Id);
			}
		}

		/// <summary>
		/// Only the foreground colour changes. A row turns red when highlighting is on, the
		/// document is unsettled and today is strictly after its due date. Example: a document due
		/// on the 5th shows red from the 6th, but not on the 5th itself.
		/// </summary>
		public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
		{
			if (wyroznijNierozliczone && !Utils.ToBool(dataRow["ROZLICZONY"]))
			{
				if (DateTime.Compare(DateTime.Now.Date, Utils.ToDateTime(dataRow["DATA_TERMIN"]).Date) > 0)
				{
					foreColor = "red";
				}
				else
				{
					foreColor = "";
				}
			}
			else
			{
				foreColor = "";
			}

			backColor = "";
		}

        /// <summary>
        /// Refreshes the KSeF status after the base open, so the status follows each reload.
        /// </summary>
        public override void Open()
        {
            base.Open();

            StatusKSeF();
        }

		/// <summary>
		/// NUMER and DATA_WYSTAWIENIA sorts become issue date plus header ID, so ties on the date
		/// are broken by ID. The overdue columns are sorted by their underlying expressions. The
		/// direction is written into the sort string, so SortDescending is switched off for this
		/// query, and both values are restored afterwards to keep the user's chosen column and
		/// direction.
		/// </summary>
		public override void OpenGrid()
		{
			//Sortuje przeglądarkę poprawnie w przypadku kolumny NUMER (dodając dodatkowo ID_NAGLOWEK).
			bool zmianaSortowania = false;
			// Saved so the rewritten sort is used only for this one query.
			string sortColumn = SortColumn;
			bool sortDescending = SortDescending;
			if (SortColumn == "NUMER" || SortColumn == "DATA_WYSTAWIENIA")
			{
				if (SortDescending)
				{
					SortColumn = "DATA_WYSTAWIENIA DESC, " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK DESC";
				}
				else
				{
					SortColumn = "DATA_WYSTAWIENIA, " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK";
				}
				SortDescending = false;
				
				zmianaSortowania = true;
			}
			else if (SortColumn == "ILOSC_DNI_PO_TERMINIE")
			{
				if (SortDescending)
				{
					SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) DESC";
				}
				else
				{
					SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL)";
				}
				SortDescending = false;
				
				zmianaSortowania = true;
			}
			else if (SortColumn == "PO_TERMINIE")
			{
				if (SortDescending)
				{
					SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY DESC";
				}
				else
				{
					SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY";
				}
				SortDescending = false;
				
				zmianaSortowania = true;
			}
			// Replaces this literal token in the sort text with the NAGLOWEK alias from
			// DataFunctions.Alias before the query runs.
			SortColumn = SortColumn.Replace("T730393937", DataFunctions.Alias("NAGLOWEK"));
	
			base.OpenGrid();
	
			//Przywraca pierwotną wartość właściwości SortColumn.
			if (zmianaSortowania)
			{
				SortColumn = sortColumn;
				SortDescending = sortDescending;
			}
		}

		public override void AfterSelect()
		{
			// With no current row, both options keep their previous setup.
			if (Row == null)
			{
				return;
			}

			// A ZAKSIEGOWANY value of 1 means posted, so the option offers unposting; any other
			// value offers posting. This matches the toggle in KsiegowanieClick.
			if(Utils.ToInt(Row["ZAKSIEGOWANY"]) == 1)
			{
				optionKsiegowanie.Caption = "Wyksięguj";
			}
			else
			{
				optionKsiegowanie.Caption = "Zaksięguj";
			}
			// For a proforma, settling means realizing it as a new document, so the option opens
			// EditorDokumentRealizuj in New mode. Other documents open EditorNaleznosc in Edit
			// mode.
			if (Dokument.Proforma(Row["ID_DOKUMENT"]))
			{
				optionRozlicz.Type = typeof(EditorDokumentRealizuj);
				optionRozlicz.OptionAction = OptionActions.New;
			}
			else
			{
				optionRozlicz.Type = typeof(EditorNaleznosc);
				optionRozlicz.OptionAction = OptionActions.Edit;
			}
		}

		private void JPKFA4Click(object sender, EventArgs e)
		{
			if (SelectedCount == 0)
			{
				Controller.Warning("Nie wybrano żadnych dokumentów.");
				return;
			}
			
			// The earliest and latest issue dates of the selection go into the suggested file
			// name, for example JPK FA 4 <min> <max> <company>.xml, passed through
			// Utils.ToFileName.
			DataRow minMaxDates = DataBase.TopSelect("MIN(DATA_WYSTAWIENIA) AS MIN_DATA, MAX(DATA_WYSTAWIENIA) AS MAX_DATA", "NAGLOWEK", DataFunctions.In("ID_NAGLOWEK", SelectedRows), "", "");
            
			string fileName = Controller.SaveFileBox("Zapis JPK", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", Utils.ToFileName("JPK FA 4 " + Utils.ToDateString(minMaxDates["MIN_DATA"]) + " " + Utils.ToDateString(minMaxDates["MAX_DATA"]) + " " + Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ".xml"));
			// The JPK file is created only when a non-empty file name comes back.
			if (fileName != "")
			{
				JPKFA4 jpk = new JPKFA4();
				jpk.Create(SelectedRows, fileName);
				Controller.Information("Plik JPK został utworzony.");
			}
		}

		private void KsiegowanieClick(object sender, EventArgs e)
		{
			// With no accounting program detected, the option only offers to open the download
			// link and does not attempt posting.
			if (Ksiegowanie.ProgramKsiegowy() == ProgramyKsiegowe.Brak)
			{
				if (Controller.QuestionYesNo("W systemie brak zainstalowanego programu do księgowości. Czy chcesz pobrać oprogramowanie do prowadzenia księgowości?"))
				{
					Links.GoToAccountingSoftware();
				}
			}
			else
			{
				// A configured program without a live connection stops here with an error.
				if(!Ksiegowanie.JestPolaczenie)
				{
					Controller.Error("Brak połączenia z programem księgowym. Sprawdź ustawienia Konfiguracji.");
					return;
				}

				KsiegowanieStatusOperacji statusOperacji;
				// Toggles the current row: a posted document is unposted and any other is posted.
				// The grid is reopened so ZAKSIEGOWANY shows the result before the message
				// appears.
				if (Utils.ToInt(Row["ZAKSIEGOWANY"]) == 1)
				{
					statusOperacji = Ksiegowanie.Wyksieguj(Id);
					OpenGrid();
				}
				else
				{
					statusOperacji = Ksiegowanie.Zaksieguj(Id);
					OpenGrid();
				}
				// Statuses not listed here produce no message.
				switch (statusOperacji)
				{
					case KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu:
						Controller.Warning("Dokument nie podlega księgowaniu.");
						break;
					case KsiegowanieStatusOperacji.Zaksiegowano:
						Controller.Information("Dokument został zaksięgowany.");
						break;
					case KsiegowanieStatusOperacji.Wyksiegowano:
						Controller.Information("Dokument został wyksięgowany.");
						break;
					case KsiegowanieStatusOperacji.OkresZamkniety:
						Controller.Warning("Okres księgowy jest zamknięty.");
						break;
					case KsiegowanieStatusOperacji.Blad:
						Controller.Error("Nie można zaksięgować dokumentu. Prawdopodobnie używasz starej wersji programu księgowego nie kompatybilnego z tym programem lub baza danych programu księgowego jest uszkodzona.");
						break;
				}
			}
		}

        /// <summary>
        /// Sends the selected documents to KSeF only after every one of them passes the checks
        /// below. The first failing document shows a warning and cancels the whole send, so none
        /// are sent.
        /// </summary>
        private void WyslijDoKSeFClick(object sender, EventArgs e)
        {
            if (SelectedCount == 0)
            {
                Controller.Warning("Nie wybrano żadnych dokumentów do wysłania.");
                return;
            }

            // The Wydruk/TrescStopki text is used as the legal basis for VAT exemption. If it is
            // empty, the user can enter it, starting from a prefilled statutory wording. Declining
            // or cancelling ends the send without saving anything.
            if (string.IsNullOrEmpty(Settings.ReadString("Wydruk", "TrescStopki", "")))
            {
                if (Controller.QuestionYesNo("Nie zdefiniowano podstawy prawnej zwolnienia z VAT. Jest to element wymagany w przypadku KSeF. Czy chcesz uzupełnić teraz podstawę prawną?"))
                {
                    Editor editor = new Editor();

                    editor.ImageFileName = "dokumenty.png";
                    editor.Title = "Ustawienia dokumentów";
                    editor.ButtonText = "&Zapisz";
                    editor.AddSection("Podstawa prawna zwolnienia z VAT");
                    editor.AddDataField("Podstawa prawna zwolnienia z VAT", "ZWOLNIENIE", EditorFieldType.Memo,true, 256);
                    editor["ZWOLNIENIE"].Value = "Sprzedawca zwolniony podmiotowo z podatku VAT (podatku od towarów i usług) na podstawie art. 113 ust. 1 i 9 ustawy o podatku od towarów i usług.";
                    if (Controller.Open(editor))
                    {
                        Settings.WriteString("Wydruk", "TrescStopki", editor["ZWOLNIENIE"].AsString);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            // The warnings name the document number only when more than one document is selected.
            foreach (DataRow row in SelectedRows)
            {
                if (Dokument.Proforma(row["ID_DOKUMENT"]))
                {
                    if (SelectedCount == 1)
                    {
                        Controller.Warning("Nie można wysyłać do KSeF dokumentów proforma.");
                    }
                    else
                    {
                        Controller.Warning(string.Format("Dokument o numerze {0} to proforma. Proformy nie podlegają wysyłce do KSeF.", row["NUMER"]));
                    }
                    return;
                }
                if (Utils.ToBool(row["WYSLANY_DO_KSEF"]))
                {
                    if (SelectedCount == 1)
                    {
                        Controller.Warning("Dokument został już wysłany do KSeF.");
                    }
                    else
                    {
                        Controller.Warning(string.Format("Dokument o numerze {0} był już wysłany do KSeF.", row["NUMER"]));
                    }
                    return;
                }
                // Only the date part is compared, so a document dated today passes and one dated
                // tomorrow is rejected.
                if (Utils.ToDate(row["DATA_WYSTAWIENIA"]) > DateTime.Today.Date)
                {
                    if (SelectedCount == 1)
                    {
                        Controller.Warning("Data wystawienia nie może być datą przyszłą. KSeF nie przyjmuje takich faktur.");
                    }
                    else
                    {
                        Controller.Warning(string.Format("Dokument o numerze {0} ma przyszłą datę wystawienia. KSeF nie przyjmuje takich faktur.", row["NUMER"]));
                    }
                    return;
                }
                // A document also counts as already sent if the local KSeF document table holds a
                // type 1 entry with the same number, or if any header with that number is flagged
                // as sent. Quotes in the number are doubled so it stays a valid SQL string
                // literal.
                if (DataBase.TopSelect("*", "_KSEF_DOCUMENT", string.Format("DOCUMENT_TYPE = 1 AND INVOICE_NUMBER = '{0}'", row["NUMER"].ToString().Replace("'", "''")), "", "") != null)
                {
                    if (SelectedCount == 1)
                    {
                        Controller.Warning("Dokument został już wysłany do KSeF.");
                    }
                    else
                    {
                        Controller.Warning(string.Format("Dokument o numerze {0} był już wysłany do KSeF.", row["NUMER"]));
                    }
                    return;
                }
                if (DataBase.TopSelect("*", "NAGLOWEK", string.Format("NUMER = '{0}' AND WYSLANY_DO_KSEF = TRUE", row["NUMER"].ToString().Replace("'", "''")), "", "") != null)
                {
                    if (SelectedCount == 1)
                    {
                        Controller.Warning("Dokument został już wysłany do KSeF.");
                    }
                    else
                    {
                        Controller.Warning(string.Format("Dokument o numerze {0} był już wysłany do KSeF.", row["NUMER"]));
                    }
                    return;
                }
            }
            // The wording of the confirmation depends on how many documents are selected. On yes,
            // all selected IDs are passed to KSeF in one call.
            if (SelectedCount == 1 && Controller.QuestionYesNo("Czy jesteś pewien, że chcesz wysłać zaznaczony dokument do KSeF?") ||
                SelectedCount > 1 && Controller.QuestionYesNo("Czy jesteś pewien, że chcesz wysłać zaznaczone dokumenty do KSeF?"))
            {
                KSeF.KSeF.WyslijFaktury(SelectedRowsIds, null);
            }
        }

        /// <summary>
        /// Visualizes only the current row, read by Id, even when several rows are selected. A
        /// document without a KSeF reference number is still shown, after a warning that this is
        /// only a preview. Its reference and hash are passed as strings.
        /// </summary>
        private void WizualizujDokumentClick(object sender, EventArgs e)
        {
            if (SelectedCount == 0)
            {
                Controller.Warning("Nie wybrano żadnych dokumentów do wizualizacji.");
                return;
            }

            KSeFExport export = new KSeFExport();
            DataRow dokument = DataBase.TopSelect("*", "NAGLOWEK", $"ID_NAGLOWEK = {Id}", "", "");
            if(dokument["KSEF_REFERENCE_NUMBER"].ToString() == "")
            {
                Controller.Warning("Ten dokument nie został wysłany do KSeF. Przedstawiona wizualizacja stanowi jedynie podgląd jak ostatecznie będzie wyglądał w KSeF ten dokument.");
            }
            KSeF.KSeF.Wizualizuj(export.Export(dokument), dokument["KSEF_REFERENCE_NUMBER"].ToString(), dokument["KSEF_HASH"].ToString());
        }

        /// <summary>
        /// Exports every selected document by ID through KSeF.ZapiszFaktury; only an empty
        /// selection is stopped here.
        /// </summary>
        private void ZapiszKSeFDoXMLClick(object sender, EventArgs e)
        {
            if (SelectedCount == 0)
            {
                Controller.Warning("Nie wybrano żadnych dokumentów do zapisu.");
                return;
            }

            KSeF.KSeF.ZapiszFaktury(SelectedRowsIds);
        }
    }
}

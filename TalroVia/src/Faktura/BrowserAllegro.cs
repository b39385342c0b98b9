/*
 * Lists Allegro orders from the ALLEGRO table, filters them by invoiced and canceled state, and
 * runs fetching, document creation, cancellation and e-mail on the selected rows. Create sets up
 * the columns, the filter options, the toolbar actions and the Allegro status callback. Each time
 * the grid opens, OpenGrid turns the filter options into a WHERE condition. Each filter toggle
 * saves its state in Settings under this browser's Name, and Create reads it back with the same
 * keys.
 */
namespace TalroVia.Faktura
{
	using Galnevex.Library;
	using System;
	using System.Data;
	using System.Diagnostics;

	public class BrowserAllegro : Browser
	{
		#region private
		/// <summary>
		/// These filter options are built in Create and read by OpenGrid and the toggle handlers.
		/// They stay null until Create has run, so OpenGrid depends on Create coming first.
		/// </summary>
		private Option optionZafakturowane;
		private Option optionNiezafakturowane;
		private Option optionAnulowane;
		#endregion

		#region protected
		protected override void Create()
		{
			this.TableName = "ALLEGRO";
			this.Title = "Zamówienia Allegro";
			this.ImageFileName = "allegro.png";
			this.SortColumn = "DATA_SPRZEDAZY";
			this.SortDescending = true;
			this.Editor = typeof(EditorAllegro);

			// ZAFAKTUROWANE is computed rather than stored: a row counts as invoiced when
			// ID_NAGLOWEK is non-zero, and a NULL ID_NAGLOWEK yields NULL. It feeds both the grid
			// column and the check in UtworzDokumentyClick.
			this.SQL.AppendLine("SELECT A.*, A.ID_NAGLOWEK <> 0 AS ZAFAKTUROWANE FROM ALLEGRO A");

			this.AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.DateTime);
			this.AddColumn("Użytkownik", "LOGIN", GridColumnType.Text);
			this.AddColumn("Nazwa zamawiającego", "PLATNIK_NAZWA", GridColumnType.TextList);
			this.AddColumn("NIP zamawiającego", "PLATNIK_NIP", GridColumnType.Text);
			this.AddColumn("Adres zamawiającego", "PLATNIK_ADRES", GridColumnType.Text);
			this.AddColumn("Kod pocztowy zamawiającego", "PLATNIK_KOD", GridColumnType.Text);
			this.AddColumn("Miejscowość zamawiającego", "PLATNIK_MIEJSCOWOSC", GridColumnType.Text);
			this.AddColumn("Kraj kontrahenta", "PLATNIK_KRAJ", GridColumnType.Text);
			this.AddColumn("Nazwa odbiorcy", "ADRESAT_NAZWA", GridColumnType.TextList);
			this.AddColumn("Adres odbiorcy", "ADRESAT_ADRES", GridColumnType.Text);
			this.AddColumn("Kod pocztowy odbiorcy", "ADRESAT_KOD", GridColumnType.Text);
			this.AddColumn("Miejscowość odbiorcy", "ADRESAT_MIEJSCOWOSC", GridColumnType.Text);
			this.AddColumn("Kraj odbiorcy", "ADRESAT_KRAJ", GridColumnType.Text);
			this.AddColumn("E-mail", "EMAIL", GridColumnType.Text);
			this.AddColumn("Forma płatności", "PLATNOSC_IDENTYFIKATOR", GridColumnType.Text);
			this.AddColumn("Suma brutto", "WARTOSC_BRUTTO", GridColumnType.Real);
			this.AddColumn("Koszt dostawy", "KOSZT_DOSTAWY", GridColumnType.Real);
			this.AddColumn("Waluta", "WALUTA_IDENTYFIKATOR", GridColumnType.Text);
			this.AddColumn("Faktura", "JEST_FAKTURA", GridColumnType.Bool);
			this.AddColumn("Uwagi", "UWAGI", GridColumnType.TextList);
			this.AddColumn("Zafakturowane", "ZAFAKTUROWANE", GridColumnType.Bool);
			this.AddColumn("Anulowane", "ANULOWANY", GridColumnType.Bool);

			this.AddGridPreview(new GridAllegroPozycje(), "");

			Options optionsFilters = new Options();
			optionZafakturowane = optionsFilters.Add(this.ZafakturowaneClick, "Pokazuj aukcje zafakturowane", "", "", "", "", false);
			// On first use, only uninvoiced, non-canceled orders are shown.
			optionZafakturowane.Check = Settings.ReadBool(this.Name, "Zafakturowane", false);
			optionNiezafakturowane = optionsFilters.Add(this.NiezafakturowaneClick, "Pokazuj aukcje niezafakturowane", "", "", "", "", false);
			optionNiezafakturowane.Check = Settings.ReadBool(this.Name, "Niezafakturowane", true);
			optionsFilters.AddSeparator();
			optionAnulowane = optionsFilters.Add(this.AnulowaneClick, "Pokazuj aukcje anulowane", "", "", "", "", false);
			optionAnulowane.Check = Settings.ReadBool(this.Name, "Anulowane", false);

			this.AddOption(optionsFilters, "Filtry", "filter.png", "Wybierz status wyświetlanych aukcji", "", "", false);
			this.AddOptionSeparator();
			this.AddOption(this.PobierzAukcjeClick, "Pobierz", "allegro.png", "Pobierz dane z Allegro...", "G,Control", "Kliknij, aby pobrać automatycznie dane z allegro...", false);
			this.AddOption(this.UtworzDokumentyClick, "Realizuj", "realizuj.png", "Utwórz dokumenty dla zaznaczonych transakcji...", "R,Control", "Kliknij, aby utworzyć dokumenty dla zaznaczonych transakcji...", false);
			this.AddOption(this.AnulujClick, "Anuluj", "close.png", "Oznacz transakcję jako anulowaną...", "N,Control", "Kliknij, aby oznaczyć transakcję jako anulowaną...", false);
			this.AddOptionSeparator();

			// When Mail/Way equals 1, a mailto link opens the default mail client; any other value
			// uses the SendMail form.
			if (Settings.ReadInt("Mail", "Way", 0) == 1)
				this.AddOption(this.EmailClick, "E-mail", "email.png", "Wyślij e-mail do zamawiającego...", "M,Control", "Kliknij, aby wysłać e-mail do zamawiającego...", true);
			else
				this.AddOption(typeof(SendMail), OptionActions.AddFile, "E-mail", "email.png", "Wyślij e-mail do zamawiającego...", "M,Control", "Kliknij, aby wysłać e-mail do zamawiającego...", true);

			SetLeftTopTreeDate("Daty sprzedaży", "DATA_SPRZEDAZY", "ALLEGRO");
			this.SetDefaultVisible("DATA_SPRZEDAZY, LOGIN, PLATNIK_MIEJSCOWOSC, WARTOSC_BRUTTO, KOSZT_DOSTAWY, WALUTA_IDENTYFIKATOR, JEST_FAKTURA, UWAGI, ZAFAKTUROWANE");
			this.SetInformation(Allegro.Oznaczenie, Allegro.Status, Allegro.Ikona);

			// Allegro calls this when its state changes. While processing runs, the information
			// panel shows the current mark, status and icon. Once processing stops,
			// SynchronizeOpen is invoked, but only if something has subscribed to it.
			Allegro.ZmianaStanu = delegate()
			{
				if (Allegro.Przetwarzanie)
				{
					this.SetInformation(Allegro.Oznaczenie, Allegro.Status, Allegro.Ikona);
				}
				else
				{
					if (this.SynchronizeOpen != null)
						this.SynchronizeOpen();
				}
			};
		}

		#endregion

		#region public
		public override void OpenGrid()
		{
			string filters = "";
			string canceled = "";

			// If both invoicing toggles are checked, or neither is, filters stays empty and no
			// invoicing condition applies. For example, invoiced on and uninvoiced off gives
			// "ID_NAGLOWEK <> 0". NULL is tested explicitly because NULL = 0 never matches in SQL.
			if (optionZafakturowane.Check && !optionNiezafakturowane.Check)
				filters = "ID_NAGLOWEK <> 0";
			else if (!optionZafakturowane.Check && optionNiezafakturowane.Check)
				filters = "(ID_NAGLOWEK IS NULL OR ID_NAGLOWEK = 0)";

			// A NULL ANULOWANY counts as not canceled.
			if (!optionAnulowane.Check)
				canceled = "(ANULOWANY IS NULL OR ANULOWANY = FALSE)";

			// Either condition may be empty; the combined result is stored as where-condition 1
			// before the base class runs the query.
			this.SetWhere(1, DataFunctions.And(filters, canceled));
			base.OpenGrid();
		}

		private void EmailClick(object sender, EventArgs e)
		{
			string email = Row["EMAIL"].ToString();

			// An empty or invalid address is ignored without a message.
			if (Utils.IsEmails(email))
				Process.Start("mailto:" + email);
		}

		private void UtworzDokumentyClick(object sender, EventArgs e)
		{
			if (SelectedCount == 0)
			{
				Controller.Warning("Nie wybrano żadnych transakcji do zafakturowania.");
				return;
			}

			bool okDocumentCreate = false;
			// Every selected row is checked before anything is created, and one row without a
			// currency stops the whole action. DBNull.ToString() returns an empty string, so a
			// NULL currency also fails. One uninvoiced row is enough to proceed: with three rows
			// selected and two already invoiced, all three ids still go to UtworzDokumenty.
			foreach (DataRow rowSelected in SelectedRows)
			{
				if (rowSelected["WALUTA_IDENTYFIKATOR"].ToString() == "")
				{
					Controller.Warning(string.Format("Nie można wygenerować faktur ponieważ transakcja z {0} dla {1} nie ma wskazanej waluty.", Utils.ToDateString(rowSelected["DATA_SPRZEDAZY"]), rowSelected["LOGIN"]));
					return;
				}
				else if (!Utils.ToBool(rowSelected["ZAFAKTUROWANE"]))
				{
					okDocumentCreate = true;
				}
			}

			if (okDocumentCreate)
				Allegro.UtworzDokumenty(SelectedRowsIds);
			else
				Controller.Warning("Dla zaznaczonych transakcji faktury zostały już utworzone.");
		}

		private void AnulujClick(object sender, EventArgs e)
		{
			if (SelectedCount == 0)
			{
				Controller.Warning("Nie wybrano żadnych transakcji do anulowania.");
				return;
			}

			// All selected rows are marked canceled without confirmation. Reopening the grid then
			// hides them unless the canceled filter is on.
			DataBase.Command("UPDATE ALLEGRO SET ANULOWANY = TRUE WHERE ID_ALLEGRO IN (" + SelectedRowsIds + ")");
			Open();
			Controller.Information("Wybrane transakcje zostały anulowane.");
		}

		private void PobierzAukcjeClick(object sender, EventArgs e)
		{
			Allegro.PobierzAukcje(this);
		}

		private void ZafakturowaneClick(object sender, EventArgs e)
		{
			// Each toggle flips its option, saves it under the key that Create reads, and reopens
			// the grid so that OpenGrid rebuilds the filter.
			optionZafakturowane.Check = !optionZafakturowane.Check;
			Settings.WriteBool(this.Name, "Zafakturowane", optionZafakturowane.Check);
			Open();
		}

		private void NiezafakturowaneClick(object sender, EventArgs e)
		{
			optionNiezafakturowane.Check = !optionNiezafakturowane.Check;
			Settings.WriteBool(this.Name, "Niezafakturowane", optionNiezafakturowane.Check);
			Open();
		}

		private void AnulowaneClick(object sender, EventArgs e)
		{
			optionAnulowane.Check = !optionAnulowane.Check;
			Settings.WriteBool(this.Name, "Anulowane", optionAnulowane.Check);
			Open();
		}
		#endregion
	}
}

/*
 * Defines the list view, editor and printout for correction notes stored in table NOTAKORYGUJACA.
 * The browser lists the notes with the newest issue date first, opens EditorNotaKorygujaca to edit
 * one and offers WydrukNotaKorygujaca as its print. The editor fills defaults for a new note and
 * numbers it per calendar year of its issue date. In insert mode it renumbers the note whenever
 * that date changes. The issuer signature is read from the DaneFirmy/Operator setting and written
 * back there on save. The printout reloads the row by Id and stacks four tables: the
 * counterparty's data from the note, the company's data from settings, the corrected and correct
 * text side by side, and the signature block.
 */
namespace TalroVia.Ksiegowosc
{
	using System;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Drawing;
	using Galnevex.Library;

	public class BrowserNotyKorygujace : Browser
	{
		public BrowserNotyKorygujace() : base()
		{
			Title = "Noty korygujące";
			TableName = "NOTAKORYGUJACA";
			SortColumn = "DATA_WYSTAWIENIA";
			// With SortColumn set to DATA_WYSTAWIENIA, a descending sort puts the latest-issued
			// notes at the top.
			SortDescending = true;

			ImageFileName = "notykorygujace.png";
			Editor = typeof(EditorNotaKorygujaca);
		}

		protected override void Create()
		{
			AddColumn("Numer", "NUMER");
			AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
			AddColumn("Dotyczy dokumentu", "DOTYCZY_NUMER");
			AddColumn("Data wystawienia dokumentu", "DOTYCZY_DATA_WYSTAWIENIA", GridColumnType.Date);
			AddColumn("Data sprzedaży dokumentu", "DOTYCZY_DATA_SPRZEDAZY", GridColumnType.Date);
			AddColumn("Kontrahent", "NAZWA", GridColumnType.Text);
			AddColumn("NIP", "NIP");
			AddColumn("Treść korygowana", "TRESC_KORYGOWANA", GridColumnType.Text);
			AddColumn("Treść prawidłowa", "TRESC_PRAWIDLOWA", GridColumnType.Text);
			AddColumn("Podpis odbiorcy", "PODPIS_ODBIORCY");
			AddColumn("Podpis wystawcy", "PODPIS_WYSTAWCY");

			// Only these five columns make up the default visible set. The other columns added
			// above are defined but are not in it.
			SetDefaultVisible("NUMER, DATA_WYSTAWIENIA, DOTYCZY_NUMER, NAZWA, NIP");

			// Adds a date tree over DATA_WYSTAWIENIA of the same table, so the list can be
			// narrowed by issue date.
			SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NOTAKORYGUJACA", null, null);

			AddPrint("Nota korygująca", typeof(WydrukNotaKorygujaca), true, false);
		}
	}

	public class EditorNotaKorygujaca : Editor
	{
		public EditorNotaKorygujaca() : base()
		{
			TableName = "NOTAKORYGUJACA";
			DescriptionColumnName = "NUMER";

			ImageFileName = "notykorygujace.png";
		}

		public override void Create()
		{
			AddSection("Nota korygująca");
			AddDataField("Data wystawienia", "DATA_WYSTAWIENIA", EditorFieldType.Date, true);
			AddDataField("Numer noty korygującej", "NUMER", EditorFieldType.String, true);

			AddSeparator("Dokument korygowany");
			AddDataField("Numer dokumentu", "DOTYCZY_NUMER", EditorFieldType.String, true);
			AddDataField("Data wystawienia dokumentu", "DOTYCZY_DATA_WYSTAWIENIA", EditorFieldType.Date);
			AddDataField("Data sprzedaży dokumentu", "DOTYCZY_DATA_SPRZEDAZY", EditorFieldType.Date);

			AddSection("Kontrahent", "kontrahenci.png");
			// Contractor name field tied by its arguments to the KONTRAHENT table's NAZWA and to
			// BrowserKontrahenci as the picker.
			AddDataField("Nazwa", "NAZWA", "NAZWA", "NAZWA", "KONTRAHENT", "", "NAZWA", true, typeof(BrowserKontrahenci), "NAZWA", true);
			AddDataField("NIP", "NIP", EditorFieldType.Receiver);
			AddDataField("Adres", "ADRES", EditorFieldType.Address, true);
			AddDataField("Kod pocztowy", "KOD_POCZTOWY", EditorFieldType.PostCode, true);
			AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.City, true);

			AddSection("Treść", "notykorygujace.png");
			AddDataField("Treść korygowana", "TRESC_KORYGOWANA", EditorFieldType.Text, true);
			AddDataField("Treść prawidłowa", "TRESC_PRAWIDLOWA", EditorFieldType.Text, true);

			AddSeparator("Podpisy");
			AddDataField("Podpis odbiorcy", "PODPIS_ODBIORCY", EditorFieldType.String);
			AddDataField("Podpis wystawcy", "PODPIS_WYSTAWCY", EditorFieldType.String, true);
		}

		/// <summary>
		/// Sets the note and the corrected document's issue and sale dates all to today with the
		/// time part dropped. NadajNumer must run last because it reads DATA_WYSTAWIENIA set here.
		/// </summary>
		protected override void SetDefault()
		{
			DateTime teraz = DateTime.Now.Date;

			this["DATA_WYSTAWIENIA"].Value = teraz;
			this["DOTYCZY_DATA_WYSTAWIENIA"].Value = teraz;
			this["DOTYCZY_DATA_SPRZEDAZY"].Value = teraz;

			// Prefills the issuer signature with the last operator saved by SaveData, or an empty
			// string when none is stored.
			this["PODPIS_WYSTAWCY"].Value = Settings.ReadString("DaneFirmy", "Operator", "");

			NadajNumer();
		}

		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);

			// Renumbers only while inserting. Changing the date of a saved note leaves its stored
			// number as it is.
			if (editorField.ColumnName == "DATA_WYSTAWIENIA" && EditorMode == EditorMode.Insert)
			{
				NadajNumer();
			}
		}

		protected override void SaveData()
		{
			// Stores the issuer signature before the base save, so the next new note defaults to
			// this name.
			Settings.WriteString("DaneFirmy", "Operator", this["PODPIS_WYSTAWCY"].AsString);

			base.SaveData();
		}

		/// <summary>
		/// Builds NUMER as "n / year", where n is one more than the count of other notes issued in
		/// the same year. For example, three other notes in that year give "4 / &lt;year&gt;".
		/// </summary>
		private void NadajNumer()
		{
			DateTime teraz = this["DATA_WYSTAWIENIA"].AsDateTime;
			// Falls back to today's date when the field holds no date and reads as
			// DateTime.MinValue. Without this the count would run against year 1.
			if (teraz == DateTime.MinValue)
			{
				teraz = DateTime.Now.Date;
			}

			// Excluding the current Id keeps a note already in the table from counting itself when
			// it is renumbered.
			Int64 nr = DataFunctions.Count("NOTAKORYGUJACA", string.Format("YEAR(DATA_WYSTAWIENIA) = {0} AND ID_NOTAKORYGUJACA <> {1}", teraz.Year, Id)) + 1;
			this["NUMER"].Value = string.Format("{0} / {1}", nr, teraz.Year);
		}
	}

	public class WydrukNotaKorygujaca : PrintModule
	{
		public WydrukNotaKorygujaca(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
		{
		}

		protected override void LoadData()
		{
			// The file name carries the %NUMER% token rather than a fixed number, so each printed
			// note gets its own name.
			FileNamePattern = "Nota korygująca nr %NUMER%";
		}

		public override void CreatePrint()
		{
			// Reads the note fresh from the database by Id. If no row matches, the method returns
			// before BeginDocument and nothing is printed.
			DataRow nota = DataBase.TopSelect("*", "NOTAKORYGUJACA", string.Format("ID_NOTAKORYGUJACA = {0}", Id), "", "");
			if (nota == null)
			{
				return;
			}

			// Two-column header: the left column holds the counterparty, labelled as the seller,
			// from the note row. The right column holds the note number, the place of issue from
			// settings and the issue date.
			PrintTable pt = PrintFunctions.Cross();
			pt.NewRow();
			pt.Add(PrintFunctions.Text("Wystawca dokumentu (sprzedawca):", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
			pt.Add(PrintFunctions.Text("Nota korygująca nr " + nota["NUMER"], 50, 0.5f, StringAlignment.Far, false, FontStyle.Bold, 12));
			pt.NewRow();
			pt.Add(PrintFunctions.BoldText(nota["NAZWA"].ToString(), 50));
			pt.Add(PrintFunctions.DoubleText("Miejsce wystawienia", Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50, StringAlignment.Far));
			pt.NewRow();
			pt.Add(PrintFunctions.BoldText(nota["ADRES"].ToString(), 50));
			pt.Add(PrintFunctions.DoubleText("Data wystawienia", Utils.ToDateString(nota["DATA_WYSTAWIENIA"]), 50, StringAlignment.Far));
			pt.NewRow();
			pt.Add(PrintFunctions.BoldText(nota["KOD_POCZTOWY"] + " " + nota["MIEJSCOWOSC"], 50));
			// The empty zero-width cell fills the right column of this row so the row has two
			// cells like the ones above.
			pt.Add(PrintFunctions.Text("", 0, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
			pt.NewRow();
			pt.Add(PrintFunctions.DoubleText("NIP", nota["NIP"].ToString(), 50, StringAlignment.Near));
			pt.Close();

			// Mirrors the first table. The company's own name, address and NIP come from the
			// DaneFirmy settings and are labelled as the buyer issuing the note. The right column
			// describes the corrected document.
			PrintTable pt2 = PrintFunctions.Cross();
			pt2.NewRow();
			pt2.Add(PrintFunctions.Text("Wystawca noty (nabywca):", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
			pt2.Add(PrintFunctions.DoubleText("Dotyczy dokumentu", nota["DOTYCZY_NUMER"].ToString(), 50, StringAlignment.Far));
			pt2.NewRow();
			pt2.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), 50));
			pt2.Add(PrintFunctions.DoubleText("Wystawionego w dniu", Utils.ToDateString(nota["DOTYCZY_DATA_WYSTAWIENIA"]), 50, StringAlignment.Far));
			pt2.NewRow();
			pt2.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Adres", ""), 50));
			pt2.Add(PrintFunctions.DoubleText("Z datą sprzedaży", Utils.ToDateString(nota["DOTYCZY_DATA_SPRZEDAZY"]), 50, StringAlignment.Far));
			pt2.NewRow();
			pt2.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50));
			pt2.Add(PrintFunctions.Text("", 0, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
			pt2.NewRow();
			pt2.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 50, StringAlignment.Near));
			pt2.Close();

			// Bordered grid: a filled header row followed by one row with the corrected text
			// beside the correct text.
			PrintTable pt3 = PrintFunctions.Table();
			pt3.NewRow();
			pt3.Add(PrintFunctions.HeaderSmall("Treść korygowana", 50), PrintFunctions.Borders, PrintFunctions.Fill);
			pt3.Add(PrintFunctions.HeaderSmall("Treść prawidłowa", 50), PrintFunctions.Borders, PrintFunctions.Fill);
			pt3.NewRow();
			pt3.Add(PrintFunctions.Text(nota["TRESC_KORYGOWANA"].ToString(), 50, 0.5f, StringAlignment.Near, true), PrintFunctions.Borders);
			pt3.Add(PrintFunctions.Text(nota["TRESC_PRAWIDLOWA"].ToString(), 50, 0.5f, StringAlignment.Near, true), PrintFunctions.Borders);
			pt3.Close();

			// Signature block: a consent line, the two stored signature names, then dotted lines
			// with captions for the recipient and the issuer.
			PrintTable pt4 = PrintFunctions.Cross();
			pt4.NewRow();
			pt4.Add(PrintFunctions.Text("Zgadzam się z treścią noty korygującej", 50, 0.5f, StringAlignment.Center, false));
			pt4.Add(PrintFunctions.Text("", 50, 0.5f, StringAlignment.Near, true));
			pt4.NewRow();
			pt4.Add(PrintFunctions.Text(nota["PODPIS_ODBIORCY"].ToString(), 50, 0.5f, StringAlignment.Center, false));
			pt4.Add(PrintFunctions.Text(nota["PODPIS_WYSTAWCY"].ToString(), 50, 0.5f, StringAlignment.Center, false));
			pt4.NewRow();
			pt4.Add(PrintFunctions.Text("\r\n..........................................................\r\nPodpis osoby upoważnionej do potwierdzenia noty korygującej", 50, 0.5f, StringAlignment.Center, false));
			pt4.Add(PrintFunctions.Text("\r\n..........................................................\r\nPodpis osoby upoważnionej do wystawienia noty korygującej", 50, 0.5f, StringAlignment.Center, false));
			pt4.Close();

			// The tables go to the print manager in page order, between BeginDocument and
			// EndDocument, with spacers between them and a return-copy request above the
			// signatures.
			BeginDocument();
			PrintManager.Add(pt);
			PrintManager.Add(PrintFunctions.Space());
			PrintManager.Add(pt2);
			PrintManager.Add(PrintFunctions.Space());
			PrintManager.Add(pt3);
			PrintManager.Add(PrintFunctions.Space());
			PrintManager.Add(PrintFunctions.Text("Potwierdzoną kopię proszę odesłać.", 100, 0.5f, StringAlignment.Center, false));
			PrintManager.Add(PrintFunctions.Space());
			PrintManager.Add(pt4);
			EndDocument();
		}
	}
}

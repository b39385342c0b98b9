/*
 * Builds the printed or mailed form of one sales document from its NAGLOWEK header row, its
 * POZYCJA item rows and the visible WYDRUK column definitions. LoadData reads those rows and sets
 * the title, file-name pattern, recipient and mail text. CreateParameters and SetDefault define
 * the print options. CreatePrint calls UstawParametry to fix the language, the optional item
 * columns and the width left for the name column, then emits up to three copies. Each copy is
 * built by adding section tables to PrintManager between BeginDocument and EndDocument, and the
 * field numerWydruku carries the current copy index into NumerDatyDokumentu so the header labels
 * match that copy.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using Galnevex.Library;

namespace TalroVia.Rachunek;

public class WydrukDokument : PrintModule
{
    /// <summary>
    /// Header row of the document being printed, read by LoadData. Every section method reads it,
    /// so LoadData must run before any of them.
    /// </summary>
    private DataRow naglowek;
    /// <summary>
    /// Item rows of the document, ordered by LP and then ROZNICOWA, so on a correction the rows of
    /// each position sit next to each other.
    /// </summary>
    private DataTable pozycje;
    /// <summary>
    /// Visible column definitions ordered by PRIORYTET. Their order sets the left-to-right order of
    /// the item table, and Sumy relies on it to find the columns that precede WARTOSC.
    /// </summary>
    private DataTable kolumny;
    /// <summary>
    /// Set by UstawParametry from the item rows. A KOD, PKWIU or RABAT column is printed only if at
    /// least one item has a non-empty code, a non-empty PKWiU or a positive discount.
    /// </summary>
    private bool jestPKWiU, jestKod, jestRabat;
    /// <summary>
    /// Width percentage left for the NAZWA column after every other visible column is subtracted
    /// from 100. For example, visible widths of 5, 10, 10, 10 and 15 leave 50.
    /// </summary>
    private float szerokoscNazwy;

    /// <summary>
    /// Copy index of the current pass of the loop in CreatePrint: 0 is the original or the combined
    /// original/copy, 1 is the copy and 2 is the duplicate.
    /// </summary>
    private int numerWydruku;
    /// <summary>
    /// Created in LoadData and given its Language in UstawParametry. Every Translate call in the
    /// section methods uses it.
    /// </summary>
    private Translator translator;

    public WydrukDokument(PrintManager printManager, Collection<DataRow> dataRows)
        : base(printManager, dataRows)
    {
    }

    /// <summary>
    /// Produces the output file name from the pattern set in LoadData and fills %RODZAJ_WYDRUKU%
    /// with the copy kind found in the current Title. CreatePrint appends ' - oryginał', ' - kopia'
    /// or ' - duplikat' to Title on each pass, so each pass can get its own file name.
    /// </summary>
    protected override void Replace(out string fileName)
    {
        fileName = SetMetaData(PrintManager.FileNamePattern, naglowek);
        string rodzajWydruku = "";
        // The checks run in this order and the first match wins. A title with none of these
        // suffixes, as on mail or on the combined original/copy print, leaves the kind empty.
        if (PrintManager.Title.IndexOf(" - oryginał") >= 0)
        {
            rodzajWydruku = "oryginał";
        }
        else if (PrintManager.Title.IndexOf(" - kopia") >= 0)
        {
            rodzajWydruku = "kopia";
        }
        else if (PrintManager.Title.IndexOf(" - duplikat") >= 0)
        {
            rodzajWydruku = "duplikat";
        }
        // With an empty kind, the tail ' - %RODZAJ_WYDRUKU%' becomes ' - ', so after trimming the
        // name ends in '-'. The steps below cut that dash and trim again: for example, 'FV nr 12
        // -' becomes 'FV nr 12'.
        fileName = fileName.Replace("%RODZAJ_WYDRUKU%", rodzajWydruku);
        fileName = fileName.Trim();
        if (fileName.Length > 0)
        {
            if (fileName[fileName.Length - 1] == '-')
            {
                fileName = fileName.Substring(0, fileName.Length - 1).Trim();
            }
        }
    }

    /// <summary>
    /// Loads the header, its items and the visible column definitions for the document Id, then
    /// fills the title, file-name pattern, recipient and mail body.
    /// </summary>
    protected override void LoadData()
    {
        translator = new Translator();
        naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + Id, "", "");
        // Ordering by LP and then ROZNICOWA keeps the paired rows of each corrected position
        // together, and Pozycje prints them in this order.
        pozycje = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Id, "LP, ROZNICOWA", "", 0, 0);
        kolumny = DataBase.Select("*", "WYDRUK", "WIDOCZNOSC = TRUE", "PRIORYTET", "", 0, 0);
        // NazwaDokumentu reads naglowek and translator, so both must already be set here. The
        // language chosen by the user is applied only later, in UstawParametry.
        Title = NazwaDokumentu() + " nr " + naglowek["NUMER"];
        // The pattern keeps %NUMER% and %RODZAJ_WYDRUKU% for Replace to fill. The text before them
        // is the configured document name.
        FileNamePattern = Settings.ReadString("Wydruk", "Nazwa", "") + " nr %NUMER% - %RODZAJ_WYDRUKU%";
        // The recipient is the header's own e-mail address if one is set. If it is blank, the
        // contractor's e-mail is looked up when ID_KONTRAHENT is non-zero; otherwise the recipient
        // stays empty.
        if (naglowek["ADRESAT_EMAIL"].ToString().Trim().Length == 0)
        {
            if (Utils.ToLong(naglowek["ID_KONTRAHENT"]) != 0)
            {
                Recipient = Utils.ToString(DataBase.SimpleSelect("EMAIL", "KONTRAHENT", "ID_KONTRAHENT = " + naglowek["ID_KONTRAHENT"], "", ""));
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
        // The mail body comes from DefaultMails with the header row, and %DOKUMENT_NAZWA% in it is
        // then replaced by the configured document name.
        Message = DefaultMails.GetContent(100L, naglowek);
        Message = Message.Replace("%DOKUMENT_NAZWA%", Settings.ReadString("Wydruk", "Nazwa", ""));
    }

    /// <summary>
    /// Declares the options offered before printing. The language choice is offered only for
    /// foreign-currency documents, where it defaults to English; UstawParametry prints all other
    /// documents in Polish.
    /// </summary>
    protected override void CreateParameters()
    {
        SaveParameters = true;
        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
        {
            AddParameter("Język na wydruku", "Dokument", "Jezyk", translator.Languages(), TranslatorLanguage.English, true);
        }
        // With OryginalKopia1 set, original and copy are separate checkboxes that print as
        // separate copies. Otherwise one combined checkbox prints a single copy labelled 'oryginał
        // / kopia'.
        if (Settings.ReadBool("Wydruk", "OryginalKopia1", false))
        {
            AddParameter("Oryginał", "Dokument", "JestOryginal", EditorFieldType.CheckBox, true, true);
            AddParameter("Kopia", "Dokument", "JestKopia", EditorFieldType.CheckBox, true, true);
        }
        else
        {
            AddParameter("Oryginał / Kopia", "Dokument", "JestOryginalKopia", EditorFieldType.CheckBox, true, true);
        }
        // The duplicate option is off by default. ParameterChanged ties whether the duplicate date
        // field is enabled to this checkbox.
        AddParameter("Duplikat", "Dokument", "JestDuplikat", EditorFieldType.CheckBox, false, true);
        AddParameter("Data duplikatu", "Dokument", "DataDuplikatu", EditorFieldType.TextBox, DateTime.Now, false);
    }

    /// <summary>
    /// Resets only the duplicate options, so the original and copy choices keep their values. The
    /// duplicate date is set to today's date without a time part.
    /// </summary>
    protected override void SetDefault()
    {
        GetParameter("Dokument", "JestDuplikat").Value = false;
        GetParameter("Dokument", "DataDuplikatu").Value = DateTime.Now.Date;
    }

    /// <summary>
    /// Runs on any field change and recomputes whether the duplicate date field is enabled from the
    /// duplicate checkbox, whichever field changed.
    /// </summary>
    public override void ParameterChanged(EditorField editorField)
    {
        GetParameter("Dokument", "DataDuplikatu").Enabled = GetParameter("Dokument", "JestDuplikat").AsBoolean;
    }

    /// <summary>
    /// Returns null when the logo is switched off or no image is stored, and CreatePrint passes
    /// that null to PrintManager.Add. Otherwise it builds one row: the image at LogoSzerokosc
    /// percent plus blank filler so the row totals 100. LogoRownaj 0 puts the image on the left, 1
    /// centres it between two halves of the rest, and 2 puts it on the right. For example, width 30
    /// with centring gives 35 + 30 + 35.
    /// </summary>
    private PrintTable Logo()
    {
        if (!Settings.ReadBool("Wydruk", "JestLogo", false)) return null;
        Stream stream = Store.ReadStream("Wydruk.Logo");
        if (stream == null) return null;
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        float szerokosc = Settings.ReadFloat("Wydruk", "LogoSzerokosc", 0.0f);
        switch (Settings.ReadInt("Wydruk", "LogoRownaj", 0))
        {
            case 0:
                table.Add(new PrintImage(PrintManager.Printer, stream, szerokosc));
                table.Add(PrintFunctions.Text("", 100.0f - szerokosc, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
                break;
            case 1:
                table.Add(PrintFunctions.Text("", (100.0f - szerokosc) / 2.0f, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
                table.Add(new PrintImage(PrintManager.Printer, stream, szerokosc));
                table.Add(PrintFunctions.Text("", (100.0f - szerokosc) / 2.0f, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
                break;
            case 2:
                table.Add(PrintFunctions.Text("", 100.0f - szerokosc, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
                table.Add(new PrintImage(PrintManager.Printer, stream, szerokosc));
                break;
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Builds the seller block from company settings. It holds the configured heading, the name in
    /// bold, the street, the postcode and town, and one label/value row for each identifier that is
    /// non-empty. Bank, account and SWIFT come from the header row instead of the settings.
    /// </summary>
    private PrintTable Sprzedawca()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "NazwaWystawcy", ""), false) + ":", 50.0f, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
        table.NewRow();
        table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 50.0f));
        table.NewRow();
        table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Adres", ""), 50.0f));
        table.NewRow();
        table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50.0f));
        if (Settings.ReadString("DaneFirmy", "NIP", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("NIP", false), Settings.ReadString("DaneFirmy", "NIP", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "PESEL", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("PESEL", false), Settings.ReadString("DaneFirmy", "PESEL", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "REGON", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("REGON", false), Settings.ReadString("DaneFirmy", "REGON", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "KRS", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("KRS", false), Settings.ReadString("DaneFirmy", "KRS", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "Kapital", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("Kapitał zakładowy", false), Settings.ReadString("DaneFirmy", "Kapital", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "SME", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("SME", false), Settings.ReadString("DaneFirmy", "SME", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "BDO", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("BDO", false), Settings.ReadString("DaneFirmy", "BDO", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        // The extra identifier is printed only when both its label and its value are set, and its
        // label is passed through the translator.
        if (Settings.ReadString("DaneFirmy", "DodatkowyIdentyfikatorNazwa", "") != "" && Settings.ReadString("DaneFirmy", "DodatkowyIdentyfikator", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate(Settings.ReadString("DaneFirmy", "DodatkowyIdentyfikatorNazwa", ""), false), Settings.ReadString("DaneFirmy", "DodatkowyIdentyfikator", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (naglowek["BANK"].ToString() != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("Bank", false), naglowek["BANK"].ToString(), 50.0f, StringAlignment.Near, 8, false));
        }
        if (naglowek["KONTO"].ToString() != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("Konto", false), naglowek["KONTO"].ToString(), 50.0f, StringAlignment.Near, 8, false));
        }
        // SWIFT is printed for every foreign-currency document, using the header value as it
        // stands, at width 100 instead of the 50 used by the other rows.
        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("SWIFT", false), naglowek["SWIFT"].ToString(), 100.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "Telefon", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("Telefon", false), Settings.ReadString("DaneFirmy", "Telefon", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "Email", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("E-mail", false), Settings.ReadString("DaneFirmy", "Email", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Settings.ReadString("DaneFirmy", "www", "") != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("web", false), Settings.ReadString("DaneFirmy", "www", ""), 50.0f, StringAlignment.Near, 8, false));
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Builds the buyer block from the PLATNIK_ fields of the header. The country line appears only
    /// for foreign-currency documents or when KrajNaKrajowych is on, and only if a country is
    /// stored; the country name is passed through the translator.
    /// </summary>
    private PrintTable Nabywca()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "NazwaOdbiorcy", ""), false) + ":", 50.0f, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
        table.NewRow();
        table.Add(PrintFunctions.BoldText(naglowek["PLATNIK_NAZWA"].ToString().Trim(), 50.0f));
        table.NewRow();
        table.Add(PrintFunctions.BoldText(naglowek["PLATNIK_ADRES"].ToString(), 50.0f));
        table.NewRow();
        table.Add(PrintFunctions.BoldText(naglowek["PLATNIK_KOD"].ToString() + " " + naglowek["PLATNIK_MIEJSCOWOSC"].ToString(), 50.0f));
        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) || Settings.ReadBool("Ogolne", "KrajNaKrajowych", false))
        {
            if (naglowek["PLATNIK_KRAJ"].ToString() != "")
            {
                table.NewRow();
                table.Add(PrintFunctions.BoldText(translator.Translate(naglowek["PLATNIK_KRAJ"].ToString(), false), 50.0f));
            }
        }
        if (naglowek["PLATNIK_NIP"].ToString() != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("NIP", false), naglowek["PLATNIK_NIP"].ToString(), 50.0f, StringAlignment.Near, 8, false));
        }
        if (naglowek["PLATNIK_PESEL"].ToString() != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("PESEL", false), naglowek["PLATNIK_PESEL"].ToString(), 50.0f, StringAlignment.Near, 8, false));
        }
        // A JST flag adds a fixed bold line that is not passed through the translator.
        if (Utils.ToBool(naglowek["JST"]))
        {
            table.NewRow();
            table.Add(PrintFunctions.BoldText("Jednostka samorządu terytorialnego", 50.0f));
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Builds a right-aligned block with the document name and number, optional reference lines,
    /// the copy label for the current pass, and the place and dates. It reads numerWydruku, so the
    /// copy labels are only right inside the loop in CreatePrint.
    /// </summary>
    private PrintTable NumerDatyDokumentu()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.Text(NazwaDokumentu() + " " + translator.Translate("nr", false) + " " + naglowek["NUMER"], 50.0f, 0.0f, StringAlignment.Far, false, FontStyle.Bold, 12));
        // The reference-number row appears only when KSEF_REFERENCE_NUMBER is set. The same field
        // decides whether KodQR produces a code.
        if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]).Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.Text(naglowek["KSEF_REFERENCE_NUMBER"].ToString(), 50.0f, 0.0f, StringAlignment.Far, false, FontStyle.Bold, 8));
        }
        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
        {
            table.NewRow();
            table.Add(PrintFunctions.Text(translator.Translate("Dotyczy dokumentu", false) + " " + naglowek["NUMER_KOREKTY"].ToString() + " " + translator.Translate("z dnia", false) + " " + Utils.ToDateString(naglowek["DATA_KOREKTY"]), 50.0f, 0.0f, StringAlignment.Far, false, FontStyle.Bold, 8));
        }
        // Printed when the extra-number label is configured and the header has a value. The label
        // is lower-cased and translated, then prefixed with 'Dotyczy', and the whole phrase is
        // translated again.
        if (Settings.ReadString("Dokumenty", "NumerDodatkowy", "") != "" && naglowek["NUMER_DODATKOWY"].ToString() != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.Text(translator.Translate("Dotyczy " + translator.Translate(Settings.ReadString("Dokumenty", "NumerDodatkowy", "").ToLower(), false), false) + " " + naglowek["NUMER_DODATKOWY"].ToString(), 50.0f, 0.0f, StringAlignment.Far, false, FontStyle.Bold, 8));
        }
        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("Powód korekty", false), naglowek["POWOD_KOREKTY"].ToString(), 50.0f, StringAlignment.Far, 8, false));
        }
        // Copy labels are never printed on mail. With separate original/copy and
        // DrukujOryginalKopia, pass 0 shows 'oryginał' and pass 1 shows 'kopia' when those boxes
        // are ticked. With the combined option, any pass other than 2 shows 'oryginał / kopia'.
        // Pass 2 gets neither label and is handled by the duplicate check below.
        if (!IsMail)
        {
            if (Settings.ReadBool("Wydruk", "OryginalKopia1", false) && Settings.ReadBool("Wydruk", "DrukujOryginalKopia", false))
            {
                if (numerWydruku == 0 && GetParameter("Dokument", "JestOryginal").AsBoolean)
                {
                    table.NewRow();
                    table.Add(PrintFunctions.Text(translator.Translate("oryginał", false), 50.0f, 0.0f, StringAlignment.Far, true, FontStyle.Regular, 8));
                }
                else if (numerWydruku == 1 && GetParameter("Dokument", "JestKopia").AsBoolean)
                {
                    table.NewRow();
                    table.Add(PrintFunctions.Text(translator.Translate("kopia", false), 50.0f, 0.0f, StringAlignment.Far, true, FontStyle.Regular, 8));
                }
            }
            else if (numerWydruku != 2 && !Settings.ReadBool("Wydruk", "OryginalKopia1", false) && Settings.ReadBool("Wydruk", "DrukujOryginalKopia", false))
            {
                table.NewRow();
                table.Add(PrintFunctions.Text(translator.Translate("oryginał", false) + " / " + translator.Translate("kopia", false), 50.0f, 0.0f, StringAlignment.Far, true, FontStyle.Regular, 8));
            }
        }
        // The duplicate label appears on pass 2 of a print, or on the single pass 0 of a mail when
        // the duplicate box is ticked. The same condition is repeated below for the duplicate
        // date, so both lines always appear together.
        if ((numerWydruku == 2 && GetParameter("Dokument", "JestDuplikat").AsBoolean) ||
            (numerWydruku == 0 && GetParameter("Dokument", "JestDuplikat").AsBoolean && IsMail))
        {
            table.NewRow();
            table.Add(PrintFunctions.Text(translator.Translate("duplikat", false), 50.0f, 0.0f, StringAlignment.Far, true, FontStyle.Regular, 8));
        }
        table.NewRow();
        table.Add(PrintFunctions.Space());
        table.NewRow();
        table.Add(PrintFunctions.DoubleText(translator.Translate("Miejsce wystawienia", false), naglowek["MIEJSCE_WYSTAWIENIA"].ToString(), 50.0f, StringAlignment.Far, 8, false));
        table.NewRow();
        table.Add(PrintFunctions.DoubleText(translator.Translate("Data wystawienia", false), Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]), 50.0f, StringAlignment.Far, 8, false));
        // DrukujDataSprzedazy -1 always prints the sale date. Setting 0 prints it only when its
        // formatted string differs from the issue date's, and 2 prints the month and year instead.
        // Any other value prints no sale-date row. For example, setting 0 with both dates on the
        // same day prints no sale-date row.
        if (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == -1 || (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == 0 && Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]) != Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"])))
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("Data sprzedaży", false), Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]), 50.0f, StringAlignment.Far, 8, false));
        }
        else if (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == 2)
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("Miesiąc sprzedaży", false), Utils.ToMonthString(Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Month) + " " + Utils.ToDateTime(naglowek["DATA_SPRZEDAZY"]).Year, 50.0f, StringAlignment.Far, 8, false));
        }
        if ((numerWydruku == 2 && GetParameter("Dokument", "JestDuplikat").AsBoolean) ||
            (numerWydruku == 0 && GetParameter("Dokument", "JestDuplikat").AsBoolean && IsMail))
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("Data duplikatu", Utils.ToDateString(GetParameter("Dokument", "DataDuplikatu").AsDateTime), 50.0f, StringAlignment.Far, 8, false));
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Prints the translated payment method and a due line, which reads 'zapłacono' when ZAPLACONO
    /// is set. Otherwise IloscDniTerminu picks the format: 0 gives the due date, -1 the day count,
    /// and 1 the date followed by '(14 dni)' for a DNI_TERMIN of 14. Any other value leaves the due
    /// text empty.
    /// </summary>
    private PrintTable Platnosc()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.DoubleText(translator.Translate("Forma płatności", false), translator.Translate(naglowek["PLATNOSC_IDENTYFIKATOR"].ToString(), false), 50.0f, StringAlignment.Far, 8, false));
        table.NewRow();
        if (Utils.ToBool(naglowek["ZAPLACONO"]))
        {
            table.Add(PrintFunctions.DoubleText(translator.Translate("Termin płatności", false), translator.Translate("zapłacono", false), 50.0f, StringAlignment.Far, 8, false));
        }
        else
        {
            string terminPlatnosci = "";
            switch (Settings.ReadInt("Wydruk", "IloscDniTerminu", 0))
            {
                case 0:
                    terminPlatnosci = Utils.ToDateString(naglowek["DATA_TERMIN"]);
                    break;
                case -1:
                    terminPlatnosci = naglowek["DNI_TERMIN"] + " " + translator.Translate("dni", false);
                    break;
                case 1:
                    terminPlatnosci = Utils.ToDateString(naglowek["DATA_TERMIN"]) + " (" + naglowek["DNI_TERMIN"] + " " + translator.Translate("dni", false) + ")";
                    break;
            }
            table.Add(PrintFunctions.DoubleText(translator.Translate("Termin płatności", false), terminPlatnosci, 50.0f, StringAlignment.Far, 8, false));
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Builds the correspondence-address block. Each line is added only when its fields are
    /// non-empty, and the postcode/town line appears if either part is set. Two spacer rows are
    /// always added at the end.
    /// </summary>
    private PrintTable Adresat()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "NazwaKoresp", ""), false) + ":", 50.0f, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
        if (naglowek["ADRESAT_NAZWA"].ToString().Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.BoldText(naglowek["ADRESAT_NAZWA"].ToString().Trim(), 50.0f));
        }
        if (naglowek["ADRESAT_ADRES"].ToString().Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.BoldText(naglowek["ADRESAT_ADRES"].ToString(), 50.0f));
        }
        if (naglowek["ADRESAT_KOD"].ToString().Length > 0 || naglowek["ADRESAT_MIEJSCOWOSC"].ToString().Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.BoldText(naglowek["ADRESAT_KOD"].ToString() + " " + naglowek["ADRESAT_MIEJSCOWOSC"].ToString(), 50.0f));
        }
        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) || Settings.ReadBool("Ogolne", "KrajNaKrajowych", false))
        {
            if (naglowek["ADRESAT_KRAJ"].ToString() != "")
            {
                table.NewRow();
                table.Add(PrintFunctions.BoldText(translator.Translate(naglowek["ADRESAT_KRAJ"].ToString(), false), 50.0f));
            }
        }
        table.NewRow();
        table.Add(PrintFunctions.Space());
        table.NewRow();
        table.Add(PrintFunctions.Space());
        table.Close();
        return table;
    }

    /// <summary>
    /// Builds the third-party block from the PODMIOT3_ fields. Unlike the buyer and addressee
    /// blocks, its country line depends only on the document being in a foreign currency, not on
    /// KrajNaKrajowych. The role row appears when PODMIOT3_ROLA is above zero, with the name from
    /// Podmiot3Rola.Nazwa.
    /// </summary>
    private PrintTable Podmiot3()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "NazwaPodmiot3", ""), false) + ":", 50.0f, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
        if (naglowek["PODMIOT3_NAZWA"].ToString().Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.BoldText(naglowek["PODMIOT3_NAZWA"].ToString().Trim(), 50.0f));
        }
        if (naglowek["PODMIOT3_ADRES"].ToString().Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.BoldText(naglowek["PODMIOT3_ADRES"].ToString(), 50.0f));
        }
        if (naglowek["PODMIOT3_KOD"].ToString().Length > 0 || naglowek["PODMIOT3_MIEJSCOWOSC"].ToString().Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.BoldText(naglowek["PODMIOT3_KOD"].ToString() + " " + naglowek["PODMIOT3_MIEJSCOWOSC"].ToString(), 50.0f));
        }
        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["PODMIOT3_KRAJ"].ToString() != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.BoldText(translator.Translate(naglowek["PODMIOT3_KRAJ"].ToString(), false), 50.0f));
        }
        if (naglowek["PODMIOT3_NIP"].ToString() != "")
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("NIP", false), naglowek["PODMIOT3_NIP"].ToString(), 50.0f, StringAlignment.Near, 8, false));
        }
        if (Utils.ToInt(naglowek["PODMIOT3_ROLA"]) > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText(translator.Translate("Rola", false), Podmiot3Rola.Nazwa(Utils.ToInt(naglowek["PODMIOT3_ROLA"])), 50.0f, StringAlignment.Near, 8, false));
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Builds the item grid: one header row, then one row per item, each holding only the columns
    /// KolumnaWidoczna accepts, in PRIORYTET order. Width, alignment and wrapping come from
    /// Szerokosc, Wyrownanie and Lamanie, and the cell text comes from Formatuj.
    /// </summary>
    private PrintTable Pozycje()
    {
        PrintTable table = PrintFunctions.Table();
        table.NewRow();
        foreach (DataRow kolumna in kolumny.Rows)
        {
            if (KolumnaWidoczna(kolumna["NAZWA"].ToString()))
            {
                table.Add(PrintFunctions.HeaderSmall(Tytul(kolumna), Szerokosc(kolumna)), PrintFunctions.Borders, PrintFunctions.Fill);
            }
        }
        foreach (DataRow pozycja in pozycje.Rows)
        {
            table.NewRow();
            foreach (DataRow kolumna in kolumny.Rows)
            {
                if (KolumnaWidoczna(kolumna["NAZWA"].ToString()))
                {
                    // On a correction, the ROZNICOWA row keeps only the left, right and bottom
                    // edges of PrintFunctions.Borders, and the other row keeps the left, right and
                    // top edges. When the two rows of a position are adjacent, no dividing line is
                    // drawn between them.
                    if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                    {
                        if (Utils.ToBool(pozycja["ROZNICOWA"]))
                        {
                            table.Add(PrintFunctions.Text(Formatuj(pozycja, kolumna["NAZWA"].ToString()), Szerokosc(kolumna), 0.5f, Wyrownanie(kolumna), Lamanie(kolumna), FontStyle.Regular, 8), PrintFunctions.Borders & (PrintCellBorders.Left | PrintCellBorders.Right | PrintCellBorders.Bottom));
                        }
                        else
                        {
                            table.Add(PrintFunctions.Text(Formatuj(pozycja, kolumna["NAZWA"].ToString()), Szerokosc(kolumna), 0.5f, Wyrownanie(kolumna), Lamanie(kolumna), FontStyle.Regular, 8), PrintFunctions.Borders & (PrintCellBorders.Left | PrintCellBorders.Right | PrintCellBorders.Top));
                        }
                    }
                    else
                    {
                        table.Add(PrintFunctions.Text(Formatuj(pozycja, kolumna["NAZWA"].ToString()), Szerokosc(kolumna), 0.5f, Wyrownanie(kolumna), Lamanie(kolumna), FontStyle.Regular, 8), PrintFunctions.Borders);
                    }
                }
            }
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Builds the totals rows so that each amount sits under the WARTOSC column. The label cell
    /// spans the name width plus every visible column that comes before WARTOSC in kolumny. For
    /// example, a name width of 50 with LP 5, CENA 10 and ILOSC 10 ahead of WARTOSC gives a label
    /// width of 75.
    /// </summary>
    private PrintTable Sumy()
    {
        float szerokosc = szerokoscNazwy;
        foreach (DataRow kolumna in kolumny.Rows)
        {
            // The loop stops at WARTOSC, so columns after it do not count toward the label width.
            if (kolumna["NAZWA"].ToString() == "WARTOSC") break;
            if (KolumnaWidoczna(kolumna["NAZWA"].ToString()) && kolumna["NAZWA"].ToString() != "NAZWA")
            {
                szerokosc += Utils.ToFloat(kolumna["SZEROKOSC"]);
            }
        }
        PrintTable table = PrintFunctions.Table();
        // Corrections get 'before' and 'after' totals from SUMA_PRZED and SUMA_PO, or from their
        // _WALUTA variants through KolumnaKwota, above the normal total.
        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
        {
            table.NewRow();
            table.Add(PrintFunctions.Text(translator.Translate("Przed korektą", false) + ":", szerokosc, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
            foreach (DataRow kolumna in kolumny.Rows)
            {
                // Only the WARTOSC column produces a cell. The loop is there to find that column's
                // width, alignment and wrapping.
                if (kolumna["NAZWA"].ToString() == "WARTOSC")
                {
                    table.Add(PrintFunctions.Text(Utils.ToCurrencyString(naglowek[KolumnaKwota("SUMA_PRZED")], 2), Szerokosc(kolumna), 0.5f, Wyrownanie(kolumna), Lamanie(kolumna), FontStyle.Regular, 8), PrintFunctions.Borders);
                }
            }
            table.NewRow();
            table.Add(PrintFunctions.Text(translator.Translate("Po korekcie", false) + ":", szerokosc, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
            foreach (DataRow kolumna in kolumny.Rows)
            {
                if (kolumna["NAZWA"].ToString() == "WARTOSC")
                {
                    table.Add(PrintFunctions.Text(Utils.ToCurrencyString(naglowek[KolumnaKwota("SUMA_PO")], 2), Szerokosc(kolumna), 0.5f, Wyrownanie(kolumna), Lamanie(kolumna), FontStyle.Regular, 8), PrintFunctions.Borders);
                }
            }
        }
        table.NewRow();
        table.Add(PrintFunctions.Text(translator.Translate("Razem", false) + ":", szerokosc, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
        foreach (DataRow kolumna in kolumny.Rows)
        {
            if (kolumna["NAZWA"].ToString() == "WARTOSC")
            {
                table.Add(PrintFunctions.Text(Utils.ToCurrencyString(naglowek[KolumnaKwota("WARTOSC")], 2), Szerokosc(kolumna), 0.5f, Wyrownanie(kolumna), Lamanie(kolumna), FontStyle.Regular, 8), PrintFunctions.Borders);
            }
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Builds the amount-due block from the header total, using the currency column on
    /// foreign-currency documents. A negative total is labelled 'Do zwrotu' and its sign is
    /// flipped, so -120.50 is formatted as 120.50.
    /// </summary>
    private PrintTable DoZaplaty()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        if (Utils.ToDecimal(naglowek[KolumnaKwota("WARTOSC")]) >= 0.0m)
        {
            table.Add(PrintFunctions.DoubleText(translator.Translate("Do zapłaty", false), Utils.ToCurrencyString(naglowek[KolumnaKwota("WARTOSC")], 2) + " " + naglowek["WALUTA_SYMBOL"].ToString(), 100.0f, StringAlignment.Near, 11, false));
        }
        else
        {
            table.Add(PrintFunctions.DoubleText(translator.Translate("Do zwrotu", false), Utils.ToCurrencyString(-Utils.ToDecimal(naglowek[KolumnaKwota("WARTOSC")]), 2) + " " + naglowek["WALUTA_SYMBOL"].ToString(), 100.0f, StringAlignment.Near, 11, false));
        }
        // The amount in words is added only for Polish output. It uses the absolute value, so a
        // refund reads the same as a payment.
        if (translator.Language == TranslatorLanguage.Polish)
        {
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("Słownie", Utils.ToAmountInWords(Math.Abs(Utils.ToDecimal(naglowek[KolumnaKwota("WARTOSC")])), naglowek["WALUTA_IDENTYFIKATOR"].ToString(), true), 100.0f, StringAlignment.Near, 8, false));
        }
        // The label table is wrapped in an outer table so that a spacer and the optional PLN
        // section can be stacked beneath it.
        PrintTable doZaplatyTable = PrintFunctions.Cross();
        doZaplatyTable.NewRow();
        doZaplatyTable.Add(table);
        doZaplatyTable.NewRow();
        doZaplatyTable.Add(PrintFunctions.Space());
        // When PokazujDoZaplatyPLN is on for a foreign-currency document, the PLN value from the
        // plain WARTOSC column is shown, with the rate to 4 decimals, the rate table and the rate
        // date. These four cells are added to a single row.
        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && Settings.ReadBool("Wydruk", "PokazujDoZaplatyPLN", false))
        {
            PrintTable table1 = PrintFunctions.Cross();
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText(translator.Translate("Wartość w PLN", true), Utils.ToCurrencyString(naglowek["WARTOSC"], 2) + " zł ", 100.0f, StringAlignment.Near, 8, false));
            table1.Add(PrintFunctions.DoubleText(translator.Translate("według kursu", true), Utils.ToCurrencyString(naglowek["WALUTA_KURS"], 4) + " zł ", 100.0f, StringAlignment.Near, 8, false));
            table1.Add(PrintFunctions.DoubleText(translator.Translate("według tabeli kursowej", true), naglowek["WALUTA_TABELA"] + " ", 100.0f, StringAlignment.Near, 8, false));
            table1.Add(PrintFunctions.DoubleText(translator.Translate("z dnia", true), Utils.ToDateString(naglowek["WALUTA_DATA"]) + " ", 100.0f, StringAlignment.Near, 8, false));
            table1.Close();
            doZaplatyTable.NewRow();
            doZaplatyTable.Add(PrintFunctions.Space());
            doZaplatyTable.NewRow();
            doZaplatyTable.Add(table1);
            if (translator.Language == TranslatorLanguage.Polish)
            {
                doZaplatyTable.NewRow();
                doZaplatyTable.Add(PrintFunctions.DoubleText("Słownie w PLN", Utils.ToAmountInWords(Utils.ToDecimal(naglowek["WARTOSC"]), "PLN", true), 100.0f, StringAlignment.Near, 8, false));
            }
        }
        doZaplatyTable.Close();
        return doZaplatyTable;
    }

    /// <summary>
    /// Builds two centred signature columns of 50 percent each. Each column stays empty unless
    /// DrukujOsobeOdbierajaca or DrukujOsobeWystawiajaca is on. An enabled column holds the
    /// person's name, a blank line, a line of underscores and the wrapped caption.
    /// </summary>
    private PrintTable Podpisy()
    {
        string odbierajacyPodpis = "";
        string wystawiajacyPodpis = "";
        string textOdbierajacy = translator.Translate("Podpis osoby upoważnionej do odbioru dokumentu", true);
        string textWystawiajacy = translator.Translate("Podpis osoby upoważnionej do wystawienia dokumentu", true);
        // The underscore line is sized to its caption: the width budget is the caption's measured
        // width at 49 percent, minus 0.5.
        float odbierajacyProposedLength = PrintManager.Printer.TextWidth(textOdbierajacy, 49.0f) - 0.5f;
        float wystawiajacyProposedLength = PrintManager.Printer.TextWidth(textWystawiajacy, 49.0f) - 0.5f;
        string odbierajacyLinia = "";
        // Underscores are added one at a time until WrapWord would break the next candidate onto a
        // new line, which gives the longest run that fits the budget. The same is done for the
        // issuer's line below.
        while (PrintManager.Printer.WrapWord(odbierajacyLinia + "_", odbierajacyProposedLength).IndexOf("\n") < 0)
        {
            odbierajacyLinia += "_";
        }
        odbierajacyLinia += "\n";
        string wystawiajacyLinia = "";
        while (PrintManager.Printer.WrapWord(wystawiajacyLinia + "_", wystawiajacyProposedLength).IndexOf("\n") < 0)
        {
            wystawiajacyLinia += "_";
        }
        wystawiajacyLinia += "\n";
        if (Settings.ReadBool("Wydruk", "DrukujOsobeOdbierajaca", false))
        {
            odbierajacyPodpis = naglowek["OSOBA_ODBIERAJACA"].ToString();
            odbierajacyPodpis += "\n\n";
            odbierajacyPodpis += odbierajacyLinia;
            odbierajacyPodpis += PrintManager.Printer.WrapLine(textOdbierajacy, 50.0f);
        }
        if (Settings.ReadBool("Wydruk", "DrukujOsobeWystawiajaca", false))
        {
            wystawiajacyPodpis = naglowek["OSOBA_WYSTAWIAJACA"].ToString();
            wystawiajacyPodpis += "\n\n";
            wystawiajacyPodpis += wystawiajacyLinia;
            wystawiajacyPodpis += PrintManager.Printer.WrapLine(textWystawiajacy, 50.0f);
        }
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.Text(odbierajacyPodpis, 50.0f, 0.5f, StringAlignment.Center, false, FontStyle.Regular, 8));
        table.Add(PrintFunctions.Text(wystawiajacyPodpis, 50.0f, 0.5f, StringAlignment.Center, false, FontStyle.Regular, 8));
        table.Close();
        return table;
    }

    /// <summary>
    /// Places the stamp image exactly as Logo places the logo, using the Pieczec settings and the
    /// stored stream. It returns null when the stamp is disabled or no image is stored.
    /// </summary>
    private PrintTable Pieczec()
    {
        if (!Settings.ReadBool("Wydruk", "JestPieczec", false)) return null;
        Stream stream = Store.ReadStream("Wydruk.Pieczec");
        if (stream == null) return null;
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        float szerokosc = Settings.ReadFloat("Wydruk", "PieczecSzerokosc", 0.0f);
        switch (Settings.ReadInt("Wydruk", "PieczecRownaj", 0))
        {
            case 0:
                table.Add(new PrintImage(PrintManager.Printer, stream, szerokosc));
                table.Add(PrintFunctions.Text("", 100.0f - szerokosc, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
                break;
            case 1:
                table.Add(PrintFunctions.Text("", (100.0f - szerokosc) / 2.0f, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
                table.Add(new PrintImage(PrintManager.Printer, stream, szerokosc));
                table.Add(PrintFunctions.Text("", (100.0f - szerokosc) / 2.0f, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
                break;
            case 2:
                table.Add(PrintFunctions.Text("", 100.0f - szerokosc, 0.0f, StringAlignment.Near, true, FontStyle.Regular, 8));
                table.Add(new PrintImage(PrintManager.Printer, stream, szerokosc));
                break;
        }
        table.Close();
        return table;
    }
    
    /// <summary>
    /// Returns null when the document has no KSEF_REFERENCE_NUMBER or when Utils.IsCocoa is true.
    /// Otherwise the stored hash is converted to URL-safe Base64: '+' becomes '-', '/' becomes '_',
    /// and trailing '=' padding is removed. The converted hash follows the seller's NIP digits and
    /// the issue date in dd-MM-yyyy in the link.
    /// </summary>
    private PrintTable KodQR()
    {
        if (Utils.ToString(naglowek["KSEF_REFERENCE_NUMBER"]).Length == 0) return null;
        if (Utils.IsCocoa)
        {
            return null;
        }
        string code = naglowek["KSEF_HASH"].ToString().Replace('+', '-').Replace('/', '_').TrimEnd('=');
        string link = "https://qr.ksef.mf.gov.pl/invoice/" + Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", "")) + "/" + Utils.ToDate(naglowek["DATA_WYSTAWIENIA"]).ToString("dd-MM-yyyy") + "/" + code;
        
        // QRCoder encodes the link at error-correction level M, and GetGraphic(20) renders 20
        // pixels per module. The image is printed at 20 percent width below a spacer row.
        QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
        QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(link, QRCoder.QRCodeGenerator.ECCLevel.M);
        QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
        Bitmap qrCodeImage = qrCode.GetGraphic(20);

        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.Space());
        table.NewRow();
        table.Add(new PrintImage(PrintManager.Printer, qrCodeImage, 20.0f));
        table.Close();
        return table;
    }
    
    /// <summary>
    /// Prints a single centred footer row with the translated TrescStopki text. The row is added
    /// even when that text is empty.
    /// </summary>
    private PrintTable Stopka()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(PrintFunctions.Text(translator.Translate(Settings.ReadString("Wydruk", "TrescStopki", ""), false), 100.0f, 0.5f, StringAlignment.Center, true, FontStyle.Regular, 8));
        table.Close();
        return table;
    }

    /// <summary>
    /// Returns null when both the document notes and the configured notes are blank after trimming.
    /// Each source that is present gets a spacer row and its untrimmed text. The alignment is
    /// WyrownanieUwag cast to StringAlignment, where 0 is Near, 1 is Center and 2 is Far.
    /// </summary>
    private PrintTable Uwagi()
    {
        if (naglowek["UWAGI"].ToString().Trim().Length == 0 && Settings.ReadString("Wydruk", "Uwagi", "").Trim().Length == 0) return null;
        PrintTable table = PrintFunctions.Cross();
        if (naglowek["UWAGI"].ToString().Trim().Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.Space());
            table.NewRow();
            table.Add(PrintFunctions.Text(naglowek["UWAGI"].ToString(), 100.0f, 0.5f, (StringAlignment)Settings.ReadInt("Wydruk", "WyrownanieUwag", 0), true, FontStyle.Regular, 8));
        }
        if (Settings.ReadString("Wydruk", "Uwagi", "").Trim().Length > 0)
        {
            table.NewRow();
            table.Add(PrintFunctions.Space());
            table.NewRow();
            table.Add(PrintFunctions.Text(Settings.ReadString("Wydruk", "Uwagi", ""), 100.0f, 0.5f, (StringAlignment)Settings.ReadInt("Wydruk", "WyrownanieUwag", 0), true, FontStyle.Regular, 8));
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// True when any of these buyer fields has text. PLATNIK_KRAJ is not checked, so a header with
    /// only a country leaves the buyer cell empty in Szablon1.
    /// </summary>
    private bool JestNabywca()
    {
        return naglowek["PLATNIK_NAZWA"].ToString() != "" ||
               naglowek["PLATNIK_ADRES"].ToString() != "" ||
               naglowek["PLATNIK_KOD"].ToString() != "" ||
               naglowek["PLATNIK_MIEJSCOWOSC"].ToString() != "" ||
               naglowek["PLATNIK_NIP"].ToString() != "" ||
               naglowek["PLATNIK_PESEL"].ToString() != "";
    }

    /// <summary>
    /// The same test for the addressee. Only name, address, postcode and town are checked, so a
    /// country alone does not make it present.
    /// </summary>
    private bool JestAdresat()
    {
        return naglowek["ADRESAT_NAZWA"].ToString() != "" ||
               naglowek["ADRESAT_ADRES"].ToString() != "" ||
               naglowek["ADRESAT_KOD"].ToString() != "" ||
               naglowek["ADRESAT_MIEJSCOWOSC"].ToString() != "";
    }

    /// <summary>
    /// The third party counts as present only through its name, address, postcode or town. NIP and
    /// role alone do not make it present.
    /// </summary>
    private bool JestPodmiot3()
    {
        return naglowek["PODMIOT3_NAZWA"].ToString() != "" ||
               naglowek["PODMIOT3_ADRES"].ToString() != "" ||
               naglowek["PODMIOT3_KOD"].ToString() != "" ||
               naglowek["PODMIOT3_MIEJSCOWOSC"].ToString() != "";
    }

    /// <summary>
    /// Maps CENA, WARTOSC, SUMA_PRZED and SUMA_PO to their _WALUTA columns on foreign-currency
    /// documents, so CENA becomes CENA_WALUTA. Other names, and every name on domestic documents,
    /// are returned unchanged.
    /// </summary>
    private string KolumnaKwota(string nazwa)
    {
        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
        {
            if (nazwa == "CENA" || nazwa == "WARTOSC" || nazwa == "SUMA_PRZED" || nazwa == "SUMA_PO")
            {
                return nazwa + "_WALUTA";
            }
        }
        return nazwa;
    }

    /// <summary>
    /// Six columns are always shown. KOD, PKWIU and RABAT depend on the flags set in
    /// UstawParametry, so results are only right after it has run. Any other name in WYDRUK, such
    /// as EAN, is never shown.
    /// </summary>
    private bool KolumnaWidoczna(string nazwa)
    {
        return (nazwa is "LP" or "NAZWA" or "CENA" or "ILOSC" or "JM_IDENTYFIKATOR" or "WARTOSC") ||
               (nazwa == "KOD" && jestKod) ||
               (nazwa == "PKWIU" && jestPKWiU) ||
               (nazwa == "RABAT" && jestRabat);
    }

    /// <summary>
    /// Returns the text for one cell. Prices use PrecyzjaCen decimals and values use 2, both read
    /// from the currency-aware column. A zero discount prints blank, and quantity uses PrecyzjaJM.
    /// On a correction, the LP cell of the non-ROZNICOWA row shows a translated 'Po:' instead of
    /// the number. Any other column prints its raw field text.
    /// </summary>
    private string Formatuj(DataRow pozycja, string nazwa)
    {
        if (nazwa == "CENA")
        {
            return Utils.ToCurrencyString(pozycja[KolumnaKwota(nazwa)], Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
        }
        if (nazwa == "WARTOSC")
        {
            return Utils.ToCurrencyString(pozycja[KolumnaKwota(nazwa)], 2);
        }
        if (nazwa == "RABAT")
        {
            if (Utils.ToDouble(pozycja[nazwa]) != 0.0)
            {
                return Utils.ToDoubleString(pozycja[nazwa].ToString(), 2);
            }
            return "";
        }
        if (nazwa == "ILOSC")
        {
            return Utils.ToCurrencyString(pozycja[nazwa].ToString(), Settings.ReadInt("Ogolne", "PrecyzjaJM", 0));
        }
        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]) && nazwa == "LP" && !Utils.ToBool(pozycja["ROZNICOWA"]))
        {
            return translator.Translate("Po", false) + ":";
        }
        return pozycja[nazwa].ToString();
    }

    /// <summary>
    /// Returns the header text for a column. Price and value headings get the currency symbol in
    /// brackets, such as 'Cena [EUR]'. The KOD heading comes from the Cecha setting instead of the
    /// column title. The pln flag switches the symbol to 'zł', but the one call shown leaves it
    /// false.
    /// </summary>
    private string Tytul(DataRow kolumna, bool pln = false)
    {
        string nazwa = kolumna["TYTUL"].ToString();
        string kolumnaNazwa = kolumna["NAZWA"].ToString();
        string waluta;
        if (pln)
        {
            waluta = "zł";
        }
        else
        {
            waluta = naglowek["WALUTA_SYMBOL"].ToString();
        }
        if (kolumnaNazwa == "CENA" || kolumnaNazwa == "WARTOSC")
        {
            return translator.Translate(nazwa, false) + " [" + waluta + "]";
        }
        else if (kolumnaNazwa == "KOD")
        {
            return translator.Translate(Settings.ReadString("Ogolne", "Cecha", ""), false);
        }
        else
        {
            return translator.Translate(nazwa, false);
        }
    }

    /// <summary>
    /// NAZWA takes the width left over after the other visible columns (see UstawParametry). Every
    /// other column uses its stored SZEROKOSC.
    /// </summary>
    private float Szerokosc(DataRow kolumna)
    {
        if (kolumna["NAZWA"].ToString() == "NAZWA")
        {
            return szerokoscNazwy;
        }
        return Utils.ToFloat(kolumna["SZEROKOSC"]);
    }

    /// <summary>
    /// LP and the numeric columns are right-aligned, and all other columns are left-aligned.
    /// </summary>
    private StringAlignment Wyrownanie(DataRow kolumna)
    {
        string nazwa = kolumna["NAZWA"].ToString();
        if (nazwa is "LP" or "CENA" or "RABAT" or "ILOSC" or "WARTOSC")
        {
            return StringAlignment.Far;
        }
        return StringAlignment.Near;
    }

    /// <summary>
    /// Only NAZWA, PKWIU, KOD and EAN are allowed to wrap.
    /// </summary>
    private bool Lamanie(DataRow kolumna)
    {
        string nazwa = kolumna["NAZWA"].ToString();
        return nazwa is "NAZWA" or "PKWIU" or "KOD" or "EAN";
    }

    /// <summary>
    /// For corrections and pro formas, the configured name is kept untranslated and a translated
    /// suffix is appended. Only a plain document has the name itself translated.
    /// </summary>
    private string NazwaDokumentu()
    {
        string nazwa = Settings.ReadString("Wydruk", "Nazwa", "");
        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
        {
            return nazwa + " " + translator.Translate("korekta", false);
        }
        if (Dokument.Proforma(naglowek["ID_DOKUMENT"]))
        {
            return nazwa + " " + translator.Translate("proforma", false);
        }
        return translator.Translate(nazwa, false);
    }

    /// <summary>
    /// Lays out two columns: seller beside number and dates, then buyer beside payment. If an
    /// addressee or a third party exists, the third party goes beside the addressee. An
    /// argument-less Add() stands in for a missing block, so each row keeps two cells.
    /// </summary>
    private PrintTable Szablon1()
    {
        PrintTable table = PrintFunctions.Cross();
        table.NewRow();
        table.Add(Sprzedawca());
        table.Add(NumerDatyDokumentu());
        table.NewRow();
        table.Add(PrintFunctions.Space());
        table.Add(PrintFunctions.Space());
        table.NewRow();
        if (JestNabywca())
        {
            table.Add(Nabywca());
        }
        else
        {
            table.Add();
        }
        table.Add(Platnosc());
        if (JestAdresat() || JestPodmiot3())
        {
            table.NewRow();
            table.Add(PrintFunctions.Space());
            table.Add(PrintFunctions.Space());
            table.NewRow();
            if (JestPodmiot3())
            {
                table.Add(Podmiot3());
            }
            else
            {
                table.Add();
            }
            if (JestAdresat())
            {
                table.Add(Adresat());
            }
            else
            {
                table.Add();
            }
        }
        table.Close();
        return table;
    }

    /// <summary>
    /// Must run before any section is built. Foreign-currency documents use the language chosen in
    /// the Jezyk parameter, and all others print in Polish.
    /// </summary>
    private void UstawParametry()
    {
        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
        {
            translator.Language = (TranslatorLanguage)GetParameter("Dokument", "Jezyk").AsInt;
        }
        else
        {
            translator.Language = TranslatorLanguage.Polish;
        }
        // The flags are reset, then OR-ed over all items, so one item with a code is enough to
        // show the KOD column for the whole table. Discounts count only when they are positive.
        jestKod = jestPKWiU = jestRabat = false;
        foreach (DataRow pozycja in pozycje.Rows)
        {
            jestKod |= pozycja["KOD"].ToString().Length > 0;
            jestPKWiU |= pozycja["PKWIU"].ToString().Length > 0;
            jestRabat |= Utils.ToDouble(pozycja["RABAT"]) > 0.0;
        }
        // The name column gets whatever remains of 100 percent after every other visible column.
        // For example, visible widths of 5, 10, 10 and 15 leave 60 for NAZWA.
        szerokoscNazwy = 100.0f;
        foreach (DataRow kolumna in kolumny.Rows)
        {
            if (kolumna["NAZWA"].ToString() != "NAZWA" && KolumnaWidoczna(kolumna["NAZWA"].ToString()))
            {
                szerokoscNazwy -= Utils.ToFloat(kolumna["SZEROKOSC"]);
            }
        }
    }

    /// <summary>
    /// Emits up to three documents, one per pass of the loop, and stores the pass number in
    /// numerWydruku for NumerDatyDokumentu.
    /// </summary>
    public override void CreatePrint()
    {
        UstawParametry();
        // Foot descriptions are turned off whenever the output language is not Polish.
        PrintManager.DisableFootDescriptions = (translator.Language != TranslatorLanguage.Polish);
        string title = Title;
        // For a print where no copy option is ticked at all, the original option or the combined
        // original/copy option is switched on, so at least one document is produced.
        if (!IsMail)
        {
            if (!(
                (ParameterExists("Dokument", "JestOryginal") && GetParameter("Dokument", "JestOryginal").AsBoolean) ||
                (ParameterExists("Dokument", "JestKopia") && GetParameter("Dokument", "JestKopia").AsBoolean) ||
                (ParameterExists("Dokument", "JestDuplikat") && GetParameter("Dokument", "JestDuplikat").AsBoolean) ||
                (ParameterExists("Dokument", "JestOryginalKopia") && GetParameter("Dokument", "JestOryginalKopia").AsBoolean)))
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
        }
        // Pass 0 runs when the original or the combined option is ticked, pass 1 when copy is
        // ticked, and pass 2 when duplicate is ticked; mail runs only pass 0. Each check uses
        // ParameterExists because CreateParameters defines only one of the two original/copy
        // schemes.
        for (numerWydruku = 0; numerWydruku < 3; numerWydruku++)
        {
            if ((!IsMail && numerWydruku == 0 && ParameterExists("Dokument", "JestOryginal") && GetParameter("Dokument", "JestOryginal").AsBoolean) ||
                (!IsMail && numerWydruku == 1 && ParameterExists("Dokument", "JestKopia") && GetParameter("Dokument", "JestKopia").AsBoolean) ||
                (!IsMail && numerWydruku == 2 && ParameterExists("Dokument", "JestDuplikat") && GetParameter("Dokument", "JestDuplikat").AsBoolean) ||
                (!IsMail && numerWydruku == 0 && ParameterExists("Dokument", "JestOryginalKopia") && GetParameter("Dokument", "JestOryginalKopia").AsBoolean) ||
                (IsMail && numerWydruku == 0))
            {
                string zawartosc = "";
                // Picks the suffix added to Title, which Replace turns into the file-name kind.
                // With separate original/copy every pass gets a suffix; with the combined option
                // only the duplicate pass does.
                if (Settings.ReadBool("Wydruk", "OryginalKopia1", false))
                {
                    switch (numerWydruku)
                    {
                        case 0:
                            zawartosc = "oryginał"; break;
                        case 1:
                            zawartosc = "kopia"; break;
                        case 2:
                            zawartosc = "duplikat"; break;
                        case 3:
                            zawartosc = "potwierdzenie"; break;
                    }
                }
                else
                {
                    switch (numerWydruku)
                    {
                        case 0:
                            zawartosc = ""; break;
                        case 1:
                            zawartosc = ""; break;
                        case 2:
                            zawartosc = "duplikat"; break;
                        case 3:
                            zawartosc = "potwierdzenie"; break;
                    }
                }
                // Mail keeps the plain title, so its file name gets no kind.
                if (zawartosc.Length > 0 && !IsMail)
                {
                    Title = title + " - " + zawartosc;
                }
                else
                {
                    Title = title;
                }
                // Sections are added in page order between BeginDocument and EndDocument. Logo,
                // Pieczec, Uwagi and KodQR may return null here.
                BeginDocument();
                PrintManager.Add(Logo());
                PrintManager.Add(Szablon1());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(Pozycje());
                PrintManager.Add(Sumy());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(Stopka());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(DoZaplaty());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(Podpisy());
                PrintManager.Add(Pieczec());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(Uwagi());
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(KodQR());
                EndDocument();
            }
        }
    }

    /// <summary>
    /// After the mail is sent, the header row is marked with WYSLANY set to TRUE.
    /// </summary>
    public override void AfterSendMail()
    {
        DataBase.Command("UPDATE NAGLOWEK SET WYSLANY = TRUE WHERE ID_NAGLOWEK = " + Id);
    }
}

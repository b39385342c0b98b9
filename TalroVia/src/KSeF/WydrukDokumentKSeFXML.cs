/*
 * Prints a KSeF structured invoice from its XML. LoadData first fetches the NAGLOWEK row for Id.
 * It then takes the invoice XML either from the constructor or from a column of that row, parses
 * it into the nested KsefInvoice model, and settles the KSeF number and the Base64Url SHA-256 hash
 * of the XML. CreatePrint relies on those fields and stacks section tables built from the model;
 * several sections return null when they have nothing to show. Four check-box parameters switch
 * the logo, QR code, additional descriptions and technical section on or off. Static helpers turn
 * raw XML codes, dates and amounts into display text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Galnevex.Library;
using QRCoder;

namespace TalroVia.KSeF
{
    public class WydrukDokumentKSeFXML : PrintModule
    {
        /// <summary>
        /// Column of the header row that LoadXmlFromDataBase reads when no XML text was handed to
        /// the constructor.
        /// </summary>
        private const string XmlFieldName = "KSEF_XML";
        /// <summary>
        /// Column used for the KSeF number only when the constructor did not supply one.
        /// </summary>
        private const string KsefNumberFieldName = "KSEF_REFERENCE_NUMBER";
        /// <summary>
        /// Column holding a stored hash; when it is empty, LoadData computes the hash from the XML
        /// text instead.
        /// </summary>
        private const string HashFieldName = "KSEF_HASH";

        /// <summary>
        /// Header row for Id. It is loaded before anything else in LoadData because the XML, the
        /// KSeF number and the stored hash are all read from it.
        /// </summary>
        private DataRow naglowek;
        private XDocument xml;
        private KsefInvoice invoice;
        /// <summary>
        /// Raw XML text exactly as received. The hash is computed from this string, not from the
        /// parsed document, so any change in whitespace or formatting changes the hash.
        /// </summary>
        private string sourceXml;
        private string ksefReferenceNumber;
        /// <summary>
        /// Hash in Base64Url form ('-' and '_' in place of '+' and '/', no trailing '='), used as
        /// the last path segment of the QR verification address.
        /// </summary>
        private string xmlHashBase64Url;

        public WydrukDokumentKSeFXML(PrintManager printManager, Collection<DataRow> dataRows)
            : base(printManager, dataRows)
        {
            // %NUMER% is replaced with the invoice number in Replace.
            FileNamePattern = "Faktura KSeF nr %NUMER%";
        }

        /// <summary>
        /// Lets the caller pass the XML and the KSeF number directly. Non-blank values skip the
        /// matching database reads in LoadData, while null or whitespace falls back to the header
        /// row columns.
        /// </summary>
        public WydrukDokumentKSeFXML(PrintManager printManager, Collection<DataRow> dataRows, string xmlContent, string ksefNumber = null)
            : this(printManager, dataRows)
        {
            sourceXml = xmlContent;
            ksefReferenceNumber = ksefNumber;
        }

        /// <summary>
        /// The order of steps matters: header row, then XML, then parsing, then KSeF number and
        /// hash, then Title. Each later step depends on an earlier one.
        /// </summary>
        protected override void LoadData()
        {
            // The filter is built by concatenating Id. If no row comes back, ReadRowString yields
            // empty strings, so the XML check below throws.
            naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + Id.ToString(), "", "");

            if (string.IsNullOrWhiteSpace(sourceXml))
            {
                sourceXml = LoadXmlFromDataBase();
            }

            // Stops before parsing so a missing XML gives a readable message instead of a parser
            // error.
            if (string.IsNullOrWhiteSpace(sourceXml))
            {
                throw new Exception("Brak XML KSeF dla dokumentu. Sprawdź nazwę pola w WydrukDokumentKSeFXML.XmlFieldName albo nadpisz LoadXmlFromDataBase().");
            }

            // Parse throws on malformed XML. PreserveWhitespace keeps whitespace-only text nodes.
            xml = XDocument.Parse(sourceXml, LoadOptions.PreserveWhitespace);
            invoice = KsefInvoice.FromXml(xml);

            // A number supplied to the constructor wins over the database column.
            if (string.IsNullOrWhiteSpace(ksefReferenceNumber))
            {
                ksefReferenceNumber = ReadRowString(naglowek, KsefNumberFieldName);
            }

            // A stored hash is preferred; only when the column is empty is the hash computed from
            // sourceXml.
            xmlHashBase64Url = ReadRowString(naglowek, HashFieldName);
            if (string.IsNullOrWhiteSpace(xmlHashBase64Url))
            {
                xmlHashBase64Url = ComputeSha256Base64Url(sourceXml);
            }
            else
            {
                // Converts a stored standard Base64 hash to Base64Url; for example "ab+/cd=="
                // becomes "ab-_cd". Text already in Base64Url passes through unchanged.
                xmlHashBase64Url = xmlHashBase64Url.Replace('+', '-').Replace('/', '_').TrimEnd('=');
            }

            // For example, type "KOR", number "FK/7" and KSeF number "X" give "Faktura korygująca
            // nr FK/7 (KSeF X)"; without a KSeF number the bracket part is left out.
            Title = RodzajFaktury(invoice.RodzajFaktury) + " nr " + invoice.Numer;
            if (!string.IsNullOrWhiteSpace(ksefReferenceNumber))
            {
                Title += " (KSeF " + ksefReferenceNumber + ")";
            }
        }

        /// <summary>
        /// Overridable source of the XML. A missing column, DBNull or whitespace all come back as
        /// an empty string, which LoadData treats as no XML.
        /// </summary>
        protected virtual string LoadXmlFromDataBase()
        {
            string value = ReadRowString(naglowek, XmlFieldName);
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value;
        }

        /// <summary>
        /// Reads the pattern from PrintManager, not from this module. If the invoice has not been
        /// parsed yet, Id is used in place of the number; for example "FV/3/A" yields "Faktura KSeF
        /// nr FV_3_A".
        /// </summary>
        protected override void Replace(out string fileName)
        {
            fileName = PrintManager.FileNamePattern;
            fileName = fileName.Replace("%NUMER%", SafeFileName(invoice != null ? invoice.Numer : Utils.ToString(Id)));
        }

        /// <summary>
        /// Registers four check boxes in group "KSeF". The logo defaults to the Wydruk/JestLogo
        /// setting (false when absent), and the other three default to true.
        /// </summary>
        protected override void CreateParameters()
        {
            SaveParameters = true;
            AddParameter("Drukuj logo firmy", "KSeF", "JestLogo", EditorFieldType.CheckBox, Settings.ReadBool("Wydruk", "JestLogo", false), true);
            AddParameter("Drukuj kod QR", "KSeF", "JestQR", EditorFieldType.CheckBox, true, true);
            AddParameter("Drukuj opisy dodatkowe", "KSeF", "JestDodatkowyOpis", EditorFieldType.CheckBox, true, true);
            AddParameter("Drukuj sekcję techniczną", "KSeF", "JestTechniczne", EditorFieldType.CheckBox, true, true);
        }

        /// <summary>
        /// Sections whose builder returns null are still passed to Add, and the spacer after them
        /// is still added. Only the parameter-driven blocks are skipped entirely.
        /// </summary>
        public override void CreatePrint()
        {
            BeginDocument();

            // The logo is printed only when the parameter is set and Logo finds a stored image.
            if (GetParameter("KSeF", "JestLogo").AsBoolean)
            {
                PrintManager.Add(Logo());
            }

            PrintManager.Add(Naglowek());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(DaneFakturyKorygowanej());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(Podmioty());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(Szczegoly());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(Pozycje());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(IndeksyDodatkowe());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(Podsumowanie());
            PrintManager.Add(PrintFunctions.Space());

            if (GetParameter("KSeF", "JestDodatkowyOpis").AsBoolean)
            {
                PrintManager.Add(DodatkowyOpis());
                PrintManager.Add(PrintFunctions.Space());
            }

            PrintManager.Add(RozliczeniePlatnosc());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(Stopka());

            // The QR block comes after the footer. KodQR itself may return null when data is
            // missing.
            if (GetParameter("KSeF", "JestQR").AsBoolean)
            {
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(KodQR());
            }

            if (GetParameter("KSeF", "JestTechniczne").AsBoolean)
            {
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(Techniczne());
            }

            EndDocument();
        }
        /// <summary>
        /// Returns null when no logo stream is stored. Otherwise it builds one row with the image
        /// and a blank spacer filling the rest of the width.
        /// </summary>
        private PrintTable Logo()
        {
            Stream stream = Store.ReadStream("Wydruk.Logo");
            if (stream == null)
            {
                return null;
            }

            PrintTable t = PrintFunctions.Cross();
            t.NewRow();
            // A missing or non-positive width setting falls back to 25. The spacer then takes 100
            // - 25 = 75, so the row totals 100.
            float logoWidth = Settings.ReadFloat("Wydruk", "LogoSzerokosc", 0);
            if (logoWidth <= 0)
            {
                logoWidth = 25;
            }

            t.Add(new PrintImage(PrintManager.Printer, stream, logoWidth));
            t.Add(PrintFunctions.Text("", 100f - logoWidth, 0f, StringAlignment.Near, true, FontStyle.Regular, 8));
            t.Close();
            return t;
        }

        /// <summary>
        /// One row: the system title on the left, and on the right a nested table with the invoice
        /// number, the invoice type name and, when known, the KSeF number.
        /// </summary>
        private PrintTable Naglowek()
        {
            PrintTable t = PrintFunctions.Cross();
            t.NewRow();
            t.Add(PrintFunctions.Text("Krajowy System e-Faktur", 50f, 0f, StringAlignment.Near, false, FontStyle.Bold, 16));

            PrintTable r = PrintFunctions.Cross();
            r.NewRow();
            r.Add(PrintFunctions.DoubleText("Numer faktury", invoice.Numer, 100f, StringAlignment.Far, 12, false));
            r.NewRow();
            r.Add(PrintFunctions.Text(RodzajFaktury(invoice.RodzajFaktury), 100f, 0f, StringAlignment.Far, false, FontStyle.Bold, 10));
            if (!string.IsNullOrWhiteSpace(ksefReferenceNumber))
            {
                r.NewRow();
                r.Add(PrintFunctions.DoubleText("Numer KSeF", ksefReferenceNumber, 100f, StringAlignment.Far, 8, false));
            }
            r.Close();

            t.Add(r);
            t.Close();
            return t;
        }

        /// <summary>
        /// Shown only for corrections, meaning there is a correction reason or a DaneFaKorygowanej
        /// element. Row drops any empty field, so partial data prints only what exists.
        /// </summary>
        private PrintTable DaneFakturyKorygowanej()
        {
            if (string.IsNullOrWhiteSpace(invoice.PrzyczynaKorekty) && invoice.Korygowana == null)
            {
                return null;
            }

            PrintTable t = PrintFunctions.Cross();
            t.NewRow();
            t.Add(PrintFunctions.Text("Dane faktury korygowanej", 50f, 0.5f, StringAlignment.Near, false, FontStyle.Bold, 10));
            t.Add(PrintFunctions.Text("Dane identyfikacyjne faktury korygowanej", 50f, 0.5f, StringAlignment.Near, false, FontStyle.Bold, 10));
            t.NewRow();
            t.Add(PrintFunctions.DoubleText("Przyczyna korekty", invoice.PrzyczynaKorekty, 50f, StringAlignment.Near, 8, false));

            PrintTable details = PrintFunctions.Cross();
            if (invoice.Korygowana != null)
            {
                Row(details, "Data wystawienia faktury, której dotyczy faktura korygująca", FormatDate(invoice.Korygowana.DataWystawienia));
                Row(details, "Numer faktury korygowanej", invoice.Korygowana.Numer);
                Row(details, "Numer KSeF faktury korygowanej", invoice.Korygowana.NrKSeF);
            }
            details.Close();

            t.Add(details);
            t.Close();
            return t;
        }

        /// <summary>
        /// Seller and buyer side by side in a single row.
        /// </summary>
        private PrintTable Podmioty()
        {
            PrintTable t = PrintFunctions.Cross();
            t.NewRow();
            t.Add(Podmiot("Sprzedawca", invoice.Sprzedawca));
            t.Add(Podmiot("Nabywca", invoice.Nabywca));
            t.Close();
            return t;
        }

        /// <summary>
        /// Identifier rows appear only when non-blank; Nazwa also disappears when empty because Row
        /// skips blank values. The "Adres" label is always printed, even when all address lines are
        /// missing.
        /// </summary>
        private PrintTable Podmiot(string title, KsefParty party)
        {
            PrintTable t = PrintFunctions.Cross();
            t.NewRow();
            t.Add(PrintFunctions.Text(title, 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 10));

            if (!string.IsNullOrWhiteSpace(party.PrefiksVat)) Row(t, "Prefiks VAT", party.PrefiksVat);
            if (!string.IsNullOrWhiteSpace(party.Nip)) Row(t, "NIP", party.Nip);
            if (!string.IsNullOrWhiteSpace(party.NrVatUe)) Row(t, "Nr VAT UE", party.NrVatUe);
            if (!string.IsNullOrWhiteSpace(party.NrId)) Row(t, "Nr ID", party.NrId);
            Row(t, "Nazwa", party.Nazwa);

            t.NewRow();
            t.Add(PrintFunctions.Text("Adres", 100f, 0.2f, StringAlignment.Near, false, FontStyle.Bold, 8));
            if (!string.IsNullOrWhiteSpace(party.AdresL1))
            {
                t.NewRow();
                t.Add(PrintFunctions.Text(party.AdresL1, 100f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            if (!string.IsNullOrWhiteSpace(party.AdresL2))
            {
                t.NewRow();
                t.Add(PrintFunctions.Text(party.AdresL2, 100f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            if (!string.IsNullOrWhiteSpace(party.KodKraju))
            {
                t.NewRow();
                // Only "PL" is translated to a country name; other codes are printed as given.
                t.Add(PrintFunctions.Text(CountryName(party.KodKraju), 100f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }

            // JST and GV rows appear only when the XML value parsed as an integer. A value of 1
            // shows TAK, and any other number shows NIE.
            if (party.Jst.HasValue) Row(t, "Faktura dotyczy jednostki podrzędnej JST", TakNie(party.Jst.Value));
            if (party.Gv.HasValue) Row(t, "Faktura dotyczy członka grupy GV", TakNie(party.Gv.Value));

            t.Close();
            return t;
        }

        /// <summary>
        /// Two-column layout: issue and sale dates on the left, place of issue and currency on the
        /// right. Each pair is skipped when empty.
        /// </summary>
        private PrintTable Szczegoly()
        {
            PrintTable main = PrintFunctions.Cross();
            main.NewRow();
            main.Add(PrintFunctions.Text("Szczegóły", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 10));
            main.NewRow();

            PrintTable left = PrintFunctions.Cross();
            Row(left, "Data wystawienia, z zastrzeżeniem art. 106na ust. 1 ustawy", FormatDate(invoice.DataWystawienia));
            Row(left, "Data dokonania lub zakończenia dostawy towarów lub wykonania usługi", FormatDate(invoice.DataSprzedazy));
            left.Close();

            PrintTable right = PrintFunctions.Cross();
            Row(right, "Miejsce wystawienia", invoice.MiejsceWystawienia);
            Row(right, "Kod waluty", invoice.Waluta);
            right.Close();

            main.Add(left);
            main.Add(right);
            main.Close();
            return main;
        }

        /// <summary>
        /// Returns null when the invoice has no FaWiersz lines. Otherwise it prints one row per
        /// line, in XML order.
        /// </summary>
        private PrintTable Pozycje()
        {
            if (invoice.Wiersze.Count == 0)
            {
                return null;
            }

            PrintTable t = PrintFunctions.Table();
            t.NewRow();
            t.Add(PrintFunctions.Text("Pozycje", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 10), PrintCellBorders.None);
            t.NewRow();
            t.Add(PrintFunctions.Text("Faktura wystawiona w walucie " + invoice.Waluta, 100f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.None);
            t.NewRow();

            // Header cells use the same widths as the data cells below, so the columns line up.
            Header(t, "Lp.", 5f);
            Header(t, "Nazwa towaru lub usługi", 31f);
            Header(t, "Cena jedn. netto", 10f);
            Header(t, "Ilość", 7f);
            Header(t, "Miara", 7f);
            Header(t, "Rabat", 8f);
            Header(t, "Stawka podatku", 9f);
            Header(t, "Znacznik zał. 15", 10f);
            Header(t, "Wartość netto", 10f);
            Header(t, "Stan przed", 8f);

            foreach (KsefLine line in invoice.Wiersze)
            {
                t.NewRow();
                Cell(t, line.Lp, 5f, StringAlignment.Far);
                Cell(t, line.Nazwa, 31f);
                Cell(t, Money(line.CenaNetto, false), 10f, StringAlignment.Far);
                Cell(t, Quantity(line.Ilosc), 7f, StringAlignment.Far);
                Cell(t, line.Jm, 7f);
                Cell(t, Money(line.Rabat, false), 8f, StringAlignment.Far);
                Cell(t, VatRate(line.StawkaVat), 9f);
                // Both flags come from KsefLine, where only the exact text "1" counts as set.
                // Unset flags print as blank cells.
                Cell(t, line.Zalacznik15 ? "1" : "", 10f, StringAlignment.Center);
                Cell(t, Money(line.WartoscNetto, false), 10f, StringAlignment.Far);
                Cell(t, line.StanPrzed ? "Tak" : "", 8f, StringAlignment.Center);
            }

            t.Close();
            return t;
        }

        /// <summary>
        /// Printed only if at least one line has a CN, PKOB, GTU or Indeks value. Then every line
        /// is listed, with blanks where a line lacks a code. The column widths add up to 100.
        /// </summary>
        private PrintTable IndeksyDodatkowe()
        {
            if (!invoice.Wiersze.Any(x => !string.IsNullOrWhiteSpace(x.CN) || !string.IsNullOrWhiteSpace(x.PKOB) || !string.IsNullOrWhiteSpace(x.GTU) || !string.IsNullOrWhiteSpace(x.Indeks)))
            {
                return null;
            }

            PrintTable t = PrintFunctions.Table();
            t.NewRow();
            Header(t, "Lp.", 10f);
            Header(t, "CN", 20f);
            Header(t, "PKOB", 20f);
            Header(t, "GTU", 20f);
            Header(t, "Indeks", 30f);

            foreach (KsefLine line in invoice.Wiersze)
            {
                t.NewRow();
                Cell(t, line.Lp, 10f, StringAlignment.Far);
                Cell(t, line.CN, 20f);
                Cell(t, line.PKOB, 20f);
                Cell(t, line.GTU, 20f);
                Cell(t, line.Indeks, 30f);
            }

            t.Close();
            return t;
        }

        /// <summary>
        /// The gross total row sits above a nested table with one row per VAT group from
        /// ReadVatSummaries.
        /// </summary>
        private PrintTable Podsumowanie()
        {
            PrintTable group = PrintFunctions.Cross();
            Row(group, "Kwota należności ogółem", Money(invoice.Brutto, true) + " " + invoice.Waluta);

            PrintTable vat = PrintFunctions.Table();
            vat.NewRow();
            vat.Add(PrintFunctions.Text("Podsumowanie stawek podatku", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 10), PrintCellBorders.None);
            vat.NewRow();
            Header(vat, "Lp.", 8f);
            Header(vat, "Stawka podatku", 28f);
            Header(vat, "Kwota netto", 22f);
            Header(vat, "Kwota podatku", 22f);
            Header(vat, "Kwota brutto", 20f);

            // Ordinal numbers for the summary rows start at 1 and follow the list order.
            int i = 1;
            foreach (KsefVatSummary x in invoice.Vat)
            {
                vat.NewRow();
                Cell(vat, i.ToString(), 8f, StringAlignment.Far);
                // Stawka already holds a display label such as "23% lub 22%". VatRate matches none
                // of its codes for it and returns it unchanged.
                Cell(vat, VatRate(x.Stawka), 28f);
                Cell(vat, Money(x.Netto, false), 22f, StringAlignment.Far);
                Cell(vat, Money(x.Vat, false), 22f, StringAlignment.Far);
                Cell(vat, Money(x.Brutto, false), 20f, StringAlignment.Far);
                i++;
            }

            vat.Close();
            group.NewRow();
            group.Add(vat);
            group.Close();
            return group;
        }

        /// <summary>
        /// Returns null when the XML had no DodatkowyOpis elements. Otherwise the key/value pairs
        /// are printed, numbered from 1, in document order.
        /// </summary>
        private PrintTable DodatkowyOpis()
        {
            if (invoice.Opisy.Count == 0)
            {
                return null;
            }

            PrintTable t = PrintFunctions.Table();
            t.NewRow();
            t.Add(PrintFunctions.Text("Dodatkowe informacje", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 10), PrintCellBorders.None);
            t.NewRow();
            t.Add(PrintFunctions.Text("Dodatkowy opis", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 8), PrintCellBorders.None);
            t.NewRow();
            Header(t, "Lp.", 8f);
            Header(t, "Rodzaj informacji", 25f);
            Header(t, "Treść informacji", 67f);

            for (int i = 0; i < invoice.Opisy.Count; i++)
            {
                t.NewRow();
                Cell(t, (i + 1).ToString(), 8f, StringAlignment.Far);
                Cell(t, invoice.Opisy[i].Key, 25f);
                Cell(t, invoice.Opisy[i].Value, 67f);
            }

            t.Close();
            return t;
        }

        /// <summary>
        /// Both blocks are optional. When the invoice has neither a settlement amount nor a
        /// Platnosc element, an empty table is returned rather than null.
        /// </summary>
        private PrintTable RozliczeniePlatnosc()
        {
            PrintTable t = PrintFunctions.Cross();

            if (invoice.DoRozliczenia.HasValue)
            {
                t.NewRow();
                t.Add(PrintFunctions.Text("Rozliczenie", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 10));
                Row(t, "Do rozliczenia", Money(invoice.DoRozliczenia, true) + " " + invoice.Waluta);
            }

            if (invoice.Platnosc != null)
            {
                t.NewRow();
                t.Add(PrintFunctions.Text("Płatność", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 10));
                // Only the exact text "1" in Zaplacono counts as paid; see KsefPayment.From.
                Row(t, "Informacja o płatności", invoice.Platnosc.Zaplacono ? "Zapłacono" : "Brak zapłaty");
                Row(t, "Forma płatności", FormaPlatnosci(invoice.Platnosc.Forma));
                // The due date row appears only when a Termin value exists; FormatDate then shows
                // it as dd.MM.yyyy when it parses.
                if (!string.IsNullOrWhiteSpace(invoice.Platnosc.Termin)) Row(t, "Termin płatności", FormatDate(invoice.Platnosc.Termin));

                if (invoice.Platnosc.Rachunek != null)
                {
                    t.NewRow();
                    t.Add(PrintFunctions.Text("Numer rachunku bankowego", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 8));
                    Row(t, "Pełny numer rachunku", invoice.Platnosc.Rachunek.NrRB);
                    Row(t, "Kod SWIFT", invoice.Platnosc.Rachunek.Swift);
                    Row(t, "Nazwa banku", invoice.Platnosc.Rachunek.NazwaBanku);
                    Row(t, "Opis rachunku", invoice.Platnosc.Rachunek.Opis);
                }
            }

            t.Close();
            return t;
        }

        /// <summary>
        /// Registry data appears only when the footer contains a Rejestry element. It is printed as
        /// a single row under three headers whose widths total 100.
        /// </summary>
        private PrintTable Stopka()
        {
            if (invoice.Rejestry == null)
            {
                return null;
            }

            PrintTable t = PrintFunctions.Table();
            t.NewRow();
            t.Add(PrintFunctions.Text("Rejestry", 100f, 0f, StringAlignment.Near, false, FontStyle.Bold, 10), PrintCellBorders.None);
            t.NewRow();
            Header(t, "Pełna nazwa", 55f);
            Header(t, "KRS", 20f);
            Header(t, "REGON", 25f);
            t.NewRow();
            Cell(t, invoice.Rejestry.PelnaNazwa, 55f);
            Cell(t, invoice.Rejestry.Krs, 20f);
            Cell(t, invoice.Rejestry.Regon, 25f);
            t.Close();
            return t;
        }

        /// <summary>
        /// Needs the KSeF number, the seller NIP and the issue date. If any of them is blank, no QR
        /// block is printed.
        /// </summary>
        private PrintTable KodQR()
        {
            if (string.IsNullOrWhiteSpace(ksefReferenceNumber) || string.IsNullOrWhiteSpace(invoice.Sprzedawca.Nip) || string.IsNullOrWhiteSpace(invoice.DataWystawienia))
            {
                return null;
            }

            // The issue date is parsed with the invariant culture and rewritten as day-month-year
            // with dashes. A value that does not parse throws FormatException and stops the print.
            string datePath = DateTime.Parse(invoice.DataWystawienia, CultureInfo.InvariantCulture).ToString("dd-MM-yyyy");
            // Only the digits of the NIP are kept; for example "PL 12-34" becomes "1234". The hash
            // ends the path.
            string url = "https://qr.ksef.mf.gov.pl/invoice/" + OnlyDigits(invoice.Sprzedawca.Nip) + "/" + datePath + "/" + xmlHashBase64Url;

            QRCodeGenerator generator = new QRCodeGenerator();
            // Error correction level M is used, and GetGraphic renders 20 pixels per module before
            // the image is scaled to width 20 on the page.
            QRCodeData data = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.M);
            QRCode qr = new QRCode(data);
            Bitmap image = qr.GetGraphic(20);

            PrintTable t = PrintFunctions.Cross();
            t.NewRow();
            t.Add(PrintFunctions.Text("Sprawdź, czy Twoja faktura znajduje się w KSeF!", 70f, 0f, StringAlignment.Near, false, FontStyle.Bold, 8));
            t.Add(new PrintImage(PrintManager.Printer, image, 20));
            if (!string.IsNullOrWhiteSpace(ksefReferenceNumber))
            {
                t.NewRow();
                t.Add(PrintFunctions.Text(ksefReferenceNumber, 70f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                t.Add();
            }
            // The verification address is also printed as text beneath the code, across the full
            // width.
            t.NewRow();
            t.Add(PrintFunctions.Text("Link weryfikacyjny: " + url, 100f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            t.Close();
            return t;
        }

        /// <summary>
        /// The generating system row appears only when present. The form variant and creation date
        /// rows are also skipped by Row when empty.
        /// </summary>
        private PrintTable Techniczne()
        {
            PrintTable t = PrintFunctions.Cross();
            if (!string.IsNullOrWhiteSpace(invoice.SystemInfo)) Row(t, "Wytworzona w", invoice.SystemInfo);
            Row(t, "Wariant formularza", invoice.WariantFormularza);
            Row(t, "Data wytworzenia FA", invoice.DataWytworzeniaFa);
            t.Close();
            return t;
        }

        /// <summary>
        /// Small header cell with borders and fill; the width is in the same 100-based units as the
        /// data cells.
        /// </summary>
        private void Header(PrintTable t, string text, float width)
        {
            t.Add(PrintFunctions.HeaderSmall(text, width), PrintFunctions.Borders, PrintFunctions.Fill);
        }

        /// <summary>
        /// Bordered, wrapping 8-point cell. Null text becomes an empty string, so missing values
        /// give blank cells.
        /// </summary>
        private void Cell(PrintTable t, string text, float width, StringAlignment align = StringAlignment.Near)
        {
            t.Add(PrintFunctions.Text(text ?? string.Empty, width, 0.5f, align, true, FontStyle.Regular, 8), PrintFunctions.Borders);
        }

        /// <summary>
        /// Drops the whole label/value line when the value is null or whitespace, which is how
        /// optional fields vanish across all sections.
        /// </summary>
        private void Row(PrintTable t, string label, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            t.NewRow();
            t.Add(PrintFunctions.DoubleText(label, value, 100f, StringAlignment.Near, 8, false));
        }

        /// <summary>
        /// Returns an empty string for a null row, a missing column or DBNull. Callers can
        /// therefore test every result with IsNullOrWhiteSpace.
        /// </summary>
        private static string ReadRowString(DataRow row, string column)
        {
            if (row == null || row.Table == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
            {
                return string.Empty;
            }
            return Utils.ToString(row[column]);
        }

        /// <summary>
        /// Blank input becomes "dokument". Otherwise each character from GetInvalidFileNameChars
        /// becomes '_'; for example "FV/3/A" becomes "FV_3_A".
        /// </summary>
        private static string SafeFileName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "dokument";
            }

            char[] invalid = Path.GetInvalidFileNameChars();
            foreach (char x in invalid)
            {
                value = value.Replace(x, '_');
            }
            return value;
        }

        /// <summary>
        /// Blank input gives an empty string. A value that parses under the invariant culture is
        /// shown as dd.MM.yyyy, and anything unparsable is returned as it was.
        /// </summary>
        private static string FormatDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            DateTime d;
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out d))
            {
                return d.ToString("dd.MM.yyyy");
            }
            return value;
        }

        /// <summary>
        /// Null gives an empty string. Other values use two decimals with Polish grouping and a
        /// decimal comma, so 1234.5 prints as "1 234,50".
        /// </summary>
        private static string Money(decimal? value, bool withSign)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }
            return value.Value.ToString("N2", CultureInfo.GetCultureInfo("pl-PL"));
        }

        /// <summary>
        /// Same format as Money, so a quantity of 3 prints as "3,00".
        /// </summary>
        private static string Quantity(decimal? value)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }
            return value.Value.ToString("N2", CultureInfo.GetCultureInfo("pl-PL"));
        }

        /// <summary>
        /// Input is trimmed and upper-cased before matching, so "zw " gives "zw" and "23" gives
        /// "23%". Unmatched input is returned exactly as passed, untrimmed.
        /// </summary>
        private static string VatRate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            switch (value.Trim().ToUpperInvariant())
            {
                case "ZW": return "zw";
                case "NP": return "np";
                case "OO": return "oo";
                case "23": return "23%";
                case "22": return "22%";
                case "8": return "8%";
                case "7": return "7%";
                case "5": return "5%";
                case "4": return "4%";
                case "3": return "3%";
                case "0": return "0%";
                default: return value;
            }
        }

        /// <summary>
        /// Null, blank and unknown codes all map to plain "Faktura", so Title and the heading
        /// always get a name.
        /// </summary>
        private static string RodzajFaktury(string value)
        {
            switch ((value ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "VAT": return "Faktura";
                case "KOR": return "Faktura korygująca";
                case "ZAL": return "Faktura zaliczkowa";
                case "ROZ": return "Faktura rozliczeniowa";
                case "UPR": return "Faktura uproszczona";
                case "KOR_ZAL": return "Faktura korygująca zaliczkowa";
                case "KOR_ROZ": return "Faktura korygująca rozliczeniowa";
                default: return "Faktura";
            }
        }

        /// <summary>
        /// Codes "1" to "7" map to payment method names. Anything else, including null, is returned
        /// unchanged, and Row then hides a null or blank result.
        /// </summary>
        private static string FormaPlatnosci(string value)
        {
            switch ((value ?? string.Empty).Trim())
            {
                case "1": return "Gotówka";
                case "2": return "Karta";
                case "3": return "Bon";
                case "4": return "Czek";
                case "5": return "Kredyt";
                case "6": return "Przelew";
                case "7": return "Mobilna";
                default: return value;
            }
        }

        /// <summary>
        /// Only 1 maps to TAK; every other number, such as 0 or 2, maps to NIE.
        /// </summary>
        private static string TakNie(int value)
        {
            return value == 1 ? "TAK" : "NIE";
        }

        private static string CountryName(string code)
        {
            if (string.Equals(code, "PL", StringComparison.OrdinalIgnoreCase))
            {
                return "Polska";
            }
            return code;
        }

        /// <summary>
        /// Keeps characters for which char.IsDigit is true, which covers Unicode decimal digits and
        /// not only ASCII ones.
        /// </summary>
        private static string OnlyDigits(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return new string(value.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Commas become dots before parsing with the invariant culture, so "12,50" gives 12.50.
        /// Text that has both separators, such as "1,234.5", becomes "1.234.5" and yields null, as
        /// does blank or non-numeric text.
        /// </summary>
        private static decimal? Dec(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            decimal d;
            if (decimal.TryParse(value.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            return null;
        }

        /// <summary>
        /// SHA-256 of the UTF-8 bytes. The 32-byte digest is 44 Base64 characters ending in one
        /// '=', which leaves 43 characters after the Base64Url conversion.
        /// </summary>
        private static string ComputeSha256Base64Url(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            byte[] hash;
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                hash = sha.ComputeHash(bytes);
            }
            return Convert.ToBase64String(hash).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        /// <summary>
        /// Data holder filled by FromXml. The lists are created up front, so an invoice without
        /// lines or descriptions yields empty lists rather than null.
        /// </summary>
        private class KsefInvoice
        {
            public KsefParty Sprzedawca = new KsefParty();
            public KsefParty Nabywca = new KsefParty();
            public List<KsefLine> Wiersze = new List<KsefLine>();
            public List<KsefVatSummary> Vat = new List<KsefVatSummary>();
            public List<KeyValuePair<string, string>> Opisy = new List<KeyValuePair<string, string>>();

            public string WariantFormularza;
            public string DataWytworzeniaFa;
            public string SystemInfo;
            public string Waluta;
            public string DataWystawienia;
            public string MiejsceWystawienia;
            public string Numer;
            public string DataSprzedazy;
            public string RodzajFaktury;
            public string PrzyczynaKorekty;
            public decimal? Netto;
            public decimal? VatKwota;
            public decimal? Brutto;
            public decimal? DoRozliczenia;
            public KsefCorrectedInvoice Korygowana;
            public KsefPayment Platnosc;
            public KsefRegisters Rejestry;

            /// <summary>
            /// Reads Naglowek, Podmiot1, Podmiot2, Fa and Stopka from the root. Optional parts (the
            /// corrected invoice, settlement, registers) stay null when their element is absent.
            /// </summary>
            public static KsefInvoice FromXml(XDocument doc)
            {
                XElement root = doc.Root;
                KsefInvoice inv = new KsefInvoice();

                XElement naglowek = root.E("Naglowek");
                XElement fa = root.E("Fa");
                inv.WariantFormularza = naglowek.V("WariantFormularza");
                inv.DataWytworzeniaFa = naglowek.V("DataWytworzeniaFa");
                inv.SystemInfo = naglowek.V("SystemInfo");

                inv.Sprzedawca = KsefParty.From(root.E("Podmiot1"));
                inv.Nabywca = KsefParty.From(root.E("Podmiot2"));

                inv.Waluta = fa.V("KodWaluty");
                inv.DataWystawienia = fa.V("P_1");
                inv.MiejsceWystawienia = fa.V("P_1M");
                inv.Numer = fa.V("P_2");
                inv.DataSprzedazy = fa.V("P_6");
                // Takes the first listed field that parses, not a sum. For example, an empty
                // P_13_1 and a P_13_2 of 50 give 50.
                inv.Netto = FirstDecimal(fa, new[] { "P_13_1", "P_13_2", "P_13_3", "P_13_4", "P_13_5", "P_13_6", "P_13_7" });
                inv.VatKwota = FirstDecimal(fa, new[] { "P_14_1", "P_14_2", "P_14_3", "P_14_4", "P_14_5" });
                inv.Brutto = Dec(fa.V("P_15"));
                inv.RodzajFaktury = fa.V("RodzajFaktury");
                inv.PrzyczynaKorekty = fa.V("PrzyczynaKorekty");

                XElement daneCorr = fa.E("DaneFaKorygowanej");
                if (daneCorr != null)
                {
                    inv.Korygowana = new KsefCorrectedInvoice
                    {
                        DataWystawienia = daneCorr.V("DataWystFaKorygowanej"),
                        Numer = daneCorr.V("NrFaKorygowanej"),
                        NrKSeF = daneCorr.V("NrKSeFFaKorygowanej")
                    };
                }

                // Each DodatkowyOpis element becomes one key/value pair, in document order.
                foreach (XElement opis in fa.Es("DodatkowyOpis"))
                {
                    inv.Opisy.Add(new KeyValuePair<string, string>(opis.V("Klucz"), opis.V("Wartosc")));
                }

                foreach (XElement line in fa.Es("FaWiersz"))
                {
                    inv.Wiersze.Add(KsefLine.From(line));
                }

                // Replaces the list created by the field initializer with the grouped VAT
                // summaries.
                inv.Vat = ReadVatSummaries(fa);

                XElement rozliczenie = fa.E("Rozliczenie");
                if (rozliczenie != null)
                {
                    inv.DoRozliczenia = Dec(rozliczenie.V("DoRozliczenia"));
                }

                // Null when Fa has no Platnosc element, which makes RozliczeniePlatnosc skip the
                // payment block.
                inv.Platnosc = KsefPayment.From(fa.E("Platnosc"));

                XElement stopka = root.E("Stopka");
                XElement reg = stopka.E("Rejestry");
                if (reg != null)
                {
                    inv.Rejestry = new KsefRegisters
                    {
                        PelnaNazwa = reg.V("PelnaNazwa"),
                        Krs = reg.V("KRS"),
                        Regon = reg.V("REGON")
                    };
                }

                return inv;
            }

            /// <summary>
            /// Tries the names in order and returns the first value Dec can parse, or null when
            /// none parses.
            /// </summary>
            private static decimal? FirstDecimal(XElement parent, params string[] names)
            {
                foreach (string name in names)
                {
                    decimal? d = Dec(parent.V(name));
                    if (d.HasValue)
                    {
                        return d;
                    }
                }
                return null;
            }

            /// <summary>
            /// Builds the summary groups in a fixed order and skips any group with neither a net
            /// nor a tax value. When no group exists but P_15 parses, a single row carrying only
            /// the gross amount is added.
            /// </summary>
            private static List<KsefVatSummary> ReadVatSummaries(XElement fa)
            {
                List<KsefVatSummary> list = new List<KsefVatSummary>();
                AddVat(list, fa, "23% lub 22%", "P_13_1", "P_14_1");
                AddVat(list, fa, "8% lub 7%", "P_13_2", "P_14_2");
                AddVat(list, fa, "5%", "P_13_3", "P_14_3");
                // The "0%" and "zw" groups have no tax field, so their tax is null and their gross
                // equals their net.
                AddVat(list, fa, "0%", "P_13_6", null);
                AddVat(list, fa, "zw", "P_13_7", null);

                if (list.Count == 0 && Dec(fa.V("P_15")).HasValue)
                {
                    list.Add(new KsefVatSummary { Stawka = "", Netto = null, Vat = null, Brutto = Dec(fa.V("P_15")) });
                }
                return list;
            }

            /// <summary>
            /// Missing amounts count as zero in the gross: net 100 with tax 23 gives 123, and tax
            /// 23 alone gives 23.
            /// </summary>
            private static void AddVat(List<KsefVatSummary> list, XElement fa, string stawka, string nettoName, string vatName)
            {
                decimal? netto = Dec(fa.V(nettoName));
                decimal? vat = string.IsNullOrEmpty(vatName) ? (decimal?)null : Dec(fa.V(vatName));
                if (!netto.HasValue && !vat.HasValue)
                {
                    return;
                }
                list.Add(new KsefVatSummary
                {
                    Stawka = stawka,
                    Netto = netto,
                    Vat = vat,
                    Brutto = (netto ?? 0) + (vat ?? 0)
                });
            }
        }

        /// <summary>
        /// Seller or buyer data. Jst and Gv are nullable so that a missing value can hide its row.
        /// </summary>
        private class KsefParty
        {
            public string PrefiksVat;
            public string Nip;
            public string NrVatUe;
            public string NrId;
            public string Nazwa;
            public string KodKraju;
            public string AdresL1;
            public string AdresL2;
            public int? Jst;
            public int? Gv;

            /// <summary>
            /// A null element returns an empty party with all fields null, so Podmiot prints only
            /// its title and the "Adres" label.
            /// </summary>
            public static KsefParty From(XElement x)
            {
                KsefParty p = new KsefParty();
                if (x == null)
                {
                    return p;
                }

                XElement di = x.E("DaneIdentyfikacyjne");
                XElement adr = x.E("Adres");
                p.PrefiksVat = x.V("PrefiksPodatnika");
                p.Nip = di.V("NIP");
                p.NrVatUe = di.V("NrVatUE");
                p.NrId = di.V("NrID");
                p.Nazwa = di.V("Nazwa");
                p.KodKraju = adr.V("KodKraju");
                p.AdresL1 = adr.V("AdresL1");
                p.AdresL2 = adr.V("AdresL2");

                int tmp;
                // Non-numeric or absent JST/GV text leaves the field null.
                if (int.TryParse(x.V("JST"), out tmp)) p.Jst = tmp;
                if (int.TryParse(x.V("GV"), out tmp)) p.Gv = tmp;
                return p;
            }
        }

        private class KsefCorrectedInvoice
        {
            public string DataWystawienia;
            public string Numer;
            public string NrKSeF;
        }

        /// <summary>
        /// One row of the VAT summary table. Stawka is a ready display label, and Brutto is the net
        /// plus tax computed in AddVat.
        /// </summary>
        private class KsefVatSummary
        {
            public string Stawka;
            public decimal? Netto;
            public decimal? Vat;
            public decimal? Brutto;
        }

        private class KsefRegisters
        {
            public string PelnaNazwa;
            public string Krs;
            public string Regon;
        }

        /// <summary>
        /// One invoice line as read from a FaWiersz element. The amounts are nullable so that
        /// unparsable values print as blanks.
        /// </summary>
        private class KsefLine
        {
            public string Lp;
            public string Nazwa;
            public string Indeks;
            public string CN;
            public string PKOB;
            public string GTU;
            public string Jm;
            public decimal? Ilosc;
            public decimal? CenaNetto;
            public decimal? Rabat;
            public decimal? WartoscNetto;
            public string StawkaVat;
            public bool Zalacznik15;
            public bool StanPrzed;

            /// <summary>
            /// Numeric fields go through Dec. Zalacznik15 and StanPrzed are true only when the text
            /// is exactly "1".
            /// </summary>
            public static KsefLine From(XElement x)
            {
                return new KsefLine
                {
                    Lp = x.V("NrWierszaFa"),
                    Nazwa = x.V("P_7"),
                    Indeks = x.V("Indeks"),
                    CN = x.V("CN"),
                    PKOB = x.V("PKOB"),
                    GTU = x.V("GTU"),
                    Jm = x.V("P_8A"),
                    Ilosc = Dec(x.V("P_8B")),
                    CenaNetto = Dec(x.V("P_9A")),
                    Rabat = Dec(x.V("P_10")),
                    WartoscNetto = Dec(x.V("P_11")),
                    StawkaVat = x.V("P_12"),
                    Zalacznik15 = x.V("P_12_Zal_15") == "1",
                    StanPrzed = x.V("StanPrzed") == "1"
                };
            }
        }

        /// <summary>
        /// Payment data. Rachunek stays null when there is no RachunekBankowy element.
        /// </summary>
        private class KsefPayment
        {
            public bool Zaplacono;
            public string Forma;
            public string Termin;
            public KsefBankAccount Rachunek;

            /// <summary>
            /// A null element returns null rather than an empty object, so callers test for null.
            /// </summary>
            public static KsefPayment From(XElement x)
            {
                if (x == null)
                {
                    return null;
                }

                KsefPayment p = new KsefPayment();
                // Only the exact text "1" counts as paid; any other value reads as unpaid.
                p.Zaplacono = x.V("Zaplacono") == "1";
                p.Forma = x.V("FormaPlatnosci");
                XElement termin = x.E("TerminPlatnosci");
                p.Termin = termin.V("Termin");

                XElement ra = x.E("RachunekBankowy");
                if (ra != null)
                {
                    p.Rachunek = new KsefBankAccount
                    {
                        NrRB = ra.V("NrRB"),
                        Swift = ra.V("SWIFT"),
                        NazwaBanku = ra.V("NazwaBanku"),
                        Opis = ra.V("OpisRachunku")
                    };
                }
                return p;
            }
        }

        /// <summary>
        /// Bank account fields printed under the payment block; each one is hidden by Row when
        /// blank.
        /// </summary>
        private class KsefBankAccount
        {
            public string NrRB;
            public string Swift;
            public string NazwaBanku;
            public string Opis;
        }
    }
}

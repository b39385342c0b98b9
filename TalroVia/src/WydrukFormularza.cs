/*
 * Prints a form from the XML kept in one record. CreatePrint loads the row of _JPK_REGISTER
 * matching Id, takes the text of its XML column, and calls the overridable Wydruk between
 * BeginDocument and EndDocument. A subclass's Wydruk builds the page from the protected helpers in
 * nested pairs. A section opens, rows open inside it, and fields are added to the current row.
 * Each row closes into the section, or into the document when no section is open, and the section
 * closes into a gray bordered cell. Field values come from the database row (names prefixed with
 * '!') or from the XML, where Petla and Wezel narrow lookups to a fragment.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace TalroVia
{
    public class WydrukFormularza : PrintModule
    {
        /// <summary>
        /// Section table now being filled; it is null outside PoczatekSekcji/KoniecSekcji, and that
        /// decides where KoniecWiersza puts a finished row.
        /// </summary>
        PrintTable sekcja;
        /// <summary>
        /// Row receiving fields; every DodajPole-based helper and DodajWypelnienie must run after
        /// PoczatekWiersza.
        /// </summary>
        PrintRow wiersz;
        PrintTable wyjasnienia;
        /// <summary>
        /// dane and xml are set only in CreatePrint, so helpers that read them work only while
        /// Wydruk runs.
        /// </summary>
        DataRow dane;
        string xml;
        string poleXML;
        /// <summary>
        /// When non-empty, DaneXML and AtrybutXML search only this text; wskaznik is the offset in
        /// xml where the next Petla search starts.
        /// </summary>
        string fragmentXML;
        int wskaznik;

        public WydrukFormularza(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows) 
        {
            fragmentXML = "";
            wskaznik = 0;
            // The default column name can be changed by a subclass constructor through PoleXML,
            // since CreatePrint reads it later.
            PoleXML("XML");
        }

        protected void PoleXML(string poleXML)
        {
            this.poleXML = poleXML;
        }

        protected void Naglowek(string kodFormularza, string tytul)
        {
            var naglowek = new PrintRow(PrintManager.Printer);
            // The widths 20 and 80 add up to the 100 that full-width text uses elsewhere, so code
            // and title share one line.
            naglowek.Add(PrintFunctions.Text(kodFormularza, 20, 0, StringAlignment.Center, true, FontStyle.Bold, 15), 0);
            naglowek.Add(PrintFunctions.Text(tytul, 80, 0, StringAlignment.Center, true, FontStyle.Bold, 12), 0);
            Przestrzen();
            PrintManager.Add(naglowek);
            Przestrzen();
        }

        protected void PoczatekWyjasnien()
        {
            wyjasnienia = new PrintTable(PrintManager.Printer, 0);
        }

        protected void DodajWyjasnienia(string left, string right)
        {
            // Each call adds one two-column row; it must come between PoczatekWyjasnien and
            // KoniecWyjasnien.
            wyjasnienia.NewRow();
            wyjasnienia.Add(PrintFunctions.Text(left, 10, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            wyjasnienia.Add(PrintFunctions.Text(right, 90, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
        }

        protected void KoniecWyjasnien()
        {
            wyjasnienia.Close();
            PrintManager.Add(new PrintCell(PrintManager.Printer, wyjasnienia, Color.LightGray, 1F, PrintCellBorders.All));
            Przestrzen();
        }

        protected void Przestrzen()
        {
            var p = new PrintObject(PrintManager.Printer, 0, 0.5F);
            PrintManager.Add(p);
        }

        protected void AddFootnotesTitle(string text)
        {
            PrintManager.Add(PrintFunctions.Text(text, 100F, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 11));
        }

        protected void AddFootnote(string text)
        {
            PrintManager.Add(PrintFunctions.Text(text + "\r\n\r\n", 100F, 0.3F, StringAlignment.Near, true, FontStyle.Regular, 8));
        }

        protected void PoczatekWiersza()
        {
            wiersz = new PrintRow(PrintManager.Printer);
        }
                              
        protected void KoniecWiersza()
        {
            wiersz.Close();
            // With a section open, the row becomes a new row of that section; otherwise it goes
            // straight into the document.
            if (sekcja != null)
            {
                sekcja.NewRow();
                sekcja.Add(wiersz); 
            } 
            else 
                PrintManager.Add(wiersz);
        }

        /// <summary>
        /// Steps through repeated elements for a while loop. For xml
        /// "&lt;a&gt;&lt;p&gt;1&lt;/p&gt;&lt;p&gt;2&lt;/p&gt;&lt;/a&gt;" and wezel "p", the first
        /// call finds "&lt;p&gt;" at 3, so beg is 6 and end is 7; the fragment is "1" and wskaznik
        /// becomes 11, just past "&lt;/p&gt;". The second call yields "2". The third finds nothing,
        /// clears the fragment and resets wskaznik to 0, so later lookups use the whole document
        /// again. Only a bare "&lt;p&gt;" without attributes matches.
        /// </summary>
        protected bool Petla(string wezel)
        {
            int beg = xml.IndexOf("<" + wezel + ">", wskaznik);
            if (beg >= 0) 
            { 
                beg += wezel.Length + 2;
                int end = xml.IndexOf("</" + wezel + ">", beg); 
                fragmentXML = xml.Substring(beg, end - beg); 
                wskaznik = end + wezel.Length + 3; 
                return true; 
            }
            else
            {
                fragmentXML = ""; 
                wskaznik = 0;
            }
            return false;
        }

        protected string DaneXML(string pole)
        {
            // An empty fragment means no Petla or Wezel scope is active, so the whole document is
            // searched.
            if (fragmentXML.Length == 0) 
                return Utils.GetXMLTag(xml, pole, true); 
            else 
                return Utils.GetXMLTag(fragmentXML, pole, true); 
        }

        /// <summary>
        /// Limits DaneXML to the first element named wezel, whatever its attributes and prefix, as
        /// Petla does for repeated elements; an empty name searches the whole document again.
        /// </summary>
        protected void Wezel(string wezel)
        {
            fragmentXML = wezel.Length == 0 ? "" : Utils.GetXMLTag(xml, wezel, true);
        }

        protected string AtrybutXML(string pole, string atrybut)
        {
            if (fragmentXML.Length == 0) 
                return Utils.GetXMLAttribute(xml, pole, atrybut); 
            else
                return Utils.GetXMLAttribute(fragmentXML, pole, atrybut);
        }

        /// <summary>
        /// Builds a boxed cell with the title in size 7 above the value. The background follows
        /// typ: white for editable, gray for read-only, light gray for description. Any other typ
        /// keeps default(Color).
        /// </summary>
        void DodajPole(string tytul, string wartosc, float szerokosc, WydrukFormularzaTypPola typ, StringAlignment wyrownanie, FontStyle styl)
        {
            Color t = default;
            switch (typ)
            {
                case WydrukFormularzaTypPola.Edycja:
                    t = Color.White;
                    break;
                case WydrukFormularzaTypPola.TylkoDoOdczytu:
                    t = Color.Gray;
                    break; 
                case WydrukFormularzaTypPola.Opis: 
                    t = Color.LightGray;
                    break;
            }
            var cell = new PrintTable(PrintManager.Printer, 0);
            cell.NewRow();
            cell.Add(PrintFunctions.Text(tytul, szerokosc, 0.1F, StringAlignment.Near, true, styl, 7));
            cell.NewRow();
            // A description with an empty value keeps only the title line. Edited and read-only
            // values get size 11 and the taller 0.25 height.
            if (typ == WydrukFormularzaTypPola.Opis && wartosc.Length > 0)
                cell.Add(PrintFunctions.Text(wartosc, szerokosc, 0.1F, wyrownanie, true, styl, 7));
            else if (typ == WydrukFormularzaTypPola.Edycja || typ == WydrukFormularzaTypPola.TylkoDoOdczytu)
                cell.Add(PrintFunctions.Text(wartosc, szerokosc, 0.25F, wyrownanie, true, styl, 11));
            cell.Close();
            wiersz.Add(cell, t, 1F, PrintCellBorders.All);
        }
        
        protected void DodajWypelnienie(float szerokosc, string tekst = "")
        {
            // With no text, only a blank gap of the given width is added to the row.
            if (tekst == "")
                wiersz.Add(new PrintObject(PrintManager.Printer, szerokosc, 0), 0);
            else
                wiersz.Add(PrintFunctions.Text(tekst, szerokosc, 0, StringAlignment.Near, true, FontStyle.Bold, 7), 0);
        }

        protected void DodajOpis(string opis, float szerokosc = 50)
        {
            DodajPole(opis, "", szerokosc, WydrukFormularzaTypPola.Opis, StringAlignment.Near, FontStyle.Bold);
        }

        protected void DodajOpisCienki(string opis, float szerokosc)
        {
            DodajPole(opis, "", szerokosc, WydrukFormularzaTypPola.Opis, StringAlignment.Near, FontStyle.Regular);
        }

        protected void DodajNaglowek(string opis, float szerokosc)
        { 
            DodajPole(opis, "", szerokosc, WydrukFormularzaTypPola.Opis, StringAlignment.Center, FontStyle.Bold);
        }

        protected void DodajTekst(string tytul, string pole, float szerokosc = 22)
        {
            // A leading '!' reads a database column instead of XML: "!NIP" reads dane["NIP"]. Any
            // other name, including null or empty, goes to DaneXML.
            if (pole != null && pole.Length > 0 && pole[0] == '!') 
                DodajPole(tytul, dane[pole.Substring(1)].ToString(), szerokosc, WydrukFormularzaTypPola.Edycja, StringAlignment.Near, FontStyle.Bold);
            else
                DodajPole(tytul, DaneXML(pole), szerokosc, WydrukFormularzaTypPola.Edycja, StringAlignment.Near, FontStyle.Bold);
        }

        protected void DodajStalyTekst(string tytul, string tekst, float szerokosc)
        {
            DodajPole(tytul, tekst, szerokosc, WydrukFormularzaTypPola.Edycja, StringAlignment.Near, FontStyle.Bold);
        }

        protected void DodajTylkoOdczyt(string tytul, string pole, float szerokosc)
        {
            if (pole != null && pole.Length > 0 && pole[0] == '!') 
                DodajPole(tytul, dane[pole.Substring(1)].ToString(), szerokosc, WydrukFormularzaTypPola.TylkoDoOdczytu, StringAlignment.Near, FontStyle.Bold); 
            else 
                DodajPole(tytul, DaneXML(pole), szerokosc, WydrukFormularzaTypPola.TylkoDoOdczytu, StringAlignment.Near, FontStyle.Bold);
        }

        protected void DodajKwota(string tytul, string pole, float szerokosc = 22)
        {
            // Far alignment right-aligns amounts; unlike DodajTekst there is no '!' form, so the
            // value always comes from the XML.
            DodajPole(tytul, DaneXML(pole), szerokosc, WydrukFormularzaTypPola.Edycja, StringAlignment.Far, FontStyle.Bold);
        }
        
        protected void PoczatekSekcji(string tytul = "", string podtytul = "", string wyjasnienia = "")
        {
            sekcja = new PrintTable(PrintManager.Printer, 0);
            // Title and subtitle rows are added only when non-empty, so PoczatekSekcji() opens an
            // untitled section.
            if (tytul.Length > 0)
            {
                sekcja.NewRow();
                sekcja.Add(PrintFunctions.Text(tytul, 100, 0.25F, StringAlignment.Near, true, FontStyle.Bold, 11));
            }
            if (podtytul.Length > 0)
            {
                sekcja.NewRow();
                sekcja.Add(PrintFunctions.Text(podtytul, 100, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 10));
            }
        }

        protected void UtworzPodsekcje(string podtytul)
        {
            // Closes the open section into its own box and starts a new one headed by podtytul, so
            // a section must already be open.
            sekcja.Close();
            PrintManager.Add(new PrintCell(PrintManager.Printer, sekcja, Color.LightGray, 1F, PrintCellBorders.All));
            sekcja = new PrintTable(PrintManager.Printer, 0);
            sekcja.NewRow();
            sekcja.Add(PrintFunctions.Text(podtytul, 100, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 10));
        }

        protected void KoniecSekcji(bool przestrzen = true)
        {
            sekcja.Close();
            PrintManager.Add(new PrintCell(PrintManager.Printer, sekcja, Color.LightGray, 1F, PrintCellBorders.All));
            if (przestrzen) 
                Przestrzen();
            // Clearing the section makes later rows go straight into the document.
            sekcja = null;
        }

        protected void DodajObjasnienia(string tekst = "")
        { 
            // An empty text prints the centered bold heading; any other text prints as size 7 body
            // text.
            if (tekst != "") 
                PrintManager.Add(PrintFunctions.Text(tekst, 100, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 7)); 
            else 
                PrintManager.Add(PrintFunctions.Text("Objaśnienia", 100, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8));
        }

        protected void DodajPouczenia(string tekst = "")
        {
            // Same layout as DodajObjasnienia: an empty text gives the heading, other text the
            // body.
            if (tekst != "") 
                PrintManager.Add(PrintFunctions.Text(tekst, 100, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 7)); 
            else 
                PrintManager.Add(PrintFunctions.Text("Połuczenie", 100, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8));
        }

        protected virtual void Wydruk()
        {
        }

        public override void CreatePrint()
        {
            // Id comes from the base module; the row's poleXML column supplies the XML that all
            // lookups use.
            dane = DataBase.TopSelect("*", "_JPK_REGISTER", DataFunctions.WhereIdentity("_JPK_REGISTER", Id), "", "");
            xml = dane[poleXML].ToString();
            PrintManager.BeginDocument();
                Wydruk();
            PrintManager.EndDocument();
        }

        protected void DrukujXML()
        {
            // Splitting on '\n' keeps the XML's own line breaks, and each line prints in
            // monospaced type.
            foreach (string x in XML.Split('\n'))
                PrintManager.Add(new PrintText(PrintManager.Printer, x, 0, 0, StringAlignment.Near, true, "Courier New", FontStyle.Regular, 8));
        }

        /// <summary>
        /// Both are null until CreatePrint has run.
        /// </summary>
        public DataRow Dane => dane;
        public string XML => xml;
    }
}

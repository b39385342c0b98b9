using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Xml;

namespace TalroVia
{
    /// <summary>
    /// Prints the official receipt (UPO) of each selected e-document: the register data, then
    /// every filled element of the receipt as a caption and a value.
    /// </summary>
    public class WydrukUPO : PrintModule
    {
        private DataTable rejestry;

        public WydrukUPO(PrintManager printManager, Collection<DataRow> dataRows)
            : base(printManager, dataRows)
        {
            Title = "Urzędowe poświadczenie odbioru";
            // Rows are read again so the receipt text is there even when the grid did not load it.
            // Only documents that already have a receipt are printed.
            rejestry = DataRows.Count > 0 ? DataBase.Select("*", "_JPK_REGISTER", DataFunctions.In("ID__JPK_REGISTER", DataRows) + " AND NOT UPO IS NULL AND UPO <> ''", "DATE_CREATE", "", 0, 0) : new DataTable();
            if (rejestry.Rows.Count == 0)
            {
                if (DataRows.Count <= 1)
                    Abort("Dla tego dokumentu nie otrzymano jeszcze urzędowego poświadczenia odbioru (UPO). Odśwież statusy i spróbuj ponownie.");
                else
                    Abort("Dla żadnego z zaznaczonych dokumentów nie otrzymano jeszcze urzędowego poświadczenia odbioru (UPO).");
            }
        }

        protected override void LoadData()
        {
            FileNamePattern = "UPO %NUMER%";
        }

        public override void CreatePrint()
        {
            for (int i = 0; i < rejestry.Rows.Count; i++)
            {
                DataRow rejestr = rejestry.Rows[i];
                if (i > 0)
                    NextDocument();
                BeginDocument();
                PrintManager.Add(PrintFunctions.Text(Title, 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
                PrintManager.Add(PrintFunctions.Space());

                PrintTable dokument = PrintFunctions.Table();
                Wiersz(dokument, "Dokument", KodFormularza.NazwaFormularza(Utils.ToInt(rejestr["FORM_CODE"])) + " za " + rejestr["PERIOD"].ToString());
                Wiersz(dokument, "Numer referencyjny", rejestr["REFERENCE_NUMBER"].ToString());
                Wiersz(dokument, "Data wysyłki", Utils.ToDateTimeString(rejestr["DATE_SEND"]));
                Wiersz(dokument, "Data doręczenia", Utils.ToDateTimeString(rejestr["DATE_DELIVERY"]));
                dokument.Close();
                PrintManager.Add(dokument);
                PrintManager.Add(PrintFunctions.Space());

                PrintTable upo = PrintFunctions.Table();
                string tekst = rejestr["UPO"].ToString();
                try
                {
                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(tekst);
                    DodajElementy(upo, xml.DocumentElement);
                }
                catch (XmlException)
                {
                    // A receipt that is not XML is printed as it came.
                    Wiersz(upo, "UPO", tekst);
                }
                upo.Close();
                PrintManager.Add(upo);
                // Each receipt's file is named after its own reference number.
                string numer = rejestr["REFERENCE_NUMBER"].ToString();
                PrintManager.EndDocument(delegate (out string fileName)
                {
                    fileName = PrintManager.FileNamePattern.Replace("%NUMER%", Utils.FilterFileName(numer));
                });
            }
        }

        /// <summary>
        /// Walks the receipt in document order and prints each element that holds text.
        /// </summary>
        private void DodajElementy(PrintTable tabela, XmlElement element)
        {
            bool tylkoTekst = true;
            foreach (XmlNode wezel in element.ChildNodes)
            {
                if (wezel is XmlElement podrzedny)
                {
                    tylkoTekst = false;
                    DodajElementy(tabela, podrzedny);
                }
            }
            if (tylkoTekst && element.InnerText.Trim() != "")
                Wiersz(tabela, Podpis(element.LocalName), element.InnerText.Trim());
        }

        private void Wiersz(PrintTable tabela, string podpis, string wartosc)
        {
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text(podpis, 35, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintFunctions.Borders, PrintFunctions.Fill);
            tabela.Add(PrintFunctions.Text(wartosc, 65, 0.5f, StringAlignment.Near, true, FontStyle.Bold, 8), PrintFunctions.Borders);
        }

        /// <summary>
        /// Turns an element name into a caption: "NumerReferencyjny" gives "Numer referencyjny".
        /// </summary>
        public static string Podpis(string nazwa)
        {
            StringBuilder podpis = new StringBuilder();
            for (int i = 0; i < nazwa.Length; i++)
            {
                if (i > 0 && char.IsUpper(nazwa[i]) && !char.IsUpper(nazwa[i - 1]))
                {
                    podpis.Append(' ');
                    podpis.Append(char.ToLower(nazwa[i]));
                }
                else
                    podpis.Append(nazwa[i]);
            }
            return podpis.ToString();
        }
    }
}

/*
 * Shows KSeF invoice headers from the KSEF_NAGLOWEK table in a read-only grid, newest issue date
 * first, with gross sums for sales and for purchases. The constructor sets up columns, options and
 * sums, and registers a KSeFManager.ZmianaStanu delegate. While KSeF processing runs, that
 * delegate updates the information panel; once processing stops, it resynchronizes the grid.
 * 'Pobierz dokumenty' asks KSeFManager to download invoices. 'Wizualizacja' fetches the selected
 * invoice by its KSeF number and turns it into HTML with an XSLT stylesheet for the built-in
 * browser. OpenGrid refreshes the panel each time the grid opens.
 */
namespace TalroVia
{
  using Galnevex.Library;
  using System;
  using System.Xml;
  using System.Xml.Xsl;
  using System.Xml.XPath;

  public class BrowserKSeFDokumenty : Browser
  {
    public BrowserKSeFDokumenty() :
      base()
    {
      TableName = "KSEF_NAGLOWEK";
      Title = "KSeF";
      ImageFileName = "ksef.png";
      SortColumn = "DATA_WYSTAWIENIA";
      SortDescending = true;

      AddColumn("NUMER_KSEF");
      AddColumn("Typ dokumentu", "TYP", new TypDokumentuKSeF(), true);
      AddColumn("Data", "DATA_WYSTAWIENIA", GridColumnType.Date, true);
      AddColumn("Rodzaj faktury", "RODZAJ", GridColumnType.Integer, true);
      AddColumn("Numer", "NUMER", GridColumnType.Integer, true);
      AddColumn("Numer KSeF", "NUMER_KSEF", GridColumnType.Integer, true);
      AddColumn("NIP", "KONTRAHENT_NIP", GridColumnType.Integer, true);
      AddColumn("Nazwa kontrahenta", "KONTRAHENT_NAZWA", GridColumnType.String, true);
      AddColumn("Cena netto", "WARTOSC_NETTO", GridColumnType.Numeric, true);
      AddColumn("Cena VAT", "WARTOSC_VAT", GridColumnType.Numeric, true);
      AddColumn("Cena brutto", "WARTOSC_BRUTTO", GridColumnType.Numeric, true);
      AddColumn("Waluta", "WALUTA_IDENTYFIKATOR", GridColumnType.Integer, true);


      AddOption(
        OdswiezClick,
        "Pobierz dokumenty",
        "refresh.png",
        "Pobierz dokumenty z KSeF...",
        "R,Control");

      AddOption(
        WizualizacjaClick,
        "Wizualizacja",
        "dokumenty.png",
        "Wizualizuj dokument...",
        "D,Control");

      SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "KSEF_NAGLOWEK");

      SetDefaultVisible("TYP, DATA, NUMER, KONTRAHENT_NAZWA, WARTOSC_BRUTTO, WALUTA");
      // Both sums read WARTOSC_BRUTTO and differ only in their TYP filter, so a document of any
      // other type counts in neither.
      AddSum("Suma sprzedaży brutto", "WARTOSC_BRUTTO", "zł",
        DataFunctions.WhereEquals("TYP", TypDokumentuKSeF.Sprzedaz));
      AddSum("Suma zakupów brutto", "WARTOSC_BRUTTO", "zł",
        DataFunctions.WhereEquals("TYP", TypDokumentuKSeF.Zakup));

      // Rows come only from KSeF downloads, so insert, delete, update and paste are switched off;
      // only printing stays available.
      IsInsert = false;
      IsDelete = false;
      IsUpdate = false;
      IsPaste = false;
      IsPrint = true;
      SetDefaultSize(800, 600);

      //Stary sposób inicjacji, wymagana synchronizacja przy otwarciu przeglądarki, poleniwsza metoda
      KSeFManager.ZmianaStanu =
        new EventDelegate(() =>
        {
          // The delegate is assigned with =, not added, so it replaces whatever KSeFManager held
          // before. Only status text and icon change while processing runs; the grid is reloaded
          // once it ends.
          if (KSeFManager.Przetwarzanie)
            SetInformation(KSeFManager.Oznaczenie,
              KSeFManager.Status,
              KSeFManager.Ikona);
          else
            SynchronizeOpen();
        });
    }
    
    private void WizualizacjaClick(object sender, EventArgs e)
    {
      //Pobieramy właściwy dokument z KSeF
      XPathDocument FA2 = new XPathDocument(Utils.ToStream(
        KSeFManager.PobierzFakture(RowValueAsString("NUMER_KSEF"))));

      //Przygotowujemy wynikowy strumień
      System.IO.Stream stream = new System.IO.MemoryStream();

      //Arkusz wizualizacyjny Ministra
      XslCompiledTransform xslTransform = new XslCompiledTransform();
      // XsltSettings(true, false) enables the XSLT document() function and disables embedded
      // scripts. The XmlUrlResolver lets the stylesheet and its imports load over the network.
      xslTransform.Load("https://crd.gov.pl/wzor/2023/06/29/12648/styl.xsl",
        new XsltSettings(true, false), new XmlUrlResolver());
      XsltArgumentList parameters = new XsltArgumentList();

      //Wizualizujemy faktury 
      xslTransform.Transform(FA2, parameters, stream);
      // Transform leaves the position at the end of the output, so the stream is rewound;
      // otherwise StreamToString would read nothing.
      stream.Position = 0;

      //Wyświetlamy dokument
      Controller.WebBrowser(Utils.StreamToString(stream));
    }

    private void OdswiezClick(object sender, EventArgs e)
    {
      KSeFManager.PobierzFaktury();
    }

    public override void OpenGrid()
    {
      base.OpenGrid();

      // When KSeF is unavailable the panel is left as it is. Statuses are refreshed only for a
      // logged-in session, so a later manual synchronization starts from current data.
      if (KSeFManager.Dostepny)
      {
        //Stara metoda ustawienia informacji i synchronizacji ręcznej...
        //Musi być ustawiona informacja po wybraniu
        SetInformation(KSeFManager.Oznaczenie,
          KSeFManager.Status,
          KSeFManager.Ikona);

        //Lekkie leniwe opcje w przypadku zalogowania, by mieć na bieżąco
        //dane o stanach w razie wyboru opcji manualnej synchronizacji
        if (KSeFManager.Zalogowany)
          KSeFManager.OdswiezStatusy();

      }
    }
  }
}

/*
 * Lists POTRACENIE rows whose WARTOSC is not zero, showing the fund name and value in złoty, with
 * deleting and pasting switched off.
 */
using Galnevex.Library;

namespace TalroVia.Faktura {

public class BrowserFPPRS : Browser {

  public BrowserFPPRS() {

    TableName = "POTRACENIE";
    Title = "Fundusze promocji produktów rolno-spożywczych"; 
    ImageFileName = "dokumenty.png";  

    SetWhere(10, "WARTOSC <> 0");

    AddColumn("Nazwa funduszu", "NAZWA", GridColumnType.String);
    AddColumn("Wartość [zł]"  , "WARTOSC", GridColumnType.Decimal);

    IsDelete = false;
    IsPaste = false;
  }
}
}

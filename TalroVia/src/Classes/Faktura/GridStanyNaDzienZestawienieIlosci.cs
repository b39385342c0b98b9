/*
 * Shows a read-only, printable summary of the STAN_NA_DZIEN quantities in KARTOTEKA, summed per
 * unit of measure. Odswiez runs the grouped query and turns each result row into a POZYCJA_JM
 * element inside ZESTAWIENIE_JM, matching TableName. It then loads that XML into the grid through
 * Stream and Open.
 */
using System.Data;
using Galnevex.Library;

namespace TalroVia.Classes.Faktura
{
    public class GridStanyNaDzienZestawienieIlosci : Grid
    {
        public GridStanyNaDzienZestawienieIlosci()
        {
            TableName = "POZYCJA_JM";
            Title = "Zestawienie ilości wg JM";
            ImageFileName = "jm.png";
            SortLocked = true;
            AddColumn("JM", "JM", GridColumnType.String);
            // The column type is PrecyzjaJM plus 7, so the precision setting picks the grid column
            // type. Its default here is 2, the same as in Odswiez.
            AddColumn("Ilość", "ILOSC", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaJM", 2) + 7));
            IsInsert = false;
            IsDelete = false;
            IsUpdate = false;
            IsPaste = false;
            IsPrint = true;
        }

        public void Odswiez()
        {
            // The LEFT OUTER JOIN keeps KARTOTEKA rows whose ID_JM has no match in JM, and they
            // are summed together under a null JM.
            DataTable data = DataBase.Select("J.IDENTYFIKATOR AS JM, SUM(K.STAN_NA_DZIEN) AS ILOSC", "KARTOTEKA K LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM", "", "J.IDENTYFIKATOR", "J.IDENTYFIKATOR");
            int precyzja = Settings.ReadInt("Ogolne", "PrecyzjaJM", 2);
            XMLBuilder builder = new XMLBuilder();
            builder.Open("ZESTAWIENIE_JM");
            foreach (DataRow row in data.Rows)
            {
                builder.Open("POZYCJA_JM");
                builder.Add("JM", row["JM"]);
                // The quantity text uses the same precision setting that chose the column type in
                // the constructor.
                builder.Add2("ILOSC", Utils.ToCurrencyString(row["ILOSC"], precyzja));
                builder.Close2("POZYCJA_JM");
            }
            builder.Close2("ZESTAWIENIE_JM");
            Stream = builder.ToStream();
            Open();
        }
    }
}

/*
 * Configures the grid of ZUS contribution rows, newest first by DATA_OD, edited through
 * EditorSkladkaZUS. Unlike the other grids here, its columns are added in the Create override
 * rather than in the constructor.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserSkladkiZUS : Browser
    {
        public BrowserSkladkiZUS()
        {
            Title = "Składki ZUS";
            TableName = "ZUS";
            // DATA_OD has no column of its own; EditorSkladkaZUS.SaveData fills it with the first
            // day of the row's month.
            SortColumn = "DATA_OD";
            SortDescending = true;
            ImageFileName = "zus.png";
            Editor = typeof(EditorSkladkaZUS);
        }

        protected override void Create()
        {
            AddColumn("Rok", "ROK", GridColumnType.Integer);
            AddColumn("Miesiąc", "MIESIAC", new Months());
            AddColumn("Podstawa wymiaru składki [zł]", "ZDROWOTNE_PODSTAWA", GridColumnType.Decimal);
            AddColumn("Kwota składki zdrowotnej [zł]", "ZDROWOTNE", GridColumnType.Decimal);
            AddColumn("Podstawa wymiaru składek [zł]", "PODSTAWA", GridColumnType.Decimal);
            AddColumn("Kwota składek społecznych [zł]", "SPOLECZNE", GridColumnType.Decimal);
            AddColumn("Kwota składki na fundusz pracy [zł]", "FUNDUSZ", GridColumnType.Decimal);
            // RAZEM_ZUS is not entered on the form; EditorSkladkaZUS.SaveData stores the sum of
            // the contribution amounts there.
            AddColumn("Razem ZUS [zł]", "RAZEM_ZUS", GridColumnType.Decimal);
            AddColumn("Opłacono", "ZAPLACONE", GridColumnType.Boolean);
            AddColumn("Data opłacenia", "DATA", GridColumnType.Date);
            SetDefaultVisible("ROK, MIESIAC, ZDROWOTNE, SPOLECZNE, FUNDUSZ, RAZEM_ZUS, ZAPLACONE, DATA");
            // The columns and the default-visible list are set up before the base Create runs.
            base.Create();
        }
    }
}

/*
 * Applies a percentage price change to every row selected in the owner list. The user picks raise
 * or cut, one price level or all four, and a percent. SaveData turns these into one multiplier and
 * writes each selected KARTOTEKA row directly through DataBase. The raise/cut choice and the price
 * level are stored in settings and reused next time. The percent is not stored.
 */
using Galnevex.Library;
using System.Data;

namespace TalroVia.Faktura
{
    public class EditorKartotekaPrzecena : Editor
    {
        public EditorKartotekaPrzecena() : base()
        {
            TableName = "KARTOTEKA";
            DescriptionColumnName = "IDENTYFIKATOR";
            ImageFileName = "przecena.png";

        }

        public override void Create()
        {
            // Extends the price-level choices with 5, "Wszystkie", which SaveData treats as all
            // four levels.
            RodzajeCen ceny = new RodzajeCen();
            ceny.Add(new DataFieldListItem(5, "Wszystkie"));

            // Restores the previous choices before the fields are added, so the form opens with
            // them.
            this["RODZAJ"].Value = Settings.ReadInt("Przecena", "Rodzaj", 0);
            this["CENA"].Value = Settings.ReadInt("Przecena", "Cena", 0);

            AddSection("Parametry przeceny");
            AddDataField("Rodzaj", "RODZAJ", new RodzajPrzeceny(), true);
            AddDataField("Cena", "CENA", ceny, true);
            AddDataField("Procent [%]", "PROCENT", EditorFieldType.Wartosc, true);
        }

        /// <summary>
        /// RODZAJ = 1 means a cut and any other value means a raise. For example, 10% gives 0.90 or
        /// 1.10.
        /// </summary>
        protected override void SaveData()
        {
            decimal mnoznik;
            if (this["RODZAJ"].AsInt == 1)
            {
                //Obniżka
                mnoznik = 1 - (this["PROCENT"].AsDecimal) / 100;
            }
            else
            {
                //Podwyżka
                mnoznik = 1 + (this["PROCENT"].AsDecimal) / 100;
            }
            // Each selected row is re-read by its ID_KARTOTEKA, updated and posted on its own. A
            // CENA value outside 1–5 changes nothing.
            foreach (DataRow dataRow in OwnerView.SelectedRows)
            {
                switch(this["CENA"].AsInt)
                {
                    case 1:
                        {
                            DataRow row = DataBase.Update("KARTOTEKA", Utils.ToLong(dataRow["ID_KARTOTEKA"]));
                            // Net and gross are each multiplied by the same factor, and VAT is
                            // taken as their difference; the VAT rate is not re-applied. Example:
                            // net 100 and gross 123 with factor 0.90 give 90, 110.70 and VAT
                            // 20.70.
                            row["CENA1"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA1"]) * mnoznik);
                            row["CENA_BRUTTO1"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA_BRUTTO1"]) * mnoznik);
                            row["WARTOSC_VAT1"] = Utils.ToDecimal(row["CENA_BRUTTO1"]) - Utils.ToDecimal(row["CENA1"]);
                            DataBase.Post(row);
                            break;
                        }
                    case 2:
                        {
                            DataRow row = DataBase.Update("KARTOTEKA", Utils.ToLong(dataRow["ID_KARTOTEKA"]));
                            row["CENA2"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA2"]) * mnoznik);
                            row["CENA_BRUTTO2"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA_BRUTTO2"]) * mnoznik);
                            row["WARTOSC_VAT2"] = Utils.ToDecimal(row["CENA_BRUTTO2"]) - Utils.ToDecimal(row["CENA2"]);
                            DataBase.Post(row);
                            break;
                        }
                    case 3:
                        {
                            DataRow row = DataBase.Update("KARTOTEKA", Utils.ToLong(dataRow["ID_KARTOTEKA"]));
                            row["CENA3"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA3"]) * mnoznik);
                            row["CENA_BRUTTO3"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA_BRUTTO3"]) * mnoznik);
                            row["WARTOSC_VAT3"] = Utils.ToDecimal(row["CENA_BRUTTO3"]) - Utils.ToDecimal(row["CENA3"]);
                            DataBase.Post(row);
                            break;
                        }
                    case 4:
                        {
                            DataRow row = DataBase.Update("KARTOTEKA", Utils.ToLong(dataRow["ID_KARTOTEKA"]));
                            row["CENA4"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA4"]) * mnoznik);
                            row["CENA_BRUTTO4"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA_BRUTTO4"]) * mnoznik);
                            row["WARTOSC_VAT4"] = Utils.ToDecimal(row["CENA_BRUTTO4"]) - Utils.ToDecimal(row["CENA4"]);
                            DataBase.Post(row);
                            break;
                        }
                    case 5:
                        {
                            // Applies the same scaling as the single-level cases to all four
                            // levels, and posts the row once.
                            DataRow row = DataBase.Update("KARTOTEKA", Utils.ToLong(dataRow["ID_KARTOTEKA"]));
                            row["CENA1"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA1"]) * mnoznik);
                            row["CENA_BRUTTO1"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA_BRUTTO1"]) * mnoznik);
                            row["WARTOSC_VAT1"] = Utils.ToDecimal(row["CENA_BRUTTO1"]) - Utils.ToDecimal(row["CENA1"]);
                            row["CENA2"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA2"]) * mnoznik);
                            row["CENA_BRUTTO2"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA_BRUTTO2"]) * mnoznik);
                            row["WARTOSC_VAT2"] = Utils.ToDecimal(row["CENA_BRUTTO2"]) - Utils.ToDecimal(row["CENA2"]);
                            row["CENA3"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA3"]) * mnoznik);
                            row["CENA_BRUTTO3"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA_BRUTTO3"]) * mnoznik);
                            row["WARTOSC_VAT3"] = Utils.ToDecimal(row["CENA_BRUTTO3"]) - Utils.ToDecimal(row["CENA3"]);
                            row["CENA4"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA4"]) * mnoznik);
                            row["CENA_BRUTTO4"] = Utils.ToDecimal(Utils.ToDecimal(row["CENA_BRUTTO4"]) * mnoznik);
                            row["WARTOSC_VAT4"] = Utils.ToDecimal(row["CENA_BRUTTO4"]) - Utils.ToDecimal(row["CENA4"]);
                            DataBase.Post(row);
                            break;
                        }
                }
            }
            // Saved after the loop, so the next Create starts with these choices.
            Settings.WriteInt("Przecena", "Rodzaj", this["RODZAJ"].AsInt);
            Settings.WriteInt("Przecena", "Cena", this["CENA"].AsInt);
        }
    }
}

/*
 * Edits the settings of one DOKUMENT row, showing only the fields that the Dokument predicates
 * allow for that document type. A static helper builds a separate one-field editor, prefilled with
 * an exemption text, so the legal basis for VAT exemption can be filled in for a given document
 * ID. It returns what Controller.Update reports.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
    public class EditorUstawieniaDokumentow : Editor
    {
        public EditorUstawieniaDokumentow()
        {
            this.TableName = "DOKUMENT";
            this.DescriptionColumnName = "NAZWA";
            this.ImageFileName = "dokumenty.png";
        }

        public override void Create()
        {
            base.Create();
            this.AddSection("Dane podstawowe");
            this.AddDataField("Nazwa dokumentu", "NAZWA", EditorFieldType.Text, true);
            this.AddDataField("Nazwa na wydruku", "NAZWA_WYDRUK", EditorFieldType.Text, true);
            // Numbering fields appear only for document types that Dokument.Numerowany reports as
            // numbered.
            if (Dokument.Numerowany(this["ID_DOKUMENT"].AsLong))
            {
                this.AddDataField("Grupa numeracji", "ID_GRUPA", "ID_GRUPA", "IDENTYFIKATOR", "GRUPA");
                this.AddDataField("Rodzaj numeracji", "NUMERACJA", new RodzajNumeracji(true));
                this.AddDataField("Schemat numeracji", "MASKA", EditorFieldType.Text);
            }
            // A custom value already stored in NUMER_DODATKOWY keeps a free-text field so it is
            // not lost. Empty, Zamówienia and Umowy values get the fixed three-item list.
            if (this["NUMER_DODATKOWY"].AsString != "" && this["NUMER_DODATKOWY"].AsString != "Zamówienia" && this["NUMER_DODATKOWY"].AsString != "Umowy")
            {
                this.AddDataField("Oznaczenie dodatkowej numeracji \"Dotyczy...\"", "NUMER_DODATKOWY", EditorFieldType.Text);
            }
            else
            {
                this.AddDataField("Dodatkowa numeracja", "NUMER_DODATKOWY", new String[] { "", "Zamówienia", "Umowy" });
            }
            if (!Dokument.TylkoCenyBrutto(this["ID_DOKUMENT"].AsLong))
            {
                this.AddDataField("Sposób wyliczania cen", "WYLICZANIE", new WyliczanieCen());
            }
            this.AddDataField("Dodatkowa informacja wymagana przepisami", "INFORMACJA", EditorFieldType.Memo);
            // The exemption basis is shown only for sales documents with a VAT listing, or for
            // margin documents.
            if ((Dokument.JestZestawienieVAT(this["ID_DOKUMENT"].AsLong) && Dokument.Sprzedaz(this["ID_DOKUMENT"].AsLong)) || Dokument.Marza(this["ID_DOKUMENT"].AsLong))
            {
                this.AddDataField("Podstawa prawna w przypadku wystąpienia zwolnienia z VAT", "ZWOLNIENIE", EditorFieldType.Memo, false, 256);
            }
            this.AddDataField("Dokument dostępny", Dokument.PoleDostepny(), EditorFieldType.YesNo);
            this.AddSection("Uwagi");
            this.AddDataField("Dodatkowe uwagi na dokumencie", "UWAGI", EditorFieldType.Memo);
        }

        public static bool UzupelnijPodstawePrawnaZwolnienia(long idDokument)
        {
            Editor editor = new Editor();
            editor.ImageFileName = "dokumenty.png";
            editor.Title = "Ustawienia dokumentów";
            editor.TableName = "DOKUMENT";
            editor.AddSection("Podstawa prawna zwolnienia z VAT");
            editor.AddDataField("Podstawa prawna zwolnienia z VAT", "ZWOLNIENIE", EditorFieldType.Memo, true, 256);
            // Prefills the text citing the exemption article. The field is required, so the user
            // must keep or replace it.
            editor["ZWOLNIENIE"].Value = "Sprzedawca zwolniony podmiotowo z podatku VAT (podatku od towarów i usług) na podstawie art. 113 ust. 1 i 9 ustawy o podatku od towarów i usług.";
            return Controller.Update(editor, idDokument);
        }
    }
}

/*
 * Dialog for choosing which kinds of bank transfers to export: salary payments, the ZUS transfer
 * and the tax transfer, each a checkbox. All three start ticked on opening, and validation refuses
 * to go on while none is ticked.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorEksportPrzelewowBankowych : Editor
    {
        public EditorEksportPrzelewowBankowych()
        {
            ImageFileName = "przelew.png";
            Title = "Eksport przelewów bankowych";
            ButtonText = "&Generuj";
        }

        public override void Open()
        {
            base.Open();

            // Set after base.Open so each opening starts with all three kinds selected.
            this["WYPLATY"].Value = true;
            this["ZUS"].Value = true;
            this["PODATKI"].Value = true;
        }

        public override void Create()
        {
            AddSection("Zakres");
            AddDataField("Wypłaty wynagrodzeń", "WYPLATY", EditorFieldType.CheckBox);
            AddDataField("Przelew do ZUS", "ZUS", EditorFieldType.CheckBox);
            AddDataField("Przelew podatku", "PODATKI", EditorFieldType.CheckBox);
        }

        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            // Fails only when every box is clear; any single ticked box passes.
            if(!this["WYPLATY"].AsBoolean && !this["ZUS"].AsBoolean && !this["PODATKI"].AsBoolean)
            {
                message = "Wybierz przynajmniej jeden rodzaj przelewów.";
                return false;
            }

            return true;
        }
    }
}

/*
 * A small form for overwriting by hand the norm hours, minutes and working-day count of one
 * OBECNOSC record. It has no SaveData override, so, unlike EditorObecnosci, nothing here
 * recomputes these values from the day rows before saving.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorZmienIloscGodzin : Editor
    {
        public EditorZmienIloscGodzin()
        {
            TableName = "OBECNOSC";
            ImageFileName = "czas.png";
            Title = "Zmień ilość godzin";
            ButtonText = "&Zapisz";
        }

        public override void Create()
        {
            AddSection("Dane podstawowe");
            AddDataField("Normatywna liczba godzin czasu pracy", "ILOSC_NORMATYWNA_G", EditorFieldType.Integer, true, 0, "", null);
            AddDataField("Normatywna liczba minut czasu pracy", "ILOSC_NORMATYWNA_M", EditorFieldType.Integer, true, 0, "", null);
            AddDataField("Normatywna liczba dni czasu pracy", "NORMATYWNA_ILOSC_DNI", EditorFieldType.Integer, true, 0, "", null);
        }
    }
}

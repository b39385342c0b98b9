/*
 * A dialog that writes one absence or presence type onto every existing day in a chosen date range
 * for the record's contract; the range defaults to the record's whole month. SaveData checks the
 * dates and closed months, asks for confirmation, then hands the work to OperacjeObecnosci. The
 * days are written first, and only then come the leave-limit warnings and the conversion of sick
 * days past the employer-paid limit, so both of those see the newly written days. The delegation
 * amount field is enabled only for RodzajNieobecnosci.DelegacjaKrajowa and can be filled from the
 * travel cost calculator.
 */
using Galnevex.Library;
using System;

namespace TalroVia.KadryPlace
{
	public class EditorWpiszNieobecnosci : Editor
	{
		public EditorWpiszNieobecnosci()
		{
			TableName = "OBECNOSC";
			ImageFileName = "obecnosci.png";
            Title = "Wpisz nieobecności";
			ButtonText = "&Wpisz";
		}

		public override void Create()
		{
            AddSection("Nieobecność");
            int rok = this["ROK"].AsInt;
            int miesiac = this["MIESIAC"].AsInt;
            // Type 30 is excluded from the choice list, and the list is ordered by PRIORYTET.
            AddDataField("Rodzaj", "#ID_NIEOBECNOSC", "ID_NIEOBECNOSC", "NAZWA", "NIEOBECNOSC", string.Format("ID_NIEOBECNOSC <> {0}", 30), "PRIORYTET", true, null, "", false);
            AddDataField("Od dnia", "#DATA_OD", EditorFieldType.Date, true, 0, "", new DateTime(rok, miesiac, 1));
            // DaysInMonth makes the default end date the month's real last day, anywhere from the
            // 28th to the 31st.
            AddDataField("Do dnia", "#DATA_DO", EditorFieldType.Date, true, 0, "", new DateTime(rok, miesiac, DateTime.DaysInMonth(rok, miesiac)));
            AddDataField("Zwrot kosztów delegacji [zł]", "#ZWROT_DELEGACJI", EditorFieldType.Decimal, false, 0, "", 45m);
            AddButton("Kalkulator podróży", "czas.png", KalkulatorPodrozyClick);
		}

		public override void Update(long identity)
		{
			base.Update(identity);
            // The form starts with type 2 selected; set once the fields are built, as Create
            // still writes to the record's values.
            this["#ID_NIEOBECNOSC"].Value = 2;
            // Sets the delegation field's enabled state to match the starting type.
            UstawDostepnoscDelegacji();
		}

		protected override void ValueChanged(EditorField editorField)
		{
            if (editorField.ColumnName == "#ID_NIEOBECNOSC")
            {
                UstawDostepnoscDelegacji();
            }
		}

		protected override void SaveData()
		{
			DateTime dataOd = this["#DATA_OD"].AsDateTime.Date;
			DateTime dataDo = this["#DATA_DO"].AsDateTime.Date;
            // Each check returns before anything is written. The closed-month check covers every
            // month from the start date's month to the end date's month.
            if (dataDo < dataOd)
            {
                Controller.Warning("Data końcowa nie może być wcześniejsza od daty początkowej.");
                return;
            }
            if (!OperacjeObecnosci.OkresOtwarty(dataOd, dataDo, out string komunikatMiesiaca))
            {
                Controller.Warning(komunikatMiesiaca);
                return;
            }
			int idNieobecnosc = this["#ID_NIEOBECNOSC"].AsInt;
			string nazwaNieobecnosci = DataBase.SimpleSelect("NAZWA", "NIEOBECNOSC", string.Format("ID_NIEOBECNOSC = {0}", idNieobecnosc), "", "")?.ToString() ?? "";
            // Absence types and presence types get different confirmation texts; answering No
            // cancels the whole save.
            if (!RodzajNieobecnosci.Obecnosc(idNieobecnosc))
            {
                if (!Controller.QuestionYesNo("Czy na pewno ustawić nieobecność z powodu \"" + nazwaNieobecnosci + "\" w dniach od " + Utils.ToDateString(dataOd) + " do " + Utils.ToDateString(dataDo) + "?"))
                {
                    return;
                }
            }
            else if (!Controller.QuestionYesNo("Czy na pewno ustawić obecność w dniach od " + Utils.ToDateString(dataOd) + " do " + Utils.ToDateString(dataDo) + "?"))
            {
                return;
            }
            long idUmowa = this["ID_UMOWA"].AsLong;
            int zmienione = OperacjeObecnosci.WpiszNieobecnosci(Id, dataOd, dataDo, idNieobecnosc, this["#ZWROT_DELEGACJI"].AsDecimal);
			string komunikat = OperacjeObecnosci.KomunikatLimitowNieobecnosci(idUmowa, dataOd, dataDo, idNieobecnosc);
            if (!string.IsNullOrEmpty(komunikat))
            {
                Controller.Warning(komunikat);
            }
            // This runs after the days are written, so the newly entered sick days take part in
            // the yearly count.
            int zamienione = OperacjeObecnosci.ZamienChorobowePoLimicie(idUmowa, dataOd, dataDo, idNieobecnosc);
            if (zamienione > 0)
            {
                Controller.Warning(string.Format("Przekroczono limit dni chorobowego płatnego przez pracodawcę. {0} dni zostało oznaczonych jako płatne z ZUS.", zamienione));
            }
            Controller.Information(string.Format("Nieobecności zostały wpisane. Zmieniono {0} dni.", zmienione));
        }

        private void KalkulatorPodrozyClick(object sender, EventArgs e)
        {
            EditorKalkulatorPodrozy editor = new EditorKalkulatorPodrozy(this["#ZWROT_DELEGACJI"].AsDecimal);
            if (Controller.Open(editor))
            {
                // The amount is copied back only when Controller.Open returns true.
                this["#ZWROT_DELEGACJI"].Value = editor["KOSZT"].AsDecimal;
            }
        }

        private void UstawDostepnoscDelegacji()
        {
            this["#ZWROT_DELEGACJI"].Enabled = this["#ID_NIEOBECNOSC"].AsInt == RodzajNieobecnosci.DelegacjaKrajowa;
        }
    }
}

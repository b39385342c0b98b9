/*
 * Edits one day of attendance and writes the entered values to every day selected in the owning
 * BrowserEwidencjaCzasuPracy. Update turns each stored hours/minutes column pair into a
 * time-of-day value so time pickers can show it, and SaveData splits those values back into the
 * pairs. Choosing a day type in ValueChanged resets all times, prefills working hours from the
 * contract's schedule for presence types and sets which fields are available. Create and SaveData
 * both refuse to change days in a closed month. After saving, the browser's Przelicz recomputes
 * the parent record and the list is reloaded.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace {
    public class EditorDzien : Editor {
        public EditorDzien() {
            TableName = "OBECNOSC_DZIEN";
            DescriptionColumnName = "NAZWISKO";
            ImageFileName = "czas.png";
        }

        /// <summary>
        /// Checks the date of the edited row against the open-period rule before building the form;
        /// for a closed month the editor aborts with a message and no fields are added. Time fields
        /// use the DateTime editor type because their values carry only an hour and minute on a
        /// fixed dummy day.
        /// </summary>
        public override void Create() {
            DateTime data = this["DATA"].AsDateTime;
            DateTime odDaty = data.Date;
            DateTime doDaty = odDaty;
            if (!OperacjeObecnosci.OkresOtwarty(odDaty, doDaty, out string komunikat)) {
                Abort("Nie można zmienić obecności ponieważ miesiąc został zamknięty. Jeśli chcesz dokonać zmian otwórz najpierw miesiąc.");
                return;
            }
            AddSection("Dzień");
            AddDataField("Rodzaj", "ID_NIEOBECNOSC", "ID_NIEOBECNOSC", "NAZWA", "NIEOBECNOSC", "", "PRIORYTET", true, null, "", false);
            AddDataField("Godzina rozpoczęcia pracy", "GODZINY_START", EditorFieldType.DateTime);
            AddDataField("Godzina zakończenia pracy", "GODZINY_KONIEC", EditorFieldType.DateTime);
            AddDataField("Całkowity czas pracy", "ILOSC_FAKTYCZNA", EditorFieldType.DateTime);
            AddDataField("W nadgodzinach 150%", "NADGODZINY50", EditorFieldType.DateTime);
            AddDataField("W nadgodzinach 200%", "NADGODZINY100", EditorFieldType.DateTime);
            AddDataField("W święta", "SWIETA", EditorFieldType.DateTime);
            AddDataField("W dni wolne", "DNI_WOLNE", EditorFieldType.DateTime);
            AddDataField("W nocy", "NOCKI", EditorFieldType.DateTime);
            AddDataField("Dyżur", "DUZYR", EditorFieldType.DateTime);
            AddDataField("Młodociany", "MLODOCIANY", EditorFieldType.DateTime);
            AddDataField("Inne", "INNE", EditorFieldType.DateTime);
            AddDataField("Bezpłatna przerwa", "PRZERWA", EditorFieldType.DateTime);
            AddDataField("Zwrot kosztów delegacji [zł]", "ZWROT_DELEGACJI", EditorFieldType.Decimal);
            AddButton("Kalkulator podróży", "czas.png", KalkulatorPodrozyClick);
            AddDataField("Komentarz", "KOMENTARZ", EditorFieldType.M);
        }

        /// <summary>
        /// Runs after the base load and rebuilds each time field from its _G and _M columns on a
        /// fixed dummy day, where only hour and minute matter. For example, 8 and 15 become 08:15.
        /// Hours outside 0–23 or minutes outside 0–59 make the DateTime constructor throw.
        /// </summary>
        public override void Update(long identity) {
            base.Update(identity);
            this["GODZINY_START"].Value = new DateTime(2000, 1, 1, this["GODZINY_START_G"].AsInt, this["GODZINY_START_M"].AsInt, 0);
            this["GODZINY_KONIEC"].Value = new DateTime(2000, 1, 1, this["GODZINY_KONIEC_G"].AsInt, this["GODZINY_KONIEC_M"].AsInt, 0);
            this["ILOSC_FAKTYCZNA"].Value = new DateTime(2000, 1, 1, this["ILOSC_FAKTYCZNA_G"].AsInt, this["ILOSC_FAKTYCZNA_M"].AsInt, 0);
            this["NADGODZINY50"].Value = new DateTime(2000, 1, 1, this["NADGODZINY50_G"].AsInt, this["NADGODZINY50_M"].AsInt, 0);
            this["NADGODZINY100"].Value = new DateTime(2000, 1, 1, this["NADGODZINY100_G"].AsInt, this["NADGODZINY100_M"].AsInt, 0);
            this["SWIETA"].Value = new DateTime(2000, 1, 1, this["SWIETA_G"].AsInt, this["SWIETA_M"].AsInt, 0);
            this["DNI_WOLNE"].Value = new DateTime(2000, 1, 1, this["DNI_WOLNE_G"].AsInt, this["DNI_WOLNE_M"].AsInt, 0);
            this["NOCKI"].Value = new DateTime(2000, 1, 1, this["NOCKI_G"].AsInt, this["NOCKI_M"].AsInt, 0);
            this["DUZYR"].Value = new DateTime(2000, 1, 1, this["DUZYR_G"].AsInt, this["DUZYR_M"].AsInt, 0);
            this["MLODOCIANY"].Value = new DateTime(2000, 1, 1, this["MLODOCIANY_G"].AsInt, this["MLODOCIANY_M"].AsInt, 0);
            this["INNE"].Value = new DateTime(2000, 1, 1, this["INNE_G"].AsInt, this["INNE_M"].AsInt, 0);
            this["PRZERWA"].Value = new DateTime(2000, 1, 1, this["PRZERWA_G"].AsInt, this["PRZERWA_M"].AsInt, 0);
        }

        /// <summary>
        /// Enables every time field only for day types that RodzajNieobecnosci.Obecnosc counts as
        /// presence. The refund field is enabled only when the chosen type equals
        /// RodzajNieobecnosci.DelegacjaKrajowa.
        /// </summary>
        private void UstawDostepnoscPol() {
            bool obecnosc = RodzajNieobecnosci.Obecnosc(this["ID_NIEOBECNOSC"].AsLong);
            this["GODZINY_START"].Enabled = obecnosc;
            this["GODZINY_KONIEC"].Enabled = obecnosc;
            this["ILOSC_FAKTYCZNA"].Enabled = obecnosc;
            this["NADGODZINY50"].Enabled = obecnosc;
            this["NADGODZINY100"].Enabled = obecnosc;
            this["SWIETA"].Enabled = obecnosc;
            this["DNI_WOLNE"].Enabled = obecnosc;
            this["NOCKI"].Enabled = obecnosc;
            this["DUZYR"].Enabled = obecnosc;
            this["MLODOCIANY"].Enabled = obecnosc;
            this["INNE"].Enabled = obecnosc;
            this["PRZERWA"].Enabled = obecnosc;
            this["ZWROT_DELEGACJI"].Enabled = (this["ID_NIEOBECNOSC"].AsInt == RodzajNieobecnosci.DelegacjaKrajowa);
        }

        /// <summary>
        /// Reacts only to a change of day type; edits to other fields do not trigger anything here.
        /// </summary>
        protected override void ValueChanged(EditorField editorField) {
            if (editorField.ColumnName == "ID_NIEOBECNOSC") {
                // Midnight on the dummy day stands for zero hours and zero minutes.
                DateTime time = new DateTime(2000, 1, 1, 0, 0, 0);
                if (RodzajNieobecnosci.Obecnosc(editorField.AsLong)) {
                    // Finds the contract linked to the parent attendance record
                    // (OwnerView.FilterId) so its work schedule can be read.
                    DataRow dataRow = DataBase.TopSelect("U.*", "UMOWA U LEFT OUTER JOIN OBECNOSC O ON O.ID_UMOWA = U.ID_UMOWA", string.Format("O.ID_OBECNOSC = {0}", OwnerView.FilterId), "", "");
                    DateTime editorDate = this["DATA"].AsDateTime;
                    // Prefills start, end and actual hours only when a contract was found, the row
                    // has a real date and the schedule marks that date as a working day. Otherwise
                    // the three fields are zeroed, the same as for non-presence types.
                    if ((dataRow != null) && (editorDate > DateTime.MinValue) && KalendarzPracy.DzienRoboczyWedlugHarmonogramu(dataRow, editorDate, out DateTime start, out DateTime end, out int hour, out int minute)) {
                        this["GODZINY_START"].Value = new DateTime(2000, 1, 1, start.Hour, start.Minute, 0);
                        this["GODZINY_KONIEC"].Value = new DateTime(2000, 1, 1, end.Hour, end.Minute, 0);
                        this["ILOSC_FAKTYCZNA"].Value = new DateTime(2000, 1, 1, hour, minute, 0);
                    }
                    else {
                        this["GODZINY_START"].Value = time;
                        this["GODZINY_KONIEC"].Value = time;
                        this["ILOSC_FAKTYCZNA"].Value = time;
                    }
                }
                else {
                    this["GODZINY_START"].Value = time;
                    this["GODZINY_KONIEC"].Value = time;
                    this["ILOSC_FAKTYCZNA"].Value = time;
                }
                // The extra-hour categories and the break are cleared on every type change,
                // whatever type was chosen.
                this["NADGODZINY50"].Value = time;
                this["NADGODZINY100"].Value = time;
                this["SWIETA"].Value = time;
                this["DNI_WOLNE"].Value = time;
                this["NOCKI"].Value = time;
                this["DUZYR"].Value = time;
                this["MLODOCIANY"].Value = time;
                this["INNE"].Value = time;
                this["PRZERWA"].Value = time;
                // A DelegacjaKrajowa type gets a default refund of 45 and any other type gets 0;
                // the travel calculator button can overwrite this value.
                if (this["ID_NIEOBECNOSC"].AsInt == RodzajNieobecnosci.DelegacjaKrajowa) {
                    this["ZWROT_DELEGACJI"].Value = 45m;
                }
                else {
                    this["ZWROT_DELEGACJI"].Value = 0;
                }
                // Availability is refreshed last, after the values for the new type are set.
                UstawDostepnoscPol();
            }
        }

        /// <summary>
        /// Applies the form to all rows selected in the owning browser, not only the one that was
        /// opened. It first finds the earliest and latest selected date. With no selection, minDate
        /// stays above maxDate and the closed-month check is skipped.
        /// </summary>
        protected override void SaveData() {
            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;
            foreach (DataRow dataRow in (OwnerView as BrowserEwidencjaCzasuPracy).SelectedRows) {
                DateTime data = Utils.ToDate(dataRow["DATA"]).Date;
                if (data < minDate) {
                    minDate = data;
                }
                if (data > maxDate) {
                    maxDate = data;
                }
            }
            // If any part of the selected range lies in a closed month, nothing is saved and the
            // user only sees a warning.
            if ((minDate <= maxDate) && !OperacjeObecnosci.OkresOtwarty(minDate, maxDate, out string komunikat)) {
                Controller.Warning("Nie można zmienić obecności ponieważ miesiąc został zamknięty. Jeśli chcesz dokonać zmian otwórz najpierw miesiąc.");
                return;
            }
            // The contract is read once and reused for each row's schedule lookup.
            DataRow umowa = DataBase.TopSelect("U.*", "UMOWA U LEFT OUTER JOIN OBECNOSC O ON O.ID_UMOWA = U.ID_UMOWA", string.Format("O.ID_OBECNOSC = {0}", OwnerView.FilterId), "", "");
            foreach (DataRow dataRow in (OwnerView as BrowserEwidencjaCzasuPracy).SelectedRows) {
                DateTime data = Utils.ToDate(dataRow["DATA"]);
                int hour = 0;
                int minute = 0;
                DateTime start = new DateTime(data.Year, data.Month, data.Day);
                DateTime end = new DateTime(data.Year, data.Month, data.Day);
                dataRow.BeginEdit();
                // Normative hours come from the schedule for that row's own date, so a bulk edit
                // over several days can give each day a different norm.
                bool roboczy = KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, data, out start, out end, out hour, out minute);
                dataRow["ID_NIEOBECNOSC"] = this["ID_NIEOBECNOSC"].AsInt;
                // The norm is kept only on scheduled working days whose new type is not a day off.
                // For example, a scheduled 8-hour day set to a day-off type gets 0 and 0.
                if (roboczy && !RodzajNieobecnosci.DzienWolnyOdPracy(dataRow["ID_NIEOBECNOSC"])) {
                    dataRow["ILOSC_NORMATYWNA_G"] = hour;
                    dataRow["ILOSC_NORMATYWNA_M"] = minute;
                }
                else {
                    dataRow["ILOSC_NORMATYWNA_G"] = 0;
                    dataRow["ILOSC_NORMATYWNA_M"] = 0;
                }
                // Presence types store every time field as separate hour and minute columns and
                // reset the refund to 0.
                if (RodzajNieobecnosci.Obecnosc(dataRow["ID_NIEOBECNOSC"])) {
                    dataRow["GODZINY_START_G"] = this["GODZINY_START"].AsDateTime.Hour;
                    dataRow["GODZINY_START_M"] = this["GODZINY_START"].AsDateTime.Minute;
                    dataRow["GODZINY_KONIEC_G"] = this["GODZINY_KONIEC"].AsDateTime.Hour;
                    dataRow["GODZINY_KONIEC_M"] = this["GODZINY_KONIEC"].AsDateTime.Minute;
                    dataRow["ILOSC_FAKTYCZNA_G"] = this["ILOSC_FAKTYCZNA"].AsDateTime.Hour;
                    dataRow["ILOSC_FAKTYCZNA_M"] = this["ILOSC_FAKTYCZNA"].AsDateTime.Minute;
                    dataRow["NADGODZINY50_G"] = this["NADGODZINY50"].AsDateTime.Hour;
                    dataRow["NADGODZINY50_M"] = this["NADGODZINY50"].AsDateTime.Minute;
                    dataRow["NADGODZINY100_G"] = this["NADGODZINY100"].AsDateTime.Hour;
                    dataRow["NADGODZINY100_M"] = this["NADGODZINY100"].AsDateTime.Minute;
                    dataRow["SWIETA_G"] = this["SWIETA"].AsDateTime.Hour;
                    dataRow["SWIETA_M"] = this["SWIETA"].AsDateTime.Minute;
                    dataRow["DNI_WOLNE_G"] = this["DNI_WOLNE"].AsDateTime.Hour;
                    dataRow["DNI_WOLNE_M"] = this["DNI_WOLNE"].AsDateTime.Minute;
                    dataRow["NOCKI_G"] = this["NOCKI"].AsDateTime.Hour;
                    dataRow["NOCKI_M"] = this["NOCKI"].AsDateTime.Minute;
                    dataRow["DUZYR_G"] = this["DUZYR"].AsDateTime.Hour;
                    dataRow["DUZYR_M"] = this["DUZYR"].AsDateTime.Minute;
                    dataRow["MLODOCIANY_G"] = this["MLODOCIANY"].AsDateTime.Hour;
                    dataRow["MLODOCIANY_M"] = this["MLODOCIANY"].AsDateTime.Minute;
                    dataRow["INNE_G"] = this["INNE"].AsDateTime.Hour;
                    dataRow["INNE_M"] = this["INNE"].AsDateTime.Minute;
                    dataRow["PRZERWA_G"] = this["PRZERWA"].AsDateTime.Hour;
                    dataRow["PRZERWA_M"] = this["PRZERWA"].AsDateTime.Minute;
                    dataRow["ZWROT_DELEGACJI"] = 0;
                }
                else {
                    // Other types null all time columns. The refund from the form is kept only for
                    // DelegacjaKrajowa; for any other type it is set to 0.
                    dataRow["GODZINY_START_G"] = DBNull.Value;
                    dataRow["GODZINY_START_M"] = DBNull.Value;
                    dataRow["GODZINY_KONIEC_G"] = DBNull.Value;
                    dataRow["GODZINY_KONIEC_M"] = DBNull.Value;
                    dataRow["ILOSC_FAKTYCZNA_G"] = DBNull.Value;
                    dataRow["ILOSC_FAKTYCZNA_M"] = DBNull.Value;
                    dataRow["NADGODZINY50_G"] = DBNull.Value;
                    dataRow["NADGODZINY50_M"] = DBNull.Value;
                    dataRow["NADGODZINY100_G"] = DBNull.Value;
                    dataRow["NADGODZINY100_M"] = DBNull.Value;
                    dataRow["SWIETA_G"] = DBNull.Value;
                    dataRow["SWIETA_M"] = DBNull.Value;
                    dataRow["DNI_WOLNE_G"] = DBNull.Value;
                    dataRow["DNI_WOLNE_M"] = DBNull.Value;
                    dataRow["NOCKI_G"] = DBNull.Value;
                    dataRow["NOCKI_M"] = DBNull.Value;
                    dataRow["DUZYR_G"] = DBNull.Value;
                    dataRow["DUZYR_M"] = DBNull.Value;
                    dataRow["MLODOCIANY_G"] = DBNull.Value;
                    dataRow["MLODOCIANY_M"] = DBNull.Value;
                    dataRow["INNE_G"] = DBNull.Value;
                    dataRow["INNE_M"] = DBNull.Value;
                    dataRow["PRZERWA_G"] = DBNull.Value;
                    dataRow["PRZERWA_M"] = DBNull.Value;
                    if (this["ID_NIEOBECNOSC"].AsInt == RodzajNieobecnosci.DelegacjaKrajowa) {
                        dataRow["ZWROT_DELEGACJI"] = this["ZWROT_DELEGACJI"].AsDecimal;
                    }
                    else {
                        dataRow["ZWROT_DELEGACJI"] = 0m;
                    }
                }
                dataRow["KOMENTARZ"] = this["KOMENTARZ"].AsString;
                // Each row is posted on its own, inside the same loop that edits it.
                DataBase.Post(dataRow);
            }
            (OwnerView as BrowserEwidencjaCzasuPracy).Przelicz();
            OwnerView.Open();
        }

        /// <summary>
        /// Opens the travel calculator seeded with the current refund. Its KOSZT is copied back
        /// only when Controller.Open returns true; otherwise the field keeps its value.
        /// </summary>
        private void KalkulatorPodrozyClick(object sender, EventArgs e) {
            EditorKalkulatorPodrozy editorKalkulator = new EditorKalkulatorPodrozy(this["ZWROT_DELEGACJI"].AsDecimal);
            if (Controller.Open(editorKalkulator)) {
                this["ZWROT_DELEGACJI"].Value = editorKalkulator["KOSZT"].AsDecimal;
            }
        }

    }
}

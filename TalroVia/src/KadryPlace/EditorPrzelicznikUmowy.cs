/*
 * Calculates pay from gross to net for a contract being edited. Open copies the contract's pay
 * settings into this editor's own fields, then runs the Wynagrodzenia calculations to show the net
 * WYPLATA for a gross BRUTTO. Editing the gross recalculates the net directly, while editing the
 * net searches for the matching gross by bisection, calling the gross calculation repeatedly. The
 * blokada flag is set whenever the code itself writes BRUTTO or WYPLATA, so ValueChanged ignores
 * those writes. The Brutto property exposes the resulting gross.
 */
using Galnevex.Library;
using System;

namespace TalroVia.KadryPlace
{
    public class EditorPrzelicznikUmowy : Editor
    {
        /// <summary>
        /// The source contract editor. This class only reads from it, for the starting amount,
        /// identifiers and settings.
        /// </summary>
        private readonly EditorUmowa umowa;
        /// <summary>
        /// True while this class writes BRUTTO or WYPLATA itself. ValueChanged returns at once
        /// while it is set.
        /// </summary>
        private bool blokada;

        public decimal Brutto { get { return this["BRUTTO"].AsDecimal; } }

        public EditorPrzelicznikUmowy(EditorUmowa umowa)
        {
            this.umowa = umowa;

            ImageFileName = "calculator.png";
            Title = "Przelicznik wynagrodzenia";
            ButtonText = "&Zatwierdź";
        }

        public override void Create()
        {
            AddSection("Wynagrodzenie");
            // The default gross here is the base salary. Open overwrites it with KwotaPoczatkowa,
            // which is the hourly rate when pay is hourly.
            AddDataField("Brutto [zł]", "BRUTTO", EditorFieldType.Price, true, 0, "", umowa["PLACA_PODSTAWOWA"].AsDecimal);
            AddDataField("Netto [zł]", "WYPLATA", EditorFieldType.Price, false);
        }

        public override void Open()
        {
            base.Open();

            // The pay fields are filled before the first calculation because PrzeliczOdBrutto
            // passes this editor, with those fields, to Wynagrodzenia.
            UstawDaneWyplaty();
            PrzeliczOdBrutto(KwotaPoczatkowa(), true);
        }

        private decimal KwotaPoczatkowa()
        {
            if (umowa["RODZAJ_WYNAGRODZENIA"].AsInt == RodzajWynagrodzenia.Godzinowe)
            {
                return umowa["STAWKA_GODZINOWA"].AsDecimal;
            }

            return umowa["PLACA_PODSTAWOWA"].AsDecimal;
        }

        protected override void ValueChanged(EditorField editorField)
        {
            if (blokada)
            {
                return;
            }

            if (editorField.ColumnName == "BRUTTO")
            {
                PrzeliczOdBrutto(this["BRUTTO"].AsDecimal, true);
            }
            else if (editorField.ColumnName == "WYPLATA")
            {
                PrzeliczOdNetto(this["WYPLATA"].AsDecimal);
            }
        }

        private void UstawDaneWyplaty()
        {
            // Fills a pay row for the current year, month and date. Identifiers and amounts come
            // from the contract, the remaining amounts start at 0 and the flags at false, and the
            // listed settings are copied through Kopiuj.
            int rok = DateTime.Now.Year;
            int miesiac = DateTime.Now.Month;

            this["ROK"].Value = rok;
            this["MIESIAC"].Value = miesiac;
            this["DATA"].Value = DateTime.Now.Date;
            this["ID_PRACOWNIK"].Value = umowa["ID_PRACOWNIK"].Value;
            this["ID_ZATRUDNIENIE"].Value = umowa["ID_ZATRUDNIENIE"].Value;
            this["RODZAJ_WYNAGRODZENIA"].Value = umowa["RODZAJ_WYNAGRODZENIA"].Value;
            this["PLACA_PODSTAWOWA"].Value = umowa["PLACA_PODSTAWOWA"].AsDecimal;
            this["DODATEK1"].Value = umowa["DODATEK1"].AsDecimal;
            this["DODATEK2"].Value = umowa["DODATEK2"].AsDecimal;
            this["DODATEK3"].Value = umowa["DODATEK3"].AsDecimal;
            this["DODATEK"].Value = umowa["DODATEK"].AsDecimal;
            this["INNE_SWIADCZENIA"].Value = umowa["INNE_SWIADCZENIA"].AsDecimal;
            this["SWIADCZENIE_PODLEGAJACE_ZUS"].Value = 0;
            this["SWIADCZENIE_PODLEGAJACE_PDOF"].Value = 0;
            this["UBEZPIECZENIE"].Value = umowa["UBEZPIECZENIE"].AsDecimal;
            this["ZAJECIE_KOMORNICZE"].Value = umowa["ZAJECIE_KOMORNICZE"].AsDecimal;
            this["INNE"].Value = umowa["INNE"].AsDecimal;
            this["EKWIWALENT_URLOPOWY"].Value = 0;
            this["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"].Value = 0;
            // WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES is written only when that field exists, unlike
            // every other field here.
            if (FieldExist("WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES"))
            {
                this["WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES"].Value = 0;
            }
            this["ZASILEK"].Value = 0;
            this["WIRTUALNA_DIETA"].Value = 0;
            this["ZWROT_DELEGACJI"].Value = 0;
            this["JEST_DELEGACJA"].Value = false;
            this["ZAPLACONO"].Value = false;
            this["RECZNE_WPROWADZANIE"].Value = false;
            this["STOSUNEK"].Value = 1;
            this["PODSTAWA_CHOROBOWEGO"].Value = 0;
            this["ALGORYTM2021"].Value = false;
            this["TYLKO_ZASILEK"].Value = false;

            Kopiuj("ODPROWADZAJ_FEP");
            Kopiuj("UWZGLEDNIJ_KWOTE_WOLNA");
            Kopiuj("UWZGLEDNIJ_FUNDUSZ_PRACY");
            Kopiuj("UWZGLEDNIJ_FGSP");
            Kopiuj("UWZGLEDNIJ_CHOROBOWE");
            Kopiuj("UWZGLEDNIJ_EMERYTALNE");
            Kopiuj("UWZGLEDNIJ_RENTOWE");
            Kopiuj("UWZGLEDNIJ_ZDROWOTNE");
            Kopiuj("UWZGLEDNIJ_WYPADKOWE");
            Kopiuj("MINIMALNA_PODSTAWA_CHOROBOWEGO");
            Kopiuj("JEST_PPK");
            Kopiuj("ULGA_DLA_SREDNIEJ_RODZAJ");
            Kopiuj("PONIZEJ_PODATEK_ZRYCZALTOWANY");
            Kopiuj("ID_PLATNOSC");
            Kopiuj("ID_KOSZT_UZYSKANIA");
            Kopiuj("PROG_PODATKOWY");
            Kopiuj("PROCENT_TWORCA");
            Kopiuj("ZEROWY_PIT");
            Kopiuj("PIT0_SENIOR");
            Kopiuj("KWOTA_ZMNIEJSZAJACA_PODATEK");
            Kopiuj("PRZENIESIENIE_PRAW");
        }

        private void Kopiuj(string pole)
        {
            // Copies the raw Value of the same-named field from the contract, so both editors must
            // have that field.
            this[pole].Value = umowa[pole].Value;
        }

        private decimal PrzeliczOdBrutto(decimal brutto, bool wpiszNetto)
        {
            blokada = true;
            // The gross is written to both PLACA_PODSTAWOWA and BRUTTO while blokada is set, so
            // the calculation sees it as base pay without triggering ValueChanged.
            this["PLACA_PODSTAWOWA"].Value = brutto;
            this["BRUTTO"].Value = brutto;

            // For contracts where Umowa.Dzielo is true, ObliczPodstawy is skipped and only
            // Przelicz runs.
            if (!Umowa.Dzielo(umowa["ID_ZATRUDNIENIE"].AsInt))
            {
                Wynagrodzenia.ObliczPodstawy(this, umowa["ID_ZATRUDNIENIE"].AsInt);
            }

            Wynagrodzenia.Przelicz(this, umowa["ID_ZATRUDNIENIE"].AsInt, umowa["PPK_PRACOWNIK_PROCENT"].AsDecimal);

            if (wpiszNetto)
            {
                blokada = true;
                // Only the displayed net is rounded to 2 decimals. During the net-to-gross search,
                // wpiszNetto is false, so the search compares unrounded values.
                this["WYPLATA"].Value = Utils.Round2(this["WYPLATA"].AsDecimal);
                blokada = false;
            }

            blokada = false;
            return this["WYPLATA"].AsDecimal;
        }

        private void PrzeliczOdNetto(decimal netto)
        {
            // The bounds take gross to be at least the net: low starts at the net (or 0) and high
            // at three times the net (at least 1). Example: a net of 3000 gives low 3000, high
            // 9000 and a first midpoint of 6000.
            decimal low = Math.Max(0m, netto);
            decimal high = Math.Max(1m, netto * 3m);

            // high doubles, at most 50 times, until the net it produces reaches the target. Each
            // check is a full gross calculation.
            for (int i = 0; PrzeliczOdBrutto(high, false) < netto && i < 50; i++)
            {
                high *= 2m;
            }

            decimal result = high;
            // Runs at most 100 steps and stops once the computed net is within 0.005 of the
            // target. If it never gets that close, the last midpoint is used.
            for (int i = 0; i < 100; i++)
            {
                result = low + ((high - low) / 2m);
                decimal wynik = PrzeliczOdBrutto(result, false);
                if (Math.Abs(wynik - netto) <= 0.005m)
                {
                    break;
                }

                // This relies on the net rising with the gross: too much net lowers the upper
                // bound, and too little raises the lower bound.
                if (wynik > netto)
                {
                    high = result;
                }
                else
                {
                    low = result;
                }
            }

            // The final gross is rounded to 2 decimals, and WYPLATA shows the requested net rather
            // than the net computed for that gross. Other fields keep the values from the last
            // midpoint's calculation.
            blokada = true;
            this["BRUTTO"].Value = Utils.Round2(result);
            this["WYPLATA"].Value = Utils.Round2(netto);
            blokada = false;
        }
    }
}

/*
 * Provides a payroll calculator editor that can be filled from either end. Typing a gross amount,
 * or changing any field other than WYPLATA, runs a forward pass: it computes the social
 * contributions and the health basis, hands the editor to Wynagrodzenia.Przelicz and reads the net
 * back from WYPLATA. Typing a net amount in WYPLATA searches for the gross that produces it by
 * running the forward pass repeatedly. Open seeds the option fields with defaults, and Create lays
 * out the fields whose column names the calculations address through this[...]. The blokada flag,
 * shared by ValueChanged and both passes, keeps the calculator's own writes from starting another
 * calculation.
 */
using Galnevex.Library;
using System;

namespace TalroVia.KadryPlace
{ 
    public class EditorKalkulatorPlac : Editor
    {
        /// <summary>
        /// Text length limit used by OgraniczKwote; it equals the length of the 15-character string
        /// 999999999999.99, the largest amount the calculator accepts.
        /// </summary>
        private const int MaksymalnaDlugoscKwotyKalkulatora = 15;

        /// <summary>
        /// Set while a calculation writes fields, and ValueChanged returns at once while it is
        /// true, so those writes never trigger another recalculation; each method that sets it
        /// clears it in a finally block.
        /// </summary>
        private bool blokada;

        public EditorKalkulatorPlac()
        {
            ImageFileName = "calculator.png";
            Title = "Kalkulator płac";
            SetDefaultSize(320, 640, true);
        }

        /// <summary>
        /// Defaults are assigned after base.Open, so they replace whatever the base call loaded;
        /// every open starts at the current year, month and date, with most contribution switches
        /// on and UWZGLEDNIJ_FGSP off.
        /// </summary>
        public override void Open()
        {
            base.Open();
            this["ROK"].Value = System.DateTime.Now.Year;
            this["MIESIAC"].Value = System.DateTime.Now.Month;
            this["DATA"].Value = System.DateTime.Now;
            this["UWZGLEDNIJ_KWOTE_WOLNA"].Value = true;
            this["UWZGLEDNIJ_FUNDUSZ_PRACY"].Value = true;
            this["UWZGLEDNIJ_FGSP"].Value = false;
            this["UWZGLEDNIJ_CHOROBOWE"].Value = true;
            this["UWZGLEDNIJ_EMERYTALNE"].Value = true;
            this["UWZGLEDNIJ_RENTOWE"].Value = true;
            this["UWZGLEDNIJ_ZDROWOTNE"].Value = true;
            this["UWZGLEDNIJ_WYPADKOWE"].Value = true;
            this["JEST_PPK"].Value = true;
            this["ULGA_DLA_SREDNIEJ_RODZAJ"].Value = (int)TPrzysługującaUlgaDlaMłodychILimitWieku.BEZ_ULGI;
            this["ID_KOSZT_UZYSKANIA"].Value = (int)TKosztyUzyskaniaPrzychodu.STANDARDOWY;
            this["PROG_PODATKOWY"].Value = (int)TProgPodatkowy.PODATEK_17_PROC;
            this["PROCENT_TWORCA"].Value = 50;
            this["ZEROWY_PIT"].Value = false;
            this["PIT0_SENIOR"].Value = false;
            this["STOSUNEK"].Value = (int)TStosunekPracyZlecenieDzieło.UMOWA_O_PRACĘ;
            this["KWOTA_ZMNIEJSZAJACA_PODATEK"].Value = (int)TKwotaZmniejszajacaPodatekWPrzypadku.NIE_PRZYSLUGUJE;
        }

        /// <summary>
        /// Column names given here are the keys that the calculation reads and writes through
        /// this[...]; renaming one here must be matched in ValueChanged, PrzeliczOdBrutto and
        /// PrzeliczOdNetto.
        /// </summary>
        public override void Create()
        {
            AddSection("Wynagrodzenie");
            AddDataField("Brutto [zł]", "BRUTTO", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Netto [zł]", "WYPLATA", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Koszty uzyskania przychodu", "ID_KOSZT_UZYSKANIA", new KosztUzyskania(), false, null, false);
            AddDataField("Jest PPK", "JEST_PPK", EditorFieldType.Boolean, false, 0, string.Empty, null);
            AddDataField("Procent PPK pracownika [%]", "PPK_PRACOWNIK_PROCENT", EditorFieldType.Integer, false, 0, string.Empty, null);

            AddSeparator("Odliczenia");
            AddDataField("Podstawa naliczania ubezpieczeń społecznych [zł]", "PODSTAWA_NALICZANIA_SPOLECZNEGO", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka ubezpieczenia emerytalnego [zł]", "SKLADKA_UBEZPIECZENIA_EMERYTALNEGO", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka ubezpieczenia rentowego [zł]", "SKLADKA_UBEZPIECZENIA_RENTOWEGO", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka ubezpieczenia chorobowego [zł]", "SKLADKA_UBEZPIECZENIA_CHOROBOWEGO", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Suma składek na ubezpieczenia społeczne [zł]", "SUMA_UBEZPIECZEN_SPOLECZNYCH", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Podstawa naliczania ubezpieczenia zdrowotnego [zł]", "PODSTAWA_NALICZANIA_ZDROWOTNEGO", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka ubezpieczenia zdrowotnego [zł]", "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka zdrowotna do odliczenia od podatku [zł]", "ODLICZENIE_SKLADKI_ZDROWOTNEJ", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Koszt uzyskania przychodu [zł]", "KOSZT_UZYSKANIA", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Podstawa opodatkowania [zł]", "PODSTAWA_OPODATKOWANIA", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Podział kwoty zmniejszającej podatek", "KWOTA_ZMNIEJSZAJACA_PODATEK", new KwotaZmniejszajacaPodatek(), false, null, false);
            AddDataField("Zaliczna na podatek dochodowy [zł]", "ZALICZKA_PODATEK", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Pobrana zaliczka na podatek dochodowy [zł]", "POBRANA_ZALICZKA", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Kwota PPK pracownika [zł]", "PPK_PRACOWNIK", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Kwota PPK pracodawcy [zł]", "PPK_PRACODAWCA", EditorFieldType.Decimal, false, 0, string.Empty, null);

            AddSeparator("Składki pracodawcy");
            AddDataField("Składka ubezpieczenia emerytalnego pracodawcy [zł]", "PRACODAWCA_SKLADKA_EMERYTALNA", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka ubezpieczenia rentowego pracodawcy [zł]", "PRACODAWCA_SKLADKA_RENTOWA", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka ubezpieczenia wypadkowego pracodawcy [zł]", "PRACODAWCA_SKLADKA_WYPADKOWA", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka na fundusz pracy [zł]", "PRACODAWCA_FP", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka na fundusz gwarantowanych świadczeń pracowniczych [zł]", "PRACODAWCA_FGSP", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Składka na fundusz emerytur pomostowych [zł]", "PRACODAWCA_FEP", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Suma składek pracodawcy [zł]", "SUMA_SKLADEK_PRACODAWCY", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Całkowity koszt pracodawcy [zł]", "CALKOWITY_KOSZT", EditorFieldType.Decimal, false, 0, string.Empty, null);

            AddSection("Ustawienia");
            AddDataField("Procent wynagrodzenia podlegającego 50% kosztom", "PROCENT_TWORCA", EditorFieldType.Decimal, false, 0, string.Empty, null);
            AddDataField("Wirtualna dieta [zł]", "WIRTUALNA_DIETA", EditorFieldType.Decimal, false, 0, string.Empty, null);
        }

        /// <summary>
        /// Scans for a digit from 1 to 9 and returns on the first one found; an empty string, or
        /// one such as "0,00", gives false.
        /// </summary>
        private static bool ZawieraNiezerowaCyfre(string wartosc)
        {
            foreach (char jednaLiczba in wartosc)
            {
                if (char.IsDigit(jednaLiczba) && jednaLiczba != '0')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clamps a decimal field to the range 0 to MaksymalnaKwotaKalkulatora, writes the clamped
        /// value back into the field and returns it; a value already in range is returned without
        /// touching the field.
        /// </summary>
        private decimal OgraniczKwote(EditorField editorField)
        {
            decimal wartosc = editorField.AsDecimal;
            // Catches text that converts to 0 even though it holds a non-zero digit and is longer
            // than 15 characters, treating it as an entry too large to convert; an 18-digit string
            // whose AsDecimal is 0 is replaced by the maximum, while "0000000000000000" stays 0
            // because it has no non-zero digit.
            bool zaDluga = wartosc == 0 && ZawieraNiezerowaCyfre(editorField.AsString) && editorField.AsString.Length > MaksymalnaDlugoscKwotyKalkulatora;
            if (wartosc > MaksymalnaKwotaKalkulatora || zaDluga)
            {
                editorField.Value = MaksymalnaKwotaKalkulatora;
                return MaksymalnaKwotaKalkulatora;
            }
            if (wartosc < 0)
            {
                editorField.Value = 0;
                return 0;
            }
            return wartosc;
        }

        /// <summary>
        /// Entry point for user edits: a decimal field is clamped first, then an edit to WYPLATA
        /// starts the net-to-gross search, and an edit to any other field recomputes everything
        /// from the current BRUTTO.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            if (blokada)
            {
                return;
            }
            if (editorField.EditorFieldType == EditorFieldType.Decimal)
            {
                OgraniczKwote(editorField);
            }
            if (editorField.ColumnName == "WYPLATA")
            {
                PrzeliczOdNetto(this["WYPLATA"].AsDecimal);
            }
            else
            {
                PrzeliczOdBrutto(this["BRUTTO"].AsDecimal, true);
            }
        }

        /// <summary>
        /// Forward pass: it clamps the gross, derives the social basis and contributions, then lets
        /// Wynagrodzenia.Przelicz finish the figures. It returns the net left in WYPLATA unrounded,
        /// so the search in PrzeliczOdNetto compares exact values; WYPLATA is rewritten rounded to
        /// cents only when wpiszNetto is true.
        /// </summary>
        private decimal PrzeliczOdBrutto(decimal brutto, bool wpiszNetto)
        {
            // Raised before any field write so that the writes below do not re-enter ValueChanged;
            // LockNotify is paired with UnlockNotify in finally, so both are released even if
            // Przelicz throws.
            blokada = true;
            LockNotify();
            try
            {
                this["BRUTTO"].Value = brutto;
                // The clamp also rewrites BRUTTO itself when it is out of range, so a negative
                // gross becomes 0 before any contribution is computed.
                this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = OgraniczKwote(this["BRUTTO"]);
                decimal emerytura = 0.0976M;
                decimal rentowe = 0.015M;
                decimal chorobowe = 0.0245M;
                if (this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal < 0M)
                {
                    this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = 0;
                }
                // The social basis is capped at the value MaksymalnaPodstawaSkladekZUS returns for
                // 2017, so every gross above that cap yields the same three contributions.
                if (this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal > Wynagrodzenia.SkladnikPlacowy.MaksymalnaPodstawaSkladekZUS(2017))
                {
                    this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = Wynagrodzenia.SkladnikPlacowy.MaksymalnaPodstawaSkladekZUS(2017);
                }
                // Each contribution is the basis times its rate, rounded to cents, or 0 when its
                // switch is off; a basis of 5000.00 gives 488.00, 75.00 and 122.50, which sum to
                // 685.50 on the line that adds them.
                if (this["UWZGLEDNIJ_EMERYTALNE"].AsBoolean)
                {
                    this["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"].Value = Utils.Round2(this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * emerytura);
                }
                else
                {
                    this["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"].Value = 0;
                }
                if (this["UWZGLEDNIJ_RENTOWE"].AsBoolean)
                {
                    this["SKLADKA_UBEZPIECZENIA_RENTOWEGO"].Value = Utils.Round2(this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * rentowe);
                }
                else
                {
                    this["SKLADKA_UBEZPIECZENIA_RENTOWEGO"].Value = 0;
                }
                if (this["UWZGLEDNIJ_CHOROBOWE"].AsBoolean)
                {
                    this["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"].Value = Utils.Round2(this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * chorobowe);
                }
                else
                {
                    this["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"].Value = 0;
                }
                this["SUMA_UBEZPIECZEN_SPOLECZNYCH"].Value = this["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"].AsDecimal + this["SKLADKA_UBEZPIECZENIA_RENTOWEGO"].AsDecimal + this["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"].AsDecimal;
                this["SPOLECZNE_DO_ODLICZENIA"].Value = 0;
                // The health basis is the social basis minus the social sum plus
                // WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI; continuing the 5000.00 example with that
                // field at 0, it is 4314.50.
                if (this["UWZGLEDNIJ_ZDROWOTNE"].AsBoolean)
                {
                    this["PODSTAWA_NALICZANIA_ZDROWOTNEGO"].Value = this["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal - this["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal + this["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"].AsDecimal;
                }
                else
                {
                    this["PODSTAWA_NALICZANIA_ZDROWOTNEGO"].Value = 0;
                }
                // Every field set above must be in place before this call, and WYPLATA is read
                // only after it returns.
                Wynagrodzenia.Przelicz(this, 2, 2M);
                decimal netto = this["WYPLATA"].AsDecimal;
                if (wpiszNetto)
                {
                    this["WYPLATA"].Value = Utils.Round2(netto);
                }
                return netto;
            }
            finally
            {
                UnlockNotify();
                blokada = false;
            }
        }

        /// <summary>
        /// Finds the gross whose forward pass gives the requested net, first widening an upper
        /// bound and then bisecting; this relies on the net rising as the gross rises. Every trial
        /// runs a full forward pass, so all computed fields end up holding the last trial's
        /// figures.
        /// </summary>
        private void PrzeliczOdNetto(decimal netto)
        {
            // The lower bound starts at the net itself and is never below zero.
            decimal granicaDolna = Math.Max(0, netto);
            // The upper bound starts at three times the net, at least 1 and at most the calculator
            // maximum; for a net of 3000 it is 9000.
            decimal granicaGorna = Math.Min(MaksymalnaKwotaKalkulatora, Math.Max(1, netto * 3M));
            // Doubles the upper bound while its net is still below the target, stopping at the
            // maximum or after 50 doublings; for a net of 3000 the bound goes 9000, 18000 and so
            // on until its net reaches 3000.
            for (int i = 0; PrzeliczOdBrutto(granicaGorna, false) < netto && granicaGorna < MaksymalnaKwotaKalkulatora && i < 50; granicaGorna = Math.Min(MaksymalnaKwotaKalkulatora, granicaGorna * 2m), i = i + 1)
            {
            }
            decimal bruttoHipotetyczne = granicaGorna;
            // Bisection of at most 100 steps that stops once the trial net is within 0.005 of the
            // target; a trial net above the target moves the upper bound down, and any other trial
            // moves the lower bound up.
            for (int j = 0; j < 100; j = j + 1)
            {
                bruttoHipotetyczne = granicaDolna + (granicaGorna - granicaDolna) / 2M;
                decimal nettoHipotetyczne = PrzeliczOdBrutto(bruttoHipotetyczne, false);
                if (Math.Abs(nettoHipotetyczne - netto) <= 0.005M)
                {
                    break;
                }
                if (nettoHipotetyczne > netto)
                {
                    granicaGorna = bruttoHipotetyczne;
                }
                else
                {
                    granicaDolna = bruttoHipotetyczne;
                }
            }
            // Writes the rounded gross and the requested net, guarded again because each forward
            // pass cleared blokada in its finally block; WYPLATA gets the typed amount rather than
            // whatever the last trial left there.
            blokada = true;
            LockNotify();
            try
            {
                this["BRUTTO"].Value = Utils.Round2(bruttoHipotetyczne);
                this["WYPLATA"].Value = Utils.Round2(netto);
            }
            finally
            {
                UnlockNotify();
                blokada = false;
            }
        }

        private const decimal MaksymalnaKwotaKalkulatora = 999999999999.99M;
    }
}

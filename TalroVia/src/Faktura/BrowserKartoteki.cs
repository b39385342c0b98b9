/*
 * Sets up a browsable grid over the KARTOTEKA table, with its columns, toolbar options, category
 * tree, preview grids, print and default visible columns. A large part of that setup is added only
 * when Faktura.JestSprzedazMagazyn is set. OpenGrid builds its row filter from the UkryjKartoteki
 * setting, which UkryjZeroweClick flips, saves and then reloads the grid with. SetRowColor shows
 * items below their warning level in red. AfterPaste clears dates, purchase prices and turnover on
 * pasted records and stamps DATA with the current time. The constructor calls the virtual
 * DodajPrzyciskDokumentu, so a subclass can insert its own document option at that point in the
 * option list.
 */
using System.Data;

using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Przeglądarka kartotek towarów i usług.
    /// </summary>
    public class BrowserKartoteki : Browser
    {
        // opcja dla zakładki magazyn - ukrywa/wyświetla towary niedostępne
        private Option optionUkryj = null;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public BrowserKartoteki()
        {
            // When the flag is set, the window gets a larger default size. Otherwise
            // SetDefaultSize is not called and the Browser defaults apply.
            if (Faktura.JestSprzedazMagazyn)
                SetDefaultSize(1050, 750, true);

            TableName = "KARTOTEKA";
            Title = "Towary i usługi";
            ImageFileName = "kartoteki.png";
            Editor = typeof(EditorKartoteka);
            SortColumn = "IDENTYFIKATOR";

            // The USLUGA column appears here only in this mode, but OpenGrid's filter still relies
            // on USLUGA = TRUE to keep services visible when unavailable goods are hidden.
            if (Faktura.JestSprzedazMagazyn)
                AddColumn("Rodzaj kartoteki", "USLUGA", new RodzajKartoteki());

            // The three-argument form shows IDENTYFIKATOR from the named lookup table. The
            // default-visible lists below name such columns as VAT_IDENTYFIKATOR and
            // JM_IDENTYFIKATOR, so keep those strings in step with the table arguments used here.
            AddColumn("Kategoria", "IDENTYFIKATOR", "KARTOTEKA_KATEGORIA", GridColumnType.Text);
            AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.Text);
            AddColumn("Nazwa", "NAZWA", GridColumnType.WideText);
            AddColumn("GTIN", "GTIN", GridColumnType.Text);
            AddColumn("Kod kreskowy", "EAN", GridColumnType.Text);
            // The header text is read from the Cecha setting. If the setting is missing, the
            // default "" leaves the column with an empty header.
            AddColumn(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", GridColumnType.Text);
            AddColumn("PKWiU / CN", "PKWIU", GridColumnType.Text);
            AddColumn("PKOB", "PKOB", GridColumnType.Text);
            // Each price header joins the configured price name, "netto" and the currency symbol.
            // For example, a Cena1 setting of "Detaliczna" with symbol "zł" gives "Detaliczna
            // netto [zł]". The same names are reused for the VAT and gross columns below.
            AddColumn(Settings.ReadString("Ogolne", "Cena1", "") + " netto [" + Waluta.Symbol() + "]", "CENA1", IloscMiejscCena.GridColumnType);
            AddColumn(Settings.ReadString("Ogolne", "Cena2", "") + " netto [" + Waluta.Symbol() + "]", "CENA2", IloscMiejscCena.GridColumnType);
            AddColumn(Settings.ReadString("Ogolne", "Cena3", "") + " netto [" + Waluta.Symbol() + "]", "CENA3", IloscMiejscCena.GridColumnType);
            AddColumn(Settings.ReadString("Ogolne", "Cena4", "") + " netto [" + Waluta.Symbol() + "]", "CENA4", IloscMiejscCena.GridColumnType);
            // Unlike the sales price columns, the purchase price headers carry a fixed "[zł]"
            // rather than Waluta.Symbol().
            AddColumn("Ostatnia cena zakupu netto [zł]", "CENA_ZAKUPU_OSTATNIA_NETTO", IloscMiejscCena.GridColumnType);
            AddColumn("Średnia cena zakupu netto [zł]", "CENA_ZAKUPU_SREDNIA_NETTO", IloscMiejscCena.GridColumnType);
            AddColumn("Średnia cena zakupu netto z ostatnich dostaw [zł]", "CENA_ZAKUPU_SREDNIA_OSTATNIA_NETTO", IloscMiejscCena.GridColumnType);
            AddColumn("Stawka VAT", "IDENTYFIKATOR", "VAT", GridColumnType.Text);
            AddColumn("VAT dla " + Settings.ReadString("Ogolne", "Cena1", "") + " [" + Waluta.Symbol() + "]", "WARTOSC_VAT1", IloscMiejscCena.GridColumnType);
            AddColumn("VAT dla " + Settings.ReadString("Ogolne", "Cena2", "") + " [" + Waluta.Symbol() + "]", "WARTOSC_VAT2", IloscMiejscCena.GridColumnType);
            AddColumn("VAT dla " + Settings.ReadString("Ogolne", "Cena3", "") + " [" + Waluta.Symbol() + "]", "WARTOSC_VAT3", IloscMiejscCena.GridColumnType);
            AddColumn("VAT dla " + Settings.ReadString("Ogolne", "Cena4", "") + " [" + Waluta.Symbol() + "]", "WARTOSC_VAT4", IloscMiejscCena.GridColumnType);
            AddColumn(Settings.ReadString("Ogolne", "Cena1", "") + " brutto [" + Waluta.Symbol() + "]", "CENA_BRUTTO1", IloscMiejscCena.GridColumnType);
            AddColumn(Settings.ReadString("Ogolne", "Cena2", "") + " brutto [" + Waluta.Symbol() + "]", "CENA_BRUTTO2", IloscMiejscCena.GridColumnType);
            AddColumn(Settings.ReadString("Ogolne", "Cena3", "") + " brutto [" + Waluta.Symbol() + "]", "CENA_BRUTTO3", IloscMiejscCena.GridColumnType);
            AddColumn(Settings.ReadString("Ogolne", "Cena4", "") + " brutto [" + Waluta.Symbol() + "]", "CENA_BRUTTO4", IloscMiejscCena.GridColumnType);

            if (Faktura.JestSprzedazMagazyn)
            {
                AddColumn("Ostatnia cena zakupu brutto [zł]", "CENA_ZAKUPU_OSTATNIA", IloscMiejscCena.GridColumnType);
                AddColumn("Średnia cena zakupu brutto [zł]", "CENA_ZAKUPU_SREDNIA", IloscMiejscCena.GridColumnType);
                AddColumn("Średnia cena zakupu brutto z ostatnich dostaw [zł]", "CENA_ZAKUPU_SREDNIA_OSTATNIA_BRUTTO", IloscMiejscCena.GridColumnType);
                AddColumn("Narzut [%]", "NARZUT", GridColumnType.Percent);
                AddColumn("Zestaw", "SKLADNIKI", GridColumnType.Boolean);
                AddColumn("JM", "IDENTYFIKATOR", "JM", GridColumnType.Text);
                // The column type is the PrecyzjaJM setting plus 7, cast to GridColumnType. A
                // setting of 2 selects the enum member whose value is 9, and the default 0 selects
                // member 7. The same rule is used for the warning level column.
                AddColumn("Ilość", "STAN_AKTUALNY", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaJM", 0) + 7));
                AddColumn("Stan ostrzegawczy", "STAN_MINIMALNY", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaJM", 0) + 7));
            }
            else
            {
                AddColumn("JM", "IDENTYFIKATOR", "JM", GridColumnType.Text);
                // JM is added in both branches, so the JM_IDENTYFIKATOR key in each
                // default-visible list refers to an existing column in either mode.
                AddColumn("STAN_MINIMALNY");
            }

            AddColumn("Ostatnia data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
            AddColumn("Ostatnia data zakupu", "DATA_ZAKUPU", GridColumnType.Date);
            AddColumn("GTU", "GTU", new GTU(false));
            AddColumn("Procedura", "PROCEDURA", new Procedura(false));
            // The four-argument form shows NAZWA from the FUNDUSZ table, reached through the
            // ID_FUNDUSZ key.
            AddColumn("Podlega FPPRS", "NAZWA", "ID_FUNDUSZ", "FUNDUSZ", GridColumnType.Text);
            AddColumn("Podlega FOR", "PODLEGA_FOR", GridColumnType.Boolean);
            AddColumn("ID_VAT");

            // The repricing option opens EditorKartotekaPrzecena with the EditCopy action and the
            // Ctrl+B shortcut.
            AddOption(typeof(EditorKartotekaPrzecena), OptionActions.EditCopy, "PRZECENA", "przecena.png", "Przeceń towary lub usługi...", "B,Control", "Kliknij, aby przecenić zaznaczone towary lub usługi...");

            // Here the base class adds nothing. Because the call sits at this point, an overriding
            // class's button lands right after the repricing option and before the separators and
            // options below.
            DodajPrzyciskDokumentu();

            SetLeftTopTreeCategory("Kategorie", "IDENTYFIKATOR", "KARTOTEKA_KATEGORIA", "", "", "kartotekikategorie.png", typeof(EditorTowaryUslugiKategorie));
            // This document preview is added in both modes. In the flag mode, five more previews
            // are added after it.
            AddGridPreview(new BrowserKartotekiDokumenty(null));

            if (Faktura.JestSprzedazMagazyn)
            {
                AddOptionSeparator();

                AddOption(HistoriaObrotowClick, "HISTORIA_OBROTOW", "historiaobrotow.png", "Historia obrotu towarem...", "H,Control", "", true);
                AddOption(HistoriaDostawClick, "HISTORIA_DOSTAW", "historiadostaw.png", "Historia ostatnich dostaw...", "D,Control", "", true);
                AddOptionSeparator();
                // Options[Options.Count - 1] is the separator just added, so it is the one that
                // gets Tag 1. The same is done for the second separator but not for the first.
                Options[Options.Count - 1].Tag = 1;
                // The option is kept in optionUkryj so that its click handler can flip it. Its
                // initial state is read from the same fKartoteki/UkryjKartoteki setting that
                // OpenGrid reads.
                optionUkryj = AddOption(UkryjZeroweClick, "Ukrywaj niedostępne", "zero.png", "Ukrywaj towary niedostępne", "I,Control", "");
                optionUkryj.Check = Settings.ReadBool("fKartoteki", "UkryjKartoteki", false);
                AddOption(typeof(Classes.Faktura.BrowserStanyNaDzien), OptionActions.Open, "STANY_NA_DZIEN", "calendar.png", "Stany na dzień...", "E,Control");
                AddOption(typeof(Classes.Faktura.BrowserZestawienieMagazynu), OptionActions.Open, "ZESTAWIENIE_MAGAZYNU", "zestawieniemagazynu.png", "Zestawienie magazynu...", "M,Control");
                AddOptionSeparator();
                Options[Options.Count - 1].Tag = 1;
                // The refresh option is added without a shortcut.
                AddOption(OdswiezStanyClick, "ODSWIEZ_STANY", "refresh.png", "Odśwież stany magazynowe");

                AddGridPreview(new GridHistoriaObrotow());
                AddGridPreview(new GridHistoriaDostaw());
                AddGridPreview(new BrowserSkladniki());
                AddGridPreview(new BrowserCennikiKontrahenci());
                AddGridPreview(new BrowserTytulyAllegro());

                // In this mode the default visible columns also include KOD and STAN_AKTUALNY. The
                // other mode shows neither.
                SetDefaultVisible("IDENTYFIKATOR, KOD, NAZWA, CENA1, VAT_IDENTYFIKATOR, CENA_BRUTTO1, STAN_AKTUALNY, JM_IDENTYFIKATOR");

                AddPrint("Etykiety towarowe", typeof(WydrukEtykietyTowarowe));
            }
            else
            {
                SetDefaultVisible("IDENTYFIKATOR, NAZWA, CENA1, VAT_IDENTYFIKATOR, CENA_BRUTTO1, JM_IDENTYFIKATOR");
            }

            EnableAttributes();
        }

        /// <summary>
        /// Metoda otwiera dane w przeglądarce.
        /// </summary>
        public override void OpenGrid()
        {
            // The filter is set only in the flag mode. With the setting on and PrecyzjaJM 2, a
            // stock of 0.004 rounds to 0.00 and the row is hidden, while any row with USLUGA =
            // TRUE stays visible. Setting an empty clause when the setting is off clears a filter
            // left from an earlier opening.
            if (Faktura.JestSprzedazMagazyn)
            {
                // wyświetlanie tylko aktywnych towarów
                if (Settings.ReadBool("fKartoteki", "UkryjKartoteki", false))
                    SetWhere(FromClause.Where, "(ROUND(STAN_AKTUALNY, " + Settings.ReadInt("Ogolne", "PrecyzjaJM", 0).ToString() + ") > 0 OR USLUGA = TRUE)");
                else
                    SetWhere(FromClause.Where, "");
            }

            // The base call runs after the filter has been chosen, so it opens the grid with the
            // clause just set.
            base.OpenGrid();
        }

        /// <summary>
        /// Metoda dodaje przycisk do tworzenia dokumentów z towarów (w klasach pochodnych).
        /// </summary>
        protected virtual void DodajPrzyciskDokumentu()
        {
        }

        /// <summary>
        /// Metoda ukrywa/pokazuje niedostępne towary.
        /// </summary>
        private void UkryjZeroweClick(System.Object sender, System.EventArgs e)
        {
            // OpenGrid reads the saved setting, not optionUkryj. That is why the new state must be
            // written before Open() is called, or the grid would reopen with the old filter.
            this.optionUkryj.Check = !this.optionUkryj.Check;
            Settings.WriteBool("fKartoteki", "UkryjKartoteki", this.optionUkryj.Check);

            Open();
        }

        /// <summary>
        /// Metoda przelicza stany magazynowe.
        /// </summary>
        private void OdswiezStanyClick(System.Object sender, System.EventArgs e)
        {
            // The stock is recalculated before the grid is reopened, so the reloaded rows carry
            // the new values. The message is shown only after both steps have run.
            Magazyn.PrzeliczStanyMagazynowe();

            Open();

            Controller.Information("Stany magazynowe zostały odświeżone.");
        }


        /// <summary>
        /// Metoda wyświetla historię obrotu wybranym towarem.
        /// </summary>
        private void HistoriaObrotowClick(object sender, System.EventArgs e)
        {
            // A value of 0 from Utils.ToLong stops the action with a warning. Otherwise a new
            // history grid, filtered by the row's ID_KARTOTEKA, is opened with false as the second
            // argument, whereas EditorInwentaryzacjaPozycja passes true.
            if (Utils.ToLong(Row["ID_KARTOTEKA"]) == 0)
                Controller.Warning("Nie można spawdzić historii obrotu zaznaczonego towaru ponieważ nie został on wskazany z listy towarów.");
            else
                Controller.BrowserOpen(new GridHistoriaObrotow() { FilterId = Utils.ToLong(Row["ID_KARTOTEKA"]) }, false);
        }

        /// <summary>
        /// Metoda wyświetla historię dostaw wybranym towarem.
        /// </summary>
        private void HistoriaDostawClick(object sender, System.EventArgs e)
        {
            // This follows the same check as HistoriaObrotowClick, but opens the delivery history
            // grid filtered by the row's ID_KARTOTEKA.
            if (Utils.ToLong(Row["ID_KARTOTEKA"]) == 0)
                Controller.Warning("Nie można spawdzić historii dostaw zaznaczonego towaru ponieważ nie został on wskazany z listy towarów.");
            else
                Controller.BrowserOpen(new GridHistoriaDostaw() { FilterId = Utils.ToLong(Row["ID_KARTOTEKA"]) }, false);
        }

        /// <summary>
        /// Metoda wywołuje zmianę koloru wiersza.
        /// </summary>
        /// <param name="dataRow">Wiersz z danymi.</param>
        /// <param name="backColor">Kolor tła.</param>
        /// <param name="foreColor">Kolor tekstu.</param>
        public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
        {
            // Both out values start empty, so every path assigns them as C# requires. Rows that
            // are not flagged keep empty colours.
            foreColor = "";
            backColor = "";

            // czerwone pojawiają się towary, których stan ostrzegawczy jest wyższy niż aktualnie zalegający w magazynie
            if (Faktura.JestSprzedazMagazyn)
            {
                // A row with STAN_AKTUALNY 3 and STAN_MINIMALNY 5 turns red. Equal values of 5 and
                // 5 do not. A null STAN_MINIMALNY skips the comparison, so that row never turns
                // red.
                if (dataRow["STAN_MINIMALNY"] != System.DBNull.Value && Utils.ToDecimal(dataRow["STAN_AKTUALNY"]) < Utils.ToDecimal(dataRow["STAN_MINIMALNY"]))
                    foreColor = "red";
            }
        }

        /// <summary>
        /// Metoda wykonywana po wklejeniu danych do tabeli.
        /// </summary>
        /// <param name="identities">Identyfikatory wklejonych rekordów.</param>
        public override void AfterPaste(System.Collections.ObjectModel.Collection<long> identities)
        {
            // zerujemy daty oraz stany na chwilę ich inicjalizacji
            DataBase.Command(
                "UPDATE KARTOTEKA SET " +
                "DATA_SPRZEDAZY = NULL, " +
                "DATA_ZAKUPU = NULL, " +
                "STAN_NA_DZIEN = NULL, " +
                "CENA_ZAKUPU_OSTATNIA_NETTO = NULL, " +
                "CENA_ZAKUPU_SREDNIA_NETTO = NULL, " +
                "CENA_ZAKUPU_SREDNIA_OSTATNIA_NETTO = NULL, " +
                "CENA_ZAKUPU_OSTATNIA = NULL, " +
                "CENA_ZAKUPU_SREDNIA = NULL, " +
                "CENA_ZAKUPU_SREDNIA_OSTATNIA_BRUTTO = NULL, " +
                "PRZYCHOD = NULL, " +
                "ROZCHOD = NULL, " +
                "DATA_UZYCIA = NULL, " +
                "DATA = NOW " +
                "WHERE ID_KARTOTEKA IN (" + DataFunctions.GetIdentities(identities) + ")");
        }
    }
}

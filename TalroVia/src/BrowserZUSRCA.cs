/*
 * Defines a grid view over the ZUS_RCA table: the constructor sets the title, icon and table name,
 * registers one column per RCA field and then calls Create(). Each column header starts with its
 * field key followed by a Polish description of the field. Open adds no behaviour of its own and
 * hands straight to the base grid.
 */
using System;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// Przeglądarka danych wyciągniętych z ZUS - sekcja RCA.
    /// </summary>
    public class BrowserZUSRCA : Grid
    {
        /// <summary>
        /// Configures the whole view in one pass. The title, image and table name are set first,
        /// then all columns are added in the order shown, and Create() runs only after the full
        /// column set exists.
        /// </summary>
        public BrowserZUSRCA()
        {
            TableName = "";
            Title = "ZUS_RCA";
            ImageFileName = "update.png";
            TableName = "ZUS_RCA";
            // The second argument is the field key and always matches the prefix of the header
            // text; for example, "A_p4" pairs with "A_p4: Numer PESEL lub paszportu". Only this
            // column and the next two (surname and first name) use GridColumnType.String.
            AddColumn("A_p4: Numer PESEL lub paszportu", "A_p4", GridColumnType.String);
            AddColumn("A_p1: Nazwisko", "A_p1", GridColumnType.String);
            AddColumn("A_p2: Imię pierwsze", "A_p2", GridColumnType.String);
            // From here to the end of the list every column uses GridColumnType.NotRelevant. That
            // includes the identifier-type flag and all the contribution amounts.
            AddColumn("A_p3: Rodzaj identyfikatora (P - PESEL, 2 - Paszport)", "A_p3", GridColumnType.NotRelevant);
            AddColumn("B_p1_p1: Kod tytułu ubezpieczenia (4 znaki)", "B_p1_p1", GridColumnType.NotRelevant);
            AddColumn("B_p1_p2: Prawo do emerytury/renty (0/1)", "B_p1_p2", GridColumnType.NotRelevant);
            AddColumn("B_p1_p3: Stopień niepełnosprawności (0/1)", "B_p1_p3", GridColumnType.NotRelevant);
            // Working time is held as two fields, a numerator and a denominator. A half-time post
            // would read 1 in B_p3_p1 and 2 in B_p3_p2.
            AddColumn("B_p3_p1: Wymiar czasu pracy (licznik)", "B_p3_p1", GridColumnType.NotRelevant);
            AddColumn("B_p3_p2: Wymiar czasu pracy (mianownik)", "B_p3_p2", GridColumnType.NotRelevant);
            AddColumn("B_p4: Podstawa wymiaru (Emeryt/Renta)", "B_p4", GridColumnType.NotRelevant);
            AddColumn("B_p5: Podstawa wymiaru (Chorobowe)", "B_p5", GridColumnType.NotRelevant);
            AddColumn("B_p6: Podstawa wymiaru (Wypadkowe)", "B_p6", GridColumnType.NotRelevant);
            // B_p7 to B_p26 repeat the same four insurance types (pension, disability, sickness,
            // accident) for each payer in turn. The order is the insured person, then the payer,
            // the state budget, PFRON and the Church Fund.
            AddColumn("B_p7: Kwota składki na ubezp. emerytalne", "B_p7", GridColumnType.NotRelevant);
            AddColumn("B_p8: Kwota składki na ubezp. rentowe", "B_p8", GridColumnType.NotRelevant);
            AddColumn("B_p9: Kwota składki na ubezp. chorobowe", "B_p9", GridColumnType.NotRelevant);
            AddColumn("B_p10: Kwota składki na ubezp. wypadkowe (ubezpieczony)", "B_p10", GridColumnType.NotRelevant);
            AddColumn("B_p11: Kwota składki na ubezp. emerytalne (płatnik)", "B_p11", GridColumnType.NotRelevant);
            AddColumn("B_p12: Kwota składki na ubezp. rentowe (płatnik)", "B_p12", GridColumnType.NotRelevant);
            AddColumn("B_p13: Kwota składki na ubezp. chorobowe (płatnik)", "B_p13", GridColumnType.NotRelevant);
            AddColumn("B_p14: Kwota składki na ubezp. wypadkowe (płatnik)", "B_p14", GridColumnType.NotRelevant);
            AddColumn("B_p15: Kwota składki na ubezp. emerytalne (budżet państwa)", "B_p15", GridColumnType.NotRelevant);
            AddColumn("B_p16: Kwota składki na ubezp. rentowe (budżet państwa)", "B_p16", GridColumnType.NotRelevant);
            AddColumn("B_p17: Kwota składki na ubezp. chorobowe (budżet państwa)", "B_p17", GridColumnType.NotRelevant);
            AddColumn("B_p18: Kwota składki na ubezp. wypadkowe (budżet państwa)", "B_p18", GridColumnType.NotRelevant);
            AddColumn("B_p19: Kwota składki na ubezp. emerytalne (PFRON)", "B_p19", GridColumnType.NotRelevant);
            AddColumn("B_p20: Kwota składki na ubezp. rentowe (PFRON)", "B_p20", GridColumnType.NotRelevant);
            AddColumn("B_p21: Kwota składki na ubezp. chorobowe (PFRON)", "B_p21", GridColumnType.NotRelevant);
            AddColumn("B_p22: Kwota składki na ubezp. wypadkowe (PFRON)", "B_p22", GridColumnType.NotRelevant);
            AddColumn("B_p23: Kwota składki na ubezp. emerytalne (Fundusz Kościelny)", "B_p23", GridColumnType.NotRelevant);
            AddColumn("B_p24: Kwota składki na ubezp. rentowe (Fundusz Kościelny)", "B_p24", GridColumnType.NotRelevant);
            AddColumn("B_p25: Kwota składki na ubezp. chorobowe (Fundusz Kościelny)", "B_p25", GridColumnType.NotRelevant);
            AddColumn("B_p26: Kwota składki na ubezp. wypadkowe (Fundusz Kościelny)", "B_p26", GridColumnType.NotRelevant);
            AddColumn("B_p27: Kwota składki na ubezp. Fundusz Emerytur Pomostowych", "B_p27", GridColumnType.NotRelevant);
            AddColumn("B_p28: Kwota wpłaty na PPK (finans. przez pracodawcę)", "B_p28", GridColumnType.NotRelevant);
            // B_p29 is labelled as the total of the social insurance contributions. The grid only
            // shows the stored value and does not recompute it from the columns above.
            AddColumn("B_p29: Łączna kwota składek na ubezp. społeczne", "B_p29", GridColumnType.NotRelevant);
            // Section C holds the health insurance fields: the base, the contribution and its
            // financing sources, and the amount by which the base is reduced.
            AddColumn("C_p1: Podstawa wymiaru składek na ubezp. zdrowotne", "C_p1", GridColumnType.NotRelevant);
            AddColumn("C_p2: Składka zdrowotna finans. przez Fundusz Kościelny", "C_p2", GridColumnType.NotRelevant);
            AddColumn("C_p3: Składka zdrowotna finans. z budżetu państwa", "C_p3", GridColumnType.NotRelevant);
            AddColumn("C_p4: Kwota składki na ubezp. zdrowotne", "C_p4", GridColumnType.NotRelevant);
            AddColumn("C_p5: Kwota obniżenia podstawy wymiaru składki zdrowotnej", "C_p5", GridColumnType.NotRelevant);
            Create();
        }

        /// <summary>
        /// Adds nothing beyond the base grid's Open. It is the place to hook extra steps that must
        /// run when the view opens.
        /// </summary>
        public override void Open()
        {
            base.Open();
        }
    }
}

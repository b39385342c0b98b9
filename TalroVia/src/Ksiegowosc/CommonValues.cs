/*
 * Code lists for the accounting screens, each a collection of DataFieldListItem pairs of numeric
 * code and Polish label, with public constants naming the codes so other code can compare stored
 * values. DomyslneWartosciKsiegowe reads Settings to work out the current kind of period, the year
 * and the period, and from them the date suggested for a new entry. A few static helpers turn
 * given values into list codes: a book column number, a flat-rate text, or a kind of cash or bank
 * operation.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
	public class TypZdarzenia : Collection<DataFieldListItem>
	{
		public const int Przychod = 1;

		public const int Rozchod = 2;

		public const int Remanent = 3;

		/// <summary>
		/// ProceduraMarzy has a constant but no entry in the list, so it never appears among the
		/// choices.
		/// </summary>
		public const int ProceduraMarzy = 71;

		public TypZdarzenia()
		{
			Add(new DataFieldListItem(1L, "Przychód"));
			Add(new DataFieldListItem(2L, "Rozchód"));
			Add(new DataFieldListItem(3L, "Remanent"));
		}
	}

	public class SposobPodpowiadaniaDat : Collection<DataFieldListItem>
	{
		/// <summary>
		/// Code 1 is not used here, and DataKsiegowa treats Aktualna and any code it does not know,
		/// 1 included, as today.
		/// </summary>
		public const int Aktualna = -1;

		public const int Ostatnia = 0;

		public const int PierwszyDzien = 2;

		public const int OstatniDzien = 3;

		public SposobPodpowiadaniaDat()
		{
			Add(new DataFieldListItem(-1L, "Aktualna data"));
			Add(new DataFieldListItem(0L, "Ostatnio wpisana"));
			Add(new DataFieldListItem(2L, "Pierwszy dzień ustawionego okresu"));
			Add(new DataFieldListItem(3L, "Ostatni dzień ustawionego okresu"));
		}
	}

	public class SposobPobieraniaAdresu : Collection<DataFieldListItem>
	{
		public const int PelenAdres = -1;

		public const int TylkoMiejscowosc = 0;

		public SposobPobieraniaAdresu()
		{
			Add(new DataFieldListItem(0L, "Tylko miejscowość"));
			Add(new DataFieldListItem(-1L, "Pełny adres"));
		}
	}

	public static class DomyslneWartosciKsiegowe
	{
		/// <summary>
		/// Kind, year and period are read once up front so every branch works from the same values.
		/// The default setting 0 means Ostatnia, so with no preference stored the last entered date
		/// is suggested, and without that the first day of the current period.
		/// </summary>
		public static DateTime DataKsiegowa()
		{
			OkresKsiegowy biezacyOkresKsiegowy = BiezacyOkresKsiegowy;
			int rok = Rok;
			int okres = Okres;
			switch (Settings.ReadInt("Preferencje", "PodpowiadajDaty", 0L))
			{
			case SposobPodpowiadaniaDat.Ostatnia:
				return Settings.ReadDate("Ksiega", "OstatniaWpisanaData", PierwszyDzienOkresu(biezacyOkresKsiegowy, rok, okres));
			case SposobPodpowiadaniaDat.PierwszyDzien:
				return PierwszyDzienOkresu(biezacyOkresKsiegowy, rok, okres);
			case SposobPodpowiadaniaDat.OstatniDzien:
				return OstatniDzienOkresu(biezacyOkresKsiegowy, rok, okres);
			// Reached for Aktualna (-1) and for any other stored code, giving today's date without
			// a time part.
			default:
				return DateTime.Now.Date;
			}
		}

		/// <summary>
		/// True for period 1 of any kind, so month 1 and quarter 1 alike.
		/// </summary>
		public static bool PierwszyOkres()
		{
			return Okres == 1;
		}

		/// <summary>
		/// Every kind but quarterly is checked against 12, the yearly kind included.
		/// </summary>
		public static bool OstatniOkres()
		{
			if (BiezacyOkresKsiegowy != OkresKsiegowy.Kwartalny)
			{
				return Okres == 12;
			}
			return Okres == 4;
		}

		/// <summary>
		/// Year and period are stored per kind of period, under keys built from the enum member's
		/// name, so switching kind brings back that kind's own values; the year defaults to the
		/// current one.
		/// </summary>
		public static int Rok
		{
			get
			{
				return Settings.ReadInt("VAT", "Rok" + BiezacyOkresKsiegowy.ToString(), DateTime.Now.Year);
			}
		}

		public static int Okres
		{
			get
			{
				OkresKsiegowy okresKsiegowy = BiezacyOkresKsiegowy;
				// The default is the current month, or for quarters its quarter: month 8 gives (8
				// - 1) / 3 + 1 = 3.
				int domyslnyOkres = ((okresKsiegowy == OkresKsiegowy.Kwartalny) ? ((DateTime.Now.Month - 1) / 3 + 1) : DateTime.Now.Month);
				int zapisanyOkres = Settings.ReadInt("VAT", "Okres" + okresKsiegowy.ToString(), domyslnyOkres);
				if (okresKsiegowy == OkresKsiegowy.Kwartalny && (zapisanyOkres < 1 || zapisanyOkres > 4))
				{
					return domyslnyOkres;
				}
				// Only the monthly kind is checked against 1–12; for the yearly or any other kind the
				// stored period is returned without a range check.
				if (okresKsiegowy == OkresKsiegowy.Miesieczny && (zapisanyOkres < 1 || zapisanyOkres > 12))
				{
					return domyslnyOkres;
				}
				return zapisanyOkres;
			}
		}

		/// <summary>
		/// Stored as an int and cast, so a stored value that matches no member still gets through
		/// and falls to the default branches of the date helpers below.
		/// </summary>
		private static OkresKsiegowy BiezacyOkresKsiegowy => (OkresKsiegowy)Settings.ReadInt("Ksiega", "Rodzaj", 0L);

		/// <summary>
		/// An okres outside 1 to 12 for the monthly kind or 1 to 4 for the quarterly kind would
		/// make the DateTime constructor throw, and Okres keeps it in range for those two kinds.
		/// Quarter 2 starts in month 2 * 3 - 2 = 4.
		/// </summary>
		private static DateTime PierwszyDzienOkresu(OkresKsiegowy okresKsiegowy, int rok, int okres)
		{
			switch (okresKsiegowy)
			{
			case OkresKsiegowy.Miesieczny:
				return new DateTime(rok, okres, 1);
			case OkresKsiegowy.Kwartalny:
				return new DateTime(rok, okres * 3 - 2, 1);
			default:
				return new DateTime(rok, 1, 1);
			}
		}

		/// <summary>
		/// The last day is the first of the next month minus one day, which copes with month
		/// lengths and leap years: quarter 4 gives month 12, one month on is the first day of the
		/// next year, and one day back is day 31 of month 12.
		/// </summary>
		private static DateTime OstatniDzienOkresu(OkresKsiegowy okresKsiegowy, int rok, int okres)
		{
			switch (okresKsiegowy)
			{
			case OkresKsiegowy.Miesieczny:
				return new DateTime(rok, okres, 1).AddMonths(1).AddDays(-1.0);
			case OkresKsiegowy.Kwartalny:
				return new DateTime(rok, okres * 3, 1).AddMonths(1).AddDays(-1.0);
			default:
				return new DateTime(rok, 12, 31);
			}
		}
	}

	/// <summary>
	/// Brak has no list entry, so the list offers only the three real schemes.
	/// </summary>
	public class RodzajNumeracji : Collection<DataFieldListItem>
	{
		public const int Brak = 0;

		public const int Miesieczna = 1;

		public const int Kwartalna = 2;

		public const int Roczna = 3;

		public RodzajNumeracji()
		{
			Add(new DataFieldListItem(1L, "Miesięczna"));
			Add(new DataFieldListItem(2L, "Kwartalna"));
			Add(new DataFieldListItem(3L, "Roczna"));
		}
	}

	/// <summary>
	/// These codes differ from RodzajNumeracji: here Roczna is 2, there it is 3, so stored values
	/// of the two types must not be mixed.
	/// </summary>
	public class RodzajNumeracjiDokumentow : Collection<DataFieldListItem>
	{
		public const int Brak = 0;

		public const int Miesieczna = 1;

		public const int Roczna = 2;

		public RodzajNumeracjiDokumentow()
		{
			Add(new DataFieldListItem(0L, "Brak"));
			Add(new DataFieldListItem(1L, "Miesięczna"));
			Add(new DataFieldListItem(2L, "Roczna"));
		}
	}

	public class RodzajDowoduWewnetrznego : Collection<DataFieldListItem>
	{
		public const int Przychodowy = 1;

		public const int Kosztowy = 2;

		public const int PRZYCHODOWY = Przychodowy;

		public const int ROZCHODOWY = Kosztowy;

		public RodzajDowoduWewnetrznego()
		{
			Add(new DataFieldListItem(1L, "Przychodowy"));
			Add(new DataFieldListItem(2L, "Kosztowy"));
		}
	}

	public class RodzajNotyKsiegowej : Collection<DataFieldListItem>
	{
		public const int Uznanie = 1;

		public const int Obciazenie = 2;

		public RodzajNotyKsiegowej()
		{
			Add(new DataFieldListItem(1L, "Uznanie"));
			Add(new DataFieldListItem(2L, "Obciążenie"));
		}
	}

	public class RodzajOperacjiKasaBank : Collection<DataFieldListItem>
	{
		public const int PrzelewPrzychodzacy = 1;

		public const int PrzelewWychodzacy = 2;

		public const int WplataGotowkowa = 3;

		public const int WyplataGotowkowa = 4;

		public RodzajOperacjiKasaBank()
		{
			Add(new DataFieldListItem(1L, "Przelew przychodzący"));
			Add(new DataFieldListItem(2L, "Przelew wychodzący"));
			Add(new DataFieldListItem(3L, "Wpłata gotówkowa"));
			Add(new DataFieldListItem(4L, "Wypłata gotówkowa"));
		}

		/// <summary>
		/// True only for codes 1 and 3, the incoming transfer and the cash deposit; 2, 4 and any
		/// other code give false.
		/// </summary>
		public static bool JestWplata(int rodzaj)
		{
			if (rodzaj != PrzelewPrzychodzacy)
			{
				return rodzaj == WplataGotowkowa;
			}
			return true;
		}
	}

	public class KolumnaPrzychoduKsiega : Collection<DataFieldListItem>
	{
		public const int Brak = 0;

		public const int WartoscSprzedanychTowarowUslug = 1;

		public const int PozostalePrzychody = 2;

		public KolumnaPrzychoduKsiega()
		{
			Add(new DataFieldListItem(0L, ""));
			Add(new DataFieldListItem(1L, "Wartość sprzedanych towarów i usług"));
			Add(new DataFieldListItem(2L, "Pozostałe przychody"));
		}

		/// <summary>
		/// Code of a column given by its number in the book (7 and 8 for income, 10 to 13, 15 and 16
		/// for expenses; these numbers never clash, so both kinds go through here). Any other value is
		/// taken as a code already and returned as it is.
		/// </summary>
		public static int Kolumna(int numer)
		{
			// Income and expense codes overlap, since 7 and 10 both give 1, so the caller must
			// know which list the result belongs to.
			switch (numer)
			{
				case 7:
					return WartoscSprzedanychTowarowUslug;
				case 8:
					return PozostalePrzychody;
				case 10:
					return KolumnaRozchoduKsiega.ZakupTowarowHandlowychMaterialow;
				case 11:
					return KolumnaRozchoduKsiega.KosztyUboczneZakupu;
				case 12:
					return KolumnaRozchoduKsiega.WynagrodzeniaGotowceNaturze;
				case 13:
					return KolumnaRozchoduKsiega.PozostaleWydatki;
				case 15:
					return KolumnaRozchoduKsiega.Kolumna15;
				case 16:
					return KolumnaRozchoduKsiega.WartoscKosztowDzialalnosciBadawczoRozwojowej;
				default:
					return numer;
			}
		}
	}

	public class KolumnaRozchoduKsiega : Collection<DataFieldListItem>
	{
		public const int Brak = 0;

		public const int ZakupTowarowHandlowychMaterialow = 1;

		public const int KosztyUboczneZakupu = 2;

		public const int WynagrodzeniaGotowceNaturze = 3;

		public const int PozostaleWydatki = 4;

		public const int Kolumna15 = 5;

		public const int WartoscKosztowDzialalnosciBadawczoRozwojowej = 6;

		public KolumnaRozchoduKsiega()
		{
			Add(new DataFieldListItem(0L, ""));
			Add(new DataFieldListItem(1L, "Zakup towarów handlowych i materiałów wg cen zakupu"));
			Add(new DataFieldListItem(2L, "Koszty uboczne zakupu"));
			Add(new DataFieldListItem(3L, "Wynagrodzenia w gotówce i w naturze"));
			Add(new DataFieldListItem(4L, "Pozostałe wydatki"));
			Add(new DataFieldListItem(5L, "Kolumna numer 15"));
			Add(new DataFieldListItem(6L, "Wartość kosztów działalności badawczo-rozwojowej"));
		}
	}

	/// <summary>
	/// Codes are not in rate order, and the list is built in rising rate order rather than by code.
	/// Code 6 (Stawka200) has no entry, so Stawka can never return it.
	/// </summary>
	public class StawkaRyczaltu : Collection<DataFieldListItem>
	{
		public const int Brak = 0;

		public const int Stawka30 = 1;

		public const int Stawka55 = 2;

		public const int Stawka85 = 3;

		public const int Stawka100 = 4;

		public const int Stawka170 = 5;

		public const int Stawka200 = 6;

		public const int Stawka125 = 7;

		public const int Stawka150 = 8;

		public const int Stawka140 = 9;

		public const int Stawka120 = 10;

		public StawkaRyczaltu()
		{
			Add(new DataFieldListItem(0L, "Brak"));
			Add(new DataFieldListItem(1L, "3,0%"));
			Add(new DataFieldListItem(2L, "5,5%"));
			Add(new DataFieldListItem(3L, "8,5%"));
			Add(new DataFieldListItem(4L, "10%"));
			Add(new DataFieldListItem(10L, "12%"));
			Add(new DataFieldListItem(7L, "12,5%"));
			Add(new DataFieldListItem(9L, "14%"));
			Add(new DataFieldListItem(8L, "15%"));
			Add(new DataFieldListItem(5L, "17%"));
		}

		/// <summary>
		/// Code of the rate given as text, as the list shows it ("8,5%"; "8,5", "8.5" and "8,5 %" too).
		/// A text that names no rate of the list gives Brak.
		/// </summary>
		public static int Stawka(string stawka)
		{
			CultureInfo polski = CultureInfo.GetCultureInfo("pl-PL");
			decimal wartosc;
			// Null becomes empty and fails to parse, giving Brak. The text is made Polish-style
			// first: "8.5 %" loses the sign, gets a comma and is trimmed to "8,5", which pl-PL
			// reads as 8.5.
			if (!decimal.TryParse((stawka ?? "").Replace("%", "").Replace('.', ',').Trim(), NumberStyles.Number, polski, out wartosc))
			{
				return Brak;
			}
			foreach (DataFieldListItem item in new StawkaRyczaltu())
			{
				decimal pozycja;
				// Labels are parsed the same way and compared as numbers, so "12", "12,0" and
				// "12%" all match the label "12%" and return its code 10.
				if (decimal.TryParse(item.Value.Replace("%", ""), NumberStyles.Number, polski, out pozycja) && pozycja == wartosc)
				{
					return int.Parse(item.Key);
				}
			}
			return Brak;
		}
	}

	public class MetodaAmortyzacji : Collection<DataFieldListItem>
	{
		public const int Liniowa = 0;

		public const int Degresywna = 1;

		public const int Jednorazowa = 2;

		public MetodaAmortyzacji()
		{
			Add(new DataFieldListItem(0L, "Liniowa"));
			Add(new DataFieldListItem(1L, "Degresywna"));
			Add(new DataFieldListItem(2L, "Jednorazowa"));
		}
	}
}

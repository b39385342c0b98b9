/*
 * Builds month-based payroll exports from WYPLATA rows joined to contracts and employees: a
 * comma-separated list of bank transfers and a PPK XML declaration, plus two small payroll
 * editors. EksportPrzelewowBankowych validates company settings first, then builds one line per
 * transfer, starting from the seven common fields of NowyPrzelew and appending the rest in a fixed
 * order that Formatuj relies on to decide which fields to quote. Account numbers are reduced to
 * digits and names and addresses to an allowed uppercase character set before being written.
 * EksportPPK emits one participant element per PPK-flagged payroll row of the same year and month.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
	#region Eksporty przelewow
	/// <summary>
	/// Produces one transfer line per employee paid by transfer, optionally followed by one ZUS
	/// line and one tax line, all for the year and month given to the constructor.
	/// </summary>
	public class EksportPrzelewowBankowych
	{
		private readonly int rok;
		private readonly int miesiac;

		public EksportPrzelewowBankowych(int rok, int miesiac)
		{
			this.rok = rok;
			this.miesiac = miesiac;
		}

		/// <summary>
		/// Lines are written in the order payouts, ZUS, taxes; with all three flags false an empty
		/// file is still written. Every validation throws before File.WriteAllLines, including the
		/// per-employee account check, so a failed export writes nothing.
		/// </summary>
		public void Utworz(string nazwa, bool wyplaty, bool zus, bool podatki)
		{
			SprawdzKonfiguracje(zus, podatki);

			List<string> przelewy = new List<string>();
			if (wyplaty) 
			{
				DodajWyplaty(przelewy);
			}
			if (zus)
			{
				DodajZUS(przelewy);
			}
			if (podatki)
			{
				DodajPodatki(przelewy);
			}

			File.WriteAllLines(nazwa, przelewy.ToArray(), Encoding.ASCII);
		}

		/// <summary>
		/// The employer account is required even for ZUS-only or tax-only exports, because it is
		/// the sender of every transfer. NIP and REGON are checked only when a ZUS or tax line will
		/// be built, since only those lines embed them.
		/// </summary>
		private void SprawdzKonfiguracje(bool zus, bool podatki)
		{
			if (KontoPracodawcy() == "")
			{
				throw new ApplicationException("Nie zdefiniowano numeru konta pracodawcy. Uzupełnij numer konta w Konfiguracji w zakładce \"Dane firmy\".");
			}

			if (zus && KontoZUS() == "")
			{
				throw new ApplicationException("Nie zdefiniowano indywidualnego numeru konta płatnika ZUS. Uzupełnij numer konta w Konfiguracji w zakładce \"Dane firmy\".");
			}			
			if (podatki && KontoPodatkowe() == "")
			{
				throw new ApplicationException("Nie zdefiniowano numeru konta urzędu skarbowego. Uzupełnij numer konta podatkowego w Konfiguracji w zakładce \"Dane firmy\".");
			}
            if (zus | podatki)
            {
                if (Settings.ReadString("DaneFirmy", "NIP", "").Trim() == "")
                {
                    throw new ApplicationException("Nie zdefiniowano numeru NIP. Uzupełnij numer NIP w Konfiguracji w zakładce \"Dane firmy\".");
                }
                if (Settings.ReadString("DaneFirmy", "REGON", "").Trim() == "")
                {
                    throw new ApplicationException("Nie zdefiniowano numeru REGON. Uzupełnij numer REGON w Konfiguracji w zakładce \"Dane firmy\".");
                }
            }
		}

		private void DodajWyplaty(List<string> przelewy)
		{
			// Rows are ordered by surname then first name, which sets the order of payout lines in
			// the output.
			DataTable dt = DataBase.Select("W.ID_WYPLATA, W.WYPLATA, W.ID_PLATNOSC, P.ID_PRACOWNIK, P.IMIE, P.NAZWISKO, P.ADRES, P.KOD_POCZTOWY, P.MIEJSCOWOSC, P.KONTO",
				"((WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK)", 
				string.Format("W.ROK = {0} AND W.MIESIAC = {1}", rok, miesiac),
				"P.NAZWISKO, P.IMIE", "", 0, 0);

			foreach (DataRow dr in dt.Rows)
			{
				// Only rows whose ID_PLATNOSC is 1 become transfers; other rows are skipped
				// without any account check.
				if (Utils.ToInt(dr["ID_PLATNOSC"]) == 1)
				{
					// The account is compared after reduction to digits, so a number stored with
					// spaces or dashes passes as long as it contains digits.
					if (Konto(dr["KONTO"]) == "")
					{
						throw new ApplicationException(string.Format("Nie zdefiniowano numeru konta dla pracownika {0} {1}. Uzupełnij numer konta w danych pracownika.", dr["IMIE"], dr["NAZWISKO"]));
					}
					List<string> lista = NowyPrzelew("110", Utils.ToDecimal(dr["WYPLATA"]), KontoPracodawcy(), Konto(dr["KONTO"]));
					lista.Add(Nadawca());
					lista.Add(Filtruj(dr["IMIE"] + " " + dr["NAZWISKO"]) + "|" + Filtruj(dr["ADRES"]) + "|" + Filtruj(dr["KOD_POCZTOWY"] + " " + dr["MIEJSCOWOSC"]));
					// The remaining fields must keep this order: Formatuj leaves fields 9 and 10
					// unquoted by position, so inserting or removing a field here shifts the
					// quoting of everything after it.
					lista.Add("0");
					lista.Add(BankNumer(Konto(dr["KONTO"])));
					lista.Add(string.Format("Wynagrodzenie za {0} {1}", Utils.ToMonthString(miesiac), rok));
					lista.Add("");
					lista.Add("");
					lista.Add("51");
					przelewy.Add(Formatuj(lista));
				}
			}
		}

		private void DodajZUS(List<string> przelewy)
		{
			// One transfer covers the whole month: summed social, health and employer
			// contributions minus the summed employer PPK share over all payroll rows of that year
			// and month.
			decimal kwota = Utils.ToDecimal(DataBase.SimpleSelect("SUM(SUMA_UBEZPIECZEN_SPOLECZNYCH) + SUM(SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO) + SUM(SUMA_SKLADEK_PRACODAWCY) - SUM(PPK_PRACODAWCA)", "WYPLATA W",
				string.Format("W.ROK = {0} AND W.MIESIAC = {1}", rok, miesiac), "", ""));
			List<string> lista = NowyPrzelew("120", kwota, KontoPracodawcy(), KontoZUS());
			lista.Add(Nadawca());
			lista.Add(Rozdziel(Filtruj(Settings.ReadString("DaneFirmy","NazwaFirmy","")), 35));
			lista.Add("0");
			lista.Add(BankNumer(KontoZUS()));
			// Builds NIP digits, then R plus REGON digits, then M with the four-digit year,
			// two-digit month and 01; for 2024 and month 3 the last part is M20240301.
			lista.Add(string.Format("{0}|R{1}|M{2}{3}01", Konto(Settings.ReadString("DaneFirmy", "NIP", "")), Konto(Settings.ReadString("DaneFirmy", "REGON", "")), rok, Utils.IntToStringLeadingZeros(miesiac, 2)));
			lista.Add("");
			lista.Add("");
			lista.Add("51");
			przelewy.Add(Formatuj(lista));
		}

		private void DodajPodatki(List<string> przelewy)
		{
			decimal kwota = Utils.ToDecimal(DataBase.SimpleSelect("SUM(POBRANA_ZALICZKA)", "WYPLATA W",
				string.Format("W.ROK = {0} AND W.MIESIAC = {1}", rok, miesiac), "", ""));
			List<string> lista = NowyPrzelew("110", kwota, KontoPracodawcy(), KontoPodatkowe());
			lista.Add(Nadawca());
			lista.Add(Rozdziel(Filtruj(Settings.ReadString("DaneFirmy", "NazwaFirmy", "")), 35));
			lista.Add("0");
			lista.Add(BankNumer(KontoPodatkowe()));
			// The period uses a two-digit year from rok - 2000 and a padded month, so 2024 and
			// month 3 give /OKR/24M03.
			lista.Add(string.Format("/TI/N{0}/OKR/{1}M{2}/SFP/PIT4", Konto(Settings.ReadString("DaneFirmy", "NIP", "")), rok - 2000, Utils.IntToStringLeadingZeros(miesiac, 2)));
			lista.Add("");
			lista.Add("");
			lista.Add("71");
			przelewy.Add(Formatuj(lista));
		}

		/// <summary>
		/// Returns fields 0 to 6 shared by every transfer: type code, today's date with '-'
		/// removed, the amount in grosze, the sender's BankNumer, a literal 0, then sender and
		/// recipient accounts. Callers append fields 7 onward.
		/// </summary>
		private List<string> NowyPrzelew(string typ, decimal kwota, string kontoNadawcy, string kontoOdbiorcy)
		{
			List<string> lista = new List<string>();
			lista.Add(typ);
			lista.Add(Utils.ToDateString(DateTime.Now).Replace("-", ""));
			lista.Add(Grosze(kwota).ToString());
			lista.Add(BankNumer(kontoNadawcy));
			lista.Add("0");
			lista.Add(kontoNadawcy);
			lista.Add(kontoOdbiorcy);
			return lista;
		}

		/// <summary>
		/// Joins fields with commas; fields 0 to 4, 9 and 10 are written bare and all others are
		/// wrapped in double quotes, with values inserted as they are.
		/// </summary>
		private string Formatuj(List<string> pola)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < pola.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(",");
				}
				if (i == 0 || i == 1 || i == 2 || i == 3 || i == 4 || i == 9 || i == 10)
				{
					sb.Append(pola[i]);
				}
				else
				{
					sb.Append("\"").Append(pola[i]).Append("\"");
				}
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Sender block: company name cut into 35-character pieces, then address, then postal code
		/// and town separated by a space, the three parts joined by '|'.
		/// </summary>
		private string Nadawca()
		{
			return Rozdziel(Filtruj(Settings.ReadString("DaneFirmy", "NazwaFirmy", "")), 35) + "|" +
				Filtruj(Settings.ReadString("DaneFirmy", "Adres", "")) + "|" +
				Filtruj(Settings.ReadString("DaneFirmy", "Kod", "")) + " " + Filtruj(Settings.ReadString("DaneFirmy", "Miejscowosc", ""));
		}

		private string KontoPracodawcy()
		{
			return Konto(Settings.ReadString("DaneFirmy", "Konto", ""));
		}

		/// <summary>
		/// Falls back to the KontoZUS key of the ZUS section when the DaneFirmy one yields no
		/// digits.
		/// </summary>
		private string KontoZUS()
		{
			string konto = Konto(Settings.ReadString("DaneFirmy", "KontoZUS", ""));
            if (konto == "")
            {
                konto = Konto(Settings.ReadString("ZUS", "KontoZUS", ""));
            }
			return konto;
		}

		/// <summary>
		/// Falls back to Mikrorachunek when KontoUS yields no digits.
		/// </summary>
		private string KontoPodatkowe()
		{
			string konto = Konto(Settings.ReadString("DaneFirmy", "KontoUS", ""));
			if (konto == "")
			{
				konto = Konto(Settings.ReadString("DaneFirmy", "Mikrorachunek", ""));
			}
			return konto;
		}

		private static string Konto(object wartosc)
		{
			return Utils.OnlyNumbers(wartosc);
		}

		/// <summary>
		/// Takes the eight characters after the first two, e.g. "12345678901234567890123456" gives
		/// "34567890"; input shorter than 10 characters gives an empty string instead of throwing.
		/// </summary>
		private static string BankNumer(string konto)
		{
			if (konto.Length >= 10)
			{
				return konto.Substring(2, 8);
			}
			return "";
		}

		/// <summary>
		/// Scales złoty by 100 before Utils.Round, so 1234.56 becomes 123456.
		/// </summary>
		private static long Grosze(decimal kwota)
		{
			return Utils.Round(kwota * 100);
		}

		/// <summary>
		/// Zamienia znaki na dozwolone w blankiecie przelewu
		/// </summary>
		/// <param name="dane">Znaki do zamiany</param>
		/// <returns>Znaki po zamianie</returns>
		private static string Filtruj(object dane)
		{
			// After Utils.RemovePolishCharacters, only letters, digits, space and ? : ( ) . , ' /
			// + - are kept and the result is uppercased, e.g. "Kowalski & Syn" gives "KOWALSKI
			// SYN" with two spaces.
			string wejscie = Utils.RemovePolishCharacters(Utils.ToString(dane));
			StringBuilder sb = new StringBuilder();

			foreach (char c in wejscie)
			{
				if (char.IsLetterOrDigit(c) || c == '?' || c == ':' || c == '(' || c == ')' || c == '.' || c == ',' || c == '\'' || c == '/' || c == '+' || c == '-' || c == ' ')
				{
					sb.Append(c);
				}
			}
			return sb.ToString().ToUpper();
		}

		/// <summary>
		/// Dzieli ciag znakow na czesci (po koncu = 35 znakow)
		/// </summary>
		/// <param name="dane">Ciag znakow</param>
		/// <param name="koniec">Dlugosc czesci</param>
		/// <returns>Podzielony ciag znakow</returns>
		private static string Rozdziel(string dane, int koniec)
		{
			// Inserts '|' before every koniec-th character, so an 80-character name with koniec 35
			// becomes pieces of 35, 35 and 10; an empty string stays empty.
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < dane.Length; i++)
			{
				if (i > 0 && i % koniec == 0)
				{
					sb.Append("|");
				}
				sb.Append(dane[i]);
			}

			return sb.ToString();
		}
	}
	#endregion 

	#region Eksporty PPK
	/// <summary>
	/// Writes the PPK contribution XML for one year and month, one UCZESTNIK per payroll row
	/// flagged JEST_PPK.
	/// </summary>
	public class EksportPPK
	{
		private readonly int rok;
		private readonly int miesiac;

		public EksportPPK(int rok, int miesiac)
		{
			this.rok = rok;
			this.miesiac = miesiac;
		}

		public void Utworz(string nazwa)
		{
			// An employee with several PPK payroll rows in the month gets one participant element
			// per row.
			DataTable dt = DataBase.Select("W.PPK_PRACOWNIK, W.PPK_PRACODAWCA, P.ID_PRACOWNIK, P.IMIE, P.IMIE2, P.NAZWISKO, P.PESEL, P.DATA_URODZENIA",
				"((WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK)",
				string.Format("W.ROK = {0} AND W.MIESIAC = {1} AND W.JEST_PPK = TRUE", rok, miesiac),
				"P.NAZWISKO, P.IMIE", "", 0, 0);

			// Open and Close calls must pair in nesting order: PRACODAWCA closes before
			// DANE_UCZESTNIKA opens, and DANE_UCZESTNIKA and PPK close only after the loop.
			XMLBuilder xml = new XMLBuilder();
			xml.Open("PPK", "wersja", "1.0");
			xml.Add("WERSJA", "GRUPA_PPK 2.00");
			xml.Add("GENERACJA", Utils.ToDateTimeString(DateTime.Now));
			xml.Open("PRACODAWCA");
			xml.Add("NIP", Settings.ReadString("DaneFirmy", "NIP", ""));
			xml.Add("REGON", Settings.ReadString("DaneFirmy", "REGON", ""));
			xml.Add("KONTAKT", Settings.ReadString("DaneFirmy", "Email", ""));
			xml.Close("PRACODAWCA");
			xml.Open("DANE_UCZESTNIKA");
			foreach (DataRow drPracownik in dt.Rows)
			{
				xml.Open("UCZESTNIK");
				xml.Add("ID_KADRY", drPracownik["ID_PRACOWNIK"], false);
				xml.Add("IMIE", drPracownik["IMIE"], false);
				xml.Add("IMIE_2", drPracownik["IMIE2"], false);
				xml.Add("NAZWISKO", drPracownik["NAZWISKO"], false);
				xml.Add("PLEC", "", true);
				xml.Add("OBYW", "", true);
				xml.Add("NR_PESEL", drPracownik["PESEL"], false);
				xml.Add("DATA_UR", Utils.ToDateString(drPracownik["DATA_URODZENIA"]), false);
				xml.Add("DOK_TOZ_TYP", "", true);
				xml.Add("DOK_TOZ_SYM", "", true);
				xml.Add("PZIF_RACH_PPK", "", false);
				xml.Open("SKLADKA");
				// The period is year, dash and padded month, e.g. 2024-03; both base amounts use a
				// dot separator with two places, and the additional contributions are always
				// written as 0.
				xml.Add("SKL_ZA_OKRES", string.Format("{0}-{1}", rok, Utils.IntToStringLeadingZeros(miesiac, 2)), false);
				xml.Add("UCZ_WAR_POD", Utils.ToDoubleStringDot(drPracownik["PPK_PRACOWNIK"], 2), true);
				xml.Add("UCZ_WAR_DOD", Utils.ToDoubleStringDot(0, 2), true);
				xml.Add("FIR_WAR_POD", Utils.ToDoubleStringDot(drPracownik["PPK_PRACODAWCA"], 2), true);
				xml.Add("FIR_WAR_DOD", Utils.ToDoubleStringDot(0, 2), true);
				xml.Add("UCZ_OBNIZ_SKL_POD", "N", false);
				xml.Close("SKLADKA");
				xml.Close("UCZESTNIK");
			}
			xml.Close("DANE_UCZESTNIKA");
			xml.Close("PPK");
			xml.Save(nazwa);
		}
	}
	#endregion

	#region Klasy edycja ekwiwalentu
	/// <summary>
	/// Edits the holiday equivalent basis and day count of the payroll record held by the given
	/// EditorPlaca.
	/// </summary>
	public class EditorEkwiwalent : Editor
	{
		private readonly EditorPlaca wyplata;

		public EditorEkwiwalent(EditorPlaca wyplata)
		{
			this.wyplata = wyplata;
			ImageFileName = "urlop.png";
			Title = "Ekwiwalent urlopwy";
			ButtonText = "&Zapisz";
		}

		public override void Create()
		{
			AddSection("Dane podstawowe");

			// A stored basis is shown unchanged; when the column is null it is computed by
			// Wynagrodzenia.ObliczSrednia from the first day of the payroll's year and month, so
			// the field is pre-filled with that computed value.
			decimal podstawa = wyplata["PODSTAWA_CALOSCI_EKWIWALENTU"].IsNull ? Wynagrodzenia.ObliczSrednia(wyplata, new DateTime(wyplata["ROK"].AsInt, wyplata["MIESIAC"].AsInt, 1), "PODSTAWA_EKWIWALENT") : wyplata["PODSTAWA_CALOSCI_EKWIWALENTU"].AsDecimal;

			AddDataField("Podstawa ekwiwalentu [zł]", "PODSTAWA_CALOSCI_EKWIWALENTU", EditorFieldType.Decimal, true, 0, "", podstawa);
			AddDataField("Liczba dni urlopu", "EKWIWALENT_DNI", EditorFieldType.Integer, true, 0, "", wyplata["EKWIWALENT_DNI"].AsInt);
		}
	}
	#endregion

	#region Klasy ogolne
	/// <summary>
	/// Single-field editor showing one decimal payroll column with a caller-supplied title, caption
	/// and starting value.
	/// </summary>
	public class EditorWartoscWyplaty : Editor
	{
		private readonly string caption;
		private readonly string columnName;
		private readonly decimal value;

		public EditorWartoscWyplaty(string title, string caption, string columnName, decimal value)
		{
			ImageFileName = "wyplaty.png";
			Title = title;
			ButtonText = "&Zapisz";
			this.caption = caption;
			this.columnName = columnName;
			this.value = value;
		}

		public override void Create()
		{
			AddSection("Dane podstawowe");

			AddDataField(caption, columnName, EditorFieldType.Decimal, true, 0, "", value);
		}
	}
	#endregion
}

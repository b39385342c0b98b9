/*
 * Value lists for KSeF. One gives the send status codes with their labels, the other the invoice
 * kinds with their labels and their numeric codes. The status list shows codes 310 to 330 all as
 * "Przetwarzanie", but only 310 has a named field. Codes 110 and 150 also share the label
 * "Wysyłanie".
 */
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.KSeF
{
	public class StatusKSeF : Collection<DataFieldListItem>
	{
		/// <summary>
		/// Most codes, from 400 upward, match the number in the label, for example "Błąd 405". A
		/// few codes have a descriptive label instead.
		/// </summary>
		public static int Inicjalizacja = 100;
		public static int Wysylanie = 110;
		public static int WysylanieWToku = 150;
		public static int Wyslany = 200;
		public static int Przetwarzanie = 310;
		public static int BladZapytania = 400;
		public static int NiewlasciwaMetoda = 405;
		public static int BladUwierzytelniania = 412;
		public static int ZbytDuzoZapytan = 420;
		public static int BladPrzetwarzania = 425;
		public static int DokumentIstnieje = 440;
		public static int NieprawidlowyXML = 450;
		public static int FakturaIstnieje = 455;
		public static int BladPodpisu = 460;
		public static int BladSystemu = 500;
		public static int SystemNiedostepny = 503;

		public StatusKSeF()
		{
			Add(new DataFieldListItem(Inicjalizacja, "Inicjalizacja"));
			Add(new DataFieldListItem(Wysylanie, "Wysyłanie"));
			Add(new DataFieldListItem(WysylanieWToku, "Wysyłanie"));
			Add(new DataFieldListItem(Wyslany, "Wysłany"));
			Add(new DataFieldListItem(310, "Przetwarzanie"));
			Add(new DataFieldListItem(311, "Przetwarzanie"));
			Add(new DataFieldListItem(315, "Przetwarzanie"));
			Add(new DataFieldListItem(320, "Przetwarzanie"));
			Add(new DataFieldListItem(325, "Przetwarzanie"));
			Add(new DataFieldListItem(330, "Przetwarzanie"));
			Add(new DataFieldListItem(BladZapytania, "Błąd 400"));
			Add(new DataFieldListItem(NiewlasciwaMetoda, "Błąd 405"));
			Add(new DataFieldListItem(BladUwierzytelniania, "Błąd 412"));
			Add(new DataFieldListItem(ZbytDuzoZapytan, "Zbyt dużo zapytań"));
			Add(new DataFieldListItem(BladPrzetwarzania, "Błąd 425"));
			Add(new DataFieldListItem(DokumentIstnieje, "Dokument był już wysłany"));
			Add(new DataFieldListItem(NieprawidlowyXML, "Niezgodność ze schematem"));
			Add(new DataFieldListItem(FakturaIstnieje, "Dokument o numerze już istnieje"));
			Add(new DataFieldListItem(BladPodpisu, "Błąd 460"));
			Add(new DataFieldListItem(BladSystemu, "Błąd systemu KSeF"));
			Add(new DataFieldListItem(SystemNiedostepny, "System niedostępny"));
		}
	}

	public class DokumentKSeFRodzaj : Collection<DataFieldListItem>
	{
		public const string Vat = "Vat";
		public const string Zal = "Zal";
		public const string Kor = "Kor";
		public const string Roz = "Roz";
		public const string Upr = "Upr";
		public const string KorZal = "KorZal";
		public const string KorRoz = "KorRoz";
		public const string VatPef = "VatPef";
		public const string VatPefSp = "VatPefSp";
		public const string KorPef = "KorPef";
		public const string VatRr = "VatRr";
		public const string KorVatRr = "KorVatRr";

		public DokumentKSeFRodzaj()
		{
			Add(new DataFieldListItem(Vat, "Faktura podstawowa"));
			Add(new DataFieldListItem(Zal, "Faktura zaliczkowa"));
			Add(new DataFieldListItem(Kor, "Faktura korygująca"));
			Add(new DataFieldListItem(Roz, "Faktura końcowa"));
			Add(new DataFieldListItem(Upr, "Faktura uproszczona"));
			Add(new DataFieldListItem(KorZal, "Faktura zaliczkowa korekta"));
			Add(new DataFieldListItem(KorRoz, "Faktura końcowa korekta"));
			Add(new DataFieldListItem(VatPef, "Faktura PEF"));
			Add(new DataFieldListItem(VatPefSp, "Faktura PEF specjalizowana"));
			Add(new DataFieldListItem(KorPef, "Faktura PEF korekta"));
			Add(new DataFieldListItem(VatRr, "Faktura RR"));
			Add(new DataFieldListItem(KorVatRr, "Faktura RR korekta"));
		}

		/// <summary>
		/// Gives the sales code for a kind, from 1001 for Vat to 1012 for KorVatRr. An unknown kind
		/// gives 0. A null argument throws, because ToString is called on it.
		/// </summary>
		public static int Sprzedaz(object identyfikator)
		{
			switch (identyfikator.ToString())
			{
				case Vat: return 1001;
				case Zal: return 1002;
				case Kor: return 1003;
				case Roz: return 1004;
				case Upr: return 1005;
				case KorZal: return 1006;
				case KorRoz: return 1007;
				case VatPef: return 1008;
				case VatPefSp: return 1009;
				case KorPef: return 1010;
				case VatRr: return 1011;
				case KorVatRr: return 1012;
				default: return 0;
			}
		}

		/// <summary>
		/// Purchase codes are the sales code plus 1000, so Kor gives 2003. An unknown kind gives
		/// 1000, not 0.
		/// </summary>
		public static int Zakup(object identyfikator)
		{
			return Sprzedaz(identyfikator) + 1000;
		}

		/// <summary>
		/// Adds 2000 to the sales code, so Kor gives 3003 and an unknown kind gives 2000.
		/// </summary>
		public static int Powiazane(object identyfikator)
		{
			return Sprzedaz(identyfikator) + 2000;
		}
	}
}

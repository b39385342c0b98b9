/*
 * Builds two multi-page letter printouts on the WydrukPismo base. The balance confirmation loads
 * the selected contractors and produces two slips per contractor, A and B. Each slip lists that
 * contractor's unsettled documents, split into our side and their side with totals. The payment
 * demand groups the selected unpaid, unsettled sales documents by distinct payer data and writes
 * one letter per group, either as a table of documents or as a single sentence. Both printouts
 * keep an index field that IsNextDocument advances and Create reads to pick the current row.
 */
namespace TalroVia.Faktura
{
	using System;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Drawing;
	using Galnevex.Library;
	
	
	/// <summary>
	/// Wydruk potwierdzenia salda
	/// </summary>
	public class WydrukPotwierdzenieSalda : WydrukPismo
	{
		
		private DataTable kontrahenci;
		
		/// <summary>
		/// Each contractor uses two consecutive index values: even for slip A, odd for slip B.
		/// </summary>
		private int index;
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public WydrukPotwierdzenieSalda(PrintManager printManager, Collection<DataRow> dataRows) : 
				base(printManager, dataRows)
		{
			this.Separate = true;
			this.TableName = "KONTRAHENT";
			this.kontrahenci = DataBase.Select("*", "KONTRAHENT", DataFunctions.In("ID_KONTRAHENT", dataRows), "", "", 0, 0);
			this.Title = "Potwierdzenie salda";
			// E-mail is offered only when exactly one contractor is selected.
			this.IsMailPossible = (kontrahenci.Rows.Count == 1);
			this.FileNamePattern = "Potwierdzenie salda na dzień %DATA% dla %KONTRAHENT% - odcinek %ODCINEK%";
			this.index = 0;
		}
		
		protected override void CreateParameters()
		{
			// The letter text refers to these parameters as @PotwierdzenieSalda.Data and
			// @PotwierdzenieSalda.Termin. The date defaults to now and the term to 7 days.
			this.SaveParameters = true;
			this.AddParameter("Według stanu na dzień", "PotwierdzenieSalda", "Data", EditorFieldType.Date, DateTime.Now, true);
			this.AddParameter("Liczba dni terminu", "PotwierdzenieSalda", "Termin", EditorFieldType.Integer, 7, true);
		}
		
		protected override void Replace(out string fileName)
		{
			fileName = this.PrintManager.FileNamePattern.Replace("%DATA%", Utils.ToDateString(GetParameter("PotwierdzenieSalda", "Data").AsDateTime));
			fileName = fileName.Replace("%KONTRAHENT%", this.OdbiorcaNazwa);
			// The slip letter is recovered from the title by removing the fixed prefix and the
			// quotes. For example, POTWIERDZENIE SALDA, a line break and Odcinek "B" leave just B.
			fileName = fileName.Replace("%ODCINEK%", this.Tytul.Replace("POTWIERDZENIE SALDA\r\nOdcinek \"", "").Replace("\"", ""));
		}
		
		protected override bool IsNextDocument()
		{
			this.index++;
			// The run continues while index < 2 * contractor count. For 2 contractors, index takes
			// the values 0 to 3, and the increment to 4 ends the run.
			return (this.index < (this.kontrahenci.Rows.Count * 2));
		}
		
		protected override void Create()
		{
			// index / 2 picks the contractor and index % 2 picks the slip. For example, index 3 is
			// slip B of the second contractor.
			DataRow kontrahent = this.kontrahenci.Rows[(this.index / 2)];
			if ((this.index % 2) == 0)
			{
				this.Tytul = "POTWIERDZENIE SALDA\r\nOdcinek \"A\"";
			}
			else
			{
				this.Tytul = "POTWIERDZENIE SALDA\r\nOdcinek \"B\"";
			}
			this.OdbiorcaNazwa = kontrahent["NAZWA"].ToString();
			this.OdbiorcaAdres = kontrahent["ADRES"].ToString();
			this.OdbiorcaKodPocztowy = kontrahent["KOD"].ToString();
			this.OdbiorcaMiejscowosc = kontrahent["MIEJSCOWOSC"].ToString();
			this.OdbiorcaNIP = kontrahent["NIP"].ToString();
			// Lists the contractor's documents whose ROZLICZONY is null or false. The query has no
			// filter on the balance date parameter.
			DataTable dokumenty = DataBase.Select("N.*, D.NAZWA AS DOKUMENT_NAZWA", "NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT", string.Format(@"(N.ROZLICZONY IS NULL OR N.ROZLICZONY = FALSE) AND N.ID_KONTRAHENT = {0}", kontrahent["ID_KONTRAHENT"]), "", "", 0, 0);
			PrintTable tabela = this.PrintFunctions.Table();
			tabela.NewRow();
			// Header row of three bordered, filled cells with widths 60, 20 and 20.
			tabela.Add(this.PrintFunctions.Text("Nazwa i numer konta", 60, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Right | PrintCellBorders.Bottom, this.PrintFunctions.Fill);
			tabela.Add(this.PrintFunctions.Text("Na dobro Nasze [zł]", 20, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Right | PrintCellBorders.Bottom, this.PrintFunctions.Fill);
			tabela.Add(this.PrintFunctions.Text("Na dobro Wasze [zł]", 20, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Right | PrintCellBorders.Bottom, this.PrintFunctions.Fill);
			if ((dokumenty.Rows.Count > 0))
			{
				decimal nasze = 0;
				decimal wasze = 0;
				foreach(DataRow rwDokument in dokumenty.Rows)
				{
					tabela.NewRow();
					tabela.Add(this.PrintFunctions.Text((rwDokument["DOKUMENT_NAZWA"].ToString() + (" " + rwDokument["NUMER"].ToString())), 40, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
					// A sales document's amount due goes into our column and our total. Any other
					// document's amount goes into theirs. Example: a sale of 100 and a purchase of
					// 30 give totals of 100 and 30.
					if (Dokument.Sprzedaz(rwDokument["ID_DOKUMENT"]))
					{
						tabela.Add(this.PrintFunctions.Text(Utils.ToCurrencyString(rwDokument["DO_ZAPLATY"], 2), 20, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
						tabela.Add(this.PrintFunctions.Text(Utils.ToCurrencyString(0, 2), 20, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
						nasze += Utils.ToDecimal(rwDokument["DO_ZAPLATY"]);
					}
					else
					{
						tabela.Add(this.PrintFunctions.Text(Utils.ToCurrencyString(0, 2), 20, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
						tabela.Add(this.PrintFunctions.Text(Utils.ToCurrencyString(rwDokument["DO_ZAPLATY"], 2), 20, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
						wasze += Utils.ToDecimal(rwDokument["DO_ZAPLATY"]);
					}
				}
				tabela.NewRow();
				// Totals row: the label cell has no borders, and the two sums sit under their
				// columns.
				tabela.Add(this.PrintFunctions.Text("Razem [zł]", 60, 0.5F, StringAlignment.Far, true, FontStyle.Bold, 8), PrintCellBorders.None);
				tabela.Add(this.PrintFunctions.Text(Utils.ToCurrencyString(nasze, 2), 20, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
				tabela.Add(this.PrintFunctions.Text(Utils.ToCurrencyString(wasze, 2), 20, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
			}
			else
			{
				// With no unsettled documents, a single dash row with two zero amounts is printed
				// and there is no totals row.
				tabela.NewRow();
				tabela.Add(this.PrintFunctions.Text("-", 40, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
				tabela.Add(this.PrintFunctions.Text(Utils.ToCurrencyString(0, 2), 20, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
				tabela.Add(this.PrintFunctions.Text(Utils.ToCurrencyString(0, 2), 20, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
			}
			tabela.Close();
			// The table is stored in slot 0 and placed into the text by WriteTable(0) below,
			// between the opening and closing lines.
			this.InsertTable(0, tabela);
			// Slip A carries the request text with the term and date placeholders. Slip B carries
			// the confirmation wording followed by two empty lines.
			if (((this.index % 2) == 0))
			{
				this.WriteLine("Stosownie do przepisów ustawy o rachunkowości z dnia 29 września 1994 r. (Dz. U. z 2023 r. poz. 120 ze zm.), prosimy o potwierdzenie, na odcinku \"B\", w ciągu @PotwierdzenieSalda.Termin dni, zgodności sald figurujących w naszych księgach rachunkowych na dzień @PotwierdzenieSalda.Data.");
			}
			else
			{
				this.WriteLine("Potwierdzamy zgodność niżej wyszczególnionych sald na dzień @PotwierdzenieSalda.Data.");
				this.WriteLine("Saldo zgodne / saldo niezgodne z powodu (*):");
				this.WriteLine("");
				this.WriteLine("");
			}
			this.WriteLine("");
			this.WriteTable(0);
			this.WriteLine("");
			if (((this.index % 2) == 0))
			{
				this.WriteLine("W przypadku niezgodności salda prosimy o przesłanie specyfikacji transakcji składających się na różnice.");
			}
			else
			{
				this.WriteLine("(*) Niepotrzebne skreślić.");
			}
			// Both slips end with a stamp-and-signature caption on the recipient side.
			this.OpisOdbiorcy = "Pieczęć i podpis";
		}
	}
	
	/// <summary>
	/// Typ wydruku wezwania do zapłaty
	/// </summary>
	public class WydrukWezwanieDoZaplatyRodzaj : Collection<DataFieldListItem>
	{
		
		/// <summary>
		/// The constant values match the item ids added in the constructor. Create compares the
		/// chosen Rodzaj parameter with Przedsadowne to decide whether to add the court warning.
		/// </summary>
		public const int Zwykle = 1;
		
		public const int Przedsadowne = 2;
		
		public WydrukWezwanieDoZaplatyRodzaj()
		{
			this.Add(new DataFieldListItem(1, "Zwykłe"));
			this.Add(new DataFieldListItem(2, "Przedsądowne"));
		}
	}
	
	/// <summary>
	/// Wydruk wezwania do zapłaty
	/// </summary>
	public class WydrukWezwanieDoZaplaty : WydrukPismo
	{
		
		/// <summary>
		/// Holds one row per distinct combination of payer name, address, postcode, town, NIP,
		/// PESEL and e-mail among the qualifying selected headers. Each row becomes one letter, so
		/// the same payer with two different e-mail addresses yields two letters.
		/// </summary>
		private DataTable naglowki;
		
		private int index;
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public WydrukWezwanieDoZaplaty(PrintManager printManager, Collection<DataRow> dataRows) : 
				base(printManager, dataRows)
		{
			this.Separate = false;
			this.TableName = "NAGLOWEK";
			this.Title = "Wezwanie do zapłaty";
			// A header qualifies when ZAPLACONO and ROZLICZONY are not true and its document type
			// is one of the sales documents.
			this.naglowki = DataBase.Select("DISTINCT PLATNIK_NAZWA, PLATNIK_ADRES, PLATNIK_KOD, PLATNIK_MIEJSCOWOSC, PLATNIK_NIP, PLATNIK_PESEL, ADRESAT_EMAIL", "NAGLOWEK", ((((DataFunctions.In("ID_NAGLOWEK", dataRows) 
									+ " AND ZAPLACONO <> TRUE AND ROZLICZONY <> TRUE AND ID_DOKUMENT IN (") 
									+ Dokument.DokumentySprzedazy()) 
									+ ")")), "", "", 0, 0);
			// E-mail is offered only when the selection resolves to a single payer row.
			this.IsMailPossible = (this.naglowki.Rows.Count == 1);
			this.index = 0;
			// With several selected rows, the checks run on the grouped result. If none qualifies
			// the print is aborted; if exactly one payer remains, that payer's e-mail becomes the
			// recipient.
			if ((dataRows.Count > 1))
			{
				if ((this.naglowki.Rows.Count == 0))
				{
					this.Abort("Żaden z zaznaczonych dokumentów niekwalifikuje się do wystawienia dla niego wezwania do zapłaty.");
				}
				else if ((this.naglowki.Rows.Count == 1))
				{
					this.Recipient = this.naglowki.Rows[0]["ADRESAT_EMAIL"].ToString();
				}
			}
			else
			{
				// With one selected row, that row is checked in this order: sales type, not
				// proforma, not paid, not settled. Only the first failing check aborts. The mail
				// body and recipient below are set either way.
				if (!Dokument.Sprzedaz(this.Data["ID_DOKUMENT"]))
				{
					this.Abort("Wezwanie do zapłaty można wydrukować tylko dla dokumentów sprzedaży.");
				}
				else if (Dokument.Proforma(this.Data["ID_DOKUMENT"]))
				{
					this.Abort("Nie można utworzyć wezwania do zapłaty dla dokumentu proforma.");
				}
				else if (Utils.ToBool(this.Data["ZAPLACONO"]))
				{
					this.Abort("Wezwanie do zapłaty można wydrukować tylko dla dokumentów z odroczonym terminem płatności.");
				}
				else if (Utils.ToBool(this.Data["ROZLICZONY"]))
				{
					this.Abort("Wezwanie do zapłaty można wydrukować tylko dla dokumentów nierozliczonych.");
				}
				// The body comes from a default mail template filled from the selected row.
				// %DOKUMENT_NAZWA% is replaced by the document type name, looked up by its id.
				this.Message = DefaultMails.GetContent(400L, this.Data);
				this.Message = this.Message.Replace("%DOKUMENT_NAZWA%", ((object)(DataBase.SimpleSelect("NAZWA", "DOKUMENT", ("ID_DOKUMENT = " + this.Data["ID_DOKUMENT"].ToString()), "", ""))).ToString());
				this.Recipient = this.Data["ADRESAT_EMAIL"].ToString();
			}
			this.FileNamePattern = "%RODZAJ_WEZWANIA% dla %NAZWA_DLUZNIKA%";
		}
		
		protected override void CreateParameters()
		{
			this.SaveParameters = true;
			// Rodzaj defaults to 1, the Zwykle kind. IloscDni defaults to 7 and appears in the
			// text as @WezwanieDoZaplaty.IloscDni.
			this.AddParameter("Rodzaj wezwania", "WezwanieDoZaplaty", "Rodzaj", new WydrukWezwanieDoZaplatyRodzaj(), 1, true);
			this.AddParameter("Liczba dni terminu", "WezwanieDoZaplaty", "IloscDni", EditorFieldType.Integer, 7, true);
			this.AddParameter("Osoba wystawiająca", "WezwanieDoZaplaty", "PodpisWierzyciela", EditorFieldType.Text, "", false);
		}
		
		protected override void Replace(out string fileName)
		{
			// The file name uses the print title and the debtor name set in Create.
			fileName = this.PrintManager.FileNamePattern.Replace("%RODZAJ_WEZWANIA%", this.Title);
			fileName = fileName.Replace("%NAZWA_DLUZNIKA%", this.OdbiorcaNazwa);
		}
		
		protected override bool IsNextDocument()
		{
			this.index++;
			// Stops after the last distinct payer row.
			return (this.index < this.naglowki.Rows.Count);
		}
		
		protected override void Create()
		{
			DataRow naglowek = this.naglowki.Rows[this.index];
			// The recipient fields are copied before ReplaceSpecialCharacters runs. The letter
			// therefore shows the values as read, while the query below uses the processed row.
			this.OdbiorcaNazwa = naglowek["PLATNIK_NAZWA"].ToString();
			this.OdbiorcaAdres = naglowek["PLATNIK_ADRES"].ToString();
			this.OdbiorcaKodPocztowy = naglowek["PLATNIK_KOD"].ToString();
			this.OdbiorcaMiejscowosc = naglowek["PLATNIK_MIEJSCOWOSC"].ToString();
			this.OdbiorcaNIP = naglowek["PLATNIK_NIP"].ToString();
			naglowek = DataFunctions.ReplaceSpecialCharacters(naglowek);
			string nip = "";
			// The NIP condition is added only when the payer has a NIP, so a payer without one is
			// matched on name alone.
			if ((naglowek["PLATNIK_NIP"].ToString().Length > 0))
			{
				nip = string.Format("N.PLATNIK_NIP LIKE '{0}' AND ", naglowek["PLATNIK_NIP"]);
			}
			// Finds this payer's documents among the selected headers, using the same unpaid,
			// unsettled and sales filters as the constructor.
			DataTable naglowki = DataBase.Select("N.*, D.NAZWA_WYDRUK AS DOKUMENT_NAZWA", "NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT", (((string.Format("N.PLATNIK_NAZWA LIKE '{0}' AND ", naglowek["PLATNIK_NAZWA"]) 
									+ nip) 
									+ ("N.ZAPLACONO <> TRUE AND N.ROZLICZONY <> TRUE AND N.ID_DOKUMENT IN (" 
											+ (Dokument.DokumentySprzedazy() + ") AND "))) 
									+ DataFunctions.In("ID_NAGLOWEK", this.DataRows)), "", "", 0, 0);
			// Several documents produce a numbered table, with columns 5, 35, 15, 15 and 30 wide,
			// followed by the demand text. One document produces a single sentence. No documents
			// produce no body text except the optional court warning.
			if ((naglowki.Rows.Count > 1))
			{
				int i = 0;
				PrintTable tabela = this.PrintFunctions.Table();
				tabela.NewRow();
				tabela.Add(this.PrintFunctions.Text("Lp", 5F, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Right | PrintCellBorders.Bottom, this.PrintFunctions.Fill);
				tabela.Add(this.PrintFunctions.Text("Dokument", 35F, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Right | PrintCellBorders.Bottom, this.PrintFunctions.Fill);
				tabela.Add(this.PrintFunctions.Text("Data wystawienia", 15F, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Right | PrintCellBorders.Bottom, this.PrintFunctions.Fill);
				tabela.Add(this.PrintFunctions.Text("Kwota dokumentu", 15F, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Right | PrintCellBorders.Bottom, this.PrintFunctions.Fill);
				tabela.Add(this.PrintFunctions.Text("Numer konta", 30F, 0.5F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Right | PrintCellBorders.Bottom, this.PrintFunctions.Fill);
				foreach(DataRow rw in naglowki.Rows)
				{
					i++;
					tabela.NewRow();
					tabela.Add(this.PrintFunctions.Text(i.ToString(), 5F, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
					tabela.Add(this.PrintFunctions.Text((rw["DOKUMENT_NAZWA"].ToString() + (" " + rw["NUMER"].ToString())), 35F, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
					tabela.Add(this.PrintFunctions.Text(Utils.ToDateString(rw["DATA_WYSTAWIENIA"]), 15F, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
					// The condition reduces to: not a foreign-currency document, or one with
					// PLN_NA_WALUTOWYCH set. In that case the remaining PLN amount and the PLN
					// account are shown. Otherwise the remaining foreign amount is shown with its
					// symbol, together with the foreign account, falling back to KONTO when the
					// foreign account is empty.
					if (((!Dokument.Walutowy(rw["ID_DOKUMENT"]) 
								|| (Dokument.Walutowy(rw["ID_DOKUMENT"]) 
								&& Utils.ToBool(rw["PLN_NA_WALUTOWYCH"])))))
					{
						tabela.Add(this.PrintFunctions.Text((Utils.ToCurrencyString(rw["KWOTA_POZOSTALO_PLN"], 2) + " zł"), 15F, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
						tabela.Add(this.PrintFunctions.Text(rw["KONTO"].ToString(), 30F, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
					}
					else
					{
						tabela.Add(this.PrintFunctions.Text(((Utils.ToCurrencyString(rw["KWOTA_POZOSTALO"], 2) + " ") 
										+ rw["WALUTA_SYMBOL"].ToString()), 15F, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
						if ((!string.IsNullOrEmpty(rw["KONTO_WALUTOWE"].ToString())))
						{
							tabela.Add(this.PrintFunctions.Text(rw["KONTO_WALUTOWE"].ToString(), 30F, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
						}
						else
						{
							tabela.Add(this.PrintFunctions.Text(rw["KONTO"].ToString(), 30F, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
						}
					}
				}
				tabela.Close();
				this.InsertTable(0, tabela);
				this.WriteLine("Informujemy, że do dnia dzisiejszego nie otrzymaliśmy zapłaty należności wynikających z poniższych faktur:");
				this.WriteLine("");
				this.WriteTable(0);
				this.WriteLine("");
				this.WriteLine("W związku z tym wzywamy do zapłaty powyższych kwot w terminie @WezwanieDoZaplaty.IloscDni dni od daty otrzymania niniejszego wezwania. Wpłaty prosimy dokonać na wskazane przy dokumentach rachunki bankowe.");
				this.InsertTable(0, tabela);
			}
			else if ((naglowki.Rows.Count == 1))
			{
				DataRow row = naglowki.Rows[0];
				// InsertValue below fills @SYMBOL, @WARTOSC, @SLOWNIE, @KONTO and @DOKUMENT, using
				// the same PLN-or-currency choice as the table. For foreign amounts, the amount in
				// words uses the currency identifier.
				this.Write("W związku z brakiem wpłaty za dokument @DOKUMENT nr @NUMER z dnia @DATA_WYSTAWIENIA na kwotę @WARTOSC @SYMBOL (słownie: @SLOWNIE) wzywamy do zapłaty powyższej kwoty w nieprzekraczalnym terminie @WezwanieDoZaplaty.IloscDni dni od daty otrzymania niniejszego wezwania. Wpłaty należy dokonać na rachunek bankowy @KONTO.");
				if (((!Dokument.Walutowy(row["ID_DOKUMENT"]) 
							|| (Dokument.Walutowy(row["ID_DOKUMENT"]) 
							&& Utils.ToBool(row["PLN_NA_WALUTOWYCH"])))))
				{
					this.InsertValue("@SYMBOL", "zł");
					this.InsertValue("@WARTOSC", row["KWOTA_POZOSTALO_PLN"]);
					this.InsertValue("@SLOWNIE", Utils.ToAmountInWords(Utils.ToDecimal(row["KWOTA_POZOSTALO_PLN"]), "PLN", true));
					this.InsertValue("@KONTO", row["KONTO"]);
				}
				else
				{
					this.InsertValue("@SYMBOL", row["WALUTA_SYMBOL"]);
					this.InsertValue("@WARTOSC", row["KWOTA_POZOSTALO"]);
					this.InsertValue("@SLOWNIE", Utils.ToAmountInWords(Utils.ToDecimal(row["KWOTA_POZOSTALO"]), row["WALUTA_IDENTYFIKATOR"].ToString(), true));
					if ((!string.IsNullOrEmpty(row["KONTO_WALUTOWE"].ToString())))
					{
						this.InsertValue("@KONTO", row["KONTO_WALUTOWE"]);
					}
					else
					{
						this.InsertValue("@KONTO", row["KONTO"]);
					}
				}
				this.InsertValue("@DOKUMENT", DataBase.SimpleSelect("NAZWA", "DOKUMENT", ("ID_DOKUMENT = " + row["ID_DOKUMENT"].ToString()), "", ""));
			}
			// For a pre-court demand, a sentence about court proceedings is appended, whatever the
			// number of documents.
			if ((this.GetParameter("WezwanieDoZaplaty", "Rodzaj").AsInt == WydrukWezwanieDoZaplatyRodzaj.Przedsadowne))
			{
				this.Write(" Nieuregulowanie należności we wskazanym w niniejszym piśmie terminie spowoduje przekazanie sprawy na drogę postępowania sądowego.");
			}
			this.OpisWystawcy = "Podpis wierzyciela";
			// The signature name comes from the PodpisWierzyciela parameter.
			this.OsobaWystawiajaca = GetParameter("WezwanieDoZaplaty", "PodpisWierzyciela").AsString;
		}
	}
}

/*
 * Builds the edit form for one document record. It loads the document-type row once, then adds
 * sections and bound fields in a fixed order. Each block is chosen by predicates on this record's
 * ID_DOKUMENT and by configuration settings. Type 14 gets two memo sections in place of the items,
 * payment and summary blocks. Building the form also has side effects: in Add mode a FakturaRR
 * type inserts deduction rows, and a registry exchange rate may be fetched. At the end a lock
 * warning may be shown and the title is set from the type row's NAZWA.
 */
using System;
using System.Data;
using Galnevex.Library;
using TalroVia.Rachunek;

namespace TalroVia.Faktura
{
	public partial class EditorDokument : Galnevex.Library.Editor
	{
		/// <summary>
		/// Lays out the whole form in display order, so moving a call moves the field on screen.
		/// The type row in dokument is queried only when the field is still null, so a later call
		/// reuses the cached row.
		/// </summary>
		public override void Create() {
			if (dokument is null) {
				// The id is read as a long and appended to the condition, so the filter is
				// numeric, e.g. ID_DOKUMENT = 15.
				dokument = DataBase.TopSelect("*", "DOKUMENT", "ID_DOKUMENT = " + this["ID_DOKUMENT"].AsLong);
			}
			// If no type row matches, the method leaves before adding any section, so the form
			// stays empty and Title is never set.
			if (dokument is null) {
				return;
			}

			AddSection("Dokument");
			AddDataField("Numer", "NUMER", EditorFieldType.String, true);
			// The extra-number field is added only when the type row's NUMER_DODATKOWY is
			// non-empty, and that text, lowercased, becomes part of the label after "Dotyczy ".
			if (dokument["NUMER_DODATKOWY"].ToString() != "") {
				AddDataField("Dotyczy " + dokument["NUMER_DODATKOWY"].ToString().ToLower(), "NUMER_DODATKOWY", EditorFieldType.String);
			}
			AddDataField("Data wystawienia", "DATA_WYSTAWIENIA", EditorFieldType.Date);
			if (Dokument.JestDataSprzedazy(this["ID_DOKUMENT"].AsLong)) {
				// The sale-date field takes its label from Dokument.OznaczenieDaty for this type,
				// not from a fixed string.
				AddDataField(Dokument.OznaczenieDaty(this["ID_DOKUMENT"].AsLong), "DATA_SPRZEDAZY", EditorFieldType.Date);
			}
			if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong)) {
				// Correction types get a reason field with a BrowserPowodKorekty picker, and an
				// effect-type field filled from a TypSkutkuKorekty list.
				AddDataField("Powód korekty", "POWOD_KOREKTY", "UWAGI", "UWAGI", "POWOD_KOREKTY", "", "", true, typeof(BrowserPowodKorekty), "UWAGI", true);
				AddDataField("Typ skutku korekty", "TYP_KOREKTY", new TypSkutkuKorekty(), true, null, false);
			}
			AddDataField("Miejsce wystawienia", "MIEJSCE_WYSTAWIENIA", EditorFieldType.String, true);
			AddDataField("Osoba wystawiająca", "OSOBA_WYSTAWIAJACA");

			// The linked-document block is skipped when the record has DOTYCZY_WIELU set. The
			// caption is chosen in this order: type 15 first, then correction, then Koncowa, then
			// the general caption, so a type that is both a correction and Koncowa gets "Dokument
			// korygowany".
			if (Dokument.JestPowiazany(this["ID_DOKUMENT"].AsLong) && !this["DOTYCZY_WIELU"].AsBoolean) {
				if (this["ID_DOKUMENT"].AsLong == 15) {
					AddSection("Paragon");
				} else if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong)) {
					AddSection("Dokument korygowany");
				} else if (Dokument.Koncowa(this["ID_DOKUMENT"].AsLong)) {
					AddSection("Zaliczka");
				} else {
					AddSection("Dokument źródłowy");
				}
				// NUMER_KOREKTY holds the linked document's number in every case, not only for
				// corrections. Its lookup browser is set after the field is added, using the same
				// order: receipts, then advance documents for Koncowa types, then all documents.
				AddDataField("Numer dokumentu", "NUMER_KOREKTY", EditorFieldType.String, true);
				if (this["ID_DOKUMENT"].AsLong != 15 /* Paragon */) {
					AddDataField("Numer KSeF", "KSEF_KORYGOWANA");
				}
				if (this["ID_DOKUMENT"].AsLong == 15 /* Paragon */) {
					this["NUMER_KOREKTY"].Dictionary = typeof(BrowserDokumentyParagony);
				} else if (Dokument.Koncowa(this["ID_DOKUMENT"].AsLong)) {
					this["NUMER_KOREKTY"].Dictionary = typeof(BrowserDokumentyZaliczki);
				} else {
					this["NUMER_KOREKTY"].Dictionary = typeof(BrowserDokumenty);
				}
				AddDataField("Wystawionego dnia", "DATA_KOREKTY", EditorFieldType.Date, true);
				// The linked document's sale date is left out for type 15 and for type 14.
				if (this["ID_DOKUMENT"].AsLong != 15 /* Paragon */ && this["ID_DOKUMENT"].AsLong != 14) {
					AddDataField("Z datą sprzedaży", "DATA_SPRZEDAZY_KOREKTY", EditorFieldType.Date, true);
				}
			}

			AddSection("Ustawienia");
			AddDataField("Podmiot powiązany", "PODMIOT_POWIAZANY", EditorFieldType.Bool);
			AddDataField("Jednostka samorządu terytorialnego", "JST", EditorFieldType.Bool);
			AddDataField("Członek grupy VAT", "GRUPA_VAT", EditorFieldType.Bool);
			if (Dokument.JestSplitPayment(this["ID_DOKUMENT"].AsLong)) {
				AddDataField("Split payment", "SPLIT_PAYMENT", EditorFieldType.Bool);
			}
			if (Dokument.JestOdwrotneObciazenie(this["ID_DOKUMENT"].AsLong)) {
				AddDataField("Odwrotne obciążenie", "ODWROTNE_OBCIAZENIE", EditorFieldType.Bool);
			}

			// For non-FakturaRR types the counterparty caption is "Sprzedawca" when the type is
			// both Przychod and Zakup, and "Dostawca" when it is Przychod only. Any other type
			// takes the caption from the Wydruk/OznaczenieNabywca setting.
			if (!Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong)) {
				if (Dokument.Przychod(this["ID_DOKUMENT"].AsLong)) {
					if (Dokument.Zakup(this["ID_DOKUMENT"].AsLong)) {
						AddSection("Sprzedawca");
					} else {
						AddSection("Dostawca");
					}
				} else {
					AddSection(Settings.ReadString("Wydruk", "OznaczenieNabywca", ""));
				}
			} else {
				// Deduction rows are inserted only when a document is being added, so reopening an
				// existing one in Edit mode does not copy the fund rows again.
				if (EditorMode == EditorMode.Add) {
					UtworzPotracenia();
				}
				AddSection("Dane rolnika ryczałtowego");
			}
			AddDataField("Kontrahent", "ID_KONTRAHENT", EditorFieldType.Id);
			// Under Utils.IsCocoa a button opens the contractor browser. When a row is confirmed,
			// its ID_KONTRAHENT is copied into the field and Refresh runs so the form shows the
			// new value.
			if (Utils.IsCocoa) {
				AddButton("Wybierz kontrahenta z listy", "kontrahenci.png", delegate (object sender, System.EventArgs e) {
					BrowserKontrahenci browser = new BrowserKontrahenci();
					if (Controller.BrowserOpen(browser, true)) {
						this["ID_KONTRAHENT"].Value = browser.Row["ID_KONTRAHENT"];
						Refresh();
					}
				});
			}
			// enabled is true only when the type is none of Paragon, Uproszczona or Wewnetrzny. It
			// is passed as the last flag of the name and address fields below.
			bool enabled = !Dokument.Paragon(this["ID_DOKUMENT"].AsLong) && !Dokument.Uproszczona(this["ID_DOKUMENT"].AsLong) && !Dokument.Wewnetrzny(this["ID_DOKUMENT"].AsLong);
			if (!Dokument.Eksport(this["ID_DOKUMENT"].AsLong)) {
				// For non-export types the NIP flag is the Uproszczona result itself. For a
				// simplified type it is therefore true while the address fields get false. Export
				// types use the overload with no flag.
				AddDataField("NIP", "PLATNIK_NIP", EditorFieldType.String, Dokument.Uproszczona(this["ID_DOKUMENT"].AsLong));
			} else {
				AddDataField("NIP", "PLATNIK_NIP");
			}
			AddDataField("PESEL", "PLATNIK_PESEL", EditorFieldType.Pesel);
			AddDataField("Pełna nazwa", "PLATNIK_NAZWA", EditorFieldType.String, enabled);
			AddDataField("Ulica, nr budynku, nr lokalu", "PLATNIK_ADRES", EditorFieldType.String, enabled);
			AddDataField("Kod pocztowy", "PLATNIK_KOD", EditorFieldType.Postal, enabled);
			AddDataField("Miejscowość", "PLATNIK_MIEJSCOWOSC", EditorFieldType.Combo, enabled);
			// A country field appears for currency types, or on domestic ones when KrajNaKrajowych
			// is on. The third-party and recipient blocks below apply the same rule.
			if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) || Settings.ReadBool("Dokument", "KrajNaKrajowych", false)) {
				AddDataField("Kraj", "PLATNIK_KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA", false);
			}

			if (Dokument.JestPodmiot3(this["ID_DOKUMENT"].AsLong)) {
				AddSection(Settings.ReadString("Wydruk", "OznaczeniePodmiot3", ""));
				AddDataField("Podmiot3", "ID_PODMIOT3", EditorFieldType.Id);
				if (Utils.IsCocoa) {
					AddButton("Wybierz odbiorcę z listy", "kontrahenci.png", delegate (object sender, System.EventArgs e) {
						BrowserKontrahenci browser = new BrowserKontrahenci();
						if (Controller.BrowserOpen(browser, true)) {
							// The third-party picker reuses the contractor browser, so it copies
							// the row's ID_KONTRAHENT into ID_PODMIOT3.
							this["ID_PODMIOT3"].Value = browser.Row["ID_KONTRAHENT"];
							Refresh();
						}
					});
				}
				AddDataField("NIP", "PODMIOT3_NIP");
				AddDataField("Pełna nazwa", "PODMIOT3_NAZWA");
				AddDataField("Ulica, nr budynku, nr lokalu", "PODMIOT3_ADRES");
				AddDataField("Kod pocztowy", "PODMIOT3_KOD", EditorFieldType.Postal);
				AddDataField("Miejscowość", "PODMIOT3_MIEJSCOWOSC", EditorFieldType.Combo);
				if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) || Settings.ReadBool("Dokument", "KrajNaKrajowych", false)) {
					AddDataField("Kraj", "PODMIOT3_KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA", false);
				}
				AddDataField("Rola", "PODMIOT3_ROLA", new Podmiot3Rola(), false, null, false);
				// The grid of further third parties is added only when the WielePodmiotowTrzecich
				// setting is on, in addition to the single third-party fields above.
				if (Settings.ReadBool("Dokument", "WielePodmiotowTrzecich", false)) {
					AddSection("Podmioty trzecie", new GridPodmiotyTrzecie(this), false);
				}
			}

			if (Dokument.JestAdresat(this["ID_DOKUMENT"].AsLong)) {
				AddSection(Settings.ReadString("Wydruk", "OznaczenieAdresat", ""));
				AddDataField("Adresat", "ID_ADRESAT", EditorFieldType.Id);
				AddDataField("Pełna nazwa", "ADRESAT_NAZWA");
				AddDataField("Ulica, nr budynku, nr lokalu", "ADRESAT_ADRES");
				AddDataField("Kod pocztowy", "ADRESAT_KOD", EditorFieldType.Postal);
				AddDataField("Miejscowość", "ADRESAT_MIEJSCOWOSC", EditorFieldType.Combo);
				if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) || Settings.ReadBool("Dokument", "KrajNaKrajowych", false)) {
					AddDataField("Kraj", "ADRESAT_KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA", false);
				}
				AddDataField("E-mail", "ADRESAT_EMAIL", EditorFieldType.Email);
				AddDataField("Osoba odbierająca", "OSOBA_ODBIERAJACA");
			}
			
			// Every type except 14 gets items, payment, summary and notes. Type 14 goes to the
			// else branch, which holds only the two memo sections.
			if (this["ID_DOKUMENT"].AsLong != 14) { 
				// The items grid is kept in the browserPozycje field rather than a local, so the
				// instance stays reachable after Create returns.
				browserPozycje = new BrowserPozycje(this);
				AddSection("Pozycje", browserPozycje, false);

				if (!Dokument.Magazyn(this["ID_DOKUMENT"].AsLong)) {
					AddSection("Płatność");

					// The payment-method field takes the negation of Dokument.DokumentProgram as
					// its last flag.
					AddDataField("Forma płatności", "PLATNOSC_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "PLATNOSC", "", "IDENTYFIKATOR", true, typeof(BrowserFormyPlatnosci), "IDENTYFIKATOR", !Dokument.DokumentProgram(this["ID_DOKUMENT"].AsLong));

					if (Dokument.JestZaplacono(this["ID_DOKUMENT"].AsLong)) {
						AddDataField("Zapłacono", "ZAPLACONO", EditorFieldType.Bool, false);
					}

					// Advance types skip the due-date fields and get their own advance block
					// below. Offers bind the same DATA_TERMIN and DNI_TERMIN columns but label
					// them as a validity period.
					if (Dokument.JestTerminPlatnosci(this["ID_DOKUMENT"].AsLong) && !Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong)) {
						if (!Dokument.Oferta(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Termin płatności", "DATA_TERMIN", EditorFieldType.Date, false);
							AddDataField("Liczba dni terminu", "DNI_TERMIN", EditorFieldType.Int, false);
						} else {
							AddDataField("Ważność oferty", "DATA_TERMIN", EditorFieldType.Date, false);
							AddDataField("Liczba dni ważności", "DNI_TERMIN", EditorFieldType.Int, false);
						}
						// For sales types KONTO offers the NumeryKont list. Other types get a
						// plain field.
						if (Dokument.Sprzedaz(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Konto", "KONTO", new NumeryKont(), false, null, true);
						} else {
							AddDataField("Konto", "KONTO");
						}
					}

					if (Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong)) {
						// Labels with WALUTA_SYMBOL use the symbol read while the form is built,
						// e.g. "Zaliczka [EUR]". They keep that text even if the currency is
						// changed later.
						AddDataField("Zaliczka [" + this["WALUTA_SYMBOL"].AsString + "]", "ZALICZKA", EditorFieldType.Currency, true);
						if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Zaliczka [zł]", "ZALICZKA_PLN", EditorFieldType.Currency, true);
						}
						if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Zaliczka po korekcie [" + this["WALUTA_SYMBOL"].AsString + "]", "ZALICZKA_ZWROT", EditorFieldType.Currency, true);
							if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong)) {
								AddDataField("Zaliczka po korekcie [zł]", "ZALICZKA_ZWROT_PLN", EditorFieldType.Currency, true);
							}
						}
						AddDataField("Termin zaliczki", "DATA_ZALICZKI", EditorFieldType.Date, true);
						if (Dokument.Sprzedaz(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Konto", "KONTO", new NumeryKont(), false, null, true);
						} else {
							AddDataField("Konto", "KONTO");
						}
					}

					if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong)) {
						AddSection("Waluta");
						// Intra-community supply and acquisition may pick any currency. Every
						// other currency type filters out PLN with IDENTYFIKATOR <> 'PLN'.
						if (Dokument.DostawaWewnatrzwspolnotowa(this["ID_DOKUMENT"].AsLong) || Dokument.NabycieWewnatrzwspolnotowe(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Waluta", "WALUTA_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "WALUTA", "", "", true, typeof(BrowserWaluty), "IDENTYFIKATOR", false);
						} else {
							AddDataField("Waluta", "WALUTA_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "WALUTA", "IDENTYFIKATOR <> 'PLN'", "", true, typeof(BrowserWaluty), "IDENTYFIKATOR", false);
						}
						AddDataField("Data kursu", "WALUTA_DATA", EditorFieldType.Date, true);
						AddDataField("Numer tabeli kursowej", "WALUTA_TABELA", EditorFieldType.String, !Dokument.DostawaWewnatrzwspolnotowa(this["ID_DOKUMENT"].AsLong));
						AddDataField("Kurs walutowy [zł]", "WALUTA_KURS", EditorFieldType.Quantity, true);
						AddDataField("Konto walutowe", "KONTO_WALUTOWE", new NumeryKont(), false, null, true);
						if (Dokument.PrzeliczanyNaZlotowki(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Płatność", "PLN_NA_WALUTOWYCH", new SposobRozliczenia(), true, null, false);
						}
						// Correction types store the exchange rate from before the correction in
						// separate *_KOREKTA columns, shown in their own section.
						if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong)) {
							AddSection("Kurs przed korektą");
							AddDataField("Data kursu", "WALUTA_DATA_KOREKTA", EditorFieldType.Date, true);
							AddDataField("Numer tabeli kursowej", "WALUTA_TABELA_KOREKTA", EditorFieldType.String, !Dokument.DostawaWewnatrzwspolnotowa(this["ID_DOKUMENT"].AsLong));
							AddDataField("Kurs walutowy [zł]", "WALUTA_KURS_KOREKTA", EditorFieldType.Quantity, true);
						}
						if (Dokument.JestZestawienieVAT(this["ID_DOKUMENT"].AsLong)) {
							// This VAT summary uses the currency view. The PLN view is added after
							// the payment block.
							browserZestawienieVAT = new BrowserZestawienieVAT(this, WidokZestawieniaVAT.Waluta);
							AddSection("Zestawienie VAT", browserZestawienieVAT, false);
						}
					}
					if (Dokument.JestPlatnoscCzesciowa(this["ID_DOKUMENT"].AsLong)) {
						AddSection("Wpłata");
						AddDataField("Kwota wpłaty [" + this["WALUTA_SYMBOL"].AsString + "]", "WPLATA", EditorFieldType.Currency, false);
						if (Dokument.PrzeliczanyNaZlotowki(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Kwota wpłaty [zł]", "WPLATA_PLN", EditorFieldType.Currency, false);
						}
					}
				}
				// This check sits outside the Magazyn test, so warehouse types still get the PLN
				// VAT summary and totals. When a currency summary exists, the PLN grid is
				// captioned with [zł] so the two sections differ.
				if (Dokument.JestZestawienieVAT(this["ID_DOKUMENT"].AsLong)) {
					browserZestawienieVATPLN = new BrowserZestawienieVAT(this, WidokZestawieniaVAT.PLN);
					if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong)) {
						AddSection("Zestawienie VAT [zł]", browserZestawienieVATPLN, false);
					} else {
						AddSection("Zestawienie VAT", browserZestawienieVATPLN, false);
					}
					if (Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong)) {
						AddSection("FPPRS", new BrowserFPPRS(), false);
					}

					AddSection("Podsumowanie");
					AddDataField("Suma netto [" + this["WALUTA_SYMBOL"].AsString + "]", "SUMA_NETTO", EditorFieldType.Currency, false);
					AddDataField("Suma VAT [" + this["WALUTA_SYMBOL"].AsString + "]", "SUMA_VAT", EditorFieldType.Currency, false);
					AddDataField("Suma brutto [" + this["WALUTA_SYMBOL"].AsString + "]", "SUMA_BRUTTO", EditorFieldType.Currency, false);
					// Warehouse types show net, VAT and gross totals but no amount to pay, in both
					// the currency and the PLN rows.
					if (!Dokument.Magazyn(this["ID_DOKUMENT"].AsLong)) {
						AddDataField("Do zapłaty [" + this["WALUTA_SYMBOL"].AsString + "]", "DO_ZAPLATY", EditorFieldType.Currency, false);
					}
					if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong)) {
						AddDataField("Suma netto [zł]", "SUMA_NETTO_PLN", EditorFieldType.Currency, false);
						AddDataField("Suma VAT [zł]", "SUMA_VAT_PLN", EditorFieldType.Currency, false);
						AddDataField("Suma brutto [zł]", "SUMA_BRUTTO_PLN", EditorFieldType.Currency, false);
						if (!Dokument.Magazyn(this["ID_DOKUMENT"].AsLong)) {
							AddDataField("Do zapłaty [zł]", "DO_ZAPLATY_PLN", EditorFieldType.Currency, false);
						}
					}
					if (Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong)) {
						AddDataField("Suma potrąceń na FPPRS [zł]", "POTRACENIA", EditorFieldType.Currency, false);
					}
				}
				AddSection("Dodatkowe opisy", new GridDokumentOpisy(), false);
				AddSection("Uwagi");
				AddDataField("Uwagi", "UWAGI", EditorFieldType.Memo);
				AddSection("Notatki");
				AddDataField("Notatki", "UWAGI_UKRYTE", EditorFieldType.Memo);

				// Auto-picking a contractor is set up only when the payer name is still empty and
				// the type is neither a receipt nor internal. It also needs the AutoKontrahenci
				// setting or Faktura.JestSprzedazMagazyn.
				if (!Dokument.Paragon(this["ID_DOKUMENT"].AsLong) && !Dokument.Wewnetrzny(this["ID_DOKUMENT"].AsLong) && this["PLATNIK_NAZWA"].AsString == "") {
					if (Settings.ReadBool("Dokumenty", "AutoKontrahenci", false) || Faktura.JestSprzedazMagazyn) {
						this["ID_KONTRAHENT"].Dictionary = typeof(BrowserKontrahenci);
						this["ID_KONTRAHENT"].DictionaryField = "ID_KONTRAHENT";
						AutoActionFieldName = "ID_KONTRAHENT";
					}
				}

				// kursKartoteka defaults to 1. When the Ogolne/Waluta setting is non-zero, the Mid
				// value of the rate fetched for that currency is used instead. The date comes from
				// Utils.BeforeWorkingDay applied to WALUTA_DATA. If no rate comes back, BladKursu
				// is called and the value falls back to 1.
				if (Settings.ReadInt("Ogolne", "Waluta", 0) != 0) {
					RateA rate = new REST().NBPA(Utils.BeforeWorkingDay(this["WALUTA_DATA"].AsDateTime), Waluta.IdentyfikatorWaluty(Settings.ReadInt("Ogolne", "Waluta", 0)));
					if (rate != null) {
						kursKartoteka = rate.Mid;
					} else {
						BladKursu();
						kursKartoteka = 1;
					}
				} else {
					kursKartoteka = 1;
				}

				// The due-date fields are disabled only when the document is paid and the type is
				// Handlowy, e.g. ZAPLACONO true on a Handlowy type turns them off, while a
				// non-Handlowy type keeps them on.
				this["DATA_TERMIN"].Enabled = !this["ZAPLACONO"].AsBoolean || !Dokument.Handlowy(this["ID_DOKUMENT"].AsLong);
				this["DNI_TERMIN"].Enabled = !this["ZAPLACONO"].AsBoolean || !Dokument.Handlowy(this["ID_DOKUMENT"].AsLong);
				this["WPLATA"].Enabled = !this["ZAPLACONO"].AsBoolean;
				this["WPLATA_PLN"].Enabled = !this["ZAPLACONO"].AsBoolean;
				// The loaded KONTO, BANK and SWIFT values are copied into fields while the form is
				// built.
				konto = this["KONTO"].AsString;
				bank = this["BANK"].AsString;
				swift = this["SWIFT"].AsString;
			} else {
				AddSection("Treść korygowana");
				AddDataField("Treść korygowana", "NOTA_KORYGOWANA", EditorFieldType.Memo, true);
				AddSection("Treść prawidłowa");
				AddDataField("Treść prawidłowa", "NOTA_PRAWIDLOWA", EditorFieldType.Memo, true);
			}

			// ostrzeżenie w sprawie rozliczonych i zafiskalizowanych
			if (Settings.ReadBool("Dokumenty", "NiePozwalajPrzedInwent", false) && EditorMode == EditorMode.Edit && !BlokadaKomunikatow) {
				// The suffix names the configuration option to change, and it mentions stocktaking
				// only when Faktura.JestSprzedazMagazyn is true.
				string warning;
				if (Faktura.JestSprzedazMagazyn) {
					warning = "Aby dokonać zmian w tym dokumencie zmień ustawienie parametru \"Nie pozwalaj na modyfikację dokumentów rozliczonych, zafiskalizowanych i sprzed inwentaryzacji\" w Konfiguracji w zakładce \"Dokumenty\".";
				} else {
					warning = "Aby dokonać zmian w tym dokumencie zmień ustawienie parametru \"Nie pozwalaj na modyfikację dokumentów rozliczonych i zafiskalizowanych\" w Konfiguracji w zakładce \"Dokumenty\".";
				}
				// Only the first matching reason is shown, checked in order: printed, then settled
				// with a non-zero amount to pay and not marked paid, then a later stocktaking.
				// Only the settled case sets bylRozliczony.
				if (this["DRUKOWANY"].AsBoolean) {
					Controller.Warning("W tym dokumencie nie będzie można dokonać zmian ponieważ został zafiskalizowany. " + warning);
				} else if (!this["ZAPLACONO"].AsBoolean && this["ROZLICZONY"].AsBoolean && this["DO_ZAPLATY"].AsDecimal != 0) {
					Controller.Warning("W tym dokumencie nie będzie można dokonać zmian ponieważ został rozliczony. " + warning);
					bylRozliczony = true;
				} else if (Faktura.JestSprzedazMagazyn && Utils.ToInt(DataBase.SimpleSelect("COUNT(*)", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE AND DATA > " + Utils.ToOADateString(this["DATA_SPRZEDAZY"].AsDateTime))) > 0) {
					Controller.Warning("W tym dokumencie nie będzie można dokonać zmian ponieważ po jego dacie sprzedaży miała miejsce inwentaryzacja. " + warning);
				}
			}

			// Both titles use the type row's NAZWA. Edit mode adds the record's own number.
			if (EditorMode == EditorMode.Edit) {
				Title = String.Format("Edycja: \"{0} nr {1}\"", dokument["NAZWA"], this["NUMER"].AsString);
			} else {
				Title = String.Format("Dodawanie nowego wpisu: {0}", dokument["NAZWA"]);
			}
		}

		/// <summary>
		/// For FakturaRR types, each FUNDUSZ row becomes one POTRACENIE row linked to this record's
		/// Id. If FUNDUSZ has no rows, nothing is inserted.
		/// </summary>
		private void UtworzPotracenia() {
			if (Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong)) {
				foreach (DataRow fundusz in DataBase.Select("*", "FUNDUSZ").Rows) {
					DataBase.Insert("POTRACENIE", delegate (DataRow potracenie) {
						potracenie["ID_NAGLOWEK"] = Id;
						potracenie["NAZWA"] = fundusz["NAZWA"];
						potracenie["PROCENT"] = fundusz["PROCENT"];
						potracenie["KWOTA"] = fundusz["KWOTA"];
						// NAZWA, PROCENT and KWOTA are copied from the fund, while WARTOSC always
						// starts at zero.
						potracenie["WARTOSC"] = 0;
					});
				}
			}
		}
	}
}

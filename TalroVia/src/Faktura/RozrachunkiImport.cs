/*
 * Imports bank statement transfers as settlement rows in ROZRACHUNKI by overriding the Transfer
 * hooks of BankStatements. The constructor caches every KONTRAHENT row in kontrahenci, and the
 * detailed overload relies on that cache to match each transfer's account to a known counterparty.
 * That overload passes DataFunctions.InsertIfExists a filter on SKROT built from the hash, plus a
 * delegate that fills the row. The short overload does nothing.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    //---------------------------------------------------------------------
    public class RozrachunkiImport: BankStatements
    //---------------------------------------------------------------------
    {
        /// <summary>
        /// Filled once in the constructor, so counterparties added to KONTRAHENT later are not seen
        /// by this instance.
        /// </summary>
        private DataTable kontrahenci;

        //---------------------------------------------------------------------
        public RozrachunkiImport()
		//---------------------------------------------------------------------
        {
            kontrahenci = DataBase.Select("*", "KONTRAHENT");
        }

        //---------------------------------------------------------------------
        protected override void Transfer
        //---------------------------------------------------------------------
        (
			DateTime date,                
			string payer,                
			decimal amount,                
			string title,
            string hash
        )
        {
        }
        
		//---------------------------------------------------------------------
		protected override void Transfer
		//---------------------------------------------------------------------
		(
			DateTime date,
			decimal amount,
            string identyfier,
			string title,
			string name,
            string shortName,
			string city,
			string address,
            string acount,
            string hash
        )
		{
			// Single quotes in the hash are doubled so it stays one SQL string literal in the
			// filter, and the delegate writes the same hash to SKROT.
			DataFunctions.InsertIfExists
			(
				"ROZRACHUNKI",
				$"SKROT = '{hash?.Replace("'", "''")}'",
				delegate (DataRow dataRow)
				{
					// A positive amount becomes income (kind 3). Zero or negative becomes expense
					// (kind 4) with the sign flipped, so -150.00 stores ROZCHOD 150.00. POZOSTALO
					// starts at the full amount.
					if (amount > 0)
					{
						dataRow["ID_ROZRACHUNKI_RODZAJ"] = 3;
						dataRow["PRZYCHOD"] = amount;
						dataRow["PRZYCHOD_PLN"] = amount;
                        dataRow["POZOSTALO"] = amount;
                        dataRow["POZOSTALO_PLN"] = amount;
                    }
					else
					{
						dataRow["ID_ROZRACHUNKI_RODZAJ"] = 4;
						dataRow["ROZCHOD"] = -amount;
						dataRow["ROZCHOD_PLN"] = -amount;
                        dataRow["POZOSTALO"] = -amount;
                        dataRow["POZOSTALO_PLN"] = -amount;
                    }

					dataRow["NUMER"] = identyfier;
					dataRow["ROZLICZONY"] = false;
					dataRow["WALUTA_IDENTYFIKATOR"] = "PLN";
					dataRow["WALUTA_SYMBOL"] = "zł";

					// With rate and multiplier fixed at 1, the PLN columns equal the base amounts.
					dataRow["WALUTA_PRZELICZNIK"] = 1;
					dataRow["WALUTA_KURS"] = 1;

					dataRow["SKROT"] = hash;
					dataRow["DATA"] = date;
					dataRow["UWAGI"] = title;
                    dataRow["KONTO"] = acount;

                    bool ok = false;

                    foreach (DataRow kontrahent in kontrahenci.Rows)
                    {
                        // Only digits are compared, so "12 3456-78" matches "12345678". Rows with
                        // an empty KONTO are skipped, and the first match wins.
                        if (kontrahent["KONTO"].ToString() != "" && Utils.OnlyNumbers(kontrahent["KONTO"].ToString()) == Utils.OnlyNumbers(acount))
                        {
                            ok = true;

                            dataRow["KONTRAHENT_NAZWA"] = kontrahent["NAZWA"];
                            dataRow["KONTRAHENT_NIP"] = kontrahent["NIP"];
                            dataRow["KONTRAHENT_ADRES"] = kontrahent["ADRES"];
                            dataRow["KONTRAHENT_KOD"] = kontrahent["KOD"];
                            dataRow["KONTRAHENT_MIEJSCOWOSC"] = kontrahent["MIEJSCOWOSC"];
                            dataRow["ID_KONTRAHENT"] = kontrahent["ID_KONTRAHENT"];
                            
                            break;
                        }
                    }

                    // The fallback takes shortName, not name, and sets no NIP, postal code or
                    // ID_KONTRAHENT.
                    if (!ok)
                    {
                        dataRow["KONTRAHENT_NAZWA"] = shortName;
                        dataRow["KONTRAHENT_ADRES"] = address;
                        dataRow["KONTRAHENT_MIEJSCOWOSC"] = city;
                    }
                }
			);
		}
    };
}

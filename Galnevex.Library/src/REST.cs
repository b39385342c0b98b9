/*
 * Wraps HTTP lookups of company, VAT, bank account, EAN, post code and exchange-rate data. Most
 * methods build a query URL and hand it to the static Get, which reads the response stream with
 * DataContractJsonSerializer into the requested type. When Internet.Get yields no stream, Get
 * instead returns a fresh instance made by the type's parameterless constructor. Company chains
 * three lookups: the registry record, then VAT status and the first bank account from the public
 * VAT white-list search, then an IBAN lookup that fills bank and SWIFT. The NBPA, NBPB and NBPC
 * families download an XML rate table for a date and read it by child position, with overloads
 * that pick one rate by currency code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml;

namespace Galnevex.Library
{
    /// <summary>
    /// Biblioteka obsługi REST serwisów internetowych - pobierania informacji o kontrahentach, numerach EAN, numerach IBEN
    /// </summary>
    public class REST
    {
        /// <summary>
        /// Sprawdza stan połączenia internetowego
        /// </summary>
        public NetCheck NetCheck(int response)
        {
            // The response value goes into the query string unchanged, and the result is
            // deserialized straight into a NetCheck.
            return Get("https://www.business-services.example/webservices/netcheck?response=" + response, typeof(NetCheck)) as NetCheck;
        }

        /// <summary>
        /// Pobiera dane określonego kontrahenta z rejestru podatników VAT
        /// </summary>
        /// <param name="id">Wskazanie kodu kontrahenta jest wymagane jako 10 znakowy NIP, 9 znakowy REGON, 10 znakowy RYNEK lub 17 znakowy RYNEK LOKALNY</param>
        public Company Company(string id)
        {
            try
            {
                // The id as filtered by Utils.OnlyNumbers is used for both the registry query and
                // the white-list query below.
                string t = Utils.OnlyNumbers(id);
                Company result = Get("https://www.business-services.example/webservices/regon?NIP=" + t, typeof(Company)) as Company;
                
                // Failures of the white-list step are contained here, so the registry data still
                // comes back to the caller.
                try
                {
                    // The query carries today's date through Utils.ToDateString, so the status
                    // returned is the one valid on the day of the call.
                    JsonNode json = JsonNode.Parse(Internet.Get("https://wl-api.mf.gov.pl/api/search/nip/" + t + "?date=" + Utils.ToDateString(DateTime.Now)));
                    // When the response has no result.subject, PodatnikVAT, Konto, Bank and SWIFT
                    // keep whatever the registry lookup set.
                    if (json["result"]!=null && json["result"]["subject"]!=null)
                    {
                        // True only for the exact status text Czynny; any other status, such as
                        // Zwolniony, sets false.
                        result.PodatnikVAT = json["result"]["subject"]["statusVat"].ToString() == "Czynny";
                        // Only the first listed account is kept; an empty list leaves Konto, Bank
                        // and SWIFT as the registry record had them.
                        if (json["result"]["subject"]["accountNumbers"].AsArray().Count>0)
                        {
                            result.Konto = json["result"]["subject"]["accountNumbers"][0].ToString();
                            // A further web call resolves the account through the IBAN lookup to
                            // obtain the bank name and SWIFT code.
                            IBAN iban = IBAN(result.Konto);
                            result.Bank = iban.Bank;
                            result.SWIFT = iban.SWIFT;
                        }
                    }
                }
                catch(Exception)
                {
                    // Any exception in the white-list step, such as a network error or a missing
                    // JSON field, ends here and sets PodatnikVAT to true, whatever was assigned
                    // before it.
                    result.PodatnikVAT = true;
                }

                return result;
            }
            catch (Exception)
            {
                // Reached when the registry call throws, or when result is null and the inner
                // catch itself throws on its assignment; the caller then gets an empty Company
                // rather than an exception.
                return new Company();
            }
        }

        public EAN EAN(string ean)
        {
            // The EAN code is appended to the query exactly as passed, without digit filtering.
            return Get("https://www.software-services.example/services/ean?ean=" + ean, typeof(EAN)) as EAN;
        }

        public IBAN IBAN(string iban)
        {
            return Get("https://www.business-services.example/webservices/iban?iban=" + iban, typeof(IBAN)) as IBAN;
        }

        public JPKStatus JPKStatus(string referenceNumber)
        {
            // The reference number becomes the last path segment, so its format is whatever the
            // status service accepts.
            return Get("https://e-dokumenty.mf.gov.pl/api/Storage/Status/" + referenceNumber, typeof(JPKStatus)) as JPKStatus;
        }

        /// <summary>
        /// Pobiera tabele kursów NBP średnich
        /// </summary>
        public ExchangeRatesTableA NBPA(DateTime dateTime)
        {
            // Every failure in download or parsing turns into a null result, the same value
            // returned for a missing stream.
            try
            {
                
                Stream stream;
                // Only the calendar date is compared: for today the current table is requested
                // without a date, for any other day the date is put into the path as yyyy-MM-dd.
                if (dateTime.Date == DateTime.Now.Date)
                {
                    stream = Internet.Get("http://api.nbp.pl/api/exchangerates/tables/A/" + "?format=xml");
                }
                else
                {
                    stream = Internet.Get("http://api.nbp.pl/api/exchangerates/tables/A/" + dateTime.ToString("yyyy-MM-dd") + "/?format=xml");                    
                }

                if (stream == null)
                {
                    return null;
                }

                XmlDocument document = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the response are not
                // fetched.
                document.XmlResolver = null;
                // Load reads the whole response; a malformed body throws and is caught below,
                // giving null.
                document.Load(stream);

                // Navigation is purely positional: ChildNodes[1] is the root element following the
                // XML declaration, its first child is the table, and that table's children are
                // expected in the order table, number, effective date, rate list. Each value is
                // the text node read through ChildNodes[0].Value.
                XmlNode exchangeRatesList = document.ChildNodes[1].ChildNodes[0];
                ExchangeRatesTableA result = new ExchangeRatesTableA
                {
                    table = exchangeRatesList.ChildNodes[0].ChildNodes[0].Value,
                    no = exchangeRatesList.ChildNodes[1].ChildNodes[0].Value,
                    effectiveDate = exchangeRatesList.ChildNodes[2].ChildNodes[0].Value,
                    rates = new List<RateA>()
                };
                // Each rate element is read the same way: currency name, code and mid value at
                // child positions 0, 1 and 2.
                foreach(XmlNode rate in exchangeRatesList.ChildNodes[3].ChildNodes)
                {                    
                    RateA rateClass = new RateA
                    {
                        Currency = rate.ChildNodes[0].ChildNodes[0].Value,
                        Code = rate.ChildNodes[1].ChildNodes[0].Value,
                        Mid = Utils.ToDecimal(rate.ChildNodes[2].ChildNodes[0].Value)
                    };
                    result.rates.Add(rateClass);
                }

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public RateA NBPA(ExchangeRatesTableA exchangeRatesTable, string code)
        {
            // A null table, which NBPA(DateTime) returns on failure, gives null here instead of an
            // exception.
            if (exchangeRatesTable == null)
            {
                return null;
            }
            foreach (RateA rate in exchangeRatesTable.rates)
            {
                // The match is exact and case-sensitive, so a lowercase code such as usd finds
                // nothing and yields null.
                if (rate.Code == code)
                {
                    return rate;
                }
            }

            return null;
        }

        public RateA NBPA(DateTime dateTime, string code)
        {
            // Each call downloads a whole table; for several currencies on one date the table can
            // be fetched once and passed to the table overload.
            ExchangeRatesTableA ExchangeRatesTableA = NBPA(dateTime);
            return NBPA(ExchangeRatesTableA, code);
        }

        public ExchangeRatesTableB NBPB(DateTime dateTime)
        {
            // Same flow as NBPA(DateTime) but with no null-stream check and no try/catch, so
            // download and parsing errors reach the caller as exceptions.
            Stream stream;
            if (dateTime.Date == DateTime.Now.Date)
            {
                stream = Internet.Get("http://api.nbp.pl/api/exchangerates/tables/B/" + "?format=xml");
            }
            else
            {
                stream = Internet.Get("http://api.nbp.pl/api/exchangerates/tables/B/" + dateTime.ToString("yyyy-MM-dd") + "/?format=xml");
            }

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(stream);

            // Reads the same positions as table A: table, number and effective date, then the rate
            // list at child 3.
            XmlNode exchangeRatesList = document.ChildNodes[1].ChildNodes[0];
            ExchangeRatesTableB result = new ExchangeRatesTableB
            {
                table = exchangeRatesList.ChildNodes[0].ChildNodes[0].Value,
                no = exchangeRatesList.ChildNodes[1].ChildNodes[0].Value,
                effectiveDate = exchangeRatesList.ChildNodes[2].ChildNodes[0].Value,
                rates = new List<RateB>()
            };
            foreach (XmlNode rate in exchangeRatesList.ChildNodes[3].ChildNodes)
            {
                RateB rateClass = new RateB
                {
                    Currency = rate.ChildNodes[0].ChildNodes[0].Value,
                    Code = rate.ChildNodes[1].ChildNodes[0].Value,
                    Mid = Utils.ToDecimal(rate.ChildNodes[2].ChildNodes[0].Value)
                };
                result.rates.Add(rateClass);
            }

            return result;
        }

        public RateB NBPB(ExchangeRatesTableB exchangeRatesTable, string code)
        {            
            // Exact code match over the rates list; here the table passed in must not be null.
            foreach (RateB rate in exchangeRatesTable.rates)
            {
                if (rate.Code == code)
                {
                    return rate;
                }
            }

            return null;
        }

        public RateB NBPB(DateTime dateTime, string code)
        {
            ExchangeRatesTableB ExchangeRatesTableB = NBPB(dateTime);
            return NBPB(ExchangeRatesTableB, code);
        }

        public ExchangeRatesTableC NBPC(DateTime dateTime)
        {
            Stream stream;
            if (dateTime.Date == DateTime.Now.Date)
            {
                stream = Internet.Get("http://api.nbp.pl/api/exchangerates/tables/C/" + "?format=xml");
            }
            else
            {
                stream = Internet.Get("http://api.nbp.pl/api/exchangerates/tables/C/" + dateTime.ToString("yyyy-MM-dd") + "/?format=xml");
            }

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(stream);

            // Table C has an extra trading-date element, so the effective date moves to child 3
            // and the rate list to child 4.
            XmlNode exchangeRatesList = document.ChildNodes[1].ChildNodes[0];
            ExchangeRatesTableC result = new ExchangeRatesTableC
            {
                table = exchangeRatesList.ChildNodes[0].ChildNodes[0].Value,
                no = exchangeRatesList.ChildNodes[1].ChildNodes[0].Value,
                tradingDate = exchangeRatesList.ChildNodes[2].ChildNodes[0].Value,
                effectiveDate = exchangeRatesList.ChildNodes[3].ChildNodes[0].Value,
                rates = new List<RateC>()
            };
            foreach (XmlNode rate in exchangeRatesList.ChildNodes[4].ChildNodes)
            {
                // Each rate carries bid and ask prices at positions 2 and 3 instead of a single
                // mid value.
                RateC rateClass = new RateC
                {
                    Currency = rate.ChildNodes[0].ChildNodes[0].Value,
                    Code = rate.ChildNodes[1].ChildNodes[0].Value,
                    Bid = Utils.ToDecimal(rate.ChildNodes[2].ChildNodes[0].Value),
                    Ask = Utils.ToDecimal(rate.ChildNodes[3].ChildNodes[0].Value)
                };
                result.rates.Add(rateClass);
            }

            return result;
        }

        public RateC NBPC(ExchangeRatesTableC exchangeRatesTable, string code)
        {            
            // Exact, case-sensitive code match; a code not in the table yields null.
            foreach (RateC rate in exchangeRatesTable.rates)
            {
                if (rate.Code == code)
                {
                    return rate;
                }
            }


            return null;
        }

        public RateC NBPC(DateTime dateTime, string code)
        {
            ExchangeRatesTableC ExchangeRatesTableC = NBPC(dateTime);
            return NBPC(ExchangeRatesTableC, code);
        }

        public PostCode PostCode(string code)
        {
            return Get("https://www.business-services.example/webservices/postcode?code=" + code, typeof(PostCode)) as PostCode;
        }

        /// <summary>
        /// Mirrors Get for a POST: content is sent through Internet.Post, and the response is
        /// deserialized into type with the same date format.
        /// </summary>
        public static object Post(string URI, string content, Type type)
        {
            Stream stream = Internet.Post(URI, content);
            if (stream != null)
            {
                // DateTime members are parsed with the pattern yyyy-MM-dd HH:mm:ss rather than the
                // serializer's default /Date(...)/ form.
                DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings()
                {
                    DateTimeFormat = new DateTimeFormat("yyyy-MM-dd HH:mm:ss")
                };
                DataContractJsonSerializer json = new DataContractJsonSerializer(type, settings);

                return json.ReadObject(stream);
            }
            // With no stream, a new instance comes from the public parameterless constructor, so
            // type must declare one.
            return type.GetConstructor(new Type[] { }).Invoke(null);
        }

        /// <summary>
        /// Metoda wykonuje requesta Get i przetwarza dane do obiektu
        /// </summary>
        public static object Get(string URI, Type type)
        {
            Stream stream = Internet.Get(URI);
            if (stream!=null)
            {
                DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings()
                {
                    DateTimeFormat = new DateTimeFormat("yyyy-MM-dd HH:mm:ss")
                };
                DataContractJsonSerializer json = new DataContractJsonSerializer(type, settings);
                
                // Closed after reading: under Mono a response keeps its connection until closed.
                using (stream)
                    return json.ReadObject(stream);
            }
            // Callers cast with as, so a failed download gives them a default-constructed object,
            // for example a NetCheck whose Status is -1, not null.
            return type.GetConstructor(new Type[] {}).Invoke(null);
        }

        public VerifyVAT VerifyVAT(string nip)
        {
            // The same white-list search as in Company, with the response stream wrapped in the
            // JSON helper and read by the key statusVat.
            JSON json = new JSON(Internet.Get("https://wl-api.mf.gov.pl/api/search/nip/" + Utils.OnlyNumbers(nip) + "?date=" + Utils.ToDateString(DateTime.Now)));
            VerifyVAT verifyVAT = new VerifyVAT();
            verifyVAT.Description = json["statusVat"];
            // Code is a one-letter summary of the status; any other or missing status gives an
            // empty Code, while Description keeps the raw text.
            if (json["statusVat"] == "Czynny")
                verifyVAT.Code = "C";
            else if (json["statusVat"] == "Zwolniony")
                verifyVAT.Code = "Z";
            else if (json["statusVat"] == "Niezarejestrowany")
                verifyVAT.Code = "Z";
            else
                verifyVAT.Code = "";

            return verifyVAT;
        }

        public VerifyVATUE VerifyVATUE(string nip)
        {
            return Get("https://www.business-services.example/webservices/vatue?nip=" + nip, typeof(VerifyVATUE)) as VerifyVATUE;
        }
        
        public WhiteList WhiteList(string nip, string account)
        {
            // Only the account is reduced by Utils.OnlyNumbers; the nip goes into the path exactly
            // as passed.
            return Get("https://wl-api.mf.gov.pl/api/check/nip/" + nip + "/bank-account/" + Utils.OnlyNumbers(account), typeof(WhiteList)) as WhiteList;
        } 
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Galnevex.Library
{
    /// <summary>
    /// Import wyciągów bankowych. Import recognises the kind of file by its content and calls
    /// Transfer once for each payment in it, with a positive amount for money received and a
    /// negative one for money paid out.
    /// </summary>
    /// <remarks>
    /// Files read:
    /// - MT940 (any bank): each :61: line is a payment, the :86: that follows describes it.
    /// - BZWBK: lines "dd-MM-yyyy,dd-MM-yyyy,title,counterparty,account,"amount","balance",number"
    ///   with only the amounts quoted; the summary line above them is skipped.
    /// - CSV with a header line (mBank "#Data operacji;...", PKO BP "Data operacji","Data waluty",
    ///   "Typ transakcji",..., Millennium "Numer rachunku/karty",...,"Obciążenia","Uznania", and
    ///   any other bank): the columns are found by their names, and "Label : value" fields of
    ///   the description (Tytuł, Nazwa nadawcy, Rachunek odbiorcy ...) fill what they name.
    /// The file may be UTF-8 or Windows-1250.
    /// </remarks>
    public abstract class BankStatements
    {
        /// <summary>
        /// How many times each payment has occurred so far in the file being imported.
        /// </summary>
        private Dictionary<string, int> occurrences;

        public void Import(string file)
        {
            occurrences = new Dictionary<string, int>();
            string[] lines = ReadLines(file);
            int header;
            BankStatementsBanks bank = Recognize(lines, out header);

            if (bank == BankStatementsBanks.MT_940)
                ImportMT940(lines);
            else if (bank == BankStatementsBanks.BANK_BZWBK)
                ImportBZWBK(lines);
            else if (header >= 0)
                ImportCSV(lines, header);
        }

        /// <summary>
        /// Called by the ten-argument Transfer unless a subclass overrides that one.
        /// </summary>
        protected virtual void Transfer
        (
            DateTime date,
            string payer,
            decimal amount,
            string title,
            string hash
        )
        {
        }

        /// <summary>
        /// One payment. The hash identifies it: the same payment imported again, from the same
        /// file or from another statement that holds it, gets the same hash, so a subclass can
        /// skip what it already has.
        /// </summary>
        protected virtual void Transfer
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
            Transfer(date, name, amount, title, hash);
        }

        /// <summary>
        /// MT940 when any line is a :61: tag, BZWBK for its headerless lines, otherwise the bank
        /// named by the header line of a CSV file (BANK_UNKNOWN for one it does not name). header
        /// is the index of that line, or -1.
        /// </summary>
        private BankStatementsBanks Recognize(string[] lines, out int header)
        {
            header = -1;
            foreach (string line in lines)
            {
                if (line.StartsWith(":61:"))
                    return BankStatementsBanks.MT_940;
            }

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].ToLower();
                if (line.Contains("data") && (line.Contains("kwota") || line.Contains("uznani") || line.Contains("obciąż")))
                {
                    header = i;
                    if (line.StartsWith("#"))
                        return BankStatementsBanks.MBANK;
                    if (line.Contains("typ transakcji") && line.Contains("opis transakcji"))
                        return BankStatementsBanks.BANK_PKOBP;
                    if (line.Contains("numer rachunku/karty"))
                        return BankStatementsBanks.BANK_MILLENNIUM;
                    return BankStatementsBanks.BANK_UNKNOWN;
                }
            }

            foreach (string line in lines)
            {
                if (Regex.IsMatch(line, @"^\d{2}-\d{2}-\d{4},\d{2}-\d{2}-\d{4},"))
                    return BankStatementsBanks.BANK_BZWBK;
            }

            return BankStatementsBanks.BANK_UNKNOWN;
        }

        #region MT940

        private void ImportMT940(string[] lines)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                Match line = Regex.Match(lines[i], @"^:61:(\d{2})(\d{2})(\d{2})(\d{4})?(RC|RD|C|D)[A-Z]?(\d+,\d*)[A-Z][A-Z0-9]{3}([^/]*)(//(.*))?$");
                if (!line.Success)
                    continue;

                DateTime date;
                decimal amount;
                try
                {
                    date = new DateTime(2000 + int.Parse(line.Groups[1].Value), int.Parse(line.Groups[2].Value), int.Parse(line.Groups[3].Value));
                }
                catch (ArgumentOutOfRangeException)
                {
                    continue;
                }
                amount = decimal.Parse(line.Groups[6].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                string mark = line.Groups[5].Value;
                if (mark == "D" || mark == "RC")
                    amount = -amount;

                string identifier = line.Groups[9].Value.Trim();
                if (identifier == "")
                    identifier = line.Groups[7].Value.Trim();
                if (identifier == "NONREF")
                    identifier = "";

                // The :86: of a payment follows its :61: and any supplementary lines, and may run
                // over several lines up to the next tag.
                string details = null;
                int j = i + 1;
                while (j < lines.Length && !lines[j].StartsWith(":86:") && !IsMT940Tag(lines[j]))
                    j++;
                if (j < lines.Length && lines[j].StartsWith(":86:"))
                {
                    details = lines[j].Substring(4);
                    for (j++; j < lines.Length && !IsMT940Tag(lines[j]); j++)
                        details += lines[j];
                }

                string title = "", name = "", shortName = "", address = "", account = "";
                Dictionary<string, string> fields = MT940Fields(details);
                if (fields != null)
                {
                    title = Join(fields, " ", "20", "21", "22", "23", "24", "25", "26");
                    if (title == "")
                        title = Join(fields, " ", "00");
                    shortName = Join(fields, " ", "32");
                    name = Join(fields, " ", "32", "33");
                    if (name == "")
                    {
                        shortName = Join(fields, " ", "27");
                        name = Join(fields, " ", "27", "28");
                    }
                    address = Join(fields, " ", "60", "61", "62", "63");
                    if (address == "")
                        address = Join(fields, " ", "29");
                    account = Join(fields, "", "38");
                    if (account == "")
                        account = Join(fields, "", "30", "31");
                }
                else if (details != null)
                {
                    title = details.Trim();
                }

                Payment(date, amount, identifier, title, name, shortName, "", address, account);
            }
        }

        /// <summary>
        /// A tag line such as ":86:" or ":60F:", or the "-" that ends a statement.
        /// </summary>
        private static bool IsMT940Tag(string line)
        {
            return Regex.IsMatch(line, @"^:\d{2}[A-Z]?:") || line.StartsWith("-");
        }

        /// <summary>
        /// Splits a structured :86: ("020~00PRZELEW~20title~32name...", with "~", "^" or another
        /// sign before each two-digit subfield number) into its subfields; null for free text.
        /// </summary>
        private static Dictionary<string, string> MT940Fields(string details)
        {
            if (details == null)
                return null;
            Match start = Regex.Match(details, @"^\d{0,3}([^\w\s])\d{2}");
            if (!start.Success)
                return null;

            Dictionary<string, string> fields = new Dictionary<string, string>();
            string[] parts = details.Split(start.Groups[1].Value[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                if (parts[i].Length < 2)
                    continue;
                string code = parts[i].Substring(0, 2);
                string value = parts[i].Substring(2);
                if (fields.ContainsKey(code))
                    fields[code] += value;
                else
                    fields[code] = value;
            }
            return fields;
        }

        private static string Join(Dictionary<string, string> fields, string separator, params string[] codes)
        {
            List<string> values = new List<string>();
            foreach (string code in codes)
            {
                string value;
                if (fields.TryGetValue(code, out value) && value.Trim() != "")
                    values.Add(value.Trim());
            }
            return string.Join(separator, values);
        }

        #endregion

        #region BZWBK

        private void ImportBZWBK(string[] lines)
        {
            foreach (string line in lines)
            {
                if (!Regex.IsMatch(line, @"^\d{2}-\d{2}-\d{4},\d{2}-\d{2}-\d{4},"))
                    continue;

                List<bool> quoted;
                List<string> fields = Split(line, ',', BankStatementsSeparators.QUOTED_ONLY_CURRENCIES, out quoted);
                int amountIndex = quoted.IndexOf(true);
                DateTime date;
                decimal amount;
                if (amountIndex < 4 || !ParseDate(fields[0], out date) || !ParseAmount(fields[amountIndex], out amount))
                    continue;

                // A comma in the counterparty makes more fields before the account, which always
                // stands just before the amount.
                string name = string.Join(",", fields.GetRange(3, amountIndex - 4)).Trim();
                Payment(date, amount, "", fields[2].Trim(), name, name, "", "", fields[amountIndex - 1]);
            }
        }

        #endregion

        #region CSV

        private void ImportCSV(string[] lines, int header)
        {
            char delimiter = Delimiter(lines[header]);
            BankStatementsSeparators separators = BankStatementsSeparators.QUOTED_NONE;
            for (int i = header; i < lines.Length; i++)
            {
                if (lines[i].Contains("\""))
                    separators = BankStatementsSeparators.QUOTED_ALL;
            }
            List<bool> quoted;
            List<string> names = Split(lines[header], delimiter, separators, out quoted);
            for (int i = 0; i < names.Count; i++)
                names[i] = names[i].Trim().TrimStart('#').Trim().ToLower();

            int date = Column(names, "data operacji", "data transakcji", "data księgowania", "data waluty", "data");
            int amount = Column(names, "kwota");
            int debit = Column(names, "obciąż");
            int credit = Column(names, "uznani");
            int title = Column(names, "tytuł", "tytul", "opis");
            int identifier = Column(names, "*referenc", "*identyfikator", "*numer transakcji", "*nr transakcji");
            int address = Column(names, "*adres");
            int city = Column(names, "*miejscowo", "*miasto");
            int account = -1;
            int name = -1;
            for (int i = 0; i < names.Count; i++)
            {
                bool party = names[i].Contains("nadawc") || names[i].Contains("odbiorc") || names[i].Contains("zleceniodawc") || names[i].Contains("kontrahent");
                bool isAccount = (names[i].Contains("rachun") || names[i].Contains("konto") || names[i].Contains("konta")) && !names[i].Contains("karty") && !names[i].Contains("saldo");
                if (isAccount && (party || names[i].Contains("na konto")) && account < 0)
                    account = i;
                else if (party && !isAccount && !names[i].Contains("adres") && name < 0)
                    name = i;
            }
            if (account < 0)
                account = Column(names, "numer konta", "nr konta", "numer rachunku", "nr rachunku");

            if (date < 0 || (amount < 0 && debit < 0 && credit < 0))
                return;

            for (int i = header + 1; i < lines.Length; i++)
            {
                List<string> fields = Split(lines[i], delimiter, separators, out quoted);
                DateTime dateValue;
                decimal amountValue = 0;
                if (!ParseDate(Field(fields, date), out dateValue))
                    continue;
                if (amount >= 0)
                {
                    if (!ParseAmount(Field(fields, amount), out amountValue))
                        continue;
                }
                else
                {
                    decimal debitValue, creditValue;
                    bool isDebit = ParseAmount(Field(fields, debit), out debitValue);
                    bool isCredit = ParseAmount(Field(fields, credit), out creditValue);
                    if (!isDebit && !isCredit)
                        continue;
                    amountValue = creditValue - Math.Abs(debitValue);
                }

                Dictionary<string, string> values = new Dictionary<string, string>();
                values["title"] = Field(fields, title);
                values["name"] = Field(fields, name);
                values["account"] = Field(fields, account);
                values["address"] = Field(fields, address);
                values["city"] = Field(fields, city);

                // Description fields written as "Label : value" give the value its place; the
                // title column is cleared first when it holds such a field itself.
                for (int j = 0; j < fields.Count; j++)
                {
                    if (j < names.Count && names[j] != "" && !names[j].StartsWith("opis") && j != title)
                        continue;
                    Match labelled = Regex.Match(fields[j], @"^\s*([^:]+?)\s*:\s*(.*)$");
                    if (!labelled.Success)
                        continue;
                    string key = Label(labelled.Groups[1].Value.ToLower());
                    if (key == null)
                        continue;
                    if (j == title && values["title"] == fields[j].Trim())
                        values["title"] = "";
                    values[key] = labelled.Groups[2].Value.Trim();
                }

                Payment(dateValue, amountValue, Field(fields, identifier), values["title"], values["name"], values["name"], values["city"], values["address"], values["account"]);
            }
        }

        /// <summary>
        /// The place of a labelled description field ("Tytuł", "Nazwa nadawcy", "Rachunek
        /// odbiorcy", "Adres nadawcy" ...), or null for a label of anything else.
        /// </summary>
        private static string Label(string label)
        {
            if (label.StartsWith("tytuł") || label.StartsWith("tytul"))
                return "title";
            if (label.StartsWith("nazwa"))
                return "name";
            if (label.StartsWith("rachunek") || label.StartsWith("numer rachunku") || label.StartsWith("nr rachunku"))
                return "account";
            if (label.StartsWith("adres"))
                return "address";
            return null;
        }

        /// <summary>
        /// The first column whose name starts with the first of the names that any column has;
        /// a name beginning with "*" matches anywhere in the column name. -1 when none does.
        /// </summary>
        private static int Column(List<string> names, params string[] wanted)
        {
            foreach (string w in wanted)
            {
                for (int i = 0; i < names.Count; i++)
                {
                    if (w.StartsWith("*") ? names[i].Contains(w.Substring(1)) : names[i].StartsWith(w))
                        return i;
                }
            }
            return -1;
        }

        private static string Field(List<string> fields, int index)
        {
            if (index < 0 || index >= fields.Count)
                return "";
            return fields[index].Trim();
        }

        /// <summary>
        /// The one of ';', tab and ',' that occurs most often outside quotes in the header line.
        /// </summary>
        private static char Delimiter(string header)
        {
            int semicolons = 0, tabs = 0, commas = 0;
            bool inQuotes = false;
            foreach (char c in header)
            {
                if (c == '"')
                    inQuotes = !inQuotes;
                else if (!inQuotes && c == ';')
                    semicolons++;
                else if (!inQuotes && c == '\t')
                    tabs++;
                else if (!inQuotes && c == ',')
                    commas++;
            }
            if (semicolons >= tabs && semicolons >= commas && semicolons > 0)
                return ';';
            if (tabs >= commas && tabs > 0)
                return '\t';
            return ',';
        }

        #endregion

        /// <summary>
        /// Splits a line at the delimiter. With QUOTED_NONE quotes are plain text; with QUOTED_ALL
        /// a field that begins with a quote runs to its closing quote ("" stands for one quote);
        /// with QUOTED_ONLY_CURRENCIES only a quoted amount is taken as quoted. quoted tells which
        /// fields were.
        /// </summary>
        private static List<string> Split(string line, char delimiter, BankStatementsSeparators separators, out List<bool> quoted)
        {
            List<string> fields = new List<string>();
            quoted = new List<bool>();
            int pos = 0;
            while (pos <= line.Length)
            {
                if (separators != BankStatementsSeparators.QUOTED_NONE && pos < line.Length && line[pos] == '"')
                {
                    StringBuilder value = new StringBuilder();
                    int end = pos + 1;
                    while (end < line.Length)
                    {
                        if (line[end] == '"' && end + 1 < line.Length && line[end + 1] == '"')
                        {
                            value.Append('"');
                            end += 2;
                        }
                        else if (line[end] == '"')
                            break;
                        else
                            value.Append(line[end++]);
                    }
                    decimal amount;
                    if (separators == BankStatementsSeparators.QUOTED_ALL || ParseAmount(value.ToString(), out amount))
                    {
                        fields.Add(value.ToString());
                        quoted.Add(true);
                        pos = line.IndexOf(delimiter, end);
                        pos = pos < 0 ? line.Length + 1 : pos + 1;
                        continue;
                    }
                }
                int next = line.IndexOf(delimiter, pos);
                if (next < 0)
                    next = line.Length;
                fields.Add(line.Substring(pos, next - pos));
                quoted.Add(false);
                pos = next + 1;
            }
            return fields;
        }

        /// <summary>
        /// Reads "1 234,56", "-1234.56", "+1,234.56" or "12,50 PLN": a comma alone is the decimal
        /// sign, and of a comma and a dot the later one is.
        /// </summary>
        private static bool ParseAmount(string text, out decimal amount)
        {
            amount = 0;
            string s = Regex.Replace(text ?? "", @"[^\d,.+-]", "");
            int comma = s.LastIndexOf(','), dot = s.LastIndexOf('.');
            if (comma >= 0 && dot >= 0)
                s = comma > dot ? s.Replace(".", "").Replace(',', '.') : s.Replace(",", "");
            else
                s = s.Replace(',', '.');
            if (!Regex.IsMatch(s, @"^[+-]?\d+(\.\d+)?$"))
                return false;
            return decimal.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out amount);
        }

        private static bool ParseDate(string text, out DateTime date)
        {
            string s = (text ?? "").Trim().Split(' ', 'T')[0];
            return DateTime.TryParseExact(s, new string[] { "yyyy-MM-dd", "dd-MM-yyyy", "dd.MM.yyyy", "yyyy.MM.dd", "dd/MM/yyyy", "yyyy/MM/dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        /// <summary>
        /// Hands one payment to Transfer with its hash: the MD5 of its date, amount, account,
        /// title and identifier, and of how many equal payments came before it in the file, so
        /// two equal payments on one statement stay apart.
        /// </summary>
        private void Payment(DateTime date, decimal amount, string identifier, string title, string name, string shortName, string city, string address, string account)
        {
            account = account.Trim().Trim('\'').Trim();
            string key = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "|" + amount.ToString("0.00", CultureInfo.InvariantCulture) + "|" + Regex.Replace(account, @"\D", "") + "|" + title + "|" + identifier;
            int count;
            occurrences.TryGetValue(key, out count);
            occurrences[key] = count + 1;

            StringBuilder hash = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(key + "|" + count)))
                    hash.Append(b.ToString("x2"));
            }

            Transfer(date, amount, identifier, title, name, shortName, city, address, account, hash.ToString());
        }

        /// <summary>
        /// UTF-8 when the file is valid UTF-8 (with or without a byte order mark), otherwise
        /// Windows-1250.
        /// </summary>
        private static string[] ReadLines(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            string text;
            try
            {
                text = new UTF8Encoding(false, true).GetString(bytes).TrimStart('\uFEFF');
            }
            catch (DecoderFallbackException)
            {
                text = Encoding.GetEncoding(1250).GetString(bytes);
            }
            return text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
        }
    }
}

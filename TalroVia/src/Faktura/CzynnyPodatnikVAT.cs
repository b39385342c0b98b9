using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Sprawdzenie statusu podatnika VAT kontrahenta (wykaz podatników VAT, dla numerów VAT UE
    /// usługa VAT UE), razem z rachunkiem bankowym, jeśli jest podany.
    /// </summary>
    public class CzynnyPodatnikVAT
    {
        /// <summary>
        /// With ue set, a NIP prefixed with another EU country is checked as a VAT UE number;
        /// otherwise the Polish status is checked, and a given account also on the white list.
        /// All results are shown in one message.
        /// </summary>
        public void Weryfikacja(string nip, string konto, bool ue)
        {
            string kraj = Utils.GetCountry(nip);
            MessageType rodzaj;
            string komunikat;
            if (ue && kraj != "" && kraj != "PL" && Utils.IsUECountry(kraj))
            {
                nip = Utils.OnlyNumbersAndLetters(nip);
                rodzaj = Ocena(new REST().VerifyVATUE(nip), nip, out komunikat);
            }
            else
            {
                nip = Utils.OnlyNumbers(nip);
                if (nip == "")
                {
                    Controller.Warning("Aby sprawdzić status podatnika VAT podaj NIP kontrahenta.");
                    return;
                }
                rodzaj = Ocena(new REST().VerifyVAT(nip), nip, out komunikat);
                if (Utils.OnlyNumbers(konto) != "")
                {
                    MessageType rodzajKonta = BialaLista.Ocena(new REST().WhiteList(nip, konto), nip, konto, out string komunikatKonta);
                    komunikat += "\r\n\r\n" + komunikatKonta;
                    // The message takes the graver of the two kinds: information, warning, error.
                    if (rodzajKonta > rodzaj)
                        rodzaj = rodzajKonta;
                }
            }
            Controller.Show(komunikat, rodzaj);
        }

        /// <summary>
        /// Judges a white list status: code "C" (Czynny) is confirmed; "Z" (Zwolniony or
        /// Niezarejestrowany) or any other status is a warning; no status at all is an error.
        /// </summary>
        public static MessageType Ocena(VerifyVAT odpowiedz, string nip, out string komunikat)
        {
            return Ocena(odpowiedz?.Code, odpowiedz?.Description, "NIP " + nip, "czynnym podatnikiem VAT", out komunikat);
        }

        /// <summary>
        /// Judges a VAT UE status by the same codes.
        /// </summary>
        public static MessageType Ocena(VerifyVATUE odpowiedz, string nip, out string komunikat)
        {
            return Ocena(odpowiedz?.Code, odpowiedz?.Description, "VAT UE " + nip, "zarejestrowanym podatnikiem VAT UE", out komunikat);
        }

        private static MessageType Ocena(string kod, string opis, string numer, string status, out string komunikat)
        {
            if (kod == "C")
            {
                komunikat = "Podmiot o numerze " + numer + " jest " + status + ".";
                return MessageType.Information;
            }
            if (string.IsNullOrEmpty(kod) && string.IsNullOrEmpty(opis))
            {
                komunikat = "Nie udało się sprawdzić, czy podmiot o numerze " + numer + " jest " + status + ".";
                return MessageType.Error;
            }
            komunikat = "Podmiot o numerze " + numer + " nie jest " + status + (string.IsNullOrEmpty(opis) ? "." : " (status: " + opis + ").");
            return MessageType.Warning;
        }
    }
}

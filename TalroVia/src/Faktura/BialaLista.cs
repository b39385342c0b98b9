using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Sprawdzenie, czy rachunek bankowy kontrahenta jest w wykazie podatników VAT (biała lista).
    /// </summary>
    public class BialaLista
    {
        /// <summary>
        /// Asks the white list whether the account belongs to the NIP and shows the answer.
        /// </summary>
        public void Weryfikacja(string nip, string konto)
        {
            nip = Utils.OnlyNumbers(nip);
            if (nip == "")
            {
                Controller.Warning("Aby sprawdzić rachunek w wykazie podatników VAT podaj NIP kontrahenta.");
                return;
            }
            if (Utils.OnlyNumbers(konto) == "")
            {
                Controller.Warning("Aby sprawdzić rachunek w wykazie podatników VAT podaj numer rachunku bankowego.");
                return;
            }
            WhiteList odpowiedz = new REST().WhiteList(nip, konto);
            MessageType rodzaj = Ocena(odpowiedz, nip, konto, out string komunikat);
            Controller.Show(komunikat, rodzaj);
        }

        /// <summary>
        /// Judges an answer of the white list: accountAssigned "TAK" is confirmed, "NIE" is a
        /// warning, and no answer or any other value means the check could not be made.
        /// </summary>
        public static MessageType Ocena(WhiteList odpowiedz, string nip, string konto, out string komunikat)
        {
            if (odpowiedz == null || odpowiedz.result == null || (odpowiedz.result.accountAssigned != "TAK" && odpowiedz.result.accountAssigned != "NIE"))
            {
                komunikat = "Nie udało się sprawdzić rachunku " + konto + " w wykazie podatników VAT.";
                return MessageType.Error;
            }
            if (odpowiedz.result.accountAssigned == "TAK")
            {
                komunikat = "Rachunek " + konto + " jest przypisany do podmiotu o numerze NIP " + nip + " w wykazie podatników VAT.";
            }
            else
            {
                komunikat = "Rachunek " + konto + " nie jest przypisany do podmiotu o numerze NIP " + nip + " w wykazie podatników VAT.";
            }
            // The request id identifies the query at the Ministry and proves when it was made.
            if (!string.IsNullOrEmpty(odpowiedz.result.requestId))
                komunikat += "\r\nIdentyfikator zapytania: " + odpowiedz.result.requestId;
            return odpowiedz.result.accountAssigned == "TAK" ? MessageType.Information : MessageType.Warning;
        }
    }
}

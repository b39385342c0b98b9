namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Jednostki okresu wypowiedzenia (Preferencje.LiczenieWypowiedzeniaUmZlec): the same list
    /// and values as LiczenieWypowiedzeniaUmowyZlecenia.
    /// </summary>
    public class Okresy : LiczenieWypowiedzeniaUmowyZlecenia
    {
    }
}

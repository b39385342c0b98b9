namespace TalroVia.Faktura
{
    /// <summary>
    /// Rodzaj ceny stosowanej dla kontrahenta (KONTRAHENT.CENA): ceny 1 do 4 kartoteki, jak w
    /// RodzajeCen.
    /// </summary>
    public class RodzajeDefiniowanychCen : RodzajeCen
    {
    }
}

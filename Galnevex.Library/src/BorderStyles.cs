/*
 * Lists the table border choices for printouts, pairing each stored integer with its caption;
 * Configuration uses it for the Printer.Table.Boder setting.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class BorderStyles : Collection<DataFieldListItem>
  {
    public const int TinyBorder = 1;
    public const int BoldBorder = -1;
    public const int RowLines = 2;


    public BorderStyles()
    {
      Add(new DataFieldListItem(TinyBorder, "Cienkie krawędzie dookoła"));
      Add(new DataFieldListItem(BoldBorder, "Grube krawędzie dookoła"));
      Add(new DataFieldListItem(RowLines, "Tylko wiersze oddzielone linią"));
    }

  }
}

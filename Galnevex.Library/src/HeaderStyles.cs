/*
 * Lists the printout table header fill styles with their stored integers and captions, for the
 * Printer.Table.Header setting.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class HeaderStyles : Collection<DataFieldListItem>
  {
    public const int Empty = 1;
    public const int Fill = -1;
    public const int Gradient = 2;


    public HeaderStyles()
    {
      Add(new DataFieldListItem(Empty, "Bez wypełnienia"));
      Add(new DataFieldListItem(Fill, "Szare wypełnienie"));
      Add(new DataFieldListItem(Gradient, "Wypełnienie gradientowe"));
    }

  }
}

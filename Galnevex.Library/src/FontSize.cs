/*
 * Lists the three printout font sizes as stored integers 0 to 2 with captions, for the
 * Printer.Font.Size setting.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class FontSize : Collection<DataFieldListItem>
  {
    public const int Small = 0;
    public const int Medium = 1;
    public const int Large = 2;


    public FontSize()
    {
      Add(new DataFieldListItem(Small, "Mała"));
      Add(new DataFieldListItem(Medium, "Średnia"));
      Add(new DataFieldListItem(Large, "Wielka"));
    }

  }
}

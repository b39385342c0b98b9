/*
 * Lists the interface scale choices, stored under Theme.Scale as whole percentages from 75 to 200.
 * Configuration offers the list only under WinForms and sets its Restart flag when the value
 * changes.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class InterfaceScale : Collection<DataFieldListItem>
  {
    public const int Empty = 1;
    public const int Fill = -1;
    public const int Gradient = 2;
    
    /// <summary>
    /// Each constant equals its percentage, so a stored value of 125 is shown as "125%".
    /// </summary>
    public const int Scale75 = 75;
    public const int Scale90 = 90;
    public const int Scale100 = 100;
    public const int Scale110 = 110;
    public const int Scale125 = 125;
    public const int Scale150 = 150;
    public const int Scale175 = 175;
    public const int Scale200 = 200;


    public InterfaceScale()
    {
      Add(new DataFieldListItem(Scale75, "75%"));
      Add(new DataFieldListItem(Scale90, "90%"));
      Add(new DataFieldListItem(Scale100, "100%"));
      Add(new DataFieldListItem(Scale110, "110%"));
      Add(new DataFieldListItem(Scale125, "125%"));
      Add(new DataFieldListItem(Scale150, "150%"));
      Add(new DataFieldListItem(Scale175, "175%"));
      Add(new DataFieldListItem(Scale200, "200%"));
    }

  }
}

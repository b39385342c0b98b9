/*
 * Keeps a list of grids that are reopened together for one selected record. The refresh overloads
 * apply a filter to a single grid, either a condition in where slot 13 or a record identity, and
 * then reopen it. Refresh(long) applies the identity overload to every grid in the list.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class GridPreview
  {
    private Collection<Grid> grids;

    public GridPreview()
    {
      grids = new Collection<Grid>();
    }

    public void Add(Grid grid)
    {
      grids.Add(grid);
    }

    public void Clear()
    {
      grids.Clear();
    }

    public void Refresh(Grid grid, string conditional)
    {
      // The condition goes into where slot 13 and replaces whatever that slot held.
      grid.SetWhere(13, conditional);
      grid.Open();
    }

    public void Refresh(Grid grid, long identity)
    {
      grid.FilterId = identity;
      // Attachment grids also filter "KEY" on the identity in slot 13 and clear slot 15. Other
      // grids rely on FilterId alone.
      if (grid.Attachments)
      {
        grid.SetWhere(13, DataFunctions.WhereIdentity("KEY", identity));
        grid.SetWhere(15, "");
      }
      else grid.FilterId = identity;
      grid.Open();
    }

    public void Refresh(long identity)
    {
      foreach (Grid grid in grids) Refresh(grid, identity);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      return grids.GetEnumerator();
    }

    public Grid this[int index]
    {
      get { return grids[index]; }
    }

    public int Count
    {
      get { return grids.Count; }
    }
  }
}

/*
 * Holds a list of entries, each made of a text, a value and an image file name. The text works as
 * the key: Set updates an existing entry in place or appends a new one, and index access and
 * enumeration read entries back in insertion order.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class GridInformation
  {
    private string text;
    private string value;
    private string imageFileName;

    public GridInformation(string text, string value, string imageFileName)
    {
      this.text = text;
      this.value = value;
      this.imageFileName = imageFileName;
    }

    public string Text
    {
      get { return text; }
      set { text = value; }
    }

    public string Value
    {
      get { return value; }
      set { this.value = value; }
    }

    public string ImageFileName
    {
      get { return imageFileName; }
      set { imageFileName = value; }
    }
  }

  public class GridInformations
  {
    private Collection<GridInformation> gridInformations;

    public GridInformations()
    {
      gridInformations = new Collection<GridInformation>();
    }

    /// <summary>
    /// Upsert by Text: the first entry with the same text gets the new value and image and is
    /// returned. Otherwise a new entry is appended and returned, so a text never appears twice
    /// through this method.
    /// </summary>
    public GridInformation Set(string text, string value, string imageFileName)
    {
      foreach (GridInformation gridInformation in gridInformations)
      {
        if (gridInformation.Text == text)
        {
          gridInformation.Value = value;
          gridInformation.ImageFileName = imageFileName;
          return gridInformation;
        }
      }
      GridInformation gridInformationNew = new GridInformation(text, value, imageFileName);
      gridInformations.Add(gridInformationNew);
      return gridInformationNew;
    }

    public int Count
    {
      get { return gridInformations.Count; }
    }

    public bool IsEmpty
    {
      get { return Count == 0; }
    }

    public GridInformation this[int index]
    {
      get { return gridInformations[index]; }
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      return gridInformations.GetEnumerator();
    }
  }
}

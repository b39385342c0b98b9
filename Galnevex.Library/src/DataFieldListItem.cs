/*
 * Holds one choice for a list field as a key string paired with display text. Every constructor
 * turns its key into a string with ToString, and the single-argument forms use the same text for
 * both key and value.
 */
namespace Galnevex.Library
{
  public class DataFieldListItem
  {
    public DataFieldListItem(string key, string value)
    {
      this.key = key;
      this.value = value;
    }

    public DataFieldListItem(long id, string value)
    {
      this.key = id.ToString();
      this.value = value;
    }

    /// <summary>
    /// The key text follows the current culture's number format, so 1.5 may become "1,5".
    /// </summary>
    public DataFieldListItem(double key, string value)
    {
      this.key = key.ToString();
      this.value = value;
    }

    public DataFieldListItem(string value)
    {
      this.key = value;
      this.value = value;
    }

    public DataFieldListItem(long value)
    {
      this.key = value.ToString();
      this.value = value.ToString();
    }

    public DataFieldListItem(double value)
    {
      this.key = value.ToString();
      this.value = value.ToString();
    }

    public DataFieldListItem(bool key, string value)
    {
      this.key = key.ToString();
      this.value = value;
    }

    public string Key
    {
      get
      {
        return key;
      }
    }

    /// <summary>
    /// Converts the stored key string back to a number through Utils.ToLong on every read.
    /// </summary>
    public long Id
    {
      get
      {
        return Utils.ToLong(key);
      }
    }

    public string Value
    {
      get
      {
        return value;
      }
    }

    /// <summary>
    /// Returns the display text, not the key.
    /// </summary>
    public override string ToString()
    {
      return value;
    }

    private string key;
    private string value;
  }
}

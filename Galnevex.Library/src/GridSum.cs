/*
 * Describes one summary total for a grid column: caption, unit and an optional where condition,
 * plus three decimal totals and a flag that callers read and set.
 */
namespace Galnevex.Library
{
  public class GridSum
  {
    private string caption;
    private string columnName;
    private string unit;
    private string where;
    /// <summary>
    /// Value, SelectedValue and FilteredValue start at zero; FilteredValue keeps its default
    /// because the constructor does not assign it.
    /// </summary>
    private decimal value;
    private decimal selectedValue;
    private decimal filteredValue;
    private bool flag;

    public GridSum(string caption, string columnName, string unit = "", string where = "")
    {
      this.caption = caption;
      this.columnName = columnName;
      this.unit = unit;
      this.where = where;
      value = 0;
      selectedValue = 0;
      flag = false;
    }

    public string Caption
    {
      get { return caption; }
      set { caption = value; }
    }

    public string ColumnName
    {
      get { return columnName; }
    }

    public string Unit
    {
      get { return unit; }
      set { unit = value; }
    }

    public string Where
    {
      get { return where; }
      set { where = value; }
    }

    public decimal Value
    {
      get { return value; }
      set { this.value = value; }
    }

    public decimal SelectedValue
    {
      get { return selectedValue; }
      set { selectedValue = value; }
    }

    public decimal FilteredValue
    {
      get { return filteredValue; }
      set { filteredValue = value; }
    }

    public bool Flag
    {
      get { return flag; }
      set { flag = value; }
    }

    /// <summary>
    /// Formats Value with two decimals, then a space and the unit; with an empty unit the string
    /// ends in a space.
    /// </summary>
    public override string ToString()
    {
      return Utils.ToCurrencyString(value, 2) + ' ' + unit;
    }
  }
}

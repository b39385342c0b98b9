/*
 * Describes one grid column: its caption, source column name, optional join table and join column
 * or SQL text, display type, visibility, position and width. Every constructor fills the same
 * fields with its own defaults, wraps the caption into a hint at 20 characters and then calls
 * SetWidth to size the column from text. AliasName is the key that GridColumns uses to look a
 * column up and to store its settings. The Is* properties group GridColumnType values so callers
 * can test a whole family of types with one check.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class GridColumn
  {
    private string caption;
    private string columnName;
    private string joinTableName;
    private string joinColumnName;
    private string sql;
    private GridColumnType gridColumnType;
    private bool visible;
    private double width;
    private double proportion;
    private int displayIndex;
    private string hint;
    /// <summary>
    /// Only the List constructor or the setter assigns this; with the other constructors it stays
    /// null.
    /// </summary>
    private Collection<DataFieldListItem> dataFieldListItems;
    /// <summary>
    /// Created on first use inside SetWidth and kept per column. It is used only to measure text
    /// width.
    /// </summary>
    private Printer printer;

    /// <summary>
    /// Builds a Hidden, invisible column whose caption is the column name in square brackets; for
    /// example "ID" gets the caption "[ID]".
    /// </summary>
    public GridColumn(string columnName)
    {
      caption = '[' + columnName + ']';
      hint = Utils.WordWrap(caption, 20);
      this.columnName = columnName;
      sql = "";
      joinTableName = "";
      joinColumnName = "";
      gridColumnType = GridColumnType.Hidden;
      visible = false;
      displayIndex = 0;
      // The width field still holds its default 0.0 here, so SetWidth measures text rather than
      // taking a fixed width.
      SetWidth(width);
    }

    public GridColumn(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      this.caption = caption;
      hint = Utils.WordWrap(this.caption, 20);
      this.columnName = columnName;
      sql = "";
      joinTableName = "";
      joinColumnName = "";
      this.gridColumnType = gridColumnType;
      visible = true;
      displayIndex = 0;
      SetWidth(width);
    }

    public GridColumn(string caption, string columnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      this.caption = caption;
      hint = Utils.WordWrap(this.caption, 20);
      this.columnName = columnName;
      sql = "";
      this.joinTableName = joinTableName;
      // The join column name is derived from the table name through DataFunctions.Identity instead
      // of being passed in.
      joinColumnName = DataFunctions.Identity(joinTableName);
      this.gridColumnType = gridColumnType;
      visible = true;
      displayIndex = 0;
      SetWidth(width);
    }

    /// <summary>
    /// The join column name comes before the join table name in this parameter list, which is the
    /// reverse of the field order below.
    /// </summary>
    public GridColumn(string caption, string columnName, string joinColumnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      this.caption = caption;
      hint = Utils.WordWrap(this.caption, 20);
      this.columnName = columnName;
      sql = "";
      this.joinColumnName = joinColumnName;
      this.joinTableName = joinTableName;
      this.gridColumnType = gridColumnType;
      visible = true;
      displayIndex = 0;
      SetWidth(width);
    }

    /// <summary>
    /// Only this constructor stores SQL text; the others leave SQL as an empty string.
    /// </summary>
    public GridColumn(int a, string caption, string sql, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      this.caption = caption;
      hint = Utils.WordWrap(this.caption, 20);
      this.columnName = columnName;
      this.sql = sql;
      joinTableName = "";
      joinColumnName = "";
      this.gridColumnType = gridColumnType;
      visible = true;
      displayIndex = 0;
      SetWidth(width);
    }

    /// <summary>
    /// Forces the List type and keeps the supplied items. joinColumnName is not assigned here and
    /// stays null.
    /// </summary>
    public GridColumn(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems)
    {
      this.caption = caption;
      hint = Utils.WordWrap(this.caption, 20);
      this.columnName = columnName;
      sql = "";
      joinTableName = "";
      gridColumnType = GridColumnType.List;
      this.dataFieldListItems = dataFieldListItems;
      visible = true;
      displayIndex = 0;
      SetWidth(width);
    }

    /// <summary>
    /// A positive width is kept as given. Zero or less measures the text, adjusts it by type and
    /// adds 16, and the result is always cut to a whole number.
    /// </summary>
    private void SetWidth(double width)
    {
      string s = caption;
      // These captions are swapped for a fixed sample string before measuring, so the width comes
      // from that sample instead of from the caption.
      if (s == "NIP") s = "PL-1234567890";
      else if (s == "Telefon") s = "+48 (0-00) 000-00-00";
      else if (s == "E-mail") s = "uzytkownik01@firma-przyklad.example";
      else if (s.IndexOf("Miejscowość") >= 0) s = "Wierzchosławiczki";

      // The measuring printer is created only when a width has to be measured, and its font is set
      // to 9 points.
      if (width == 0.0 && printer == null) printer = new Printer(100.0f, 100.0f, 96, 96) { FontSize = 9.0f };

      if (width > 0) this.width = width;
      else
      {
        // Worked example: an Integer column not named "LP" that measures 30 is raised to 55 and
        // then becomes 71. A LongText column that measures 100 is doubled to 200 and then becomes
        // 216.
        this.width = printer.TextWidth(s, 320);
        if (gridColumnType == GridColumnType.LongText) this.width *= 2;
        else if (IsNumeric && this.width < 55 && ColumnName != "LP") this.width = 55;
        this.width += 16;
      }
      // The cast drops the fraction toward zero, so 71.8 becomes 71.
      this.width = (int) this.width;
    }

    public string Caption
    {
      get { return caption; }
      set { caption = value; }
    }

    public string Hint
    {
      get { return hint; }
      // The setter wraps at 10 characters, while the constructors wrap the caption at 20.
      set { hint = Utils.WordWrap(value, 10); }
    }

    public string ColumnName
    {
      get { return columnName; }
    }
    public string JoinColumnName
    {
      get { return joinColumnName; }
    }
    public string JoinTableName
    {
      get { return joinTableName; }
    }
    public string SQL
    {
      get { return sql; }
    }

    public string AliasName
    {
      // A joined column gets the join table name, an underscore and the column name; for example
      // table "KLIENT" and column "NAZWA" give "KLIENT_NAZWA". Other columns go through
      // DataFunctions.FieldName.
      get { return IsJoinTable ? JoinTableName + '_' + columnName : DataFunctions.FieldName(columnName); }
    }

    public bool IsJoinTable
    {
      // A null or empty join table name means the column is not joined.
      get { return joinTableName != null && joinTableName.Length > 0; }
    }

    public GridColumnType GridColumnType
    {
      get { return gridColumnType; }
      set { gridColumnType = value; }
    }

    public bool Visible
    {
      get { return visible; }
      set { visible = value; }
    }

    public double Width
    {
      get { return width; }
      set { width = value; }
    }

    public double Proportion
    {
      get { return proportion; }
      set { proportion = value; }
    }

    public int DisplayIndex
    {
      get { return displayIndex; }
      set { displayIndex = value; }
    }

    public Collection<DataFieldListItem> DataFieldListItems
    {
      get { return dataFieldListItems; }
      set { dataFieldListItems = value; }
    }

    public bool IsLogic
    {
      get { return gridColumnType == GridColumnType.Boolean || gridColumnType == GridColumnType.CheckBox; }
    }

    public bool IsNumeric
    {
      // Integer counts as numeric here, along with Float, Currency and Float0 through Float9.
      get { return gridColumnType == GridColumnType.Integer || gridColumnType == GridColumnType.Float || gridColumnType == GridColumnType.Currency || gridColumnType == GridColumnType.Float0 || gridColumnType == GridColumnType.Float1 || gridColumnType == GridColumnType.Float2 || gridColumnType == GridColumnType.Float3 || gridColumnType == GridColumnType.Float4 || gridColumnType == GridColumnType.Float5 || gridColumnType == GridColumnType.Float6 || gridColumnType == GridColumnType.Float7 || gridColumnType == GridColumnType.Float8 || gridColumnType == GridColumnType.Float9; }
    }

    public bool IsFloating
    {
      // This is the same type list as IsNumeric but without Integer.
      get { return gridColumnType == GridColumnType.Float || gridColumnType == GridColumnType.Currency || gridColumnType == GridColumnType.Float0 || gridColumnType == GridColumnType.Float1 || gridColumnType == GridColumnType.Float2 || gridColumnType == GridColumnType.Float3 || gridColumnType == GridColumnType.Float4 || gridColumnType == GridColumnType.Float5 || gridColumnType == GridColumnType.Float6 || gridColumnType == GridColumnType.Float7 || gridColumnType == GridColumnType.Float8 || gridColumnType == GridColumnType.Float9; }
    }

    public bool IsDateOrTime
    {
      get { return gridColumnType == GridColumnType.Date || gridColumnType == GridColumnType.Time || gridColumnType == GridColumnType.DateTime; }
    }
  }
}

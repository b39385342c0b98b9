/*
 * Describes one input in an editor: its caption, bound column, input type and current value, plus
 * optional list, dictionary or button data. Each constructor sets up one kind of field: a
 * separator, a plain typed input, a list filled from a table, a fixed item list, or a button with
 * a click handler. Writes go through Value, which converts by type, sets Changed and may call the
 * ValueChanged delegate unless LockNotify is set. Reads through Value format numbers and map empty
 * values to DBNull.Value. Table-backed lists load lazily in List and reload after Refresh is set
 * true.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Collections;

namespace Galnevex.Library
{
  public class EditorField
  {
    /// <summary>
    /// Creates a separator entry: only the caption is set and IsSeparator is true, while the column
    /// name stays null.
    /// </summary>
    public EditorField(string caption)
    {
      this.caption = caption;
      this.isSeparator = true;
      this.LockNotify = false;
      this.enabled = true;
      this.pattern = "";
      this.changed = false;
      this.imageFileName = "";
    }

    /// <summary>
    /// Plain typed input. defaultValue becomes the initial value directly, without the conversion
    /// the Value setter would apply, and the DefaultValue property is left unset.
    /// </summary>
    public EditorField(string caption, string columnName, EditorFieldType editorFieldType, bool required = false, int maxLength = 0, string pattern = "", object defaultValue = null)
    {
      this.caption = caption;
      this.columnName = columnName;
      this.editorFieldType = editorFieldType;
      this.required = required;
      this.value = defaultValue;
      this.isSeparator = false;
      this.LockNotify = false;
      this.enabled = true;
      this.maxLength = maxLength;
      this.pattern = pattern;
      this.changed = false;
      this.imageFileName = "";
    }

    /// <summary>
    /// Field whose value is picked through the given dictionary type; the value starts null.
    /// </summary>
    public EditorField(string caption, string columnName, Type dictionary, string dictionaryField, EditorFieldType editorFieldType = EditorFieldType.Button, bool required = false)
    {
      this.caption = caption;
      this.columnName = columnName;
      this.editorFieldType = editorFieldType;
      this.required = required;
      this.value = null;
      this.dictionary = dictionary;
      this.dictionaryField = dictionaryField;
      this.isSeparator = false;
      this.LockNotify = false;
      this.enabled = true;
      this.pattern = "";
      this.changed = false;
      this.imageFileName = "";
    }

    /// <summary>
    /// List field filled from tableList by List on first read, using fieldListKey for each item's
    /// key and fieldListText for its text. An empty orderByList falls back to fieldListText.
    /// </summary>
    public EditorField(string caption, string columnName, string fieldListKey, string fieldListText, string tableList, string whereList = "", string orderByList = "", bool required = false, Type dictionary = null, string dictionaryField = "", bool isEditable = false)
    {
      this.caption = caption;
      this.columnName = columnName;
      this.editorFieldType = EditorFieldType.List;
      this.required = required;
      this.fieldListKey = fieldListKey;
      this.fieldListText = fieldListText;
      this.tableList = tableList;
      this.whereList = whereList;
      if (orderByList == "")
        this.orderByList = fieldListText;
      else
        this.orderByList = orderByList;
      this.dictionary = dictionary;
      this.dictionaryField = dictionaryField;
      this.isEditable = isEditable;
      this.isSeparator = false;
      this.LockNotify = false;
      this.enabled = true;
      this.pattern = "";
      this.changed = false;
      this.imageFileName = "";
    }

    /// <summary>
    /// The caller's collection reference is kept, not copied, so later changes to it show up in
    /// List.
    /// </summary>
    public EditorField(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool required = false, object defaultValue = null, bool isEditable = false)
    {
      this.caption = caption;
      this.columnName = columnName;
      this.editorFieldType = EditorFieldType.List;
      this.required = required;
      this.value = defaultValue;
      this.dataFieldListItems = dataFieldListItems;
      this.isSeparator = false;
      this.LockNotify = false;
      this.enabled = true;
      this.isEditable = isEditable;
      this.pattern = "";
      this.changed = false;
      this.imageFileName = "";
    }

    /// <summary>
    /// Each string becomes an item whose key and text are both that string, so repeated strings
    /// give repeated keys.
    /// </summary>
    public EditorField(string caption, string columnName, string[] items, bool required = false, object defaultValue = null)
    {
      this.caption = caption;
      this.columnName = columnName;
      this.editorFieldType = EditorFieldType.List;
      this.required = required;
      this.value = defaultValue;
      Collection<DataFieldListItem> dataFieldListItemCollection = new Collection<DataFieldListItem>();
      foreach (string itemText in items)
        dataFieldListItemCollection.Add(new DataFieldListItem(itemText, itemText));
      this.dataFieldListItems = dataFieldListItemCollection;
      this.isSeparator = false;
      this.LockNotify = false;
      this.enabled = true;
      this.pattern = "";
      this.changed = false;
      this.imageFileName = "";
    }

    /// <summary>
    /// Button field: the column name is the empty string and the click handler is kept in OnClick.
    /// </summary>
    public EditorField(string caption, string imageFileName, EventHandler onClick)
    {
      this.caption = caption;
      this.columnName = "";
      this.editorFieldType = EditorFieldType.Button;
      this.required = false;
      this.value = defaultValue;
      this.isSeparator = false;
      this.LockNotify = false;
      this.enabled = true;
      this.changed = false;
      this.onClick = onClick;
      this.imageFileName = imageFileName;
    }

    /// <summary>
    /// Delegate called by the Value setter and by Clear after the value changes.
    /// </summary>
    public EditorFieldChanged ValueChanged
    {
      get
      {
        return editorFieldValueChanged;
      }
      set
      {
        editorFieldValueChanged = value;
      }
    }

    /// <summary>
    /// Delegate called by Enabled only when the flag actually flips.
    /// </summary>
    public EditorFieldChanged EnabledChanged
    {
      get
      {
        return editorFieldEnabledChanged;
      }
      set
      {
        editorFieldEnabledChanged = value;
      }
    }


    public string Caption { get => caption; set => caption = value; }
    public string ColumnName { get => columnName; }

    public EditorFieldType EditorFieldType { get => editorFieldType; set => editorFieldType = value; }

    public bool Requiered { get => required; set => required = value; }
    public int MaxLength { get => maxLength; }
    public string Pattern { get => pattern; }

    /// <summary>
    /// True for null and for any value whose text is empty, so both "" and DBNull.Value count as
    /// empty.
    /// </summary>
    public bool IsNull
    {
      get
      {
        return value == null || value.ToString() == "";
      }
    }

    public Type Dictionary { get => dictionary; set => dictionary = value; }
    public string DictionaryField { get => dictionaryField; set => dictionaryField = value; }
    public Collection<DataFieldListItem> DataFieldListItems { get => dataFieldListItems; set => dataFieldListItems = value; }
    public EventHandler OnClick { get => onClick; set => onClick = value; }
    public string ImageFileName { get => imageFileName; set => imageFileName = value; }
    public bool IsEditable { get => isEditable; set => isEditable = value; }

    /// <summary>
    /// Sets the value to null directly, bypassing the Value setter. There is no type conversion and
    /// Changed is not set, and the change delegate fires even if the value was already null, unless
    /// LockNotify is on.
    /// </summary>
    public void Clear()
    {
      value = null;
      if (editorFieldValueChanged != null && lockNotify == false)
      {
        lockNotify = true;
        editorFieldValueChanged(this);
        lockNotify = false;
      }
    }

    /// <summary>
    /// Null becomes "", so callers can trim or measure the result without a null check.
    /// </summary>
    public string AsString
    {
      get
      {
        if (value == null)
          return "";
        else
          return value.ToString();
      }
    }

    /// <summary>
    /// This and the other As* conversions below read the raw stored value, not the formatted one
    /// Value returns.
    /// </summary>
    public bool AsBoolean
    {
      get
      {
        return Utils.ToBool(value);
      }
    }

    public int AsInt
    {
      get
      {
        return Utils.ToInt(value);
      }
    }

    public long AsLong
    {
      get
      {
        return Utils.ToLong(value);
      }
    }


    public decimal AsDecimal
    {
      get
      {
        return Utils.ToDecimal(value);
      }

      // Routes through the Value setter, so float-type fields store the result of
      // Utils.CorrectFloat and the change delegate may fire.
      set
      {
        Value = value;
      }
    }

    public double AsDouble
    {
      get
      {
        return Utils.ToDouble(value);
      }
    }

    public float AsFloat
    {
      get
      {
        return Utils.ToFloat(value);
      }
    }

    public DateTime AsDateTime
    {
      get
      {
        return Utils.ToDateTime(value);
      }
    }

    /// <summary>
    /// Builds the stream from the AsString text, so an empty field gives Utils.ToStream of an empty
    /// string.
    /// </summary>
    public Stream AsStream
    {
      get
      {
        return Utils.ToStream(AsString);
      }
    }

    /// <summary>
    /// Casts the formatted Value. An empty field yields DBNull.Value and the cast throws
    /// InvalidCastException, so check IsNull first.
    /// </summary>
    public byte[] AsArray
    {
      get
      {
        return (byte[])Value;
      }
    }

    /// <summary>
    /// Currency and Label values that parse as decimal come back as text with two decimals, for
    /// example 3.5 as "3.50". Float types likewise return formatted text, and any empty value
    /// returns DBNull.Value.
    /// </summary>
    public object Value
    {
      get
      {
        if (editorFieldType == EditorFieldType.Currency || editorFieldType == EditorFieldType.Label)
        {
          if (IsNull == false)
          {
            // TryParse uses the current culture; text that does not parse is returned unchanged.
            decimal value;
            if (decimal.TryParse(this.value.ToString(), out value))
              return value.ToString("F2");
            else
              return this.value;
          }
          else
            return DBNull.Value;
        }
        else if (editorFieldType == EditorFieldType.Float || editorFieldType == EditorFieldType.Float0 || editorFieldType == EditorFieldType.Float1 || editorFieldType == EditorFieldType.Float2
        || editorFieldType == EditorFieldType.Float3 || editorFieldType == EditorFieldType.Float4 || editorFieldType == EditorFieldType.Float5
        || editorFieldType == EditorFieldType.Float6 || editorFieldType == EditorFieldType.Float7 || editorFieldType == EditorFieldType.Float8)
        {
          if (IsNull == false)
          {
            decimal value;
            if (decimal.TryParse(this.value.ToString(), out value))
            {
              // Float uses the general format. The numbered types take their decimal count from
              // the enum's integer value minus 40, so a member whose value is 43 formats with
              // "F3".
              if (EditorFieldType == EditorFieldType.Float)
                return value.ToString("G").ToString();
              else
                return value.ToString("F" + ((int)EditorFieldType - 40).ToString());
            }
            else
              return this.value;
          }
          else
            return DBNull.Value;
        }
        else if (IsNull == false)
         return value;
       else
         return DBNull.Value;
      }

      set
      {
        // Equality is by text: setting "5" over a stored int 5 counts as no change, so nothing is
        // stored, Changed is left as is and no delegate fires.
        if (this.value == null || value == null || this.value.ToString() != value.ToString())
        {
          // Going from null to an empty string stores "" as is and marks Changed, but skips both
          // conversion and the change delegate.
          if (this.value == null && value != null && value.ToString() == "")
            this.value = value;
          else
          {
            // Date, Time and DateTime all normalise through Utils.ToDateTimeString.
            if (editorFieldType == EditorFieldType.Date)
              this.value = Utils.ToDateTimeString(value);
            else if (editorFieldType == EditorFieldType.Time)
              this.value = Utils.ToDateTimeString(value);
            else if (editorFieldType == EditorFieldType.DateTime)
              this.value = Utils.ToDateTimeString(value);
            else if (editorFieldType == EditorFieldType.Currency || editorFieldType == EditorFieldType.Float || editorFieldType == EditorFieldType.Float0 || editorFieldType == EditorFieldType.Float1 || editorFieldType == EditorFieldType.Float2
            || editorFieldType == EditorFieldType.Float3 || editorFieldType == EditorFieldType.Float4 || editorFieldType == EditorFieldType.Float5
            || editorFieldType == EditorFieldType.Float6 || editorFieldType == EditorFieldType.Float7 || editorFieldType == EditorFieldType.Float8)
              this.value = Utils.CorrectFloat(value);
            else if (editorFieldType == EditorFieldType.PrefixUE && value != null)
              this.value =  value.ToString().ToUpper();
            else
              this.value = value;

            // LockNotify is set around the callback, so a handler that writes Value again stores
            // its value without a nested notification.
            if (editorFieldValueChanged != null && lockNotify == false)
            {
              lockNotify = true;
              editorFieldValueChanged(this);
              lockNotify = false;
            }
          }

          // Changed is set for every stored change, including the null-to-empty case.
          changed = true;
        }
      }
    }

    /// <summary>
    /// Byte arrays are written raw; anything else, including an empty field, is written as its
    /// AsString text.
    /// </summary>
    public void SaveToFile(string fileName)
    {
      if (Value is byte[])
        File.WriteAllBytes(fileName, AsArray);
      else
        File.WriteAllText(fileName, AsString);
    }

    /// <summary>
    /// The whole file text goes through the Value setter, so conversion, Changed and the change
    /// delegate apply as for any assignment.
    /// </summary>
    public void LoadFromFile(string fileName)
    {
      Value = File.ReadAllText(fileName);
    }

    public bool Enabled
    {
      get
      {
        return enabled;
      }
      set
      {
        bool before = enabled;
        enabled = value;
        if (editorFieldEnabledChanged != null && value != before)
          editorFieldEnabledChanged(this);
      }
    }

    /// <summary>
    /// Set only through this property. Constructors that take a defaultValue argument put it
    /// straight into the value instead.
    /// </summary>
    public object DefaultValue
    {
      get
      {
        return defaultValue;
      }
      set
      {
        defaultValue = value;
      }
    }

    public bool IsSeparator
    {
      get
      {
        return isSeparator;
      }
    }

    /// <summary>
    /// Integer and Numeric, plus every type IsVarFloat accepts.
    /// </summary>
    public bool IsNumeric
    {
      get
      {
        return IsVarFloat || editorFieldType == EditorFieldType.Integer || editorFieldType == EditorFieldType.Numeric;
      }
    }

    /// <summary>
    /// Currency and the Float family, the same types whose writes go through Utils.CorrectFloat.
    /// </summary>
    public bool IsVarFloat
    {
      get
      {
        return editorFieldType == EditorFieldType.Currency || editorFieldType == EditorFieldType.Float || editorFieldType == EditorFieldType.Float0 || editorFieldType == EditorFieldType.Float1 || editorFieldType == EditorFieldType.Float2
          || editorFieldType == EditorFieldType.Float3 || editorFieldType == EditorFieldType.Float4 || editorFieldType == EditorFieldType.Float5
          || editorFieldType == EditorFieldType.Float6 || editorFieldType == EditorFieldType.Float7 || editorFieldType == EditorFieldType.Float8;
      }
    }

    /// <summary>
    /// Table-backed lists are built on first read and cached in dataFieldListItems. Every read
    /// returns a new array copy of the items.
    /// </summary>
    public object[] List
    {
      get
      {
        if (dataFieldListItems == null)
        {
          Collection<DataFieldListItem> dataFieldListItems = new Collection<DataFieldListItem>();
          // Tables that have the column named by DataFunctions.ParentIdentity are read as a tree;
          // other tables are read with a flat select.
          if (DataBase.DataSet.Tables[tableList].Columns.Contains(DataFunctions.ParentIdentity(tableList)))
          {
            TreeCategory treeCategory = new TreeCategory() { TableName = tableList, ColumnName = fieldListText };
            treeCategory.SetWhere(0, whereList);
            treeCategory.Open();
            foreach (TreeElement treeElement in treeCategory.TreeElements)
            {
              // Only elements holding a DataRow with non-empty text are added. The text is
              // indented four spaces per level below 1, so "Abc" at level 3 gets eight leading
              // spaces.
              if (treeElement.Value is System.Data.DataRow && treeElement.Text != "")
                dataFieldListItems.Add(new DataFieldListItem((treeElement.Value as System.Data.DataRow)[fieldListKey].ToString(), treeElement.Text.PadLeft(treeElement.Text.Length + (treeElement.Level - 1) * 4, ' ')));
            }
          }
          else
          {
            using (System.Data.DataTable dataTable = DataBase.Select("*", tableList, whereList, orderByList, "", 0, 0))
            {
              foreach (System.Data.DataRow dataRow in dataTable.Rows)
              {
                string text = "";
                // fieldListText may name several comma-separated columns, and each value is
                // followed by a space. So "Color, Size" gives "Red Large " with a trailing space.
                foreach (string x in fieldListText.Split(','))
                {
                  text += dataRow[x.Trim()].ToString();
                  text += " ";
                }
                dataFieldListItems.Add(new DataFieldListItem(dataRow[fieldListKey].ToString(), text));
              }
            }
          }
          this.dataFieldListItems = dataFieldListItems;
        }

        ArrayList arrayList = new ArrayList();
        foreach (DataFieldListItem dataFieldListItem in dataFieldListItems)
          arrayList.Add(dataFieldListItem);
        return arrayList.ToArray();
      }
    }

    /// <summary>
    /// While true, Value and Clear store without calling ValueChanged.
    /// </summary>
    public bool LockNotify { get => lockNotify; set => lockNotify = value; }

    /// <summary>
    /// Setting true drops the cached items of a table-backed list, so the next List read reloads
    /// them. Lists given as a collection or string array have no tableList and keep their items.
    /// </summary>
    public bool Refresh
    {
      get
      {
        return refresh;
      }

      set
      {
        refresh = value;
        if (refresh == true && tableList != null)
          dataFieldListItems = null;
      }
    }

    /// <summary>
    /// Set by every stored change in the Value setter; it is cleared only by assigning this
    /// property.
    /// </summary>
    public bool Changed { get => changed; set => changed = value; }



    private string caption;
    private string columnName;
    private EditorFieldType editorFieldType;
    private bool required;
    private object defaultValue;
    private object value;
    private bool enabled;
    private string fieldListKey;
    private string fieldListText;
    private string tableList;
    private string whereList;
    private string orderByList;
    private bool isEditable;
    private Type dictionary;
    private string dictionaryField;
    private int maxLength;
    private string pattern;
    private EditorFieldChanged editorFieldValueChanged;
    private EditorFieldChanged editorFieldEnabledChanged;
    /// <summary>
    /// Null means not yet loaded for a table-backed list.
    /// </summary>
    private Collection<DataFieldListItem> dataFieldListItems;
    private bool isSeparator;
    private bool lockNotify;
    private bool refresh;
    private bool changed;
    private EventHandler onClick;
    private string imageFileName;
  }
}

/*
 * Groups editor fields under a caption and decides how the section is shown: as a grid when one
 * was given, as a web page when a URL was given, otherwise as its own fields. The AddDataField
 * overloads and AddButton mirror EditorField's constructors, append the new field and return it so
 * the caller can adjust it further. Fields are found by column name with a linear search that
 * returns the first match.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class EditorSection
  {
    /// <summary>
    /// Plain field section: with no grid and no URL, IsFields is true.
    /// </summary>
    public EditorSection(string caption)
    {
      this.caption = caption;
      this.grid = null;
      this.required = false;
      this.webBrowser = null;
      this.imageFileName = null;
      this.url = null;
      this.fields = new Collection<EditorField>();
    }

    /// <summary>
    /// A non-null grid makes this a grid section; a null one leaves it a field section.
    /// </summary>
    public EditorSection(string caption, Grid grid, bool required = false)
    {
      this.caption = caption;
      this.grid = grid;
      this.required = required;
      this.webBrowser = null;
      this.imageFileName = null;
      this.url = null;
      this.fields = new Collection<EditorField>();
    }

    public EditorSection(string caption, string imageFileName)
    {
      this.caption = caption;
      this.grid = null;
      this.required = false;
      this.webBrowser = null;
      this.imageFileName = imageFileName;
      this.url = null;
      this.fields = new Collection<EditorField>();
    }

    public EditorSection(string caption, string imageFileName, Grid grid, bool required = false)
    {
      this.caption = caption;
      this.grid = grid;
      this.required = required;
      this.webBrowser = null;
      this.imageFileName = imageFileName;
      this.url = null;
      this.fields = new Collection<EditorField>();
    }

    /// <summary>
    /// A non-null url makes IsWebBrowser true and IsFields false. The WebBrowser object starts
    /// unset until a caller assigns it.
    /// </summary>
    public EditorSection(string caption, string url, bool remote)
    {
      this.caption = caption;
      this.grid = null;
      this.required = false;
      this.imageFileName = null;
      this.url = url;
      this.fields = new Collection<EditorField>();
    }

    /// <summary>
    /// Adds an already built field as is, for settings the other overloads don't take.
    /// </summary>
    public EditorField AddDataField(EditorField editorField)
    {
      fields.Add(editorField);
      return editorField;
    }

    public EditorField AddDataField(string caption, string columnName, EditorFieldType editorFieldType, bool required = false, int maxLength = 0, string pattern = "", object defaultValue = null)
    {
      EditorField editorField = new EditorField(caption, columnName, editorFieldType, required, maxLength, pattern, defaultValue);
      fields.Add(editorField);
      return editorField;
    }

    public EditorField AddDataField(string caption, string columnName, Type dictionary, string dictionaryField, EditorFieldType editorFieldType = EditorFieldType.Button, bool required = false)
    {
      EditorField editorField = new EditorField(caption, columnName, dictionary, dictionaryField, editorFieldType, required);
      fields.Add(editorField);
      return editorField;
    }

    public EditorField AddDataField(string caption, string columnName, string fieldListKey, string fieldListText, string tableList, string whereList = "", string orderByList = "", bool required = false, Type dictionary = null, string dictionaryField = "", bool isEditable = false)
    {
      EditorField editorField = new EditorField(caption, columnName, fieldListKey, fieldListText, tableList, whereList, orderByList, required, dictionary, dictionaryField, isEditable);
      fields.Add(editorField);
      return editorField;
    }

    public EditorField AddDataField(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool required = false, object defaultValue = null, bool isEditable = false)
    {
      EditorField editorField = new EditorField(caption, columnName, dataFieldListItems, required, defaultValue, isEditable);
      fields.Add(editorField);
      return editorField;
    }

    public EditorField AddDataField(string caption, string columnName, string[] items, bool required = false, object defaultValue = null)
    {
      EditorField editorField = new EditorField(caption, columnName, items, required, defaultValue);
      fields.Add(editorField);
      return editorField;
    }

    public EditorField AddButton(string caption, string imageFileName, EventHandler onClick)
    {
      EditorField editorField = new EditorField(caption, imageFileName, onClick);
      fields.Add(editorField);
      return editorField;
    }

    /// <summary>
    /// The separator's column name stays null, so the name indexer finds it only when given null.
    /// </summary>
    public void AddSeparator(string caption)
    {
      EditorField editorField = new EditorField(caption);
      editorField.EditorFieldType = EditorFieldType.Separator;
      fields.Add(editorField);
    }

    /// <summary>
    /// Buttons have an empty column name, so Exists("") is true whenever the section holds a
    /// button.
    /// </summary>
    public bool Exists(string columnName)
    {
      return this[columnName] != null;
    }

    /// <summary>
    /// Builds a new collection without every field of that name, so duplicates all go. A Fields
    /// collection fetched earlier keeps the old contents.
    /// </summary>
    public void Delete(string columnName)
    {
      Collection<EditorField> fields = new Collection<EditorField>();
      foreach (EditorField editorField in this.fields)
      {
        if (editorField.ColumnName != columnName)
          fields.Add(editorField);
      }
      this.fields = fields;
    }

    public string Caption
    {
      get
      {
        return caption;
      }
    }

    public bool Required
    {
      get
      {
        return required;
      }
    }

    public Collection<EditorField> Fields
    {
      get
      {
        return fields;
      }
    }

    /// <summary>
    /// Returns the first field with that column name, or null. With duplicate names, the later
    /// fields are reachable only through the int indexer or Fields.
    /// </summary>
    public EditorField this[string columnName]
    {
      get
      {
        foreach (EditorField editorField in fields)
        {
          if (editorField.ColumnName == columnName)
            return editorField;
        }
        return null;
      }
    }

    /// <summary>
    /// An out-of-range index throws ArgumentOutOfRangeException from Collection.
    /// </summary>
    public EditorField this[int index]
    {
      get
      {
        return fields[index];
      }
    }

    /// <summary>
    /// A grid or URL takes precedence, so a section shows its own fields only when it has neither.
    /// </summary>
    public bool IsFields
    {
      get
      {
        return IsGrid == false && IsWebBrowser == false;
      }
    }

    public bool IsGrid
    {
      get
      {
        return grid != null;
      }
    }

    public Grid Grid
    {
      get
      {
        return grid;
      }
    }

    public bool IsWebBrowser
    {
      get
      {
        return url != null;
      }
    }

    /// <summary>
    /// Holds whatever browser object is attached; the section itself only stores it.
    /// </summary>
    public object WebBrowser
    {
      get
      {
        return webBrowser;
      }
      set
      {
        webBrowser = value;
      }
    }


    public string ImageFileName
    {
      get
      {
        return imageFileName;
      }
      set
      {
        imageFileName = value;
      }
    }

    public string URL
    {
      get
      {
        return url;
      }
    }


    private string caption;
    private Collection<EditorField> fields;
    private Grid grid;
    private object webBrowser;
    private string url;
    private string imageFileName;
    private bool required;
  }
}

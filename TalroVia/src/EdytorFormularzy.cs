/*
 * Abstract base for form definitions that build their fields through a wrapped Editor; the Add*
 * methods, the indexer and Abort pass straight through to it. Subclasses supply defaults, layout,
 * reactions to field changes and XML output. Helper methods turn empty or zero values into
 * placeholders, either text or DBNull, before they are written out. Parametry reaches through the
 * editor, so the editor passed in must be an EditorDokumentyElektroniczne for that property to
 * work.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;

namespace TalroVia
{
  public abstract class EdytorFormularzy
  {
    /// <summary>
    /// Set once in the constructor; every forwarding member depends on it.
    /// </summary>
    private Editor editor;
    /// <summary>
    /// Only stored and returned through IsCreated; nothing else in this class sets or reads it.
    /// </summary>
    private bool isCreated;

    /// <summary>
    /// The four abstract members are where each concrete form defines its defaults, its fields, its
    /// response to edits and its XML.
    /// </summary>
    public abstract void SetDefault();
    public abstract void Create();
    public abstract void ValueChanged(EditorField editorField);
    public abstract void BuildXML(XMLBuilder xml);

    public EdytorFormularzy(Editor editor)
    {
      this.editor = editor;
    }

    public void AddSection(string caption)
    {
      editor.AddSection(caption);
    }

    public void AddSection(string caption, Grid grid, bool required = false)
    {
      editor.AddSection(caption, grid, required);
    }

    public void AddSection(string caption, string url)
    {
      editor.AddSection(caption, url);
    }

    public void AddWebBrowser(string caption, string url)
    {
      editor.AddWebBrowser(caption, url);
    }

    public void AddDataField(string caption, string columnName, EditorFieldType editorFieldType, bool required = false, int maxLength = 0, string pattern = "", object defaultValue = null)
    {
      editor.AddDataField(caption, columnName, editorFieldType, required, maxLength, pattern, defaultValue);
    }

    public void AddDataField(string caption, string columnName, Type dictionary, string dictionaryField, EditorFieldType editorFieldType = EditorFieldType.Button, bool required = false)
    {
      editor.AddDataField(caption, columnName, dictionary, dictionaryField, editorFieldType, required);
    }

    public void AddDataField(string caption, string columnName, string fieldListKey, string fieldListText, string tableList, string whereList = "", string orderByList = "", bool required = false, Type dictionary = null, string dictionaryField = "", bool isEditable = false)
    {
      editor.AddDataField(caption, columnName, fieldListKey, fieldListText, tableList, whereList, orderByList, required, dictionary, dictionaryField, isEditable);
    }

    public void AddDataField(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool required = false, object defaultValue = null)
    {
      editor.AddDataField(caption, columnName, dataFieldListItems, required, defaultValue);
    }

    public void AddDataField(string caption, string columnName, string[] items, bool required = false)
    {
      editor.AddDataField(caption, columnName, items, required);
    }

    public void AddSeparator(string caption)
    {
      editor.AddSeparator(caption);
    }

    /// <summary>
    /// Does nothing unless a form overrides it.
    /// </summary>
    public virtual void SetDefaultLink()
    {

    }

    /// <summary>
    /// The saved XML is read back into the fields by the editor's binding; a form whose fields
    /// share their tags with another part of its XML reads those itself.
    /// </summary>
    public virtual void BindingXML(string content)
    {
      editor.BindingXML(content);
    }
    public virtual void Abort(string message = "")
    {
      editor.Abort(message);
    }

    public EditorField this[string columnName]
    {
      get
      {
        return editor[columnName];
      }
    }

    public bool IsCreated
    {
      get
      {
        return isCreated;
      }
      set
      {
        isCreated = value;
      }
    }

    public Editor Editor
    {
      get
      {
        return editor;
      }
    }

    /// <summary>
    /// Null or whitespace-only input gives "brak"; anything else is returned untrimmed, so " 12 "
    /// stays " 12 ".
    /// </summary>
    public string BrakJesliPusty(object wartosc)
    {
      if (wartosc == null || wartosc.ToString().Trim().Length == 0)
        return "brak";
      else
        return wartosc.ToString();

    }

    /// <summary>
    /// When not required, null or a value that Utils.Round makes 0 becomes DBNull; when required, 0
    /// is returned as a number.
    /// </summary>
    public object Zaokraglij(object wartosc, bool wymagane = false)
    {
      if (wymagane == false && (wartosc == null || Utils.Round(wartosc) == 0))
        return DBNull.Value;
      return Utils.Round(wartosc);

    }

    /// <summary>
    /// Same rule as Zaokraglij but using Utils.ToDecimal: Kwota(0) gives DBNull, while Kwota(0,
    /// true) gives 0.
    /// </summary>
    public object Kwota(object wartosc, bool wymagane=false)
    {
      if (wymagane == false && (wartosc == null || Utils.ToDecimal(wartosc) == 0))
        return DBNull.Value;
      return Utils.ToDecimal(wartosc);
    }

    /// <summary>
    /// Like BrakJesliPusty, but the placeholder is "-".
    /// </summary>
    public string KreskaJesliPusty(object wartosc)
    {
      if (wartosc == null || wartosc.ToString().Trim().Length == 0)
        return "-";
      else
        return wartosc.ToString();
    }

    public DateTime Now
    {
      get
      {
        return DateTime.Now;
      }
    }

    public string Parametry
    {
      get
      {
        // The as cast yields null for any other editor type, so this getter then throws
        // NullReferenceException.
        return (editor as EditorDokumentyElektroniczne).Parametry;
      }
      set
      {
        (editor as EditorDokumentyElektroniczne).Parametry = value;
      }
    }
  }
}

/*
 * Editable in-memory grid for a repeating section of a form's XML, with a dialog for adding and
 * changing its rows. XML handed in through the XML property is loaded by the next Open, which cuts
 * out the elements named by TableName, wraps them in a root element and converts numeric columns
 * to decimal. Later Open calls only refresh the display, so rows edited through the Dodaj, Zmień
 * and Usuń options live only in DataTable. ListaFormularzaEdytor builds one field per grid column
 * and writes the entered values back into a new or the current row.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace TalroVia
{
  public class ListaFormularzaEdytor : Editor
  {
    private EditorMode tryb;
    private ListaFormularza listaFormularza;

    public ListaFormularzaEdytor(ListaFormularza listaFormularza, EditorMode tryb) : base()
    {
      this.listaFormularza = listaFormularza;
      this.tryb = tryb;
      SetDefaultSize(640, 480, true);
      ImageFileName = "update.png";
      if (tryb == EditorMode.Insert)
        Title = "Dodawanie nowego wpisu";
      else
        Title = "Edycja";
      AddSection("Dane");
      // Each field caption is the column name, then ": ", then the hint with line breaks flattened
      // to spaces.
      foreach (GridColumn d in listaFormularza.GridColumns)
      {
        if (tryb == EditorMode.Insert)
        {
          // In insert mode fields start empty, and list columns offer the column's item list.
          if (d.DataFieldListItems != null)        
            AddDataField(d.ColumnName + ": " + d.Hint.Replace("\r\n", " "), d.ColumnName, d.DataFieldListItems, false, null, false);          
          else          
            AddDataField(d.ColumnName + ": " + d.Hint.Replace("\r\n", " "), d.ColumnName, Utils.EditorFieldType(d.GridColumnType), false, 0, "", null);          
        }
        else
        {
          // In update mode each field starts from the selected row: list and date columns take the
          // raw value, other non-null values take their string form, and null or DBNull leaves no
          // default.
          if (d.DataFieldListItems != null)        
            AddDataField(d.ColumnName + ": " + d.Hint.Replace("\r\n", " "), d.ColumnName, dataFieldListItems: d.DataFieldListItems, required: false, defaultValue: listaFormularza.Row[d.ColumnName]);          
          else if (d.GridColumnType == GridColumnType.Date || d.GridColumnType == GridColumnType.DateTime)        
            AddDataField(d.ColumnName + ": " + d.Hint.Replace("\r\n", " "), d.ColumnName, Utils.EditorFieldType(d.GridColumnType), false, 0, "", listaFormularza.Row[d.ColumnName]);
          else if (listaFormularza.Row[d.ColumnName]!=null && listaFormularza.Row[d.ColumnName] != DBNull.Value)        
            AddDataField(d.ColumnName + ": " + d.Hint.Replace("\r\n", " "), d.ColumnName, Utils.EditorFieldType(d.GridColumnType), false, 0, "", listaFormularza.RowValueAsString(d.ColumnName));
          else        
            AddDataField(d.ColumnName + ": " + d.Hint.Replace("\r\n", " "), d.ColumnName, Utils.EditorFieldType(d.GridColumnType), false, 0, "", null);
        }
      }
      ButtonText = "&Zapisz";
    }

    public bool Otworz()
    {
      // Row values change only when Controller.Open returns true; otherwise the table is untouched
      // and false is returned.
      bool result = Controller.Open(this);
      if (result)
      {
        DataRow d;
        if (tryb == EditorMode.Insert)
          d = listaFormularza.DataTable.NewRow();
        else
        {
          d = listaFormularza.Row;
          d.BeginEdit();
        }
        foreach (GridColumn column in listaFormularza.GridColumns)
        {
          // Time columns pass through Utils.ToDateString, and a field whose AsString is empty is
          // stored as DBNull.
          if (column.GridColumnType == GridColumnType.Time && !this[column.ColumnName].IsNull)
            d[column.ColumnName] = Utils.ToDateString((this[column.ColumnName].Value));
          else if (this[column.ColumnName].AsString!="")
            d[column.ColumnName] = this[column.ColumnName].Value;
          else
            d[column.ColumnName] = DBNull.Value;
        }
        d.EndEdit();
        // A new row joins the table only after all its columns are filled.
        if (tryb == EditorMode.Insert)
          listaFormularza.DataTable.Rows.Add(d);
        listaFormularza.AfterInsertUpdate();
        listaFormularza.Open();
      }
      return result;
    }
  }
  public class ListaFormularza : Grid
  {
    private string xml;
    private EdytorFormularzy edytor;

    public ListaFormularza(EdytorFormularzy edytor)
    {
      this.edytor = edytor;
      HideUnusedColumns = true;
      SortLocked = true;
      IsReadOnly = true;
      IsPrint = false;
    }

    /// <summary>
    /// The hint is the caption from the first ": " on, minus the colon: "P_1: Kwota" gives "
    /// Kwota", and a caption without ": " is kept whole. The header itself is the column name.
    /// </summary>
    public override void AddColumn(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      base.AddColumn(columnName, columnName, gridColumnType);
      base.GridColumns[columnName].Hint = caption.Substring(caption.IndexOf(": ") + 1);
    }
    public override void AddColumn(string caption, string columnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      base.AddColumn(columnName, columnName, joinTableName, gridColumnType);
      base.GridColumns[columnName].Hint = caption.Substring(caption.IndexOf(": ") + 1);
    }
    public override void AddColumn(string caption, string columnName, string joinColumnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      base.AddColumn(columnName, columnName, joinColumnName, joinTableName, gridColumnType);
      base.GridColumns[columnName].Hint = caption.Substring(caption.IndexOf(": ") + 1);
    }
    public override void AddColumn(int a, string caption, string sql, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      base.AddColumn(0, columnName, sql, columnName, gridColumnType);
      base.GridColumns[columnName].Hint = caption.Substring(caption.IndexOf(": ") + 1);
    }
    public override void AddColumn(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems)
    {
      base.AddColumn(columnName, columnName, dataFieldListItems);
      base.GridColumns[columnName].Hint = caption.Substring(caption.IndexOf(": ") + 1);
    }

    protected override void Create()
    {
      AddOption(DodajClick, "Dodaj", "insert.png", "", "Control,N", "", true);
      AddOption(ZmienClick, "Zmień", "update.png", "", "F2", "", true);
      AddOption(UsunClick, "Usuń", "delete.png", "", "Delete", "", false);      
      base.Create();
      DataTable = CreateDataTable(TableName);
    }

    public override void Open()
    {
      if (xml != null && xml.Length > 0)
      {
        string newXML = "";
        // For "<tns:Wiersz a="1">..</tns:Wiersz>" with TableName "Wiersz", the attribute form at 5
        // beats the closing-tag match. The loop then walks back to '<' collecting prefix "tns:",
        // and end lands just past the last "</tns:Wiersz>".
        int start = xml.IndexOf(TableName + ">");
        int startWithAttributes = xml.IndexOf(TableName + " ");
        if (startWithAttributes > 0 && startWithAttributes < start) start = startWithAttributes;
        if (start >= 0)
        {
          string prefix = "";
          while ((start = start - 1) >= 0 && xml[start] != '<')
            prefix = xml[start] + prefix;
          int end = xml.LastIndexOf("</" + prefix + TableName + ">") + prefix.Length + TableName.Length + 3;
          newXML = xml.Substring(start, end - start);
          // The prefix without its colon is declared on the wrapper root and bound to a fixed URI,
          // so the cut-out prefixed elements parse.
          if (prefix.Length > 0)
            newXML = "<data xmlns:" + prefix.Substring(0, prefix.Length - 1) + "=\"localhost\">" + newXML + "</data>";
          else
            newXML = "<data>" + newXML + "</data>";
        }
        // If TableName is not found, newXML stays empty and that empty text is what gets loaded.
        Stream = Utils.ToStream(newXML);
        // Clearing xml makes later Open calls, such as the one after a deletion, take the refresh
        // branch instead of reloading.
        xml = null;
        base.Open();
        foreach (DataRow d in DataTable.Rows) {
          foreach (GridColumn c in GridColumns) {
             if (c.GridColumnType == GridColumnType.Numeric && d[c.ColumnName] != null && d[c.ColumnName] != DBNull.Value)
                d[c.ColumnName] = Utils.ToDecimal(d[c.ColumnName]);
          }
        }
      }
      else
      {
        // The rows already in DataTable are kept; only column visibility and the open handlers
        // run.
        if (!GridColumns.IsDefaultVisible)
          HideColumns();
        AfterOpen();
        if (OnOpen != null)
          OnOpen();
      }
    }

    private void DodajClick(object sender, EventArgs e)
    {      
      ListaFormularzaEdytor listaFormularzaEdytor = new ListaFormularzaEdytor(this, EditorMode.Insert);      
      listaFormularzaEdytor.Otworz();
    }

    private void ZmienClick(object sender, EventArgs e)
    {
      if (DataTable.Rows.Count == 0 || Row == null)
        return;
      ListaFormularzaEdytor listaFormularzaEdytor = new ListaFormularzaEdytor(this, EditorMode.Update);
      listaFormularzaEdytor.Otworz();
    }

    private void UsunClick(object sender, EventArgs e)
    {
      if (DataTable.Rows.Count > 0 && Row != null && Controller.QuestionYesNo("Czy na pewno usunąć zaznaczony wpis?"))
      {
        // Selected rows are removed from the front one at a time; the loop stops once
        // SelectedCount is 1 or less, and the last row is removed below.
        while (SelectedCount > 1)
          DataTable.Rows.Remove(SelectedRows[0]);
        if (SelectedCount == 1)
          DataTable.Rows.Remove(SelectedRows[0]);
        AfterDelete();
        Open();
      }
    }

    /// <summary>
    /// Hook called by ListaFormularzaEdytor.Otworz after a row is added or changed and before the
    /// grid reopens.
    /// </summary>
    public virtual void AfterInsertUpdate() { }
    /// <summary>
    /// Write-only; set it before Open so that call loads the XML.
    /// </summary>
    public string XML
    {
      set
      {
        xml = value;
      }
    }

    public EdytorFormularzy Edytor
    {
      get
      {
        return edytor;
      }
    }
  }
}

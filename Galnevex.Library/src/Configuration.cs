/*
 * Settings editor that shows program-wide options in tabs and stores each field through Settings
 * rather than in a table. Every field's ColumnName has the form section.key: the section/key
 * overloads build it, and ExplodeParam splits it again at the first dot. LoadData reads every
 * field as a string, and SaveData writes each one back with the Settings writer that matches its
 * field type. ValueChanged keeps the mail server fields enabled only for SMTP and sets Restart
 * when the interface scale changes. Create adds sections only when IsTabs is true, so IsTabs
 * affects the form only if it is changed before Create runs.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{

  public class Configuration : Editor
  {

    /// <summary>
    /// newTitle backs the Title override, restart is set when Theme.Scale changes and is never
    /// cleared in this class, and isTabs gates Create.
    /// </summary>
    private string newTitle;
    private bool restart;
    private bool isTabs;

    /// <summary>
    /// Assigned in Create, so it stays null before Create runs or when IsTabs is false.
    /// </summary>
    private GridUsers gridUsers;



    public Configuration()
      : base()
    {
      ImageFileName = "configure.png";
      newTitle = "Konfiguracja";
      restart = false;
      isTabs = true;
    }



    public override void Create()
    {
      // With IsTabs false, no section or field is added here.
      if (!isTabs)
      {
        return;
      }


      AddSection("Styl wydruków", "styles.png");
      // These printer fields pass the full path directly, so ExplodeParam later yields section
      // "Printer" and a key such as "Font.Name".
      AddDataField("Czcionka", "Printer.Font.Name", new string[] { "Arial", "Book Antiqua", "Calibri", "Comic Sans MS", "Courier New", "Gill Sans MT", "Lucida Sans", "Microsoft Sans Serif", "Tahoma", "Times New Roman", "Verdana" }, true, null);
      AddDataField("Rozmiar czcionki", "Printer.Font.Size", new FontSize(), true, null, false);
      AddDataField("Margines górny [mm]", "Printer.Margin.Top", EditorFieldType.Float, true);
      AddDataField("Margines prawy [mm]", "Printer.Margin.Right", EditorFieldType.Float, true);
      AddDataField("Margines dolny [mm]", "Printer.Margin.Bottom", EditorFieldType.Float, true);
      AddDataField("Margines lewy [mm]", "Printer.Margin.Left", EditorFieldType.Float, true);
      AddDataField("Styl tabel", "Printer.Table.Boder", new BorderStyles(), false, null, false);
      AddDataField("Styl nagłówków tabel", "Printer.Table.Header", new HeaderStyles(), false, null, false);
      AddDataField("Drukuj stopkę", "Printer.Foot", EditorFieldType.Boolean, false);


      // The users tab hosts a GridUsers built around this editor. The section's image is set
      // through the last entry of Sections, which is the section just added.
      gridUsers = new GridUsers(this);
      AddSection("Użytkownicy", gridUsers, false);
      Sections[Sections.Count - 1].ImageFileName = "users.png";


      AddSection("Archiwizacja", "archive.png");
      // These are stored as Program.Copy.Frequency and Program.BackupOnClose.Frequency, the same
      // section and key that BackupFrequency.CheckTimeAction reads for the names "Copy" and
      // "BackupOnClose".
      AddDataField("Przypominanie o archiwizacji", "Program", "Copy.Frequency", new BackupFrequency(), false);
      AddDataField("Automatyczna archiwizacja", "Program", "BackupOnClose.Frequency", new BackupFrequency(), false);
      AddDataField("Folder kopii baz danych", "Program", "BackupDirectory", EditorFieldType.Directory, false);
      AddButton("Menedżer kopii zapasowych", "kopiazapasowa.png", delegate { Controller.Open(new EditorBackupManager()); });


      AddSection("E-mail", "email.png");
      // ValueChanged enables the five fields that follow only when this field holds
      // MailSending.SMTP.
      AddDataField("Sposób wysyłania poczty", "Mail", "Way", new MailSending(), false);
      AddDataField("Adres serwera", "Mail", "Server", EditorFieldType.Text, true);
      AddDataField("Port", "Mail", "Port", EditorFieldType.Integer, true);
      AddDataField("Nazwa użytkownika", "Mail", "UserName", EditorFieldType.Text, true);
      AddDataField("Hasło", "Mail", "Password", EditorFieldType.Password, true);
      AddDataField("Szyfrowanie SSL", "Mail", "SSL", EditorFieldType.Boolean, false);
      AddDataField("Domyślny adresat kopii wiadomości", "Kontrahenci", "DW", EditorFieldType.EMail, false);


      AddSection("Interfejs", "interface.png");
      // The scale and column-width options are added only under WinForms.
      if (Utils.IsWinForms)
      {
        AddDataField("Współczynnik skalowania", "Theme", "Scale", new InterfaceScale(), false);
        AddDataField("Automatyczne dostosowywanie szerokości kolumn", "DataGridView", "Proportional", EditorFieldType.BooleanLongText, false);
      }
      AddDataField("Rejestrowanie operacji użytkowników", "Program", "OperationsRegister", EditorFieldType.BooleanLongText, false);
    }



    /// <summary>
    /// The section/key overloads join the two parts with a dot and forward to the base single-path
    /// AddDataField. A key that contains dots stays whole, because ExplodeParam splits only at the
    /// first dot.
    /// </summary>
    public void AddDataField(string caption, string section, string key, EditorFieldType editorFieldType = EditorFieldType.Text, bool required = false, int maxLength = 0, string mask = "")
    {
      AddDataField(caption, section + "." + key, editorFieldType, required, maxLength, mask, null);
    }



    public void AddDataField(string caption, string section, string key, Collection<DataFieldListItem> dataFieldListItems, bool required = false)
    {
      AddDataField(caption, section + "." + key, dataFieldListItems, required, null, false);
    }



    public void AddDataField(string caption, string section, string key, string fieldListKey, string fieldListText, string tableList, string whereList = "", string orderByList = "", bool required = false, Type dictionary = null, string dictionaryField = "", bool isEditable = false)
    {
      AddDataField(caption, section + "." + key, fieldListKey, fieldListText, tableList, whereList, orderByList, required, dictionary, dictionaryField, isEditable);
    }



    /// <summary>
    /// Splits at the first dot: "Mail.Server" gives "Mail" and "Server", and
    /// "Program.Copy.Frequency" gives "Program" and "Copy.Frequency". A null or empty path, or one
    /// with no dot or a leading dot, yields an empty section and key.
    /// </summary>
    private void ExplodeParam(string path, out string section, out string key)
    {
      if (path != null && path.Length > 0 && path.IndexOf('.') > 0)
      {
        section = path.Substring(0, path.IndexOf('.'));
        key = path.Substring(path.IndexOf('.') + 1);
      }
      else
      {
        section = "";
        key = "";
      }
    }



    protected override void LoadData()
    {
      foreach (EditorField editorField in Fields)
      {
        if (!editorField.IsSeparator)
        {
          ExplodeParam(editorField.ColumnName, out string section, out string key);
          // Every value is read as a string with "" as the default, whatever the field type.
          this[editorField.ColumnName].Value = Settings.ReadString(section, key, "");
        }
      }
      // Running the Mail.Way handler after loading makes the server fields start enabled or
      // disabled to match the stored sending method.
      ValueChanged(this["Mail.Way"]);
    }



    protected override void ValueChanged(EditorField editorField)
    {
      base.ValueChanged(editorField);
      if (editorField.ColumnName == "Mail.Way")
      {
        // The other four mail fields copy Mail.Server's flag, so all five switch together. For
        // example, Way 2 (SMTP) enables them, while 0 or 1 disables them.
        this["Mail.Server"].Enabled = (this["Mail.Way"].AsInt == MailSending.SMTP);
        this["Mail.Port"].Enabled = this["Mail.Server"].Enabled;
        this["Mail.UserName"].Enabled = this["Mail.Server"].Enabled;
        this["Mail.Password"].Enabled = this["Mail.Server"].Enabled;
        this["Mail.SSL"].Enabled = this["Mail.Server"].Enabled;
      }
      else if (editorField.ColumnName == "Theme.Scale")
      {
        // Only the scale change sets the flag. LoadData never calls this handler for Theme.Scale.
        Restart = true;
      }
    }



    protected override void SaveData()
    {
      foreach (EditorField editorField in Fields)
      {
        if (!editorField.IsSeparator)
        {
          ExplodeParam(editorField.ColumnName, out string section, out string key);
          // The field type picks the writer: dates and times use WriteDate, integer and numeric
          // use WriteInt, float and currency use WriteFloat, and both boolean kinds use WriteBool.
          // Everything else, including list fields, uses WriteString.
          if (editorField.EditorFieldType == EditorFieldType.Date || editorField.EditorFieldType == EditorFieldType.DateTime || editorField.EditorFieldType == EditorFieldType.Time)
          {
            Settings.WriteDate(section, key, this[editorField.ColumnName].AsDateTime);
          }
          else if (editorField.EditorFieldType == EditorFieldType.Integer || editorField.EditorFieldType == EditorFieldType.Numeric)
          {
            Settings.WriteInt(section, key, this[editorField.ColumnName].AsInt);
          }
          else if (editorField.EditorFieldType == EditorFieldType.Float || editorField.EditorFieldType == EditorFieldType.Currency)
          {
            Settings.WriteFloat(section, key, this[editorField.ColumnName].AsFloat);
          }
          else if (editorField.EditorFieldType == EditorFieldType.Boolean || editorField.EditorFieldType == EditorFieldType.BooleanLongText)
          {
            Settings.WriteBool(section, key, this[editorField.ColumnName].AsBoolean);
          }
          else
          {
            Settings.WriteString(section, key, this[editorField.ColumnName].AsString);
          }
        }
      }
      // Hidden fields are written as strings with no separator check and no type dispatch.
      foreach (EditorField editorField in Hiddens)
      {
        ExplodeParam(editorField.ColumnName, out string section, out string key);
        Settings.WriteString(section, key, this[editorField.ColumnName].AsString);
      }
    }



    /// <summary>
    /// Hook for subclasses; it does nothing by default.
    /// </summary>
    public virtual void ExtendUsers(EditorUser user)
    {

    }



    /// <summary>
    /// Hook for subclasses; by default it accepts with an empty message.
    /// </summary>
    public virtual bool ExtendAbsoluteValidation(EditorUser user, out string message)
    {
      message = "";
      return true;
    }



    /// <summary>
    /// DataBase.Rollback runs before the editor is cancelled, and the mode is set to Rollbacked
    /// last.
    /// </summary>
    public override void Rollback()
    {
      DataBase.Rollback();
      Cancel();
      EditorMode = EditorMode.Rollbacked;
    }



    /// <summary>
    /// Backed by newTitle, so it returns whatever was last assigned, starting from the
    /// constructor's caption.
    /// </summary>
    public override string Title
    {
      get { return newTitle; }
      set { newTitle = value; }
    }


    /// <summary>
    /// Set by ValueChanged when Theme.Scale changes and left as it is otherwise.
    /// </summary>
    public bool Restart
    {
      get { return restart; }
      set { restart = value; }
    }


    public bool IsTabs
    {
      get { return isTabs; }
      set { isTabs = value; }
    }


    public GridUsers GridUsers
    {
      get { return gridUsers; }
    }

  }
}

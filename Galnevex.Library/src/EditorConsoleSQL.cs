/*
 * Provides an editor with one long-text field and a button that runs the typed text as SQL. The
 * text is split on every '^', and each non-blank piece is executed as a separate command inside
 * one transaction.
 */
using System;

namespace Galnevex.Library
{
  public class EditorConsoleSQL : Editor
  {
    public EditorConsoleSQL()
    {
      Title = "Konsola SQL";
      ImageFileName = "sql.png";
    }

    public override void Create()
    {
      base.Create();
      AddSection("SQL");
      AddDataField("Polecenie SQL", "SQL", EditorFieldType.LongText, false, 0, "", null);
      AddButton("Wykonaj", "uruchom.png", ExecuteClick);
    }

    private void ExecuteClick(object sender, EventArgs e)
    {
      try
      {
        if (this["SQL"].AsString.Trim().Length == 0)
        {
          Controller.Warning("Pole \"Polecenie SQL\" jest wymagane.");
          return;
        }

        string sql = this["SQL"].AsString;
        string[] sqlArr = sql.Split('^'); // będą wykonywane osobne zapytania

        // All pieces share one transaction, so if any command throws, the catch rolls back the
        // ones already run. For "A ^ ^ B", only A and B are executed.
        DataBase.BeginTransaction();

        foreach (string X in sqlArr)
        {
          string S = X.Trim();
          if (S.Length > 0)
            DataBase.Command(S);
        }

        DataBase.Commit();
      
        Controller.Information("Polecenie SQL zostało wykonane.");
      }

      catch (Exception ex)
      {
        DataBase.Rollback();
        Controller.Error(ex.Message);
      }
    }
  }
}

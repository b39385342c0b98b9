/*
 * Prints a letter. Each copy starts with an empty body and runs the overridable Create hook, which
 * can fill the text, recipient, signature and title properties. CreatePrint then substitutes @
 * tags and lays out place and date, issuer and recipient blocks, the title, the body with an
 * optional table, and signatures. The body is one string, tekst, built by Write, WriteLine and
 * WriteTable and rewritten in place by InsertValue. Tag values come from the parameters, the
 * DataRow set through Data or TableName, and the settings table, and the layout repeats while
 * IsNextDocument returns true.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;


using Galnevex.Library;

namespace TalroVia.Faktura
{
   public class WydrukPismo : PrintModule
   {
      /// <summary>
      /// This record supplies the column tags and the file name. InsertValues reads data.Table, so
      /// it must be set before CreatePrint runs, or a NullReferenceException follows.
      /// </summary>
      DataRow data;
      string tableName;
      PrintTable table;

      string tytul = "";
      string odbiorcaNazwa = "";
      string odbiorcaAdres = "";
      string odbiorcaKodPocztowy = "";
      string odbiorcaMiejscowosc = "";
      string odbiorcaNIP = "";
      string tekst = "";
      string opisWystawcy = "";
      string osobaWystawiajaca = "";
      string opisOdbiorcy = "";
      string osobaOdbierajaca = "";

      public WydrukPismo(PrintManager printManager, Collection<DataRow> dataRows)
         : base(printManager, dataRows)
      {
      }

      /// <summary>
      /// Runs at the start of each copy, after tekst is cleared and before tags are substituted; it
      /// is empty in this class.
      /// </summary>
      protected virtual void Create()
      {
      }

      /// <summary>
      /// Issuer block from the DaneFirmy settings. Name, address, postcode with town and the NIP
      /// row are printed even when empty, while the REGON and KRS rows appear only when their
      /// setting is non-empty.
      /// </summary>
      PrintObject Wystawca()
      {
         PrintTable Table = PrintFunctions.Cross();
         Table.NewRow();
         Table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 50));
         Table.NewRow();
         Table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Adres", ""), 50));
         Table.NewRow();
         Table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50));
         Table.NewRow();
         Table.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 100, StringAlignment.Near, 8, false));
         if (Settings.ReadString("DaneFirmy", "REGON", "") != "")
         {
            Table.NewRow();
            Table.Add(PrintFunctions.DoubleText("REGON", Settings.ReadString("DaneFirmy", "REGON", ""), 100, StringAlignment.Near, 8, false));
         }
         if (Settings.ReadString("DaneFirmy", "KRS", "") != "")
         {
            Table.NewRow();
            Table.Add(PrintFunctions.DoubleText("KRS", Settings.ReadString("DaneFirmy", "KRS", ""), 100, StringAlignment.Near, 8, false));
         }
         Table.Close();
         return Table;
      }

      /// <summary>
      /// Each row starts with an empty 50-wide cell, which pushes the recipient data into the right
      /// half; the NIP row is left out when it is null or empty.
      /// </summary>
      PrintObject Odbiorca()
      {
         PrintTable Table = PrintFunctions.Cross();
         Table.NewRow();
         Table.Add(PrintFunctions.BoldText("", 50));
         Table.Add(PrintFunctions.BoldText(odbiorcaNazwa.Trim(), 50));
         Table.NewRow();
         Table.Add(PrintFunctions.BoldText("", 50));
         Table.Add(PrintFunctions.BoldText(odbiorcaAdres, 50));
         Table.NewRow();
         Table.Add(PrintFunctions.BoldText("", 50));
         Table.Add(PrintFunctions.BoldText(odbiorcaKodPocztowy + " " + odbiorcaMiejscowosc, 50));
         if (!String.IsNullOrEmpty(odbiorcaNIP))
         {
            Table.NewRow();
            Table.Add(PrintFunctions.BoldText("", 50));
            Table.Add(PrintFunctions.DoubleText("NIP", odbiorcaNIP, 100, StringAlignment.Near, 8, false));
         }
         Table.Close();
         return Table;
      }

      /// <summary>
      /// Two-cell signature block, recipient on the left and issuer on the right; a cell is filled
      /// only when its description is set.
      /// </summary>
      PrintTable Podpisy()
      {
         String p1 = "";
         String p2 = "";
         String o1 = OpisOdbiorcy;
         String o2 = OpisWystawcy;
         float max1 = PrintManager.Printer.TextWidth(o1, 49) - 0.5f;
         float max2 = PrintManager.Printer.TextWidth(o2, 49) - 0.5f;
         String l1 = "";
         String l2 = "";
         while (PrintManager.Printer.WrapWord(l1 + "_", max1).IndexOf("\n") < 0) l1 = l1 + "_";
         l1 = l1 + "\n";
         while (PrintManager.Printer.WrapWord(l2 + "_", max2).IndexOf("\n") < 0) l2 = l2 + "_";
         l2 = l2 + "\n";
         if (!String.IsNullOrEmpty(opisOdbiorcy))
         {
            // Without a name, a lone newline takes its place, so the underline still falls on the
            // third line: either name plus two newlines, or three newlines.
            if (!String.IsNullOrEmpty(osobaOdbierajaca))
               p1 = osobaOdbierajaca;
            else
               p1 = "\n";
            p1 = p1 + "\n\n";
            p1 = p1 + l1;
            p1 = p1 + PrintManager.Printer.WrapLine(o1, 50);
         }
         if (!String.IsNullOrEmpty(opisWystawcy))
         {
            if (!String.IsNullOrEmpty(osobaWystawiajaca))
               p2 = osobaWystawiajaca;
            else
               p2 = "\n";
            p2 = p2 + "\n\n";
            p2 = p2 + l2;
            p2 = p2 + PrintManager.Printer.WrapLine(o2, 50);
         }
         PrintTable Table = PrintFunctions.Cross();
         Table.NewRow();
         Table.Add(PrintFunctions.Text(p1, 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(p2, 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular, 8));
         Table.Close();
         return Table;
      }

      public DataRow Data
      {
         get { return data; }
         set { data = value; }
      }

      public string Tytul
      {
         get { return tytul; }
         set { tytul = value; }
      }

      public string OdbiorcaNazwa
      {
         get { return odbiorcaNazwa; }
         set { odbiorcaNazwa = value; }
      }
      public string OdbiorcaAdres
      {
         get { return odbiorcaAdres; }
         set { odbiorcaAdres = value; }
      }
      public string OdbiorcaKodPocztowy
      {
         get { return odbiorcaKodPocztowy; }
         set { odbiorcaKodPocztowy = value; }
      }
      public string OdbiorcaMiejscowosc
      {
         get { return odbiorcaMiejscowosc; }
         set { odbiorcaMiejscowosc = value; }
      }
      public string OdbiorcaNIP
      {
         get { return odbiorcaNIP; }
         set { odbiorcaNIP = value; }
      }

      public string Tekst
      {
         get { return tekst; }
         set { tekst = value; }
      }

      public string OpisOdbiorcy
      {
         get { return opisOdbiorcy; }
         set { opisOdbiorcy = value; }
      }

      public string OsobaOdbierajaca
      {
         get { return osobaOdbierajaca; }
         set { osobaOdbierajaca = value; }
      }

      public string OpisWystawcy
      {
         get { return opisWystawcy; }
         set { opisWystawcy = value; }
      }

      public string OsobaWystawiajaca
      {
         get { return osobaWystawiajaca; }
         set { osobaWystawiajaca = value; }
      }

      public string TableName
      {
         get { return tableName; }
         set
         {
            tableName = value;
            // Setting the name loads the record with the current Id from that table, replacing
            // whatever Data held before.
            data = DataBase.TopSelect("*", value, DataFunctions.WhereIdentity(value, Id), "", "");
         }
      }

      public void Write(String text)
      {
         tekst += text;
      }

      public void WriteLine(String text = "")
      {
         Write(text + "\r\n");
      }

      public void WriteTable(int index = 0)
      {
         Write(String.Format("@TABLE{0}", index));
      }

      void InsertValues()
      {
         // Parameters are replaced first, then the row's columns, then settings. A tag is replaced
         // only where no letter, digit or underscore follows it, so @NAZWA leaves @NAZWA_FIRMY
         // intact. A value that contains @ can also be hit by a later tag.
         foreach (EditorField field in Parameters.Fields)
         {
            if (GetParameter(field.ColumnName).EditorFieldType == EditorFieldType.DateTime)
               InsertValue("@" + field.ColumnName, Galnevex.Library.Utils.ToDateString(GetParameter(field.ColumnName).Value));
            else
               InsertValue("@" + field.ColumnName, GetParameter(field.ColumnName).Value);
         }
         foreach (DataColumn column in data.Table.Columns)
            InsertValue("@" + column.ColumnName, data[column.ColumnName]);

         foreach (DataRow row in Galnevex.Library.Settings.Rows)
            InsertValue("@" + row["PATH"].ToString(), row["VAL"].ToString());
      }

      public void InsertValue(string tag, object value)
      {
         // A bare @ would match every @ not followed by a word character, so an empty column name
         // or settings path is skipped.
         if (tag == "@")
            return;

         String s;
         if (value is DateTime)
            s = Galnevex.Library.Utils.ToDateString(value);
         else if (value is float || value is decimal || value is double)
            s = Galnevex.Library.Utils.ToCurrencyString(value, 2);
         else
            s = value.ToString();
         // The MatchEvaluator inserts s literally, so a $ in a value is not read as a substitution
         // pattern, and the tag is escaped for the same reason. A null value fails at ToString
         // above.
         tekst = Regex.Replace(tekst, Regex.Escape(tag) + @"(?!\w)", m => s);
      }

      public void InsertTable(int index, PrintTable table)
      {
         this.table = table;
      }

      protected override void Replace(out string fileName)
      {
         // The file name fills the print manager's pattern from Data as it stands when this runs.
         fileName = SetMetaData(PrintManager.FileNamePattern, Data);
      }

      protected virtual bool IsNextDocument()
      {
         return false;
      }

      public override void CreatePrint()
      {
         bool n;

         do
         {
            // Clearing the text on each pass keeps one copy's body out of the next.
            tekst = "";
            BeginDocument();
            Create();
            // Tags are filled after Create so that text written there gets substituted; the place
            // comes from settings and the date is today's.
            InsertValues();
            PrintManager.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc", "") + " dnia " + Galnevex.Library.Utils.ToDateString(DateTime.Now), 100, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            PrintManager.Add(Wystawca());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(Odbiorca());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            // A non-empty Tytul takes precedence over the inherited Title.
            if (Tytul.Length > 0)
               PrintManager.Add(PrintFunctions.Text(Tytul, 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
            else
               PrintManager.Add(PrintFunctions.Text(Title, 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());

            // When @TABLE0 is found after the first character, the body is split there, and 7 is
            // the marker's length, so the table sits between the two text pieces; otherwise the
            // whole text is printed as one block.
            int t = tekst.IndexOf("@TABLE0");
            if (t > 0)
            {
               String x1 = tekst.Substring(0, t);
               String x2 = tekst.Substring(t + 7);
               PrintManager.Add(PrintFunctions.Text(x1, 100, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
               PrintManager.Add(table);
               PrintManager.Add(PrintFunctions.Text(x2, 100, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            else
               PrintManager.Add(PrintFunctions.Text(tekst, 100, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(Podpisy());

            EndDocument();
            // This is asked after EndDocument, and here it returns false, so one copy is printed
            // unless an override says otherwise.
            n = IsNextDocument();
            if (n)
               NextDocument();
         }
         while (n);
      }
   }
}

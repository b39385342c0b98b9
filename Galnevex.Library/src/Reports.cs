/*
 * Builds printable layout blocks and tabular summary reports. The sum cells take their text from
 * PrintSum each time they are laid out. PrintCell wraps any PrintObject with an optional fill and
 * borders, PrintRow places cells left to right, and PrintTable stacks rows; its Close makes cells
 * in a row equally tall and cells in a column equally wide, and scales the table down to a width
 * of 100 when wider. Report fills its SQL template with date placeholders, appends an ORDER BY and
 * loads a DataTable. Reports holds the report list and the period, date and sort settings, pushes
 * them into the current Report on Open, totals the second column and lays out the printout.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Drawing;
using System.Data;

namespace Galnevex.Library
{
	// Drukowanie podsumowania strony
	public class PrintPageSum : PrintText
	{
		private string columnName;

		/// <summary>
		/// Passes empty text and right alignment (StringAlignment.Far) to the base; the real text
		/// arrives only in Prepare.
		/// </summary>
		public PrintPageSum(Printer printer , string columnName , float width = 0 , float margin = 0.5f , string fontFamily = "Arial" , FontStyle fontStyle = FontStyle.Regular , int fontSize = 8) : base(printer , "" , width , margin , StringAlignment.Far , false , fontFamily , fontStyle , fontSize)
		{
			this.columnName = columnName;
		}

		#region Metody publiczne
		public override void Prepare(float left , float top)
		{
			// Text is refreshed from PrintSum on every Prepare, before the base lays it out, so
			// the printed value reflects PrintSum's state at drawing time rather than at
			// construction.
			Text = PrintSum.GetPageSum(columnName);
			base.Prepare(left , top);
		}
		#endregion
	}

	// Drukowanie podsumowania calego dokumentu
	public class PrintTotalSum : PrintText
	{
		private string columnName;

		public PrintTotalSum(Printer printer , string columnName, float width = 0 , float margin = 0.5f , string fontFamily = "Arial" , FontStyle fontStyle = FontStyle.Regular , int fontSize = 8) : base(printer , "" , width , margin , StringAlignment.Far , false , fontFamily , fontStyle , fontSize)
		{
			this.columnName = columnName;
		}

		#region Metody publiczne
		public override void Prepare(float left , float top)
		{
			// Same pattern as the page sum: the total is read at layout time, then the base class
			// positions the text.
			Text = PrintSum.GetTotalSum(columnName);
			base.Prepare(left , top);
		}
		#endregion
	}

	// Drukowanie podsumowania poprzedniej strony i biezacej
	public class PrintLastTotalSum : PrintText
	{
		private string columnName;

		public PrintLastTotalSum(Printer printer , string columnName , float width = 0 , float margin = 0.5f , string fontFamily = "Arial" , FontStyle fontStyle = FontStyle.Regular , int fontSize = 8) : base(printer , "" , width , margin , StringAlignment.Far , false , fontFamily , fontStyle , fontSize)
		{
			this.columnName = columnName;
		}

		#region Metody publiczne
		public override void Prepare(float left , float top)
		{
			// Same pattern again, taking PrintSum.GetLastSum for the column just before the base
			// lays out the text.
			Text = PrintSum.GetLastSum(columnName);
			base.Prepare(left , top);
		}
		#endregion
	}

	// Drukowanie komorki
	public class PrintCell : PrintObject
	{
		/// <summary>
		/// The wrapped content; Height is always read from it and Width and Height writes are
		/// copied to it.
		/// </summary>
		private PrintObject cell;
		private Color color;
		private float penWidth;
		private PrintCellBorders printCellBorders;

		/// <summary>
		/// Starts with an empty placeholder of zero size; penWidth stays 0, so no borders are drawn
		/// until PenWidth is set.
		/// </summary>
		public PrintCell(Printer printer) : base(printer , 0 , 0)
		{
			cell = new PrintObject(printer);
		}

		/// <summary>
		/// Takes its initial size from the wrapped object, so the content must already be sized.
		/// </summary>
		public PrintCell(Printer printer , PrintObject printObject , Color color , float penWidth = 1 , PrintCellBorders printCellBorders = PrintCellBorders.All) : base(printer , printObject.Width , printObject.Height)
		{
			this.cell = printObject;
			this.color = color;
			this.penWidth = penWidth;
			this.printCellBorders = printCellBorders;
		}

		/// <summary>
		/// Transparent fill means Prepare skips the background entirely and only draws borders and
		/// content.
		/// </summary>
		public PrintCell(Printer printer , PrintObject printObject , float penWidth = 1 , PrintCellBorders printCellBorders = PrintCellBorders.All) : this(printer , printObject , Color.Transparent , penWidth , printCellBorders)
		{
		}

		#region Metody publiczne
		public override void Prepare(float left , float top)
		{
			// The Printer is shared by every print object, so each cell sets its own brush and pen
			// before drawing rather than relying on what the previous cell left.
			Printer.BrushColor = color;
			Printer.PenWidth = penWidth;
			if(color != Color.Transparent)
			{
				// DimGray is treated as a request for a vertical gradient instead of a flat fill.
				if(color == Color.DimGray)
				{
					int linesCount = 25;
					int beginColor = 220;
					int endColor = 180;
					float currentColor = beginColor;
					// Example: (180 - 220) / 25 = -1.6 per strip; with Height 10 each strip is 0.4
					// tall, the first is gray 220 and the last is 220 - 1.6 * 24 = 181.6, cast to
					// byte 181.
					float colorStep = (float)(endColor - beginColor) / linesCount;
					float heightStep = Height / linesCount;
					for(int lineIndex = 0 ; lineIndex < linesCount ; ++lineIndex)
					{
						Printer.BrushColor = Color.FromArgb((byte) currentColor , (byte) currentColor , (byte) currentColor);
						Printer.Rectangle(left , top + (lineIndex * heightStep) , Width , heightStep);
						currentColor += colorStep;
					}
				}
				else
				{
					Printer.Rectangle(left , top , Width , Height);
				}
			}
			// Borders are drawn after the fill so the lines stay visible on top of it; each flag
			// in printCellBorders is tested separately, so any combination of sides works.
			if(penWidth > 0)
			{
				if((printCellBorders & PrintCellBorders.Top) == PrintCellBorders.Top) Printer.HorizontalLine(left , left + Width , top);
				if((printCellBorders & PrintCellBorders.Bottom) == PrintCellBorders.Bottom) Printer.HorizontalLine(left , left + Width , top + Height);
				if((printCellBorders & PrintCellBorders.Left) == PrintCellBorders.Left) Printer.VerticalLine(left , top , top + Height);
				if((printCellBorders & PrintCellBorders.Right) == PrintCellBorders.Right) Printer.VerticalLine(left + Width , top , top + Height);
			}
			// Content is drawn last, at the cell's own top-left corner, above both fill and
			// borders.
			cell.Prepare(left , top);
		}
		#endregion

		#region Wlasciwosci
		// Szerokosc
		public override float Width
		{
			// Resizing the cell also resizes the content, keeping both the same width.
			set
			{
				base.Width = value;
				cell.Width = value;
			}
		}

		// Wysokosc
		public override float Height
		{
			get
			{
				// Height comes from the content, not the base, so a content height change shows
				// through without a separate update.
				return cell.Height;
			}
			// Row and table calibration set this to stretch every cell of a row to the tallest
			// cell's height.
			set
			{
				base.Height = value;
				cell.Height = value;
			}
		}

		// Krawedzie komorki
		public PrintCellBorders PrintCellBorders
		{
			get
			{
				return printCellBorders;
			}
			set
			{
				printCellBorders = value;
			}
		}

		// Szerokosc linii
		public float PenWidth
		{
			get
			{
				return penWidth;
			}
			set
			{
				penWidth = value;
			}
		}

		// Kolow tla
		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		}

		// Drukowany obiekt
		public PrintObject PrintObject
		{
			get
			{
				return cell;
			}
			// Swapping content keeps the cell's existing width when it has one and forces it on
			// the new content; a zero-width cell instead adopts the content's width. Height then
			// follows the new content.
			set
			{
				cell = value;
				// Height reads cell.Height, so this check already sees the new content's height.
				if(Width == 0) Width = cell.Width;
				else
				{
					cell.Width = Width;
					Height = cell.Height;
				}
				if(Height == 0) Height = cell.Height;
			}
		}
		#endregion
	}

	// Drukowanie wiersza
	public class PrintRow : PrintObject
	{
		/// <summary>
		/// Holds only PrintCell instances created by Add; Close and CalculateLastSum cast every
		/// element to PrintCell.
		/// </summary>
		private Collection<PrintObject> cells;

		public PrintRow(Printer printer) : base(printer)
		{
			cells = new Collection<PrintObject>();
		}

		#region Gettery, settery
		// Tworzenie nowego elementu wiersza
		public PrintCell Add(PrintObject printObject , Color color, float penWidth = 1 , PrintCellBorders printCellBorders = PrintCellBorders.All)
		{
			// Every added object is wrapped in a PrintCell, so fill and borders are handled per
			// cell.
			var cell = new PrintCell(Printer , printObject , color , penWidth , printCellBorders);
			cells.Add(cell);
			float rowHeight = 0;
			// Rows are kept as tall as their tallest cell: find the maximum, then stretch every
			// cell to it. Example: cells of heights 5 and 8 both become 8.
			foreach(PrintCell element in cells) if(element.Height > rowHeight) rowHeight = element.Height;
			foreach(PrintCell element in cells) element.Height = rowHeight;
			// Row width is the running sum of content widths, grown by each Add.
			Width += printObject.Width;
			Height = rowHeight; 
			return cell;
		}

		public PrintCell Add(PrintObject printObject , float penWidth = 1)
		{
			return Add(printObject , Color.Transparent , penWidth , PrintCellBorders.All);
		}

		public PrintCell Add(PrintObject printObject , float penWidth = 1 , PrintCellBorders printCellBorders = PrintCellBorders.All)
		{
			return Add(printObject , Color.Transparent , penWidth , printCellBorders);
		}
		#endregion

		#region Metody publiczne
		// Kalibracja
		public void Close()
		{
			float rowHeight = 0;
			// Same equalisation as Add, repeated because cell heights can change after the cells
			// were added, for example when PrintTable.Close rewrites column widths.
			foreach(PrintCell element in cells) if(element.Height > rowHeight) rowHeight = element.Height;
			foreach(PrintCell element in cells) element.Height = rowHeight;
			Height = rowHeight;
		}

		// Przeliczanie podsumowania calego dokumentu do konca danego wiersza
		public void CalculateLastSum()
		{
			// Does nothing when PrintSum reports that no sums are in use.
			if(!PrintSum.IsSum) return;
			foreach(PrintCell printCell in cells)
			{
				// Recurses into nested rows so sum cells at any depth are recalculated.
				if(printCell.PrintObject is PrintSum) (printCell.PrintObject as PrintSum).CalculateLastSum();
				else if(printCell.PrintObject is PrintRow) (printCell.PrintObject as PrintRow).CalculateLastSum();
			}
		}

		// Rysowanie dokumentu
		public override void Prepare(float left , float top)
		{
			// Cells are drawn left to right; each one starts where the previous one ended, using
			// its width after any calibration.
			foreach(PrintObject element in cells)
			{
				element.Prepare(left , top);
				left += element.Width;
			}
		}

		// Wszystkie komorki wiersza
		public Collection<PrintObject> GetEnumerator()
		{
			// Returns the live internal collection, so changes made through it bypass the height
			// recalculation done in Add.
			return cells;
		}

		// Ilosc komorek w wierszu
		public int Count
		{
			get { return cells.Count; }
		}

		// Wszystkie komorki wiersza
		public PrintObject this[int columnIndex]
		{
			get { return cells[columnIndex]; }
		}
		#endregion
	}

	// Drukowanie tabeli
	public class PrintTable : PrintObject
	{
		private Collection<PrintRow> rows;
		/// <summary>
		/// Target of the Add overloads; null until the first row exists.
		/// </summary>
		private PrintRow lastRow;
		private float penWidth;
		/// <summary>
		/// Widest row seen so far, used by Close to visit every column index.
		/// </summary>
		private int maxColumns;

		public PrintTable(Printer printer , float penWidth) : base(printer)
		{
			this.penWidth = penWidth;
			rows = new Collection<PrintRow>();
			maxColumns = 0;
		}

		#region Gettery, settery
		// Tworzenie nowego wiersza
		public PrintRow NewRow()
		{
			lastRow = new PrintRow(Printer); 
			rows.Add(lastRow);
			return lastRow;
		}

		// Tworzenie nowego elementu wiersza
		public PrintCell Add()
		{
			// Each Add overload creates the first row itself, so cells can be added without
			// calling NewRow first.
			if(lastRow == null) NewRow(); // Jezeli nie stworzono nowego wiersza to od razu go wstawia
			// Adds an empty content cell with pen width 0, giving a borderless placeholder.
			var printCell = lastRow.Add(new PrintObject(Printer) , 0);
			if(lastRow.Count > maxColumns) maxColumns = lastRow.Count; // Zwiekszenie ilosci kolumn
			return printCell;
		}

		// Tworzenie nowego elementu wiersza
		public PrintCell Add(PrintObject printObject , Color color)
		{
			if(lastRow == null) NewRow(); // Jezeli nie stworzono nowego wiersza to od razu go wstawia
			// The table-wide penWidth set in the constructor is used for borders in these
			// overloads.
			var printCell = lastRow.Add(printObject , color , penWidth , PrintCellBorders.All);
			if(lastRow.Count > maxColumns) maxColumns = lastRow.Count; // Zwiekszenie ilosci kolumn
			return printCell;
		}

		// Tworzenie nowego elementu wiersza
		public PrintCell Add(PrintObject printObject , PrintCellBorders printCellBorders)
		{
			if(lastRow == null) NewRow(); // Jezeli nie stworzono nowego wiersza to od razu go wstawia
			var printCell = lastRow.Add(printObject , penWidth , printCellBorders);
			if(lastRow.Count > maxColumns) maxColumns = lastRow.Count; // Zwiekszenie ilosci kolumn
			return printCell;
		}

		// Tworzenie nowego elementu wiersza
		public PrintCell Add(PrintObject printObject , PrintCellBorders printCellBorders , Color color)
		{
			if(lastRow == null) NewRow(); // Jezeli nie stworzono nowego wiersza to od razu go wstawia
			var printCell = lastRow.Add(printObject , color , penWidth , printCellBorders);
			if(lastRow.Count > maxColumns) maxColumns = lastRow.Count; // Zwiekszenie ilosci kolumn
			return printCell;
		}

		// Tworzenie nowego elementu wiersza
		public PrintCell Add(PrintObject printObject)
		{
			var printCell = Add(printObject , Color.Transparent);
			if(lastRow.Count > maxColumns) maxColumns = lastRow.Count; // Zwiekszenie ilosci kolumn
			return printCell;
		}
		#endregion

		#region Metody publiczne
		// Kalibracja
		public void Close()
		{
			// First pass: calibrate each row and sum their heights to get the table height.
			Height = 0;
			foreach(var row in rows)
			{
				row.Close();
				Height += row.Height;
			}
			Width = 0;
			// An empty table ends here with width and height 0.
			if(lastRow == null) return;
			for(int columnIndex = 0 ; columnIndex < maxColumns ; ++columnIndex)
			{
				float columnWidth = 0;
				foreach(var row in rows)
				{
					// Column width is the widest cell at that index among rows long enough to have
					// it; shorter rows are skipped rather than padded.
					if(columnIndex < row.Count && row[columnIndex].Width > columnWidth) columnWidth = row[columnIndex].Width;
				}
				foreach(var row in rows)
				{
					// Assigning Width to a PrintCell also resizes its content, so a column's cells
					// line up.
					if(columnIndex < row.Count) row[columnIndex].Width = columnWidth;
				}
				Width += columnWidth;
			}
			// Tables wider than 100 are scaled proportionally. Example: columns 80 and 60 give
			// Width 140; each cell is multiplied by 100/140, giving about 57.1 and 42.9.
			if(Width > 100)
			{
				foreach(var row in rows)
				{
					for(int columnIndex = 0 ; columnIndex < maxColumns ; ++columnIndex)
					{
						if(columnIndex < row.Count)
						{
							// Width is still the pre-scaling total throughout this loop, so every
							// cell uses the same factor; it is set to 100 only afterwards.
							row[columnIndex].Width *= 100 / Width;
						}
					}
				}
				// Heights are gathered again because rows are re-calibrated after their cells were
				// narrowed.
				Height = 0;
				foreach(var row in rows)
				{
					row.Close();
					Height += row.Height;
				}
				Width = 100;
			}
		}

		// Rysowanie tabeli
		public override void Prepare(float left , float top)
		{
			// Rows are drawn top to bottom, each starting under the previous one.
			foreach(var row in rows)
			{
				row.Prepare(left , top);
				top += row.Height;
			}
		}
		#endregion

		#region Wlasciwosci
		// Wszystkie wiersze tabeli
		public Collection<PrintRow> Rows
		{
			get { return rows; }
		}
		#endregion
	}

	/// <summary>
	/// Base for the platform-specific report types created by reflection in Reports.AddReport; they
	/// supply the abstract drawing methods.
	/// </summary>
	public abstract class Report : Base
	{
		private DataTable dataTable;
		private string identifier;
		private string query;
		private string descriptionColumnTitle;
		private string valueColumnTitle;
		/// <summary>
		/// Set to true by Open after a new DataTable is loaded.
		/// </summary>
		private bool firstDraw;
		/// <summary>
		/// 0 orders by the description expression, any other value by the value expression.
		/// </summary>
		private int sort;
		/// <summary>
		/// 0 means ascending, any other value descending.
		/// </summary>
		private int direction;
		private int scrollMin;
		private int scrollMax;
		private int scrollValue;
		private bool scrollVisible;
		private DateTime dateBegin;
		private DateTime dateEnd;

		#region Gettery, settery
		/// <summary>
		/// Null until Open has run.
		/// </summary>
		public DataTable DataTable
		{
			get { return dataTable; }
		}

		// Zapytanie wygenerowania raportu
		public string Query
		{
			get { return query; }
			set { query = value; }
		}

		// Identyfikator wew. raportu
		public string Identifier
		{
			get { return identifier; }
			set { identifier = value; }
		}

		// Tytul kolumny opisu
		public string DescriptionColumnTitle
		{
			get { return descriptionColumnTitle; }
			set { descriptionColumnTitle = value; }
		}

		// Tytul kolumny wartosci
		public string ValueColumnTitle
		{
			get { return valueColumnTitle; }
			set { valueColumnTitle = value; }
		}

		// Data poczatku raportu
		public DateTime DateBegin
		{
			get { return dateBegin; }
			set { dateBegin = value; }
		}

		// Data konca raportu
		public DateTime DateEnd
		{
			get { return dateEnd; }
			set { dateEnd = value; }
		}

		// Wspolrzedne srodkowego paska zakresu
		public int ScrollMin
		{
			get { return scrollMin; }
			set { scrollMin = value; }
		}

		// Wspolrzedne srodkowego paska zakresu
		public int ScrollMax
		{
			get { return scrollMax; }
			set { scrollMax = value; }
		}

		// Wspolrzedne srodkowego paska zakresu
		public int ScrollValue
		{
			get { return scrollValue; }
			set { scrollValue = value; }
		}

		// Widocznosc najniezszego paska
		public bool ScrollVisible
		{
			get { return scrollVisible; }
			set { scrollVisible = value; }
		}

		// Sposob sortowania
		public int Sort
		{
			get { return sort; }
			set { sort = value; }
		}

		// Kierunek sortowania
		public int Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		// Informacja o tym czy wykres jest rysowany pierwszy raz
		// Wymaga to wczesniejszego wygenerowania wykresu
		public bool FirstDraw
		{
			get { return firstDraw; }
			set { firstDraw = value; }
		}
		#endregion

		#region Metody abstrakcyjne
		protected abstract void DrawBar(double left , double height , double sign);
		protected abstract void DrawHorizontalLabel(double left , double height , string argument , double value);
		protected abstract void DrawVerticalLabel();
		protected abstract void DrawGrid();
		public abstract void PrepareChart(object image , int width , int height);
		#endregion

		#region Metody publiczne
		public override string ToString()
		{
			return Title;
		}

		public void Open()
		{
			// Works on a local copy, so the stored template keeps its placeholders for the next
			// Open.
			string query = Query;
			query = query.Replace("%BEGIN_DATE%" , DateBegin.Date.ToOADateString());
			// The end placeholder receives the last millisecond of the end day, so the whole end
			// day is included.
			query = query.Replace("%END_DATE%" , DateEnd.Date.AddDays(1).AddMilliseconds(-1).ToOADateString());
			query = query.Replace("%LOW_YEAR%" , DateBegin.Date.Year.ToString());
			query = query.Replace("%HIGH_YEAR%" , DateEnd.Date.Year.ToString());
			query = query.Replace("%LOW_MONTH%" , DateBegin.Date.Month.ToString());
			query = query.Replace("%HIGH_MONTH%" , DateEnd.Date.Month.ToString());
			// The description expression is the text after the first "SELECT " up to the next ",
			// ", and the value expression runs from there to " FROM ". Example: "SELECT Name,
			// SUM(Amount) FROM ..." gives "Name" and "SUM(Amount)".
			int descriptionStartIndex = query.IndexOf("SELECT ") + 7;
			int descriptionEndIndex = query.IndexOf(", " , descriptionStartIndex);
			string description = query.Substring(descriptionStartIndex , descriptionEndIndex - descriptionStartIndex);
			int valueStartIndex = descriptionEndIndex + 2;
			int valueEndIndex = query.IndexOf(" FROM " , valueStartIndex);
			string value = query.Substring(valueStartIndex , valueEndIndex - valueStartIndex);
			string orderBy;
			// ORDER BY repeats the chosen expression itself, so sorting works even when the
			// columns have no alias.
			if(Sort == 0) orderBy = " ORDER BY " + description;
			else orderBy = " ORDER BY " + value;
			if(Direction == 0) orderBy += " ASC";
			else orderBy += " DESC";
			// The ORDER BY is appended to the end of the query, so the template must end where an
			// ORDER BY may legally follow.
			dataTable = DataBase.Select(query + orderBy);
			FirstDraw = true;
		}
		#endregion

		protected Report()
		{
		}
	}

	public class Reports : Base
	{
		private Collection<Report> reports;

		// Indeks biezacego raportu
		private int currentReportIndex;
		private DateTime beginDate;
		private DateTime endDate;
		private int period;
		private int sort;
		private int direction;
		private decimal sum;

		#region Gettery, settery
		public int CurrentReportIndex
		{
			get { return currentReportIndex; }
			set { currentReportIndex = value; }
		}

		// Data poczatkowa zestawienia
		public DateTime BeginDate
		{
			// The stored value may hold a time of day when set by Period, so the getter trims it
			// to midnight.
			get { return beginDate.Date; }
			set
			{
				beginDate = value.Date;
				// Entering a date manually switches Period to 13, the last PeriodList entry, which
				// matches no switch case and so keeps the dates as entered.
				period = 13;
			}
		}

		// Data koncowa zestawienia
		public DateTime EndDate
		{
			// Always returns the last millisecond of the end day, whatever time the field holds.
			get { return endDate.Date.AddDays(1).AddMilliseconds(-1); }
			set
			{
				endDate = value.Date.AddDays(1).AddMilliseconds(-1);
				period = 13;
			}
		}

		public int Period
		{
			get { return period; }
			set
			{
				period = value;
				// Values 0 to 13 match the PeriodList entries by position; 13 and any other value
				// leave the dates untouched.
				switch(period)
				{
					case 0:
						beginDate = DateTime.Now;
						endDate = DateTime.Now;
						break;
					case 1:
						beginDate = DateTime.Now.AddDays(-6);
						endDate = DateTime.Now;
						break;
					case 2:
						beginDate = DateTime.Now.AddMonths(-1).AddDays(1);
						endDate = DateTime.Now;
						break;
					case 3:
						beginDate = DateTime.Now.AddMonths(-3).AddDays(1);
						endDate = DateTime.Now;
						break;
					case 4:
						beginDate = DateTime.Now.AddYears(-1).AddDays(1);
						endDate = DateTime.Now;
						break;
					case 5:
						// Monday-based week; Sunday (DayOfWeek 0) is its seventh day.
						beginDate = DateTime.Now.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7));
						endDate = beginDate.AddDays(6);
						break;
					case 6:
						beginDate = new DateTime(DateTime.Now.Year , DateTime.Now.Month , 1);
						endDate = new DateTime(DateTime.Now.Year , DateTime.Now.Month , DateTime.DaysInMonth(DateTime.Now.Year , DateTime.Now.Month));
						break;
					case 7:
						// Example: August gives (8 - 1) / 3 = 2, so the range runs from 1 July to
						// 30 September.
						int currentQuarter = (DateTime.Now.Month - 1) / 3;
						beginDate = new DateTime(DateTime.Now.Year , (currentQuarter * 3) + 1 , 1);
						endDate = beginDate.AddMonths(3).AddDays(-1);
						break;
					case 8:
						beginDate = new DateTime(DateTime.Now.Year , 1 , 1);
						endDate = new DateTime(DateTime.Now.Year , 12 , 31);
						break;
					case 9:
						// The Monday-to-Sunday week before the current one.
						beginDate = DateTime.Now.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7) - 7);
						endDate = beginDate.AddDays(6);
						break;
					case 10:
						beginDate = new DateTime(DateTime.Now.AddMonths(-1).Year , DateTime.Now.AddMonths(-1).Month , 1);
						endDate = beginDate.AddMonths(1).AddDays(-1);
						break;
					case 11:
						// Previous quarter; in the first quarter it wraps to the last quarter of
						// the previous year. Example: February gives quarter 0, which becomes 4 in
						// year - 1, then 3, so the range starts on 1 October.
						int quarter = (DateTime.Now.Month - 1) / 3;
						int year = DateTime.Now.Year;
						if(quarter == 0)
						{
							quarter = 4;
							year--;
						}
						quarter--;
						beginDate = new DateTime(year , (quarter * 3) + 1 , 1);
						endDate = beginDate.AddMonths(3).AddDays(-1);
						break;
					case 12:
						beginDate = new DateTime(DateTime.Now.AddYears(-1).Year , 1 , 1);
						endDate = beginDate.AddYears(1).AddDays(-1);
						break;
				}
			}
		}

		public Report Report
		{
			// The Collection indexer throws ArgumentOutOfRangeException when the index is outside
			// the list.
			get { return reports[currentReportIndex]; }
		}

		public PrintItem PrintItem
		{
			// A new PrintItem is created on each read, bound to CreatePrint.
			get { return new PrintItem(Title , new CreatePrintDelegate(CreatePrint) , false); }
		}

		// Sposob sortowania
		public int Sort
		{
			get { return sort; }
			set { sort = value; }
		}

		// Kierunek sortowania
		public int Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		// Suma z wszystkich wierszy
		public decimal Sum
		{
			get { return sum; }
			set { sum = value; }
		}

		public string Unit
		{
			get
			{
				string title = Report.ValueColumnTitle;
				int beginIndex = title.IndexOf('[');
				int endIndex = title.IndexOf(']');
				// Returns the text between the first '[' and the first ']' of the value column
				// title. Example: "Amount [kg]" gives "kg"; brackets that are missing or out of
				// order give an empty string.
				if(endIndex > beginIndex && beginIndex >= 0 && endIndex >= 0) return title.Substring(beginIndex + 1 , endIndex - beginIndex - 1);
				return "";
			}
		}

		public object[] ReportsList
		{
			get
			{
				object[] list = new object[reports.Count];
				for(int reportIndex = 0; reportIndex < reports.Count; ++reportIndex) list[reportIndex] = reports[reportIndex];
				return list;
			}
		}

		public string[] PeriodList
		{
			get
			{
				return new string[] { "Dzisiaj" , "Ostatni tydzień" , "Ostatni miesiąc" , "Ostatni kwartał" , "Ostatni rok" , "Aktualny tydzień" , "Aktualny miesiąc" , "Aktualny kwartał" , "Aktualny rok" , "Poprzedni tydzień" , "Poprzedni miesiąc" , "Poprzedni kwartał" , "Poprzedni rok" , "Inny" };
			}
		}

		public string[] SortList
		{
			get
			{
				// Order matches Sort: index 0 sorts by description, index 1 by value.
				return new string[] { Report.DescriptionColumnTitle , Report.ValueColumnTitle };
			}
		}

		public string[] DirectionList
		{
			get
			{
				// Order matches Direction: 0 ascending, 1 descending.
				return new string[] { "Rosnąco" , "Malejąco" };
			}
		}
		#endregion

		#region Metody publiczne
		public IEnumerator GetEnumerator()
		{
			return reports.GetEnumerator();
		}

		public Reports()
		{
			reports = new Collection<Report>();
			Title = "Zestawienia";
			// Settings are loaded before CreateReports, so a stored CurrentReportIndex is read
			// before any report exists.
			LoadSettings();
			// Virtual call from the constructor: overrides run before a derived class's
			// constructor body, so they must not depend on fields that body sets.
			CreateReports();
		}

		public virtual void CreateReports()
		{
		}

		public void LoadSettings()
		{
			CurrentReportIndex = Settings.ReadInt("Report" , "CurrentReportIndex" , 0);
			// Dates are read first and set Period to 13; the Period read below then replaces them
			// unless it is 13 itself, so stored dates take effect only for the manual period.
			BeginDate = Convert.ToDateTime(Settings.ReadString("Report" , "BeginDate" , DateTime.Now.ToString("yyyy-MM-dd")));
			EndDate = Convert.ToDateTime(Settings.ReadString("Report" , "EndDate", DateTime.Now.ToString("yyyy-MM-dd")));
			Period = Settings.ReadInt("Report" , "Period", 2);
			Sort = Settings.ReadInt("Report" , "Sort", 0);
			Direction = Settings.ReadInt("Report" , "Direction", 0);
		}

		public void SaveSettings()
		{
			Settings.WriteInt("Report" , "CurrentReportIndex" , CurrentReportIndex);
			Settings.WriteString("Report" , "BeginDate" , BeginDate.ToString("yyyy-MM-dd"));
			Settings.WriteString("Report" , "EndDate" , EndDate.ToString("yyyy-MM-dd"));
			Settings.WriteInt("Report" , "Period" , Period);
			Settings.WriteInt("Report" , "Sort" , Sort);
			Settings.WriteInt("Report" , "Direction" , Direction);
		}

		public void AddReport(string title , string query , string descriptionColumnTitle , string valueColumnTitle)
		{
			AddReport("" , title , query , descriptionColumnTitle , valueColumnTitle);
		}

		public void AddReport(string identifier , string title , string query , string descriptionColumnTitle , string valueColumnTitle)
		{
			Type type = Type.GetType("Galnevex.WinForms.Report, Galnevex.WinForms");
			// The first type found in this order is used; when none of the three resolves, the
			// report is silently not added.
			if(type == null) type = Type.GetType("Galnevex.Xamarin.Report, Galnevex.Xamarin");
			if(type == null) type = Type.GetType("Galnevex.MacOS.Report, Galnevex.MacOS");
			if(type != null)
			{
				// The report type must have a public parameterless constructor.
				var report = type.GetConstructor(Type.EmptyTypes).Invoke(null) as Report;
				report.Identifier = identifier;
				report.Title = title;
				report.Query = query;
				report.DescriptionColumnTitle = descriptionColumnTitle;
				report.ValueColumnTitle = valueColumnTitle;
				reports.Add(report);
			}
		}
		#endregion

		#region Rysowanie
		public void Open()
		{
			// The raw fields are passed on; Report.Open itself uses only the date part and extends
			// the end to the end of its day.
			Report.DateBegin = beginDate;
			Report.DateEnd = endDate;
			Report.Sort = sort;
			Report.Direction = direction;
			BeforeOpen(reports[currentReportIndex]);
			Report.Open();
			Report.FirstDraw = true;
			sum = 0;
			// Sum is rebuilt on every Open from the second column of each row, and CreatePrint
			// prints it, so Open must run before printing.
			foreach(DataRow row in Report.DataTable.Rows) sum += row[1].ToDecimal();
			AfterOpen(reports[currentReportIndex]);
		}

		protected virtual void BeforeOpen(Report report)
		{
		}

		protected virtual void AfterOpen(Report report)
		{
		}

		public void CreatePrint(PrintManager printManager)
		{
			PrintFunctions printFunctions = CreatePrintFunctions(printManager);
			var tableHeader = printFunctions.Table();
			tableHeader.NewRow();
			// Two header cells of width 50 each fill the 100-wide table, so Close does not need to
			// scale it.
			tableHeader.Add(printFunctions.Text(reports[currentReportIndex].DescriptionColumnTitle , 50 , 0.5f , StringAlignment.Center , true , FontStyle.Bold) , printFunctions.Fill);
			tableHeader.Add(printFunctions.Text(reports[currentReportIndex].ValueColumnTitle , 50 , 0.5f , StringAlignment.Center , true , FontStyle.Bold) , printFunctions.Fill);
			tableHeader.Close();
			var rows = printFunctions.Table();
			foreach(DataRow row in reports[currentReportIndex].DataTable.Rows)
			{
				rows.NewRow();

				// Date values in the first column are printed with ToDateString; anything else
				// uses ToString.
				if(row[0] is DateTime)
				{
					rows.Add(printFunctions.Text(row[0].ToDateString() , 50 , 0.5f , StringAlignment.Near , true));
				}
				else
				{
					rows.Add(printFunctions.Text(row[0].ToString() , 50 , 0.5f , StringAlignment.Near , true));
				}
				rows.Add(printFunctions.Text(row[1].ToCurrencyString() , 50 , 0.5f , StringAlignment.Far , true));
			}
			rows.NewRow();
			// The label cell of the total row has no borders, leaving only the total value boxed.
			rows.Add(printFunctions.Text("Razem:" , 50 , 0.5f , StringAlignment.Far, true), PrintCellBorders.None);
			rows.Add(printFunctions.Text(Sum.ToCurrencyString() , 50 , 0.5f , StringAlignment.Far, false , FontStyle.Bold));
			printManager.Printer.FontStyle = FontStyle.Regular;
			rows.Close();
			// Builds one line from the stored details: name (line breaks turned into spaces),
			// address, postal code and place.
			string creatorInfo = Settings.ReadString("DaneFirmy" , "NazwaFirmy" , "").Replace("\r\n" , " ") + ", " + Settings.ReadString("DaneFirmy" , "Adres" , "") + ", " + Settings.ReadString("DaneFirmy" , "Kod" , "") + " " + Settings.ReadString("DaneFirmy" , "Miejscowosc" , "");
			// The tax number part is appended only when its setting is not empty.
			if(Settings.ReadString("DaneFirmy" , "NIP" , "") != "") creatorInfo += ", NIP: " + Settings.ReadString("DaneFirmy" , "NIP" , "");
			printManager.BeginDocument(reports[currentReportIndex].Title);
			// Header blocks go in this order: title, date range, space, details line, space, then
			// the column header table.
			printManager.AddHeader(printFunctions.HeaderLarge(reports[currentReportIndex].Title , 100));
			printManager.AddHeader(printFunctions.HeaderSmall("Zakres dat od " + reports[currentReportIndex].DateBegin.ToString("yyyy-MM-dd") +
				" do " + reports[currentReportIndex].DateEnd.ToString("yyyy-MM-dd") , 100));
			printManager.AddHeader(printFunctions.Space());
			printManager.AddHeader(printFunctions.HeaderSmall(creatorInfo , 100));
			printManager.AddHeader(printFunctions.Space());
			printManager.AddHeader(tableHeader);
			// Data rows and the total row are added as the document body after the headers.
			printManager.Add(rows);
			printManager.EndDocument();
		}
		#endregion
	}
}

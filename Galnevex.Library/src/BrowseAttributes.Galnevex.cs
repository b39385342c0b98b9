/*
 * Describes the extra fields kept in _ATTRIBUTE, where each row is tied to an owning table through
 * TABLE_NAME. AttributeType does two jobs: it is the drop-down list for the DATA_TYPE column, and
 * it maps a stored type code to the grid and editor field kinds. BrowserAttributes lists these
 * rows, can be narrowed to one owning table, and names EditorAttribute as its editor.
 * EditorAttribute reads the owning table back from that browser when it fills defaults, and it
 * refuses a field name that is already used on the same table.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
	/// <summary>
	/// The constants are the integer codes stored in DATA_TYPE. The collection built by the
	/// constructor is the list shown to the user, so its order is display order, not numeric order.
	/// </summary>
	public class AttributeType: Collection<DataFieldListItem>
	{
	    public const int Text = 0;
	    public const int Float = 1;
	    public const int Boolean = 2;
	    public const int Date = 3;
	    public const int LongText = 4;
	    public const int Time = 5;
	    public const int DateTime = 6;
	    public const int Currency = 7;
	    public const int Integer = 8;

        /// <summary>
        /// Adds all nine codes in display order, with LongText directly after Text and Integer
        /// before Float. Changing this order changes only the list, not the stored codes.
        /// </summary>
        public AttributeType()
		{
			Add(new DataFieldListItem(Text, "Pole tekstowe"));
			Add(new DataFieldListItem(LongText, "Długie pole tekstowe"));
			Add(new DataFieldListItem(Boolean, "Przełącznik"));
			Add(new DataFieldListItem(Integer, "Liczba całkowita"));
			Add(new DataFieldListItem(Float, "Liczba rzeczywista"));
			Add(new DataFieldListItem(Currency, "Pieniężny"));
			Add(new DataFieldListItem(Date, "Data"));
			Add(new DataFieldListItem(Time, "Godzina"));
			Add(new DataFieldListItem(DateTime, "Data i godzina"));
		}

		/// <summary>
		/// Turns a stored DATA_TYPE value into the editor field kind. Any code outside the nine
		/// constants falls through to Text, so a value of 9 gives EditorFieldType.Text.
		/// </summary>
		public static EditorFieldType GetEditorFieldType(object dataType)
		{
			switch (Utils.ToInt(dataType))
			{
				case Text:
					return EditorFieldType.Text;

				case Float:
					return EditorFieldType.Float;

				case Boolean:
					return EditorFieldType.Boolean;

				case Date:
					return EditorFieldType.Date;

				case LongText:
					return EditorFieldType.LongText;

				case Time:
					return EditorFieldType.Time;

				case DateTime:
					return EditorFieldType.DateTime;

				case Currency:
					return EditorFieldType.Currency;

				case Integer:
					return EditorFieldType.Integer;

				default:
					return EditorFieldType.Text;
			}
		}

		/// <summary>
		/// This switch has the same shape as GetEditorFieldType, and an unknown code also falls
		/// back to Text. A new type code has to be added to both switches and to the constructor
		/// list.
		/// </summary>
		public static GridColumnType GetGridColumnType(object dataType)
		{
			switch (Utils.ToInt(dataType))
			{
				case Text:
					return GridColumnType.Text;

				case Float:
					return GridColumnType.Float;

				case Boolean:
					return GridColumnType.Boolean;

				case Date:
					return GridColumnType.Date;

				case LongText:
					return GridColumnType.LongText;

				case Time:
					return GridColumnType.Time;

				case DateTime:
					return GridColumnType.DateTime;

				case Currency:
					return GridColumnType.Currency;

				case Integer:
					return GridColumnType.Integer;

				default:
					return GridColumnType.Text;
			}
		}
	}


	/// <summary>
	/// Grid over _ATTRIBUTE rows. It can be built unfiltered, or for one owning table through the
	/// two-argument constructor.
	/// </summary>
	public class BrowserAttributes:Browser
	{
		/// <summary>
		/// Name of the owning table. Null for the parameterless constructor, which leaves the grid
		/// unfiltered.
		/// </summary>
		private string table;

		public BrowserAttributes()
		{
			TableName = "_ATTRIBUTE";
			Title = "Pola dodatkowe";
			ImageFileName = "attributes.png";
			Editor = typeof(EditorAttribute);
		}

	    protected override void Create()
		{
			base.Create();

			AddColumn("Nazwa pola", "IDENTYFIER", GridColumnType.LongText);
			// Passing an AttributeType instance makes the column show the list captions instead of
			// the raw numeric codes.
			AddColumn("Typ danych", "DATA_TYPE", new AttributeType());
			AddColumn("Pole wymagane", "REQUIRED", GridColumnType.Boolean);
			AddColumn("Pole widoczne", "VISIBLE", GridColumnType.Boolean);
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the table name, image and editor are
		/// already set before the title is replaced.
		/// </summary>
		public BrowserAttributes(string table, string title)
			:this()
		{
			this.table = table;
			this.Title = title;
		}

	    public override void OpenGrid()
		{
			// The filter is only added when a table was given. Quotes are doubled so a name like
			// O'Neil becomes O''Neil inside the SQL literal.
			if (!string.IsNullOrEmpty(this.table))
			{
				SetWhere(10, "TABLE_NAME = '" + this.table.Replace("'", "''") + "'");
			}

			base.OpenGrid();
		}

		public string Table
		{
			get
			{
				return this.table;
			}
		}
	}

	public class EditorAttribute : Editor
	{
		public EditorAttribute()
		{
			TableName = "_ATTRIBUTE";
			Title = "Pole dodatkowe";
			DescriptionColumnName = "IDENTYFIER";
			ImageFileName = "attributes.png";
		}

		public override void Create()
		{
			AddSection("Dane podstawowe");
			AddDataField("Nazwa pola", "IDENTYFIER", EditorFieldType.Text, true);

			// DATA_TYPE is only offered when inserting, so once an attribute exists its type can
			// no longer be changed in this editor.
			if (EditorMode == Galnevex.Library.EditorMode.Insert)
			{
				AddDataField("Typ danych", "DATA_TYPE", new AttributeType(), true, null, false);
			}

			AddDataField("Pole wymagane", "REQUIRED", EditorFieldType.Boolean);
			AddDataField("Pole widoczne", "VISIBLE", EditorFieldType.Boolean);

		}

	    /// <summary>
	    /// The owning table is taken from the browser that opened this editor, so this expects
	    /// OwnerView to be a BrowserAttributes. New fields start out visible.
	    /// </summary>
	    protected override void SetDefault()
		{
		    this["TABLE_NAME"].Value = (this.OwnerView as BrowserAttributes).Table;
			this["VISIBLE"].Value = true;
		}

		public override bool AbsoluteValidation(out string message)
		{
			// Counts other rows on the same table with the same name, leaving out this record's
			// own Id so that saving an unchanged name still passes. Both text values are
			// quote-doubled and null is treated as empty.
			if (DataFunctions.Count("_ATTRIBUTE", string.Format("TABLE_NAME = '{0}' AND IDENTYFIER = '{1}' AND ID__ATTRIBUTE <> {2}", (this["TABLE_NAME"].AsString ?? "").Replace("'", "''"), (this["IDENTYFIER"].AsString ?? "").Replace("'", "''"), this.Id))  > 0)
			{
				message = "Pole o nazwie \"" + this["IDENTYFIER"].AsString + "\" już istnieje.";

				return false;
			}

			message = "";

			return true;
		}
	}
}

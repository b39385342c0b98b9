/*
 * Holds the options of one pick list, grouped into titled sections, together with the currently
 * selected id. Sections are filled from a database query or an item list. The id starts from the
 * value saved under section "Choice" and the column name, and while it is still 0 the first item
 * loaded by an AddSection overload claims it. SaveSettings writes the id back. AddChoice always
 * appends to the most recently created section.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library
{
	public class Choice
	{
		Collection<ChoiceSection> sections;
		/// <summary>
		/// Target of AddChoice; it stays null until an AddSection call actually creates a section.
		/// </summary>
		ChoiceSection lastChoiceSection;
		string title;
		string columnName;
		string imageFileName;
		/// <summary>
		/// Selected id; 0 means none yet, which lets the next item loaded by AddSection claim it.
		/// </summary>
		long identity;
		Type viewMore;
		string moreCaption;

		public Choice(string title, string columnName, string imageFileName, Type viewMore = null, string moreCaption = "")
		{
			this.sections = new Collection<ChoiceSection>();
			this.title = title;
			this.columnName = columnName;
			this.imageFileName = imageFileName;
			this.viewMore = viewMore;
			this.moreCaption = moreCaption;
			// A key that was never written yields 0 here.
			this.identity = Settings.ReadLong("Choice", columnName, 0);
		}

		public void AddSection(string title)
		{
			lastChoiceSection = new ChoiceSection(title);
			sections.Add(lastChoiceSection);
		}

		/// <summary>
		/// Runs the query and takes column 0 as each item's id and column 1 as its text. An empty
		/// result adds no section, so lastChoiceSection keeps pointing at the previous one.
		/// </summary>
		public void AddSection(string title, string fields, string tableName, string where = "", string orderBy = "")
		{
			using (DataTable dataTable = DataBase.Select(fields, tableName, where, orderBy, "", 0, 0))
			{
				if (dataTable.Rows.Count == 0) return;
				lastChoiceSection = new ChoiceSection(title);
				sections.Add(lastChoiceSection);

				foreach (DataRow row in dataTable.Rows)
				{
					// Only the first row seen while no id is set wins; for example, rows with ids
					// 7 and 9 and identity 0 leave Id = 7.
					if (this.identity == 0) this.identity = Utils.ToLong(row[0]);
					lastChoiceSection.Add(Utils.ToLong(row[0]), row[1].ToString());
				}
			}
		}

		public void AddSection(string title, Collection<DataFieldListItem> dataFieldListItems)
		{
			if (dataFieldListItems.Count == 0) return;
			lastChoiceSection = new ChoiceSection(title);
			sections.Add(lastChoiceSection);

			foreach (DataFieldListItem item in dataFieldListItems)
			{
				if (identity == 0) identity = item.Id;
				lastChoiceSection.Add(item.Id, item.Value);
			}
		}

		/// <summary>
		/// Precondition: some AddSection call has created a section; otherwise lastChoiceSection is
		/// null and this throws.
		/// </summary>
		public void AddChoice(long id, string text)
		{
			lastChoiceSection.Add(id, text);
		}

		public void SaveSettings()
		{
			// This only changes the Settings cache; the value reaches the database on the next
			// Settings.Refresh or Close.
			Settings.WriteLong("Choice", columnName, Id);
		}

		public Collection<ChoiceSection> Sections
		{
			get { return sections; }
		}

		public long Id
		{
			get { return identity; }
			set { identity = value; }
		}

		public string Title
		{
			get { return title; }
		}

		public string ColumnName
		{
			get { return columnName; }
		}

		public string ImageFileName
		{
			get { return imageFileName; }
		}

		public bool isViewMore
		{
			get { return (this.viewMore != null); }
		}

		public Type ViewMore
		{
			get { return this.viewMore; }
		}

		public string MoreCaption
		{
			get { return this.moreCaption; }
		}

		public bool IsChoice
		{
			get { return (sections.Count > 0); }
		}

		/// <summary>
		/// Id of the sole item when the list has exactly one section holding exactly one item; any
		/// other shape, including no sections at all, gives -1.
		/// </summary>
		public long OneChoiceId
		{
			get
			{
				if (sections.Count == 1 && sections[0].DataFieldListItems.Count == 1)
				{
					return sections[0].DataFieldListItems[0].Id;
				}

				return -1;
			}
		}
	}

	public class ChoiceSection
	{
		Collection<DataFieldListItem> dataFieldListItems;
		string title;

		public ChoiceSection(string title)
		{
			this.dataFieldListItems = new Collection<DataFieldListItem>();
			this.title = title;
		}

		public DataFieldListItem Add(long id, string text)
		{
			// The id is kept inside the item as its decimal string form.
			DataFieldListItem dataFieldListItem = new DataFieldListItem(id.ToString(), text);
			dataFieldListItems.Add(dataFieldListItem);
			return dataFieldListItem;
		}

		public Collection<DataFieldListItem> DataFieldListItems
		{
			get { return dataFieldListItems; }
		}

		public string Title
		{
			get { return title; }
		}
	}
}

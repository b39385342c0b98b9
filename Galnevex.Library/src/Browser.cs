/*
 * A Grid that can be paired with up to four filter trees, one in each corner slot, and builds its
 * row filter from their selections. Each Set* method puts a TreeList, TreeCategory or TreeDate
 * into a slot and gives it OpenGrid as its AfterSelect callback, so picking in any tree re-filters
 * the grid. OpenGrid joins the selected conditions of the present trees with AND, passes them to
 * SetWhere, saves each tree's settings and then opens the grid. OpenTrees opens every tree first
 * with lockedOpen set, so OpenGrid calls made in between return at once, and then opens the grid a
 * single time.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class Browser : Grid
  {


    /// <summary>
    /// Corner slots. A null slot means no tree is there, and every access in this class is gated by
    /// the matching IsTree* property.
    /// </summary>
    private Tree treeLeftTop;
    private Tree treeLeftBottom;
    private Tree treeRightTop;
    private Tree treeRightBottom;

    /// <summary>
    /// While true, OpenGrid returns without building a filter or opening the grid. OpenTrees sets
    /// it around its tree openings, and callers can also set it through LockedOpen.
    /// </summary>
    private bool lockedOpen;

    /// <summary>
    /// Starts unlocked with all slots empty. SetInformation runs here and again at the end of every
    /// Open.
    /// </summary>
    public Browser()
      : base()
    {
      lockedOpen = false;
      SetInformation();
    }


    public virtual void OpenGrid()
    {
      // This lets OpenTrees, or a caller through LockedOpen, hold off refiltering until every tree
      // is ready.
      if (lockedOpen)
      {
        return;
      }
      
      // Example: with only left-top selecting X=1 and right-top selecting Y=2, the result is
      // Bracket("X=1") + " AND " + Bracket("Y=2"). The first slot is appended without a connector
      // check.
      string where = "";
      if (IsTreeLeftTop)
      {
        where += DataFunctions.Bracket(treeLeftTop.SelectedConditional);
      }
      if (IsTreeLeftBottom)
      {
        // AND is added only when text has already been collected and this tree's condition is
        // non-empty, so an empty selection adds no connector.
        if (where.Length > 0 && treeLeftBottom.SelectedConditional.Length > 0)
        {
          where += " AND ";
        }
        where += DataFunctions.Bracket(treeLeftBottom.SelectedConditional);
      }
      if (IsTreeRightTop)
      {
        if (where.Length > 0 && treeRightTop.SelectedConditional.Length > 0)
        {
          where += " AND ";
        }
        where += DataFunctions.Bracket(treeRightTop.SelectedConditional);
      }
      if (IsTreeRightBottom)
      {
        if (where.Length > 0 && treeRightBottom.SelectedConditional.Length > 0)
        {
          where += " AND ";
        }
        where += DataFunctions.Bracket(treeRightBottom.SelectedConditional);
      }

      // The filter is set before the trees save their settings and before base.Open, and tree
      // settings are saved on every refresh.
      SetWhere(12, where);
      if (IsTreeLeftTop)
      {
        treeLeftTop.SaveSettings();
      }
      if (IsTreeLeftBottom)
      {
        treeLeftBottom.SaveSettings();
      }
      if (IsTreeRightTop)
      {
        treeRightTop.SaveSettings();
      }
      if (IsTreeRightBottom)
      {
        treeRightBottom.SaveSettings();
      }

      base.Open();
    }



    /// <summary>
    /// Opens the present trees in slot order (left top, left bottom, right top, right bottom) under
    /// the lock, then releases it and calls OpenGrid once, so the filter comes from all the trees
    /// together. If a tree's Open throws, lockedOpen stays true and later OpenGrid calls return
    /// early.
    /// </summary>
    public virtual void OpenTrees()
    {
      lockedOpen = true;
      if (IsTreeLeftTop)
      {
        treeLeftTop.Open();
      }
      if (IsTreeLeftBottom)
      {
        treeLeftBottom.Open();
      }
      if (IsTreeRightTop)
      {
        treeRightTop.Open();
      }
      if (IsTreeRightBottom)
      {
        treeRightBottom.Open();
      }
      lockedOpen = false;

      OpenGrid();
    }



    /// <summary>
    /// With no MasterTableName the trees are opened before the grid. With one set, only the grid is
    /// refreshed from the trees' current selections.
    /// </summary>
    public override void Open()
    {
      if (MasterTableName == null || MasterTableName.Length == 0)
      {
        OpenTrees();
      }
      else
      {
        OpenGrid();
      }

      SetInformation();
    }


    /// <summary>
    /// These overloads hand their arguments on to the Grid versions.
    /// </summary>
    public override void AddColumn(string columnName)
    {
      base.AddColumn(columnName);
    }

    public override void AddColumn(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      base.AddColumn(caption, columnName, gridColumnType);
    }

    public override void AddColumn(string caption, string columnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      base.AddColumn(caption, columnName, joinTableName, gridColumnType);
    }

    public override void AddColumn(int a, string caption, string sql, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
    {
      base.AddColumn(0, caption, sql, columnName, gridColumnType);
    }

    public override void AddColumn(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems)
    {
      base.AddColumn(caption, columnName, dataFieldListItems);
    }



    /// <summary>
    /// Applies the settings shared by all slot trees and returns the same instance. The
    /// tree-specific WHERE goes through tree.SetWhere, and a null imageFileName leaves the tree's
    /// own image unchanged.
    /// </summary>
    private Tree CreateTree(Tree tree, string title, string columnName, string tableName, string where, string groupBy, string imageFileName, Type editor, EventDelegate afterSelect)
    {
      tree.ColumnName = columnName;
      tree.TableName = tableName;
      tree.Editor = editor;
      tree.SetWhere(14, where);
      tree.GroupBy = groupBy;
      tree.AfterSelect = afterSelect;
      tree.Title = title;
      if (imageFileName != null)
      {
        tree.ImageFileName = imageFileName;
      }

      return tree;
    }



    /// <summary>
    /// Replaces the left-top slot with a new TreeList. The tree's Name is built from this browser's
    /// Name at call time, so a browser named "Orders" gives "Orders.LeftTopTreeList" and later
    /// renames of the browser do not reach the tree.
    /// </summary>
    public TreeList SetLeftTopTreeList(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
    {
      treeLeftTop = CreateTree(new TreeList(), title, columnName, tableName, where, groupBy, imageFileName, editor, OpenGrid);
      treeLeftTop.Name = Name + ".LeftTopTreeList";

      return treeLeftTop as TreeList;
    }


    /// <summary>
    /// Same as SetLeftTopTreeList, but for the left-bottom slot.
    /// </summary>
    public TreeList SetLeftBottomTreeList(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
    {
      treeLeftBottom = CreateTree(new TreeList(), title, columnName, tableName, where, groupBy, imageFileName, editor, OpenGrid);
      treeLeftBottom.Name = Name + ".LeftBottomTreeList";

      return treeLeftBottom as TreeList;
    }


    /// <summary>
    /// Same as SetLeftTopTreeList, but for the right-top slot.
    /// </summary>
    public TreeList SetRightTopTreeList(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
    {
      treeRightTop = CreateTree(new TreeList(), title, columnName, tableName, where, groupBy, imageFileName, editor, OpenGrid);
      treeRightTop.Name = Name + ".RightTopTreeList";

      return treeRightTop as TreeList;
    }


    /// <summary>
    /// Same as SetLeftTopTreeList, but for the right-bottom slot.
    /// </summary>
    public TreeList SetRightBottomTreeList(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
    {
      treeRightBottom = CreateTree(new TreeList(), title, columnName, tableName, where, groupBy, imageFileName, editor, OpenGrid);
      treeRightBottom.Name = Name + ".RightBottomTreeList";

      return treeRightBottom as TreeList;
    }



    /// <summary>
    /// The TreeCategory counterparts of the TreeList setters fill the same slots, and their tree
    /// names end in TreeCategory.
    /// </summary>
    public TreeCategory SetLeftTopTreeCategory(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
    {
      treeLeftTop = CreateTree(new TreeCategory(), title, columnName, tableName, where, groupBy, imageFileName, editor, OpenGrid);
      treeLeftTop.Name = Name + ".LeftTopTreeCategory";

      return treeLeftTop as TreeCategory;
    }


    public TreeCategory SetLeftBottomTreeCategory(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
    {
      treeLeftBottom = CreateTree(new TreeCategory(), title, columnName, tableName, where, groupBy, imageFileName, editor, OpenGrid);
      treeLeftBottom.Name = Name + ".LeftBottomTreeCategory";

      return treeLeftBottom as TreeCategory;
    }


    public TreeCategory SetRightTopTreeCategory(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
    {
      treeRightTop = CreateTree(new TreeCategory(), title, columnName, tableName, where, groupBy, imageFileName, editor, OpenGrid);
      treeRightTop.Name = Name + ".RightTopTreeCategory";

      return treeRightTop as TreeCategory;
    }


    public TreeCategory SetRightBottomTreeCategory(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
    {
      treeRightBottom = CreateTree(new TreeCategory(), title, columnName, tableName, where, groupBy, imageFileName, editor, OpenGrid);
      treeRightBottom.Name = Name + ".RightBottomTreeCategory";

      return treeRightBottom as TreeCategory;
    }



    /// <summary>
    /// The TreeDate setters take no image or editor: the image is always "calendar.png" and Editor
    /// is null.
    /// </summary>
    public TreeDate SetLeftTopTreeDate(string title, string columnName, string tableName, string where = null, string groupBy = null)
    {
      treeLeftTop = CreateTree(new TreeDate(), title, columnName, tableName, where, groupBy, "calendar.png", null, OpenGrid);
      treeLeftTop.Name = Name + ".LeftTopTreeDate";

      return treeLeftTop as TreeDate;
    }


    public TreeDate SetLeftBottomTreeDate(string title, string columnName, string tableName, string where = null, string groupBy = null)
    {
      treeLeftBottom = CreateTree(new TreeDate(), title, columnName, tableName, where, groupBy, "calendar.png", null, OpenGrid);
      treeLeftBottom.Name = Name + ".LeftBottomTreeDate";

      return treeLeftBottom as TreeDate;
    }


    public TreeDate SetRightTopTreeDate(string title, string columnName, string tableName, string where = null, string groupBy = null)
    {
      treeRightTop = CreateTree(new TreeDate(), title, columnName, tableName, where, groupBy, "calendar.png", null, OpenGrid);
      treeRightTop.Name = Name + ".RightTopTreeDate";

      return treeRightTop as TreeDate;
    }


    public TreeDate SetRightBottomTreeDate(string title, string columnName, string tableName, string where = null, string groupBy = null)
    {
      treeRightBottom = CreateTree(new TreeDate(), title, columnName, tableName, where, groupBy, "calendar.png", null, OpenGrid);
      treeRightBottom.Name = Name + ".RightBottomTreeDate";

      return treeRightBottom as TreeDate;
    }



    /// <summary>
    /// Returns the slot's tree, which is null when nothing has been set there.
    /// </summary>
    public Tree TreeLeftTop
    {
      get { return treeLeftTop; }
    }


    public Tree TreeLeftBottom
    {
      get { return treeLeftBottom; }
    }


    public Tree TreeRightTop
    {
      get { return treeRightTop; }
    }


    public Tree TreeRightBottom
    {
      get { return treeRightBottom; }
    }



    /// <summary>
    /// Each IsTree* property is a plain null check on its slot.
    /// </summary>
    public bool IsTreeLeftTop
    {
      get { return treeLeftTop != null; }
    }


    public bool IsTreeLeftBottom
    {
      get { return treeLeftBottom != null; }
    }


    public bool IsTreeRightTop
    {
      get { return treeRightTop != null; }
    }


    public bool IsTreeRightBottom
    {
      get { return treeRightBottom != null; }
    }



    /// <summary>
    /// When OpenTrees finishes, it overwrites any value set here with false.
    /// </summary>
    public bool LockedOpen
    {
      get { return lockedOpen; }
      set { lockedOpen = value; }
    }


  }
}

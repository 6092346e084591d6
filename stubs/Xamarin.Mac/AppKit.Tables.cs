// Stand-in for AppKit's table and outline views: on ReloadData and ExpandItem they ask their data source and delegate for the rows and cell views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    /// <summary>
    /// On ReloadData these views ask for every row's cells at once, not on demand, and they draw,
    /// lay out and scroll nothing. Selection comes only from SelectRows.
    /// </summary>
    [Flags]
    public enum NSTableColumnResizing : ulong { None = 0, AutoresizingMask = 1, UserResizingMask = 2 }
    public enum NSTableViewColumnAutoresizingStyle : ulong { None = 0, Uniform = 1 }

    public class NSIndexSet : NSObject, IEnumerable<nuint>
    {
        readonly List<nuint> indexes;

        internal NSIndexSet(IEnumerable<nuint> indexes)
        {
            this.indexes = indexes.Distinct().OrderBy(i => i).ToList();
        }

        public nuint Count => (nuint)indexes.Count;

        public IEnumerator<nuint> GetEnumerator() => indexes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NSTableColumn : NSObject
    {
        public string Title { get; set; } = "";
        public nfloat Width { get; set; } = 100;
        public nfloat MinWidth { get; set; } = 10;
        public nfloat MaxWidth { get; set; } = 1000;
        public NSTableColumnResizing ResizingMask { get; set; }

        // Cell views written under the column in the storyboard, by identifier.
        internal Dictionary<string, Type> Prototypes { get; } = new Dictionary<string, Type>();
    }

    public class NSTableCellView : NSView
    {
        public NSTextField TextField { get; set; }
        public NSImageView ImageView { get; set; }
    }

    public class NSTableViewDataSource : NSObject
    {
        public virtual nint GetRowCount(NSTableView tableView) => 0;
    }

    public class NSTableViewDelegate : NSObject
    {
        public virtual bool ShouldSelectRow(NSTableView tableView, nint row) => true;

        public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
    }

    public class NSOutlineViewDataSource : NSObject
    {
        public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item) => 0;

        public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item) => null;

        public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item) => false;

        public virtual NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
    }

    public class NSOutlineViewDelegate : NSObject
    {
        public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
    }

    // One shown row: its depth (outline views) and the cell view of each column.
    internal class TableRow
    {
        public int Level;
        public NSView[] Cells;
    }

    public class NSTableView : NSControl
    {
        readonly List<NSTableColumn> columns = new List<NSTableColumn>();
        readonly List<nuint> selected = new List<nuint>();
        internal readonly List<TableRow> Rows = new List<TableRow>();

        public NSTableView()
        {
        }

        public NSTableView(CGRect frame) : base(frame)
        {
        }

        public NSTableViewDataSource DataSource { get; set; }
        public NSTableViewDelegate Delegate { get; set; }
        public NSScrollView EnclosingScrollView { get; internal set; }
        public NSTableViewColumnAutoresizingStyle ColumnAutoresizingStyle { get; set; }
        public bool AllowsColumnResizing { get; set; }
        public CGSize IntercellSpacing { get; set; } = new CGSize(3, 2);
        public NSIndexSet SelectedRows => new NSIndexSet(selected);

        public NSTableColumn[] TableColumns() => columns.ToArray();

        public void AddColumn(NSTableColumn column) => columns.Add(column);

        public void Tile()
        {
        }

        public void ScrollRowToVisible(nint row)
        {
        }

        // A fresh copy of the storyboard's cell view with this identifier, as AppKit hands out.
        public NSView MakeView(string identifier, NSObject owner)
        {
            foreach (var column in columns)
            {
                if (column.Prototypes.TryGetValue(identifier, out var type))
                {
                    var view = (NSView)Activator.CreateInstance(type);
                    view.Identifier = identifier;
                    return view;
                }
            }
            return null;
        }

        public virtual void ReloadData()
        {
            Rows.Clear();
            // A cell is made for every row and column right away, whereas AppKit asks the delegate
            // only for visible rows.
            var count = DataSource?.GetRowCount(this) ?? 0;
            for (nint row = 0; row < count; row++)
                Rows.Add(new TableRow { Cells = columns.Select(c => Delegate?.GetViewForItem(this, c, row)).ToArray() });
            selected.RemoveAll(r => (int)r >= Rows.Count);
        }

        // The user's selection (console "row"): rows the delegate lets be selected.
        internal void SelectRows(IEnumerable<nuint> rows)
        {
            selected.Clear();
            foreach (var row in rows)
            {
                if ((int)row < Rows.Count && (Delegate?.ShouldSelectRow(this, (nint)row) ?? true))
                    selected.Add(row);
            }
        }
    }

    public class NSOutlineView : NSTableView
    {
        readonly HashSet<NSObject> expanded = new HashSet<NSObject>();

        public new NSOutlineViewDataSource DataSource { get; set; }
        public new NSOutlineViewDelegate Delegate { get; set; }

        public override void ReloadData()
        {
            Rows.Clear();
            AddChildren(null, 0);
        }

        /// <summary>
        /// Every expand rebuilds all rows, asking the data source and delegate again for each shown
        /// item, whereas AppKit only inserts the new children.
        /// </summary>
        public void ExpandItem(NSObject item, bool expandChildren = false)
        {
            if (DataSource == null || !DataSource.ItemExpandable(this, item))
                return;
            expanded.Add(item);
            if (expandChildren)
            {
                var count = DataSource.GetChildrenCount(this, item);
                for (nint i = 0; i < count; i++)
                    ExpandItem(DataSource.GetChild(this, i, item), true);
            }
            ReloadData();
        }

        // The rows shown: each child of an expanded item (the top level always), depth first.
        void AddChildren(NSObject parent, int level)
        {
            if (DataSource == null)
                return;
            var count = DataSource.GetChildrenCount(this, parent);
            for (nint i = 0; i < count; i++)
            {
                var item = DataSource.GetChild(this, i, parent);
                Rows.Add(new TableRow
                {
                    Level = level,
                    Cells = TableColumns().Select(c => Delegate?.GetView(this, c, item)).ToArray()
                });
                if (item != null && expanded.Contains(item))
                    AddChildren(item, level + 1);
            }
        }
    }
}

/*
 * Lays out a resizable header and supplies the table and outline views behind three tabs. The
 * header splits its bounds into a title area and a menu strip, and sizes fonts and buttons to the
 * current width. Tabs 1 and 4 list plain rows from public lists that their delegates read by row
 * index. Tab 2 shows a Node tree with tri-state checkboxes stored on each node as 1 off, 2 on and
 * 3 mixed. A click pushes the new state down to descendants and up to ancestors, then reloads the
 * outline. Log appends lines to text files on the desktop and reports failure through its return
 * value rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        private sealed partial class ResizableHeaderView : NSView
        {
            /// <summary>
            /// Recomputes every child frame from the current bounds. The menu strip takes the lower
            /// 35% of the height and the top view takes the rest: for a height of 100, menuHeight
            /// is 35 and topView spans y+35 with height 65.
            /// </summary>
            private void UpdateFrames()
            {
                var bounds = Bounds;
                var menuHeight = bounds.Height * 0.35f;
                topView.Frame = new CGRect(bounds.X, bounds.Y + menuHeight, bounds.Width, bounds.Height - menuHeight);
                menuView.Frame = new CGRect(bounds.X, bounds.Y, bounds.Width, menuHeight);

                // The icon is a square 12 points shorter than the top view, set 6 points in from
                // the corner and clamped at 0. A top height of 65 gives a 53-point icon.
                var iconSize = topView.Bounds.Height - 12;
                if (iconSize < 0)
                {
                    iconSize = 0;
                }

                iconView.Frame = new CGRect(12, 6, iconSize, iconSize);

                // Text starts after a 12-point margin, the icon and a 10-point gap, and keeps a
                // 12-point right margin. With a 53-point icon and a width of 734, textX is 75 and
                // textWidth is 647.
                var textX = 12 + 10 + iconSize;
                var textWidth = topView.Bounds.Width - textX - 12;
                if (textWidth < 0)
                {
                    textWidth = 0;
                }

                // Font scale follows the width relative to 734, clamped to 0.8–1.15. A width of
                // 500 gives 0.68, which is raised to 0.8, so the title is 16 points and the
                // subtitle 9.6.
                var scale = topView.Bounds.Width / 734;
                if (scale < .8f)
                {
                    scale = .8f;
                }

                if (scale > 1.15f)
                {
                    scale = 1.15f;
                }

                titleLabel.Font = NSFont.BoldSystemFontOfSize(20 * scale);
                subtitleLabel.Font = NSFont.BoldSystemFontOfSize(12 * scale);

                // The title sits 30 points below the top of topView with height 25; the subtitle
                // has a fixed y of 15.
                titleLabel.Frame = new CGRect(textX, topView.Bounds.Height - 30, textWidth, 25);
                subtitleLabel.Frame = new CGRect(textX, 15, textWidth, 18);

                // buttonY is not used as a position. It is the menu height minus 6, clamped at 0,
                // and is added with 4 to each button's text width as padding.
                var buttonY = menuView.Bounds.Height - 6;
                if (buttonY < 0)
                {
                    buttonY = 0;
                }

                // The right-aligned count is MENURIGHTALIGNEDCOUNT raised to at least 1 and capped
                // at the number of buttons; the rest align left. With 5 buttons and a constant of
                // 0, one button goes right and four go left. With no buttons, both loops are
                // skipped.
                var rightButtonCount = Math.Min(Math.Max(ConstantsDll.MENURIGHTALIGNEDCOUNT, 1), menuButtons.Length);
                var leftButtonCount = menuButtons.Length - rightButtonCount;
                nfloat buttonX = 10;
                // Left buttons run from x=10 in array order, with an 18-point gap after each.
                for (int i = 0; i < leftButtonCount; i++)
                {
                    var buttonWidth = buttonY + 4 + TextWidthAt(i);
                    menuButtons[i].Frame = new CGRect(buttonX, 0, buttonWidth, menuView.Bounds.Height);
                    buttonX += buttonWidth + 18;
                }

                // Right buttons are placed from the last one backwards, so the last button sits
                // closest to the right edge, with 12-point gaps. For a width of 700, buttonY of 17
                // and a text width of 65, the button is 86 wide and starts at 690-86=604.
                var rightX = menuView.Bounds.Width - 10;
                for (var i = menuButtons.Length - 1; i >= leftButtonCount; i--)
                {
                    var buttonWidth = buttonY + 4 + TextWidthAt(i);
                    menuButtons[i].Frame = new CGRect(rightX - buttonWidth, 0, buttonWidth, menuView.Bounds.Height);
                    rightX -= buttonWidth + 12;
                }
            }

            /// <summary>
            /// Returns the measured text width for a button, or 65 when the index falls outside
            /// textWidths. This means textWidths may be shorter than menuButtons.
            /// </summary>
            private nfloat TextWidthAt(int index)
            {
                if (index < 0 || index >= textWidths.Length)
                {
                    return 65;
                }

                return textWidths[index];
            }
        }
    }

    //For Tab 1
    public class Tab1Table
    {
        public Tab1Table() { }
        public Tab1Table(string title)
        {
            Title = title;
        }

        /// <summary>
        /// Starts as an empty string, so a row built with the parameterless constructor shows blank
        /// text.
        /// </summary>
        public string Title { get; set; } = "";
    }

    //For Tab 1
    public class Tab1TableDataSource : NSTableViewDataSource
    {
        /// <summary>
        /// The delegate reads rows from this same list by index, so the table's data source and the
        /// delegate's DataSource must be the same instance.
        /// </summary>
        public List<Tab1Table> Tab1TableList = new List<Tab1Table>();

        public Tab1TableDataSource()
        {
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab1TableList.Count;
        }
    }

    //For Tab 1
    public class Tab1TableDelegate : NSTableViewDelegate
    {
        /// <summary>
        /// Identifier used to reuse cells. MakeView returns a recycled view with this identifier or
        /// null, and the cast requires any view registered under it to be an NSTextField.
        /// </summary>
        private const string CellIdentifier = "ProdCell";
        private Tab1TableDataSource DataSource;

        public Tab1TableDelegate()
        {
        }

        /// <summary>
        /// GetViewForItem indexes this data source's list by row, so pass the instance that also
        /// serves as the table's data source.
        /// </summary>
        public Tab1TableDelegate(Tab1TableDataSource datasource)
        {
            DataSource = datasource;
        }

        public override bool ShouldSelectRow(NSTableView tableView, nint row)
        {
            return true;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // Reuses a cell when one is available; a new one is configured once as a borderless,
            // read-only label that truncates at the tail.
            var cell = (NSTextField)tableView.MakeView(CellIdentifier, this);
            if (cell is null)
            {
                cell = new NSTextField();
                cell.Identifier = CellIdentifier;
                cell.BackgroundColor = NSColor.Clear;
                cell.Bordered = false;
                cell.Selectable = false;
                cell.Editable = false;
                cell.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
            }

            // Only a column titled exactly "Files/ Folders" gets its text and tooltip set; other
            // columns receive the cell without setting them.
            if (tableColumn.Title == "Files/ Folders")
            {
                cell.StringValue = DataSource.Tab1TableList[(int)row].Title;
                cell.ToolTip = DataSource.Tab1TableList[(int)row].Title;
            }

            return cell;
        }
    }

    //For Tab 2
    public class Tab2TableDataSource : NSOutlineViewDataSource
    {
        /// <summary>
        /// Root node shown as the single top-level item of the outline.
        /// </summary>
        protected Node tdsNode;

        public Tab2TableDataSource()
        {
        }

        public Tab2TableDataSource(Node tmpNode)
        {
            tdsNode = tmpNode;
        }

        /// <summary>
        /// A null item means the top level, which always has one child, the root. A Node reports
        /// its NodeList count and any other item reports 0; an exception is logged and also yields
        /// 0.
        /// </summary>
        public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            try
            {
                if (item is null)
                {
                    // item is null, we are at top level of the treeview, thefore
                    // we just have one root node/ parent at top
                    return 1;
                }
                if (item is Node)
                {
                    return (((Node)item).NodeList).Count;
                }
                return 0;
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TDS.GetChildrenCount");
                return 0;
            }
        }

        /// <summary>
        /// A null item asks about the root, so the answer is tdsNode.HasChildren. Non-Node items
        /// and exceptions give false.
        /// </summary>
        public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            try
            {
                if (item is not null)
                {
                    if (item is Node)
                    {
                        return (((Node)item).HasChildren);
                    }

                    return false;
                }
                else // item could be null
                {
                    return tdsNode.HasChildren;
                }
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TDS.ItemExpandable");
                return false;
            }
        }

        /// <summary>
        /// Shows a node's Name. Non-Node items get an empty NSString, and on an exception the
        /// root's name is returned.
        /// </summary>
        public override NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            try
            {
                if (item is null)
                    return (NSString)tdsNode.Name;
                else
                {
                    if (item is Node)
                    {
                        return (NSString)(((Node)item).Name);
                    }

                    return (new NSString());
                }
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TDS.GetObjectValue");
                return (NSString)(tdsNode.Name);
            }
        }

        /// <summary>
        /// For the top level, the root is returned whatever the index, matching the count of 1.
        /// Otherwise the item is cast to Node and indexed into NodeList; a bad cast or index is
        /// logged and the root is returned.
        /// </summary>
        public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            try
            {
                if (item is null)
                    return tdsNode;
                else
                {
                    return ((Node)item).NodeList[(int)childIndex];
                }
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TDS.GetChild");
                return tdsNode;
            }
        }
    }

    public class Tab2TableDelegate : NSOutlineViewDelegate
    {
        public Tab2TableDelegate()
        {
        }

        // Basic constructor, not used in this class
        public Tab2TableDelegate(Tab2TableDataSource datasource)
        {
        }

        /// <summary>
        /// Walks up through Parent until it reaches null. Each ancestor takes the given state if
        /// every child in leaf already has it, and 3 otherwise. Checking one of two unchecked
        /// siblings gives the parent children {2,1}, so the parent becomes 3. The grandparent then
        /// compares that 3 with 2 and also becomes 3.
        /// </summary>
        public void ShowAllParent(Node node, int state)
        {
            try
            {
                if (node is null)
                    return;
                if (node is not null)
                {
                    if (CheckChildCheckBoxState(node, state) == 0)
                        node.State = state;
                    else
                        node.State = 3; // set to mixed state

                    ShowAllParent(node.Parent, state); // reentrant call
                }
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TD.ShowAllParent");
            }
        }

        /// <summary>
        /// Returns 0 when the node has no children or every child in leaf equals state, and 1 at
        /// the first mismatch. An exception returns 0, which ShowAllParent treats as "all children
        /// match".
        /// </summary>
        public int CheckChildCheckBoxState(Node node, int state)
        {
            try
            {
                var test = state;
                var return_state = 0;
                if (node.HasChildren)
                {
                    foreach (Node tmpnode in node.leaf)
                    {
                        if (test != tmpnode.State)
                        {
                            return_state = 1;
                            break;
                        }
                    }
                }

                return (return_state);
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TD.CheckChildCheckBoxState");
                return 0;
            }
        }

        /// <summary>
        /// Sets state on every descendant through leaf, depth first. The node itself is left alone,
        /// so the caller sets it beforehand.
        /// </summary>
        public void ShowAllNodes(Node node, int state)
        {
            try
            {
                if (node.HasChildren)
                {
                    foreach (Node tmpnode in node.leaf)
                    {
                        tmpnode.State = state;
                        ShowAllNodes(tmpnode, state);
                    }
                }
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TD.ShowAllNodes");
            }
        }

        /// <summary>
        /// Builds a new cell for every call with no reuse. The checkbox sits at x=5, the icon at 22
        /// and the label at 42 with width 800, all 16 points high. An item that is not a Node fails
        /// the cast and falls through to the outer catch.
        /// </summary>
        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            Node NodeObj;

            try
            {
                NodeObj = (Node)item;
                var view = new NSTableCellView();
                view.TextField = new NSTextField(new CGRect(42, 0, 800, 16));
                view.AddSubview(view.TextField);
                view.TextField.BackgroundColor = NSColor.Clear;
                view.TextField.Bordered = false;
                view.TextField.Editable = false;
                view.TextField.Selectable = false;
                view.TextField.StringValue = NodeObj.Name; // show the name of the file/folder
                view.TextField.ToolTip = NodeObj.Name;

                var checkbox = new NSButton(new CGRect(5, 0, 16, 16));
                view.AddSubview(checkbox);
                checkbox.SetButtonType(NSButtonType.Switch);
                checkbox.AllowsMixedState = true;
                checkbox.State = GetNodeObjState(NodeObj);

                // State of the checkbox changes 
                try
                {
                    // The toggle reads the node's stored State, not the button's: 1 becomes 2, 2
                    // becomes 1, and anything else becomes 1. The reload that follows brings the
                    // checkbox back in line with the node.
                    checkbox.Activated += delegate (object sender, EventArgs e)
                     {
                         var tmpcheckbox = (NSButton)sender;
                         if (NodeObj.State == 1) NodeObj.State = 2;
                         else if (NodeObj.State == 2) NodeObj.State = 1;
                         else NodeObj.State = 1; // mixed state make unchecked again
                         // The new state is pushed to all descendants and its parents updated, then
                         // the whole outline is reloaded so every row rereads its node's state.
                         ShowAllNodes(NodeObj, NodeObj.State);
                         ShowAllParent(NodeObj.Parent, NodeObj.State);
                         outlineView.ReloadData();
                     };
                }
                catch (Exception e)
                {
                    var message = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + message + " in T2TD.GetView1");
                }

                view.ImageView = new NSImageView(new CGRect(22, 0, 16, 16));
                view.AddSubview(view.ImageView);
                // Folder image by default. Only the "MBOX Files" column sets an image, using the
                // file image when itemFlag is 2; in other columns the image view stays empty.
                var imgpath = "Folder.png";

                // Display file column
                if (tableColumn.Title == "MBOX Files")
                {
                    if (NodeObj.itemFlag == 2)
                        imgpath = "File.png";
                    view.ImageView.Image = NSImage.ImageNamed(imgpath);
                    view.TextField.StringValue = NodeObj.Name; // show the name of the file/folder
                }

                return view;
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TD.GetView2");
                // On failure an empty NSOutlineView is returned as the cell view, so the row still
                // gets a view.
                return new NSOutlineView();
            }
        }

        /// <summary>
        /// Maps a button state to the node codes (On 2, Off 1, Mixed 3) and is the inverse of
        /// GetNodeObjState. Any other value or an exception gives 1.
        /// </summary>
        private int GetCheckboxState(NSButton checkbox)
        {
            try
            {
                var state = checkbox.State;
                switch (state)
                {
                    case NSCellStateValue.On:
                        return 2;
                    case NSCellStateValue.Off:
                        return 1;
                    case NSCellStateValue.Mixed:
                        return 3;
                }

                return 1;
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TD.GetCheckboxState");
                return 1;
            }
        }

        /// <summary>
        /// Maps node codes to checkbox states: 2 On, 1 Off, 3 Mixed. Any other code shows as Off.
        /// </summary>
        private NSCellStateValue GetNodeObjState(Node NodeObj)
        {
            try
            {
                switch (NodeObj.State)
                {
                    case 2:
                        return NSCellStateValue.On;
                    case 1:
                        return NSCellStateValue.Off;
                    case 3:
                        return NSCellStateValue.Mixed;

                }

                return NSCellStateValue.Off;
            }
            catch (Exception e)
            {
                var message = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + message + " in T2TD.GetNodeObjState");
                return NSCellStateValue.Off;
            }
        }

        /// <summary>
        /// Appends one line to DirInfo.txt on the desktop. FileMode.Append creates the file when it
        /// is missing. Any exception, such as no write access, returns false.
        /// </summary>
        public bool WriteLog(string strMessage)
        {
            try
            {
                // desktop folder
                string strModuleFileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                FileStream objFilestream = new FileStream(strModuleFileName +
                    "/DirInfo.txt", FileMode.Append, FileAccess.Write);

                StreamWriter objStreamWriter = new StreamWriter((Stream)objFilestream);

                // Append to the log file
                objStreamWriter.WriteLine(strMessage);
                objStreamWriter.Close();
                objFilestream.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


    }

    public class Tab4Table
    {
        public Tab4Table() { }
        /// <summary>
        /// Copies the four column strings in order; the parameters shadow the properties, hence the
        /// this-qualified assignments.
        /// </summary>
        public Tab4Table(string FirstColumn, string SecondColumn, string ThirdColumn, string ForthColumn)
        {
            this.FirstColumn = FirstColumn;
            this.SecondColumn = SecondColumn;
            this.ThirdColumn = ThirdColumn;
            this.ForthColumn = ForthColumn;
        }

        public string FirstColumn { get; set; } = "";

        public string SecondColumn { get; set; } = "";

        public string ThirdColumn { get; set; } = "";

        public string ForthColumn { get; set; } = "";
    }

    //For Tab 4
    public class Tab4TableDataSource : NSTableViewDataSource
    {
        /// <summary>
        /// Shared with Tab4TableDelegate, which indexes it by row; the row count is its Count.
        /// </summary>
        public List<Tab4Table> Tab4TableList = new List<Tab4Table>();

        public Tab4TableDataSource()
        {
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab4TableList.Count;
        }
    }

    //For Tab 4
    public class Tab4TableDelegate : NSTableViewDelegate
    {
        private const string CellIdentifier = "ProdCell";
        private Tab4TableDataSource DataSource;

        public Tab4TableDelegate()
        {
        }

        public Tab4TableDelegate(Tab4TableDataSource datasource)
        {
            DataSource = datasource;
        }

        public override bool ShouldSelectRow(NSTableView tableView, nint row)
        {
            return true;
        }

        /// <summary>
        /// Same reuse pattern as tab 1. The column title selects which of the four strings to show,
        /// only "Files" also gets a tooltip, and titles not listed set nothing.
        /// </summary>
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            var cell = (NSTextField)tableView.MakeView(CellIdentifier, this);

            if (cell is null)
            {
                cell = new NSTextField();
                cell.Identifier = CellIdentifier;
                cell.BackgroundColor = NSColor.Clear;
                cell.Bordered = false;
                cell.Selectable = false;
                cell.Editable = false;
                cell.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
            }

            switch (tableColumn.Title)
            {
                case "Files":
                    cell.StringValue = DataSource.Tab4TableList[(int)row].FirstColumn;
                    cell.ToolTip = DataSource.Tab4TableList[(int)row].FirstColumn;
                    break;

                case "Total Count":
                    cell.StringValue = DataSource.Tab4TableList[(int)row].SecondColumn;
                    break;

                case "Converted Count":
                    cell.StringValue = DataSource.Tab4TableList[(int)row].ThirdColumn;
                    break;

                case "Status":
                    cell.StringValue = DataSource.Tab4TableList[(int)row].ForthColumn;
                    break;
            }

            return cell;
        }
    }

    #region Logs
    //Log
    public class Log
    {

        /// <summary>
        /// All members are static, so instances are not needed to log.
        /// </summary>
        public Log()
        {

        }

        /// <summary>
        /// Method to write to log file
        /// </summary>
        public static bool WriteLog(string strMessage)
        {
            // Target is Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR/SavingLog.txt. Append mode creates
            // the file but not its folders, so a missing folder throws and the method returns
            // false.
            try
            {
                // desktop folder
                string strModuleFileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                strModuleFileName = strModuleFileName + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/SavingLog.txt";

                FileStream objFilestream = new FileStream(strModuleFileName,
                    FileMode.Append, FileAccess.Write);

                StreamWriter objStreamWriter = new StreamWriter((Stream)objFilestream);

                // Append to the log file
                objStreamWriter.WriteLine(strMessage);
                objStreamWriter.Close();
                objFilestream.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Method to write to log file
        /// </summary>
        public static bool WriteFailLog(string strMessage)
        {
            // Same path pattern as WriteLog, but the file is FailedLog.txt. Errors are swallowed
            // into a false result.
            try
            {
                // desktop folder
                string strModuleFileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                strModuleFileName = strModuleFileName + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/FailedLog.txt";

                FileStream objFilestream = new FileStream(strModuleFileName,
                    FileMode.Append, FileAccess.Write);

                StreamWriter objStreamWriter = new StreamWriter((Stream)objFilestream);

                // Append to the log file
                objStreamWriter.WriteLine(strMessage);
                objStreamWriter.Close();
                objFilestream.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Method to write to log file
        /// </summary>
        public static bool WriteErrorLog(string strMessage)
        {
            // The file name is PRODUCTNAMEDIR followed by ErrorLog.txt, inside the same folder.
            // Each line is prefixed with the local time in the current culture's format. Every
            // catch block in this document reports here, and a failure here returns false instead
            // of throwing back into that catch.
            try
            {
                // desktop folder
                string strModuleFileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                strModuleFileName = strModuleFileName + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "ErrorLog.txt";

                FileStream objFilestream = new FileStream(strModuleFileName,
                    FileMode.Append, FileAccess.Write);

                StreamWriter objStreamWriter = new StreamWriter((Stream)objFilestream);

                // Append to the log file
                objStreamWriter.WriteLine(DateTime.Now.ToString() + " " + strMessage);
                objStreamWriter.Close();
                objFilestream.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
    #endregion
}

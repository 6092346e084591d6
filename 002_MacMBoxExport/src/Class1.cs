using System;
using System.Collections.Generic;
using Syncfusion.XlsIO;
using Xamarin.Mac;
using Foundation;
using AppKit;
using Aspose.Email;
using Aspose.Email.Mapi;

namespace MacMBoxExport
{
    public class Constants
    {

        public static Class1 class1Obj;
        public Constants()
        {
        }
        public static string MSAPP_MISSING_TITLE = "Activation failed";
        public static string MSAPP_MISSING_MSG = "A required component of the product is missing, so the product cannot be activated. Please uninstall and reinstall the product, then try again.";
        // The folder header of a mailbox and the markers stripped from its value: the same things
        // the window's own scan reads.
        public static string Seven = ConstantsDll.EightSix;
        public static string Road = ConstantsDll.EightSeven;
        public static string Car = ConstantsDll.EightEight;
        public static string ColonTag = ConstantsDll.EightNine;
        public static string ColonPathTag = ConstantsDll.NineZero;
        public static string Deblantemosee = ",";
        public static string Animals = "\t";
        // Folder name for a message that has no folder header.
        public static string Four = "Inbox";
        public static string Truncated = "PST: ";
        public static string M00064 = " while naming the PST file.";
        public static string M00065 = " while creating the PST file.";
        public static string M00068 = " while creating the PST folders.";
        public static string M00069 = " while creating the split PST file.";
        public static string M00070 = " while creating the split PST folders.";
    }
    public class ContactsClass
    {
        #region Constructors
        public ContactsClass()
        {
        }
        #endregion
        public string SNo { get; set; }
        public string FullName { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
        public string JobTitle { get; set; }
        public string WebPageAddress { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessPhoneNo { get; set; }
        public string HomePhoneNo { get; set; }
        public string BusinessFaxNo { get; set; }
        public string MobilePhoneNo { get; set; }
        public string HomeAddress { get; set; }
    }
    public  class Tab2Table:Foundation.NSObject
    {
        public List<Tab2Table> Tab2TableList = new List<Tab2Table>();
        public string Files { get; set; } = "";
        public bool State { get; set; } = true;

        public Tab2Table() { }

        /// <summary>
        /// Item's parent. This can be null, if the item is a root.
        /// </summary>
        public Tab2Table Parent { get; }
        /// <summary>
        /// A node counts as a group only while it has children. An empty child list makes it a
        /// leaf.
        /// </summary>
        public bool IsItemGroup { get { return Tab2TableList.Count > 0; } }

        /// <summary>
        /// Creates new item with a parent specified.
        /// </summary>
        /// <param name="parent"></param>

        public Tab2Table(Tab2Table parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Creates new item with a title specified.
        /// </summary>
        /// <param name="title"></param>
        public Tab2Table(string title)
        {
            Files = title;
        }



        /// <summary>
        /// Turns on/off all the items in its subtree.
        /// </summary>
        public void SetStateToChildren(bool state)
        {
            // The flag is set top-down over the whole subtree. Parent states are never updated
            // from their children.
            this.State = state;

            if (IsItemGroup)
            {
                foreach (var item1 in Tab2TableList)
                {
                    item1.SetStateToChildren(state);
                }
            }
        }
    }
    public class Node : Foundation.NSObject
    {
        // Kinds of node, stored in itemFlag: a folder on disk, a mailbox file, a folder inside
        // one, and a mailbox's own folder path.
        public enum NodeType { rootNode = 1, ChildNode = 2, P_Node = 3, dirNode = 4 }
        // The state a new node starts in: ticked (1 is unticked, 2 ticked, 3 mixed).
        public enum MyImages { P_CHECK_DISABLED = 2 }
        public string Name { get; set; }
        public string FullName { get; set; }
        public int itemFlag { get; set; }
        public long Fid { get; set; }
        public long Pid { get; set; }
        public int State { get; set; }
        public bool FileIndex { get; set; }
        public string RootName { get; set; }
        public string SubDir { get; set; }
        public int GFlag { get; set; }
        public string StrFlag { get; set; }

        public IList<Node> leaf = new List<Node>();
        public Node Parent;
        public Node()
        {

        }

        public IList<Node> NodeList
        {
            get
            {
                return leaf;
            }
            set
            {
                leaf = value;
            }
        }

        public bool HasChildren
        {
            get { return leaf.Count > 0; }
        }

        public Node(string fldname, string FullAddr, string root, long fldid, long fldpid, int flag, bool index, string subDir, int GTakeFlag, string strFlag)
        {
            Name = fldname;
            Fid = fldid;
            Pid = fldpid;
            FullName = FullAddr;
            itemFlag = flag;
            FileIndex = index;
            RootName = root;
            SubDir = subDir;
            GFlag = GTakeFlag;
            StrFlag = strFlag;
        }
        public override string ToString()
        {
            // Throws if Name was never set, as with the parameterless constructor.
            return Name.ToString();
        }

    }

    public class MyWindowDelegate : NSWindowDelegate
    {
        readonly Func<bool> _shouldClose;
        readonly Action _didResize;

        public MyWindowDelegate(Func<bool> shouldClose = null, Action didResize = null)
        {
            _shouldClose = shouldClose;
            _didResize = didResize;
        }

        // Runs the resize callback, if any, ignoring any error it raises.
        public override void DidResize(NSNotification notification)
        {
            try
            {
                // Any exception from the resize callback is discarded, so a faulty handler cannot
                // break resizing.
                if (_didResize != null)
                    _didResize();
            }
            catch
            {
            }
        }

        // Asks the close callback, if any; without one the window closes normally.
        public override bool WindowShouldClose(Foundation.NSObject sender)
        {
            if (_shouldClose != null)
            {
                try { return _shouldClose(); }
                catch (Exception) { return true; } // never block the X button on a handler error
            }
            return true;
        }

        public override void WillClose(Foundation.NSNotification notification)
        {
        }
    }
}

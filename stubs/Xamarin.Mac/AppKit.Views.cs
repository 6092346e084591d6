// Stand-in for AppKit's views and controls: they hold the values the program sets; clicks fire actions, events and segues.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
    public class CALayer : NSObject
    {
        public CoreGraphics.CGColor BackgroundColor { get; set; }
    }
}

namespace AppKit
{
    public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }
    public enum NSButtonType : ulong { MomentaryLightButton = 0, PushOnPushOff = 1, Toggle = 2, Switch = 3, Radio = 4, MomentaryChange = 5, OnOff = 6, MomentaryPushIn = 7 }
    public enum NSBezelStyle : ulong { Rounded = 1, RegularSquare = 2, Circular = 7 }
    public enum NSCellImagePosition : ulong { NoImage = 0, ImageOnly = 1, ImageLeft = 2 }
    public enum NSImageScale : ulong { ProportionallyDown = 0, AxesIndependently = 1, None = 2, ProportionallyUpOrDown = 3 }
    public enum NSImageAlignment : ulong { Center = 0, Top = 1, TopLeft = 2 }
    public enum NSLineBreakMode : ulong { ByWordWrapping = 0, TruncatingTail = 4 }
    public enum NSTextAlignment : ulong { Left = 0, Right = 1, Center = 2 }
    public enum NSBorderType : ulong { NoBorder = 0, LineBorder = 1, BezelBorder = 2 }
    public enum NSRectEdge : ulong { MinXEdge = 0, MinYEdge = 1, MaxXEdge = 2, MaxYEdge = 3 }

    [Flags]
    public enum NSViewResizingMask : ulong
    {
        NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32
    }

    public static class NSStringAttributeKey
    {
        public static readonly NSString ForegroundColor = new NSString("NSColor");
        public static readonly NSString Font = new NSString("NSFont");
    }

    public class NSAppearance : NSObject
    {
        public string Name { get; set; } = "NSAppearanceNameAqua";
    }

    public class NSView : NSObject
    {
        readonly List<NSView> subviews = new List<NSView>();
        CGRect frame;
        bool wantsLayer;

        public NSView()
        {
        }

        public NSView(CGRect frame)
        {
            this.frame = frame;
        }

        protected NSView(IntPtr handle) : base(handle)
        {
        }

        public static readonly NSString FrameChangedNotification = new NSString("NSViewFrameDidChangeNotification");

        public CGRect Frame
        {
            get => frame;
            set
            {
                frame = new CGRect(value.Location, frame.Size);
                SetFrameSize(value.Size);
            }
        }

        /// <summary>
        /// Bounds here always starts at zero with the frame's size and cannot be set, while AppKit
        /// lets a view's bounds origin and size differ from its frame.
        /// </summary>
        public CGRect Bounds => new CGRect(0, 0, frame.Width, frame.Height);
        public NSView Superview { get; private set; }
        public NSView[] Subviews => subviews.ToArray();
        public bool Hidden { get; set; }
        public string Identifier { get; set; }
        public string ToolTip { get; set; }
        public NSViewResizingMask AutoresizingMask { get; set; }
        public bool PostsFrameChangedNotifications { get; set; }
        public CALayer Layer { get; set; }
        public nint Tag { get; set; }

        // The window shows the view when the view sits in its content view tree.
        public NSWindow Window => Superview != null ? Superview.Window : OwnerWindow;

        internal NSWindow OwnerWindow { get; set; }

        public bool WantsLayer
        {
            get => wantsLayer;
            set
            {
                wantsLayer = value;
                if (value && Layer == null)
                    Layer = new CALayer();
            }
        }

        /// <summary>
        /// Always a new appearance named Aqua, whatever the system or the view's ancestors use;
        /// AppKit gives the appearance the view inherits, which may be dark.
        /// </summary>
        public NSAppearance GetEffectiveAppearance() => new NSAppearance();

        public virtual void SetFrameSize(CGSize newSize)
        {
            var old = frame.Size;
            frame = new CGRect(frame.Location, newSize);
            foreach (var view in subviews)
                view.Autoresize(newSize.Width - old.Width, newSize.Height - old.Height);
            if (PostsFrameChangedNotifications)
                NSNotificationCenter.DefaultCenter.PostNotificationName(FrameChangedNotification, this);
        }

        /// <summary>
        /// Does nothing here; AppKit's base Layout applies the view's Auto Layout constraints,
        /// which this stub does not keep.
        /// </summary>
        public virtual void Layout()
        {
        }

        // As AppKit's autoresizesSubviews: the superview's change of size is shared among this view's flexible margins and size.
        void Autoresize(double dw, double dh)
        {
            var m = AutoresizingMask;
            var (dx, w) = Share(m.HasFlag(NSViewResizingMask.MinXMargin), m.HasFlag(NSViewResizingMask.WidthSizable), m.HasFlag(NSViewResizingMask.MaxXMargin), dw);
            var (dy, h) = Share(m.HasFlag(NSViewResizingMask.MinYMargin), m.HasFlag(NSViewResizingMask.HeightSizable), m.HasFlag(NSViewResizingMask.MaxYMargin), dh);
            frame = new CGRect(frame.X + dx, frame.Y + dy, frame.Width, frame.Height);
            if (w != 0 || h != 0)
                SetFrameSize(new CGSize(frame.Width + w, frame.Height + h));
        }

        static (double move, double grow) Share(bool low, bool size, bool high, double delta)
        {
            var parts = (low ? 1 : 0) + (size ? 1 : 0) + (high ? 1 : 0);
            var each = parts == 0 ? 0 : delta / parts;
            return (low ? each : 0, size ? each : 0);
        }

        /// <summary>
        /// Calls Layout on every view of the tree, top down, on each call, where AppKit lays out
        /// only views marked as needing layout.
        /// </summary>
        public void LayoutSubtreeIfNeeded()
        {
            Layout();
            foreach (var view in Subviews)
                view.LayoutSubtreeIfNeeded();
        }

        public virtual void AddSubview(NSView view)
        {
            view.RemoveFromSuperview();
            subviews.Add(view);
            view.Superview = this;
        }

        public void AddSubview(NSView view, NSWindowOrderingMode place, NSView otherView)
        {
            view.RemoveFromSuperview();
            var index = subviews.IndexOf(otherView);
            subviews.Insert(index < 0 ? (place == NSWindowOrderingMode.Below ? 0 : subviews.Count) : (place == NSWindowOrderingMode.Below ? index : index + 1), view);
            view.Superview = this;
        }

        public void RemoveFromSuperview()
        {
            Superview?.subviews.Remove(this);
            Superview = null;
        }
    }

    public class NSCell : NSObject
    {
        string title = "";

        public NSLineBreakMode LineBreakMode { get; set; }
        internal NSControl Control { get; set; }

        public virtual string Title
        {
            get => Control != null ? Control.TitleText : title;
            set
            {
                if (Control != null)
                    Control.TitleText = value;
                else
                    title = value ?? "";
            }
        }
    }

    public class NSButtonCell : NSCell
    {
        public NSColor BackgroundColor { get; set; }

        /// <summary>
        /// The getter builds a plain string from Title and the setter keeps only the text, so fonts
        /// and colors set in an attributed title are lost; AppKit keeps the attributes.
        /// </summary>
        public NSMutableAttributedString AttributedTitle
        {
            get => new NSMutableAttributedString(Title);
            set => Title = value?.Value;
        }
    }

    public class NSTextFieldCell : NSCell
    {
    }

    public class NSPopUpButtonCell : NSButtonCell
    {
    }

    public class NSControl : NSView
    {
        public NSControl()
        {
        }

        public NSControl(CGRect frame) : base(frame)
        {
        }

        public event EventHandler Activated;

        public bool Enabled { get; set; } = true;
        public NSFont Font { get; set; }
        public NSTextAlignment Alignment { get; set; }

        public virtual string StringValue { get; set; } = "";

        public double DoubleValue
        {
            get => double.TryParse(StringValue, out var d) ? d : 0;
            set => StringValue = value.ToString();
        }

        // The text a click or a search by title matches.
        internal virtual string TitleText
        {
            get => StringValue;
            set => StringValue = value ?? "";
        }

        // Set from the storyboard: the action's selector and target, or a segue to perform.
        internal string ActionSelector { get; set; }
        internal object ActionTarget { get; set; }
        internal Action Segue { get; set; }

        public virtual void PerformClick(NSObject sender) => SendAction();

        // What a press does: the Activated event when one is attached (Xamarin routes the action
        // to it then), else the storyboard action, else the storyboard segue.
        internal void SendAction()
        {
            if (Activated != null)
                Activated(this, EventArgs.Empty);
            else if (ActionSelector != null)
                Xamarin.Mac.Storyboard.InvokeAction(ActionTarget, ActionSelector, this);
            else
                Segue?.Invoke();
        }
    }

    public class NSButton : NSControl
    {
        string title = "";

        public NSButton()
        {
            Cell = new NSButtonCell { Control = this };
        }

        public NSButton(CGRect frame) : this()
        {
            Frame = frame;
        }

        public NSButtonCell Cell { get; protected set; }
        internal NSButtonType ButtonType { get; private set; } = NSButtonType.MomentaryPushIn;
        public NSCellStateValue State { get; set; }
        public bool AllowsMixedState { get; set; }
        public bool Bordered { get; set; } = true;
        public bool Transparent { get; set; }
        public NSImage Image { get; set; }
        public NSCellImagePosition ImagePosition { get; set; }
        public NSImageScale ImageScaling { get; set; }
        public NSBezelStyle BezelStyle { get; set; }
        public string KeyEquivalent { get; set; }

        public virtual string Title
        {
            get => title;
            set => title = value ?? "";
        }

        internal override string TitleText
        {
            get => Title;
            set => Title = value;
        }

        public void SetButtonType(NSButtonType type) => ButtonType = type;

        internal bool IsCheckBox => ButtonType == NSButtonType.Switch || ButtonType == NSButtonType.Radio;

        // A press: a check box or radio button changes its state first, as AppKit does.
        public override void PerformClick(NSObject sender)
        {
            // Only Switch and Radio change State here: AllowsMixedState is ignored, so a check box
            // never reaches mixed, and Toggle or PushOnPushOff buttons keep their state, though
            // AppKit changes both. A radio press turns off every radio button in the superview
            // whatever its action, where AppKit groups only those sharing one action.
            if (ButtonType == NSButtonType.Switch)
                State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            else if (ButtonType == NSButtonType.Radio)
            {
                // Radio buttons sharing a superview form one group.
                foreach (var other in Superview?.Subviews.OfType<NSButton>() ?? Enumerable.Empty<NSButton>())
                    if (other.ButtonType == NSButtonType.Radio)
                        other.State = NSCellStateValue.Off;
                State = NSCellStateValue.On;
            }
            SendAction();
        }
    }

    public class NSTextField : NSControl
    {
        public NSTextField()
        {
            Cell = new NSTextFieldCell { Control = this };
        }

        public NSTextField(CGRect frame) : this()
        {
            Frame = frame;
        }

        public NSTextFieldCell Cell { get; }
        public bool Editable { get; set; } = true;
        public bool Selectable { get; set; } = true;
        public bool Bordered { get; set; } = true;
        public bool DrawsBackground { get; set; }
        public NSColor BackgroundColor { get; set; }
        public NSColor TextColor { get; set; }
    }

    public class NSSecureTextField : NSTextField
    {
    }

    public class NSTextView : NSView
    {
        public NSTextView(CGRect frame) : base(frame)
        {
        }

        public string Value { get; set; } = "";
        public bool HorizontallyResizable { get; set; }
        public bool Editable { get; set; } = true;
        public bool Selectable { get; set; } = true;
        public NSColor TextColor { get; set; }
        public NSFont Font { get; set; }
    }

    public class NSMenuItem : NSObject
    {
        public NSMenuItem(string title)
        {
            Title = title;
        }

        public string Title { get; set; }
    }

    public class NSPopUpButton : NSButton
    {
        readonly List<NSMenuItem> items = new List<NSMenuItem>();

        public NSPopUpButton()
        {
            base.Cell = new NSPopUpButtonCell { Control = this };
        }

        public new NSPopUpButtonCell Cell => (NSPopUpButtonCell)base.Cell;
        public NSRectEdge PreferredEdge { get; set; }
        public nint IndexOfSelectedItem { get; private set; } = -1;
        public NSMenuItem SelectedItem => IndexOfSelectedItem >= 0 ? items[(int)IndexOfSelectedItem] : null;
        public nint ItemCount => items.Count;

        public override string Title
        {
            get => SelectedItem?.Title ?? "";
            set => SelectItem(value);
        }

        public void AddItem(string title)
        {
            items.Add(new NSMenuItem(title));
            if (IndexOfSelectedItem < 0)
                IndexOfSelectedItem = 0;
        }

        public void AddItems(string[] titles)
        {
            foreach (var title in titles)
                AddItem(title);
        }

        public void RemoveAllItems()
        {
            items.Clear();
            IndexOfSelectedItem = -1;
        }

        public void SelectItem(nint index) => IndexOfSelectedItem = index >= 0 && index < items.Count ? index : -1;

        public void SelectItem(string title) => IndexOfSelectedItem = items.FindIndex(i => i.Title == title);
    }

    public class NSComboBox : NSTextField
    {
    }

    public class NSProgressIndicator : NSView
    {
        public double DoubleValue { get; set; }

        // Nothing is drawn, so there is nothing to animate.
        public void StartAnimation(NSObject sender)
        {
        }

        public void StopAnimation(NSObject sender)
        {
        }
    }

    public class NSBox : NSView
    {
        public string Title { get; set; }
    }

    public class NSImageView : NSView
    {
        public NSImageView()
        {
        }

        public NSImageView(CGRect frame) : base(frame)
        {
        }

        public NSImage Image { get; set; }
        public NSImageScale ImageScaling { get; set; }
        public NSImageAlignment ImageAlignment { get; set; }
    }

    public class NSClipView : NSView
    {
    }

    public class NSScrollView : NSView
    {
        public NSScrollView()
        {
            AddSubview(ContentView);
        }

        public NSScrollView(CGRect frame) : this()
        {
            Frame = frame;
        }

        public NSClipView ContentView { get; } = new NSClipView();

        // The clip view fills the scroll view.
        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);
            ContentView.SetFrameSize(newSize);
        }

        // The scrolled view sits in the clip view.
        public NSView DocumentView
        {
            get => ContentView.Subviews.FirstOrDefault();
            set
            {
                // A null value throws here when it is added to the clip view, while AppKit accepts
                // nil to remove the document view.
                DocumentView?.RemoveFromSuperview();
                ContentView.AddSubview(value);
                if (value is NSTableView table)
                    table.EnclosingScrollView = this;
            }
        }

        public bool HasVerticalScroller { get; set; }
        public bool HasHorizontalScroller { get; set; }
        public NSBorderType BorderType { get; set; }
    }

    public class NSTabViewItem : NSObject
    {
        NSView view = new NSView();

        public string Label { get; set; }
        internal NSTabView TabView { get; set; }

        public NSView View
        {
            get => view;
            set
            {
                view.RemoveFromSuperview();
                view = value;
                TabView?.AddSubview(value);
            }
        }
    }

    public class NSTabView : NSView
    {
        readonly List<NSTabViewItem> items = new List<NSTabViewItem>();

        public NSTabViewItem[] Items => items.ToArray();
        public NSTabViewItem Selected { get; private set; }

        public void Add(NSTabViewItem item)
        {
            items.Add(item);
            item.TabView = this;
            // Each item's view stays a subview whether its tab is selected or not, and Select
            // neither adds nor removes views; AppKit keeps only the selected item's view in the
            // tab view.
            AddSubview(item.View);
            if (Selected == null)
                Selected = item;
        }

        public NSTabViewItem Item(nint index) => items[(int)index];

        public void Select(NSTabViewItem item) => Selected = item;
    }
}

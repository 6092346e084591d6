// Stand-in for Cocoa's storyboard loading: reads a subset of Xcode's storyboard XML, creates each scene's objects (classes found by their [Register] name), and connects outlets, actions and segues.
//
// Subset read: document[initialViewController] > scenes > scene > objects > the scene's objects:
//   application, customObject, windowController, window, viewController (customClass, storyboardIdentifier, title),
//   views and controls named as the AppKit class without "NS" (view, button, textField, tabView, tabViewItem,
//   scrollView, tableView, outlineView, tableColumn, ...), each with id and plain attributes (title, label, identifier,
//   state, tag, hidden, enabled; type="check"/"radio" for buttons), rect key="frame", autoresizingMask, and a popUpButtonCell key="cell";
//   containers without id (subviews, tabViewItems, tableColumns, prototypeCellViews) are looked through;
//   connections > outlet (property, destination), action (selector, target), segue (destination, kind, identifier).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Xamarin.Mac
{
    internal class Storyboard
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase;
        static readonly Dictionary<string, Storyboard> loaded = new Dictionary<string, Storyboard>();
        static Dictionary<string, Type> registered;
        readonly XDocument document;

        Storyboard(XDocument document)
        {
            this.document = document;
        }

        public static Storyboard Load(string name)
        {
            lock (loaded)
            {
                if (!loaded.TryGetValue(name, out var storyboard))
                    loaded[name] = storyboard = new Storyboard(XDocument.Load(Path.Combine(NSBundle.MainBundle.ResourcePath, name + ".storyboard")));
                return storyboard;
            }
        }

        public NSObject InstantiateInitial() => Instantiate(document.Root.Attribute("initialViewController").Value);

        public NSObject InstantiateById(string identifier)
        {
            var element = document.Descendants().FirstOrDefault(e => (string)e.Attribute("storyboardIdentifier") == identifier)
                ?? throw new ArgumentException("Storyboard doesn't contain a controller with identifier '" + identifier + "'");
            return Instantiate((string)element.Attribute("id"));
        }

        // The scene holding the application: the shared NSApplication, with its delegate connected.
        public void LoadApplicationScene()
        {
            var app = document.Descendants("application").FirstOrDefault();
            if (app != null)
                BuildScene(app.Ancestors("scene").First());
        }

        // A fresh copy of the scene holding this id, returning the object of that id.
        NSObject Instantiate(string id)
        {
            var element = document.Descendants().First(e => (string)e.Attribute("id") == id && e.Ancestors("objects").Any());
            return BuildScene(element.Ancestors("scene").First())[id];
        }

        Dictionary<string, NSObject> BuildScene(XElement scene)
        {
            var objects = new Dictionary<string, NSObject>();
            var created = new List<NSObject>();
            foreach (var element in scene.Element("objects").Elements())
                Build(element, null, objects, created);
            var controller = created.FirstOrDefault(o => o is NSViewController || o is NSWindowController);
            foreach (var connections in scene.Descendants("connections"))
            {
                var owner = objects[(string)connections.Parent.Attribute("id")];
                foreach (var c in connections.Elements())
                    Connect(c, owner, controller, objects);
            }
            foreach (var o in created)
                o.AwakeFromNib();
            return objects;
        }

        void Build(XElement element, NSObject parent, Dictionary<string, NSObject> objects, List<NSObject> created)
        {
            var id = (string)element.Attribute("id");
            var name = element.Name.LocalName;
            if (id == null || name == "rect" || name == "connections")
            {
                if (name != "rect" && name != "connections")
                    foreach (var child in element.Elements())
                        Build(child, parent, objects, created);
                return;
            }
            NSObject obj;
            if ((string)element.Attribute("key") == "cell" && parent is NSButton button)
                obj = button.Cell;
            else if (name == "application")
                obj = NSApplication.SharedApplication;
            else
                obj = Create(element);
            objects[id] = obj;
            created.Add(obj);
            foreach (var attribute in element.Attributes())
                SetAttribute(obj, attribute.Name.LocalName, attribute.Value);
            var frame = element.Elements("rect").FirstOrDefault(r => (string)r.Attribute("key") == "frame");
            if (frame != null && obj is NSView view)
                view.Frame = new CGRect(Number(frame, "x"), Number(frame, "y"), Number(frame, "width"), Number(frame, "height"));
            var mask = element.Element("autoresizingMask");
            if (mask != null && obj is NSView sized)
                sized.AutoresizingMask = (NSViewResizingMask)MaskNames.Select((n, i) => (string)mask.Attribute(n) == "YES" ? 1 << i : 0).Sum();
            Attach(parent, obj);
            foreach (var child in element.Elements())
                Build(child, obj, objects, created);
        }

        // autoresizingMask's attributes, in the order of NSViewResizingMask's bits.
        static readonly string[] MaskNames = { "flexibleMinX", "widthSizable", "flexibleMaxX", "flexibleMinY", "heightSizable", "flexibleMaxY" };

        static double Number(XElement e, string name) => double.Parse((string)e.Attribute(name) ?? "0", CultureInfo.InvariantCulture);

        // customClass by its [Register] name, else the AppKit class the element is named after.
        static NSObject Create(XElement element)
        {
            var customClass = (string)element.Attribute("customClass");
            var name = element.Name.LocalName;
            // An element name with no AppKit class of that name becomes a plain NSObject rather
            // than failing, so unknown views are built but behave as nothing.
            var type = customClass != null ? FindRegistered(customClass)
                : typeof(NSObject).Assembly.GetType("AppKit.NS" + char.ToUpperInvariant(name[0]) + name.Substring(1)) ?? typeof(NSObject);
            var handleConstructor = type.GetConstructor(Members & ~BindingFlags.IgnoreCase, null, new[] { typeof(IntPtr) }, null);
            return (NSObject)(handleConstructor != null ? handleConstructor.Invoke(BindingFlags.DoNotWrapExceptions, null, new object[] { IntPtr.Zero }, null) : Activator.CreateInstance(type, true));
        }

        static Type FindRegistered(string name)
        {
            if (registered == null)
            {
                registered = new Dictionary<string, Type>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var type in types)
                        if (type.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute r)
                            registered[r.Name] = type;
                }
            }
            return registered.TryGetValue(name, out var found) ? found : throw new InvalidOperationException("Unknown class '" + name + "' in storyboard");
        }

        static void SetAttribute(NSObject obj, string name, string value)
        {
            if (name == "title" && obj is NSControl control)
            {
                control.TitleText = value;
                return;
            }
            if (name == "type" && obj is NSButton button)
            {
                button.SetButtonType(value == "check" ? NSButtonType.Switch : value == "radio" ? NSButtonType.Radio : NSButtonType.MomentaryPushIn);
                return;
            }
            if (name == "id" || name == "key")
                return;
            var property = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null || !property.CanWrite)
                return;
            var type = property.PropertyType;
            if (type == typeof(string))
                property.SetValue(obj, value);
            else if (type == typeof(bool))
                property.SetValue(obj, value == "YES" || value == "true");
            else if (type == typeof(nint))
                property.SetValue(obj, (nint)long.Parse(value));
            else if (type.IsEnum)
                property.SetValue(obj, Enum.Parse(type, value, true));
        }

        // Puts a child object where its parent keeps it.
        static void Attach(NSObject parent, NSObject child)
        {
            switch (parent)
            {
                case NSTabView tabView when child is NSTabViewItem item:
                    tabView.Add(item);
                    break;
                case NSTabViewItem item when child is NSView view:
                    item.View = view;
                    break;
                case NSTableView table when child is NSTableColumn column:
                    table.AddColumn(column);
                    break;
                case NSTableColumn column when child is NSView view:
                    // Only the prototype view's type is kept, keyed by its identifier (empty when
                    // it has none); its storyboard attributes, frame and subviews are not stored
                    // with it, unlike Cocoa, which keeps the whole prototype.
                    column.Prototypes[view.Identifier ?? ""] = view.GetType();
                    break;
                case NSScrollView scroll when child is NSView view:
                    scroll.DocumentView = view;
                    break;
                case NSView superview when child is NSView view:
                    superview.AddSubview(view);
                    break;
                case NSViewController controller when child is NSView view:
                    controller.View = view;
                    break;
                case NSWindowController windowController when child is NSWindow window:
                    windowController.Window = window;
                    break;
            }
        }

        void Connect(XElement connection, NSObject owner, NSObject controller, Dictionary<string, NSObject> objects)
        {
            var destination = (string)connection.Attribute("destination");
            switch (connection.Name.LocalName)
            {
                case "outlet":
                    SetOutlet(owner, (string)connection.Attribute("property"), objects[destination]);
                    break;
                case "action":
                    var control = (NSControl)owner;
                    control.ActionSelector = (string)connection.Attribute("selector");
                    control.ActionTarget = objects.TryGetValue((string)connection.Attribute("target") ?? "", out var target) ? target : controller;
                    break;
                case "segue":
                    var kind = (string)connection.Attribute("kind");
                    if (kind == "relationship")
                    {
                        ((NSWindowController)owner).Window.ContentViewController = (NSViewController)Instantiate(destination);
                        break;
                    }
                    var source = (NSViewController)controller;
                    var identifier = (string)connection.Attribute("identifier") ?? "";
                    Action<NSObject> perform = sender =>
                    {
                        var next = (NSViewController)Instantiate(destination);
                        source.PrepareForSegue(new NSStoryboardSegue(identifier, next), sender);
                        // Only the "sheet" kind gives a sheet; every other kind, popover included,
                        // opens as a modal window, where Cocoa would show a popover for a popover
                        // segue.
                        if (kind == "sheet")
                            source.PresentViewControllerAsSheet(next);
                        else
                            source.PresentViewControllerAsModalWindow(next);
                    };
                    ((NSControl)owner).Segue = () => perform(owner);
                    break;
            }
        }

        // Outlets are the [Outlet] properties of the generated designer code (or any property or field of that name).
        static void SetOutlet(NSObject owner, string name, NSObject value)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(owner, value);
                    return;
                }
                var field = type.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(owner, value);
                    return;
                }
            }
            throw new InvalidOperationException("Outlet '" + name + "' not found on " + owner.GetType().Name);
        }

        // The method marked [Action]/[Export] with this selector, called with the sender.
        public static void InvokeAction(object target, string selector, NSObject sender)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(Members | BindingFlags.DeclaredOnly))
                {
                    if (method.GetCustomAttribute<ExportAttribute>()?.Selector == selector)
                    {
                        method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 1 ? new object[] { sender } : new object[0], null);
                        return;
                    }
                }
            }
            throw new InvalidOperationException("Unrecognized selector '" + selector + "' sent to " + target.GetType().Name);
        }
    }
}

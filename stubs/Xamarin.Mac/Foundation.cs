// Stand-in for Xamarin.Mac's Foundation namespace: NSObject, the binding attributes and the few value types the program uses.
using System;
using System.Collections.Generic;
using Xamarin.Mac;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : ExportAttribute
    {
        public ActionAttribute(string selector) : base(selector)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute
    {
    }

    public class NSObject : IDisposable
    {
        public NSObject()
        {
        }

        /// <summary>
        /// The handle is ignored here, whereas Xamarin.Mac's NSObject binds to the native object it
        /// points at; Storyboard.Create passes IntPtr.Zero to this constructor.
        /// </summary>
        protected NSObject(IntPtr handle)
        {
        }

        public virtual void AwakeFromNib()
        {
        }

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public void InvokeOnMainThread(Action action) => MainLoop.Invoke(action);

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases nothing in this stub, unlike Xamarin.Mac, where disposing lets go of the native
        /// object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class NSString : NSObject
    {
        readonly string value;

        public NSString() : this("")
        {
        }

        public NSString(string value)
        {
            this.value = value ?? "";
        }

        public static explicit operator NSString(string s) => new NSString(s);

        public static implicit operator string(NSString s) => s?.value;

        public override string ToString() => value;
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public override string ToString() => Path;
    }

    public struct NSRange
    {
        public NSRange(nint location, nint length)
        {
            Location = location;
            Length = length;
        }

        public nint Location;
        public nint Length;
    }

    public class NSMutableAttributedString : NSObject
    {
        public NSMutableAttributedString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>
        /// Does nothing in this stub: the attribute is dropped and the string keeps no formatting,
        /// unlike Foundation, which applies the attribute to the characters in the range.
        /// </summary>
        public void AddAttribute(NSString key, NSObject value, NSRange range)
        {
        }

        public override string ToString() => Value;
    }

    public class NSNotification : NSObject
    {
        public NSNotification(string name, NSObject obj)
        {
            Name = name;
            Object = obj;
        }

        public string Name { get; }

        public NSObject Object { get; }
    }

    public class NSNotificationCenter : NSObject
    {
        class Observer : NSObject
        {
            public string Name;
            public Action<NSNotification> Handler;
            public NSObject Sender;
        }

        readonly List<Observer> observers = new List<Observer>();

        public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

        public NSObject AddObserver(NSString name, Action<NSNotification> handler, NSObject fromObject = null)
        {
            var observer = new Observer { Name = name, Handler = handler, Sender = fromObject };
            lock (observers)
                observers.Add(observer);
            return observer;
        }

        public void RemoveObserver(NSObject observer)
        {
            lock (observers)
                observers.Remove(observer as Observer);
        }

        public void PostNotificationName(string name, NSObject sender)
        {
            List<Observer> matching;
            lock (observers)
                matching = observers.FindAll(o => o.Name == name && (o.Sender == null || o.Sender == sender));
            foreach (var observer in matching)
                observer.Handler(new NSNotification(name, sender));
        }
    }

    public class NSBundle : NSObject
    {
        public static NSBundle MainBundle { get; } = new NSBundle();

        // The program's Resources folder (as in an app bundle), else the program's own folder.
        public string ResourcePath => System.IO.Directory.Exists(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"))
            ? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources") : AppContext.BaseDirectory;

        public string PathForResource(string name, string type)
        {
            var path = System.IO.Path.Combine(ResourcePath, string.IsNullOrEmpty(type) ? name : name + "." + type);
            return System.IO.File.Exists(path) ? path : null;
        }
    }
}

namespace ObjCRuntime
{
    // Present so that `using ObjCRuntime;` resolves; the program uses nothing from it.
    public static class Runtime
    {
    }
}

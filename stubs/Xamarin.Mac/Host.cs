// Stand-in host: placeholder while the real host is written.
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace Xamarin.Mac
{
    internal static class MainLoop
    {
        public static void Post(Action a) => throw new NotImplementedException();
        public static void Invoke(Action a) => throw new NotImplementedException();
    }

    internal static class Host
    {
        public static List<NSWindow> Windows = new List<NSWindow>();
        public static List<NSWindow> ModalWindows = new List<NSWindow>();
        public static void Launch(string[] args) => throw new NotImplementedException();
        public static nint RunModal(NSWindow w) => throw new NotImplementedException();
        public static void StopModal(nint code) => throw new NotImplementedException();
        public static void Exit() => throw new NotImplementedException();
        public static void Print(string s) => throw new NotImplementedException();
        public static string Describe(NSWindow w) => throw new NotImplementedException();
        public static void Show(NSWindow w, string kind) => throw new NotImplementedException();
        public static void Close(NSWindow w) => throw new NotImplementedException();
        public static void Present(NSViewController a, NSViewController b, string kind) => throw new NotImplementedException();
        public static nint Alert(NSAlert a, string kind, List<string> buttons) => throw new NotImplementedException();
        public static string[] TakeOpenAnswer() => throw new NotImplementedException();
    }

    internal class Storyboard
    {
        public static Storyboard Load(string name) => throw new NotImplementedException();
        public NSObject InstantiateInitial() => throw new NotImplementedException();
        public NSObject InstantiateById(string id) => throw new NotImplementedException();
        public static void InvokeAction(object target, string selector, NSObject sender) => throw new NotImplementedException();
    }
}

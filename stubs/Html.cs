// Stands in for Script#'s System.Html DOM library: elements are AngleSharp's, windows are the browser stand-in's.
using AngleSharp.Dom;

namespace System.Html {
    using System.Collections.Generic;

    public class Element {
        public readonly IElement Node;

        public Element(IElement node) {
            Node = node;
        }
    }

    public class Window {
        public static readonly List<Window> All = new List<Window>();
        /// <summary>
        /// Script#'s Window is the page's own window. Here, the window that code runs in is a
        /// global that Run switches.
        /// </summary>
        public static Window Current;

        public IDocument Document;
        public Window ParentWindow;
        public int ScrollTop;

        public static Window Parent {
            get { return Current.ParentWindow; }
        }

        public static void Run(Window window, Action action) {
            var was = Current;
            Current = window;
            action();
            Current = was;
        }
    }
}

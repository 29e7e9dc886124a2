// Stands in for Script#'s jQuery library over AngleSharp. With no renderer or script engine: Animate ends at once, Stop has nothing to drop, an offset's top is the source line times 20 px, Ajax only adds a <script src>.
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using System;
using System.Linq;

namespace jQueryApi {
    using System.Collections.Generic;
    using System.Html;

    public class jQueryEvent {
        public Element Target;
    }

    public class jQueryPosition {
        public int Top;
    }

    public class jQueryAjaxOptions {
        public string Url;
        public string DataType;
        public bool Async;
        public bool Cache;
    }

    public static class jQuery {
        public static readonly HtmlParser Parser = new HtmlParser(new HtmlParserOptions { IsKeepingSourceReferences = true });
        public static readonly List<Action> Ready = new List<Action>();
        public static readonly List<(object Target, string Name, Window Window, Action<jQueryEvent> Handler)> Handlers = new List<(object, string, Window, Action<jQueryEvent>)>();

        public static void OnDocumentReady(Action handler) {
            Ready.Add(handler);
        }

        public static jQueryObject Select(string selector) {
            return new jQueryObject(Window.Current.Document.QuerySelectorAll(selector));
        }

        public static jQueryObject FromObject(object window) {
            return new jQueryObject(new IElement[0], (Window)window);
        }

        public static jQueryObject FromElement(Element element) {
            return new jQueryObject(new[] { element.Node });
        }

        public static jQueryObject FromHtml(string html) {
            return new jQueryObject(Parser.ParseFragment(html, Window.Current.Document.CreateElement("template")).OfType<IElement>());
        }

        public static void Ajax(jQueryAjaxOptions options) {
            var script = Window.Current.Document.CreateElement("script");
            script.SetAttribute("src", options.Url);
            Window.Current.Document.Head.AppendChild(script);
        }

        public static void Trigger(object target, string name, Element origin) {
            foreach (var h in Handlers.ToArray()) {
                if (h.Target == target && h.Name == name) Window.Run(h.Window, () => h.Handler(new jQueryEvent { Target = origin }));
            }
        }
    }

    public class jQueryObject {
        private readonly Element[] _elements;
        private readonly Window _window;

        public jQueryObject(IEnumerable<IElement> nodes, Window window = null) {
            _elements = nodes.Distinct().Select(n => new Element(n)).ToArray();
            _window = window;
        }

        private IEnumerable<IElement> Nodes {
            get { return _elements.Select(e => e.Node); }
        }

        private IElement First {
            get { return Nodes.FirstOrDefault(); }
        }

        public Element[] GetElements() {
            return _elements;
        }

        public int Length {
            get { return _elements.Length; }
        }

        public jQueryObject Stop(bool clearQueue) {
            return this;
        }

        public jQueryObject Animate(Dictionary properties) {
            for (int i = 0; i < properties.Pairs.Length; i += 2) {
                var name = properties.Pairs[i] + ":";
                foreach (var n in Nodes) {
                    var style = (n.GetAttribute("style") ?? "").Split(';').Where(s => s.Trim() != "" && !s.Trim().StartsWith(name));
                    n.SetAttribute("style", string.Join("; ", style.Append(name + " " + properties.Pairs[i + 1] + "px")));
                }
            }
            return this;
        }

        public jQueryObject On(string name, Action<jQueryEvent> handler) {
            foreach (var target in _window != null ? new object[] { _window } : Nodes.ToArray()) jQuery.Handlers.Add((target, name, Window.Current, handler));
            return this;
        }

        public jQueryObject Closest(string selector) {
            return new jQueryObject(Nodes.Select(n => n.Closest(selector)).Where(n => n != null));
        }

        public jQueryPosition GetOffset() {
            return new jQueryPosition { Top = First.SourceReference.Position.Line * 20 };
        }

        public int GetScrollTop() {
            // Only a set made by FromObject holds a window, so on an element set this throws,
            // where jQuery reads the element's own scrollTop.
            return _window.ScrollTop;
        }

        public string GetValue() {
            // A select element gives null here, unlike jQuery's val, which returns its selected
            // value.
            return First is IHtmlTextAreaElement area ? area.Value : (First as IHtmlInputElement)?.Value;
        }

        public string GetAttribute(string name) {
            return First?.GetAttribute(name);
        }

        public bool Is(string selector) {
            return Nodes.Any(n => n.Matches(selector));
        }

        public jQueryObject Html(string html) {
            foreach (var n in Nodes) n.InnerHtml = html;
            return this;
        }

        public jQueryObject Text(string text) {
            foreach (var n in Nodes) n.TextContent = text;
            return this;
        }

        public string GetHtml() {
            return First?.InnerHtml;
        }

        public jQueryObject Find(string selector) {
            return new jQueryObject(Nodes.SelectMany(n => n.QuerySelectorAll(selector)));
        }

        public jQueryObject AddClass(string name) {
            foreach (var n in Nodes) n.ClassList.Add(name);
            return this;
        }

        public jQueryObject RemoveClass(string name) {
            foreach (var n in Nodes) n.ClassList.Remove(name);
            return this;
        }

        public jQueryObject Append(jQueryObject content) {
            // Content goes only into the first matched element, and a nonempty append to an empty
            // set throws; jQuery appends to every matched element, cloning the content for all but
            // the last.
            foreach (var n in content.Nodes) First.AppendChild(n);
            return this;
        }

        public jQueryObject AppendTo(jQueryObject target) {
            target.Append(this);
            return this;
        }

        public jQueryObject Remove() {
            foreach (var n in Nodes) n.Remove();
            return this;
        }
    }
}

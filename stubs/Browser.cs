// The browser stand-in and the start: loads a page and the page of each iframe in it, runs the program's script in each window, then runs the actions read from standard input.
using AngleSharp.Dom;
using jQueryApi;
using SudoSytenex;
using System;
using System.Html;
using Element = System.Html.Element;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

public static class Browser {
    public static void Main(string[] args) {
        Load(args[0]);
        string line;
        while ((line = Console.ReadLine()) != null) Act(line);
    }

    public static void Load(string path) {
        Window.All.Clear();
        jQuery.Handlers.Clear();
        Open(path, null);
        foreach (var type in ProgramClasses()) RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        foreach (var window in Window.All) {
            foreach (var ready in jQuery.Ready) Window.Run(window, ready);
        }
    }

    private static void Open(string path, Window parent) {
        var window = new Window { Document = jQuery.Parser.ParseDocument(File.ReadAllText(path)) };
        window.ParentWindow = parent ?? window;
        Window.All.Add(window);
        foreach (var frame in window.Document.QuerySelectorAll("iframe[src]")) Open(Path.Combine(Path.GetDirectoryName(path), frame.GetAttribute("src")), window);
    }

    public static void Act(string line) {
        var words = line.Split(' ', 2);
        var rest = words.ElementAtOrDefault(1) ?? "";
        if (words[0] == "click") {
            foreach (var el in Find(rest).Take(1)) Click(el);
        }
        // Typing here only sets the textarea text or the value attribute and raises no key, input
        // or change events. In a browser, typing changes the value property and fires those
        // events.
        if (words[0] == "type") {
            var pair = rest.Split(' ', 2);
            foreach (var el in Find(pair[0]).Take(1)) {
                if (el.LocalName == "textarea") el.TextContent = pair.ElementAtOrDefault(1) ?? "";
                else el.SetAttribute("value", pair.ElementAtOrDefault(1) ?? "");
            }
        }
        if (words[0] == "scroll") {
            Window.All[0].ScrollTop = int.Parse(rest);
            jQuery.Trigger(Window.All[0], "scroll", null);
        }
        if (words[0] == "show") {
            foreach (var el in Find(rest)) Console.WriteLine(el.OuterHtml);
        }
        Snsb.RunDeferred();
    }

    private static IElement[] Find(string selector) {
        return Window.All.Select(w => w.Document.QuerySelectorAll(selector).ToArray()).FirstOrDefault(found => found.Length > 0) ?? new IElement[0];
    }

    private static void Click(IElement el) {
        var type = el.GetAttribute("type");
        if (type == "radio") {
            foreach (var other in el.Owner.QuerySelectorAll("input[name='" + el.GetAttribute("name") + "']")) other.RemoveAttribute("checked");
        }
        if (type == "checkbox" && el.HasAttribute("checked")) el.RemoveAttribute("checked");
        else if (type == "checkbox" || type == "radio") el.SetAttribute("checked", "");
        var origin = new Element(el);
        for (var node = el; node != null; node = node.ParentElement) {
            jQuery.Trigger(node, "click", origin);
            var onclick = node.GetAttribute("onclick");
            if (onclick != null) Window.Run(Window.All.Find(w => w.Document == node.Owner), () => Run(onclick));
        }
    }

    /// <summary>
    /// Only a single call of the form Class.Method(...) is understood, with {n} standing for
    /// args[n], whereas a browser executes any JavaScript.
    /// </summary>
    public static void Run(string script, params object[] args) {
        var m = Regex.Match(script.Trim().TrimEnd(';'), @"^(return )?(window\.)?(parent\.)?(\w+)\.(\w+)\((.*)\)$");
        var type = ProgramClasses().First(t => t.Name == m.Groups[4].Value);
        var values = Regex.Matches(m.Groups[6].Value, @"\{(\d+)\}").Select(a => args[int.Parse(a.Groups[1].Value)]).ToArray();
        Window.Run(m.Groups[3].Success ? Window.Parent : Window.Current, () => type.GetMethod(m.Groups[5].Value).Invoke(null, values));
    }

    private static Type[] ProgramClasses() {
        return typeof(Browser).Assembly.GetTypes().Where(t => t.Namespace == "Webcaster").ToArray();
    }
}

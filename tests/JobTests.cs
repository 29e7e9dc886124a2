using AngleSharp.Dom;
using Project;
using System;
using System.IO;
using System.Linq;
using System.Html;
using Webcaster;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {
    /// <summary>
    /// Window.All[0] is always the page itself, because Open adds a window before it recurses into
    /// that window's iframes.
    /// </summary>
    private static IDocument Top {
        get { return Window.All[0].Document; }
    }

    /// <summary>
    /// Index 1 is the window of the page's first iframe with a src, opened depth-first right after
    /// the top page.
    /// </summary>
    private static IDocument Survey {
        get { return Window.All[1].Document; }
    }

    /// <summary>
    /// Console.Out is redirected before Load, so output from page load and from each action is
    /// captured. The returned string is a snapshot: later Browser.Act calls in a test still write
    /// to the writer but do not appear in it. Load clears the windows and handlers, so each call
    /// starts from a freshly parsed page.
    /// </summary>
    private static string Run(params string[] actions) {
        var output = new StringWriter();
        Console.SetOut(output);
        Browser.Load(Path.Combine(AppContext.BaseDirectory, "index.html"));
        foreach (var action in actions) Browser.Act(action);
        return output.ToString();
    }

    private static string Quote() {
        return Survey.QuerySelector("#TheQuote").TextContent;
    }

    /// <summary>
    /// Choosing the home option alone gives the $460 - $550 quote that the inquiry tests expect.
    /// </summary>
    private static string Inquiry(params string[] actions) {
        return Run(new[] { "click #home", "click #Inquire" }.Concat(actions).ToArray());
    }

    [Fact]
    public void OuterPageSetup() {
        Run();
        // The script runs in every window, yet this style must appear only in the top document.
        Assert.Equal(1, Top.QuerySelectorAll("style[id='Webcaster.Main']").Length);
        Assert.Equal(0, Survey.QuerySelectorAll("style[id='Webcaster.Main']").Length);
        Assert.Equal("//ajax.googleapis.com/ajax/libs/jqueryui/1/jquery-ui.min.js", Top.QuerySelector("head script").GetAttribute("src"));
        Assert.Equal("/sytenex/base/App", Config.AppPath);
    }

    [Fact]
    public void QuoteBoxFollowsScrollAndSection() {
        // The quote box follows the top window's scroll offset, and choosing a section moves it
        // further.
        Run("scroll 300");
        Assert.Equal("margin-top: 300px", Survey.QuerySelector("#Quote").GetAttribute("style"));
        Browser.Act("click #basic");
        Assert.Equal("margin-top: 460px", Survey.QuerySelector("#Quote").GetAttribute("style"));
        Assert.Equal(1, Top.QuerySelectorAll("style[id='Webcaster.Calc']").Length);
        Assert.Equal(1, Survey.QuerySelectorAll("style[id='Webcaster.Calc']").Length);
    }

    [Fact]
    public void LiveQuote() {
        Run("click #home");
        Assert.Equal("$460 - $550", Quote());
        // "type #qty " splits into "#qty" and "", so the field's value becomes empty. The quote
        // must survive that.
        Browser.Act("type #qty ");
        Browser.Act("click #pages");
        Assert.Equal("$460 - $550", Quote());
    }

    [Fact]
    public void QuoteRules() {
        Run("click #art");
        Assert.Equal("$69 - $83", Quote());
        // A second click unticks the checkbox, which must empty the quote and QData.items.
        Browser.Act("click #art");
        Assert.Equal("$0 - $0", Quote());
        Assert.Empty(Calc.QData.items);
        Browser.Act("click #basic");
        Browser.Act("click #managed");
        Assert.Equal(new[] { "WS5" }, Calc.QData.items.Keys);
        Assert.Equal("$276 - $330", Quote());
    }

    [Fact]
    public void InquiryPopup() {
        Inquiry();
        var pop = Top.QuerySelector(".Pop.InquirePop");
        Assert.Contains("ballpark $460 - $550", pop.TextContent);
        Assert.Equal(2, pop.QuerySelectorAll("#Review tr").Length);
        Assert.Equal("WS1110Home page", pop.QuerySelectorAll("#Review tr")[1].TextContent);
        // Five matches means all four fields exist and the cc box starts ticked.
        Assert.Equal(5, pop.QuerySelectorAll("#name, #email, #phone, #message, #cc[checked]").Length);
        Assert.Equal("SubmitCancel", pop.QuerySelector(".PopOk").TextContent + pop.QuerySelector(".PopCancel").TextContent);
    }

    [Fact]
    public void SubmitChecksNameAndEmail() {
        // An empty submit flags both fields. With a name and an address lacking a dot after the @,
        // only email stays flagged and the popup stays open.
        var output = Inquiry("click .PopOk");
        Assert.Equal(new[] { "name", "email" }, Top.QuerySelectorAll(".flagged input").Select(e => e.Id));
        Browser.Act("type #name Ann");
        Browser.Act("type #email ann@example");
        Browser.Act("click .PopOk");
        Assert.Equal(new[] { "email" }, Top.QuerySelectorAll(".flagged input").Select(e => e.Id));
        Assert.NotNull(Top.QuerySelector(".InquirePop"));
        Assert.DoesNotContain("To:", output);
    }

    [Fact]
    public void CancelSendsNothing() {
        var output = Inquiry("click .PopCancel");
        Assert.Null(Top.QuerySelector(".Pop"));
        // Nothing at all reaches standard output, not even during page load.
        Assert.Equal("", output);
    }

    [Fact]
    public void SubmitSendsMail() {
        // The name holds markup: it is escaped in the mail body and the greeting but kept as typed
        // in the subject. The message is escaped inside a pre block.
        var output = Inquiry("type #name Ann <b>", "type #email ann@example.com", "type #message a & b", "click .PopOk");
        Assert.Contains("To: webquote@webcasting.example\nCc: ann@example.com\nFrom: ann@example.com\nSubject: Website Quote - Ann <b> $460 to $550 \n<div>name: Ann &lt;b&gt;</div>", output);
        Assert.Contains("<pre>a &amp; b</pre><table", output);
        Assert.Null(Top.QuerySelector(".Spinner"));
        Assert.Contains("Hi Ann &lt;b&gt;<br>", Top.QuerySelector(".Pop").InnerHtml);
        // A second OK on the thank-you popup closes it.
        Browser.Act("click .PopOk");
        Assert.Null(Top.QuerySelector(".Pop"));
    }

    [Fact]
    public void UntickedCcSendsNoCopy() {
        // The cc box starts ticked, so clicking it unticks it. The body then reports cc: false and
        // the stub writes no Cc line.
        var output = Inquiry("type #name Ann", "type #email ann@example.com", "click #cc", "click .PopOk");
        Assert.Contains("<div>cc: false</div>", output);
        Assert.DoesNotContain("Cc:", output);
    }
}

/*
 * Computes a price range from the survey's checked options and sends the visitor's inquiry as an
 * email. Quote sums hours times multiplier over the checked inputs into the shared QData and
 * prints the dollar range. Inquire runs inside a frame and hands QData to the parent window's
 * InquireTop, which shows the inquiry form, validates it, and then runs the spinner, the mail send
 * and a confirmation in order. GenerateTable and GenerateMail both read QData, so they show
 * whichever quote was stored there last.
 */
using jQueryApi;
using SudoSytenex;
using System;
using System.Collections.Generic;
using System.Html;
using System.Runtime.CompilerServices;

namespace Webcaster {
    [PreserveName, IgnoreNamespace]
    public static class Calc {
        /// <summary>
        /// Injected once on document ready. The .req and .flagged classes draw a marker before a
        /// form row, and .flagged also draws an arrow; OkFn uses .flagged to mark an invalid name
        /// or email row.
        /// </summary>
        private const string Css = @"
.EmailHeader {
    font-family: Quicksand, Arial;
    font-size: 32px;
    margin: 5px 5px;
}
#EmailData {
    text-align: left;
}
#EmailData #email {
}
#EmailData #message {
    width: 538px;
    height: 200px;
}
#EmailData .im {
    position: relative;
    margin: 3px 0;
}
#EmailData input[type='text'] {
    width: 200px;
}
#EmailData input[type='text'], textarea {
    box-sizing: border-box;
    padding: 0 4px;
}
.InquirePop {
    width: 650px !important;
}
.req:before {
    content: '*';
    position: absolute;
    display: block;
    top: 5px;
    left: -14px;
}
.flagged:before {
    content: '*';
    position: absolute;
    display: block;
    top: 5px;
    left: -14px;
    color: #A00;
    font-weight: bold;
}
.flagged:after {
    content: '<---';
    position: absolute;
    display: block;
    top: 0px;
    right: 300px;
    color: #A00;
    font-weight: bold;
}
.flagged input {
    color: #00D;
}
#Review table {
    width: 100%;
    font-famil: Arail;
    font-size: 12px;
    margin: 8px 0;
    border: 1px solid rgba(0,0,0,.65);
}
";

        /// <summary>
        /// InquireTop replaces %min% and %max% with the quote's rounded dollars. After the popup is
        /// shown, the item table is appended to the empty #Review div. OkFn reads the input ids
        /// used here.
        /// </summary>
        private const string EmailHtml = @"
<h2 class='EmailHeader'>Webcasting by Morgan</h2>
<h3>Website development inquiry : ballpark $%min% - $%max%</h3>
<div id='Review'>
</div>
<div id='EmailData'>
<div class='im req'>
    <input id='name' type='text' placeholder='your name'/>
</div>
<div class='im req'>
    <input id='email' type='text' placeholder='email address'/>
</div>
<div class='im'>
    <input id='phone' type='text' placeholder='phone number'/>
</div>
<div class='im'>
    <textarea id='message' wrap='hard' placeholder='simple description of your project, best times to call, and anthing else you would like to add'></textarea>
</div>
<div class='im'>
    <input id='cc' type='checkbox' checked/> cc you on this email
</div>
</div>
";

        /// <summary>
        /// Dollar rates per hour for the low and high ends of the range.
        /// </summary>
        private const double MinRate = 46;
        private const double MaxRate = 55;

        /// <summary>
        /// Shared quote state. Quote rebuilds it in place, InquireTop replaces it with the object
        /// passed from the frame, and OkFn adds the contact fields before the mail is built from
        /// it.
        /// </summary>
        public static QuoteData QData = new QuoteData();

        static Calc() {
            jQuery.OnDocumentReady(() => {
                // Only pages with a #Quote panel get the follow-the-scroll behaviour, and
                // Stop(true) cancels a running animation first so rapid events don't queue up.
                if (jQuery.Select("#Quote").Length > 0) {
                    jQuery.FromObject(Window.Parent).On("scroll", delegate(jQueryEvent e) {
                        // Keeps the panel's top margin level with the parent window's scroll
                        // offset.
                        jQuery.Select("#Quote").Stop(true).Animate(new Dictionary("margin-top", jQuery.FromObject(Window.Parent).GetScrollTop()));
                    });
                    jQuery.Select(".section").On("click", delegate(jQueryEvent e) {
                        var el = jQuery.FromElement(e.Target);
                        int top = el.Closest(".section").GetOffset().Top;
                        // A click anywhere inside a .section moves the panel to that section's top
                        // offset.
                        jQuery.Select("#Quote").Stop(true).Animate(new Dictionary("margin-top", top));
                    });
                    // Aligns the panel once at load, before any scroll or click has happened.
                    jQuery.Select("#Quote").Stop(true).Animate(new Dictionary("margin-top", jQuery.FromObject(Window.Parent).GetScrollTop()));
                }

                // Added on every page, whether or not #Quote exists.
                MyCss.AddStyleOnce(typeof(Calc).FullName, Css);
            });
        }

        [PreserveCase, PreserveName]
        public static void Quote() {
            Snsb.Defer(() => {
                // get selected elements
                QData.items.Clear();
                var hours = 0d;
                // Each radio and checkbox has an item number n in its value attribute. Its hours
                // come from input val{n} and its multiplier from input mult{n}, and its entry in
                // items is keyed WS{n}.
                foreach (var el in jQuery.Select("input[type='radio'],input[type='checkbox']").GetElements()) {
                    var jel = jQuery.FromElement(el);
                    var val = Number.ParseInt(jel.GetAttribute("value"));
                    string id = "WS" + val;
                    if (jel.Is(":checked")) {
                        string mults = jQuery.Select("input[name='mult" + val + "']").GetValue().Trim();
                        // A multiplier written as X followed by a number reuses another item's
                        // multiplier field, so X3 reads mult3 instead. Only one level of reference
                        // is followed.
                        if (mults.CharAt(0) == 'X') mults = jQuery.Select("input[name='mult" + Number.ParseInt(mults.Substr(1)) + "']").GetValue().Trim();
                        var txt = jel.GetAttribute("title");
                        double hrs = Number.ParseFloat(jQuery.Select("input[name='val" + val + "']").GetValue());
                        // An empty multiplier field counts as 0, so the other items keep their
                        // price.
                        double m = Number.ParseFloat(String.IsNullOrEmpty(mults) ? "0" : mults);
                        // For example, 10 hours with multiplier 2 adds 20 hours.
                        hours += hrs * m;
                        // Stored in the order id, multiplier, hours, title, which is the column
                        // order GenerateTable prints.
                        QData.items[id] = new List<object>(id, m, hrs, txt);
                    }
                    else {
                        Type.DeleteField(QData.items, id);
                    }
                }

                // Rounded to whole dollars. For 20 hours, 20 × 46 = 920 and 20 × 55 = 1100.
                QData.min = Math.Round(hours * MinRate);
                QData.max = Math.Round(hours * MaxRate);
                // build output
                jQuery.Select("#TheQuote").Html(string.Format("${0} - ${1}", QData.min, QData.max));
            });
        }

        [PreserveCase, PreserveName]
        public static bool Inquire() {
            // this is called from an iframe so call the parent
            Script.Literal("window.parent.Calc.InquireTop({0})", QData);
            return false;
        }

        [PreserveName, PreserveCase]
        public static void InquireTop(QuoteData quote) {
            // Replaced first because OkFn, GenerateTable and SendTheMailAw all read QData rather
            // than quote.
            QData = quote;
            new Await()
                .AddAw(Pop.OkCancelAw, (Action<PopOptions>)(po => {
                    po.Msg = EmailHtml
                        .Replace("%min%", quote.min.ToString())
                        .Replace("%max%", quote.max.ToString())
                    ;
                    po.NoRetKey = true;
                    po.Classes = "InquirePop";
                    po.OkFace = "Submit";
                    // Runs on Submit. Flags from a previous attempt are cleared and the fields are
                    // re-read and trimmed. PreventOk keeps the popup open when the email fails
                    // Rx.EmailFilter or the name is empty, and both rows can be flagged in one
                    // attempt.
                    po.OkFn = (e) => {
                        po.Pop.Element.Find(".flagged").RemoveClass("flagged");
                        QData.name = jQuery.Select("#name").GetValue().Trim();
                        QData.email = jQuery.Select("#email").GetValue().Trim();
                        QData.phone = jQuery.Select("#phone").GetValue().Trim();
                        QData.message = jQuery.Select("#message").GetValue().Trim();
                        QData.cc = jQuery.Select("#cc").Is(":checked");
                        if (!Rx.EmailFilter.Test(QData.email)) {
                            jQuery.Select("#email").Closest("div").AddClass("flagged");
                            po.PreventOk = true;
                        }
                        if (String.IsNullOrEmpty(QData.name)) {
                            jQuery.Select("#name").Closest("div").AddClass("flagged");
                            po.PreventOk = true;
                        }
                    };
                    // Deferred so that #Review, which exists only once the popup is built from
                    // Msg, can be found.
                    Snsb.Defer(() => {
                        jQuery.Select("#Review").Append(GenerateTable());
                    });
                }))
                .AddAw(Await.RequireResultAw, true)
                .AddFn(Surface.SpinnerOn)
                .AddAw(SendTheMailAw)
                .AddFn(Surface.SpinnerOff)
                .AddAw(aw => Pop.OkAw(aw, string.Format("Hi {0}<br><br>Your inquiry has been sent. You will be contacted soon.", HtmlEncode(QData.name))))
                .Commit();
        }

        /// <summary>
        /// Builds a header row, then one row per entry in QData.items, reading list slots 0 to 3 as
        /// id, multiplier, hours and title.
        /// </summary>
        private static jQueryObject GenerateTable() {
            var r = jQuery.FromHtml("<table cellspacing='2' cellpadding='2' border='0'/>");
            var tr = jQuery.FromHtml("<tr/>").AppendTo(r);
            jQuery.FromHtml("<th/>").Html("item").AppendTo(tr);
            jQuery.FromHtml("<th/>").Html("#").AppendTo(tr);
            jQuery.FromHtml("<th/>").Html("hours").AppendTo(tr);
            jQuery.FromHtml("<th/>").Html("description").AppendTo(tr);
            foreach (var item in QData.items) {
                tr = jQuery.FromHtml("<tr/>").AppendTo(r);
                jQuery.FromHtml("<td align='center'/>").Html(item.Value[0].ToString()).AppendTo(tr);
                jQuery.FromHtml("<td align='center'/>").Html(item.Value[1].ToString()).AppendTo(tr);
                jQuery.FromHtml("<td align='center'/>").Html(item.Value[2].ToString()).AppendTo(tr);
                jQuery.FromHtml("<td/>").Html(item.Value[3].ToString()).AppendTo(tr);
            }
            return r;
        }

        private static string HtmlEncode(string s) {
            // Setting the text of a detached div and reading back its HTML escapes markup
            // characters, so a<b becomes a&lt;b. A null input becomes an empty string.
            return jQuery.FromHtml("<div/>").Text(s ?? "").GetHtml();
        }

        private static string GenerateMail() {
            var r = "";
            r += string.Format("<div>name: {0}</div>", HtmlEncode(QData.name));
            r += string.Format("<div>email: {0}</div>", HtmlEncode(QData.email));
            r += string.Format("<div>phone: {0}</div>", HtmlEncode(QData.phone));
            r += string.Format("<div>cc: {0}</div>", QData.cc ? "true" : "false");
            // The message is encoded inside pre so its line breaks survive.
            r += string.Format("<pre>{0}</pre>", HtmlEncode(QData.message));
            // Wrapping the table in a div makes GetHtml, which returns inner HTML, yield the table
            // element itself.
            r += jQuery.FromHtml("<div/>").Append(GenerateTable()).GetHtml();
            return r;
        }

        private static void SendTheMailAw(Await awp) {
            var mail = new SendMailData {
                to = "webquote@webcasting.example",
                from = QData.email,
                subject = string.Format("Website Quote - {0} ${1} to ${2} ", QData.name, QData.min, QData.max),
                content = GenerateMail()
            };
            // The visitor is copied only when the cc box was checked.
            if (QData.cc) mail.cc = QData.email;
            CloudMail.SendMailAw(awp, mail);
        }

        [PreserveCase, PreserveName]
        public static void Next() {
        }
    }

    /// <summary>
    /// Holds the quote state passed from the survey frame to the parent page. min and max are whole
    /// dollars, and items maps WS{n} to [id, multiplier, hours, title].
    /// </summary>
    public class QuoteData {
        public Dictionary<string, List<object>> items = new Dictionary<string, List<object>>();
        public string name;
        public string email;
        public string phone;
        public string message;
        public bool cc;
        public double min;
        public double max;
    }
}

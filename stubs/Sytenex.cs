// Stands in for the Sytenex library (SudoSytenex, and Config in Project); the cloud mail service can't be had here, so CloudMail writes each mail to standard output.
using jQueryApi;
using System;
using System.Html;

namespace Project {
    public static class Config {
        public static string AppPath;
        public static string ImgPath2;
    }
}

namespace SudoSytenex {
    using System.Collections.Generic;

    public static class MyCss {
        public static void AddStyleOnce(string key, string css) {
            if (jQuery.Select("style[id='" + key + "']").Length == 0) jQuery.Select("head").Append(jQuery.FromHtml("<style id='" + key + "'></style>").Text(css));
        }
    }

    public static class Snsb {
        private static readonly Queue<Action> Deferred = new Queue<Action>();

        public static void Defer(Action action) {
            var window = Window.Current;
            Deferred.Enqueue(() => Window.Run(window, action));
        }

        public static void RunDeferred() {
            while (Deferred.Count > 0) Deferred.Dequeue()();
        }
    }

    public class Await {
        private readonly Queue<Action<Await>> _steps = new Queue<Action<Await>>();
        public object Result;

        public Await AddAw(Action<Await> step) {
            _steps.Enqueue(step);
            return this;
        }

        public Await AddAw<T>(Action<Await, T> step, T arg) {
            return AddAw(aw => step(aw, arg));
        }

        public Await AddFn(Action fn) {
            return AddAw(aw => {
                fn();
                aw.Done();
            });
        }

        public void Commit() {
            Done();
        }

        public void Done() {
            if (_steps.Count > 0) _steps.Dequeue()(this);
        }

        public static void RequireResultAw(Await aw, bool value) {
            if (Equals(aw.Result, value)) aw.Done();
        }
    }

    public class PopOptions {
        public string Msg;
        public bool NoRetKey;
        public string Classes;
        public string OkFace = "OK";
        public Action<jQueryEvent> OkFn;
        public bool PreventOk;
        public Pop Pop;
    }

    public class Pop {
        public jQueryObject Element;

        public static void OkAw(Await aw, string msg) {
            Show(aw, new PopOptions { Msg = msg }, "");
        }

        public static void OkCancelAw(Await aw, Action<PopOptions> fill) {
            var po = new PopOptions();
            fill(po);
            Show(aw, po, "<button class='PopCancel'>Cancel</button>");
        }

        private static void Show(Await aw, PopOptions po, string cancel) {
            var el = jQuery.FromHtml("<div class='Pop " + po.Classes + "'><div class='PopMsg'></div><button class='PopOk'></button>" + cancel + "</div>");
            po.Pop = new Pop { Element = el };
            el.Find(".PopMsg").Html(po.Msg);
            el.Find(".PopOk").Text(po.OkFace);
            jQuery.Select("body").Append(el);
            el.Find(".PopOk").On("click", e => {
                po.PreventOk = false;
                if (po.OkFn != null) po.OkFn(e);
                if (!po.PreventOk) Close(aw, el, true);
            });
            el.Find(".PopCancel").On("click", e => Close(aw, el, false));
        }

        private static void Close(Await aw, jQueryObject el, bool result) {
            el.Remove();
            aw.Result = result;
            aw.Done();
        }
    }

    public static class Surface {
        public static void SpinnerOn() {
            jQuery.Select("body").Append(jQuery.FromHtml("<div class='Spinner'></div>"));
        }

        public static void SpinnerOff() {
            jQuery.Select(".Spinner").Remove();
        }
    }

    public static class Rx {
        public static readonly RegExp EmailFilter = new RegExp(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    public class SendMailData {
        public string to;
        public string from;
        public string subject;
        public string content;
        public string cc;
    }

    public static class CloudMail {
        public static void SendMailAw(Await aw, SendMailData mail) {
            Console.WriteLine("To: " + mail.to);
            if (mail.cc != null) Console.WriteLine("Cc: " + mail.cc);
            Console.WriteLine("From: " + mail.from);
            Console.WriteLine("Subject: " + mail.subject);
            Console.WriteLine(mail.content);
            aw.Done();
        }
    }
}

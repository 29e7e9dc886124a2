/*
 * On pages without a #Quote panel, adds a style for #QuoteSurvey, sets the Config paths, and loads
 * jQuery UI.
 */
using jQueryApi;
using Project;
using SudoSytenex;
using System.Runtime.CompilerServices;

namespace Webcaster {
    [PreserveName, IgnoreNamespace]
    public static class Main {
        private const string Css = @"
#QuoteSurvey {
    height: 1900px !important;
    overflow: visible;
    border: none;
}
";

        static Main() {
            jQuery.OnDocumentReady(() => {
                // Pages with #Quote are set up by Calc instead.
                if (jQuery.Select("#Quote").Length != 0) return;
                MyCss.AddStyleOnce(typeof(Main).FullName, Css);
                Config.AppPath = "/sytenex/base/App";
                Config.ImgPath2 = "/sytenex/base/images";
                // Async false makes the request block, so jQuery UI is loaded before this handler
                // returns. Cache true lets the browser reuse its copy.
                jQuery.Ajax(new jQueryAjaxOptions {
                    Url = "//ajax.googleapis.com/ajax/libs/jqueryui/1/jquery-ui.min.js",
                    DataType = "script",
                    Async = false,
                    Cache = true
                });
            });
        }

        public static jQueryObject DesktopEl;
    }
}

// Stand-in for AxSHDocVw.AxWebBrowser, the Windows Forms wrapper of Internet Explorer's WebBrowser
// ActiveX control (Mono can host no ActiveX and its own WebBrowser needs Gecko). A plain read-only
// text box: it keeps the page navigated to (a local file, or blank) or the HTML written into its
// document, and shows that page's text. Navigate raises BeforeNavigate2, which may cancel, and then
// DocumentComplete.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
    public class DWebBrowserEvents2_BeforeNavigate2Event
    {
        public object uRL;
        public bool cancel;

        public DWebBrowserEvents2_BeforeNavigate2Event(object uRL, bool cancel)
        {
            this.uRL = uRL;
            this.cancel = cancel;
        }
    }

    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);

    public class DWebBrowserEvents2_DocumentCompleteEvent
    {
        public object uRL;

        public DWebBrowserEvents2_DocumentCompleteEvent(object uRL)
        {
            this.uRL = uRL;
        }
    }

    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

    public class AxWebBrowser : RichTextBox, ISupportInitialize, SHDocVw.IWebBrowser2
    {
        private mshtml.HTMLDocumentClass document;
        private bool silent;
        private AxHost.State ocxState;

        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        public AxWebBrowser()
        {
            ReadOnly = true;
        }

        /// <summary>The ActiveX control's saved state; there is none to restore, so null is accepted.</summary>
        public AxHost.State OcxState
        {
            get { return ocxState; }
            set { ocxState = value; }
        }

        public bool Silent
        {
            get { return silent; }
            set { silent = value; }
        }

        /// <summary>The loaded page (mshtml.IHTMLDocument2); null until a navigation has completed.</summary>
        public object Document
        {
            get { return document; }
        }

        /// <summary>Loads a local file (a path or a file: URL); any other address gives a blank page.</summary>
        public void Navigate(string URL)
        {
            DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(URL, false);
            if (BeforeNavigate2 != null) BeforeNavigate2(this, e);
            if (e.cancel) return;

            string plik = URL.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(URL).LocalPath : URL;
            string html = File.Exists(plik) ? File.ReadAllText(plik) : "";
            document = new mshtml.HTMLDocumentClass(html, Pokaz);
            Pokaz(html);
            if (DocumentComplete != null) DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(URL));
        }

        private void Pokaz(string html)
        {
            Text = Tekst(html);
        }

        /// <summary>The text a browser would show: no head, scripts or tags; rows and paragraphs on lines of their own.</summary>
        private static string Tekst(string html)
        {
            RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            string t = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", o);
            t = Regex.Replace(t, @"\s+", " ");
            t = Regex.Replace(t, @"<(br|p|div|tr|li|h\d|table)\b[^>]*>|</(p|div|tr|li|h\d|table)\s*>", "\n", o);
            t = Regex.Replace(t, @"</t[dh]\s*>", "\t", o);
            t = WebUtility.HtmlDecode(Regex.Replace(t, "<[^>]*>", ""));
            return Regex.Replace(t, @"[ \t]*\n\s*", "\n").Trim();
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}

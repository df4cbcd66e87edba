// Stand-in for mshtml (Microsoft.mshtml, Internet Explorer's document object model): the document of
// AxSHDocVw.AxWebBrowser, into which cmpWebBrowser writes its HTML with clear/writeln/close.
using System;
using System.Text;

namespace mshtml
{
    public interface IHTMLDocument2
    {
        void clear();
        void writeln(params object[] psarray);
        void close();
    }

    public class HTMLDocumentClass : IHTMLDocument2
    {
        private StringBuilder html = new StringBuilder();
        private Action<string> pokaz;

        /// <param name="pokaz">shows the document's HTML once it is written (close)</param>
        public HTMLDocumentClass(string html, Action<string> pokaz)
        {
            this.html.Append(html);
            this.pokaz = pokaz;
        }

        public void clear()
        {
            html.Length = 0;
        }

        public void writeln(params object[] psarray)
        {
            foreach (object o in psarray)
                html.Append(o);
            html.Append("\r\n");
        }

        public void close()
        {
            pokaz(html.ToString());
        }
    }
}

using System;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// What the help window shows: a help text from the help file, or a page shipped next to the
	/// program.
	/// </summary>
	public partial class PomocFrm
	{
		/// <summary>
		/// Shows a help text, the HTML inside one komunikat of rozliczenie_pomoc_&lt;rok&gt;.xml.
		/// </summary>
		public void ShowHelp(string tresc)
		{
			// Writing needs a document, so a blank page is loaded first.
			axWebBrowser1.Navigate("about:blank");
			mshtml.IHTMLDocument2 Doc = axWebBrowser1.Document as mshtml.IHTMLDocument2;
			Doc.clear();
			Doc.writeln(new object[] { "<html><body>" + tresc + "</body></html>" });
			Doc.close();
		}

		/// <summary>
		/// Shows a partner page, e.g. "partner2010_3": external_pages\partner2010_3\index.html.
		/// </summary>
		public void ShowHtmlPage(string id)
		{
			ShowHtmlPageNew("\\external_pages\\" + id + "\\index.html");
		}

		/// <summary>
		/// Shows a page given by its path in the program's folder, with or without a leading
		/// backslash ("\\external_pages\\partner2010_4\\index.html", "opinia_o_programie.html").
		/// </summary>
		public void ShowHtmlPageNew(string sciezka)
		{
			if (!sciezka.StartsWith("\\"))
				sciezka = "\\" + sciezka;
			axWebBrowser1.Navigate(Application.StartupPath + sciezka);
		}
	}
}

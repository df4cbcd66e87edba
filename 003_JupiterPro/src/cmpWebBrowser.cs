/*
 * Shows the details of one record in an embedded ActiveX web browser. Each public Show method
 * takes a record id and calls one of the private query methods, which runs a SQL Server FOR XML
 * query and returns the result as an XML string. Transform turns that string into HTML using an
 * XSLT file from the xsl folder beside the executable, and setBrowserHtml writes the HTML into the
 * browser's current document. The constructor's blank navigation must happen before any Show call,
 * because writing needs an existing document.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Xsl;

namespace JupiterPro
{
	public class cmpWebBrowser : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// ActiveX browser docked to fill the whole control. Every page this control shows is
		/// written into its document.
		/// </summary>
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public cmpWebBrowser()
		{
			InitializeComponent();
			// The browser has no document until it has loaded a page, and setBrowserHtml writes into
			// the current document, so a blank one is loaded first.
			axWebBrowser1.Navigate("about:blank");
		}

		/// <summary>
		/// Disposes the designer container only when called with disposing true, then lets the base
		/// class finish.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(cmpWebBrowser));
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.SuspendLayout();
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.axWebBrowser1.Size = new System.Drawing.Size(424, 232);
			this.axWebBrowser1.TabIndex = 0;
			// 
			// cmpWebBrowser
			// 
			this.Controls.Add(this.axWebBrowser1);
			this.Name = "cmpWebBrowser";
			this.Size = new System.Drawing.Size(424, 232);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// A zero or negative id skips the database and writes a placeholder page that has only a
		/// title and a background colour. id_edeklaracji is passed on unchanged.
		/// </summary>
		public void ShowRozliczenieDetails(int id,int id_edeklaracji)
		{
			if (id >0)
			{
				setBrowserHtml(Transform(RozliczenieXML(id,id_edeklaracji),"Rozliczenie.xsl"));
			}
			else
			{
				setBrowserHtml("<html><head><title>Dane rozliczenia</title></head><body SCROLL=\"auto\" style=\"background-color:D4D0C8\"></body></html>");
			}
		}

		public void ShowOsobaDetails(int id)
		{
			if (id > 0)
			{
				setBrowserHtml(Transform(OsobaXML(id),"Osoba.xsl"));
			}
			else
			{
				setBrowserHtml("<html><head><title>Dane osoby</title></head><body SCROLL=\"auto\" style=\"background-color:D4D0C8\"></body></html>");
			}
		}

		public void ShowFirmaDetails(int id)
		{
			if (id > 0)
			{
				setBrowserHtml(Transform(FirmaXML(id),"Firma.xsl"));
			}
			else
			{
				setBrowserHtml("<html><head><title>Dane firmy</title></head><body SCROLL=\"auto\" style=\"background-color:D4D0C8\"></body></html>");
			}
		}

		/// <summary>
		/// clear empties the current document, writeln inserts the whole markup at once, and close
		/// ends the write so the browser renders it. An empty string from Transform therefore
		/// produces a blank page.
		/// </summary>
		private void setBrowserHtml(string html)
		{
			mshtml.IHTMLDocument2 
				Doc = axWebBrowser1.Document as mshtml.IHTMLDocument2;
			Doc.clear();  
			Doc.writeln(new object[] { html });
			Doc.close();  
		}

		/// <summary>
		/// Parses dane_in as a complete XML document with no resolver, so external resources are
		/// not fetched. It then applies plik_xslt from the xsl folder under the startup path. The
		/// output is loaded into an XmlDocument, so the stylesheet must produce well-formed markup
		/// with a single root. Any exception, such as a missing stylesheet or input that holds only
		/// the prolog, gives an empty string.
		/// </summary>
		private string Transform(string dane_in,string plik_xslt)
		{
			string dane_out;
			System.Xml.XmlDocument xmlIn = new XmlDocument();
			System.Xml.XmlDocument xmlOut = new XmlDocument();
			try 
			{
				System.Xml.XmlTextReader reader = new XmlTextReader(dane_in, XmlNodeType.Document, null);
				reader.XmlResolver = null;
				xmlIn.Load(reader);
				System.Xml.Xsl.XslTransform myXslTrans = new XslTransform();
				myXslTrans.Load(Application.StartupPath + @"\xsl\" + plik_xslt);
				xmlOut.Load(myXslTrans.Transform(xmlIn,null,(XmlResolver)null));
				dane_out = xmlOut.InnerXml;
				reader.Close();
				return dane_out;
			}
			catch (Exception ) 
			{
				return "";
			}
		}
		
		private string RozliczenieXML(int id, int id_edeklaracji)
		{
			string dane_xml =@"<?xml version=""1.0""?>";
			// This part of the select list ends in a space and the optional columns start with a
			// comma, so they append cleanly before from. The charakter column is decided by
			// sCharakter when present ('pierwotne' gives 'złożenie'); otherwise a null or 'p'
			// charakter gives 'złożenie', and anything else gives 'korekta'. For example, id=5
			// with id_edeklaracji=0 ends in "komentarz from vRozliczenia  where id=5 for XML AUTO,
			// ELEMENTS".
			string index_rozliczenia = "select top 1 nazwa_skryptu as typ_rozliczenia, "+
				"data_rozliczenia,"+
				"CASE WHEN id_typ_okresu = 0 THEN ' ' ELSE OkresOd+'-'+OkresDo END As Okres, " +
				"CASE "+
				" WHEN data_modyfikacji Is Null THEN data_rozliczenia "+
				"ELSE data_modyfikacji "+
				"END As data_modyfikacji, "+
				"CASE "+
				" WHEN firma Is Null THEN sImie+' '+sNazwisko "+
				"ELSE firma "+
				"END As skladajacy, "+
				"CASE "+
				" WHEN sCharakter Is Null THEN "+
				" CASE "+
				" WHEN charakter Is Null or charakter='p' THEN 'złożenie' " +
				" ELSE 'korekta' "+
				" END "+
				" ELSE "+
				" CASE "+
				" WHEN sCharakter = 'pierwotne' THEN 'złożenie' "+
				" ELSE 'korekta' "+
				" END "+
				" END  As charakter, " +
				" komentarz ";
			string index_edeklaracji = ", dtUtworzeniaEdeklaracji, dtModyfikacjiEdeklaracji, "+
				"iStatusNumer, sStatusOpis, sNumerReferencyjny, tTrescUPO, cTrybRoboczy, sStatusElfina ";

			string query_rozliczenia = index_rozliczenia;
			// A positive id_edeklaracji both adds these columns and narrows the where clause to
			// that id.
			if (id_edeklaracji > 0) query_rozliczenia +=  index_edeklaracji; 
			query_rozliczenia = query_rozliczenia + "from vRozliczenia "+
				" where id="+id;
			if (id_edeklaracji > 0) query_rozliczenia = query_rozliczenia + " and id_edeklaracji="+id_edeklaracji;
			query_rozliczenia += " for XML AUTO, ELEMENTS ";
			
			// With no connection the method returns null instead of XML, and that null is what
			// Transform receives.
			SqlConnection conn=  DBAccess.Wspolne.GetConnection();
			if (conn == null) return null;
			try 
			{
				SqlCommand cmd = new SqlCommand();
				cmd.Connection = conn;
				cmd.CommandText = query_rozliczenia;
				// The outer XML read from the FOR XML result is appended after the prolog. When no
				// row matches, only the prolog remains, which Transform cannot load as a document.
				System.Xml.XmlReader reader = cmd.ExecuteXmlReader();
				while (reader.Read()) 
				{
					dane_xml += reader.ReadOuterXml(); 
				}
				reader.Close();
			}
			catch (System.Exception ex) 
			{
				// On a database error the message is shown to the user, and whatever text was
				// gathered so far is returned.
				MessageBox.Show(ex.Message);
				return dane_xml;
			}
			return dane_xml;
		}

		/// <summary>
		/// Follows the pattern of RozliczenieXML for one person from vKlienci, left-joined through
		/// tFirmaKlient to tFirma, so a person with no linked company still yields a row. The short
		/// codes in Płeć and cFormaPrawna become text, and unknown codes become empty strings.
		/// </summary>
		private string OsobaXML(int id)
		{
			string dane_xml =@"<?xml version=""1.0""?>";
			string query_osoby = "Select klient.Imię, klient.Nazwisko, klient.NazwiskoRodowe, "+
				"klient.ImięOjca, klient.ImięMatki, klient.DataUrodzenia, klient.MiejsceUrodzenia, "+
				"klient.RodzajDokumentu, klient.NumerDokumentu, "+
				"CASE klient.Płeć WHEN 'k' THEN 'kobieta' WHEN 'm' THEN 'mężczyzna' ELSE '' END AS 'Płeć', "+
				"klient.KodKrajuDokumentu, "+
				"klient.NIP, klient.Pesel, klient.Ulica, klient.Dom, klient.Lokal, "+
				"klient.KodPocztowy, klient.Miejscowość, klient.Poczta, klient.Powiat, "+
				"klient.Gmina, klient.Województwo, klient.Kraj, klient.Telefon, klient.Faks, "+
				"klient.Email, klient.NazwaUS, klient.Komentarz, "+
				"powiazanie.sPowiazanie, "+
				"firma.sNazwa_skr, firma.sNIP, "+
				"CASE firma.cFormaPrawna WHEN 'dg' THEN 'jednoosobowa działalność gospodarcza' WHEN 'sp' THEN 'spółka (cywilna, jawna, komandytowa)' "+
				"WHEN 'op' THEN 'osoba prawna' ELSE '' END AS 'FormaPrawna' "+
				"from vKlienci klient  "+
				"left join tFirmaKlient powiazanie on klient.id=powiazanie.id_klient "+
				"left join tFirma firma on firma.id=powiazanie.id_firma "+
				"where klient.id=" + id +
				" for XML AUTO, ELEMENTS";

			SqlConnection conn=  DBAccess.Wspolne.GetConnection();
			if (conn == null) return null;
			try 
			{
				SqlCommand cmd = new SqlCommand();
				cmd.Connection = conn;
				cmd.CommandText = query_osoby;
				System.Xml.XmlReader reader = cmd.ExecuteXmlReader();
				while (reader.Read()) 
				{
					dane_xml += reader.ReadOuterXml(); 
				}
				reader.Close();
			}
			catch (System.Exception ex) 
			{
				MessageBox.Show(ex.Message);
				return dane_xml;
			}
			return dane_xml;
		}

		/// <summary>
		/// Mirrors OsobaXML from the company side: one company from vFirmy, left-joined through
		/// tFirmaKlient to tKlient to include the linked people.
		/// </summary>
		private string FirmaXML(int id)
		{
			string dane_xml =@"<?xml version=""1.0""?>";
			string query_firmy = "Select firma.NazwaSkrócona, firma.Nazwa, firma.NIP, firma.Regon, "+
				"firma.Ulica, firma.Dom, firma.Lokal, firma.KodPocztowy, firma.Miejscowość, firma.Poczta, "+
				"firma.Powiat, firma.Gmina, firma.Województwo, firma.Kraj, firma.Telefon, firma.Faks, "+
				"firma.Email, firma.NazwaUS, firma.Komentarz, "+
				"powiazanie.sPowiazanie, "+
				"klient.sNazwisko, klient.sImie, klient.sNIP "+
				"from vFirmy firma  "+
				"left join tFirmaKlient powiazanie on firma.id=powiazanie.id_firma "+
				"left join tKlient klient on klient.id=powiazanie.id_klient "+
				"where firma.id=" + id +
				" for XML AUTO, ELEMENTS";

			SqlConnection conn=  DBAccess.Wspolne.GetConnection();
			if (conn == null) return null;
			try 
			{
				SqlCommand cmd = new SqlCommand();
				cmd.Connection = conn;
				cmd.CommandText = query_firmy;
				System.Xml.XmlReader reader = cmd.ExecuteXmlReader();
				while (reader.Read()) 
				{
					dane_xml += reader.ReadOuterXml(); 
				}
				reader.Close();
			}
			catch (System.Exception ex) 
			{
				MessageBox.Show(ex.Message);
				return dane_xml;
			}
			return dane_xml;
		}

		private string SimpleInput(int id)
		{
			string dane_xml;
			dane_xml = "<?xml version=\"1.0\"?>"+
				"\r\n\t\t\t\t<title>+id+\r\n\t\t\t\t</title>";
			return dane_xml;
		}

		private string SimpleXSL()
		{

			string dane_xslt;
			dane_xslt = "<xsl:stylesheet version=\"1.0\"\r\n\t\t\t\t"+
				"xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">\r\n\t\t\t<xsl:template match=\"title\">\r\n\t\t\t"+
				"bla bla (ale po transformacji xslt)\r\n\t\t\t</xsl:template>\r\n\t\t\t</xsl:stylesheet>";
			return dane_xslt;
		}

	}
}

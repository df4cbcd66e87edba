/*
 * Saves one settlement's declaration data as an XML file in a fixed subfolder of the user's
 * Personal folder. ZapiszEdeklaracje reads the name and XML text stored under id_rozl in
 * tRozliczenia, runs that XML through xsl\deklaracje.xsl beside the executable, and writes the
 * indented result to a file named after the stored name. Read and transform errors are reported in
 * message boxes rather than thrown.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Windows.Forms;
using DBAccess;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;


namespace JupiterPro
{
	/// <summary>
	/// Summary description for EDeklaracje.
	/// </summary>
	public class EDeklaracje
	{
		Hashtable deklaracje_all= new Hashtable();
		Hashtable deklaracje = new Hashtable();

		/// <summary>
		/// Must be set before ZapiszEdeklaracje runs; a null value is sent as DBNull, and id = NULL
		/// matches no row, which leads to the "Brak danych" message.
		/// </summary>
		public string id_rozl;
		public string rozl_data;
		public string rozl_export;

		public void ZapiszEdeklaracje()
		{
            string strDane = "";
            string strRozlDecl = "";

            string pelnaSciezka;
            string folder;

            SqlConnection cm = Wspolne.GetConnection();
            if (cm == null)
                return;
            SqlCommand cmd = new SqlCommand("select sNazwa, tDane from tRozliczenia where id=@id", cm);
            cmd.Parameters.AddWithValue("@id", (object)id_rozl ?? DBNull.Value);
            SqlDataReader r= null;
			try
			{
                r = cmd.ExecuteReader();
                // Only the first row is read; if none matches, both strings stay empty.
                if (r.Read())
                {
                    strRozlDecl = r.GetString(0);
                    strDane = r.GetString(1);
                }
            }
			catch (Exception ex)
			{
                Wspolne.HandleException(ex);
			}
			finally
			{
				if ((r != null) && (!r.IsClosed))
				{
					r.Close();
				}
			}

            // Empty when no row matched or reading failed, since the catch above only reports the
            // error and execution continues here.
            if (strDane == "")
            {
                MessageBox.Show("Brak danych", "Pobieranie danych deklaracji");
                return;
            }

           
            folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\Elfin\\Edeklaracje";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string nazwaPliku = "";
            string xslFile = Application.StartupPath + "\\xsl\\deklaracje.xsl";
            XmlTextWriter tw = null;
            try
            {
                XmlDocument docx = new XmlDocument();
                docx.XmlResolver = null;
                docx.LoadXml(strDane);
                // The data must have a rozldecldata element directly under its root; otherwise
                // nodex is null, the next line throws, and the catch reports it before the output
                // file is opened.
                XmlNode nodex = docx.DocumentElement.SelectSingleNode("rozldecldata");
                XmlNodeList deklaracjex = nodex.ChildNodes; //wszystkie deklaracje danej firmy

                // The same text is parsed again into an XPathDocument, which is what the transform
                // reads.
                XmlTextReader xrdr = new XmlTextReader(strDane, XmlNodeType.Document, null);
                xrdr.XmlResolver = null;
                XPathDocument xdoc = new XPathDocument(xrdr);
                XslTransform xt = new XslTransform();

                nazwaPliku = strRozlDecl;
                pelnaSciezka = folder + "\\" + nazwaPliku + ".xml";
                // The stored name becomes the file name, so an existing file with that name is
                // replaced.
                tw = new XmlTextWriter(pelnaSciezka, null);
                tw.Formatting = Formatting.Indented;

                xt.Load(xslFile);
                xt.Transform(xdoc, null, tw, null);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return;
            }
            finally
            {
                // Also after a failed transform, so the file is not left open.
                if (tw != null)
                    tw.Close();
            }
            MessageBox.Show("Deklarację zapisano", "Zapis deklaracji");
        }
    }
}

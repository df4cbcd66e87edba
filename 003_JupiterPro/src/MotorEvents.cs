/*
 * Answers the form engine's requests for outside data, chosen by the provider name NazwaEx and the
 * Operation it is paired with. It can show a help message from the script year's help XML, open a
 * partner page or a web address, load an archived return and read its PIT-11 fields, and read a
 * value back from the engine's own user data. It also stores the default OPP choice, returns batch
 * financial data and reads e-filing receipt (UPO) values. The fields are shared with GetExVar and
 * the registry helpers in the other parts of this class. Dialogs and archives set by one call stay
 * for the next, so some requests depend on an earlier token having run. Any request that no branch
 * recognises returns "".
 */
namespace JupiterPro
{
	using System;
	using System.Windows.Forms;
	using System.Xml;
	using Microsoft.Win32;
    using System.Diagnostics;
    using DBAccess;

	public partial class MotorEvents
	{
		/// <summary>
		/// The picker and lookup forms below stay null until a GetExVar token first needs them, and
		/// are then reused, so a value chosen in one dialog can still be read by a later token.
		/// </summary>
		private WybierzOsobe wybierz_osobe;
		private WybierzFirme wybierz_firme;
        private Urzedy urz;
        private OPP opp;
        private Kraje kraje;
        /// <summary>
        /// Replaced by a new window on every help or partner-page request, so only the latest
        /// window is referenced here.
        /// </summary>
        private PomocFrm pomoc;
        /// <summary>
        /// Filled only by the "seria" token and read by the "finansowe" provider of Import.
        /// </summary>
        private RozliczenieSeryjne seria;
        
        /// <summary>
        /// The archive read by the yNN field tokens and the PIT-11 fields. It is null until a load
        /// happens, and the "pit_11" request with an empty RetTyp resets it before loading again.
        /// </summary>
        private DaneRozliczenia arch_new;
        // the MF export file the MF tokens read, apart from the archived returns in arch_new
        private DaneRozliczenia arch_mf;

        /// <summary>
        /// Both objects live as long as this class, and GetExVar resets their Id at the start of
        /// every call.
        /// </summary>
        private KlientData klient = new KlientData();
        private FirmaData firma = new FirmaData(); 
		
		private string oppKRS = "";
		private string oppNazwa = "";

        /// <summary>
        /// A value of -1 means "no override", so GetExVar uses the engine window's current ids
        /// instead. The "osoba", "wlasciciel" and "firma" tokens set these fields.
        /// </summary>
        private int alt_klient_id = -1;
        private int alt_firma_id = -1;

        public MotorEvents() { }

        // Metoda Import jest wywoływana we wszystkich przypadkach, gdy
        // działanie dokumentu pliku rozliczeniowego w środowisku dynamicznym
        // wymaga odwołania do danych zewnętrznych
		private string id_arch = "";

		/// <summary>
		/// NazwaEx and Operation are compared in lower case, so the caller's letter case does not
		/// matter. RetTyp and Data4 to Data8 carry each branch's own arguments. The ifs are tested
		/// one after another, and retVal stays "" unless a branch sets it.
		/// </summary>
		public string Import(string NazwaEx, string Operation,
			string RetTyp, string Data4, string Data5, string Data6, string Data7, string Data8)
		{
            string retVal = "";
            // Operation na wejściu może zawierać różne dane w zależności od
            // nazwy dostawcy danych (NazwaEx)
            
            if (NazwaEx.ToLower() == "komunikat" &&
                Operation.ToLower() == "pomoc")
            {
                // Only the "id" form of a help request is handled, and Data4 carries the id of the
                // message to show.
                if (RetTyp.ToLower() == "id")
                {
                    try
                    {
                        XmlDocument _pomoc_xml = new XmlDocument();
                        // The file name ends with the script year from the engine window, so each
                        // year reads its own help file from the skrypty folder under the
                        // application directory.
                        _pomoc_xml.Load(Application.StartupPath + "\\skrypty\\rozliczenie_pomoc_" + Explorer.OknoMotoru.sRokSkryptu + ".xml");
                        
                        // Data4 is placed into the XPath as the id attribute value. A message
                        // whose node is missing or has no text shows nothing.
                        XmlNode komunikat = _pomoc_xml.SelectSingleNode("//komunikaty/komunikat[(@id='" + Data4 + "')]");

                        if ( komunikat != null && komunikat.InnerText != "" )
                        {
                            string tytul = "Pomoc";

                            // An optional tytul attribute replaces the default window title
                            // "Pomoc".
                            if (komunikat.Attributes.GetNamedItem("tytul") != null)
                            {
                                tytul = komunikat.Attributes.GetNamedItem("tytul").InnerText;
                            }

                            pomoc = new PomocFrm();
                            pomoc.Text = tytul;
                            // InnerXml is passed rather than InnerText, so markup inside the
                            // message reaches the help window. Show is not modal, so the engine
                            // carries on while the window is open.
                            pomoc.ShowHelp(komunikat.InnerXml);
                            pomoc.Show(); 
                        }
                    }
                    catch (Exception ex)
                    {
                        // A missing file, bad XML or a window failure is shown with the full
                        // exception text, and the request still returns "".
                        MessageBox.Show(ex.ToString());
                    }
                }
            }            

            if (NazwaEx.ToLower() == "external_page" &&
                Operation.ToLower() == "id")
            {
                // Each of the four known partner ids opens the same kind of window on the page
                // named by the lower-cased RetTyp. Any other id does nothing and returns "".
                if (RetTyp.ToLower() == "partner2008_1")
                {
                    try
                    {
                        pomoc = new PomocFrm();
                        pomoc.Text = "Przekaż 1% podatku";
                        pomoc.ShowHtmlPage(RetTyp.ToLower());
                        pomoc.Show();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }

                if (RetTyp.ToLower() == "partner2009_1")
                {
                    try
                    {
                        pomoc = new PomocFrm();
                        pomoc.Text = "Przekaż 1% podatku";
                        pomoc.ShowHtmlPage(RetTyp.ToLower());
                        pomoc.Show();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }

                if (RetTyp.ToLower() == "partner2010_3")
                {
                    try
                    {
                        pomoc = new PomocFrm();
                        pomoc.Text = "Przekaż 1% podatku";
                        pomoc.ShowHtmlPage(RetTyp.ToLower());
                        pomoc.Show();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }

                if (RetTyp.ToLower() == "partner2011_1")
                {
                    try
                    {
                        pomoc = new PomocFrm();
                        pomoc.Text = "Przekaż 1% podatku";
                        pomoc.ShowHtmlPage(RetTyp.ToLower());
                        pomoc.Show();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }
            }

            if (NazwaEx.ToLower() == "external_page" &&
                Operation.ToLower() == "tekst")
            {
                Uri adres;
                // RetTyp is handed to the shell only when it parses as an absolute http or https
                // address. A relative path or another scheme is ignored, and the result is ""
                // either way.
                if (Uri.TryCreate(RetTyp, UriKind.Absolute, out adres) &&
                    (adres.Scheme == Uri.UriSchemeHttp || adres.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(adres.AbsoluteUri);
                }
            }

            if (NazwaEx.ToLower() == "rozliczenie" &&
                Operation.ToLower() == "pit_11_check")
            {
                // Returns "1" when the engine window's CheckArchFirst reports true, and ""
                // otherwise.
                if (Explorer.OknoMotoru.CheckArchFirst())
                {
                    retVal = "1";
                }
            }

			if (NazwaEx.ToLower() == "rozliczenie" &&
                Operation.ToLower() == "pit_11" )
			{
                // An empty RetTyp is the load step. It drops the old archive, has the window look
                // up the archive id, and loads that archive; "1" means the load succeeded. Any
                // other RetTyp reads that field from the archive loaded earlier.
                if (RetTyp == "")
                {
                    arch_new = null;

                    Explorer.OknoMotoru.CheckArch();
                    id_arch = Explorer.OknoMotoru.id_arch;

                    // No archive found leaves arch_new null, so later field reads in this branch
                    // return "".
                    if (id_arch != "")
                    {
                        arch_new = new DaneRozliczenia();
                        
                        try
                        {
                            arch_new.Load(id_arch);
                            retVal = "1";
                        }
                        catch (System.Exception e)
                        {
                            // If Load throws, arch_new is still set but retVal stays "", so later
                            // field reads go to whatever the archive holds.
                            Wspolne.HandleException(e);
                        }
                    }
                }
                else
                {
                    retVal = arch_new != null ? arch_new.GetDane(RetTyp) : "";
                }
			}

			if (NazwaEx.ToLower() == "getvalue")
			{
				XmlDocument doc_user = new XmlDocument();
				// The engine hands its current user data over as an XML string, and it is parsed
				// anew on every request.
				doc_user.LoadXml(Explorer.OknoMotoru.MotorGetUserData());

				// Data4 names the decldata section and Data5 the var inside it. For example, "A"
				// and "B" select rozl/rozldecldata/decldata[@name='A']/var[@name='B']. A missing
				// node gives "".
				retVal = doc_user.SelectSingleNode("rozl/rozldecldata/decldata[@name='" + Data4 + "']/var[@name='" + Data5 + "']") == null ? "" : doc_user.SelectSingleNode("rozl/rozldecldata/decldata[@name='" + Data4 + "']/var[@name='" + Data5 + "']").InnerText;
			}

            if (NazwaEx.ToLower() == "opp_domyslne")
            {
                // Data4, Data5 and Data6 are saved in that order as krs, nazwa and beneficjent.
                // GetExVar's oppDefault tokens read them back later.
                SetRegValue(Data4, Data5, Data6);
            }
            else
            if (NazwaEx.ToLower() == "finansowe")
            {
                // seria is set only by the "seria" token in GetExVar; asking for "finansowe"
                // before that gives "".
                if (seria != null && seria.sdDaneFinansowe != null)
                {
                    // RetTyp is the key looked up in the batch's financial data.
                    retVal = seria.sdDaneFinansowe[RetTyp];
                }
            }

            if (NazwaEx.ToLower() == "dane_upo")
            {
                // Receipt data is read only for a return that has been saved (a positive id) and
                // only when the window reports that e-declarations exist; otherwise the result is
                // "".
                if (Explorer.OknoMotoru.IdRozliczenia > 0 && Explorer.OknoMotoru.EdeklaracjeExist())
                {
                    Paka.Rozliczenie rozl = new Paka.Rozliczenie(Explorer.OknoMotoru.IdRozliczenia.ToString(), Wspolne.GetConnection());

				    if (rozl.IsReady())
				    {
                        // An empty Operation is passed on as null, which is what the UPO_ tokens
                        // in GetExVar also pass.
                        if (Operation == "") Operation = null;

                     	// The first four characters of RetTyp are dropped, the same way the UPO_
                     	// tokens strip their prefix, so a RetTyp of "UPO_X" asks for "X".
                     	retVal = rozl.GetUpoVal(Operation, RetTyp.Substring(4));
                    }
                }
            }
			return retVal;
		}
	}
}

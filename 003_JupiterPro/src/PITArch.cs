/*
 * Reads values from two kinds of XML files chosen by the user and hands them out by key. Load
 * takes one blank from a saved form history file, reads identity and address fields from the
 * visible PIT-36, PIT-37 or PIT-28 pages and several sums from PIT-D pages, and stores them all as
 * strings in dane for GetDane and ShowDane. LoadMF builds a key-to-label map and opens an export
 * file with an eksport root; WybierzFirme then lets the user pick a firm, and GetDaneMF reads
 * labelled values for that firm. LoadMF must return 1 before WybierzFirme or GetDaneMF use MFDoc.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml.XPath;
using System.Xml.Xsl;
/// <summary>
/// Summary description for PITArch.
/// </summary>
namespace JupiterPro
{
    /// <summary>
    /// Keeps the read data in its fields between calls, so one instance serves one form file
    /// through Load and one export file through LoadMF, WybierzFirme and GetDaneMF.
    /// </summary>
    public class PITArch
    {
        /// <summary>
        /// Filled only by Load; StringDictionary keys are case-insensitive and Add throws on a key
        /// already present, so a second Load on the same instance fails at its first entry.
        /// </summary>
        private StringDictionary dane = new StringDictionary();
        /// <summary>
        /// Null until LoadMF picks a file; WybierzFirme may replace it with the document returned
        /// by its dialog.
        /// </summary>
        public XmlDocument MFDoc = null;
        /// <summary>
        /// Maps the MF_ keys used by GetDaneMF to the nazwa attribute of the matching wielkosc
        /// element in the export file.
        /// </summary>
        private Hashtable mapa = new Hashtable();
        /// <summary>
        /// One-based position of the chosen firm under eksport/firmy, with 0 meaning none; it
        /// survives between WybierzFirme calls so the previous choice is preselected.
        /// </summary>
        private int nr_firmy = 0;
        /// <summary>
        /// Path of the last file chosen in LoadMF, shown in the firm dialog.
        /// </summary>
        private string nazwa_pliku = "";

        /// <summary>
        /// Shows an open-file dialog and, if a file is chosen, fills dane; cancelling leaves dane
        /// untouched. Nothing here catches exceptions, so an unreadable file, a missing
        /// znp/blankHistory/blankForms path or a non-numeric amount propagates to the caller,
        /// possibly after some keys were already added.
        /// </summary>
        public void Load()
        {
            OpenFileDialog of = new OpenFileDialog();
            of.Title = "Otwórz plik ";
            if (DialogResult.OK == of.ShowDialog())
            {
                string currFile = of.FileName;
                XmlDocument xmlPIT_39 = new XmlDocument();
                xmlPIT_39.XmlResolver = null;

                xmlPIT_39.Load(currFile);

                XmlNode nodeRoot = xmlPIT_39.SelectSingleNode("znp/blankHistory/blankForms");
                // Only the last child of blankForms is read; earlier children are ignored.
                XmlNode nodeBlanks = nodeRoot.LastChild;
                XmlNode node1;
                XmlNode node2;
                XmlNode node3;
                string stemp1 = "";
                string stemp2 = "";
                string stemp3 = "";
                string stemp4 = "";
                // Each personal field is looked up on the first page of PIT-36 and of PIT-37, and
                // only on pages marked visible='true', so a hidden page counts as absent.
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p12']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p12']");
                // Czytaj prefers the PIT-36 value, then PIT-37; for example, with no visible
                // PIT-36 page but a PIT-37 field p12 holding X, nazwisko becomes X.
                dane.Add("nazwisko", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p24']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p24']");
                // The _mal keys are read only from the PIT-36 and PIT-37 pages, never from PIT-28,
                // whose slot in Czytaj is passed as null.
                dane.Add("nazwisko_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p13']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p13']");
                dane.Add("imie", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p25']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p25']");
                dane.Add("imie_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p21']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p21']");
                // Where PIT-28 has the same field, its first page is the third source, under its
                // own field number (here p16 against p21 on the other two forms).
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p16']");
                dane.Add("miejscowosc", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p33']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p33']");
                dane.Add("miejscowosc_mal", Czytaj(node1, node2, null));
                // The NIP is kept in four separate keys, nip1 to nip4, one per form field p1_1 to
                // p1_4; nothing joins them here.
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p1_1']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p1_1']");
                dane.Add("nip1", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p1_2']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p1_2']");
                dane.Add("nip2", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p1_3']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p1_3']");
                dane.Add("nip3", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p1_4']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p1_4']");
                dane.Add("nip4", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p2_1']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p2_1']");
                dane.Add("nip1_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p2_2']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p2_2']");
                dane.Add("nip2_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p2_3']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p2_3']");
                dane.Add("nip3_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p2_4']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p2_4']");
                dane.Add("nip4_mal", Czytaj(node1, node2, null));
                // Stored as three separate keys, from p14_1 to p14_3 or PIT-28's p8_1 to p8_3.
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p14_1']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p14_1']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p8_1']");
                dane.Add("urdzien", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p14_2']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p14_2']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p8_2']");
                dane.Add("urmiesiac", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p14_3']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p14_3']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p8_3']");
                dane.Add("urrok", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p26_1']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p26_1']");
                dane.Add("urdzien_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p26_2']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p26_2']");
                dane.Add("urmiesiac_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p26_3']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p26_3']");
                dane.Add("urrok_mal", Czytaj(node1, node2, null));
                // kraj exists only on PIT-28, so with no visible PIT-28 page it is an empty
                // string.
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p9']");
                dane.Add("kraj", Czytaj(null, null, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p15']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p15']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p10']");
                dane.Add("wojewodztwo", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p27']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p27']");
                dane.Add("wojewodztwo_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p16']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p16']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p11']");
                dane.Add("powiat", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p28']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p28']");
                dane.Add("powiat_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p17']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p17']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p12']");
                dane.Add("gmina", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p29']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p29']");
                dane.Add("gmina_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p18']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p18']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p13']");
                dane.Add("ulica", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p30']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p30']");
                dane.Add("ulica_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p19']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p19']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p14']");
                dane.Add("dom", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p31']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p31']");
                dane.Add("dom_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p20']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p20']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p15']");
                dane.Add("lokal", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p32']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p32']");
                dane.Add("lokal_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p22']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p22']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p17']");
                dane.Add("kod", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p34']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p34']");
                dane.Add("kod_mal", Czytaj(node1, node2, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p23']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p23']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 1/4' and @visible='true']/fieldContent[@name='p18']");
                dane.Add("poczta", Czytaj(node1, node2, node3));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 1/4' and @visible='true']/fieldContent[@name='p35']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 1/3' and @visible='true']/fieldContent[@name='p35']");
                dane.Add("poczta_mal", Czytaj(node1, node2, null));
               
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p43']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p46']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                // Sum of fields p43 and p46, for example 1200.50 + 300 gives "1500.5"; the amounts
                // are read and written with a decimal point whatever the regional settings.
                // Convert.ToString drops trailing zeros.
                dane.Add("oddoch_wydatki_poprzednie", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p57']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p59']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                // The same p57 + p59 sum is also stored under wyn_jed_oddoch_poprzednie,
                // wyn_wiecej_oddoch_poprzednie and poprz_faktyczne, each time read again from the
                // file.
                dane.Add("oddoch_fakt", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p50']");
                // Single-field values such as this one are stored as read, without the "0"
                // substitution, so a missing p50 gives an empty string.
                dane.Add("kredytbud_wydatki", Czytaj(node1, null, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p52']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p54']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                // p52 + p54; for example 2000 and 500.25 give "2500.25".
                dane.Add("kredytbud_kredyt_poprzednie", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p57']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p59']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                // p42 and p43 go into stemp3 and stemp4 for the difference subtracted below, while
                // p57 and p59 from above are still in stemp1 and stemp2.
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p42']");
                stemp3 = Czytaj(node1, null, null);
                if (stemp3 == "")
                {
                    stemp3 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p43']");
                stemp4 = Czytaj(node1, null, null);
                if (stemp4 == "")
                {
                    stemp4 = "0";
                }
                // p57 + p59 - (p42 - p43); for example 1000 + 500 - (800 - 300) gives "1000". A
                // p43 larger than p42 makes the result larger than p57 + p59.
                dane.Add("wczesniej_oddoch", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture) - (System.Convert.ToDouble(stemp3, CultureInfo.InvariantCulture) - System.Convert.ToDouble(stemp4, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));

                // p38 is read from PIT-D page 1/4, while p39 below comes from page 2/4.
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 1/4' and @visible='true']/fieldContent[@name='p38']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p39']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                // p38 + p39; wyn_wiecej_wydatki_poprzednie further down repeats this same sum.
                dane.Add("wyn_jed_wydatki_poprzednie", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p57']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p59']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                dane.Add("wyn_jed_oddoch_poprzednie", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p49']");
                // p49 is stored as read, and wiecej_kredyt_wydatki below reads the same field.
                dane.Add("jed_kredyt_wydatki", Czytaj(node1, null, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p51']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p53']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                // p51 + p53, repeated later as wiecej_kredyt_kredyt.
                dane.Add("jed_kredyt_kredyt", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 1/4' and @visible='true']/fieldContent[@name='p38']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p39']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                dane.Add("wyn_wiecej_wydatki_poprzednie", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p57']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p59']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                dane.Add("wyn_wiecej_oddoch_poprzednie", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p49']");
                dane.Add("wiecej_kredyt_wydatki", Czytaj(node1, null, null));
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p51']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p53']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                dane.Add("wiecej_kredyt_kredyt", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

                // Unlike the personal fields, this value comes from later pages, with a different
                // field number on each form: PIT-36 p193, PIT-37 p121, PIT-28 p71.
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-36 4/4' and @visible='true']/fieldContent[@name='p193']");
                node2 = nodeBlanks.SelectSingleNode("formContent[@name='pit-37 3/3' and @visible='true']/fieldContent[@name='p121']");
                node3 = nodeBlanks.SelectSingleNode("formContent[@name='pit-28 3/4' and @visible='true']/fieldContent[@name='p71']");
                dane.Add("poprz_odpodatku", Czytaj(node1, node2, node3));

                // p41 and p47 are stored as read, so either may be an empty string.
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p41']");
                dane.Add("poprz_wynajem", Czytaj(node1, null, null));

                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p47']");
                dane.Add("poprz_oddochodubud", Czytaj(node1, null, null));

                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p57']");
                stemp1 = Czytaj(node1, null, null);
                if (stemp1 == "")
                {
                    stemp1 = "0";
                }
                node1 = nodeBlanks.SelectSingleNode("formContent[@name='pit-d 2/4' and @visible='true']/fieldContent[@name='p59']");
                stemp2 = Czytaj(node1, null, null);
                if (stemp2 == "")
                {
                    stemp2 = "0";
                }
                dane.Add("poprz_faktyczne", System.Convert.ToString(System.Convert.ToDouble(stemp1, CultureInfo.InvariantCulture) + System.Convert.ToDouble(stemp2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Returns 1 when a file with an eksport root element was loaded into MFDoc and 0
        /// otherwise: on cancel, on a load error, which is swallowed without a message, and on a
        /// wrong root, which shows a warning.
        /// </summary>
        public int LoadMF()
        {
            // The map is filled anew on every call.
            mapa.Clear();
            // Hashtable.Add throws on an existing key, so without the Clear above a second call
            // would fail here. The labels must equal the nazwa attributes of wielkosc elements
            // exactly, Polish letters included, for GetDaneMF to find them.
            mapa.Add("MF_nip", "NIP");
            mapa.Add("MF_regon", "Regon");
            mapa.Add("MF_nazwa", "nazwa");
            mapa.Add("MF_miejsce", "lokalizacja");
            mapa.Add("MF_udzial", "udział");
            mapa.Add("MF_przychody", "przychody");
            mapa.Add("MF_koszty", "koszty");
            mapa.Add("MF_opis", "opis działalności");
            mapa.Add("MF_rodzaj", "rodzaj działalności");
            mapa.Add("MF_sposob", "sposób rozliczania podatku dochodowego");
            mapa.Add("MF_skladki_spoleczne", "składki społeczne");
            mapa.Add("MF_skladki_zdrowotne", "składki zdrowotne");
            mapa.Add("MF_zaliczki_podatek", "należne zaliczki podatku dochodowego");
            #region OpenFile
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.CheckFileExists = true;
            openFile.Title = "Proszę wskazać plik z danymi";
            // The filter offers .mfexp files first, then .xml, then all files; the content check
            // below does not depend on the extension.
            openFile.Filter = "Pliki danych MF *.mfexp |*.mfexp|Pliki danych MF *.xml |*.xml|Wszystkie pliki *.* |*.*";
            if (DialogResult.OK == openFile.ShowDialog())
            {
                // nazwa_pliku and MFDoc are replaced before loading, so after a failed load they
                // refer to the new path and the new document, not to the previous export.
                nazwa_pliku = openFile.FileName;
                MFDoc = new XmlDocument();
                MFDoc.XmlResolver = null;
                XmlNode nodeRoot = null;
                try
                {
                    MFDoc.Load(nazwa_pliku);
                    // Only the root name is checked; the firmy and dane children are looked up
                    // later and may still be missing.
                    nodeRoot = MFDoc.SelectSingleNode("eksport");
                    if (nodeRoot == null)
                    {
                        MessageBox.Show("Wybrany plik nie jest poprawnym plikiem z danymi MF", "Uwaga!");
                        return 0;
                    }
                }
                catch (Exception)
                {
                    return 0;
                }
                return 1;
            }
            else
                return 0;
            #endregion
            
        }
        /// <summary>
        /// Must be called after LoadMF returned 1, since it reads MFDoc. Fills the WybierzMF list
        /// with one row per child of eksport/firmy, shows it modally and takes the chosen number
        /// from the dialog. Returns 1 if a firm was chosen and 0 otherwise; the number itself is
        /// kept in nr_firmy for GetDaneMF.
        /// </summary>
        public int WybierzFirme()
        {
            // If the export has no eksport/firmy element, nodeRoot is null and the loop below
            // throws.
            XmlNode nodeRoot = MFDoc.SelectSingleNode("eksport/firmy");
            WybierzMF wybrfirm = new WybierzMF();
            ListViewItem pozycja;
            int i = 0;
            // Each child is cast to XmlElement, and each must contain wielkosc entries named nazwa
            // and rodzaj działalności, or reading InnerText below throws.
            foreach (XmlElement node in nodeRoot)
            {
                i++;
                pozycja = new ListViewItem();
                // The tag holds the one-based position, the numbering GetDaneMF uses with
                // position() on firma elements, so the two agree only when every child of
                // eksport/firmy is a firma.
                pozycja.Tag = i;
                pozycja.Text = node.SelectSingleNode("wielkosc[@nazwa='nazwa']").InnerText;
                pozycja.SubItems.Add(node.SelectSingleNode("wielkosc[@nazwa='rodzaj działalności']").InnerText);
                wybrfirm.listView1.Items.Add(pozycja);
                // Reselects the firm chosen in an earlier call; with nr_firmy 0 nothing is
                // preselected because i starts at 1.
                if (i == nr_firmy)
                {
                    wybrfirm.listView1.Items[i - 1].Selected = true;
                    wybrfirm.listView1.Select();
                }
            }
            string linia1 = "";
            string linia2 = "";
            // i counts the rows added, so i > 0 means at least one firm is listed and the OK
            // button can be used.
            if (i > 0)
            {
                wybrfirm.button1.Enabled = true;
                linia1 = "Znaleziono następujące firmy w pliku z danymi:";
                linia2 = "Wybierz firmę  i naciśnij 'OK'";
                wybrfirm.label1.ForeColor = System.Drawing.Color.Black;
            }
            else
            {
                wybrfirm.button1.Enabled = false;
                linia1 = "Nie znaleziono firm w pliku z danymi:";
                linia2 = "Naciśnij 'Cancel'";
                wybrfirm.label1.ForeColor = System.Drawing.Color.Red;
            }
            wybrfirm.textBox1.Text = nazwa_pliku;
            wybrfirm.label1.Text = linia1;
            wybrfirm.label2.Text = linia2;
            wybrfirm.ShowDialog();
            // The dialog may hand back its own document, which then replaces MFDoc; a null leaves
            // the loaded one in place.
            if (wybrfirm.MFDoc != null)
                MFDoc = wybrfirm.MFDoc;
            // Whatever the dialog reports, 0 included, overwrites the earlier choice.
            nr_firmy = wybrfirm.nr_firmy;
            wybrfirm.Dispose();
            // If the dialog reports 3, nr_firmy becomes 3 and the method returns 1; if it reports
            // 0, the method returns 0.
            if (nr_firmy != 0)
            {
                return 1;
            }
            else
            {
                return nr_firmy;
            }
        }
        /// <summary>
        /// Looks up one value by an MF_ key from LoadMF's map and returns its text, or an empty
        /// string when nothing matches. The XPath unions a shared entry under eksport/dane with the
        /// chosen firm's entry; SelectSingleNode returns the first match in document order, so
        /// whichever appears earlier in the file wins.
        /// </summary>
        public string GetDaneMF(string var)
        {
            // For example, with var MF_nip and nr_firmy 2 the query is
            // eksport/dane/wielkosc[@nazwa='NIP'] |
            // eksport/firmy/firma[position()='2']/wielkosc[@nazwa='NIP']; position() is compared
            // as a number, so '2' picks the second firma. With nr_firmy 0 only the eksport/dane
            // part can match, since position() starts at 1.
            XmlNode node = MFDoc.SelectSingleNode("eksport/dane/wielkosc[@nazwa='"+ mapa[var] + "'] | eksport/firmy/firma[position()='"+nr_firmy+"']/wielkosc[@nazwa='" + mapa[var] + "']");
            if (node != null)
                return node.InnerText;
            else
                return "";
        }
        /// <summary>
        /// Returns the value Load stored under sid; the key is matched case-insensitively and an
        /// unknown key gives null, not an empty string.
        /// </summary>
        public string GetDane(string sid)
        {
            return dane[sid];
        }
        /// <summary>
        /// Lists every entry of dane as key:value lines, each ending with a newline; keys come out
        /// in lower case because StringDictionary stores them that way, and the order is not
        /// sorted.
        /// </summary>
        public string ShowDane()
        {
            string wynik = "";
            foreach (DictionaryEntry de in dane)
            {
                wynik += de.Key + ":" + de.Value + "\n";
            }

            return wynik;
        }
        /// <summary>
        /// Returns the InnerText of the first non-null node in the order given, or an empty string
        /// when all three are null; for example Czytaj(null, b, c) returns b's text even when c is
        /// also present. A node that exists but is empty also gives an empty string, and the later
        /// nodes are not consulted.
        /// </summary>
        public static string Czytaj(XmlNode wezel1, XmlNode wezel2, XmlNode wezel3)
        {
            string wynik = "";
            if (wezel1 != null)
                wynik = wezel1.InnerText;
            else
                if (wezel2 != null)
                    wynik = wezel2.InnerText;
                else
                    if (wezel3 != null)
                        wynik = wezel3.InnerText;
            return wynik;
        }
    }
}

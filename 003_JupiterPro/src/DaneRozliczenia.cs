/*
 * Holds the data for one settlement from two sources. Load reads name/value pairs from the
 * tDaneRozliczenia table, and GetDane and ShowDane serve them. LoadMF fills the map from MF_ keys
 * to wielkosc names and loads an XML file the user picks. WybierzMF lets the user choose one
 * company from that file, and GetDaneMF then reads values from the shared dane section or from
 * that company. The calls must come in that order, because GetDaneMF needs both the map and the
 * document.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DBAccess;

namespace JupiterPro
{
	public class DaneRozliczenia
	{
        /// <summary>
        /// Replaced by LoadMF for each chosen file, and by WybierzMF when its dialog supplies a
        /// document.
        /// </summary>
        public System.Xml.XmlDocument MFDoc;//dokument z danymi MF

        /// <summary>
        /// StringDictionary stores keys lowercased, so lookups ignore case; for a repeated name the
        /// first value read is kept.
        /// </summary>
        private System.Collections.Specialized.StringDictionary sdDane = new System.Collections.Specialized.StringDictionary();
        /// <summary>
        /// Maps the MF_ keys used by callers to the nazwa attribute of wielkosc elements; filled by
        /// LoadMF.
        /// </summary>
        System.Collections.Hashtable mapa = new Hashtable();

        /// <summary>
        /// 1-based position of the chosen company; 0 means none, and then GetDaneMF only matches
        /// the shared dane section.
        /// </summary>
        int nr_firmy=0;//numer wybranej firmy w pliku

        string nazwa_pliku="";


		public DaneRozliczenia()
		{
		}


        /// <summary>
        /// Reads every row for the settlement id into sdDane; an empty id or a missing connection
        /// returns with nothing loaded.
        /// </summary>
        public void Load( string id_rozl)
        {
            if (id_rozl == ""){
                return;
            }
            System.Data.SqlClient.SqlCommand cmd=null;
            System.Data.SqlClient.SqlDataReader odczyt=null;
            System.Data.SqlClient.SqlConnection cn;
            string rodz="";
            string war="";
            string nazwa="";

            cn = Wspolne.GetConnection();
            if (cn == null)
                return;


            try
            {

                // Convert.ToInt32 throws FormatException for a non-numeric id, and only
                // SqlException is caught, so it leaves the method after the finally block runs.
                // Integer and money columns are cast to text so every value is read as a string.
                string komenda = "SELECT c_typ,s_nazwa,s_wartosc,cast(i_wartosc as varchar(100)) i,cast(m_wartosc as varchar(100)) m FROM tDaneRozliczenia where id_rozl="
                       + Convert.ToInt32(id_rozl);

                cmd = new SqlCommand(komenda, cn);

                odczyt = cmd.ExecuteReader();


                while (odczyt.Read())
                {
                  nazwa = odczyt.GetString(1);
                  rodz = odczyt.GetString(0);
                  rodz = rodz.Trim().ToLower();
                  // c_typ picks the column holding the value: for t the text is kept as is, while
                  // for i and m the cast value is trimmed and lowercased.
                  switch (rodz){
                   case "t":
                             if(odczyt.IsDBNull(2))
                                war="";
                             else
                                war = odczyt.GetString(2);
                           break;
                   case "i":
                             if(odczyt.IsDBNull(3))
                                war="";
                             else
                                war = odczyt.GetString(3);
                                war=war.Trim().ToLower();
                           break;
                   case "m":
                             if(odczyt.IsDBNull(4))
                                war="";
                             else
                                war =odczyt.GetString(4);
                                war=war.Trim().ToLower();
                           break;

                  }
                   // A stored literal (null) is treated as an empty value.
                   if (war == "(null)")
                   { war=""; }
                   // A duplicate name keeps the first value read.
                   if (!sdDane.ContainsKey(nazwa))
                   {
                      sdDane.Add(nazwa,war);
                   }

                   }

                }
            catch (System.Data.SqlClient.SqlException sqlE)
            {
                DBAccess.Wspolne.HandleException(sqlE);
                return;
            }
            finally
            {

                try
                {
                    // Closes the reader and drops the references; an error raised here is passed
                    // to HandleException instead of being thrown.
                    if (odczyt != null && !odczyt.IsClosed)
                        odczyt.Close();
                    odczyt = null;
                    if (cmd != null)
                        cmd.Connection = null;
                    cmd = null;
                    cn = null;
                }
                catch (System.Exception ex)
                {
                    DBAccess.Wspolne.HandleException(ex);
                }
            }

        }


        /// <summary>
        /// Returns null when the name was not loaded; the lookup ignores case.
        /// </summary>
        public string GetDane( string sid)
        {
            return sdDane[sid];
        }

        /// <summary>
        /// Hashtable.Add throws on a duplicate key, so a second call on the same instance throws
        /// before the dialog opens. Returns 1 when a file was chosen, parsed and has an eksport
        /// root, otherwise 0.
        /// </summary>
        public int LoadMF()
        {
            mapa.Add("MF_nip","NIP");
            mapa.Add("MF_regon","Regon");
            mapa.Add("MF_nazwa","nazwa");
            mapa.Add("MF_miejsce","lokalizacja");
            mapa.Add("MF_udzial","udział");
            mapa.Add("MF_przychody","przychody");
            mapa.Add("MF_koszty","koszty");
            mapa.Add("MF_opis","opis działalności");
            mapa.Add("MF_rodzaj_dzialalnosci","rodzaj działalności");
            mapa.Add("MF_sposob_rozl_pod_doch","sposób rozliczania podatku dochodowego");
            mapa.Add("MF_skladki_spoleczne","składki społeczne");
            mapa.Add("MF_skladki_zdrowotne","składki zdrowotne");
            mapa.Add("MF_zaliczki_podatek","należne zaliczki podatku dochodowego");
            mapa.Add("MF_kwartalRozliczeniowy","kwartalRozliczeniowy");
            mapa.Add("MF_miesiacRozliczeniowy","miesiacRozliczeniowy");
            mapa.Add("MF_nazwiskoPodatnika","nazwiskoPodatnika");
            mapa.Add("MF_imiePodatnika","imiePodatnika");
            mapa.Add("MF_czestoscZaliczek","czestoscZaliczek");

            mapa.Add("MF_ryczalt_01","Ryczalt_do_zaplaty_1");
            mapa.Add("MF_ryczalt_02","Ryczalt_do_zaplaty_2");
            mapa.Add("MF_ryczalt_03","Ryczalt_do_zaplaty_3");
            mapa.Add("MF_ryczalt_04","Ryczalt_do_zaplaty_4");
            mapa.Add("MF_ryczalt_05","Ryczalt_do_zaplaty_5");
            mapa.Add("MF_ryczalt_06","Ryczalt_do_zaplaty_6");
            mapa.Add("MF_ryczalt_07","Ryczalt_do_zaplaty_7");
            mapa.Add("MF_ryczalt_08","Ryczalt_do_zaplaty_8");
            mapa.Add("MF_ryczalt_09","Ryczalt_do_zaplaty_9");
            mapa.Add("MF_ryczalt_10","Ryczalt_do_zaplaty_10");
            mapa.Add("MF_ryczalt_11","Ryczalt_do_zaplaty_11");
            mapa.Add("MF_ryczalt_12","Ryczalt_do_zaplaty_12");
            mapa.Add("MF_ryczalt_kwartal_01","Ryczalt_do_zaplaty_kwartal_1");
            mapa.Add("MF_ryczalt_kwartal_02","Ryczalt_do_zaplaty_kwartal_2");
            mapa.Add("MF_ryczalt_kwartal_03","Ryczalt_do_zaplaty_kwartal_3");
            mapa.Add("MF_ryczalt_kwartal_04","Ryczalt_do_zaplaty_kwartal_4");

            mapa.Add("MF_przychody_20","przychodPodatnika_20");
            mapa.Add("MF_przychody_17","przychodPodatnika_17");
            mapa.Add("MF_przychody_10","przychodPodatnika_10");
            mapa.Add("MF_przychody_8_5","przychodPodatnika_8_5");
            mapa.Add("MF_przychody_5_5","przychodPodatnika_5_5");
            mapa.Add("MF_przychody_3","przychodPodatnika_3");
            mapa.Add("MF_przychody_firmy_20","przychodFirmy_20");
            mapa.Add("MF_przychody_firmy_17","przychodFirmy_17");
            mapa.Add("MF_przychody_firmy_10","przychodFirmy_10");
            mapa.Add("MF_przychody_firmy_8_5","przychodFirmy_8_5");
            mapa.Add("MF_przychody_firmy_5_5","przychodFirmy_5_5");
            mapa.Add("MF_przychody_firmy_3","przychodFirmy_3");
            mapa.Add("MF_forma_firmy","fFormaFirmy");

            OpenFileDialog ofd = new OpenFileDialog();

            ofd.CheckFileExists = true;
            ofd.Title = "Proszę wskazać plik z danymi";

            ofd.Filter = "Pliki danych MF *.mfexp |*.mfexp|Pliki danych MF *.xml |*.xml|Wszystkie pliki *.* |*.*" ;

            if( System.Windows.Forms.DialogResult.OK == ofd.ShowDialog())
            {
                nazwa_pliku = ofd.FileName;
                MFDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                MFDoc.XmlResolver = null;
                System.Xml.XmlNode n=null;
                try
                {
                  MFDoc.Load( nazwa_pliku);
                  // Only a document whose root element is eksport is accepted; any load error
                  // shows the same message.
                  n = MFDoc.SelectSingleNode("eksport");
                  if (n == null)
                  {
                      MessageBox.Show("Wybrany plik nie jest poprawnym plikiem z danymi MF", "Uwaga!");
                      return 0;
                  }
                }catch(Exception )
                {
                  MessageBox.Show("Wybrany plik nie jest poprawnym plikiem z danymi MF", "Uwaga!");
                  return 0;
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Needs a document from LoadMF. Lists each firma under eksport/firmy, tagged with its
        /// 1-based position, and preselects the previously chosen one. Returns 1 if the dialog left
        /// a company chosen, else 0; for example a choice of 3 is stored in nr_firmy and 1 is
        /// returned.
        /// </summary>
        public int WybierzMF()
        {


            System.Xml.XmlNode n = MFDoc.SelectSingleNode("eksport/firmy");
            JupiterPro.WybierzMF wMF = new JupiterPro.WybierzMF();
            System.Windows.Forms.ListViewItem lvi;
            int licznik = 0;

            foreach (System.Xml.XmlElement firma in n)
            {
              licznik += 1;
              lvi = new System.Windows.Forms.ListViewItem();
              lvi.Tag = licznik;
              // Each firma must contain wielkosc entries named nazwa and rodzaj działalności,
              // otherwise InnerText is read on null.
              lvi.Text = firma.SelectSingleNode("wielkosc[@nazwa='nazwa']").InnerText;
              lvi.SubItems.Add(firma.SelectSingleNode("wielkosc[@nazwa='rodzaj działalności']").InnerText);
              wMF.listView1.Items.Add(lvi);
              if (licznik == nr_firmy)
              {
                  wMF.listView1.Items[licznik-1].Selected = true;
                  wMF.listView1.Select();
              }
            }

            string txt1 = "";
            string txt2 = "";

            // With no companies, OK is disabled and the label turns red, so only Cancel remains.
            if (licznik > 0)
            {
                wMF.button1.Enabled = true;
                txt1 = "Znaleziono następujące firmy w pliku z danymi:";
                txt2 = "Wybierz firmę  i naciśnij 'OK'";
                wMF.label1.ForeColor = System.Drawing.Color.Black;
            }
            else
            {
                wMF.button1.Enabled = false;
                txt1 = "Nie znaleziono firm w pliku z danymi:";
                txt2 = "Naciśnij 'Cancel'";
                wMF.label1.ForeColor = System.Drawing.Color.Red;
            }

            wMF.textBox1.Text = nazwa_pliku;
            wMF.label1.Text = txt1;
            wMF.label2.Text= txt2;
            wMF.ShowDialog();

            if(wMF.MFDoc != null)
               MFDoc = wMF.MFDoc;

            nr_firmy=wMF.nr_firmy;


            if (nr_firmy != 0)
              return 1;
            else
              return nr_firmy;
        }


        public string GetDaneMF(string var)
        {

            System.Xml.XmlNode node = MFDoc.SelectSingleNode("eksport/dane/wielkosc[@nazwa='" + mapa[var] + "'] | eksport/firmy/firma[position()='" + nr_firmy + "']/wielkosc[@nazwa='"+ mapa[var] + "']");

            if (node != null)
            {
                return node.InnerText;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Builds one key:value line per entry for display; keys come out lowercased and in
        /// hashtable order.
        /// </summary>
        public string ShowDane()
        {
             string tres="";
            foreach (DictionaryEntry de in sdDane)
            {
                tres = tres + de.Key + ":" + de.Value + "\n";
            }
            return tres;
        }

    } // class dane rozliczenia

}

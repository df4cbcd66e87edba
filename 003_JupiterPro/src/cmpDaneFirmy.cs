/*
 * A WinForms user control for viewing and editing one company record held in firma, spread over
 * three tabs: identification, address and contact, and a list of linked persons. The constructor
 * fills the voivodeship, tax office and country combos from SQL tables, adds three fixed legal
 * forms, and stores each display text with its code in a hashtable. Setting idFirma assigns
 * firma.Id and runs RefreshFields, which maps stored codes back to display texts. SaveData does
 * the reverse mapping, copies every field and the person list into firma, then calls
 * firma.SetDbData. IsDataOk and IsUnique are separate checks that callers can run before saving.
 */
using System;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using MBox = System.Windows.Forms.MessageBox;
using SortOrder = System.Windows.Forms.SortOrder;
using DBAccess;

namespace JupiterPro
{
	public class cmpDaneFirmy : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Column captions for lvKlienci, by column index; every column click rewrites all headers
		/// from this array, replacing the designer captions.
		/// </summary>
		private string[] cols = {"Imię", "Nazwisko", "NIP", "PESEL", "Zależność"};
		/// <summary>
		/// Comparer installed as lvKlienci.ListViewItemSorter; its SortColumn and Order decide what
		/// lvKlienci.Sort() does.
		/// </summary>
		private ListViewColumnSorter lvwColumnSorter;

		/// <summary>
		/// Lookup tables keyed by the exact combo display text: voivodeship name to int id, tax
		/// office text to office code, legal form label to short code, country name to country
		/// code.
		/// </summary>
		public Hashtable ht_woj;
		public Hashtable ht_us;
		public Hashtable ht_fp;
		public Hashtable ht_kraj;

		/// <summary>
		/// The record being edited; an Id of zero or less makes RefreshFields set only the country.
		/// </summary>
		public FirmaData firma;
        public System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.RadioButton osniefizyczna;
		private System.Windows.Forms.RadioButton osfizyczna;
		private System.Windows.Forms.Label labimie;
		private Kontrolki.EditLabelCtrl elImie;
		private Kontrolki.EditLabelCtrl elNazwisko;
		private System.Windows.Forms.Label labnazwa;
		public Kontrolki.EditLabelCtrl elNazwa;
		private Kontrolki.DateCtrl dcDUrodz;
		public Kontrolki.EditLabelCtrl elNazwaSkr;
		private System.Windows.Forms.Label labnazwaskr;
		public Kontrolki.ComboCtrl cmbUS;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label8;
		private Kontrolki.EditLabelCtrl elKraj;
		public Kontrolki.TwoEditsCtrl tEPoczta;
		public Kontrolki.TwoEditsCtrl tElokal;
		public Kontrolki.EditLabelCtrl elGmina;
		private Kontrolki.EditLabelCtrl elTelefon;
		private Kontrolki.EditLabelCtrl elFax;
		public Kontrolki.EditLabelCtrl elPowiat;
		public Kontrolki.EditLabelCtrl elMiejscowosc;
		private System.Windows.Forms.Label label10;
		public Kontrolki.EditLabelCtrl elUlica;
		private Kontrolki.EditLabelCtrl elEmail;
		public Kontrolki.ComboCtrl cmbWojewodztwo;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		public Kontrolki.EditLabelCtrl elImieReprezentant;
		public Kontrolki.EditLabelCtrl elNazwiskoReprezentant;
		private System.Windows.Forms.TextBox txtUwagi;
		private System.Windows.Forms.Label label27;
		public Kontrolki.ComboCtrl cmbFormaPrawna;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.Button button1;
		public Kontrolki.EditLabelCtrl elREGON;
		private System.Windows.Forms.ListView lvKlienci;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Panel pnlTop;
		public Kontrolki.ComboCtrl cmbKraj;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private Kontrolki.EditLabelCtrl elNIP;
		public Kontrolki.NIPctrlFirma nipc;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.ComponentModel.Container components;
		
		public cmpDaneFirmy()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Starts sorted ascending on the first column, with a marker character appended to its
			// caption the same way lvKlienci_ColumnClick does.
			lvwColumnSorter = new ListViewColumnSorter();
			this.lvKlienci.ListViewItemSorter = this.lvwColumnSorter;
			lvwColumnSorter.SortColumn = 0;
			lvwColumnSorter.Order = SortOrder.Ascending;
			lvKlienci.Columns[0].Text = cols[0]+" "+'\u06F8';
			lvKlienci.Sort();

			firma = new FirmaData();
			this.elREGON.MaxLen = 14;
			// Replaces the designer's "/" separator between postal code and post town with a
			// space.
			this.tEPoczta.StaticText = " ";

			ht_woj = new Hashtable();
			ht_us = new Hashtable();
			ht_fp = new Hashtable();
			ht_kraj = new Hashtable();

			string sqlstr;
			SqlCommand myCommand = null;
			SqlDataReader myReader = null;
			// With no open connection the combos and hashtables stay empty, so SaveData later
			// stores null codes and an idWojew of -1.
			if( Wspolne.IsConnOpen() )
			{
				SqlConnection myConnection = Wspolne.GetConnection();
				if( myConnection == null )
					return;
				// All three readers run on the same connection, so each is closed before the next
				// ExecuteReader; a SqlConnection without MARS allows only one open reader.
				try
				{					
					sqlstr="SELECT id,snazwa FROM twojewodztwa ORDER BY snazwa";
					myCommand = new SqlCommand(sqlstr,myConnection);
					myReader = myCommand.ExecuteReader();
					while( myReader.Read() )
					{					
						int idWoj = myReader.GetInt32(0);
						string snazwa = myReader.GetString(1);
						cmbWojewodztwo.cb.Items.Add(snazwa);
						// Hashtable.Add throws ArgumentException on a duplicate name, and the
						// catch below handles only SqlException.
						ht_woj.Add(snazwa,idWoj);
					}//while(myReader.Read())
					myReader.Close();                    

					// The display text joins s_poczta and s_nazwa with a space, and that joined
					// string is the key SaveData looks up from cmbUS.Value.
					sqlstr="SELECT s_kod_urzedu,s_poczta + ' '+s_nazwa FROM tUSK_DANE_PODSTAWOWE ORDER BY s_poczta";
					myCommand = new SqlCommand(sqlstr,myConnection);
					myReader = myCommand.ExecuteReader();
					while( myReader.Read() )
					{					
						string kod = myReader.GetString(0);
						string usnazwa = myReader.GetString(1);
                                
						cmbUS.cb.Items.Add(usnazwa);
						ht_us.Add(usnazwa,kod);
					}//while(myReader.Read())
					myReader.Close();

					// These labels must match character for character the strings compared in
					// IsDataOk and button1_Click.
					cmbFormaPrawna.cb.Items.Add("jednoosobowa działalność gospodarcza");
					cmbFormaPrawna.cb.Items.Add("spółka (cywilna, jawna, komandytowa)");
					cmbFormaPrawna.cb.Items.Add("osoba prawna");

					ht_fp.Add("jednoosobowa działalność gospodarcza","dg");
					ht_fp.Add("spółka (cywilna, jawna, komandytowa)","sp");
					ht_fp.Add("osoba prawna","op");

					sqlstr="SELECT s_kod, s_nazwa FROM tKraje ORDER BY s_nazwa";
					myCommand = new SqlCommand(sqlstr,myConnection);
					myReader = myCommand.ExecuteReader();
					while( myReader.Read() )
					{					
						string kod = myReader.GetString(0);
						string snazwa = myReader.GetString(1);
						cmbKraj.cb.Items.Add(snazwa);
						ht_kraj.Add(snazwa,kod);
					}//while(myReader.Read())
					myReader.Close();

				}
				catch(SqlException ex)
				{
					// Lookups loaded before the failing query stay in the combos; later ones are
					// empty.
					Wspolne.HandleException(ex);
				}
				finally
				{
					// Closes a reader left open when an exception interrupted a read loop.
					if( myReader != null && !myReader.IsClosed)
						myReader.Close();
				}
			}//if( Wspolne.IsConnOpen() )
		}

		public void DeleteFirma()
		{
			firma.DeleteFirma();
		}


		/// <summary>
		/// The name and birth date fields are always cleared and cRodzaj set to a space, whatever
		/// the hidden person controls hold.
		/// </summary>
		public void SaveData()
		{
			firma.cRodzaj = ' ';
			firma.sNazwisko = null;
			firma.sImie = null;
			firma.sDataUrodz = null;

			// Text not found in a lookup table becomes null; for the voivodeship the id becomes -1
			// while sWojew still keeps the typed text.
			if( ht_fp.ContainsKey(cmbFormaPrawna.Value) )
				firma.sFormaPrawna = (string)ht_fp[cmbFormaPrawna.Value];
			else
				firma.sFormaPrawna = null;
			firma.sNazwa = elNazwa.Value;
			firma.sNazwaSkr = elNazwaSkr.Value;
			firma.sImieReprezentant = elImieReprezentant.Value;
			firma.sNazwiskoReprezentant = elNazwiskoReprezentant.Value;
			firma.sKomentarz = txtUwagi.Text;
			firma.sNIP = nipc.GetNIP();
			firma.sREGON = elREGON.Value;
			firma.sUS = cmbUS.Value;
			if( ht_us.ContainsKey(cmbUS.Value) )
				firma.sKodUS = (string)ht_us[cmbUS.Value];
			else
				firma.sKodUS = null;
			firma.sUlica = elUlica.Value;
			firma.sDom = tElokal.Text1;
			firma.sLokal = tElokal.Text2;
			firma.sMiejscowosc = elMiejscowosc.Value;
			firma.sKodpocztowy = tEPoczta.Text1;
			firma.sPoczta = tEPoczta.Text2;
			firma.sPowiat = elPowiat.Value;
			firma.sGmina = elGmina.Value;
			if( ht_kraj.ContainsKey(cmbKraj.Value) )
			{
				firma.sKodKraju = (string)ht_kraj[cmbKraj.Value];
				firma.sKraj = cmbKraj.Value;
			}
			else
			{
				firma.sKodKraju = null;
				firma.sKraj = null;
			}
			firma.sTelefon = elTelefon.Value;
			firma.sFaks = elFax.Value;
			firma.sEmail = elEmail.Value;
			firma.sWojew = cmbWojewodztwo.Value;
			if( ht_woj.ContainsKey(cmbWojewodztwo.Value) )
				firma.idWojew = (int)ht_woj[cmbWojewodztwo.Value];
			else
				firma.idWojew = -1;
			// The person list is rebuilt from the list view rows, so edits made through the dialog
			// are stored only here.
			firma.klienci_baza = ListaKlientow();
			firma.SetDbData();
		}

		public void LoadData()
		{
			// Asks the service for data on the current NIP; the wait cursor is shown only for the
			// duration of that call.
			Paka.Services s = new Paka.Services();
			this.Cursor = Cursors.WaitCursor;
			string xmldata = s.GetGUSData(this.nipc.GetNIP());
			this.Cursor = Cursors.Default; 
			// These three fixed replies are shown as messages; any other reply is parsed as XML,
			// and LoadXml throws XmlException for text that is not well formed, which nothing here
			// catches.
			if( xmldata == "Nie znaleziono danych" || xmldata == "Błąd logowania" ||
				xmldata == "Nie udało się pobrać danych z serwisu" )
			{
				MBox.Show(xmldata,"Informacja",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
			}
			else
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xmldata);
				string prefx = Wspolne.GetNodeValue(doc.SelectSingleNode("root/prefix"));
				MBox.Show(xmldata,"Informacja",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
			}
		}

		protected void RefreshFields()
		{
			// The country is set before the Id check, so a new record defaults to "POLSKA" and an
			// existing one keeps it when its code is not found.
			cmbKraj.Value = "POLSKA";
			if( firma.Id <= 0 ) return;
			nipc.SetNIP(firma.sNIP);
			elREGON.Value = firma.sREGON;
			elNazwaSkr.Value = firma.sNazwaSkr;
			elNazwa.Value = firma.sNazwa;
			cmbUS.Value = firma.sUS;
			// Reverse lookup by scanning values, e.g. sFormaPrawna "sp" selects "spółka (cywilna,
			// jawna, komandytowa)"; with no match the combo keeps its previous text.
			foreach( string key in ht_fp.Keys )
			{
				if( ht_fp[key].ToString() == firma.sFormaPrawna )
				{
					cmbFormaPrawna.Value = key;
					break;
				}
			}
			elImieReprezentant.Value = firma.sImieReprezentant;
			elNazwiskoReprezentant.Value = firma.sNazwiskoReprezentant;
			txtUwagi.Text = firma.sKomentarz;
			elUlica.Value = firma.sUlica;
			tElokal.Text1 = firma.sDom;
			tElokal.Text2 = firma.sLokal;
			elMiejscowosc.Value = firma.sMiejscowosc;
			tEPoczta.Text1 = firma.sKodpocztowy;
			tEPoczta.Text2 = firma.sPoczta;
			elGmina.Value = firma.sGmina;
			elPowiat.Value = firma.sPowiat;
			cmbWojewodztwo.Value = firma.sWojew;
			foreach( string key in ht_kraj.Keys )
			{
				if( ht_kraj[key].ToString() == firma.sKodKraju )
				{
					cmbKraj.Value = key;
					break;
				}
			}
			elTelefon.Value = firma.sTelefon;
			elFax.Value = firma.sFaks;
			elEmail.Value = firma.sEmail;
			this.FillListView(firma.klienci_baza);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.nipc = new Kontrolki.NIPctrlFirma();
            this.elNIP = new Kontrolki.EditLabelCtrl();
            this.elREGON = new Kontrolki.EditLabelCtrl();
            this.cmbFormaPrawna = new Kontrolki.ComboCtrl();
            this.txtUwagi = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.elNazwiskoReprezentant = new Kontrolki.EditLabelCtrl();
            this.elImieReprezentant = new Kontrolki.EditLabelCtrl();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.dcDUrodz = new Kontrolki.DateCtrl();
            this.elNazwaSkr = new Kontrolki.EditLabelCtrl();
            this.labnazwaskr = new System.Windows.Forms.Label();
            this.labimie = new System.Windows.Forms.Label();
            this.elImie = new Kontrolki.EditLabelCtrl();
            this.elNazwisko = new Kontrolki.EditLabelCtrl();
            this.labnazwa = new System.Windows.Forms.Label();
            this.osniefizyczna = new System.Windows.Forms.RadioButton();
            this.osfizyczna = new System.Windows.Forms.RadioButton();
            this.elNazwa = new Kontrolki.EditLabelCtrl();
            this.cmbUS = new Kontrolki.ComboCtrl();
            this.label5 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.cmbKraj = new Kontrolki.ComboCtrl();
            this.elKraj = new Kontrolki.EditLabelCtrl();
            this.tEPoczta = new Kontrolki.TwoEditsCtrl();
            this.tElokal = new Kontrolki.TwoEditsCtrl();
            this.elGmina = new Kontrolki.EditLabelCtrl();
            this.elTelefon = new Kontrolki.EditLabelCtrl();
            this.elFax = new Kontrolki.EditLabelCtrl();
            this.elPowiat = new Kontrolki.EditLabelCtrl();
            this.elMiejscowosc = new Kontrolki.EditLabelCtrl();
            this.label10 = new System.Windows.Forms.Label();
            this.elUlica = new Kontrolki.EditLabelCtrl();
            this.elEmail = new Kontrolki.EditLabelCtrl();
            this.cmbWojewodztwo = new Kontrolki.ComboCtrl();
            this.label14 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lvKlienci = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.ItemSize = new System.Drawing.Size(62, 18);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(480, 242);
            this.tabControl1.TabIndex = 57;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.nipc);
            this.tabPage1.Controls.Add(this.elNIP);
            this.tabPage1.Controls.Add(this.elREGON);
            this.tabPage1.Controls.Add(this.cmbFormaPrawna);
            this.tabPage1.Controls.Add(this.txtUwagi);
            this.tabPage1.Controls.Add(this.label27);
            this.tabPage1.Controls.Add(this.elNazwiskoReprezentant);
            this.tabPage1.Controls.Add(this.elImieReprezentant);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.dcDUrodz);
            this.tabPage1.Controls.Add(this.elNazwaSkr);
            this.tabPage1.Controls.Add(this.labnazwaskr);
            this.tabPage1.Controls.Add(this.labimie);
            this.tabPage1.Controls.Add(this.elImie);
            this.tabPage1.Controls.Add(this.elNazwisko);
            this.tabPage1.Controls.Add(this.labnazwa);
            this.tabPage1.Controls.Add(this.osniefizyczna);
            this.tabPage1.Controls.Add(this.osfizyczna);
            this.tabPage1.Controls.Add(this.elNazwa);
            this.tabPage1.Controls.Add(this.cmbUS);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(472, 216);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Dane identyfikacyjne";
            // 
            // nipc
            // 
            this.nipc.EditColor = System.Drawing.SystemColors.Window;
            this.nipc.Location = new System.Drawing.Point(94, 58);
            this.nipc.Name = "nipc";
            this.nipc.ReadOnly = false;
            this.nipc.Size = new System.Drawing.Size(118, 20);
            this.nipc.TabIndex = 3;
            this.nipc.Value = "";
            // 
            // elNIP
            // 
            this.elNIP.BackColor = System.Drawing.SystemColors.Control;
            this.elNIP.EditColor = System.Drawing.SystemColors.Window;
            this.elNIP.Location = new System.Drawing.Point(440, 134);
            this.elNIP.MaxLen = 32767;
            this.elNIP.Name = "elNIP";
            this.elNIP.ReadOnly = false;
            this.elNIP.Size = new System.Drawing.Size(22, 20);
            this.elNIP.TabIndex = 5;
            this.elNIP.Value = "";
            this.elNIP.Visible = false;
            // 
            // elREGON
            // 
            this.elREGON.BackColor = System.Drawing.SystemColors.Control;
            this.elREGON.EditColor = System.Drawing.SystemColors.Window;
            this.elREGON.Location = new System.Drawing.Point(94, 84);
            this.elREGON.MaxLen = 14;
            this.elREGON.Name = "elREGON";
            this.elREGON.ReadOnly = false;
            this.elREGON.Size = new System.Drawing.Size(118, 20);
            this.elREGON.TabIndex = 4;
            this.elREGON.Value = "";
            // 
            // cmbFormaPrawna
            // 
            this.cmbFormaPrawna.BackColor = System.Drawing.SystemColors.Control;
            this.cmbFormaPrawna.EditColor = System.Drawing.SystemColors.Window;
            this.cmbFormaPrawna.Location = new System.Drawing.Point(346, 8);
            this.cmbFormaPrawna.Name = "cmbFormaPrawna";
            this.cmbFormaPrawna.ReadOnly = false;
            this.cmbFormaPrawna.Size = new System.Drawing.Size(124, 30);
            this.cmbFormaPrawna.TabIndex = 6;
            this.cmbFormaPrawna.Value = "";
            // 
            // txtUwagi
            // 
            this.txtUwagi.BackColor = System.Drawing.SystemColors.Window;
            this.txtUwagi.Location = new System.Drawing.Point(2, 158);
            this.txtUwagi.MaxLength = 1000;
            this.txtUwagi.Multiline = true;
            this.txtUwagi.Name = "txtUwagi";
            this.txtUwagi.Size = new System.Drawing.Size(468, 56);
            this.txtUwagi.TabIndex = 9;
            this.txtUwagi.Text = "";
            // 
            // label27
            // 
            this.label27.Location = new System.Drawing.Point(2, 140);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(92, 16);
            this.label27.TabIndex = 86;
            this.label27.Text = "Uwagi:";
            this.label27.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // elNazwiskoReprezentant
            // 
            this.elNazwiskoReprezentant.BackColor = System.Drawing.SystemColors.Control;
            this.elNazwiskoReprezentant.EditColor = System.Drawing.SystemColors.Window;
            this.elNazwiskoReprezentant.Location = new System.Drawing.Point(346, 78);
            this.elNazwiskoReprezentant.MaxLen = 81;
            this.elNazwiskoReprezentant.Name = "elNazwiskoReprezentant";
            this.elNazwiskoReprezentant.ReadOnly = false;
            this.elNazwiskoReprezentant.Size = new System.Drawing.Size(124, 20);
            this.elNazwiskoReprezentant.TabIndex = 8;
            this.elNazwiskoReprezentant.Value = "";
            // 
            // elImieReprezentant
            // 
            this.elImieReprezentant.BackColor = System.Drawing.SystemColors.Control;
            this.elImieReprezentant.EditColor = System.Drawing.SystemColors.Window;
            this.elImieReprezentant.Location = new System.Drawing.Point(346, 44);
            this.elImieReprezentant.MaxLen = 30;
            this.elImieReprezentant.Name = "elImieReprezentant";
            this.elImieReprezentant.ReadOnly = false;
            this.elImieReprezentant.Size = new System.Drawing.Size(124, 20);
            this.elImieReprezentant.TabIndex = 7;
            this.elImieReprezentant.Value = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(222, 76);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 28);
            this.label2.TabIndex = 73;
            this.label2.Text = "Nazwisko osoby reprezentującej firmę:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(222, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 24);
            this.label1.TabIndex = 72;
            this.label1.Text = "Forma działalności gospodarczej:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(2, 86);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(92, 18);
            this.label4.TabIndex = 67;
            this.label4.Text = "Numer REGON:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(2, 62);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(92, 16);
            this.label8.TabIndex = 70;
            this.label8.Text = "Numer NIP:";
            // 
            // dcDUrodz
            // 
            this.dcDUrodz.Date = "29-1-1991";
            this.dcDUrodz.Day = 29;
            this.dcDUrodz.EditColor = System.Drawing.SystemColors.Window;
            this.dcDUrodz.Location = new System.Drawing.Point(100, 134);
            this.dcDUrodz.Month = 1;
            this.dcDUrodz.Name = "dcDUrodz";
            this.dcDUrodz.ReadOnly = false;
            this.dcDUrodz.Size = new System.Drawing.Size(120, 20);
            this.dcDUrodz.TabIndex = 64;
            this.dcDUrodz.Visible = false;
            this.dcDUrodz.Year = 1991;
            // 
            // elNazwaSkr
            // 
            this.elNazwaSkr.BackColor = System.Drawing.SystemColors.Control;
            this.elNazwaSkr.EditColor = System.Drawing.SystemColors.Window;
            this.elNazwaSkr.Location = new System.Drawing.Point(94, 32);
            this.elNazwaSkr.MaxLen = 50;
            this.elNazwaSkr.Name = "elNazwaSkr";
            this.elNazwaSkr.ReadOnly = false;
            this.elNazwaSkr.Size = new System.Drawing.Size(118, 20);
            this.elNazwaSkr.TabIndex = 2;
            this.elNazwaSkr.Value = "";
            // 
            // labnazwaskr
            // 
            this.labnazwaskr.Location = new System.Drawing.Point(2, 34);
            this.labnazwaskr.Name = "labnazwaskr";
            this.labnazwaskr.Size = new System.Drawing.Size(94, 18);
            this.labnazwaskr.TabIndex = 61;
            this.labnazwaskr.Text = "Nazwa skrócona:";
            this.labnazwaskr.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labimie
            // 
            this.labimie.Location = new System.Drawing.Point(222, 40);
            this.labimie.Name = "labimie";
            this.labimie.Size = new System.Drawing.Size(120, 24);
            this.labimie.TabIndex = 59;
            this.labimie.Text = "Imię osoby reprezentującej firmę:";
            this.labimie.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // elImie
            // 
            this.elImie.EditColor = System.Drawing.SystemColors.Window;
            this.elImie.Location = new System.Drawing.Point(366, 134);
            this.elImie.MaxLen = 32767;
            this.elImie.Name = "elImie";
            this.elImie.ReadOnly = false;
            this.elImie.Size = new System.Drawing.Size(50, 20);
            this.elImie.TabIndex = 58;
            this.elImie.Value = "";
            this.elImie.Visible = false;
            // 
            // elNazwisko
            // 
            this.elNazwisko.EditColor = System.Drawing.SystemColors.Window;
            this.elNazwisko.Location = new System.Drawing.Point(326, 134);
            this.elNazwisko.MaxLen = 32767;
            this.elNazwisko.Name = "elNazwisko";
            this.elNazwisko.ReadOnly = false;
            this.elNazwisko.Size = new System.Drawing.Size(34, 20);
            this.elNazwisko.TabIndex = 57;
            this.elNazwisko.Value = "";
            this.elNazwisko.Visible = false;
            // 
            // labnazwa
            // 
            this.labnazwa.Location = new System.Drawing.Point(2, 8);
            this.labnazwa.Name = "labnazwa";
            this.labnazwa.Size = new System.Drawing.Size(92, 18);
            this.labnazwa.TabIndex = 56;
            this.labnazwa.Text = "Nazwa firmy:";
            this.labnazwa.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // osniefizyczna
            // 
            this.osniefizyczna.Checked = true;
            this.osniefizyczna.Location = new System.Drawing.Point(264, 134);
            this.osniefizyczna.Name = "osniefizyczna";
            this.osniefizyczna.Size = new System.Drawing.Size(54, 20);
            this.osniefizyczna.TabIndex = 55;
            this.osniefizyczna.TabStop = true;
            this.osniefizyczna.Text = "osoba niefizyczna";
            this.osniefizyczna.Visible = false;
            // 
            // osfizyczna
            // 
            this.osfizyczna.Location = new System.Drawing.Point(238, 134);
            this.osfizyczna.Name = "osfizyczna";
            this.osfizyczna.Size = new System.Drawing.Size(26, 20);
            this.osfizyczna.TabIndex = 54;
            this.osfizyczna.Text = "osoba fizyczna";
            this.osfizyczna.Visible = false;
            // 
            // elNazwa
            // 
            this.elNazwa.BackColor = System.Drawing.SystemColors.Control;
            this.elNazwa.EditColor = System.Drawing.SystemColors.Window;
            this.elNazwa.Location = new System.Drawing.Point(94, 6);
            this.elNazwa.MaxLen = 127;
            this.elNazwa.Name = "elNazwa";
            this.elNazwa.ReadOnly = false;
            this.elNazwa.Size = new System.Drawing.Size(120, 20);
            this.elNazwa.TabIndex = 1;
            this.elNazwa.Value = "";
            // 
            // cmbUS
            // 
            this.cmbUS.BackColor = System.Drawing.SystemColors.Control;
            this.cmbUS.EditColor = System.Drawing.SystemColors.Window;
            this.cmbUS.Location = new System.Drawing.Point(94, 110);
            this.cmbUS.Name = "cmbUS";
            this.cmbUS.ReadOnly = false;
            this.cmbUS.Size = new System.Drawing.Size(376, 21);
            this.cmbUS.TabIndex = 5;
            this.cmbUS.Value = "";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(2, 114);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(92, 18);
            this.label5.TabIndex = 65;
            this.label5.Text = "Urząd skarbowy:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.cmbKraj);
            this.tabPage2.Controls.Add(this.elKraj);
            this.tabPage2.Controls.Add(this.tEPoczta);
            this.tabPage2.Controls.Add(this.tElokal);
            this.tabPage2.Controls.Add(this.elGmina);
            this.tabPage2.Controls.Add(this.elTelefon);
            this.tabPage2.Controls.Add(this.elFax);
            this.tabPage2.Controls.Add(this.elPowiat);
            this.tabPage2.Controls.Add(this.elMiejscowosc);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.elUlica);
            this.tabPage2.Controls.Add(this.elEmail);
            this.tabPage2.Controls.Add(this.cmbWojewodztwo);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.label15);
            this.tabPage2.Controls.Add(this.label17);
            this.tabPage2.Controls.Add(this.label18);
            this.tabPage2.Controls.Add(this.label19);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.label20);
            this.tabPage2.Controls.Add(this.label23);
            this.tabPage2.Controls.Add(this.label22);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(472, 216);
            this.tabPage2.TabIndex = 2;
            this.tabPage2.Text = "Dane teleadresowe";
            // 
            // cmbKraj
            // 
            this.cmbKraj.BackColor = System.Drawing.SystemColors.Control;
            this.cmbKraj.EditColor = System.Drawing.SystemColors.Window;
            this.cmbKraj.Location = new System.Drawing.Point(332, 94);
            this.cmbKraj.Name = "cmbKraj";
            this.cmbKraj.ReadOnly = false;
            this.cmbKraj.Size = new System.Drawing.Size(138, 21);
            this.cmbKraj.TabIndex = 8;
            this.cmbKraj.Value = "";
            // 
            // elKraj
            // 
            this.elKraj.EditColor = System.Drawing.SystemColors.Window;
            this.elKraj.Location = new System.Drawing.Point(272, 128);
            this.elKraj.MaxLen = 32767;
            this.elKraj.Name = "elKraj";
            this.elKraj.ReadOnly = false;
            this.elKraj.Size = new System.Drawing.Size(20, 20);
            this.elKraj.TabIndex = 61;
            this.elKraj.Value = "";
            this.elKraj.Visible = false;
            // 
            // tEPoczta
            // 
            this.tEPoczta.EditColor = System.Drawing.SystemColors.Window;
            this.tEPoczta.Location = new System.Drawing.Point(332, 36);
            this.tEPoczta.Name = "tEPoczta";
            this.tEPoczta.ReadOnly = false;
            this.tEPoczta.Size = new System.Drawing.Size(138, 20);
            this.tEPoczta.StaticText = "/";
            this.tEPoczta.StaticTextWidth = 0;
            this.tEPoczta.TabIndex = 4;
            this.tEPoczta.Text1 = "";
            this.tEPoczta.Text1Width = 35;
            this.tEPoczta.Text2 = "";
            // 
            // tElokal
            // 
            this.tElokal.EditColor = System.Drawing.SystemColors.Window;
            this.tElokal.Location = new System.Drawing.Point(332, 8);
            this.tElokal.Name = "tElokal";
            this.tElokal.ReadOnly = false;
            this.tElokal.Size = new System.Drawing.Size(138, 20);
            this.tElokal.StaticText = "/";
            this.tElokal.StaticTextWidth = 14;
            this.tElokal.TabIndex = 2;
            this.tElokal.Text1 = "";
            this.tElokal.Text1Width = -1;
            this.tElokal.Text2 = "";
            // 
            // elGmina
            // 
            this.elGmina.EditColor = System.Drawing.SystemColors.Window;
            this.elGmina.Location = new System.Drawing.Point(82, 64);
            this.elGmina.MaxLen = 36;
            this.elGmina.Name = "elGmina";
            this.elGmina.ReadOnly = false;
            this.elGmina.Size = new System.Drawing.Size(150, 20);
            this.elGmina.TabIndex = 5;
            this.elGmina.Value = "";
            // 
            // elTelefon
            // 
            this.elTelefon.BackColor = System.Drawing.SystemColors.Control;
            this.elTelefon.EditColor = System.Drawing.SystemColors.Window;
            this.elTelefon.Location = new System.Drawing.Point(82, 126);
            this.elTelefon.MaxLen = 20;
            this.elTelefon.Name = "elTelefon";
            this.elTelefon.ReadOnly = false;
            this.elTelefon.Size = new System.Drawing.Size(150, 20);
            this.elTelefon.TabIndex = 9;
            this.elTelefon.Value = "";
            // 
            // elFax
            // 
            this.elFax.EditColor = System.Drawing.SystemColors.Window;
            this.elFax.Location = new System.Drawing.Point(82, 186);
            this.elFax.MaxLen = 20;
            this.elFax.Name = "elFax";
            this.elFax.ReadOnly = false;
            this.elFax.Size = new System.Drawing.Size(150, 20);
            this.elFax.TabIndex = 11;
            this.elFax.Value = "";
            // 
            // elPowiat
            // 
            this.elPowiat.EditColor = System.Drawing.SystemColors.Window;
            this.elPowiat.Location = new System.Drawing.Point(332, 64);
            this.elPowiat.MaxLen = 36;
            this.elPowiat.Name = "elPowiat";
            this.elPowiat.ReadOnly = false;
            this.elPowiat.Size = new System.Drawing.Size(138, 20);
            this.elPowiat.TabIndex = 6;
            this.elPowiat.Value = "";
            // 
            // elMiejscowosc
            // 
            this.elMiejscowosc.EditColor = System.Drawing.SystemColors.Window;
            this.elMiejscowosc.Location = new System.Drawing.Point(82, 36);
            this.elMiejscowosc.MaxLen = 56;
            this.elMiejscowosc.Name = "elMiejscowosc";
            this.elMiejscowosc.ReadOnly = false;
            this.elMiejscowosc.Size = new System.Drawing.Size(152, 20);
            this.elMiejscowosc.TabIndex = 3;
            this.elMiejscowosc.Value = "";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(238, 10);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(92, 18);
            this.label10.TabIndex = 57;
            this.label10.Text = "Nr domu/lokalu";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // elUlica
            // 
            this.elUlica.EditColor = System.Drawing.SystemColors.Window;
            this.elUlica.Location = new System.Drawing.Point(82, 8);
            this.elUlica.MaxLen = 65;
            this.elUlica.Name = "elUlica";
            this.elUlica.ReadOnly = false;
            this.elUlica.Size = new System.Drawing.Size(152, 20);
            this.elUlica.TabIndex = 1;
            this.elUlica.Value = "";
            // 
            // elEmail
            // 
            this.elEmail.EditColor = System.Drawing.SystemColors.Window;
            this.elEmail.Location = new System.Drawing.Point(82, 156);
            this.elEmail.MaxLen = 50;
            this.elEmail.Name = "elEmail";
            this.elEmail.ReadOnly = false;
            this.elEmail.Size = new System.Drawing.Size(386, 20);
            this.elEmail.TabIndex = 10;
            this.elEmail.Value = "";
            // 
            // cmbWojewodztwo
            // 
            this.cmbWojewodztwo.BackColor = System.Drawing.SystemColors.Control;
            this.cmbWojewodztwo.EditColor = System.Drawing.SystemColors.Window;
            this.cmbWojewodztwo.Location = new System.Drawing.Point(82, 94);
            this.cmbWojewodztwo.Name = "cmbWojewodztwo";
            this.cmbWojewodztwo.ReadOnly = false;
            this.cmbWojewodztwo.Size = new System.Drawing.Size(150, 21);
            this.cmbWojewodztwo.TabIndex = 7;
            this.cmbWojewodztwo.Value = "";
            // 
            // label14
            // 
            this.label14.BackColor = System.Drawing.SystemColors.Control;
            this.label14.Location = new System.Drawing.Point(238, 38);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(92, 18);
            this.label14.TabIndex = 69;
            this.label14.Text = "Kod/poczta:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(2, 38);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(78, 18);
            this.label12.TabIndex = 68;
            this.label12.Text = "Miejscowość:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(4, 158);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(76, 18);
            this.label15.TabIndex = 70;
            this.label15.Text = "E-mail:";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(2, 66);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(78, 18);
            this.label17.TabIndex = 71;
            this.label17.Text = "Gmina:";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(238, 66);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(92, 18);
            this.label18.TabIndex = 72;
            this.label18.Text = "Powiat:";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(2, 128);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(78, 18);
            this.label19.TabIndex = 73;
            this.label19.Text = "Telefon:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(2, 10);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(78, 18);
            this.label9.TabIndex = 55;
            this.label9.Text = "Ulica:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(4, 188);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(76, 18);
            this.label20.TabIndex = 74;
            this.label20.Text = "Fax:";
            this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label23
            // 
            this.label23.BackColor = System.Drawing.SystemColors.Control;
            this.label23.Location = new System.Drawing.Point(2, 96);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(78, 18);
            this.label23.TabIndex = 76;
            this.label23.Text = "Województwo:";
            this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(238, 96);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(92, 18);
            this.label22.TabIndex = 75;
            this.label22.Text = "Kraj:";
            this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.pnlTop);
            this.tabPage3.Controls.Add(this.pnlBottom);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(472, 216);
            this.tabPage3.TabIndex = 1;
            this.tabPage3.Text = "Właściciele / pracownicy";
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.lvKlienci);
            this.pnlTop.Location = new System.Drawing.Point(2, 2);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(462, 166);
            this.pnlTop.TabIndex = 63;
            // 
            // lvKlienci
            // 
            this.lvKlienci.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvKlienci.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader5,
            this.columnHeader4});
            this.lvKlienci.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvKlienci.FullRowSelect = true;
            this.lvKlienci.GridLines = true;
            this.lvKlienci.HideSelection = false;
            this.lvKlienci.HoverSelection = true;
            this.lvKlienci.Location = new System.Drawing.Point(0, 0);
            this.lvKlienci.MultiSelect = false;
            this.lvKlienci.Name = "lvKlienci";
            this.lvKlienci.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lvKlienci.Size = new System.Drawing.Size(462, 166);
            this.lvKlienci.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvKlienci.TabIndex = 61;
            this.lvKlienci.View = System.Windows.Forms.View.Details;
            this.lvKlienci.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvKlienci_ColumnClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Imię";
            this.columnHeader1.Width = 92;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Nazwisko";
            this.columnHeader2.Width = 130;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "NIP";
            this.columnHeader3.Width = 80;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "PESEL";
            this.columnHeader5.Width = 80;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Powiązanie";
            this.columnHeader4.Width = 110;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.button1);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 180);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(472, 36);
            this.pnlBottom.TabIndex = 62;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(186, 10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 24);
            this.button1.TabIndex = 62;
            this.button1.Text = "Edytuj listę";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // cmpDaneFirmy
            // 
            this.Controls.Add(this.tabControl1);
            this.Name = "cmpDaneFirmy";
            this.Size = new System.Drawing.Size(480, 242);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.cmpDaneFirmy_Layout);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private void cmpDaneFirmy_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			// Keeps the tab control 7 pixels narrower than this control on every layout pass.
			tabControl1.Width = this.Width - 7;
		}
		#region Properties

        public bool ReadOnly
		{
			// Reads the flag from a hidden control whose ReadOnly the setter updates along with
			// the visible ones.
			get{return elImie.ReadOnly;}
			set
			{
				elNazwisko.ReadOnly = value;
				elImie.ReadOnly = value;
	
				dcDUrodz.ReadOnly = value;
				nipc.ReadOnly = value;
				elREGON.ReadOnly = value;
				elNazwa.ReadOnly = value;
				elNazwaSkr.ReadOnly = value;
				cmbWojewodztwo.ReadOnly = value;
				cmbUS.ReadOnly = value;
				cmbFormaPrawna.ReadOnly = value;
				elImieReprezentant.ReadOnly = value;
				elNazwiskoReprezentant.ReadOnly = value;
				txtUwagi.ReadOnly = value;
				// When read-only, the notes box and person list take the persons tab's background;
				// otherwise they are white.
				txtUwagi.BackColor = (value?tabControl1.TabPages[2].BackColor:Color.White);
			
				elUlica.ReadOnly = value;
				tElokal.ReadOnly = value;
				elMiejscowosc.ReadOnly = value;
				tEPoczta.ReadOnly = value;
				elGmina.ReadOnly  = value;
				elPowiat.ReadOnly = value;
				cmbKraj.ReadOnly = value;
				elTelefon.ReadOnly = value;
				elFax.ReadOnly = value;
				elEmail.ReadOnly = value;
				button1.Visible = !value;
				lvKlienci.BackColor = (value?tabControl1.TabPages[2].BackColor:Color.White);
                // Read-only hides the edit button, so the list gets more height, e.g. a 242-pixel
                // tab control gives 212 instead of 182.
                lvKlienci.Height = (value) ? tabControl1.Height - 30 : tabControl1.Height - 60;
						
			}
		}
		[Description("Color of edits inside this control")]
		public Color EditColor
		{
			get{return elImie.EditColor;}
			// Recolours the edit fields; cmbFormaPrawna and cmbKraj are left unchanged, and
			// IsDataOk later overwrites these colours with white or red.
			set
			{
				nipc.EditColor = value;
				txtUwagi.BackColor = value;
				elREGON.EditColor = value;
				elNazwa.EditColor = value;
				elNazwaSkr.EditColor = value;
				elNazwisko.EditColor = value;
				elImie.EditColor = value;
				elGmina.EditColor = value;
				elTelefon.EditColor = value;
				elFax.EditColor = value;
				elPowiat.EditColor = value;
				elMiejscowosc.EditColor = value;
				elUlica.EditColor = value;
				elEmail.EditColor = value;
				tElokal.EditColor = value;
				tEPoczta.EditColor = value;
				cmbWojewodztwo.EditColor = value;
				cmbUS.EditColor = value;
			}
		}

		[Description("Color of panels inside this control")]
		public Color PanelsColor
		{
			get{return tabControl1.TabPages[0].BackColor;}
			set
			{
				tabControl1.TabPages[0].BackColor = value;
				tabControl1.TabPages[1].BackColor = value;
				tabControl1.TabPages[2].BackColor = value;
			}
		}
		#endregion  

	    public bool IsDataOk()
		{
			// Every check runs even after one fails, so all invalid fields are marked red at once;
			// any red field makes the result false.
			int wrong = 0;
			Color clrOK = Color.White, clrWrong = Color.Red;
			elNazwa.EditColor = elNazwa.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elNazwa.EditColor == clrWrong ) wrong++;

			elNazwaSkr.EditColor = elNazwaSkr.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elNazwaSkr.EditColor == clrWrong ) wrong++;

			// The NIP must be 10 digits once dashes are removed, with a valid check digit, since
			// SaveData stores what nipc.GetNIP() returns and that is null for any other value.
			nipc.EditColor = nipc.GetNIP() == null ? clrWrong : clrOK;
			if( nipc.EditColor == clrWrong ) wrong++;

			// REGON may be empty only for a sole proprietorship, e.g. an empty REGON with "osoba
			// prawna" is marked red.
			elREGON.EditColor = elREGON.Value.Trim().Length == 0 && 
				!cmbFormaPrawna.Value.Equals("jednoosobowa działalność gospodarcza") ? clrWrong : clrOK;
			if( elREGON.EditColor == clrWrong ) wrong++;

			cmbFormaPrawna.EditColor = cmbFormaPrawna.Value.Length == 0 ? clrWrong : clrOK;
			if( cmbFormaPrawna.EditColor == clrWrong ) wrong++;

			cmbUS.EditColor = cmbUS.Value.Length == 0 ? clrWrong : clrOK;
			if( cmbUS.EditColor == clrWrong ) wrong++;

			elUlica.EditColor = elUlica.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elUlica.EditColor == clrWrong ) wrong++;

			// Only the house number is required; the flat number in Text2 may be empty.
			tElokal.EditColor1 = tElokal.Text1.Trim().Length == 0 ? clrWrong : clrOK;
			if( tElokal.EditColor1 == clrWrong ) wrong++;

			elMiejscowosc.EditColor = elMiejscowosc.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elMiejscowosc.EditColor == clrWrong ) wrong++;

			// Postal code and post town share one control, which is marked when either is empty.
			tEPoczta.EditColor = tEPoczta.Text1.Trim().Length == 0 || tEPoczta.Text2.Trim().Length == 0 ? clrWrong : clrOK;
			if( tEPoczta.EditColor == clrWrong ) wrong++;

			elGmina.EditColor = elGmina.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elGmina.EditColor == clrWrong ) wrong++;

			elPowiat.EditColor = elPowiat.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elPowiat.EditColor == clrWrong ) wrong++;

			cmbWojewodztwo.EditColor = cmbWojewodztwo.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( cmbWojewodztwo.EditColor == clrWrong ) wrong++;

			// Combo values are checked without Trim, unlike the text fields, so whitespace alone
			// passes here.
			cmbKraj.EditColor = cmbKraj.Value.Length == 0 ? clrWrong : clrOK;
			if( cmbKraj.EditColor == clrWrong ) wrong++;

			if( wrong > 0 ) return false;
			return true;
		}

		/// <summary>
		/// Returns true only when no other active record (cAktywny 't', a different id) has the
		/// same NIP; no connection, a SQL error or a match all give false.
		/// </summary>
		public bool IsUnique()
		{
			if( Wspolne.IsConnOpen() )
			{
				SqlConnection myConnection = Wspolne.GetConnection();
				if( myConnection == null )
					return false;
				try
				{
					SqlCommand myCommand = new SqlCommand();
					myCommand.Connection = myConnection;
					myCommand.CommandText = "SELECT count(*) FROM tFirma WHERE cAktywny='t' AND id <> @id"+
						" AND RTRIM(LTRIM(REPLACE(sNIP,'-','')))=@nip";
					myCommand.Parameters.AddWithValue("@id", firma.Id);
					// A null NIP is sent as an empty string, which matches only stored NIPs that
					// are empty after dashes are removed.
					myCommand.Parameters.AddWithValue("@nip", nipc.GetNIP() ?? "");
					int cnt = (int)myCommand.ExecuteScalar();
					if(cnt == 0)
						return true;
					return false;
				}
				catch(SqlException ex)
				{
					Wspolne.HandleException(ex);
					return false;
				}
			}
			return false;
		}

		public int WlascicielCnt()
		{
			// Counts rows whose relation column (sub-item 4) equals "właściciel" exactly,
			// including case.
			int cnt = 0;
			foreach( ListViewItem lvi in lvKlienci.Items )
				if( lvi.SubItems[4].Text.Equals("właściciel") )
					cnt++;
			return cnt;
		}

		private ArrayList ListaKlientow()
		{
			ArrayList resultlst = new ArrayList();
			// Relies on the layout FillListView builds: Tag holds the int id, and sub-item 5 holds
			// the tax identifier, which has no column header and is not displayed.
			foreach( ListViewItem li in lvKlienci.Items )
				resultlst.Add( new Klient_base((int)li.Tag, li.Text, li.SubItems[1].Text, li.SubItems[2].Text, li.SubItems[3].Text,
					li.SubItems[5].Text, li.SubItems[4].Text) );
			return resultlst;
		}

		private void FillListView( ArrayList list )
		{
			// BeginUpdate suspends redrawing while rows are replaced; the finally block makes sure
			// EndUpdate runs even if a row fails.
			lvKlienci.BeginUpdate();
			try
			{
				lvKlienci.Items.Clear();
				ListViewItem lvi;
				foreach( Klient_base k_b in list )
				{
					// The sub-item order here must match the indexes ListaKlientow and
					// WlascicielCnt read.
					lvi = new ListViewItem();
					lvi.Tag = k_b.id;
					lvi.Text = k_b.imie;
					lvi.SubItems.Add(k_b.nazwisko);
					lvi.SubItems.Add(k_b.nip);
					lvi.SubItems.Add(k_b.pesel);
					lvi.SubItems.Add(k_b.powiazanie);
					lvi.SubItems.Add(k_b.IdentyfikatorPodatkowy);
					lvKlienci.Items.Add(lvi);
				}
			}
			finally
			{
				lvKlienci.EndUpdate();
			}
			lvKlienci.Refresh();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// The dialog works on a copy of the current rows; the list view is replaced only when
			// it closes with OK.
			KlienciFirmy kf = new KlienciFirmy();
			kf.Text = "Firma - "+firma.sNazwaSkr;
			// The dialog's dg flag is true only for the sole proprietorship label.
			kf.dg = cmbFormaPrawna.Value == "jednoosobowa działalność gospodarcza";
			kf.id_firmy = firma.Id;
			kf.FillList(this.ListaKlientow());
			if( kf.ShowDialog(this) == DialogResult.OK )
				this.FillListView(kf.ListaKlientow());
		}

		private void lvKlienci_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Clicking the sorted column toggles the direction; clicking another column sorts it
			// ascending.
			if( e.Column == lvwColumnSorter.SortColumn )
			{
				if (lvwColumnSorter.Order == SortOrder.Ascending )
					lvwColumnSorter.Order = SortOrder.Descending;
				else
					lvwColumnSorter.Order = SortOrder.Ascending;
			}
			else
			{
				lvwColumnSorter.SortColumn = e.Column;
				lvwColumnSorter.Order = SortOrder.Ascending;
			}

			// Resets every caption from cols before marking only the sorted column with the
			// ascending or descending marker.
			for( int i=0; i<lvKlienci.Columns.Count; i++ )
				lvKlienci.Columns[i].Text = cols[i];

			if( lvwColumnSorter.Order == SortOrder.Ascending )
				lvKlienci.Columns[e.Column].Text = cols[e.Column]+" "+'\u06F8';
			else
				lvKlienci.Columns[e.Column].Text = cols[e.Column]+" "+'\u06F7';

			lvKlienci.Sort();
		}

		private void cmbFormaPrawna_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The Hashtable indexer returns null for an unknown key, so ToString throws when the
			// combo text is not one of the three labels.
			firma.sFormaPrawna = ht_fp[cmbFormaPrawna.Value].ToString();
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The persons tab, index 2, stays closed until a legal form is chosen; switching back
			// to index 0 raises this event again, which passes the check.
			if( tabControl1.SelectedIndex == 2 && cmbFormaPrawna.Value == "" )
			{
				MBox.Show("Proszę wybrać najpierw formę działalności firmy");
				tabControl1.SelectedIndex = 0;
			}
		}

		public int idFirma
		{
			get{return firma.Id;}
			set
			{                
				// RefreshFields reads firma's fields after the Id is assigned; an Id of zero or
				// less only resets the country.
				firma.Id = value;
				this.RefreshFields();
			}
		}

	}
}

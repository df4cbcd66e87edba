/*
 * Edits one person's data on three tabs and moves it between the screen and a KlientData object.
 * The constructor fills the tax office, voivodeship and country combos from the database, and for
 * each keeps a table from display text to id or code. SaveData turns the chosen texts back into
 * those codes before KlientData.SetDbData, and RefreshFields, run by setting idKlient, goes the
 * other way. IsDataOk marks bad fields in red and IsUnique asks the database for another active
 * person with the same NIP or PESEL; SaveData calls neither. ReadOnly, EditColor and PanelsColor
 * apply one setting to every edit or tab.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using DBAccess;

namespace JupiterPro
{
	/// <summary>
	/// Dane osoby (podatnika) - twin of cmpDaneFirmy: the same combos and lookup tables, loaded and
	/// saved through KlientData.
	/// </summary>
	public class cmpDaneKlienta : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Voivodeship display name mapped to its boxed int id from twojewodztwa; SaveData unboxes
		/// it into idWojew.
		/// </summary>
		public Hashtable ht_woj;
		/// <summary>
		/// Combo text (postal town plus office name) mapped to the office code s_kod_urzedu, which
		/// SaveData stores as sKodUS.
		/// </summary>
		public Hashtable ht_us;
		/// <summary>
		/// Country name mapped to its code; RefreshFields goes from a stored code back to the name
		/// through Wspolne.FindKey.
		/// </summary>
		public Hashtable ht_kraj;

		/// <summary>
		/// The record that RefreshFields reads and SaveData writes, created once in the
		/// constructor.
		/// </summary>
		public KlientData klient;
		public System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		public Kontrolki.EditLabelCtrl elImie;
		public Kontrolki.EditLabelCtrl elNazwisko;
		private Kontrolki.EditLabelCtrl elNazwiskoRodowe;
		private Kontrolki.EditLabelCtrl elImieOjca;
		private Kontrolki.EditLabelCtrl elImieMatki;
		public Kontrolki.DateCtrl dcDUrodz;
		private Kontrolki.EditLabelCtrl elMiejsceUrodz;
		public Kontrolki.PlecCtrl scPlec;
		public Kontrolki.PESELctrl peselc;
		public Kontrolki.NIPctrl nipc;
		public System.Windows.Forms.RadioButton rdPesel;
		public System.Windows.Forms.RadioButton rdNip;
		public Kontrolki.ComboCtrl cmbUS;
		public Kontrolki.EditLabelCtrl elUlica;
		public Kontrolki.TwoEditsCtrl tElokal;
		public Kontrolki.EditLabelCtrl elMiejscowosc;
		public Kontrolki.TwoEditsCtrl tEPoczta;
		public Kontrolki.EditLabelCtrl elGmina;
		public Kontrolki.EditLabelCtrl elPowiat;
		public Kontrolki.ComboCtrl cmbWojewodztwo;
		public Kontrolki.ComboCtrl cmbKraj;
		private Kontrolki.EditLabelCtrl elTelefon;
		private Kontrolki.EditLabelCtrl elFax;
		private Kontrolki.EditLabelCtrl elEmail;
		private Kontrolki.EditLabelCtrl elRodzajDokumentu;
		private Kontrolki.EditLabelCtrl elNumerDokumentu;
		private Kontrolki.EditLabelCtrl elObywatelstwo;
		private System.Windows.Forms.TextBox txtUwagi;
		private System.ComponentModel.Container components = null;

		public cmpDaneKlienta()
		{
			InitializeComponent();

			klient = new KlientData();
			// Sets the text shown between the postal code and the town parts of tEPoczta, after
			// InitializeComponent has laid it out.
			this.tEPoczta.StaticText = " ";

			ht_woj = new Hashtable();
			ht_us = new Hashtable();
			ht_kraj = new Hashtable();

			// Declared outside the try so the finally block can close a reader left open by an
			// exception.
			SqlDataReader myReader = null;
			// The combos and their lookup tables are filled together, as in cmpDaneFirmy.
			if( Wspolne.IsConnOpen() )
			{
				SqlConnection myConnection = Wspolne.GetConnection();
				// Without a connection the constructor returns early, leaving all three combos and
				// tables empty, so SaveData then maps every combo to null or -1.
				if( myConnection == null )
					return;
				try
				{
					// Each row adds the same text to the combo and as the table key, so names must
					// be distinct within a table, since Hashtable.Add refuses a repeated key.
					myReader = new SqlCommand("SELECT id,snazwa FROM twojewodztwa ORDER BY snazwa",myConnection).ExecuteReader();
					while( myReader.Read() )
					{
						cmbWojewodztwo.cb.Items.Add(myReader.GetString(1));
						ht_woj.Add(myReader.GetString(1),myReader.GetInt32(0));
					}
					// Closed before the next command runs, since one connection serves a single
					// open reader at a time.
					myReader.Close();

					// The display text joins s_poczta and s_nazwa with one space, and that joined
					// text, not the bare name, is the key in ht_us.
					myReader = new SqlCommand("SELECT s_kod_urzedu,s_poczta + ' '+s_nazwa FROM tUSK_DANE_PODSTAWOWE ORDER BY s_poczta",myConnection).ExecuteReader();
					while( myReader.Read() )
					{
						cmbUS.cb.Items.Add(myReader.GetString(1));
						ht_us.Add(myReader.GetString(1),myReader.GetString(0));
					}
					myReader.Close();

					myReader = new SqlCommand("SELECT s_kod, s_nazwa FROM tKraje ORDER BY s_nazwa",myConnection).ExecuteReader();
					while( myReader.Read() )
					{
						cmbKraj.cb.Items.Add(myReader.GetString(1));
						ht_kraj.Add(myReader.GetString(1),myReader.GetString(0));
					}
					myReader.Close();
				}
				catch(SqlException ex)
				{
					// A database error leaves the combos filled before it as they are and the
					// later ones empty.
					Wspolne.HandleException(ex);
				}
				finally
				{
					if( myReader != null && !myReader.IsClosed)
						myReader.Close();
				}
			}
		}

		public void DeleteKlient()
		{
			// Deletes by the id of the record last loaded through idKlient, passed as text.
			klient.DeleteKlient(klient.Id.ToString());
		}

		/// <summary>
		/// Copies every field into klient and writes it with SetDbData.
		/// </summary>
		public void SaveData()
		{
			klient.sImie = elImie.Value;
			klient.sNazwisko = elNazwisko.Value;
			klient.sNazwiskoRodowe = elNazwiskoRodowe.Value;
			klient.sImieOjca = elImieOjca.Value;
			klient.sImieMatki = elImieMatki.Value;
			// KlientData keeps the birth date as dd-MM-yyyy; a field without a real date saves none.
			klient.sDataUrodz = dcDUrodz.Date.Length == 0 ? "" : dcDUrodz.Day.ToString("00")+"-"+dcDUrodz.Month.ToString("00")+"-"+dcDUrodz.Year.ToString();
			klient.sMiejsceUrodz = elMiejsceUrodz.Value;
			klient.cPlec = scPlec.sex;
			klient.sPesel = peselc.Value.Trim();
			// GetNIP yields null when the control holds no accepted NIP (IsDataOk counts that null
			// as wrong), and a null is stored as an empty string.
			klient.sNIP = nipc.GetNIP() ?? "";
			// 'n' for NIP, 'p' for PESEL and a space when neither button is checked; RefreshFields
			// reads the same letters back.
			klient.cIdentyfikatorPodatkowy = rdNip.Checked ? 'n' : (rdPesel.Checked ? 'p' : ' ');
			klient.sRodzajDokumentu = elRodzajDokumentu.Value;
			klient.sNumerDokumentu = elNumerDokumentu.Value;
			klient.sObywatelstwo = elObywatelstwo.Value;
			klient.sKomentarz = txtUwagi.Text;
			// Each combo's display text is mapped through its lookup table to a code or id, as in
			// cmpDaneFirmy.SaveData.
			klient.sUS = cmbUS.Value;
			// An office text that is not in the list is still saved in sUS, but with a null code.
			klient.sKodUS = ht_us.ContainsKey(cmbUS.Value) ? (string)ht_us[cmbUS.Value] : null;
			klient.sUlica = elUlica.Value;
			klient.sDom = tElokal.Text1;
			klient.sLokal = tElokal.Text2;
			klient.sMiejscowosc = elMiejscowosc.Value;
			klient.sKodpocztowy = tEPoczta.Text1;
			klient.sPoczta = tEPoczta.Text2;
			klient.sPowiat = elPowiat.Value;
			klient.sGmina = elGmina.Value;
			// Code and name are both null when the text is not a listed country, so sKraj never
			// holds a free-typed name.
			klient.sKodKraju = ht_kraj.ContainsKey(cmbKraj.Value) ? (string)ht_kraj[cmbKraj.Value] : null;
			klient.sKraj = ht_kraj.ContainsKey(cmbKraj.Value) ? cmbKraj.Value : null;
			klient.sTelefon = elTelefon.Value;
			klient.sFaks = elFax.Value;
			klient.sEmail = elEmail.Value;
			klient.sWojew = cmbWojewodztwo.Value;
			// -1 stands for a voivodeship text not found in the table, for example an empty combo.
			klient.idWojew = ht_woj.ContainsKey(cmbWojewodztwo.Value) ? (int)ht_woj[cmbWojewodztwo.Value] : -1;
			klient.SetDbData();
		}

		/// <summary>
		/// A new person (Id &lt;= 0) starts with "POLSKA" and otherwise empty fields.
		/// </summary>
		protected void RefreshFields()
		{
			// Set before the early return, so a loaded record keeps this value too unless its
			// country code is found below.
			cmbKraj.Value = "POLSKA";
			if( klient.Id <= 0 ) return;
			elImie.Value = klient.sImie;
			elNazwisko.Value = klient.sNazwisko;
			elNazwiskoRodowe.Value = klient.sNazwiskoRodowe;
			elImieOjca.Value = klient.sImieOjca;
			elImieMatki.Value = klient.sImieMatki;
			// The stored string goes in as is, in the form SaveData wrote.
			dcDUrodz.Date = klient.sDataUrodz;
			elMiejsceUrodz.Value = klient.sMiejsceUrodz;
			scPlec.sex = klient.cPlec;
			peselc.Value = klient.sPesel;
			nipc.SetNIP(klient.sNIP);
			// Both buttons come from the one letter, so a stored space leaves neither checked and
			// IsDataOk then flags the pair.
			rdNip.Checked = klient.cIdentyfikatorPodatkowy == 'n';
			rdPesel.Checked = klient.cIdentyfikatorPodatkowy == 'p';
			// Only the text is restored; the office code is worked out again from ht_us on save.
			cmbUS.Value = klient.sUS;
			elRodzajDokumentu.Value = klient.sRodzajDokumentu;
			elNumerDokumentu.Value = klient.sNumerDokumentu;
			elObywatelstwo.Value = klient.sObywatelstwo;
			txtUwagi.Text = klient.sKomentarz;
			elUlica.Value = klient.sUlica;
			tElokal.Text1 = klient.sDom;
			tElokal.Text2 = klient.sLokal;
			elMiejscowosc.Value = klient.sMiejscowosc;
			tEPoczta.Text1 = klient.sKodpocztowy;
			tEPoczta.Text2 = klient.sPoczta;
			elGmina.Value = klient.sGmina;
			elPowiat.Value = klient.sPowiat;
			// Set by text; the id is looked up again in ht_woj on save.
			cmbWojewodztwo.Value = klient.sWojew;
			// When FindKey gives null, the POLSKA set at the top stays in the combo.
			string kraj = Wspolne.FindKey(ht_kraj, klient.sKodKraju);
			if( kraj != null )
				cmbKraj.Value = kraj;
			elTelefon.Value = klient.sTelefon;
			elFax.Value = klient.sFaks;
			elEmail.Value = klient.sEmail;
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
		/// Lays out the three tabs through Pole's grid; rdNip is the one control placed by hand, at
		/// (160, 138) on row 5 beside rdPesel, whose width is cut to 64 to leave room.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.elImie = new Kontrolki.EditLabelCtrl();
			this.elNazwisko = new Kontrolki.EditLabelCtrl();
			this.elNazwiskoRodowe = new Kontrolki.EditLabelCtrl();
			this.elImieOjca = new Kontrolki.EditLabelCtrl();
			this.elImieMatki = new Kontrolki.EditLabelCtrl();
			this.dcDUrodz = new Kontrolki.DateCtrl();
			this.elMiejsceUrodz = new Kontrolki.EditLabelCtrl();
			this.scPlec = new Kontrolki.PlecCtrl();
			this.peselc = new Kontrolki.PESELctrl();
			this.nipc = new Kontrolki.NIPctrl();
			this.rdPesel = new System.Windows.Forms.RadioButton();
			this.rdNip = new System.Windows.Forms.RadioButton();
			this.cmbUS = new Kontrolki.ComboCtrl();
			this.elUlica = new Kontrolki.EditLabelCtrl();
			this.tElokal = new Kontrolki.TwoEditsCtrl();
			this.elMiejscowosc = new Kontrolki.EditLabelCtrl();
			this.tEPoczta = new Kontrolki.TwoEditsCtrl();
			this.elGmina = new Kontrolki.EditLabelCtrl();
			this.elPowiat = new Kontrolki.EditLabelCtrl();
			this.cmbWojewodztwo = new Kontrolki.ComboCtrl();
			this.cmbKraj = new Kontrolki.ComboCtrl();
			this.elTelefon = new Kontrolki.EditLabelCtrl();
			this.elFax = new Kontrolki.EditLabelCtrl();
			this.elEmail = new Kontrolki.EditLabelCtrl();
			this.elRodzajDokumentu = new Kontrolki.EditLabelCtrl();
			this.elNumerDokumentu = new Kontrolki.EditLabelCtrl();
			this.elObywatelstwo = new Kontrolki.EditLabelCtrl();
			this.txtUwagi = new System.Windows.Forms.TextBox();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(480, 242);
			this.tabControl1.TabIndex = 0;
			this.tabPage1.Text = "Dane identyfikacyjne";
			this.tabPage2.Text = "Dane teleadresowe";
			this.tabPage3.Text = "Dokument / uwagi";
			// 
			// tabPage1: two columns of labelled edits
			// 
			Pole(tabPage1, "Imię:", elImie, "elImie", 0, 0, 30, 1);
			Pole(tabPage1, "Nazwisko:", elNazwisko, "elNazwisko", 1, 0, 81, 2);
			Pole(tabPage1, "Nazw. rodowe:", elNazwiskoRodowe, "elNazwiskoRodowe", 0, 1, 81, 3);
			Pole(tabPage1, "Płeć:", scPlec, "scPlec", 1, 1, 0, 4);
			Pole(tabPage1, "Imię ojca:", elImieOjca, "elImieOjca", 0, 2, 30, 5);
			Pole(tabPage1, "Imię matki:", elImieMatki, "elImieMatki", 1, 2, 30, 6);
			Pole(tabPage1, "Data urodzenia:", dcDUrodz, "dcDUrodz", 0, 3, 0, 7);
			Pole(tabPage1, "Miejsce urodz.:", elMiejsceUrodz, "elMiejsceUrodz", 1, 3, 56, 8);
			Pole(tabPage1, "PESEL:", peselc, "peselc", 0, 4, 0, 9);
			Pole(tabPage1, "NIP:", nipc, "nipc", 1, 4, 0, 10);
			Pole(tabPage1, "Identyfikator:", rdPesel, "rdPesel", 0, 5, 0, 11);
			this.rdPesel.Text = "PESEL";
			this.rdPesel.Width = 64;
			this.rdNip.Location = new System.Drawing.Point(160, 138);
			this.rdNip.Name = "rdNip";
			this.rdNip.Size = new System.Drawing.Size(64, 20);
			this.rdNip.TabIndex = 12;
			this.rdNip.Text = "NIP";
			this.tabPage1.Controls.Add(this.rdNip);
			Pole(tabPage1, "Urząd skarb.:", cmbUS, "cmbUS", 0, 6, 0, 13);
			this.cmbUS.Width = 376;
			// 
			// tabPage2: the address, laid out as in cmpDaneFirmy
			// 
			Pole(tabPage2, "Ulica:", elUlica, "elUlica", 0, 0, 65, 1);
			Pole(tabPage2, "Nr domu/lokalu:", tElokal, "tElokal", 1, 0, 0, 2);
			this.tElokal.StaticText = "/";
			this.tElokal.StaticTextWidth = 14;
			this.tElokal.Text1Width = -1;
			Pole(tabPage2, "Miejscowość:", elMiejscowosc, "elMiejscowosc", 0, 1, 56, 3);
			Pole(tabPage2, "Kod/poczta:", tEPoczta, "tEPoczta", 1, 1, 0, 4);
			this.tEPoczta.StaticTextWidth = 0;
			this.tEPoczta.Text1Width = 35;
			Pole(tabPage2, "Gmina:", elGmina, "elGmina", 0, 2, 36, 5);
			Pole(tabPage2, "Powiat:", elPowiat, "elPowiat", 1, 2, 36, 6);
			Pole(tabPage2, "Województwo:", cmbWojewodztwo, "cmbWojewodztwo", 0, 3, 0, 7);
			Pole(tabPage2, "Kraj:", cmbKraj, "cmbKraj", 1, 3, 0, 8);
			Pole(tabPage2, "Telefon:", elTelefon, "elTelefon", 0, 4, 20, 9);
			Pole(tabPage2, "Fax:", elFax, "elFax", 1, 4, 20, 10);
			Pole(tabPage2, "E-mail:", elEmail, "elEmail", 0, 5, 50, 11);
			this.elEmail.Width = 376;
			// 
			// tabPage3: the identity document and the comment
			// 
			Pole(tabPage3, "Dokument:", elRodzajDokumentu, "elRodzajDokumentu", 0, 0, 30, 1);
			Pole(tabPage3, "Numer dok.:", elNumerDokumentu, "elNumerDokumentu", 1, 0, 30, 2);
			Pole(tabPage3, "Obywatelstwo:", elObywatelstwo, "elObywatelstwo", 0, 1, 30, 3);
			Pole(tabPage3, "Uwagi:", txtUwagi, "txtUwagi", 0, 2, 0, 4);
			this.txtUwagi.Location = new System.Drawing.Point(2, 84);
			this.txtUwagi.MaxLength = 1000;
			this.txtUwagi.Multiline = true;
			this.txtUwagi.Size = new System.Drawing.Size(468, 100);
			// 
			// cmpDaneKlienta
			// 
			this.Controls.Add(this.tabControl1);
			this.Name = "cmpDaneKlienta";
			this.Size = new System.Drawing.Size(480, 242);
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Places an edit with its label in column kol (0 or 1) and row wiersz of a tab page;
		/// maxLen applies to EditLabelCtrl only.
		/// </summary>
		private void Pole(TabPage tab, string opis, Control ctrl, string name, int kol, int wiersz, int maxLen, int tabIndex)
		{
			// Columns are 236 px apart and rows 26 px; for column 1, row 2 the label lands at
			// (238, 62) and the edit at (332, 60), two pixels above its label.
			Label lab = new Label();
			lab.Location = new System.Drawing.Point(2 + kol*236, 10 + wiersz*26);
			lab.Size = new System.Drawing.Size(92, 18);
			lab.Text = opis;
			lab.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			tab.Controls.Add(lab);
			ctrl.Location = new System.Drawing.Point(96 + kol*236, 8 + wiersz*26);
			ctrl.Name = name;
			// Left-column edits are 134 px wide and right ones 140; callers widen some afterwards,
			// as with cmbUS and elEmail.
			ctrl.Size = new System.Drawing.Size(kol == 0 ? 134 : 140, 20);
			ctrl.TabIndex = tabIndex;
			// Other control types ignore maxLen, so callers pass 0 for them.
			if( ctrl is Kontrolki.EditLabelCtrl )
				((Kontrolki.EditLabelCtrl)ctrl).MaxLen = maxLen;
			tab.Controls.Add(ctrl);
		}

		#region Properties

		/// <summary>
		/// The getter reports elImie's state for the whole control; the radio buttons are disabled
		/// instead, since RadioButton has no ReadOnly property.
		/// </summary>
		public bool ReadOnly
		{
			get{return elImie.ReadOnly;}
			set
			{
				elImie.ReadOnly = value;
				elNazwisko.ReadOnly = value;
				elNazwiskoRodowe.ReadOnly = value;
				elImieOjca.ReadOnly = value;
				elImieMatki.ReadOnly = value;
				dcDUrodz.ReadOnly = value;
				elMiejsceUrodz.ReadOnly = value;
				scPlec.ReadOnly = value;
				peselc.ReadOnly = value;
				nipc.ReadOnly = value;
				rdNip.Enabled = !value;
				rdPesel.Enabled = !value;
				cmbUS.ReadOnly = value;
				elRodzajDokumentu.ReadOnly = value;
				elNumerDokumentu.ReadOnly = value;
				elObywatelstwo.ReadOnly = value;
				txtUwagi.ReadOnly = value;
				// Read-only fields are painted with the tab's background, as in cmpDaneFirmy.
				txtUwagi.BackColor = (value?tabControl1.TabPages[2].BackColor:Color.White);
				elUlica.ReadOnly = value;
				tElokal.ReadOnly = value;
				elMiejscowosc.ReadOnly = value;
				tEPoczta.ReadOnly = value;
				elGmina.ReadOnly = value;
				elPowiat.ReadOnly = value;
				cmbWojewodztwo.ReadOnly = value;
				cmbKraj.ReadOnly = value;
				elTelefon.ReadOnly = value;
				elFax.ReadOnly = value;
				elEmail.ReadOnly = value;
			}
		}

		/// <summary>
		/// The getter reports elImie's colour only; setting it overwrites IsDataOk's red marks and
		/// txtUwagi's background, and leaves scPlec and the radio buttons out.
		/// </summary>
		[Description("Color of edits inside this control")]
		public Color EditColor
		{
			get{return elImie.EditColor;}
			set
			{
				elImie.EditColor = value;
				elNazwisko.EditColor = value;
				elNazwiskoRodowe.EditColor = value;
				elImieOjca.EditColor = value;
				elImieMatki.EditColor = value;
				dcDUrodz.EditColor = value;
				elMiejsceUrodz.EditColor = value;
				peselc.EditColor = value;
				nipc.EditColor = value;
				cmbUS.EditColor = value;
				elRodzajDokumentu.EditColor = value;
				elNumerDokumentu.EditColor = value;
				elObywatelstwo.EditColor = value;
				txtUwagi.BackColor = value;
				elUlica.EditColor = value;
				tElokal.EditColor = value;
				elMiejscowosc.EditColor = value;
				tEPoczta.EditColor = value;
				elGmina.EditColor = value;
				elPowiat.EditColor = value;
				cmbWojewodztwo.EditColor = value;
				cmbKraj.EditColor = value;
				elTelefon.EditColor = value;
				elFax.EditColor = value;
				elEmail.EditColor = value;
			}
		}

		[Description("Color of panels inside this control")]
		public Color PanelsColor
		{
			// Reads the first tab; ReadOnly later uses the third tab's colour for txtUwagi.
			get{return tabControl1.TabPages[0].BackColor;}
			set
			{
				tabControl1.TabPages[0].BackColor = value;
				tabControl1.TabPages[1].BackColor = value;
				tabControl1.TabPages[2].BackColor = value;
			}
		}
		#endregion

		/// <summary>
		/// As cmpDaneFirmy.IsDataOk: every required field is coloured red or white, so all problems
		/// show at once. The chosen tax identifier must be given; a NIP or PESEL, whenever given, must
		/// pass its control's checksum, and a birth date must be a real date.
		/// </summary>
		public bool IsDataOk()
		{
			// Every check runs even after one fails, so all bad fields are coloured in one pass
			// and only whether the count is zero matters.
			int wrong = 0;
			Color clrOK = Color.White, clrWrong = Color.Red;
			elImie.EditColor = elImie.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elImie.EditColor == clrWrong ) wrong++;

			elNazwisko.EditColor = elNazwisko.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elNazwisko.EditColor == clrWrong ) wrong++;

			string nip = nipc.Value.Replace("-","").Trim();
			// Dashes are stripped before the length test, so an empty NIP with rdNip unchecked
			// stays white, while an empty NIP with rdNip checked, or any typed NIP that GetNIP
			// rejects, turns red.
			nipc.EditColor = (nip.Length > 0 || rdNip.Checked) && nipc.GetNIP() == null ? clrWrong : clrOK;
			if( nipc.EditColor == clrWrong ) wrong++;

			string pesel = peselc.Value.Trim();
			peselc.EditColor = (pesel.Length > 0 || rdPesel.Checked) && peselc.GetPESEL() == null ? clrWrong : clrOK;
			if( peselc.EditColor == clrWrong ) wrong++;

			// An empty date is allowed; typed text that DateCtrl cannot turn into a date, leaving
			// Date empty, is red.
			dcDUrodz.EditColor = dcDUrodz.Value.Trim().Length > 0 && dcDUrodz.Date.Length == 0 ? clrWrong : clrOK;
			if( dcDUrodz.EditColor == clrWrong ) wrong++;

			// One of the two identifiers must be chosen; the radio buttons have no edit colour, so
			// their text turns red.
			rdNip.ForeColor = rdPesel.ForeColor = !rdNip.Checked && !rdPesel.Checked ? clrWrong : SystemColors.ControlText;
			// Both buttons share one colour, so testing rdNip counts the pair once.
			if( rdNip.ForeColor == clrWrong ) wrong++;

			// Tested without Trim, so a value of spaces passes here and in cmbKraj, unlike the
			// voivodeship combo.
			cmbUS.EditColor = cmbUS.Value.Length == 0 ? clrWrong : clrOK;
			if( cmbUS.EditColor == clrWrong ) wrong++;

			elUlica.EditColor = elUlica.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elUlica.EditColor == clrWrong ) wrong++;

			// Only the house number is required and coloured; the flat number in Text2 may stay
			// empty.
			tElokal.EditColor1 = tElokal.Text1.Trim().Length == 0 ? clrWrong : clrOK;
			if( tElokal.EditColor1 == clrWrong ) wrong++;

			elMiejscowosc.EditColor = elMiejscowosc.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elMiejscowosc.EditColor == clrWrong ) wrong++;

			// Postal code and town must both be filled, and one colour covers both parts.
			tEPoczta.EditColor = tEPoczta.Text1.Trim().Length == 0 || tEPoczta.Text2.Trim().Length == 0 ? clrWrong : clrOK;
			if( tEPoczta.EditColor == clrWrong ) wrong++;

			elGmina.EditColor = elGmina.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elGmina.EditColor == clrWrong ) wrong++;

			elPowiat.EditColor = elPowiat.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( elPowiat.EditColor == clrWrong ) wrong++;

			cmbWojewodztwo.EditColor = cmbWojewodztwo.Value.Trim().Length == 0 ? clrWrong : clrOK;
			if( cmbWojewodztwo.EditColor == clrWrong ) wrong++;

			cmbKraj.EditColor = cmbKraj.Value.Length == 0 ? clrWrong : clrOK;
			if( cmbKraj.EditColor == clrWrong ) wrong++;

			return wrong == 0;
		}

		/// <summary>
		/// False when another active person has the same NIP or PESEL (or the check could not run),
		/// as cmpDaneFirmy.IsUnique does for companies.
		/// </summary>
		public bool IsUnique()
		{
			// Returns false without an open connection or connection object, the same answer as
			// finding a duplicate.
			if( Wspolne.IsConnOpen() )
			{
				SqlConnection myConnection = Wspolne.GetConnection();
				if( myConnection == null )
					return false;
				try
				{
					// The record itself is excluded by id, and an empty NIP or PESEL parameter
					// switches its half of the condition off, so a person with only a PESEL is
					// compared on PESEL alone; stored NIPs lose dashes and outer spaces before
					// comparison.
					SqlCommand myCommand = new SqlCommand("SELECT count(*) FROM tKlient WHERE cAktywny='t' AND id <> @id"+
						" AND ((@nip <> '' AND RTRIM(LTRIM(REPLACE(sNIP,'-','')))=@nip) OR (@pesel <> '' AND RTRIM(LTRIM(sPESEL))=@pesel))", myConnection);
					myCommand.Parameters.AddWithValue("@id", klient.Id);
					// The NIP sent is GetNIP's value, or empty when that is null, while the PESEL
					// is the trimmed typed text.
					myCommand.Parameters.AddWithValue("@nip", nipc.GetNIP() ?? "");
					myCommand.Parameters.AddWithValue("@pesel", peselc.Value.Trim());
					// count(*) comes back as int, so the cast holds; zero matches means unique.
					return (int)myCommand.ExecuteScalar() == 0;
				}
				catch(SqlException ex)
				{
					Wspolne.HandleException(ex);
					return false;
				}
			}
			return false;
		}

		public int idKlient
		{
			get{return klient.Id;}
			set
			{
				// Setting the id reloads every field from klient, as cmpDaneFirmy.idFirma does.
				klient.Id = value;
				this.RefreshFields();
			}
		}
	}
}

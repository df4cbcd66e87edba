/*
 * Hosts the MotorX control, which edits one tax settlement for one year, one client and optionally
 * one firm. Init either loads a stored settlement from vRozliczenia and opens its XML in the
 * control, or starts a blank one from the script that MainFrame selects. While the user works, the
 * control raises events. The form answers each through SetEventResult, using client and firm data,
 * picker dialogs, and earlier settlements loaded through PITArch or DaneRozliczenia. Saving calls
 * spRozliczenie, keeps the returned id, then replaces that settlement's exported variables in
 * tDaneRozliczenia inside one transaction. Callers set idRozliczenia, or idKlienta and idRok,
 * before calling Init.
 */
namespace JupiterPro
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.Data.SqlClient;
	using System.Xml;

	/// <summary>
	/// Editing window for one settlement; fields hold the state that Init, the event handlers and
	/// the save methods share.
	/// </summary>
	public class Rozliczenie : System.Windows.Forms.Form
	{
		private string idRozlicz;
		/// <summary>
		/// Year as text, e.g. "2005". It keys scriptpass and builds file names such as emf2005. For
		/// a stored settlement, Init replaces it with the year read from the database.
		/// </summary>
		public string idRok;
		protected static string skryptXml;
		private KlientData klient;
		private FirmaData firma;
		public string nazwaRozl;
		/// <summary>
		/// Id of the source settlement the user picked in CheckArch; "" means none. The y03–y07 and
		/// pit_11 answers depend on it.
		/// </summary>
		public string idArch
		{
			get{return l_idArch;}
			set{l_idArch=value;}
		}
		private string l_idArch = "";
		protected string saveXml  = null;
		/// <summary>
		/// The three pickers are created once and reused, so a later variable in the same group
		/// reads what the last dialog selection left behind.
		/// </summary>
		private Urzedy urz = new Urzedy();
		private OPP opp = new OPP();
		private Kraje kraje = new Kraje();
		private PomocFrm pomoc = null;
	    private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.PictureBox LogoPicture;
		public AxMotorXLib.AxMotorX axMotorX1;
		private System.Windows.Forms.SaveFileDialog SaveFileDialog;
		private System.Windows.Forms.OpenFileDialog OpenFileDialog;
		private System.Windows.Forms.ImageList imageList2;
		public PodajHaslo podaj_haslo_dlg = null;
		public WprowadzHaslo wprowadz_haslo_dlg = null;
		/// <summary>
		/// Archive loaded by the y02 and MF variables; it is kept between events so follow-up
		/// variables read the same load.
		/// </summary>
		private PITArch arch = null;
		/// <summary>
		/// Source settlement loaded from idArch; y03–y07 and pit_11 value requests read from it.
		/// </summary>
		private DaneRozliczenia arch_new = null;
		/// <summary>
		/// XML read from vRozliczenia and handed to OpenUserData; "" for a new settlement.
		/// </summary>
		private string SaveDataXML = null;
		public string iSkryptVer = "1";
		/// <summary>
		/// Maps a year to the key that InitByFile needs. Init requires idRok to be one of the years
		/// added in the constructor (2003–2008), since a missing key makes the lookup null.
		/// </summary>
		public System.Collections.Hashtable scriptpass = new System.Collections.Hashtable(); 
		public System.Collections.Hashtable rozlpass = new System.Collections.Hashtable(); 
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.PictureBox pictureBox1; 

		/// <summary>
		/// Starts with empty client and firm records and no stored id, so Init takes the
		/// new-settlement path unless idRozliczenia is set first.
		/// </summary>
		public Rozliczenie()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			klient = new KlientData();
			firma = new FirmaData();
			idRozlicz = null;
			scriptpass.Add("2003","SCRIPT_PASSWORD_2004");
			scriptpass.Add("2004","SCRIPT_PASSWORD_2004");
			scriptpass.Add("2005","SCRIPT_PASSWORD_2005");
			scriptpass.Add("2006","SCRIPT_PASSWORD_2006");
			scriptpass.Add("2007","SCRIPT_PASSWORD_2007");
			scriptpass.Add("2008","SCRIPT_PASSWORD_2008");
			rozlpass.Add("2003","SETTLEMENT_PASSWORD_A");
			rozlpass.Add("2004","SETTLEMENT_PASSWORD_A");
			rozlpass.Add("2005","SETTLEMENT_PASSWORD_B");
			rozlpass.Add("2006","SETTLEMENT_PASSWORD_B");
			rozlpass.Add("2007","SETTLEMENT_PASSWORD_B");
			rozlpass.Add("2008","SETTLEMENT_PASSWORD_B");
		}
		/// <summary>
		/// True only when the .dat files for all six years exist, whatever idRok is; one missing
		/// year stops Init for every year.
		/// </summary>
		protected bool ReadFile()
		{
			if(!System.IO.File.Exists(Application.StartupPath+"\\Jupiter2003.dat") || !System.IO.File.Exists(Application.StartupPath+"\\Jupiter2004.dat") || !System.IO.File.Exists(Application.StartupPath+"\\Jupiter2005.dat")|| !System.IO.File.Exists(Application.StartupPath+"\\Jupiter2006.dat")|| !System.IO.File.Exists(Application.StartupPath+"\\Jupiter2007.dat")|| !System.IO.File.Exists(Application.StartupPath+"\\Jupiter2008.dat")) return false;
			return true;
		}
		/// <summary>
		/// Prepares the control for either a stored settlement (idRozlicz set) or a new one, and
		/// sets the window title from the client data.
		/// </summary>
		public void Init()
		{
			int idKlienta = -1;
			int idFirmy = -1;
			string nazwaSkryptu = "";

			this.Cursor = Cursors.WaitCursor;
			// Clears sources and data from any earlier Init, so answers to the control never come
			// from a previous settlement.
			arch = null;
			arch_new = null;
			SaveDataXML = null;
			if(ReadFile()==false)
			{
				MessageBox.Show("Brak pliku Jupiter"+this.idRok+".dat");
				return;
			}
			// The control stays hidden while its script and data load and is shown again at the
			// end.
			axMotorX1.Visible = false;
			
			
			if(idRozlicz!=null&&idRozlicz!="")
			{
				//dla archiwalnego
				SqlCommand sqlCmd = null;
				SqlDataReader sqlReader = null;
				SqlConnection conn = DBAccess.Wspolne.GetConnection();
				if(conn == null) return;
				try
				{
					// Column order matters to the reader below. The script version is cast to
					// varchar so it can be read as a string and trimmed.
					string sqlRozlicz =  "SELECT dane,nazwa, cast(wersja_skryptu as varchar(100)),id_klient,nazwa_skryptu,rok,id_firma FROM vRozliczenia WHERE id=@id";
					sqlCmd = new SqlCommand(sqlRozlicz,conn);
					sqlCmd.Parameters.AddWithValue("@id", idRozlicz);
					sqlReader = sqlCmd.ExecuteReader();
					// When no row matches, the client and firm ids stay -1 and the script name
					// stays "".
					if(sqlReader.Read())
					{
						SaveDataXML = sqlReader.GetString(0);
						nazwaRozl = sqlReader.GetString(1);
						iSkryptVer = sqlReader.GetString(2).Trim();
						idKlienta = sqlReader.GetInt32(3);
						nazwaSkryptu = sqlReader.GetString(4);
						this.idRok = sqlReader.GetInt32(5).ToString();
						// id_firma may be NULL; then the firm id stays -1, which later counts as
						// "no firm" (Id > 0 is the test).
						if(!sqlReader.IsDBNull(6)) idFirmy = sqlReader.GetInt32(6);
					}
				}
				catch(SqlException exSql)
				{
					DBAccess.Wspolne.HandleException(exSql);
				}
				finally
				{
					if(sqlReader!=null && !sqlReader.IsClosed)
						sqlReader.Close();
				}
				// These assignments go through the properties into klient.Id and firma.Id, which
				// the save methods send.
				this.idKlienta = idKlienta;
				this.idFirmy = idFirmy;
				// The script file is the stored script name plus the year, e.g. "Jupiter" and
				// "2005" give Jupiter2005.dat. Images come from the emf2005 folder.
				axMotorX1.InitByFile(Application.StartupPath+"\\"+nazwaSkryptu+this.idRok+".dat",scriptpass[this.idRok].ToString(), MainFrame.wizard,Application.StartupPath+"\\emf"+this.idRok,"");
				axMotorX1.SetWizardPagesReadOnly(false);
				axMotorX1.SetActiveForms(true);
				// The stored data are opened only after InitByFile and the mode setters have run.
				axMotorX1.OpenUserData(SaveDataXML);
			}
			else
			{
				// dla nowego
				iSkryptVer = MainFrame.iskrypt;
				axMotorX1.InitByFile(Application.StartupPath+"\\"+MainFrame.skrypt+this.idRok+".dat",scriptpass[this.idRok].ToString(),MainFrame.wizard,Application.StartupPath+"\\emf"+this.idRok,"");
				axMotorX1.SetWizardPagesReadOnly(false);
				axMotorX1.SetActiveForms(true);
				// Default name, offered in the naming dialog at the first save.
				nazwaRozl="Bez nazwy";
				SaveDataXML = "";
				
			}
			
			this.Text = "Rozliczenie "+this.idRok+" dla: "+this.klient.sImie+" "+this.klient.sNazwisko+" NIP "+this.klient.sNIP;
			
			axMotorX1.Visible = true;
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// SaveMotor splits this string into four dot-separated numbers.
		/// </summary>
		public string GetMotorVersion()
		{
			return axMotorX1.GetMotorVersion();
		}
		
		/// <summary>
		/// Clean up any resources being used.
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
	#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Rozliczenie));
			this.SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.LogoPicture = new System.Windows.Forms.PictureBox();
			this.axMotorX1 = new AxMotorXLib.AxMotorX();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.axMotorX1)).BeginInit();
			this.SuspendLayout();
			// 
			// SaveFileDialog
			// 
			this.SaveFileDialog.DefaultExt = "jpi";
			this.SaveFileDialog.Filter = "Pliki rozliczeń|*.jpi";
			this.SaveFileDialog.Title = "Eksportuj  rozliczenie do pliku";
			// 
			// OpenFileDialog
			// 
			this.OpenFileDialog.Filter = "Pliki rozliczeń|*.jpi";
			this.OpenFileDialog.Title = "Importuj rozliczenie z pliku";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem8,
																					  this.menuItem11});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2,
																					  this.menuItem3,
																					  this.menuItem4,
																					  this.menuItem5,
																					  this.menuItem6,
																					  this.menuItem7});
			this.menuItem1.Text = "Plik";
			// 
			// menuItem2
			// 
			this.menuItem2.Enabled = false;
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Nowe";
			this.menuItem2.Visible = false;
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "Zapisz";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "Zapisz jako ...";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "Eksportuj";
			this.menuItem5.Visible = false;
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 4;
			this.menuItem6.Text = "Drukuj";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 5;
			this.menuItem7.Text = "Zamknij";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 1;
			this.menuItem8.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem9,
																					  this.menuItem10});
			this.menuItem8.Text = "Widok";
			// 
			// menuItem9
			// 
			this.menuItem9.Enabled = false;
			this.menuItem9.Index = 0;
			this.menuItem9.Text = "Rozliczenie";
			// 
			// menuItem10
			// 
			this.menuItem10.Enabled = false;
			this.menuItem10.Index = 1;
			this.menuItem10.Text = "Deklaracje";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 2;
			this.menuItem11.Text = "test";
			this.menuItem11.Visible = false;
			this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.toolBarButton1,
																						this.toolBarButton2,
																						this.toolBarButton3});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList2;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(776, 34);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Enabled = false;
			this.toolBarButton1.ImageIndex = 0;
			this.toolBarButton1.Tag = "0";
			this.toolBarButton1.ToolTipText = "Nowy";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.ImageIndex = 2;
			this.toolBarButton2.Tag = "1";
			this.toolBarButton2.ToolTipText = "Zapisz";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.ImageIndex = 3;
			this.toolBarButton3.Tag = "2";
			this.toolBarButton3.ToolTipText = "Drukuj";
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Silver;
			// 
			// LogoPicture
			// 
			this.LogoPicture.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.LogoPicture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LogoPicture.Image = ((System.Drawing.Image)(resources.GetObject("LogoPicture.Image")));
			this.LogoPicture.Location = new System.Drawing.Point(632, 2);
			this.LogoPicture.Name = "LogoPicture";
			this.LogoPicture.Size = new System.Drawing.Size(144, 51);
			this.LogoPicture.TabIndex = 8;
			this.LogoPicture.TabStop = false;
			// 
			// axMotorX1
			// 
			this.axMotorX1.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
			this.axMotorX1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axMotorX1.Enabled = true;
			this.axMotorX1.Location = new System.Drawing.Point(0, 34);
			this.axMotorX1.Name = "axMotorX1";
			this.axMotorX1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axMotorX1.OcxState")));
			this.axMotorX1.Size = new System.Drawing.Size(776, 495);
			this.axMotorX1.TabIndex = 9;
			this.axMotorX1.EventErrorInfo += new AxMotorXLib._DMotorXEvents_EventErrorInfoEventHandler(this.axMotorX1_EventErrorInfo);
			this.axMotorX1.EventGetExVar += new AxMotorXLib._DMotorXEvents_EventGetExVarEventHandler(this.axMotorX1_EventGetExVar);
			this.axMotorX1.EventImport += new AxMotorXLib._DMotorXEvents_EventImportEventHandler(this.axMotorX1_EventImport);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(428, 2);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(204, 51);
			this.pictureBox1.TabIndex = 10;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			// 
			// Rozliczenie
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(776, 529);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.LogoPicture);
			this.Controls.Add(this.axMotorX1);
			this.Controls.Add(this.toolBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Rozliczenie";
			this.Text = "Rozliczenie";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Rozliczenie_Closing);
			this.Load += new System.EventHandler(this.Rozliczenie_Load);
			((System.ComponentModel.ISupportInitialize)(this.axMotorX1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion



		/// <summary>
		/// Turns three known engine messages into a hint to check the chosen year (and, for the
		/// last, the kind of settlement); any other message is shown as it is.
		/// </summary>
		private void axMotorX1_EventErrorInfo(object sender, AxMotorXLib._DMotorXEvents_EventErrorInfoEvent e)
		{
			try
			{
				if(e.a_sErrMsg.IndexOf("format pliku")>=0)
				{
					MessageBox.Show("Błąd importu pliku. \nSprawdź czy w polu: 'Okres' wybrany jest właściwy rok.","Uwaga!");
				}
				else if(e.a_sErrMsg.IndexOf("Nie można odszyfrować danych")>=0)
				{
					MessageBox.Show("Błąd importu pliku. \nSprawdź czy w polu: 'Okres' wybrany jest właściwy rok.","Uwaga!");
				}
				else if(e.a_sErrMsg.IndexOf("data not compatible with current engine")>=0)
				{
					MessageBox.Show("Błąd importu pliku. \nSprawdź czy w polu: 'Okres' wybrany jest właściwy rok \ni w polu 'Rozliczenia' wybrany jest właściwy rodzaj rozliczeń.","Uwaga!");
				}
				else
				{
					MessageBox.Show(e.a_sErrMsg,"Błąd!");
				}
			}
			catch(Exception exx)
			{
				DBAccess.Wspolne.HandleException(exx);
			}
			finally
			{
				// Runs in finally, so the control gets an empty answer even when showing the
				// message fails.
				axMotorX1.SetEventResult("");
			}
		}

		/// <summary>
		/// Answers import requests from the control by a pair of lowercased keywords; anything
		/// unmatched gets "".
		/// </summary>
		private void axMotorX1_EventImport(object sender, AxMotorXLib._DMotorXEvents_EventImportEvent e)
		{
			string str="";
	
			// Help request: a_s4 is the id of a komunikat node in rozliczenie_pomoc_<year>.xml.
			// Its inner XML is shown in a new help window, titled from the tytul attribute or
			// "Pomoc".
			if(e.a_s1.ToLower()=="komunikat" && e.a_s2.ToLower()=="pomoc")
			{
				if(e.a_s3.ToLower()=="id")
				{
					try
					{
						XmlDocument doc = new XmlDocument();
						// With no resolver, the help file's external references are not fetched.
						doc.XmlResolver = null;
						doc.Load(Application.StartupPath+"\\rozliczenie_pomoc_"+this.idRok+".xml");
						XmlNode node = doc.SelectSingleNode("//komunikaty/komunikat[(@id='"+e.a_s4+"')]");
						if(node!=null)
						{
							// A node with empty text opens no window.
							if(node.InnerText!="")
							{
								string title="Pomoc";
								if(node.Attributes.GetNamedItem("tytul")!=null)
									title=node.Attributes.GetNamedItem("tytul").InnerText;
								this.Cursor = Cursors.WaitCursor;
								pomoc = new PomocFrm();
								pomoc.Text = title;
								pomoc.ShowHelp(node.InnerXml);
								pomoc.Show();    
								this.Cursor = Cursors.Default;
							}
						}
						
					}
					catch(Exception exy)
					{
						MessageBox.Show(exy.ToString());
					}
				}
			}
			else if(e.a_s1.ToLower()=="external_page" && e.a_s2.ToLower()=="id")
			{
				// Only this one external page id is handled; its lowercased id is what
				// ShowHtmlPage receives.
				if(e.a_s3.ToLower()=="partner2008_1")
				{
					try
					{
						this.Cursor = Cursors.WaitCursor;
						pomoc = new PomocFrm();
						pomoc.Text = "Przekaż 1% podatku";
						pomoc.ShowHtmlPage(e.a_s3.ToLower());
						pomoc.Show();    
						this.Cursor = Cursors.Default;
					}
					catch(Exception exy)
					{
						MessageBox.Show(exy.ToString());
					}
				}
			}
			
			else if(e.a_s1.ToLower()=="rozliczenie" && e.a_s2.ToLower()=="pit_11")
			{
				// An empty third argument starts the choice of a source settlement and answers "1"
				// once it is loaded. Otherwise the argument names a value read from that source,
				// or "" when none was loaded.
				if(e.a_s3 == "")
				{
					// Cleared first, so if nothing is chosen, later value requests answer "".
					arch_new = null;
					// CheckArch shows the selection dialog and returns "" when nothing fits or
					// nothing is chosen.
					idArch = CheckArch(this.idRok,this.idKlienta);
					if(idArch!="")
					{
						arch_new = new DaneRozliczenia();
						try
						{
							arch_new.Load(idArch);
							// "1" is returned only after Load succeeds; a failed load answers "".
							str="1";
						}
						catch(Exception ex)
						{
							DBAccess.Wspolne.HandleException(ex);
						}
					}
				}
				else
				{
					if(arch_new!=null)
						str = arch_new.GetDane(e.a_s3);
				}
			}
			// Every import request gets an answer, "" by default.
			axMotorX1.SetEventResult(str);
		}
		/// <summary>
		/// Answers the control's requests for external variables, dispatching on the name's prefix.
		/// The result is sent once at the end. An exception goes to HandleException and sends no
		/// answer.
		/// </summary>
		private void axMotorX1_EventGetExVar(object sender, AxMotorXLib._DMotorXEvents_EventGetExVarEvent e)
		{
			string str = "";
			try
			{
				// "jpi" names read client personal data; an unknown jpi name answers "2".
				if(e.a_sExVar.Length>=3 && e.a_sExVar.Substring(0,3)=="jpi")
				{
					switch(e.a_sExVar)
					{
						case "jpiFirstName":
							str = this.klient.sImie;
							break;
						case "jpiName":
							str = this.klient.sNazwisko;
							break;			
						case "jpiNIP1":
							// NIP parts are taken only from a 13-character formatted number. E.g.
							// "123-456-78-90" gives 123, 456, 78 and 90 for jpiNIP1–4; any other
							// length gives "".
							if(this.klient.sNIP.Length == 13)
								str = this.klient.sNIP.Substring(0, 3);
							else
								str = "";
							break;
						case "jpiNIP2":
							if(this.klient.sNIP.Length == 13)
								str = this.klient.sNIP.Substring(4, 3);
							else
								str = "";
							break;
						case "jpiNIP3":
							if(this.klient.sNIP.Length == 13)
								str = this.klient.sNIP.Substring(8, 2);
							else
								str = "";
							break;
						case "jpiNIP4":
							if(this.klient.sNIP.Length == 13)
								str = this.klient.sNIP.Substring(11, 2);
							else
								str = "";
							break;
						case "jpiDataUrodz":
							str = this.klient.sDataUrodz;
							break;			
						case "jpiMiejsceUrodz":
							str = this.klient.sMiejsceUrodz;
							break;			
						case "jpiPlec":
							// The sex code is a char, so it is converted to a one-character
							// string.
							str = Convert.ToString(this.klient.cPlec);
							break;
						case "jpiPesel":
							str = this.klient.sPesel;
							break;
						default:
							str = "2";
							break;
					}
				}
                ///////////////////////////////////////////////////////////////////////////////////////////
				//dane urzedu skarbowego
				else if(e.a_sExVar.Length>=2 &&  e.a_sExVar.Substring(0,2)=="us")
				{
					switch(e.a_sExVar)
					{
						case "usMiejscowosc":
							urz.ShowDialog();
							str = urz.text1;
							break;
						case "usUlica":
							str = urz.text2;				
							break;
						case "usKod":
							str = urz.text3;				
							break;					
						case "usPoczta":
							str = urz.text4;				
							break;
						case "usWojewodztwo":
							str = urz.text5;				
							break;
						case "usnr_woj":
							str = urz.text6;				
							break;
						case "usNazwa":
							str = urz.text7;				
							break;
						case "usBank":
							str = urz.text8;				
							break;
						case "usRachunek":
							str = urz.text9;				
							break;
						case "usKodUS":
							str = urz.text10;				
							break;
						case "usKodNaczelnika":
							str = urz.text11;				
							break;
					}
				}
				////////////////////////////////////////////////////////////////////////////////////////////          
				//dane OPP
				else if(e.a_sExVar.Length>=3 && e.a_sExVar.Substring(0,3)=="opp")
				{
					switch(e.a_sExVar)
					{
						case "oppKRS":
							opp.ShowDialog();
							str = opp.text1;
							break;
						case "oppNazwa":
							str = opp.text2;
							break;
						case "oppDefaultKRS":
							str = "";
							break;
						case "oppDefaultNazwa":
							str = "";
							break;
						case "oppShowSelection":
							str = "1";
							break;
					}
				}
				////////////////////////////////////////////////////////////////////////////////////////////          
				//dane kraje
				else if(e.a_sExVar.Length>=2 && e.a_sExVar.Substring(0,2)=="zg")
				{
					switch(e.a_sExVar)
					{
						case "zgKodKraj":
							kraje.ShowDialog();
							str = kraje.text2;
							break;
						case "zgKraj":
							str = kraje.text1;
							break;
					}
				}
				////////////////////////////////////////////////////////////////////////////////////////////
				//dane adresowe 
				else if(e.a_sExVar.Length>=3 && e.a_sExVar.Substring(0,3)=="adr")
				{
					switch(e.a_sExVar)
					{
						case "adrUlica":
							str = klient.sUlica;
							break;
						case "adrDom":
							str = klient.sDom;				
							break;
						case "adrLokal":
							str = klient.sLokal;				
							break;					
						case "adrMiejscowosc":
							str = klient.sMiejscowosc;				
							break;
						case "adrKod":
							str = klient.sKodpocztowy;				
							break;
						case "adrPoczta":
							str = klient.sPoczta;				
							break;
						case "adrPowiat":
							str = klient.sPowiat;				
							break;
						case "adrGmina":
							str = klient.sGmina;				
							break;
						case "adrKraj":
							str = klient.sKraj;				
							break;
						case "adrTelefon":
							str = klient.sTelefon;				
							break;
						case "adrFaks":
							str = klient.sFaks;				
							break;
						case "adrEmail":
							str = klient.sEmail;				
							break;
						case "adrWojewodztwo":
							str = klient.sWojew;				
							break;
					}
				}
				////////////////////////////////////////////////////////////////////////////////////////////
					
				//dane archiwalne
				else if(e.a_sExVar.Length>=3 && e.a_sExVar.Substring(0,3)=="y02")
					{
				
						if(e.a_sExVar=="y02")//pobranie wszystkiego
						{
							arch = new PITArch();
							arch.Load();
						}
						else
						{
							if(arch==null)
							{
								arch = new PITArch();
								arch.Load();
							}
							str = arch.GetDane(e.a_sExVar.Substring(3));
						}
					}
					//dane archiwalne 03
				else if(e.a_sExVar =="y03")
					{
						if(idArch!="")
						{
							if(CheckArchExport(idArch)==false)
							{
								// When the source has no rows in tDaneRozliczenia, a hidden second
								// form opens it and SaveMotor1 writes its export. Init replaces
								// the year set here with the stored one, and no name prompt
								// appears because the id is set.
								Rozliczenie r = new Rozliczenie();
								r.idRozliczenia = Convert.ToInt32(idArch);
								r.idKlienta = this.klient.Id;
								r.idRok = "2003";
								r.Init();
								r.SaveMotor1();
								r.Dispose();
								r = null;
							}
							arch_new = new DaneRozliczenia();
							try
							{
								arch_new.Load(idArch);
							}
							catch(Exception ex)
							{
								DBAccess.Wspolne.HandleException(ex);
							}
							str = "1";
						}
						else
						{
							MessageBox.Show("Opcja dostępna na razie tylko dla nowych rozliczeń za 2004.");
							str="0";
						}
					}
				else if(e.a_sExVar.Length>3 && e.a_sExVar.Substring(0,3)=="y03")
					{
						if(idArch=="")
							return;
						else
						{
							if(arch_new==null)
							{
								arch_new = new DaneRozliczenia();
								try
								{
									arch_new.Load(idArch);
								}
								catch(Exception ex)
								{
									DBAccess.Wspolne.HandleException(ex);
								}
							}
							str = arch_new.GetDane(e.a_sExVar);
							if(str==null)
								str = "";
						}
					}
				else if(e.a_sExVar =="y04" || e.a_sExVar =="y05" || e.a_sExVar =="y06" || e.a_sExVar =="y07")
					{
						if(idArch!="")
						{
							arch_new = new DaneRozliczenia();
							try
							{
								arch_new.Load(idArch);
							}
							catch(Exception ex)
							{
								DBAccess.Wspolne.HandleException(ex);
							}
							str = "1";
						}
						else
						{
							str="0";
						}
					}
				else if(e.a_sExVar.Length>3 &&(e.a_sExVar.Substring(0,3)=="y04" || e.a_sExVar.Substring(0,3)=="y05" || e.a_sExVar.Substring(0,3)=="y06" || e.a_sExVar.Substring(0,3)=="y07"))
					{
						if(idArch=="")
							return;
						else
						{
							if(arch_new==null)
							{
								arch_new = new DaneRozliczenia();
								try
								{
									arch_new.Load(idArch);
								}
								catch(Exception ex)
								{
									DBAccess.Wspolne.HandleException(ex);
								}
							}
							if(e.a_sExVar.Substring(0,3)=="y04" || e.a_sExVar.Substring(0,3)=="y05")
								str = arch_new.GetDane(e.a_sExVar);
							else
								str = arch_new.GetDane(e.a_sExVar.Substring(3));
							if(str==null)
								str = "";
						}
					}
				else if(e.a_sExVar.Length>=2 &&  e.a_sExVar.Substring(0,2)=="MF")
				{
					if(e.a_sExVar=="MF")
					{
						arch = new PITArch();
						str = arch.LoadMF().ToString();
						if(str == "0")
						{
							arch = null;
						}
					}
					else if(e.a_sExVar=="MF_wybor")
					{
						if(arch==null)
						{
							arch = new PITArch();
							str = arch.LoadMF().ToString();
							if(str == "0")
							{
								arch = null;
							}
						}
						if(arch!=null)
							str = arch.WybierzFirme().ToString();
					}
					else
					{
						if(arch!=null)
							str = arch.GetDaneMF(e.a_sExVar);
					}
				}
				else if(e.a_sExVar =="Czy_jest_firma")
				{
					// Reports whether a firm id is already known (Id > 0).
					if(firma.Id > 0)
						str = "1";
					else
						str = "0";
				}
				
				else if(e.a_sExVar =="Dane_firmy")
				{
					// Looks up the client's firm and stores its id, which SaveMotor later sends as
					// @idfirma.
					this.firma.Id = this.klient.CheckFirma();
					if(firma.Id > 0)
						str = "1";
					else
						str = "0";
				}
				else if(e.a_sExVar.Length>7 &&e.a_sExVar.Substring(0,7)=="platnik")
				{
					
					switch(e.a_sExVar)
					{
						case "platnik_NIP":
							str = this.firma.sNIP;
							break;
						case "platnik_rodzaj":
							str = ((this.firma.cRodzaj == 'f')?"1":"2");
							break;
						case "platnik_nazwa":
							str = this.firma.sNazwa;
							break;
						case "platnik_adres_kraj":
							str = this.firma.sKraj;
							break;
						case "platnik_adres_wojewodztwo":
							str = this.firma.sWojew;
							break;
						case "platnik_adres_powiat":
							str = this.firma.sPowiat;
							break;
						case "platnik_adres_gmina":
							str = this.firma.sGmina;
							break;
						case "platnik_adres_ulica":
							str = this.firma.sUlica;
							break;
						case "platnik_adres_nr_domu":
							str = this.firma.sDom;
							break;
						case "platnik_adres_nr_lokalu":
							str = this.firma.sLokal;
							break;
						case "platnik_adres_miejscowosc":
							str = this.firma.sMiejscowosc;
							break;
						case "platnik_adres_kod_pocztowy":
							str = this.firma.sKodpocztowy;
							break;
						case "platnik_adres_poczta":
							str = this.firma.sPoczta;
							break;
					}
				}
				axMotorX1.SetEventResult(str);
			}catch(Exception exx)
            {
				DBAccess.Wspolne.HandleException(exx);
			}
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Tags "1" and "2" save and print; the "0" button is disabled and not handled.
			switch(e.Button.Tag.ToString())
			{
				case "1"://zapisz
				{
					SaveMotor();
					break;
				}
				case "2"://drukuj
				{
					axMotorX1.Print();
					break;
				}
			}
		}




		/// <summary>
		/// Listeners are notified with "trozliczenia" after SaveMotor completes.
		/// </summary>
		private dbChangedEvent dbChangedHandler;
		public event dbChangedEvent dbChanged
		{
			add {dbChangedHandler += value;}
			remove {dbChangedHandler -= value; }
		}
		/// <summary>
		/// Saves only when the control's SaveUserData returns nonzero. It writes the settlement
		/// through spRozliczenie, then its exported variables, then resets the modified state and
		/// raises dbChanged.
		/// </summary>
		public void SaveMotor()
		{
			if(axMotorX1.SaveUserData()!=0)
			{
				saveXml = axMotorX1.GetUserData();
				SqlConnection conn = DBAccess.Wspolne.GetConnection();
				if(conn==null) return;
				try
				{
                 
					// The naming dialog is prefilled but shown only for an unsaved settlement; a
					// stored one keeps its name.
					PodajNazwe podaj = new PodajNazwe();
					podaj.textBox1.Text = this.nazwaRozl;
	                                          
					SqlCommand cmdSave = new SqlCommand("spRozliczenie",conn);
					cmdSave.CommandType = CommandType.StoredProcedure;
     

					// @id is NULL for an unsaved settlement. The id returned in @idout is kept in
					// either case.
					SqlParameter prarm = cmdSave.Parameters.Add("@id", SqlDbType.Int);
					if(idRozlicz != null && idRozlicz != "")
					{
						prarm.Value = Convert.ToInt32(idRozlicz);
					}
					else
					{
						prarm.Value = System.DBNull.Value;
						podaj.ShowDialog(this);
					}
					prarm = cmdSave.Parameters.Add("@idklient",SqlDbType.Int);
					prarm.Value = this.klient.Id;
					prarm = cmdSave.Parameters.Add("@idfirma",SqlDbType.Int);
					prarm.Value = this.firma.Id;

					prarm = cmdSave.Parameters.Add("@imotorv",SqlDbType.Int);
					string[] vers = axMotorX1.GetMotorVersion().Split(new char[]{'.'},4);

					prarm.Value = ((Convert.ToInt32(vers[0])*256+Convert.ToInt32(vers[1]))*256+Convert.ToInt32(vers[2]))*256+Convert.ToInt32(vers[3]);
					prarm = cmdSave.Parameters.Add("@iskryptv",SqlDbType.Int);
					// The trimmed text goes into an Int parameter and is converted when the
					// command runs.
					prarm.Value = this.iSkryptVer.Trim();
					prarm = cmdSave.Parameters.Add("@irok",SqlDbType.Int);
					prarm.Value = Convert.ToInt32(idRok);
					prarm = cmdSave.Parameters.Add("@snazwa",SqlDbType.VarChar);
					prarm.Value = podaj.textBox1.Text;
                    this.nazwaRozl = podaj.textBox1.Text;
					prarm = cmdSave.Parameters.Add("@tdane",SqlDbType.Text);
					prarm.Value = saveXml;
					prarm =cmdSave.Parameters.Add("@idout",SqlDbType.Int);
					prarm.Direction = ParameterDirection.Output;
					cmdSave.ExecuteNonQuery();
					// Keeping the returned id makes the next save update this row, and the export
					// below uses it.
					this.idRozlicz = Convert.ToString((int)prarm.Value);
				}
				catch(SqlException exSql)
				{
					// Nothing is saved, and the data stays modified.
					DBAccess.Wspolne.HandleException(exSql);
					return;
				}
				// Runs on the same connection. Its result is not checked, so SetModified and
				// dbChanged follow either way.
				ExportXML2db(conn,Convert.ToInt32(this.idRozlicz));
				// Resets the control's modified state, which Rozliczenie_Closing tests.
				axMotorX1.SetModified(3,0);
				dbChangedHandler(this,"trozliczenia");
			}
		}
		/// <summary>
		/// Variant of SaveMotor used to write a source settlement's export. It sends no firm id and
		/// a fixed script version of 1, skips the modified reset and the event, and still exports
		/// after an SQL error using whatever id is set.
		/// </summary>
		public void SaveMotor1()
		{
			if(axMotorX1.SaveUserData()!=0)
			{
				saveXml = axMotorX1.GetUserData();
				SqlConnection conn = DBAccess.Wspolne.GetConnection();
				if(conn==null) return;
				try
				{
                 
					PodajNazwe podaj = new PodajNazwe();
					podaj.textBox1.Text = this.nazwaRozl;
	                                          
					SqlCommand cmdSave = new SqlCommand("spRozliczenie",conn);
					cmdSave.CommandType = CommandType.StoredProcedure;
     

					SqlParameter prarm = cmdSave.Parameters.Add("@id", SqlDbType.Int);
					if(idRozlicz != null && idRozlicz != "")
					{
						prarm.Value = Convert.ToInt32(idRozlicz);
					}
					else
					{
						prarm.Value = System.DBNull.Value;
						podaj.ShowDialog(this);
					}
					prarm = cmdSave.Parameters.Add("@idklient",SqlDbType.Int);
					prarm.Value = this.klient.Id;
					
					prarm = cmdSave.Parameters.Add("@imotorv",SqlDbType.Int);
					string[] vers = axMotorX1.GetMotorVersion().Split(new char[]{'.'},4);

					prarm.Value = ((Convert.ToInt32(vers[0])*256+Convert.ToInt32(vers[1]))*256+Convert.ToInt32(vers[2]))*256+Convert.ToInt32(vers[3]);
					prarm = cmdSave.Parameters.Add("@iskryptv",SqlDbType.Int);
					prarm.Value = 1;
					prarm = cmdSave.Parameters.Add("@irok",SqlDbType.Int);
					prarm.Value = Convert.ToInt32(idRok);
					prarm = cmdSave.Parameters.Add("@snazwa",SqlDbType.VarChar);
					prarm.Value = podaj.textBox1.Text;
                    this.nazwaRozl = podaj.textBox1.Text;
					prarm = cmdSave.Parameters.Add("@tdane",SqlDbType.Text);
					prarm.Value = saveXml;
					prarm =cmdSave.Parameters.Add("@idout",SqlDbType.Int);
					prarm.Direction = ParameterDirection.Output;
					cmdSave.ExecuteNonQuery();
					this.idRozlicz = Convert.ToString((int)prarm.Value);
				}
				catch(SqlException exSql)
				{
					DBAccess.Wspolne.HandleException(exSql);
				}
				ExportXML2db(conn,Convert.ToInt32(this.idRozlicz));
			}
		}

		/// <summary>
		/// Flattens the control's Export XML into rows of name, type, string, int and money, then
		/// replaces the settlement's rows in tDaneRozliczenia. Returns true when there is nothing
		/// to export, and false on a parse or SQL error.
		/// </summary>
		public bool ExportXML2db(SqlConnection conn,int id_rozl)
		{
			ArrayList rows = new ArrayList();
			XmlDocument doc;
			string xmlExport = axMotorX1.GetExport();
			if(xmlExport==null||xmlExport=="") return true;
			try
			{
				doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(xmlExport);
				XmlNode node = doc.SelectSingleNode("Export");
				foreach (XmlElement var in node.SelectNodes("var")) 
				{
					string name = var.Attributes["name"].Value;              
					// The type is the first letter of the type attribute; an empty attribute
					// throws and ends in the catch below with no database change.
					char type = var.Attributes["type"].Value[0];
					string val = var.InnerText;
					object i_val=DBNull.Value;
					object s_val=DBNull.Value;
					object m_val=DBNull.Value;                
					if(val!=null)
					{
						// Money values lose apostrophes, e.g. "1'234.50" becomes "1234.50", and
						// are converted to money by the INSERT. Empty money or int values stay
						// NULL.
						if(type == 'm' || type == 'M')
						{
							if(val != "")
								m_val = val.Replace("'","");
						}
						else
						{
							if(type == 'i' || type == 'I')
							{
								if(val != "")
								{
									// A non-numeric int value throws here, so nothing is written
									// for any variable.
									i_val = int.Parse(val);
								}
							}
							else
							{
								s_val=val;
							}
						}
					}
					// A type that is not a letter is stored as 't'.
					if(!(type>='a' && type<='z')&&!(type>='A' && type<='Z'))
					{
						type = 't';
					}
					rows.Add(new object[]{name, type.ToString(), s_val, i_val, m_val});

				}	
			}
			catch(Exception ex)
			{
				DBAccess.Wspolne.HandleException(ex);
				return false;
			}
			SqlCommand cmd = null;
			SqlTransaction tran = conn.BeginTransaction();
			try
			{
				// The stored values are replaced as a whole set, in one transaction: all rows of the
				// settlement are deleted, then every exported variable is inserted with one reused
				// command.
				cmd = new SqlCommand("delete from tDaneRozliczenia where id_rozl=@id_rozl",conn,tran);
				cmd.CommandType = CommandType.Text;
				cmd.Parameters.Add("@id_rozl",SqlDbType.Int).Value = id_rozl;
				cmd.ExecuteNonQuery();
				cmd = new SqlCommand("INSERT INTO tDaneRozliczenia (id_rozl,s_nazwa,c_typ,s_wartosc,i_wartosc,m_wartosc) VALUES (@id_rozl,@s_nazwa,@c_typ,@s_wartosc,@i_wartosc,convert(money,@m_wartosc))",conn,tran);
				cmd.CommandType = CommandType.Text;
				cmd.Parameters.Add("@id_rozl",SqlDbType.Int).Value = id_rozl;
				SqlParameter pNazwa = cmd.Parameters.Add("@s_nazwa",SqlDbType.VarChar);
				SqlParameter pTyp = cmd.Parameters.Add("@c_typ",SqlDbType.VarChar);
				SqlParameter pS = cmd.Parameters.Add("@s_wartosc",SqlDbType.VarChar);
				SqlParameter pI = cmd.Parameters.Add("@i_wartosc",SqlDbType.Int);
				SqlParameter pM = cmd.Parameters.Add("@m_wartosc",SqlDbType.VarChar);
				foreach(object[] row in rows)
				{
					pNazwa.Value = row[0];
					pTyp.Value = row[1];
					pS.Value = row[2];
					pI.Value = row[3];
					pM.Value = row[4];
					cmd.ExecuteNonQuery();
				}
				tran.Commit();
				return true;  
			}
			catch(SqlException exSql)
			{
				// Rolling back keeps the settlement's previous rows.
				tran.Rollback();
				DBAccess.Wspolne.HandleException(exSql);
				return false;
			}
		}


		private void Rozliczenie_Load(object sender, System.EventArgs e)
		{
			this.axMotorX1.InterceptErrors(-1);
			SerialNumbers.TSerialNumber sn = new SerialNumbers.TSerialNumber();
			// The link picture shows only when the serial-number object's showHP flag is set.
			this.pictureBox1.Visible = sn.showHP;
		}

		private void menuItem12_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this,Application.StartupPath+"\\Pomoc.chm ");
		}

		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			axMotorX1.Print();    
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			SaveMotor();
		}

		/// <summary>
		/// Bit 1 of IsModified(-1) means unsaved changes. Yes saves and closes, Cancel keeps the
		/// window open, and No closes without saving.
		/// </summary>
		private void Rozliczenie_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int i = axMotorX1.IsModified(-1);
			if((i & 1)==1)
			{
				DialogResult proceed = MessageBox.Show("Czy chcesz zapisać rozliczenie przed wyjściem?","Zamykanie",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
				switch(proceed)
				{
					case DialogResult.Yes:
						this.SaveMotor();
						break;
					case DialogResult.Cancel:
						e.Cancel = true;
						break;
				}
			}
		}

		/// <summary>
		/// Clearing the id makes SaveMotor prompt for a name and insert a new row instead of
		/// updating this one.
		/// </summary>
		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			this.idRozlicz=null;
			this.SaveMotor();

		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			// export
		}
		/// <summary>
		/// Returns the id of an earlier settlement the user picks, or "". Year 2003, no connection,
		/// the PIT11 script and unknown scripts return "" at once.
		/// </summary>
		public string CheckArch(string rok, int id)
		{
			
			string str = "";
			string sqlEx="";
			SqlCommand sqlCmd = null;
			SqlDataReader sqlReader = null;
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			if(rok=="2003" || conn==null || MainFrame.skrypt.Equals("PIT11"))
				return "";
			if(MainFrame.skrypt.Equals("Jupiter"))
			{
				// Jupiter script: active settlements of the client from the previous year with
				// script version 1, e.g. rok "2005" lists 2004. Dates use SQL Server styles 105
				// and 108.
				sqlEx = "select r.id, r.sNazwa,convert(varchar,dtData,105)+' '+convert(varchar,dtData,108) from tRozliczenia r where r.iRok="+(Convert.ToInt32(rok)-1)
					+" and r.cAktywny='t' and r.idKlient="+id.ToString()+" and r.iSkryptV='1'";
				str = "Znaleziono rozliczenia archiwalne z ubiegłego roku. Jeśli chcesz wykorzystać znajdujące się w nich dane  wybierz rozliczenie i naciśnij 'OK'";
			}
			else if(MainFrame.skrypt.Equals("PIT40"))
			{
				// PIT40 script: same-year settlements with script version 2 for the same client
				// and firm.
				sqlEx = "select r.id, r.sNazwa,convert(varchar,dtData,105)+' '+convert(varchar,dtData,108) from tRozliczenia r where r.iRok=@rok"
					+" and r.cAktywny='t' and r.idKlient="+id.ToString()+" and r.iSkryptV='2' and idFirma="+this.firma.Id;
				str = "Znaleziono rozliczenia PIT11 z bieżącego roku. Jeśli chcesz wykorzystać znajdujące się w nich dane  wybierz rozliczenie i naciśnij 'OK'";
			}
			else
			{
				return "";
			}

			try
			{
				sqlCmd = new SqlCommand(sqlEx,conn);
				// Only the PIT40 query uses @rok; the Jupiter query ignores it.
				sqlCmd.Parameters.AddWithValue("@rok", (object)rok ?? DBNull.Value);
				sqlReader = sqlCmd.ExecuteReader();
				
				bool znaleziono = false;
				WybierzRozliczenie wybierz = new WybierzRozliczenie();
				while(sqlReader.Read())
				{
					znaleziono = true;
					ListViewItem lvi = new ListViewItem();
					lvi.Tag = sqlReader.GetInt32(0);
					lvi.Text = sqlReader.GetString(1);
					lvi.SubItems.Add(sqlReader.GetString(2));
					wybierz.listView1.Items.Add(lvi);
				}
				// No rows means no dialog is shown and "" is returned.
				if(!znaleziono) return "";
				wybierz.label1.Text=str;
				using(wybierz) wybierz.ShowDialog();
				return wybierz.id_zrodla;
				
			}
			catch(SqlException exSql)
			{
				DBAccess.Wspolne.HandleException(exSql);
				return "";
			}finally
			{
				if(sqlReader!=null && !sqlReader.IsClosed)
					sqlReader.Close();
			}
		}
		/// <summary>
		/// True when the settlement already has exported rows. An SQL error also gives false, which
		/// makes the y03 branch regenerate them.
		/// </summary>
		public bool CheckArchExport(string id)
		{
			string sqlEx;
			SqlCommand sqlCmd = null;
			SqlDataReader sqlReader = null;
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			try
			{
				sqlEx = "SELECT count(*) FROM tDaneRozliczenia where id_rozl=" + Convert.ToInt32(id);
				sqlCmd = new SqlCommand(sqlEx,conn);
				sqlReader = sqlCmd.ExecuteReader();
				sqlReader.Read();
				if(sqlReader.GetInt32(0) > 0)
					return true;
				return false;
			}
			catch(SqlException exSql)
			{
				DBAccess.Wspolne.HandleException(exSql);
				return false;
			}finally
			{
				if(sqlReader!=null && !sqlReader.IsClosed)
					sqlReader.Close();
			}
		}

		/// <summary>
		/// True when the settlement has a row named y04wydatki_remont_2004 or
		/// y04wydatki_remont_2003.
		/// </summary>
		public bool CheckArchExportNew(string id)
		{
			string sqlEx;
			SqlCommand sqlCmd = null;
			SqlDataReader sqlReader = null;
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			try
			{
				sqlEx = "SELECT count(*) FROM tDaneRozliczenia where id_rozl=" + Convert.ToInt32(id) +
					" and (s_nazwa='y04wydatki_remont_2004' or s_nazwa='y04wydatki_remont_2003')";
				sqlCmd = new SqlCommand(sqlEx,conn);
				sqlReader = sqlCmd.ExecuteReader();
				sqlReader.Read();
				if(sqlReader.GetInt32(0) > 0)
					return true;
				return false;
			}
			catch(SqlException exSql)
			{
				DBAccess.Wspolne.HandleException(exSql);
				return false;
			}finally
			{
				if(sqlReader!=null && !sqlReader.IsClosed)
					sqlReader.Close();
			}
		}

		/// <summary>
		/// Hidden menu entry that shows the OPP picker result in a message box.
		/// </summary>
		private void menuItem11_Click(object sender, System.EventArgs e)
		{
			if(opp.ShowDialog()==DialogResult.OK)
			{
				string str = "Wynik: "+opp.text1+", "+opp.text2;
				MessageBox.Show(str);
			}

		}

		/// <summary>
		/// Opens a fixed address through the shell, and shows the error message if that fails.
		/// </summary>
		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
			string targetURL = "http://promo.example/mybusiness/index.html";
			try
			{
				System.Diagnostics.Process.Start(targetURL); 
			}
			catch(Exception eee)
			{
				MessageBox.Show(eee.Message);
			}

		}


		/// <summary>
		/// -1 while unsaved; setting zero or less marks the settlement unsaved again.
		/// </summary>
		public int idRozliczenia
		{
			get
			{
				if(idRozlicz!=null&&idRozlicz!="")
					return Convert.ToInt32(idRozlicz);
				else
					return -1;
			}
			set
			{
				if(value <= 0)
					idRozlicz = null;
				else
					idRozlicz = Convert.ToString(value);
			}
		}
		/// <summary>
		/// Backed by the client record's id, which the save methods and CheckArch read.
		/// </summary>
		public int idKlienta
		{
			get
			{
				return this.klient.Id;
			}
			set
			{
				this.klient.Id = value;
			}
		}
		/// <summary>
		/// Backed by the firm record's id; Init sets it to -1 when the stored firm is NULL.
		/// </summary>
		public int idFirmy
		{
			get
			{
				return this.firma.Id;
			}
			set
			{
				this.firma.Id = value;
			} 
		}
		
	}
}

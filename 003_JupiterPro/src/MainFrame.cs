/*
 * Hosts the main window of a desktop application that manages taxpayers, either people or
 * companies, and their settlement records stored in a SQL Server database reached through Wspolne.
 * Main checks the serial number, shows a timed About splash and reads the database version, then
 * either opens MainFrame, starts an external upgrade, or stops. Inside the window, the left panel
 * shows either the person list or the company list and the right panel shows the settlement list
 * above a read-only details view. FirmaOsobaSwitch swaps these pairs and the menu check states,
 * while SetApp stores the chosen mode in static fields. Backup, restore and upgrade are all handed
 * to SQLBackupRestore.exe, which is started without waiting for it to finish.
 */
namespace JupiterPro
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DBAccess;
	using System.Data;
	using System.Data.SqlClient;
	using System.Diagnostics;
	using SerialNumbers;


	/// <summary>
	/// Main form and application entry point, coordinating the list, details and settlement
	/// components through menu handlers and the public callbacks below.
	/// </summary>
	public class MainFrame : System.Windows.Forms.Form
	{
		private cmpListaFirm cmpListaFirm1;
		private cmpDaneFirmy cmpDaneFirmy1;
		private cmpListaKlientow cmpListaKlientow1;
		private System.Windows.Forms.MainMenu menuMenu;
		private System.Windows.Forms.MenuItem mnuRozliczenia;
		private System.Windows.Forms.MenuItem mnuNarzedzia;
		private System.Windows.Forms.MenuItem mnuPlikSep;
		private System.Windows.Forms.MenuItem mnuNarzedziaAktualizacja;
		private System.Windows.Forms.MenuItem mnuPlik;
		private System.Windows.Forms.MenuItem mnuPlikZakoncz;
		private System.Windows.Forms.MenuItem mnuPomoc;
		private System.Windows.Forms.MenuItem mnuPomocTematy;
		private System.Windows.Forms.MenuItem mnuPomocInfo;
		private System.Windows.Forms.Panel panelLB;
		private System.Windows.Forms.Panel panelRB;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelR1;
		private cmpListaRozliczen cmpListaRozliczen1;
		private System.Windows.Forms.Panel panelR2;
		private cmpDaneKlienta cmpDaneKlienta1;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.MenuItem mnuNarzedziaArchiwizuj;
		private System.Windows.Forms.MenuItem mnuNarzedziaOdtworz;
		private System.Windows.Forms.SaveFileDialog SaveFileDialog;
		private System.Windows.Forms.OpenFileDialog OpenFileDialog;
		private System.Windows.Forms.MenuItem mnuPodatnicy;
		public System.Windows.Forms.MenuItem mnuPodatnicyOsoby;
		public System.Windows.Forms.MenuItem mnuPodatnicyFirmy;
		public System.Windows.Forms.MenuItem mnuPlikImportujRozliczenie;
		public System.Windows.Forms.MenuItem mnuPlikEksportujRozliczenie;
		private System.Windows.Forms.MenuItem mnuPomocOpinia;
		private System.Windows.Forms.MenuItem mnuRozliczeniaSep;
		public System.Windows.Forms.MenuItem mnuRozliczeniaRoczne;
		public System.Windows.Forms.MenuItem mnuRozliczeniaPIT11;
		public System.Windows.Forms.MenuItem mnuRozliczeniaPIT40;
		public System.Windows.Forms.MenuItem mnuPlikZapiszEdeklaracje;
		private System.Windows.Forms.MenuItem mnuNarzedziaPrzypomnij;
		private System.Windows.Forms.MenuItem menuItem1;
		/// <summary>
		/// Shown in the About dialog; it keeps this placeholder text if the constructor cannot read
		/// the file version of motorx.ocx.
		/// </summary>
		public string MotorVersion = "niedostępna";


		/// <summary>
		/// Database name passed as the second argument to SQLBackupRestore.exe for upgrade, backup
		/// and restore.
		/// </summary>
		public	static	string	dbName	=	"Jupiter2003";
		/// <summary>
		/// These static fields hold the mode set by the most recent SetApp call; the constructor
		/// fills them before the window is first shown.
		/// </summary>
		public	static	string	tryb	=	"";
		public	static	string	skrypt	=	"";
		public	static	string	iskrypt	=	"1";
		public	static	string	wizard	=	"";
		public	static	string	scriptpass	=	"";


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MainFrame()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Sets the window title and the static fields to person mode, which matches the
			// checked Osoby and Zeznania roczne menu items set in InitializeComponent.
			SetApp("Jupiter");

			// 
			//  set up links between components
			// 
			cmpListaKlientow1.SetParent(this);
			// Each list component gets a reference to this form before the window is shown.
			cmpListaFirm1.SetParent(this);
			// The details panels only display data in the main window, even though the designer
			// leaves them editable.
			cmpDaneKlienta1.ReadOnly = true;
			cmpDaneFirmy1.ReadOnly = true;

			// arrange main window
			WindowState = FormWindowState.Maximized;

			// get motor version
			try
			{
				// GetVersionInfo throws when the file is missing; the catch shows the message and
				// the form still opens with the default MotorVersion.
				FileVersionInfo	motor_version_info	=	FileVersionInfo.GetVersionInfo(Application.StartupPath + "\\motorx.ocx");
				MotorVersion	=	motor_version_info.FileVersion;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message.ToString());
			}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainFrame));
			this.SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.menuMenu = new System.Windows.Forms.MainMenu();
			this.mnuPlik = new System.Windows.Forms.MenuItem();
			this.mnuPlikImportujRozliczenie = new System.Windows.Forms.MenuItem();
			this.mnuPlikEksportujRozliczenie = new System.Windows.Forms.MenuItem();
			this.mnuPlikZapiszEdeklaracje = new System.Windows.Forms.MenuItem();
			this.mnuPlikSep = new System.Windows.Forms.MenuItem();
			this.mnuPlikZakoncz = new System.Windows.Forms.MenuItem();
			this.mnuPodatnicy = new System.Windows.Forms.MenuItem();
			this.mnuPodatnicyOsoby = new System.Windows.Forms.MenuItem();
			this.mnuPodatnicyFirmy = new System.Windows.Forms.MenuItem();
			this.mnuRozliczenia = new System.Windows.Forms.MenuItem();
			this.mnuRozliczeniaRoczne = new System.Windows.Forms.MenuItem();
			this.mnuRozliczeniaSep = new System.Windows.Forms.MenuItem();
			this.mnuRozliczeniaPIT11 = new System.Windows.Forms.MenuItem();
			this.mnuRozliczeniaPIT40 = new System.Windows.Forms.MenuItem();
			this.mnuNarzedzia = new System.Windows.Forms.MenuItem();
			this.mnuNarzedziaAktualizacja = new System.Windows.Forms.MenuItem();
			this.mnuNarzedziaArchiwizuj = new System.Windows.Forms.MenuItem();
			this.mnuNarzedziaOdtworz = new System.Windows.Forms.MenuItem();
			this.mnuNarzedziaPrzypomnij = new System.Windows.Forms.MenuItem();
			this.mnuPomoc = new System.Windows.Forms.MenuItem();
			this.mnuPomocTematy = new System.Windows.Forms.MenuItem();
			this.mnuPomocOpinia = new System.Windows.Forms.MenuItem();
			this.mnuPomocInfo = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.panelLB = new System.Windows.Forms.Panel();
			this.cmpListaKlientow1 = new cmpListaKlientow();
			this.cmpListaFirm1 = new cmpListaFirm();
			this.panelRB = new System.Windows.Forms.Panel();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panelR2 = new System.Windows.Forms.Panel();
			this.cmpDaneKlienta1 = new cmpDaneKlienta();
			this.cmpDaneFirmy1 = new cmpDaneFirmy();
			this.panelR1 = new System.Windows.Forms.Panel();
			this.cmpListaRozliczen1 = new cmpListaRozliczen();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelLB.SuspendLayout();
			this.panelRB.SuspendLayout();
			this.panelR2.SuspendLayout();
			this.panelR1.SuspendLayout();
			this.SuspendLayout();
			// 
			// SaveFileDialog
			// 
			this.SaveFileDialog.DefaultExt = "bac";
			this.SaveFileDialog.Filter = "Pliki archiwalne bazy danych|*.bac";
			this.SaveFileDialog.Title = "Zapisz bazę danych do pliku";
			// 
			// OpenFileDialog
			// 
			this.OpenFileDialog.Filter = "Pliki archiwalne bazy danych|*.bac";
			this.OpenFileDialog.Title = "Odtwórz bazę danych z pliku";
			// 
			// menuMenu
			// 
			this.menuMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.mnuPlik,
																					 this.mnuPodatnicy,
																					 this.mnuRozliczenia,
																					 this.mnuNarzedzia,
																					 this.mnuPomoc,
																					 this.menuItem1});
			// 
			// mnuPlik
			// 
			this.mnuPlik.Index = 0;
			this.mnuPlik.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuPlikImportujRozliczenie,
																					this.mnuPlikEksportujRozliczenie,
																					this.mnuPlikZapiszEdeklaracje,
																					this.mnuPlikSep,
																					this.mnuPlikZakoncz});
			this.mnuPlik.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.mnuPlik.Text = "&Plik";
			// 
			// mnuPlikImportujRozliczenie
			// 
			this.mnuPlikImportujRozliczenie.Enabled = false;
			this.mnuPlikImportujRozliczenie.Index = 0;
			this.mnuPlikImportujRozliczenie.Text = "Importuj rozliczenie";
			this.mnuPlikImportujRozliczenie.Click += new System.EventHandler(this.mnuPlikImportujRozliczenie_Click);
			// 
			// mnuPlikEksportujRozliczenie
			// 
			this.mnuPlikEksportujRozliczenie.Enabled = false;
			this.mnuPlikEksportujRozliczenie.Index = 1;
			this.mnuPlikEksportujRozliczenie.Text = "Eksportuj rozliczenie";
			this.mnuPlikEksportujRozliczenie.Click += new System.EventHandler(this.mnuPlikEksportujRozliczenie_Click);
			// 
			// mnuPlikZapiszEdeklaracje
			// 
			this.mnuPlikZapiszEdeklaracje.Index = 2;
			this.mnuPlikZapiszEdeklaracje.Text = "Zapisz jako e-&deklarację";
			this.mnuPlikZapiszEdeklaracje.Visible = false;
			this.mnuPlikZapiszEdeklaracje.Click += new System.EventHandler(this.mnuPlikZapiszEdeklaracje_Click);
			// 
			// mnuPlikSep
			// 
			this.mnuPlikSep.Index = 3;
			this.mnuPlikSep.Text = "-";
			// 
			// mnuPlikZakoncz
			// 
			this.mnuPlikZakoncz.Index = 4;
			this.mnuPlikZakoncz.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.mnuPlikZakoncz.Text = "Zakończ";
			this.mnuPlikZakoncz.Click += new System.EventHandler(this.mnuPlikZakoncz_Click);
			// 
			// mnuPodatnicy
			// 
			this.mnuPodatnicy.Index = 1;
			this.mnuPodatnicy.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mnuPodatnicyOsoby,
																						 this.mnuPodatnicyFirmy});
			this.mnuPodatnicy.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.mnuPodatnicy.Text = "Po&datnicy";
			// 
			// mnuPodatnicyOsoby
			// 
			this.mnuPodatnicyOsoby.Checked = true;
			this.mnuPodatnicyOsoby.Index = 0;
			this.mnuPodatnicyOsoby.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.mnuPodatnicyOsoby.Text = "Osoby";
			this.mnuPodatnicyOsoby.Click += new System.EventHandler(this.mnuPodatnicyOsoby_Click);
			// 
			// mnuPodatnicyFirmy
			// 
			this.mnuPodatnicyFirmy.Index = 1;
			this.mnuPodatnicyFirmy.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.mnuPodatnicyFirmy.Text = "Firmy";
			this.mnuPodatnicyFirmy.Click += new System.EventHandler(this.mnuPodatnicyFirmy_Click);
			// 
			// mnuRozliczenia
			// 
			this.mnuRozliczenia.Index = 2;
			this.mnuRozliczenia.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.mnuRozliczeniaRoczne,
																						   this.mnuRozliczeniaSep,
																						   this.mnuRozliczeniaPIT11,
																						   this.mnuRozliczeniaPIT40});
			this.mnuRozliczenia.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
			this.mnuRozliczenia.Text = "&Rozliczenia";
			// 
			// mnuRozliczeniaRoczne
			// 
			this.mnuRozliczeniaRoczne.Checked = true;
			this.mnuRozliczeniaRoczne.Index = 0;
			this.mnuRozliczeniaRoczne.Text = "Zeznania roczne";
			this.mnuRozliczeniaRoczne.Click += new System.EventHandler(this.mnuRozliczeniaRoczne_Click);
			// 
			// mnuRozliczeniaSep
			// 
			this.mnuRozliczeniaSep.Index = 1;
			this.mnuRozliczeniaSep.Text = "-";
			// 
			// mnuRozliczeniaPIT11
			// 
			this.mnuRozliczeniaPIT11.Enabled = false;
			this.mnuRozliczeniaPIT11.Index = 2;
			this.mnuRozliczeniaPIT11.Text = "PIT-11";
			this.mnuRozliczeniaPIT11.Click += new System.EventHandler(this.mnuRozliczeniaPIT11_Click);
			// 
			// mnuRozliczeniaPIT40
			// 
			this.mnuRozliczeniaPIT40.Enabled = false;
			this.mnuRozliczeniaPIT40.Index = 3;
			this.mnuRozliczeniaPIT40.Text = "PIT-40";
			this.mnuRozliczeniaPIT40.Click += new System.EventHandler(this.mnuRozliczeniaPIT40_Click);
			// 
			// mnuNarzedzia
			// 
			this.mnuNarzedzia.Index = 3;
			this.mnuNarzedzia.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mnuNarzedziaAktualizacja,
																						 this.mnuNarzedziaArchiwizuj,
																						 this.mnuNarzedziaOdtworz,
																						 this.mnuNarzedziaPrzypomnij});
			this.mnuNarzedzia.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.mnuNarzedzia.Text = "&Narzędzia";
			// 
			// mnuNarzedziaAktualizacja
			// 
			this.mnuNarzedziaAktualizacja.Index = 0;
			this.mnuNarzedziaAktualizacja.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.mnuNarzedziaAktualizacja.Text = "Sprawdź aktualizacje";
			this.mnuNarzedziaAktualizacja.Click += new System.EventHandler(this.mnuNarzedziaAktualizacja_Click);
			// 
			// mnuNarzedziaArchiwizuj
			// 
			this.mnuNarzedziaArchiwizuj.Index = 1;
			this.mnuNarzedziaArchiwizuj.Shortcut = System.Windows.Forms.Shortcut.CtrlB;
			this.mnuNarzedziaArchiwizuj.Text = "Archiwizuj bazę danych";
			this.mnuNarzedziaArchiwizuj.Click += new System.EventHandler(this.mnuNarzedziaArchiwizuj_Click);
			// 
			// mnuNarzedziaOdtworz
			// 
			this.mnuNarzedziaOdtworz.Index = 2;
			this.mnuNarzedziaOdtworz.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
			this.mnuNarzedziaOdtworz.Text = "Odtwórz bazę danych";
			this.mnuNarzedziaOdtworz.Click += new System.EventHandler(this.mnuNarzedziaOdtworz_Click);
			// 
			// mnuNarzedziaPrzypomnij
			// 
			this.mnuNarzedziaPrzypomnij.Index = 3;
			this.mnuNarzedziaPrzypomnij.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.mnuNarzedziaPrzypomnij.Text = "Przypomnj o archiwizacji";
			this.mnuNarzedziaPrzypomnij.Click += new System.EventHandler(this.mnuNarzedziaPrzypomnij_Click);
			// 
			// mnuPomoc
			// 
			this.mnuPomoc.Index = 4;
			this.mnuPomoc.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuPomocTematy,
																					  this.mnuPomocOpinia,
																					  this.mnuPomocInfo});
			this.mnuPomoc.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.mnuPomoc.Text = "Pomo&c";
			// 
			// mnuPomocTematy
			// 
			this.mnuPomocTematy.Index = 0;
			this.mnuPomocTematy.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.mnuPomocTematy.Text = "Tematy pomocy";
			this.mnuPomocTematy.Click += new System.EventHandler(this.mnuPomocTematy_Click);
			// 
			// mnuPomocOpinia
			// 
			this.mnuPomocOpinia.Index = 1;
			this.mnuPomocOpinia.Text = "Opinia o programie";
			this.mnuPomocOpinia.Click += new System.EventHandler(this.mnuPomocOpinia_Click);
			// 
			// mnuPomocInfo
			// 
			this.mnuPomocInfo.Index = 2;
			this.mnuPomocInfo.Text = "Jupiter 2008 PRO - informacje";
			this.mnuPomocInfo.Click += new System.EventHandler(this.mnuPomocInfo_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 5;
			this.menuItem1.Text = "";
			// 
			// panelLB
			// 
			this.panelLB.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelLB.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.cmpListaKlientow1,
																				  this.cmpListaFirm1});
			this.panelLB.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLB.Location = new System.Drawing.Point(0, 0);
			this.panelLB.Name = "panelLB";
			this.panelLB.Size = new System.Drawing.Size(370, 551);
			this.panelLB.TabIndex = 10;
			// 
			// cmpListaKlientow1
			// 
			this.cmpListaKlientow1.BackColor = System.Drawing.SystemColors.Control;
			this.cmpListaKlientow1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmpListaKlientow1.Location = new System.Drawing.Point(0, 0);
			this.cmpListaKlientow1.Name = "cmpListaKlientow1";
			this.cmpListaKlientow1.Size = new System.Drawing.Size(366, 547);
			this.cmpListaKlientow1.TabIndex = 11;
			// 
			// cmpListaFirm1
			// 
			this.cmpListaFirm1.BackColor = System.Drawing.SystemColors.Control;
			this.cmpListaFirm1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmpListaFirm1.Location = new System.Drawing.Point(0, 0);
			this.cmpListaFirm1.Name = "cmpListaFirm1";
			this.cmpListaFirm1.Size = new System.Drawing.Size(366, 547);
			this.cmpListaFirm1.TabIndex = 0;
			// 
			// panelRB
			// 
			this.panelRB.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.splitter2,
																				  this.panelR2,
																				  this.panelR1});
			this.panelRB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelRB.DockPadding.Left = 2;
			this.panelRB.Location = new System.Drawing.Point(370, 0);
			this.panelRB.Name = "panelRB";
			this.panelRB.Size = new System.Drawing.Size(422, 551);
			this.panelRB.TabIndex = 18;
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point(2, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.splitter2.Size = new System.Drawing.Size(420, 1);
			this.splitter2.TabIndex = 26;
			this.splitter2.TabStop = false;
			// 
			// panelR2
			// 
			this.panelR2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelR2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.cmpDaneKlienta1,
																				  this.cmpDaneFirmy1});
			this.panelR2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelR2.DockPadding.Left = 1;
			this.panelR2.DockPadding.Top = 2;
			this.panelR2.Location = new System.Drawing.Point(2, 363);
			this.panelR2.Name = "panelR2";
			this.panelR2.Size = new System.Drawing.Size(420, 188);
			this.panelR2.TabIndex = 25;
			// 
			// cmpDaneKlienta1
			// 
			this.cmpDaneKlienta1.AutoScroll = true;
			this.cmpDaneKlienta1.BackColor = System.Drawing.SystemColors.Control;
			this.cmpDaneKlienta1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmpDaneKlienta1.EditColor = System.Drawing.SystemColors.Window;
			this.cmpDaneKlienta1.idKlient = -1;
			this.cmpDaneKlienta1.Location = new System.Drawing.Point(1, 2);
			this.cmpDaneKlienta1.Name = "cmpDaneKlienta1";
			this.cmpDaneKlienta1.PanelsColor = System.Drawing.SystemColors.ControlLight;
			this.cmpDaneKlienta1.ReadOnly = false;
			this.cmpDaneKlienta1.Size = new System.Drawing.Size(415, 182);
			this.cmpDaneKlienta1.TabIndex = 23;
			// 
			// cmpDaneFirmy1
			// 
			this.cmpDaneFirmy1.AutoScroll = true;
			this.cmpDaneFirmy1.BackColor = System.Drawing.SystemColors.Control;
			this.cmpDaneFirmy1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmpDaneFirmy1.EditColor = System.Drawing.SystemColors.Window;
			this.cmpDaneFirmy1.idFirma = -1;
			this.cmpDaneFirmy1.Location = new System.Drawing.Point(1, 2);
			this.cmpDaneFirmy1.Name = "cmpDaneFirmy1";
			this.cmpDaneFirmy1.PanelsColor = System.Drawing.SystemColors.ControlLight;
			this.cmpDaneFirmy1.ReadOnly = false;
			this.cmpDaneFirmy1.Size = new System.Drawing.Size(415, 182);
			this.cmpDaneFirmy1.TabIndex = 0;
			// 
			// panelR1
			// 
			this.panelR1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelR1.Controls.Add(this.cmpListaRozliczen1);
			this.panelR1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelR1.Location = new System.Drawing.Point(2, 0);
			this.panelR1.Name = "panelR1";
			this.panelR1.Size = new System.Drawing.Size(420, 551);
			this.panelR1.TabIndex = 24;
			// 
			// cmpListaRozliczen1
			// 
			this.cmpListaRozliczen1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmpListaRozliczen1.Location = new System.Drawing.Point(0, 0);
			this.cmpListaRozliczen1.Name = "cmpListaRozliczen1";
			this.cmpListaRozliczen1.Size = new System.Drawing.Size(416, 547);
			this.cmpListaRozliczen1.TabIndex = 19;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(370, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 551);
			this.splitter1.TabIndex = 19;
			this.splitter1.TabStop = false;
			// 
			// MainFrame
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 551);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.splitter1,
																		  this.panelRB,
																		  this.panelLB});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.menuMenu;
			this.Name = "MainFrame";
			this.Load += new System.EventHandler(this.MainFrame_Load);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.MainFrame_Layout);
			this.panelLB.ResumeLayout(false);
			this.panelRB.ResumeLayout(false);
			this.panelR2.ResumeLayout(false);
			this.panelR1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Called before any other Wspolne member in Main.
			Wspolne.SetParams( "SOFTWARE\\Kestrel\\Jupiter 2008 Pro" );

			// verify serial number
			TSerialNumber SerialNumber = new TSerialNumber();
			// With an invalid serial number Main returns right away, so no connection, splash or
			// window follows.
			if( !SerialNumber.IsValid() )
			{
				MessageBox.Show( "Wprowadzono niepoprawny (lub niezgodny z numerem NIP) numer seryjny produktu\n" +
					             "Proszę przeinstalować aplikację!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}
			// CheckDemo reads this flag to decide whether to limit settlements.
			Wspolne.DEMO	=	SerialNumber.IsDemo();

			// get motor version
			string motor_version = "0.0";
			// Unlike the constructor, Main ignores a failed version read and keeps "0.0" for the
			// splash.
			try
			{
				System.Diagnostics.FileVersionInfo	motor_version_info	=	System.Diagnostics.FileVersionInfo.GetVersionInfo( Application.StartupPath + "\\motorx.ocx" );
				motor_version = motor_version_info.FileVersion;
			}
			catch( System.Exception )
			{
			}

			// show About
			About	about	=	new About( motor_version );
			// The About dialog is used as a splash: the buttons are hidden and the timer runs at
			// 2000 ms; ShowDialog blocks Main until the dialog closes.
			about.timer1.Interval	=	2000;
			about.button1.Visible	=	false;
			about.button2.Visible	=	false;
			about.timer1.Start();
			about.ShowDialog();

			// check version
			Wspolne.defaultUser	=	System.Configuration.ConfigurationManager.AppSettings["login_domyslny"];
			// Default credentials are read from the appSettings keys and stored in Wspolne before
			// StartServer runs.
			Wspolne.defaultPwd	=	System.Configuration.ConfigurationManager.AppSettings["haslo_domyslne"];
			Wspolne.StartServer();
			// Without a connection Main exits quietly and shows no message here.
			if( Wspolne.GetConnection() == null )
				return;
			string	dbVer	=	Wspolne.CheckVersion();
			// Combines the two version parts, e.g. dbVerHi 2 and dbVerLo 0 give 20, and 1 and 9
			// give 19.
			int		iVer	=	10 * Wspolne.dbVerHi + Wspolne.dbVerLo;
			// A value of zero or below means CheckVersion could not read a version.
			if( iVer <= 0 )
			{
				MessageBox.Show( "Nieudana próba odczytu wersji danych", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}

			// update db if needed
			if( iVer > 0 && iVer < 20 )
			{
				// upgrade database to current version
				string	[]	ver	=	dbVer.Split( new Char [] {'.'} );
				ProcessStartInfo	startInfo = new ProcessStartInfo();
				startInfo.FileName = Application.StartupPath + "\\SQLBackupRestore.exe";
				startInfo.Arguments = string.Format("{0} {1} {2} {3} {4}",Wspolne.GetServerName(),dbName,ver[1],"sa","upgrade");
				startInfo.UseShellExecute = false;
				startInfo.CreateNoWindow = true;
                startInfo.WorkingDirectory = Application.StartupPath;
				Process	p = new Process();
				p.StartInfo = startInfo;
				p.Start();
			}
			else if( iVer == 20 )
			{
				// start main window
				Application.Run( new MainFrame() );
			}
			else
			{
				// too new database
				MessageBox.Show( "Baza danych związana jest z nowszą wersją aplikacji - prosimy zainstalować najnowszą wersję aplikacji.", 
					             Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Called with the selected person id; it updates the details view, then reloads the
		/// settlement list before its menus are recomputed, and finally refreshes the person list
		/// menus.
		/// </summary>
		public void KlientChanged( int id )
		{
			cmpDaneKlienta1.idKlient = id;
			cmpListaRozliczen1.GetDbList();
			cmpListaRozliczen1.SetMenus();
			cmpListaKlientow1.SetMenus();
		}

		/// <summary>
		/// Company counterpart of KlientChanged, with the same order of steps.
		/// </summary>
		public void FirmaChanged(int id)
		{
			cmpDaneFirmy1.idFirma = id;
			cmpListaRozliczen1.GetDbList();
			cmpListaRozliczen1.SetMenus();
			cmpListaFirm1.SetMenus();
		}

		/// <summary>
		/// Reloads only the person list, even in company mode.
		/// </summary>
		public void Deselect()
		{
			cmpListaKlientow1.GetDbList();
		}

		/// <summary>
		/// Sets the title to the product name and fills the four static mode fields; an
		/// unrecognised value changes only the title.
		/// </summary>
		private void SetApp( string app )
		{
			Text	=	Application.ProductName;
			if( app == "Jupiter" )
			{
				wizard	=	"";
				skrypt	=	"Jupiter";
				iskrypt	=	"1";
				tryb	=	"rozliczenie";
			}
			else if( app == "PIT11" )
			{
				wizard	=	"";
				skrypt	=	"PIT11";
				iskrypt	=	"2";
				tryb	=	"PIT-11";
			}
			else if( app == "PIT40" )
			{
				tryb	=	"PIT-40";
				wizard	=	"";
				skrypt	=	"PIT40";
				iskrypt	=	"3";
			}
		}

		/// <summary>
		/// Returns a status string: "pelna_wersja" for the years 2003 to 2007 or when not in demo
		/// mode, "brak_polaczenia" with no connection, "pierwsze_rozliczenie" when there is no 2008
		/// settlement yet, "KlientDemo" when the first 2008 settlement belongs to id, otherwise
		/// that settlement owner's first name and surname, and "sql_exeption" after a SqlException.
		/// </summary>
		public string CheckDemo( string rok, int id )
		{
			if( rok == "2003" || rok == "2004" || rok == "2005" || rok == "2006" || rok == "2007" || !Wspolne.DEMO )
				return "pelna_wersja";

			string				query	=	"";
			SqlCommand			cmd		=	null;
			SqlDataReader		reader	=	null;
			SqlConnection		cn		=	Wspolne.GetConnection();

			if( cn == null )
				return "brak_polaczenia";

			try
			{
				query	=	"select r.idKlient, k.sImie, k.sNazwisko from tRozliczenia r, tKlient k where r.iRok=2008 and r.idKlient=k.id";
				cmd		=	new SqlCommand( query, cn );
				reader	=	cmd.ExecuteReader();
				// Only the first joined row is examined; e.g. if it has idKlient 7,
				// CheckDemo("2008", 7) returns "KlientDemo" and CheckDemo("2008", 9) returns that
				// person's name.
				if( !reader.Read() )
					return "pierwsze_rozliczenie";
				else
				{
					if( reader.GetInt32(0) == id )
						return "KlientDemo";
					else
						return reader.GetString(1)+" "+reader.GetString(2);
				}
			}
			catch( SqlException ex )
			{
				Wspolne.HandleException(ex);
				return "sql_exeption";
			}
			finally
			{
				// Runs on every path, including the early returns inside the try, so the reader is
				// closed.
				if( reader != null && !reader.IsClosed )
					reader.Close();
			}
		}

		public void DeleteKlient()
		{
			cmpDaneKlienta1.DeleteKlient();
		}

		public void DeleteFirma()
		{
			cmpDaneFirmy1.DeleteFirma();
		}


		private void MainFrame_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			SetComponents();
		}

		private void SetComponents()
		{
		}

		private void splitter1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			SetComponents();
		}

		private void cmpListaRozliczen1_Load(object sender, System.EventArgs e)
		{
		
		}

		private void mnuPlikZakoncz_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void mnuPomocTematy_Click(object sender, System.EventArgs e)
		{
			// Opens Pomoc.chm from the application folder.
			Help.ShowHelp( this, Application.StartupPath+"\\Pomoc.chm" );
		}

		private void mnuPomocInfo_Click(object sender, System.EventArgs e)
		{
			// Unlike the splash, this About dialog keeps its default buttons and timer settings.
			About	about	=	new About( MotorVersion );
			about.ShowDialog();
		}

		private void mnuNarzedziaArchiwizuj_Click(object sender, System.EventArgs e)
		{
			// start archiving process
			if( DialogResult.OK == SaveFileDialog.ShowDialog() )
			{
				// The tool runs asynchronously, so this form never learns whether the backup
				// succeeded.
				ProcessStartInfo	startInfo = new ProcessStartInfo();
				startInfo.FileName = Application.StartupPath + "\\SQLBackupRestore.exe";
				// change spaces to # because cmd.exe pass whole PATH+FILE name and because of spaces shorten names or ""s doesn't work as should
				// probably # will not appear in PATH+FILE names 
				// and data base will never see that # will be changed in it to spaces
				// '#' may be inverted in file name, but that is not our problem because we use the same name  
				startInfo.Arguments	=	string.Format("{0} {1} {2} {3} {4}",Wspolne.GetServerName(),dbName,
					                       SaveFileDialog.FileName.Replace(" ","#"),"sa","backup");
				// Together with CreateNoWindow, this runs the tool directly with no console
				// window.
				startInfo.UseShellExecute = false;
				startInfo.CreateNoWindow = true;
                startInfo.WorkingDirectory = Application.StartupPath;
				Process	p = new Process();
				p.StartInfo = startInfo;
				p.Start();
			}
		}

		private void mnuNarzedziaOdtworz_Click(object sender, System.EventArgs e)
		{
			// start restoring process
			if( DialogResult.OK == OpenFileDialog.ShowDialog() )
			{
				ProcessStartInfo	startInfo = new ProcessStartInfo();
				startInfo.FileName = Application.StartupPath + "\\SQLBackupRestore.exe";
				// change spaces to # because cmd.exe pass whole PATH+FILE name and because of spaces shorten names or ""s doesn't work as should
				// probably # will not appear in PATH+FILE names 
				// and data base will never see that # will be changed in it to spaces
				// '#' may be inverted in file name, but that is not our problem because we use the same name  
				startInfo.Arguments	=	string.Format("{0} {1} {2} {3} {4}",Wspolne.GetServerName(),dbName,
					OpenFileDialog.FileName.Replace(" ","#"),"sa","restore");
				startInfo.UseShellExecute = false;
				startInfo.CreateNoWindow = true;
                startInfo.WorkingDirectory = Application.StartupPath;
				Process	p = new Process();
				p.StartInfo = startInfo;
				p.Start();
				// Closing the main form ends Application.Run in Main, so the application exits
				// while the restore tool keeps running against the database.
				Close();
			}
		}

		private void mnuNarzedziaAktualizacja_Click(object sender, System.EventArgs e)
		{
			// The query string carries the running product version so the page can compare it.
			string	site_ver	=	"http://kestrel.example/sprawdz_wersje/ver_new.html?app=J08PRO&ver_klient="+Application.ProductVersion;
			// The wait cursor only covers starting the browser process, not loading the page.
			this.Cursor = Cursors.WaitCursor;
			// The page is shown in the browser, as Explorer does it.
			System.Diagnostics.Process.Start("IExplore", site_ver);
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Switches to person mode first, so the person list is visible before it is reloaded.
		/// </summary>
		public void mnuPodatnicyOsoby_Click(object sender, System.EventArgs e)
		{
			FirmaOsobaSwitch("osoba");
			cmpListaKlientow1.GetDbList();
		}

		public void mnuPodatnicyFirmy_Click(object sender, System.EventArgs e)
		{
			FirmaOsobaSwitch("firma");
			cmpListaFirm1.GetDbList();
		}

		private void mnuPlikImportujRozliczenie_Click(object sender, System.EventArgs e)
		{
			cmpListaRozliczen1.ImportujRozliczenie();
		}

		private void mnuPlikEksportujRozliczenie_Click(object sender, System.EventArgs e)
		{
			cmpListaRozliczen1.ExportujRozliczenie();
		}

		private void mnuPomocOpinia_Click(object sender, System.EventArgs e)
		{
			PomocFrm	op = new PomocFrm();
			op.Text = "Opinia o programie";
			op.ShowHtmlPageNew("opinia_o_programie.html");
			op.ShowDialog();
		}

		/// <summary>
		/// Checks the annual item and restores the person-mode script values.
		/// </summary>
		public void mnuRozliczeniaRoczne_Click(object sender, System.EventArgs e)
		{
			mnuRozliczeniaRoczne.Checked	=	true;
			SetApp("Jupiter");
		}

		/// <summary>
		/// PIT-11 and PIT-40 act as a pair of exclusive choices, so each handler unchecks the
		/// other.
		/// </summary>
		public void mnuRozliczeniaPIT11_Click(object sender, System.EventArgs e)
		{
			mnuRozliczeniaPIT11.Checked	=	true;
			mnuRozliczeniaPIT40.Checked	=	false;
			SetApp("PIT11");
		}

		public void mnuRozliczeniaPIT40_Click(object sender, System.EventArgs e)
		{
			mnuRozliczeniaPIT40.Checked	=	true;
			mnuRozliczeniaPIT11.Checked	=	false;
			SetApp("PIT40");
		}

		/// <summary>
		/// Any value other than "osoba" selects company mode. Person mode enables only the annual
		/// settlement item, while company mode disables it and enables PIT-11 and PIT-40, with
		/// PIT-11 as the default. Column 4 of lvRozlicz is renamed, so that list needs at least
		/// five columns.
		/// </summary>
		public void FirmaOsobaSwitch( string modul )
		{
			if( modul == "osoba" )
			{
				mnuPodatnicyOsoby.Checked	=	true;
				mnuPodatnicyFirmy.Checked	=	false;

				mnuRozliczeniaRoczne.Enabled	=	true;
				mnuRozliczeniaRoczne.Checked	=	true;
				mnuRozliczeniaPIT11.Checked	=	false;
				mnuRozliczeniaPIT40.Checked	=	false;
				mnuRozliczeniaPIT11.Enabled	=	false;
				mnuRozliczeniaPIT40.Enabled	=	false;

				cmpListaKlientow1.Visible		=	true;
				cmpDaneKlienta1.Visible		=	true;
				cmpListaFirm1.Visible			=	false;
				cmpDaneFirmy1.Visible			=	false;

				cmpListaRozliczen1.lvRozlicz.Columns[4].Text	=	"Firma";
				SetApp("Jupiter");
			}
			else
			{
				mnuPodatnicyFirmy.Checked	=	true;
				mnuPodatnicyOsoby.Checked	=	false;

				mnuRozliczeniaRoczne.Enabled	=	false;
				mnuRozliczeniaRoczne.Checked	=	false;
				mnuRozliczeniaPIT11.Enabled	=	true;
				mnuRozliczeniaPIT40.Enabled	=	true;
				mnuRozliczeniaPIT11.Checked	=	true;
				mnuRozliczeniaPIT40.Checked	=	false;

				cmpListaFirm1.Visible		=	true;
				cmpDaneFirmy1.Visible		=	true;
				cmpListaKlientow1.Visible	=	false;
				cmpDaneKlienta1.Visible	=	false;

				cmpListaRozliczen1.lvRozlicz.Columns[4].Text	=	"Podatnik";
				SetApp("PIT11");
			}
		}

		private void mnuPlikZapiszEdeklaracje_Click(object sender, System.EventArgs e)
		{
			EDeklaracje	ed	=	new EDeklaracje();
			// Takes the settlement id from the Tag of the first selected row, so at least one row
			// must be selected.
			ed.id_rozl	=	cmpListaRozliczen1.lvRozlicz.SelectedItems[0].Tag.ToString();
			ed.ZapiszEdeklaracje();
		}

		private void mnuNarzedziaPrzypomnij_Click(object sender, System.EventArgs e)
		{
			Reminder	re	=	new Reminder();
			re.ShowDialog();
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// For this message a Reminder is created, and it is shown only if its bShow flag is
			// set; the message is still passed to the base class either way.
			if( m.Msg == 0x18 )
			{
				Reminder	re	=	new Reminder();
				if( re.bShow )				
					re.ShowDialog();
			}
			base.WndProc(ref m);
		
		}

		private void MainFrame_Load(object sender, System.EventArgs e)
		{
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			Kraje	k	=	new Kraje();
			k.ShowDialog();		
		}
	}
}

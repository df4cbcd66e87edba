using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using DBAccess;

namespace JupiterPro
{
	/// <summary>
	/// Opcje programu i przypomnienie o archiwizacji. Ustawienia leżą w kluczu programu
	/// (HKLM\SOFTWARE\Elfin\&lt;ProductName&gt;, ten sam, który Main podaje Wspolne.SetParams):
	/// "PrzypomnijDni" (co ile dni przypominać o archiwizacji, 0 = nie przypominać),
	/// "DataPrzypomnienia" (ostatnie przypomnienie, yyyy-MM-dd) i "TrybRoboczy" ("tak" = e-deklaracje
	/// do bramki produkcyjnej), który Wspolne.EnterOwnPassword czyta przy starcie.
	/// </summary>
	public class Reminder : Form
	{
		private Button button1;
		private Button button2;
		private GroupBox grpTryb;
		private RadioButton rbExpert;
		private RadioButton rbPro;
		private CheckBox chkPrzypomnij;
		private NumericUpDown nudDni;
		private Label lblDni;
		private CheckBox chkTrybRoboczy;
		private Label lblPrzypomnienie;
		private Container components = null;
		/// <summary>
		/// Czy przypomnienie o archiwizacji jest należne (liczone w konstruktorze).
		/// </summary>
		public bool bShow = false;
		private string klucz = "SOFTWARE\\Elfin\\" + Application.ProductName;

		public Reminder()
		{
			InitializeComponent();
			RegistryKey rk = Registry.LocalMachine.OpenSubKey(klucz, false);
			int dni = 0;
			string data = "";
			if (rk != null)
			{
				dni = Convert.ToInt32(rk.GetValue("PrzypomnijDni", 0));
				data = (string)rk.GetValue("DataPrzypomnienia", "");
				chkTrybRoboczy.Checked = "tak".Equals(rk.GetValue("TrybRoboczy", ""));
				rk.Close();
			}
			chkPrzypomnij.Checked = dni > 0;
			nudDni.Value = dni > 0 ? dni : 7;
			// Należne, gdy przypomnienia są włączone, a od ostatniego minęła ustawiona liczba dni.
			bShow = dni > 0 && (data.Length == 0 || DateTime.Today >= DateTime.ParseExact(data, "yyyy-MM-dd", null).AddDays(dni));
			lblPrzypomnienie.Visible = bShow;
		}

		/// <summary>
		/// Tryb programu wybrany w oknie: true EXPERT, false PRO.
		/// </summary>
		public bool bExpert
		{
			get { return rbExpert.Checked; }
			set { rbExpert.Checked = value; rbPro.Checked = !value; }
		}

		/// <summary>
		/// Zmiana trybu jest dostępna tylko, gdy program działa w trybie EXPERT (z licencji);
		/// w PRO wybór jest zablokowany.
		/// </summary>
		public void SetDemo(bool bMozna)
		{
			grpTryb.Enabled = bMozna;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			button1 = new Button();
			button2 = new Button();
			grpTryb = new GroupBox();
			rbExpert = new RadioButton();
			rbPro = new RadioButton();
			chkPrzypomnij = new CheckBox();
			nudDni = new NumericUpDown();
			lblDni = new Label();
			chkTrybRoboczy = new CheckBox();
			lblPrzypomnienie = new Label();
			grpTryb.SuspendLayout();
			((ISupportInitialize)(nudDni)).BeginInit();
			this.SuspendLayout();
			// 
			// lblPrzypomnienie
			// 
			lblPrzypomnienie.ForeColor = Color.DarkRed;
			lblPrzypomnienie.Location = new Point(12, 8);
			lblPrzypomnienie.Name = "lblPrzypomnienie";
			lblPrzypomnienie.Size = new Size(320, 30);
			lblPrzypomnienie.Text = "Przypomnienie: zapisz kopię bazy danych (Plik > Archiwum > Zapisz).";
			// 
			// grpTryb
			// 
			grpTryb.Controls.Add(rbExpert);
			grpTryb.Controls.Add(rbPro);
			grpTryb.Location = new Point(12, 42);
			grpTryb.Name = "grpTryb";
			grpTryb.Size = new Size(320, 48);
			grpTryb.TabStop = false;
			grpTryb.Text = "Tryb programu";
			// 
			// rbExpert
			// 
			rbExpert.Location = new Point(12, 18);
			rbExpert.Name = "rbExpert";
			rbExpert.Size = new Size(100, 20);
			rbExpert.TabIndex = 0;
			rbExpert.Text = "EXPERT";
			// 
			// rbPro
			// 
			rbPro.Location = new Point(140, 18);
			rbPro.Name = "rbPro";
			rbPro.Size = new Size(100, 20);
			rbPro.TabIndex = 1;
			rbPro.Text = "PRO";
			// 
			// chkPrzypomnij
			// 
			chkPrzypomnij.Location = new Point(12, 100);
			chkPrzypomnij.Name = "chkPrzypomnij";
			chkPrzypomnij.Size = new Size(212, 20);
			chkPrzypomnij.TabIndex = 2;
			chkPrzypomnij.Text = "Przypominaj o archiwizacji bazy co";
			// 
			// nudDni
			// 
			nudDni.Location = new Point(226, 100);
			nudDni.Minimum = 1;
			nudDni.Maximum = 365;
			nudDni.Name = "nudDni";
			nudDni.Size = new Size(50, 20);
			nudDni.TabIndex = 3;
			// 
			// lblDni
			// 
			lblDni.Location = new Point(282, 102);
			lblDni.Name = "lblDni";
			lblDni.Size = new Size(40, 16);
			lblDni.Text = "dni";
			// 
			// chkTrybRoboczy
			// 
			chkTrybRoboczy.Location = new Point(12, 128);
			chkTrybRoboczy.Name = "chkTrybRoboczy";
			chkTrybRoboczy.Size = new Size(320, 20);
			chkTrybRoboczy.TabIndex = 4;
			chkTrybRoboczy.Text = "E-deklaracje w trybie roboczym (bramka produkcyjna)";
			// 
			// button1
			// 
			button1.DialogResult = DialogResult.OK;
			button1.Location = new Point(172, 160);
			button1.Name = "button1";
			button1.TabIndex = 5;
			button1.Text = "OK";
			button1.Click += new EventHandler(button1_Click);
			// 
			// button2
			// 
			button2.DialogResult = DialogResult.Cancel;
			button2.Location = new Point(256, 160);
			button2.Name = "button2";
			button2.TabIndex = 6;
			button2.Text = "Anuluj";
			// 
			// Reminder
			// 
			AcceptButton = button1;
			AutoScaleBaseSize = new Size(5, 13);
			CancelButton = button2;
			ClientSize = new Size(344, 194);
			Controls.Add(lblPrzypomnienie);
			Controls.Add(grpTryb);
			Controls.Add(chkPrzypomnij);
			Controls.Add(nudDni);
			Controls.Add(lblDni);
			Controls.Add(chkTrybRoboczy);
			Controls.Add(button1);
			Controls.Add(button2);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Reminder";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Opcje";
			Load += new EventHandler(Reminder_Load);
			grpTryb.ResumeLayout(false);
			((ISupportInitialize)(nudDni)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Pokazane przypomnienie liczy się od dziś.
		/// </summary>
		private void Reminder_Load(object sender, EventArgs e)
		{
			if (!bShow) return;
			RegistryKey rk = Registry.LocalMachine.CreateSubKey(klucz);
			rk.SetValue("DataPrzypomnienia", DateTime.Today.ToString("yyyy-MM-dd"));
			rk.Close();
		}

		/// <summary>
		/// Zapisuje ustawienia; tryb roboczy obowiązuje od razu (Wspolne.sTrybRoboczy).
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			Wspolne.sTrybRoboczy = chkTrybRoboczy.Checked ? "tak" : "nie";
			RegistryKey rk = Registry.LocalMachine.CreateSubKey(klucz);
			rk.SetValue("PrzypomnijDni", chkPrzypomnij.Checked ? (int)nudDni.Value : 0);
			rk.SetValue("TrybRoboczy", Wspolne.sTrybRoboczy);
			// Pierwsze przypomnienie po włączeniu liczy się od dziś.
			if (rk.GetValue("DataPrzypomnienia") == null) rk.SetValue("DataPrzypomnienia", DateTime.Today.ToString("yyyy-MM-dd"));
			rk.Close();
		}
	}
}

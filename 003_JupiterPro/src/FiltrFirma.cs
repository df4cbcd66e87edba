/*
 * A small filter dialog for a company list, taking a short name and a NIP. The constructor fills
 * both boxes with the caller's current values and puts focus on the name box. OK stores the
 * trimmed box texts in the two public fields. Reset clears both fields. Both buttons close the
 * dialog with DialogResult.OK, so the caller reads the fields after an OK result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace JupiterPro
{
	public class FiltrFirma : Form
	{
		public Button button1;
		private Button button2;
		public Button button3;
		private Label label3;
		private Label label2;
		private TextBox tbNIP;
		private TextBox tbNazwa;
		private Container components = null;
		/// <summary>
		/// The fields start empty and only the two handlers set them. After Cancel they still hold
		/// empty strings, not the values passed to the constructor.
		/// </summary>
		public string sNazwaFilter = "";
		public string sNIPFilter = "";

		public FiltrFirma(string sNazwa, string sNIP)
		{
			InitializeComponent();
			tbNazwa.Text = sNazwa;
			tbNIP.Text = sNIP;
			tbNazwa.Select();	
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			button1 = new Button();
			button2 = new Button();
			button3 = new Button();
			tbNIP = new TextBox();
			tbNazwa = new TextBox();
			label3 = new Label();
			label2 = new Label();
			this.SuspendLayout();
			// 
			// button1
			// 
			button1.DialogResult = DialogResult.OK;
			button1.Location = new System.Drawing.Point(192, 74);
			button1.Name = "button1";
			button1.TabIndex = 4;
			button1.Text = "OK";
			button1.Click += new EventHandler(button1_Click);
			// 
			// button2
			// 
			button2.DialogResult = DialogResult.Cancel;
			button2.Location = new System.Drawing.Point(278, 74);
			button2.Name = "button2";
			button2.TabIndex = 3;
			button2.Text = "Anuluj";
			button2.Click += new EventHandler(button2_Click);
			// 
			// button3
			// 
			button3.DialogResult = DialogResult.OK;
			button3.Location = new System.Drawing.Point(12, 74);
			button3.Name = "button3";
			button3.TabIndex = 5;
			button3.Text = "Resetuj";
			button3.Click += new EventHandler(button3_Click);
			// 
			// tbNIP
			// 
			tbNIP.BackColor = System.Drawing.Color.White;
			tbNIP.Location = new System.Drawing.Point(108, 38);
			tbNIP.Name = "tbNIP";
			tbNIP.Size = new System.Drawing.Size(82, 20);
			tbNIP.TabIndex = 2;
			tbNIP.Text = "";
			// 
			// tbNazwa
			// 
			tbNazwa.BackColor = System.Drawing.Color.White;
			tbNazwa.Location = new System.Drawing.Point(108, 10);
			tbNazwa.Name = "tbNazwa";
			tbNazwa.Size = new System.Drawing.Size(242, 20);
			tbNazwa.TabIndex = 1;
			tbNazwa.Text = "";
			// 
			// label3
			// 
			label3.Location = new System.Drawing.Point(14, 42);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(30, 16);
			label3.TabIndex = 8;
			label3.Text = "NIP:";
			// 
			// label2
			// 
			label2.Location = new System.Drawing.Point(14, 14);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(92, 16);
			label2.TabIndex = 7;
			label2.Text = "Nazwa skrócona:";
			// 
			// FiltrFirma
			// 
			AcceptButton = button1;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			CancelButton = button2;
			ClientSize = new System.Drawing.Size(362, 104);
			Controls.Add(tbNIP);
			Controls.Add(tbNazwa);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(button3);
			Controls.Add(button2);
			Controls.Add(button1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FiltrFirma";
			ShowInTaskbar = false;
			Text = "Filtr - firmy";
			this.ResumeLayout(false);
		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			sNazwaFilter = tbNazwa.Text.Trim();
			sNIPFilter = tbNIP.Text.Trim();	
		}

		/// <summary>
		/// Reset also returns DialogResult.OK, so the caller applies two empty filters instead of
		/// treating it as a cancel.
		/// </summary>
		private void button3_Click(object sender, System.EventArgs e)
		{
			sNazwaFilter = "";
			sNIPFilter = "";	
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}

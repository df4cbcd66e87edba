/*
 * The About dialog's constructor fills four labels from the application's assembly attributes and
 * the engine version passed in, adding a suffix in demo mode. OK closes with DialogResult.OK,
 * Kopiuj copies three of the labels to the clipboard, and timer1, once a caller starts it, closes
 * the form on its first tick.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DBAccess;

namespace JupiterPro
{
	/// <summary>
	/// Informacje o programie: nazwa i wersja programu oraz wersja silnika formularzy (motorx.ocx).
	/// Jako ekran startowy wołający ukrywa przyciski i uruchamia timer1; jego pierwszy Tick
	/// zamyka okno, więc ShowDialog wraca po jednym interwale.
	/// </summary>
	public class About : Form
	{
		public Timer timer1;
		public Button button1;
		public Button button2;
		private Label lblProgram;
		private Label lblWersja;
		private Label lblMotor;
		private Label lblFirma;
		private IContainer components;

		public About(string motorVersion)
		{
			InitializeComponent();
			lblProgram.Text = Application.ProductName + (Wspolne.DEMO ? " - wersja demonstracyjna" : "");
			lblWersja.Text = "Wersja programu: " + Application.ProductVersion;
			lblMotor.Text = "Wersja silnika formularzy: " + motorVersion;
			lblFirma.Text = Application.CompanyName;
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
			components = new Container();
			timer1 = new Timer(components);
			button1 = new Button();
			button2 = new Button();
			lblProgram = new Label();
			lblWersja = new Label();
			lblMotor = new Label();
			lblFirma = new Label();
			this.SuspendLayout();
			// 
			// timer1
			// 
			timer1.Tick += new EventHandler(timer1_Tick);
			// 
			// button1
			// 
			button1.DialogResult = DialogResult.OK;
			button1.Location = new Point(236, 132);
			button1.Name = "button1";
			button1.TabIndex = 0;
			button1.Text = "OK";
			// 
			// button2
			// 
			button2.Location = new Point(12, 132);
			button2.Name = "button2";
			button2.TabIndex = 1;
			button2.Text = "Kopiuj";
			button2.Click += new EventHandler(button2_Click);
			// 
			// lblProgram
			// 
			lblProgram.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(238)));
			lblProgram.Location = new Point(12, 12);
			lblProgram.Name = "lblProgram";
			lblProgram.Size = new Size(300, 24);
			// 
			// lblWersja
			// 
			lblWersja.Location = new Point(12, 48);
			lblWersja.Name = "lblWersja";
			lblWersja.Size = new Size(300, 16);
			// 
			// lblMotor
			// 
			lblMotor.Location = new Point(12, 70);
			lblMotor.Name = "lblMotor";
			lblMotor.Size = new Size(300, 16);
			// 
			// lblFirma
			// 
			lblFirma.Location = new Point(12, 100);
			lblFirma.Name = "lblFirma";
			lblFirma.Size = new Size(300, 16);
			// 
			// About
			// 
			AcceptButton = button1;
			AutoScaleBaseSize = new Size(5, 13);
			ClientSize = new Size(324, 166);
			Controls.Add(lblProgram);
			Controls.Add(lblWersja);
			Controls.Add(lblMotor);
			Controls.Add(lblFirma);
			Controls.Add(button2);
			Controls.Add(button1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "About";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Informacje o programie";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The timer is stopped first so it cannot fire again while the form is closing; the
		/// interval is whatever the caller set.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			timer1.Stop();
			Close();
		}

		/// <summary>
		/// Kopiuje nazwę i wersje do schowka (do zgłoszeń).
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			// The company label is left out. Passing true keeps the text on the clipboard after
			// the program exits.
			Clipboard.SetDataObject(lblProgram.Text + "\r\n" + lblWersja.Text + "\r\n" + lblMotor.Text, true);
		}
	}
}

/*
 * Password change dialog. button1_Click checks the two new entries, asks the server to change the
 * password, stores the new one in the registry and reconnects. Every failure writes to lblBlad and
 * returns, so the form stays open for another try.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.Win32;
using DBAccess;

namespace JupiterPro
{
	/// <summary>
	/// Zmiana hasła dostępu do bazy (login "sa"). Serwer zmienia hasło przez sp_password, sprawdzając
	/// obecne; nowe hasło trafia do wartości "haslo" klucza programu, skąd Wspolne.EnterOwnPassword
	/// bierze je przy każdym starcie. Błąd (niezgodne powtórzenie, złe obecne hasło) zostaje w oknie.
	/// </summary>
	public class ZmienHasloDlg : Form
	{
		private Button button1;
		private Button button2;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label lblBlad;
		private TextBox txtStare;
		private TextBox txtNowe;
		private TextBox txtPowtorz;
		private Container components = null;

		public ZmienHasloDlg()
		{
			InitializeComponent();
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
			label1 = new Label();
			label2 = new Label();
			label3 = new Label();
			lblBlad = new Label();
			txtStare = new TextBox();
			txtNowe = new TextBox();
			txtPowtorz = new TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.Location = new Point(12, 14);
			label1.Name = "label1";
			label1.Size = new Size(110, 16);
			label1.Text = "Obecne hasło:";
			// 
			// label2
			// 
			label2.Location = new Point(12, 42);
			label2.Name = "label2";
			label2.Size = new Size(110, 16);
			label2.Text = "Nowe hasło:";
			// 
			// label3
			// 
			label3.Location = new Point(12, 70);
			label3.Name = "label3";
			label3.Size = new Size(110, 16);
			label3.Text = "Powtórz nowe hasło:";
			// 
			// txtStare
			// 
			txtStare.Location = new Point(126, 10);
			txtStare.Name = "txtStare";
			txtStare.PasswordChar = '*';
			txtStare.Size = new Size(150, 20);
			txtStare.TabIndex = 0;
			// 
			// txtNowe
			// 
			txtNowe.Location = new Point(126, 38);
			txtNowe.Name = "txtNowe";
			txtNowe.PasswordChar = '*';
			txtNowe.Size = new Size(150, 20);
			txtNowe.TabIndex = 1;
			// 
			// txtPowtorz
			// 
			txtPowtorz.Location = new Point(126, 66);
			txtPowtorz.Name = "txtPowtorz";
			txtPowtorz.PasswordChar = '*';
			txtPowtorz.Size = new Size(150, 20);
			txtPowtorz.TabIndex = 2;
			// 
			// lblBlad
			// 
			lblBlad.ForeColor = Color.DarkRed;
			lblBlad.Location = new Point(12, 94);
			lblBlad.Name = "lblBlad";
			lblBlad.Size = new Size(264, 30);
			// 
			// button1
			// 
			button1.Location = new Point(116, 128);
			button1.Name = "button1";
			button1.TabIndex = 3;
			button1.Text = "OK";
			button1.Click += new EventHandler(button1_Click);
			// 
			// button2
			// 
			button2.DialogResult = DialogResult.Cancel;
			button2.Location = new Point(200, 128);
			button2.Name = "button2";
			button2.TabIndex = 4;
			button2.Text = "Anuluj";
			// 
			// ZmienHasloDlg
			// 
			AcceptButton = button1;
			AutoScaleBaseSize = new Size(5, 13);
			CancelButton = button2;
			ClientSize = new Size(288, 162);
			Controls.Add(label1);
			Controls.Add(label2);
			Controls.Add(label3);
			Controls.Add(txtStare);
			Controls.Add(txtNowe);
			Controls.Add(txtPowtorz);
			Controls.Add(lblBlad);
			Controls.Add(button1);
			Controls.Add(button2);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ZmienHasloDlg";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		private void button1_Click(object sender, EventArgs e)
		{
			// This check runs before any server call, so a mismatch never reaches sp_password.
			if (txtNowe.Text != txtPowtorz.Text)
			{
				lblBlad.Text = "Nowe hasło i jego powtórzenie różnią się.";
				return;
			}
			SqlConnection conn = Wspolne.GetConnection();
			// Without a connection the click returns with no message and the dialog stays open.
			if (conn == null) return;
			try
			{
				SqlCommand cmd = new SqlCommand("sp_password", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@old", SqlDbType.NVarChar).Value = txtStare.Text;
				cmd.Parameters.Add("@new", SqlDbType.NVarChar).Value = txtNowe.Text;
				cmd.Parameters.Add("@loginame", SqlDbType.NVarChar).Value = "sa";
				cmd.ExecuteNonQuery();
			}
			catch (SqlException sex)
			{
				// 15151: serwer odrzucił obecne hasło.
				lblBlad.Text = sex.Number == 15151 ? "Niepoprawne obecne hasło." : sex.Message;
				// Returning here skips the registry write, so the stored password changes only
				// after the server has accepted the new one.
				return;
			}
			// CreateSubKey opens the key or creates it when absent, and the value is written under
			// the product name's key in LocalMachine.
			RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Elfin\\" + Application.ProductName);
			rk.SetValue("haslo", txtNowe.Text);
			rk.Close();
			// Następne połączenie loguje się już nowym hasłem (i GetPassword je zwraca).
			Wspolne.CloseConnection();
			Wspolne.EnterOwnPassword();
			DialogResult = DialogResult.OK;
		}
	}
}

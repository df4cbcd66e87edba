/*
 * Modal dialog that returns the export password through haslo; OK succeeds only when both boxes
 * match, otherwise a warning keeps the form open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Sets the password of an exported return file, typed twice. Both boxes left empty give haslo
	/// null, a file without a password.
	/// </summary>
	public class WprowadzHaslo : Form
	{
		public string haslo = null;
		private TextBox tbHaslo;
		private TextBox tbPowtorz;
		private Label label1;
		private Label label2;
		private Button btnOK;
		private Button btnAnuluj;

		public WprowadzHaslo()
		{
			InitializeComponent();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (tbHaslo.Text != tbPowtorz.Text)
			{
				MessageBox.Show("Hasła nie są zgodne.", "Hasło", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Matching empty boxes map to null, so callers test for null rather than an empty
			// string; Cancel does not touch haslo.
			haslo = tbHaslo.Text.Length > 0 ? tbHaslo.Text : null;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			label2 = new Label();
			tbHaslo = new TextBox();
			tbPowtorz = new TextBox();
			btnOK = new Button();
			btnAnuluj = new Button();
			SuspendLayout();
			label1.Location = new Point(8, 12);
			label1.Size = new Size(110, 16);
			label1.Text = "Hasło:";
			tbHaslo.Location = new Point(120, 10);
			tbHaslo.Size = new Size(150, 20);
			tbHaslo.PasswordChar = '*';
			tbHaslo.Name = "tbHaslo";
			label2.Location = new Point(8, 40);
			label2.Size = new Size(110, 16);
			label2.Text = "Powtórz hasło:";
			tbPowtorz.Location = new Point(120, 38);
			tbPowtorz.Size = new Size(150, 20);
			tbPowtorz.PasswordChar = '*';
			tbPowtorz.Name = "tbPowtorz";
			btnOK.Location = new Point(114, 70);
			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnOK.Click += new EventHandler(btnOK_Click);
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(195, 70);
			btnAnuluj.Name = "btnAnuluj";
			btnAnuluj.Text = "Anuluj";
			AcceptButton = btnOK;
			CancelButton = btnAnuluj;
			ClientSize = new Size(278, 102);
			Controls.AddRange(new Control[] { label1, tbHaslo, label2, tbPowtorz, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "WprowadzHaslo";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Hasło pliku (puste - bez hasła)";
			ResumeLayout(false);
		}
	}
}

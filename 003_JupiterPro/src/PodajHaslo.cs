/*
 * Shows a masked text box and copies its text into haslo only on OK, so haslo stays null after
 * Anuluj while OK on an empty box gives an empty string.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Asks for the password of a protected return file; after OK the caller reads haslo.
	/// </summary>
	public class PodajHaslo : Form
	{
		public string haslo = null;
		private TextBox tbHaslo;
		private Label label1;
		private Button btnOK;
		private Button btnAnuluj;

		public PodajHaslo()
		{
			InitializeComponent();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			haslo = tbHaslo.Text;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			tbHaslo = new TextBox();
			btnOK = new Button();
			btnAnuluj = new Button();
			SuspendLayout();
			label1.Location = new Point(8, 10);
			label1.Size = new Size(260, 16);
			label1.Text = "Plik jest chroniony hasłem. Podaj hasło:";
			tbHaslo.Location = new Point(8, 30);
			tbHaslo.Size = new Size(260, 20);
			tbHaslo.PasswordChar = '*';
			tbHaslo.Name = "tbHaslo";
			btnOK.Location = new Point(112, 60);
			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnOK.Click += new EventHandler(btnOK_Click);
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(193, 60);
			btnAnuluj.Name = "btnAnuluj";
			btnAnuluj.Text = "Anuluj";
			AcceptButton = btnOK;
			CancelButton = btnAnuluj;
			ClientSize = new Size(276, 92);
			Controls.AddRange(new Control[] { label1, tbHaslo, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PodajHaslo";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Hasło";
			ResumeLayout(false);
		}
	}
}

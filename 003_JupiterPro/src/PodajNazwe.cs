/*
 * Both buttons close the form through their DialogResult with no checks, and MaxLength caps typed
 * input at 127 characters for the name and 2000 for the comment.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Asks for the name (textBox1) and the comment (textBox2) of a return; the caller fills both
	/// before and reads both after OK.
	/// </summary>
	public class PodajNazwe : Form
	{
		public TextBox textBox1;
		public TextBox textBox2;
		private Label label1;
		private Label label2;
		private Button btnOK;
		private Button btnAnuluj;

		public PodajNazwe()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			label2 = new Label();
			textBox1 = new TextBox();
			textBox2 = new TextBox();
			btnOK = new Button();
			btnAnuluj = new Button();
			SuspendLayout();
			label1.Location = new Point(8, 10);
			label1.Size = new Size(100, 16);
			label1.Text = "Nazwa:";
			textBox1.Location = new Point(8, 28);
			textBox1.Size = new Size(376, 20);
			textBox1.MaxLength = 127;
			textBox1.Name = "textBox1";
			label2.Location = new Point(8, 56);
			label2.Size = new Size(100, 16);
			label2.Text = "Komentarz:";
			textBox2.Location = new Point(8, 74);
			textBox2.Size = new Size(376, 80);
			textBox2.Multiline = true;
			textBox2.ScrollBars = ScrollBars.Vertical;
			textBox2.MaxLength = 2000;
			textBox2.Name = "textBox2";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(228, 164);
			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(309, 164);
			btnAnuluj.Name = "btnAnuluj";
			btnAnuluj.Text = "Anuluj";
			AcceptButton = btnOK;
			CancelButton = btnAnuluj;
			ClientSize = new Size(392, 196);
			Controls.AddRange(new Control[] { label1, textBox1, label2, textBox2, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PodajNazwe";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Nazwa rozliczenia";
			ResumeLayout(false);
		}
	}
}

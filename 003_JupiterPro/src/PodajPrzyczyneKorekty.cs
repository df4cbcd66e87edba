/*
 * Modal dialog collecting a multiline correction reason; OK closes without checking the text, so
 * an empty reason also returns OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Asks for the reason of a correction (ORD-ZU); the caller reads txtPrzyczyna after OK.
	/// </summary>
	public class PodajPrzyczyneKorekty : Form
	{
		public TextBox txtPrzyczyna;
		private Label label1;
		private Button btnOK;
		private Button btnAnuluj;

		public PodajPrzyczyneKorekty()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			txtPrzyczyna = new TextBox();
			btnOK = new Button();
			btnAnuluj = new Button();
			SuspendLayout();
			label1.Location = new Point(8, 10);
			label1.Size = new Size(376, 16);
			label1.Text = "Podaj przyczynę złożenia korekty (załącznik ORD-ZU):";
			txtPrzyczyna.Location = new Point(8, 30);
			txtPrzyczyna.Size = new Size(376, 120);
			txtPrzyczyna.Multiline = true;
			txtPrzyczyna.ScrollBars = ScrollBars.Vertical;
			txtPrzyczyna.Name = "txtPrzyczyna";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(228, 160);
			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(309, 160);
			btnAnuluj.Name = "btnAnuluj";
			btnAnuluj.Text = "Anuluj";
			CancelButton = btnAnuluj;
			ClientSize = new Size(392, 192);
			Controls.AddRange(new Control[] { label1, txtPrzyczyna, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PodajPrzyczyneKorekty";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Korekta deklaracji";
			ResumeLayout(false);
		}
	}
}

/*
 * Resizable read-only viewer in a fixed-width font; the text box stretches with the window and one
 * button closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Shows an XML text read-only; the caller sets test_output.Text and the title.
	/// </summary>
	public class XMLOutput : Form
	{
		public TextBox test_output;
		private Button btnZamknij;

		public XMLOutput()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			test_output = new TextBox();
			btnZamknij = new Button();
			SuspendLayout();
			test_output.Multiline = true;
			test_output.ReadOnly = true;
			test_output.ScrollBars = ScrollBars.Both;
			test_output.WordWrap = false;
			test_output.Font = new Font("Courier New", 9F);
			test_output.Location = new Point(8, 8);
			test_output.Size = new Size(576, 384);
			test_output.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			test_output.Name = "test_output";
			btnZamknij.DialogResult = DialogResult.OK;
			btnZamknij.Location = new Point(509, 400);
			btnZamknij.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnZamknij.Name = "btnZamknij";
			btnZamknij.Text = "Zamknij";
			AcceptButton = btnZamknij;
			CancelButton = btnZamknij;
			ClientSize = new Size(592, 432);
			Controls.Add(test_output);
			Controls.Add(btnZamknij);
			Name = "XMLOutput";
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}
	}
}

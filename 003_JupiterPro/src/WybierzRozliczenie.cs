/*
 * Source-return picker: the caller fills listView1 and label1, and choosing a row by button, Enter
 * or double-click copies its Tag into id_zrodla and closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Lets the user choose a source return from the rows the caller puts in listView1 (Tag = id,
	/// name, date); id_zrodla holds the chosen id as text, "" when nothing was chosen.
	/// </summary>
	public class WybierzRozliczenie : Form
	{
		public ListView listView1;
		public Label label1;
		public string id_zrodla = "";
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private Button btnOK;
		private Button btnAnuluj;

		public WybierzRozliczenie()
		{
			InitializeComponent();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0)
			{
				MessageBox.Show("Proszę najpierw wybrać rozliczenie z listy");
				return;
			}
			// Convert.ToString turns the Tag into text whatever its type, and a null Tag gives an
			// empty string.
			id_zrodla = Convert.ToString(listView1.SelectedItems[0].Tag);
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			listView1 = new ListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			btnOK = new Button();
			btnAnuluj = new Button();
			SuspendLayout();
			label1.Location = new Point(8, 8);
			label1.Size = new Size(440, 32);
			label1.Name = "label1";
			columnHeader1.Text = "Nazwa";
			columnHeader1.Width = 300;
			columnHeader2.Text = "Data";
			columnHeader2.Width = 120;
			listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
			listView1.FullRowSelect = true;
			listView1.GridLines = true;
			listView1.HideSelection = false;
			listView1.MultiSelect = false;
			listView1.View = View.Details;
			listView1.Location = new Point(8, 44);
			listView1.Size = new Size(440, 200);
			listView1.Name = "listView1";
			listView1.DoubleClick += new EventHandler(btnOK_Click);
			btnOK.Location = new Point(292, 252);
			btnOK.Name = "btnOK";
			btnOK.Text = "Wybierz";
			btnOK.Click += new EventHandler(btnOK_Click);
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(373, 252);
			btnAnuluj.Name = "btnAnuluj";
			btnAnuluj.Text = "Anuluj";
			AcceptButton = btnOK;
			CancelButton = btnAnuluj;
			ClientSize = new Size(456, 284);
			Controls.AddRange(new Control[] { label1, listView1, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "WybierzRozliczenie";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Wybierz rozliczenie";
			ResumeLayout(false);
		}
	}
}

/*
 * Load and every change of tbFiltr run GetDbList, which rebuilds the list from tOPP; OK or a
 * double-click copies the selected row into text1 and text2.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace JupiterPro
{
	/// <summary>
	/// Picker of a public benefit organisation (1% of the tax) from tOPP: text1 is the KRS number,
	/// text2 the name. Cancel keeps the previous choice.
	/// </summary>
	public class OPP : Form
	{
		public string text1 = "";
		public string text2 = "";
		private TextBox tbFiltr;
		private Label label1;
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private Button btnOK;
		private Button btnAnuluj;

		public OPP()
		{
			InitializeComponent();
		}

		private void GetDbList()
		{
			listView1.Items.Clear();
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			if (conn == null)
				return;
			SqlDataReader dr = null;
			try
			{
				SqlCommand cmd = new SqlCommand("SELECT s_krs,s_nazwa FROM tOPP WHERE s_nazwa LIKE @filtr OR s_krs LIKE @filtr ORDER BY s_nazwa", conn);
				// The filter is wrapped in %, so it matches anywhere in the name or KRS, and an
				// empty box lists every organisation. Example: typing 123 keeps rows whose KRS or
				// name contains 123.
				cmd.Parameters.AddWithValue("@filtr", "%" + tbFiltr.Text.Trim() + "%");
				dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					ListViewItem item = new ListViewItem(dr.GetString(0).Trim());
					item.SubItems.Add(dr.GetString(1).Trim());
					// Clearing the list drops a row the user clicked; only the row whose KRS
					// equals the last confirmed text1 is selected again.
					item.Selected = item.Text == text1;
					listView1.Items.Add(item);
				}
			}
			catch (SqlException ex)
			{
				DBAccess.Wspolne.HandleException(ex);
			}
			finally
			{
				if (dr != null && !dr.IsClosed)
					dr.Close();
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0)
			{
				MessageBox.Show("Proszę najpierw wybrać organizację z listy");
				return;
			}
			text1 = listView1.SelectedItems[0].Text;
			text2 = listView1.SelectedItems[0].SubItems[1].Text;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			tbFiltr = new TextBox();
			listView1 = new ListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			btnOK = new Button();
			btnAnuluj = new Button();
			SuspendLayout();
			label1.Location = new Point(8, 11);
			label1.Size = new Size(60, 16);
			label1.Text = "Szukaj:";
			tbFiltr.Location = new Point(70, 8);
			tbFiltr.Size = new Size(354, 20);
			tbFiltr.Name = "tbFiltr";
			tbFiltr.TextChanged += new EventHandler(delegate { GetDbList(); });
			columnHeader1.Text = "KRS";
			columnHeader1.Width = 90;
			columnHeader2.Text = "Nazwa organizacji";
			columnHeader2.Width = 300;
			listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
			listView1.FullRowSelect = true;
			listView1.GridLines = true;
			listView1.HideSelection = false;
			listView1.MultiSelect = false;
			listView1.View = View.Details;
			listView1.Location = new Point(8, 36);
			listView1.Size = new Size(416, 272);
			listView1.Name = "listView1";
			listView1.DoubleClick += new EventHandler(btnOK_Click);
			btnOK.Location = new Point(268, 316);
			btnOK.Name = "btnOK";
			btnOK.Text = "Wybierz";
			btnOK.Click += new EventHandler(btnOK_Click);
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(349, 316);
			btnAnuluj.Name = "btnAnuluj";
			btnAnuluj.Text = "Anuluj";
			AcceptButton = btnOK;
			CancelButton = btnAnuluj;
			ClientSize = new Size(432, 348);
			Controls.AddRange(new Control[] { label1, tbFiltr, listView1, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "OPP";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Wybierz organizację pożytku publicznego";
			Load += new EventHandler(delegate { GetDbList(); });
			ResumeLayout(false);
		}
	}
}

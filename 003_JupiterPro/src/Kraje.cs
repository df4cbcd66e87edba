/*
 * The caller may set text2 before showing the dialog; Load fills the list from tKraje sorted by
 * name and preselects that code, and OK or a double-click copies the chosen row into text1 and
 * text2.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace JupiterPro
{
	/// <summary>
	/// Country picker from tKraje: text1 is the name, text2 the code. Cancel keeps the previous
	/// choice.
	/// </summary>
	public class Kraje : Form
	{
		public string text1 = "";
		public string text2 = "";
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private Button btnOK;
		private Button btnAnuluj;

		public Kraje()
		{
			InitializeComponent();
		}

		private void Kraje_Load(object sender, EventArgs e)
		{
			listView1.Items.Clear();
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			if (conn == null)
				return;
			SqlDataReader dr = null;
			try
			{
				dr = new SqlCommand("SELECT s_kod,s_nazwa FROM tKraje ORDER BY s_nazwa", conn).ExecuteReader();
				while (dr.Read())
				{
					ListViewItem item = new ListViewItem(dr.GetString(1).Trim());
					item.SubItems.Add(dr.GetString(0).Trim());
					// Matching is on the code, not the name, so reopening the picker with the
					// earlier text2 shows that country selected.
					item.Selected = item.SubItems[1].Text == text2;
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
			// Double-click comes here too; with no row selected the dialog stays open.
			if (listView1.SelectedItems.Count == 0)
			{
				MessageBox.Show("Proszę najpierw wybrać kraj z listy");
				return;
			}
			text1 = listView1.SelectedItems[0].Text;
			text2 = listView1.SelectedItems[0].SubItems[1].Text;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			listView1 = new ListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			btnOK = new Button();
			btnAnuluj = new Button();
			SuspendLayout();
			columnHeader1.Text = "Kraj";
			columnHeader1.Width = 220;
			columnHeader2.Text = "Kod";
			columnHeader2.Width = 50;
			listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
			listView1.FullRowSelect = true;
			listView1.GridLines = true;
			listView1.HideSelection = false;
			listView1.MultiSelect = false;
			listView1.View = View.Details;
			listView1.Location = new Point(8, 8);
			listView1.Size = new Size(296, 260);
			listView1.Name = "listView1";
			listView1.DoubleClick += new EventHandler(btnOK_Click);
			btnOK.Location = new Point(148, 276);
			btnOK.Name = "btnOK";
			btnOK.Text = "Wybierz";
			btnOK.Click += new EventHandler(btnOK_Click);
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(229, 276);
			btnAnuluj.Name = "btnAnuluj";
			btnAnuluj.Text = "Anuluj";
			AcceptButton = btnOK;
			CancelButton = btnAnuluj;
			ClientSize = new Size(312, 308);
			Controls.AddRange(new Control[] { listView1, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Kraje";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Wybierz kraj";
			Load += new EventHandler(Kraje_Load);
			ResumeLayout(false);
		}
	}
}

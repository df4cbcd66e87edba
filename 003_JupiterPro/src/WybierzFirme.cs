/*
 * Company picker backed by tFirma. GetDbList rebuilds the list from the current mode and the two
 * prefix filters, and every filter keystroke or mode toggle calls it again. Nothing else inside
 * the form fills the list, so the caller sets IdOsoby, IdFirmy and pelna and then calls GetDbList
 * before showing it. Row Tags hold the company id; choosing a row copies it into IdFirmy and
 * closes with OK, while column clicks only re-sort the rows already loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace JupiterPro
{
	/// <summary>
	/// Company picker, the company twin of WybierzOsobe: all active companies (pelna) or those
	/// linked to IdOsoby; IdFirmy preselects a row and holds the choice after OK.
	/// </summary>
	public class WybierzFirme : System.Windows.Forms.Form
	{
		/// <summary>
		/// Base header texts, indexed like the columns; sorting rebuilds every header from this
		/// array, so it must have one entry per column.
		/// </summary>
		private string[] cols = {"Nazwa skrócona", "Nazwa", "NIP"};
		public System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Button btnWybierz;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button btnPelnaPowiazana;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tNazwa;
		private System.Windows.Forms.TextBox tNIP;
		private ListViewColumnSorter lvwColumnSorter;
		/// <summary>
		/// -1 means no person, and with id_osoby at -1 the mode toggle stays disabled.
		/// </summary>
		private int id_osoby=-1;
		private int id_firmy=-1;
		public bool pelna = true;

		public int IdOsoby
		{
			get { return this.id_osoby; }
			set { this.id_osoby=value; }
		}
		public int IdFirmy
		{
			get { return this.id_firmy; }
			set { this.id_firmy=value; }
		}

		public WybierzFirme()
		{
			InitializeComponent();
			this.lvwColumnSorter=new ListViewColumnSorter();
			this.listView1.ListViewItemSorter=lvwColumnSorter;
			// The list starts sorted ascending on the short name, with the sort marker on the
			// first header to match.
			lvwColumnSorter.SortColumn=0;
			lvwColumnSorter.Order=System.Windows.Forms.SortOrder.Ascending;
			this.listView1.Columns[0].Text=this.cols[0]+" "+'\u06F8';
		}

		void SetUpForm()
		{
			// The button caption names the mode a click switches to, not the current one.
			this.btnPelnaPowiazana.Enabled = id_osoby > 0;
			if (pelna)
			{
				this.btnPelnaPowiazana.Text = "Powiązane firmy";
				this.lblInfo.Text = " Wybierz firmę z listy poniżej.";
			}
			else
			{
				this.btnPelnaPowiazana.Text = "Pokaż pełną listę";
				this.lblInfo.Text = "Osoba jest powiązana z więcej niż jedną firmą. Wybierz firmę z listy poniżej.";
			}
		}

		public void GetDbList()
		{
			SetUpForm();
			string sNazwaFilter = this.tNazwa.Text.Trim();
			string sNIPFilter = this.tNIP.Text.Trim();
			SqlDataReader rdr = null;
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			if (conn == null)
				return;
			string sQuery = "SELECT f.id, f.sNazwa_skr, f.sNazwa, f.sNIP FROM tFirma f WHERE f.cAktywny='t'";
			if (!pelna)
				sQuery += " AND f.id IN (SELECT fk.id_firma FROM tFirmaKlient fk WHERE fk.id_klient=@id_klient)";
			if (sNIPFilter.Length>0)
				sQuery += " AND f.sNIP LIKE @sNIP";
			if (sNazwaFilter.Length>0)
				sQuery += " AND f.sNazwa_skr LIKE @sNazwa";
			sQuery += " ORDER BY f.sNazwa_skr";
			try
			{
				SqlCommand cmd = new SqlCommand(sQuery, conn);
				if (!pelna)
					cmd.Parameters.AddWithValue("@id_klient", id_osoby);
				if (sNIPFilter.Length>0)
					cmd.Parameters.AddWithValue("@sNIP", sNIPFilter + "%");
				if (sNazwaFilter.Length>0)
					cmd.Parameters.AddWithValue("@sNazwa", sNazwaFilter + "%");
				rdr = cmd.ExecuteReader();
				// Old rows are cleared only after the query has run, so a failing query leaves the
				// previous list on screen.
				listView1.Items.Clear();
				while (rdr.Read())
				{
					ListViewItem tmpListViewItem = new ListViewItem(rdr.IsDBNull(1)?"":rdr.GetString(1));
					tmpListViewItem.Tag=rdr.GetInt32(0);
					tmpListViewItem.SubItems.Add(rdr.IsDBNull(2)?"":rdr.GetString(2));
					tmpListViewItem.SubItems.Add(rdr.IsDBNull(3)?"":rdr.GetString(3));
					// A row whose id equals id_firmy starts selected, which keeps the earlier
					// choice marked after every reload.
					tmpListViewItem.Selected = (int)tmpListViewItem.Tag==id_firmy;
					listView1.Items.Add(tmpListViewItem);
				}
			}
			catch (SqlException ee)
			{
				DBAccess.Wspolne.HandleException(ee);
			}
			finally
			{
				if (rdr !=null && !rdr.IsClosed)
					rdr.Close();
			}
		}

		private void btnWybierz_Click(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count==0)
			{
				MessageBox.Show("Proszę najpierw wybrać firmę z listy");
				return;
			}
			id_firmy = Convert.ToInt32(listView1.SelectedItems[0].Tag);
			DialogResult=DialogResult.OK;
			Close();
		}

		private void listView1_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			if (e.Column == lvwColumnSorter.SortColumn)
			{
				// Clicking the already sorted column flips the order, while another column starts
				// ascending.
				lvwColumnSorter.Order = lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending ?
					System.Windows.Forms.SortOrder.Descending : System.Windows.Forms.SortOrder.Ascending;
			}
			else
			{
				lvwColumnSorter.SortColumn = e.Column;
				lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
			}
			for(int i=0;i<listView1.Columns.Count;i++)
			{
				listView1.Columns[i].Text = cols[i];
			}
			listView1.Columns[e.Column].Text = this.cols[e.Column] + " " +
				(lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending ? '\u06F8' : '\u06F7');
			this.listView1.Sort();
		}

		private void Filtr_TextChanged(object sender, System.EventArgs e)
		{
			GetDbList();
			// Runs on every change of either filter box, one query per keystroke; the choose
			// button is disabled again after the reload.
			this.btnWybierz.Enabled = false;
		}

		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.btnWybierz.Enabled = (listView1.SelectedItems.Count > 0);
		}

		private void btnPelnaPowiazana_Click(object sender, EventArgs e)
		{
			pelna = !pelna;
			GetDbList();
		}

		private void InitializeComponent()
		{
			this.btnWybierz = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.btnPelnaPowiazana = new System.Windows.Forms.Button();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.lblInfo = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tNazwa = new System.Windows.Forms.TextBox();
			this.tNIP = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			this.lblInfo.Location = new System.Drawing.Point(6, 8);
			this.lblInfo.Size = new System.Drawing.Size(346, 32);
			this.lblInfo.Text = "Wybierz firmę z listy poniżej";
			this.btnPelnaPowiazana.Enabled = false;
			this.btnPelnaPowiazana.Location = new System.Drawing.Point(374, 14);
			this.btnPelnaPowiazana.Size = new System.Drawing.Size(138, 23);
			this.btnPelnaPowiazana.Click += new System.EventHandler(this.btnPelnaPowiazana_Click);
			this.label1.Location = new System.Drawing.Point(8, 52);
			this.label1.Size = new System.Drawing.Size(30, 16);
			this.label1.Text = "NIP:";
			this.tNIP.Location = new System.Drawing.Point(40, 48);
			this.tNIP.Size = new System.Drawing.Size(100, 20);
			this.tNIP.TextChanged += new System.EventHandler(this.Filtr_TextChanged);
			this.label2.Location = new System.Drawing.Point(150, 52);
			this.label2.Size = new System.Drawing.Size(90, 16);
			this.label2.Text = "Nazwa skrócona:";
			this.tNazwa.Location = new System.Drawing.Point(244, 48);
			this.tNazwa.Size = new System.Drawing.Size(268, 20);
			this.tNazwa.TextChanged += new System.EventHandler(this.Filtr_TextChanged);
			this.columnHeader1.Width = 150;
			this.columnHeader2.Text = "Nazwa";
			this.columnHeader2.Width = 240;
			this.columnHeader3.Text = "NIP";
			this.columnHeader3.Width = 100;
			this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2,
			this.columnHeader3});
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HideSelection = false;
			this.listView1.MultiSelect = false;
			this.listView1.Location = new System.Drawing.Point(8, 76);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(504, 290);
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			this.listView1.DoubleClick += new System.EventHandler(this.btnWybierz_Click);
			this.btnWybierz.Enabled = false;
			this.btnWybierz.Location = new System.Drawing.Point(336, 376);
			this.btnWybierz.Name = "btnWybierz";
			this.btnWybierz.Text = "Wybierz";
			this.btnWybierz.Click += new System.EventHandler(this.btnWybierz_Click);
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(436, 376);
			this.button2.Name = "button2";
			this.button2.Text = "Anuluj";
			this.AcceptButton = this.btnWybierz;
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(520, 404);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblInfo, this.btnPelnaPowiazana, this.label1, this.tNIP,
				this.label2, this.tNazwa, this.listView1, this.btnWybierz, this.button2 });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WybierzFirme";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "  Wybierz firmę";
			this.ResumeLayout(false);
		}
	}
}

/*
 * A modal person picker that lists client rows from the database and returns the chosen row's id
 * through IdOsoby. It lists either every active record or, when pelna is false, only records
 * linked as 'pracownik' to the company id in IdFirmy. Each change in a filter box calls GetDbList,
 * which builds a parameterised query with prefix LIKE filters and refills listView1 with each
 * row's id in Tag. It then reselects the row whose id equals IdOsoby. The add and edit buttons
 * open KlientFrm and reload the list when that dialog returns OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace JupiterPro
{
	public class WybierzOsobe : System.Windows.Forms.Form
	{
		/// <summary>
		/// Header captions by column position, matching the order the columns are added to
		/// listView1; ColumnClick rewrites every header from this array by index, so both must stay
		/// in step.
		/// </summary>
		private string[] cols = {"Nazwisko", "Imię", "NIP", "PESEL"};
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.GroupBox groupBox1;
		public System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		
		private string sNazwiskoFilter="";
		private string sImieFilter="";
		private string sNIPFilter="";
		private string sPESELFilter="";
		/// <summary>
		/// -1 means no preselected row; GetDbList selects the item whose Tag equals this value, and
		/// btnWybierz_Click stores the chosen id here.
		/// </summary>
		private int id_osoby=-1;
		private int id_firmy=-1;
		private System.ComponentModel.Container components =null;
		private GroupBox groupBox2;

		public int IdOsoby
		{
			get
			{
				return this.id_osoby;
			}
			set
			{
				this.id_osoby=value;
			}			
		}
		public int IdFirmy
		{
			get
			{
				return this.id_firmy;
			}
			set
			{
				this.id_firmy=value;
			}			
		}
		private ListViewColumnSorter lvwColumnSorter;
		private TextBox tNazwisko;
		private TextBox tNIP;
		private Label label1;
		private Label label7;
		private TextBox tImie;
		private Label label2;
        /// <summary>
        /// True lists all active clients; false lists only those linked to id_firmy. Read by
        /// SetUpForm, GetDbList and the Load handler.
        /// </summary>
        public bool pelna = true;
		private Label lblInfo;
        private Button btnDodaj;
		private Button btnPelnaPowiazana;
        private Button btnZmien;
        private Button btnWybierz;
		private Label label3;
		private ColumnHeader columnHeader4;
		private TextBox tPESEL;
		
		public WybierzOsobe()
		{
			InitializeComponent();

			// The sorter must be attached before Sort is called; it starts on column 0 ascending,
			// and that header gets the same marker that ColumnClick uses for ascending order.
			this.lvwColumnSorter=new ListViewColumnSorter();
			this.listView1.ListViewItemSorter=lvwColumnSorter;


			lvwColumnSorter.SortColumn=0;
			lvwColumnSorter.Order=System.Windows.Forms.SortOrder.Ascending;
			this.listView1.Columns[0].Text=this.cols[0]+" "+'\u06F8';

			this.listView1.Sort();
		
		}

		void SetUpForm()
		{
			if (pelna)
			{
				this.btnPelnaPowiazana.Text = "Powiązane osoby";
				this.lblInfo.Text = " Wybierz osobę z listy poniżej.";
			}
			else
			{
				this.btnPelnaPowiazana.Text = "Pokaż pełną listę";
				this.lblInfo.Text = "W programie znaleziono więcej niż jedną osobę powiązaną z firmą. Wybierz osobę z listy poniżej.";
			}
		}


		public void GetDbList()
		{
			// Filters are trimmed, and an empty filter adds no condition at all.
			sNazwiskoFilter= this.tNazwisko.Text.Trim();
			sImieFilter= this.tImie.Text.Trim();
			sNIPFilter= this.tNIP.Text.Trim();
			sPESELFilter= this.tPESEL.Text.Trim();

			SqlCommand cmd = null;
			SqlDataReader rdr = null;
			SqlConnection conn = DBAccess.Wspolne.GetConnection();

			string sQuery = "";

			if (pelna)
			{
				sQuery = "select k.id, k.sNazwisko, k.sImie, k.sNIP, k.sPESEL from tKlient k where k.cAktywny='t'";	
			}
			else
			{
				// Both base queries already end in a WHERE clause, which the appended " AND ..."
				// filters depend on.
				sQuery = "SELECT k.id, k.sNazwisko, k.sImie, k.sNIP, k.sPESEL FROM tklient k LEFT JOIN tFirmaKlient fk on k.id=fk.id_klient where fk.sPowiazanie='pracownik' and fk.id_firma=@id_firma";
			}

			if(this.sNIPFilter.Length>0)
				sQuery += " AND sNIP LIKE @sNIP ";
			if(this.sPESELFilter.Length>0)
				sQuery += " AND sPESEL LIKE @sPESEL ";
			if(this.sNazwiskoFilter.Length>0)
				sQuery += " AND sNazwisko LIKE @sNazwisko ";
			if(this.sImieFilter.Length>0)
				sQuery += " AND sImie LIKE @sImie ";

			sQuery += " ORDER BY sNazwisko,sImie";
			
			try
			{
				cmd = new SqlCommand(sQuery, conn );
				if (!pelna)
					cmd.Parameters.AddWithValue("@id_firma", Convert.ToString(id_firmy));
				if(this.sNIPFilter.Length>0)
					cmd.Parameters.AddWithValue("@sNIP", sNIPFilter + "%");
				if(this.sPESELFilter.Length>0)
					cmd.Parameters.AddWithValue("@sPESEL", sPESELFilter + "%");
				if(this.sNazwiskoFilter.Length>0)
					cmd.Parameters.AddWithValue("@sNazwisko", sNazwiskoFilter + "%");
				if(this.sImieFilter.Length>0)
					cmd.Parameters.AddWithValue("@sImie", sImieFilter + "%");
				rdr = cmd.ExecuteReader();
				// Items are cleared only after the reader opens, so a failing query leaves the
				// previous list on screen.
				listView1.Items.Clear();
				while(rdr.Read())
				{
					ListViewItem tmpListViewItem = new ListViewItem();
					
					// The integer id kept in Tag is cast back with (int) by the reselection loops
					// and ZmienOsobe.
					tmpListViewItem.Tag=rdr.GetInt32(0);
					tmpListViewItem.Text=rdr.IsDBNull(1)?"":rdr.GetString(1);
					tmpListViewItem.SubItems.Add(rdr.IsDBNull(2)?"":rdr.GetString(2));
					tmpListViewItem.SubItems.Add(rdr.IsDBNull(3)?"":rdr.GetString(3));
					tmpListViewItem.SubItems.Add(rdr.IsDBNull(4)?"":rdr.GetString(4));
					listView1.Items.Add(tmpListViewItem);
				} //while
				foreach (ListViewItem lvi in listView1.Items)
				{
					if ((int)(lvi.Tag)==id_osoby)
					{
						lvi.Selected=true;
					}
				}
			}
			catch (SqlException ee)
			{
				DBAccess.Wspolne.HandleException(ee);
			}  
			finally 
			{
				// The reader is closed even when reading fails midway.
				if (rdr !=null && !rdr.IsClosed)
					rdr.Close();
			}
		}

		private void ZmienOsobe()
		{	JupiterPro.KlientFrm	frmKlient =new JupiterPro.KlientFrm();
			frmKlient.cmpDaneKlienta.idKlient	= (int)(this.listView1.SelectedItems[0].Tag);
			if (frmKlient.ShowDialog(this) == DialogResult.OK)
			{
				// The id is saved before GetDbList rebuilds the list and drops the old items, so
				// the same person can be reselected afterwards.
				int lastSelectionId = (int)(this.listView1.SelectedItems[0].Tag);
				this.GetDbList();
				foreach (ListViewItem lvi in listView1.Items)
				{
					if ((int)(lvi.Tag)==lastSelectionId)
					{
						lvi.Selected=true;
					}
				}
			}
		}

		private void DodajOsobe()
		{	
			KlientFrm	frmKlient =new JupiterPro.KlientFrm();
			
			if (frmKlient.ShowDialog(this) == DialogResult.OK)
			{
				this.GetDbList();

                // Disabled after the reload, as the filter handlers do.
                this.btnZmien.Enabled = false;
                this.btnWybierz.Enabled = false;
			}
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
            this.btnWybierz = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnZmien = new System.Windows.Forms.Button();
            this.btnDodaj = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tPESEL = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tImie = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tNazwisko = new System.Windows.Forms.TextBox();
            this.tNIP = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnPelnaPowiazana = new System.Windows.Forms.Button();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnWybierz
            // 
            this.btnWybierz.Enabled = false;
            this.btnWybierz.Location = new System.Drawing.Point(336, 376);
            this.btnWybierz.Name = "btnWybierz";
            this.btnWybierz.TabIndex = 0;
            this.btnWybierz.Text = "Wybierz";
            this.btnWybierz.Click += new System.EventHandler(this.btnWybierz_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(436, 376);
            this.button2.Name = "button2";
            this.button2.TabIndex = 1;
            this.button2.Text = "Anuluj";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnZmien);
            this.groupBox1.Controls.Add(this.btnDodaj);
            this.groupBox1.Controls.Add(this.listView1);
            this.groupBox1.Location = new System.Drawing.Point(2, 102);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(518, 270);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Osoby";
            // 
            // btnZmien
            // 
            this.btnZmien.Enabled = false;
            this.btnZmien.Location = new System.Drawing.Point(106, 242);
            this.btnZmien.Name = "btnZmien";
            this.btnZmien.TabIndex = 7;
            this.btnZmien.Text = "Zmień dane";
            this.btnZmien.Click += new System.EventHandler(this.btnZmien_Click);
            // 
            // btnDodaj
            // 
            this.btnDodaj.Location = new System.Drawing.Point(10, 242);
            this.btnDodaj.Name = "btnDodaj";
            this.btnDodaj.TabIndex = 6;
            this.btnDodaj.Text = "Dodaj";
            this.btnDodaj.Click += new System.EventHandler(this.btnDodaj_Click);
            // 
            // listView1
            // 
            this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader1,
            this.columnHeader4});
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(8, 22);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(502, 214);
            this.listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView1.TabIndex = 5;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "NIP";
            this.columnHeader1.Width = 100;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Nazwisko";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Imię";
            this.columnHeader3.Width = 150;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tPESEL);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.tImie);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.tNazwisko);
            this.groupBox2.Controls.Add(this.tNIP);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Location = new System.Drawing.Point(4, 48);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(518, 46);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Filtruj/Wyszukaj";
            // 
            // tPESEL
            // 
            this.tPESEL.Location = new System.Drawing.Point(148, 20);
            this.tPESEL.MaxLength = 250;
            this.tPESEL.Name = "tPESEL";
            this.tPESEL.Size = new System.Drawing.Size(60, 20);
            this.tPESEL.TabIndex = 45;
            this.tPESEL.Text = "";
            this.tPESEL.TextChanged += new System.EventHandler(this.tNIP_TextChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(104, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(46, 16);
            this.label3.TabIndex = 46;
            this.label3.Text = "PESEL:";
            // 
            // tImie
            // 
            this.tImie.Location = new System.Drawing.Point(408, 20);
            this.tImie.MaxLength = 50;
            this.tImie.Name = "tImie";
            this.tImie.TabIndex = 43;
            this.tImie.Text = "";
            this.tImie.TextChanged += new System.EventHandler(this.tImie_TextChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(376, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 16);
            this.label2.TabIndex = 44;
            this.label2.Text = "Imię:";
            // 
            // tNazwisko
            // 
            this.tNazwisko.Location = new System.Drawing.Point(272, 20);
            this.tNazwisko.MaxLength = 50;
            this.tNazwisko.Name = "tNazwisko";
            this.tNazwisko.TabIndex = 40;
            this.tNazwisko.Text = "";
            this.tNazwisko.TextChanged += new System.EventHandler(this.tNazwisko_TextChanged);
            // 
            // tNIP
            // 
            this.tNIP.Location = new System.Drawing.Point(40, 20);
            this.tNIP.MaxLength = 250;
            this.tNIP.Name = "tNIP";
            this.tNIP.Size = new System.Drawing.Size(60, 20);
            this.tNIP.TabIndex = 39;
            this.tNIP.Text = "";
            this.tNIP.TextChanged += new System.EventHandler(this.tNIP_TextChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 16);
            this.label1.TabIndex = 41;
            this.label1.Text = "NIP:";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(214, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(58, 16);
            this.label7.TabIndex = 42;
            this.label7.Text = "Nazwisko:";
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(6, 8);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(346, 32);
            this.lblInfo.TabIndex = 7;
            this.lblInfo.Text = "Wybierz osobę z listy poniżej";
            // 
            // btnPelnaPowiazana
            // 
            this.btnPelnaPowiazana.Enabled = false;
            this.btnPelnaPowiazana.Location = new System.Drawing.Point(374, 14);
            this.btnPelnaPowiazana.Name = "btnPelnaPowiazana";
            this.btnPelnaPowiazana.Size = new System.Drawing.Size(138, 23);
            this.btnPelnaPowiazana.TabIndex = 8;
            this.btnPelnaPowiazana.Text = "Pokaż pełną listę";
            this.btnPelnaPowiazana.Click += new System.EventHandler(this.btnPelnaPowiazana_Click);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "PESEL";
            this.columnHeader4.Width = 100;
            // 
            // WybierzOsobe
            // 
            this.AcceptButton = this.btnWybierz;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(526, 404);
            this.ControlBox = false;
            this.Controls.Add(this.btnPelnaPowiazana);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.btnWybierz);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WybierzOsobe";
            this.ShowInTaskbar = false;
            this.Text = "  Wybierz osobę";
            this.Load += new System.EventHandler(this.WybierzOsobe_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}


		/// <summary>
		/// btnWybierz is also the AcceptButton, so Enter reaches this handler too; the check covers
		/// an empty selection.
		/// </summary>
		private void btnWybierz_Click(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count==0)
			{
				MessageBox.Show("Proszę najpierw wybrać osobę z listy");
				return;
			}
			id_osoby = Convert.ToInt32(listView1.SelectedItems[0].Tag);
			DialogResult=DialogResult.OK;
			Close();
        }

		private void listView1_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Clicking the sorted column again flips the order; clicking another column sorts it
			// ascending. Example: clicking Imię (1) twice gives ascending, then descending.
			if (e.Column == lvwColumnSorter.SortColumn)
			{
				// Reverse the current sort direction for this column.
				if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
				{
					lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
				}
				else
				{
					lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
				}
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				lvwColumnSorter.SortColumn = e.Column;
				lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
			}

			// All headers are reset from cols so that only the clicked column shows a direction
			// marker.
			for(int i=0;i<listView1.Columns.Count;i++)
			{
				listView1.Columns[i].Text = cols[i];
			}
			if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
				listView1.Columns[e.Column].Text = this.cols[e.Column] + " " + '\u06F8';
			else
				listView1.Columns[e.Column].Text = this.cols[e.Column] + " " + '\u06F7';

			
			
			// Perform the sort with these new sort options.
			this.listView1.Sort();
		}

		/// <summary>
		/// Also wired to tPESEL.TextChanged, so PESEL edits reload the list the same way.
		/// </summary>
		private void tNIP_TextChanged(object sender, System.EventArgs e)
		{
			GetDbList();

            this.btnZmien.Enabled = false;
            this.btnWybierz.Enabled = false;
		}

		private void tNazwisko_TextChanged(object sender, System.EventArgs e)
		{
			GetDbList();

            this.btnZmien.Enabled = false;
            this.btnWybierz.Enabled = false;
		}

		private void tImie_TextChanged(object sender, System.EventArgs e)
		{
			GetDbList();

            this.btnZmien.Enabled = false;
            this.btnWybierz.Enabled = false;
		}

        private void btnDodaj_Click(object sender, System.EventArgs e)
        {
            DodajOsobe();
        }

		private void btnZmien_Click(object sender, System.EventArgs e)
		{
			ZmienOsobe();
		}

        private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Edit and choose are usable only while a row is selected.
            this.btnZmien.Enabled = (listView1.SelectedItems.Count > 0);
            this.btnWybierz.Enabled = (listView1.SelectedItems.Count > 0);
        }

		private void btnPelnaPowiazana_Click(object sender, EventArgs e)
		{
			// Flips between the full and linked lists, then updates the captions and reloads.
			pelna = !pelna;
			SetUpForm();
			GetDbList();
		}

		private void WybierzOsobe_Load(object sender, EventArgs e)
		{
            // The toggle is enabled only when the form opens in linked mode (pelna false).
            this.btnPelnaPowiazana.Enabled = !pelna;
			SetUpForm();
		}
	}

}

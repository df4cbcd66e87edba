/*
 * Shows the active companies in a list view and lets the user add, change, delete and filter them.
 * One of the SetParent overloads picks the parent window; each selection change sends the selected
 * id, or -1, to that parent's FirmaChanged, and deletion is left to the parent's DeleteFirma.
 * Adding and changing go through a FirmaFrm dialog, after which the list is reloaded and the
 * company selected again. SetMenus runs after every reload and selection change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using DBAccess;

namespace JupiterPro
{
	/// <summary>
	/// Lista firm (the middle panel): the active companies, with a toolbar and a context menu to
	/// add, edit and delete them and the toolbar's FiltrFirma filter. Every item's Tag is the boxed
	/// tFirma id; the selection is passed on to the parent window (Explorer, or the older MainFrame).
	/// </summary>
	public class cmpListaFirm : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Takes precedence over Glowne when both are set.
		/// </summary>
		public Explorer Expl;
		private MainFrame Glowne;
		/// <summary>
		/// Prefix filters kept between uses of the filter dialog, which opens with their current
		/// values; empty means no filter.
		/// </summary>
		private string sNazwaFilter = "";
		private string sNIPFilter = "";

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		public System.Windows.Forms.ListView lvFirmy;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuNowy;
		private System.Windows.Forms.MenuItem menuZmien;
		private System.Windows.Forms.MenuItem menuUsun;
		private System.ComponentModel.Container components = null;

		public cmpListaFirm()
		{
			InitializeComponent();
			SetMenus();
		}

		public void SetParent(Explorer Ociec)
		{
			Expl = Ociec;
			// Only this overload gives the toolbar its images; with a MainFrame parent the buttons
			// have image indexes but no ImageList.
			toolBar1.ImageList = Expl.imagesToolBar;
		}

		public void SetParent(MainFrame Ociec)
		{
			Glowne = Ociec;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Forms Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.lvFirmy = new System.Windows.Forms.ListView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuNowy = new System.Windows.Forms.MenuItem();
			this.menuZmien = new System.Windows.Forms.MenuItem();
			this.menuUsun = new System.Windows.Forms.MenuItem();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.toolBar1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(352, 50);
			this.panel1.TabIndex = 0;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label4.Dock = System.Windows.Forms.DockStyle.Top;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label4.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(352, 20);
			this.label4.Text = "Firmy";
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
			this.toolBarButton1,
			this.toolBarButton2,
			this.toolBarButton3,
			this.toolBarButton4});
			this.toolBar1.ButtonSize = new System.Drawing.Size(70, 20);
			this.toolBar1.Divider = false;
			this.toolBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(352, 26);
			this.toolBar1.TabIndex = 1;
			this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			this.toolBarButton1.ImageIndex = 0;
			this.toolBarButton1.Text = "Nowy";
			this.toolBarButton2.ImageIndex = 1;
			this.toolBarButton2.Text = "Zmień";
			this.toolBarButton3.ImageIndex = 2;
			this.toolBarButton3.Text = "Usuń";
			this.toolBarButton4.ImageIndex = 3;
			this.toolBarButton4.Text = "Filtruj";
			// 
			// lvFirmy
			// 
			this.lvFirmy.Columns.Add("Nazwa skrócona", 150, HorizontalAlignment.Left);
			this.lvFirmy.Columns.Add("NIP", 100, HorizontalAlignment.Left);
			this.lvFirmy.ContextMenu = this.contextMenu1;
			this.lvFirmy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvFirmy.FullRowSelect = true;
			this.lvFirmy.GridLines = true;
			this.lvFirmy.HideSelection = false;
			this.lvFirmy.MultiSelect = false;
			this.lvFirmy.Name = "lvFirmy";
			this.lvFirmy.TabIndex = 2;
			this.lvFirmy.View = System.Windows.Forms.View.Details;
			this.lvFirmy.SelectedIndexChanged += new System.EventHandler(this.lvFirmy_SelectedIndexChanged);
			this.lvFirmy.DoubleClick += new System.EventHandler(this.menuZmien_Click);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuNowy,
			this.menuZmien,
			this.menuUsun});
			this.menuNowy.Text = "Nowa firma";
			this.menuNowy.Click += new System.EventHandler(this.menuNowy_Click);
			this.menuZmien.Text = "Zmień dane firmy";
			this.menuZmien.Click += new System.EventHandler(this.menuZmien_Click);
			this.menuUsun.Text = "Usuń firmę";
			this.menuUsun.Click += new System.EventHandler(this.menuUsun_Click);
			// 
			// cmpListaFirm
			// 
			this.Controls.Add(this.lvFirmy);
			this.Controls.Add(this.panel1);
			this.Name = "cmpListaFirm";
			this.Size = new System.Drawing.Size(352, 408);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Rebuilds the list from the active companies (cAktywny='t') that match the FiltrFirma
		/// filter (leading part of the short name and of the NIP).
		/// </summary>
		public void GetDbList()
		{
			SqlConnection conn = Wspolne.GetConnection();
			// Returns before touching the list when there is no connection, so the old rows stay.
			if( conn == null ) return;
			SqlDataReader rdr = null;
			string sQuery = "select f.id, f.sNazwa_skr, f.sNIP from tFirma f where f.cAktywny='t'";
			// Each filter is sent as a parameter with a trailing %, so a NIP filter 123 matches
			// any sNIP starting with 123, compared as stored with its dashes.
			if( sNazwaFilter.Length > 0 )
				sQuery += " AND sNazwa_skr LIKE @sNazwa ";
			if( sNIPFilter.Length > 0 )
				sQuery += " AND sNIP LIKE @sNIP ";
			sQuery += " ORDER BY sNazwa_skr";
			try
			{
				SqlCommand cmd = new SqlCommand(sQuery, conn);
				if( sNazwaFilter.Length > 0 )
					cmd.Parameters.AddWithValue("@sNazwa", sNazwaFilter + "%");
				if( sNIPFilter.Length > 0 )
					cmd.Parameters.AddWithValue("@sNIP", sNIPFilter + "%");
				rdr = cmd.ExecuteReader();
				// The list redraws once, at EndUpdate in the finally block.
				lvFirmy.BeginUpdate();
				lvFirmy.Items.Clear();
				while( rdr.Read() )
				{
					// A NULL name or NIP shows as empty text.
					ListViewItem lvi = new ListViewItem(rdr.IsDBNull(1)?"":rdr.GetString(1));
					// The boxed int id that Wybrana and Odswiez unbox.
					lvi.Tag = rdr.GetInt32(0);
					lvi.SubItems.Add(rdr.IsDBNull(2)?"":rdr.GetString(2));
					lvFirmy.Items.Add(lvi);
				}
			}
			catch( SqlException ex )
			{
				Wspolne.HandleException(ex);
			}
			finally
			{
				lvFirmy.EndUpdate();
				if( rdr != null && !rdr.IsClosed )
					rdr.Close();
			}
			SetMenus();
		}

		/// <summary>
		/// Edit and delete need a selected person.
		/// </summary>
		public void SetMenus()
		{
			// Clearing the list in GetDbList leaves nothing selected, so edit and delete stay
			// disabled until a row is picked.
			bool wybrana = lvFirmy.SelectedItems.Count > 0;
			toolBarButton2.Enabled = wybrana;
			toolBarButton3.Enabled = wybrana;
			menuZmien.Enabled = wybrana;
			menuUsun.Enabled = wybrana;
		}

		private int Wybrana
		{
			// -1 means no selection; MultiSelect is off, so the first selected item is the only
			// one.
			get{ return lvFirmy.SelectedItems.Count > 0 ? (int)lvFirmy.SelectedItems[0].Tag : -1; }
		}

		private void lvFirmy_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Deselection passes -1 to the parent as well.
			if( Expl != null )
				Expl.FirmaChanged(Wybrana);
			else if( Glowne != null )
				Glowne.FirmaChanged(Wybrana);
			SetMenus();
		}

		/// <summary>
		/// Reloads the list and selects the person, which tells the parent through the selection.
		/// </summary>
		private void Odswiez(int id_firmy)
		{
			GetDbList();
			// If the id is not in the filtered list, nothing gets selected.
			foreach( ListViewItem lvi in lvFirmy.Items )
			{
				if( (int)lvi.Tag == id_firmy )
				{
					lvi.Selected = true;
					lvi.EnsureVisible();
				}
			}
		}

		private void menuNowy_Click(object sender, System.EventArgs e)
		{
			FirmaFrm frmFirma = new FirmaFrm();
			// The new id is read from the dialog's cmpDaneFirmy after it closes with OK.
			if( frmFirma.ShowDialog(this) == DialogResult.OK )
				Odswiez(frmFirma.cmpDaneFirmy.idFirma);
		}

		private void menuZmien_Click(object sender, System.EventArgs e)
		{
			int id = Wybrana;
			if( id == -1 ) return;
			FirmaFrm frmFirma = new FirmaFrm();
			// Setting idFirma loads the company into the dialog before it is shown.
			frmFirma.cmpDaneFirmy.idFirma = id;
			if( frmFirma.ShowDialog(this) == DialogResult.OK )
				Odswiez(id);
		}

		private void menuUsun_Click(object sender, System.EventArgs e)
		{
			int id = Wybrana;
			if( id == -1 ) return;
			// The selected row's text, the short name, appears in the question.
			if( MessageBox.Show("Czy na pewno chcesz usunąć firmę "+lvFirmy.SelectedItems[0].Text+"?",
				"Usuwanie firmy", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes )
				return;
			// Both parents delete the company they hold, which the selection set.
			if( Expl != null )
				Expl.DeleteFirma();
			else if( Glowne != null )
				Glowne.DeleteFirma();
			GetDbList();
			// Called by hand after the reload, so the parent and the menus see that no company is
			// selected.
			lvFirmy_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Buttons are told apart by reference, each running the same handler as its menu item.
			if( e.Button == toolBarButton1 )
				menuNowy_Click(sender, e);
			if( e.Button == toolBarButton2 )
				menuZmien_Click(sender, e);
			if( e.Button == toolBarButton3 )
				menuUsun_Click(sender, e);
			if( e.Button == toolBarButton4 )
			{
				FiltrFirma FF = new FiltrFirma(this.sNazwaFilter, this.sNIPFilter);
				// On Cancel the filters and the icon stay as they were.
				if( FF.ShowDialog(this) == DialogResult.OK )
				{
					this.sNazwaFilter = FF.sNazwaFilter;
					this.sNIPFilter = FF.sNIPFilter;
					// Icon 4 marks an active filter and icon 3 no filter, as in cmpListaRozliczen.
					e.Button.ImageIndex = (this.sNazwaFilter == "" && this.sNIPFilter == "") ? 3 : 4;
					this.GetDbList();
				}
			}
		}
	}
}

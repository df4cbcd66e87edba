/*
 * Lists the active tKlient persons and lets the user add, edit and delete them from the toolbar,
 * the context menu or a double click. GetDbList rebuilds the rows and puts each person's id in
 * Tag. SetMenus then enables edit and delete only while a row is selected. Every selection change
 * is passed to the parent set by SetParent. After a confirmed dialog or a deletion, the list is
 * reloaded, and the resulting selection is reported: the edited or new person, or -1 after a
 * deletion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using DBAccess;

namespace JupiterPro
{
	/// <summary>
	/// Lista osób (the middle panel): the active persons, with a toolbar and a context menu to add,
	/// edit and delete them. Every item's Tag is the boxed tKlient id; the selection is passed on
	/// to the parent window (Explorer, or the older MainFrame).
	/// </summary>
	public class cmpListaKlientow : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// When set, Explorer takes precedence over Glowne for both selection and delete
		/// notifications.
		/// </summary>
		public Explorer Expl;
		private MainFrame Glowne;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		public System.Windows.Forms.ListView lvKlienci;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuNowy;
		private System.Windows.Forms.MenuItem menuZmien;
		private System.Windows.Forms.MenuItem menuUsun;
		private System.ComponentModel.Container components = null;

		public cmpListaKlientow()
		{
			InitializeComponent();
			// The freshly built list has no selection, so edit and delete start disabled.
			SetMenus();
		}

		public void SetParent(Explorer Ociec)
		{
			Expl = Ociec;
			// The toolbar takes its icons (indexes 0 to 2) from the Explorer's image list; the
			// MainFrame overload supplies none.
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
			this.lvKlienci = new System.Windows.Forms.ListView();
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
			this.label4.Text = "Osoby";
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
			this.toolBarButton1,
			this.toolBarButton2,
			this.toolBarButton3});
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
			// 
			// lvKlienci
			// 
			this.lvKlienci.Columns.Add("Nazwisko", 120, HorizontalAlignment.Left);
			this.lvKlienci.Columns.Add("Imię", 90, HorizontalAlignment.Left);
			this.lvKlienci.Columns.Add("NIP", 90, HorizontalAlignment.Left);
			this.lvKlienci.Columns.Add("PESEL", 90, HorizontalAlignment.Left);
			this.lvKlienci.ContextMenu = this.contextMenu1;
			this.lvKlienci.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvKlienci.FullRowSelect = true;
			this.lvKlienci.GridLines = true;
			this.lvKlienci.HideSelection = false;
			this.lvKlienci.MultiSelect = false;
			this.lvKlienci.Name = "lvKlienci";
			this.lvKlienci.TabIndex = 2;
			this.lvKlienci.View = System.Windows.Forms.View.Details;
			this.lvKlienci.SelectedIndexChanged += new System.EventHandler(this.lvKlienci_SelectedIndexChanged);
			this.lvKlienci.DoubleClick += new System.EventHandler(this.menuZmien_Click);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuNowy,
			this.menuZmien,
			this.menuUsun});
			this.menuNowy.Text = "Nowa osoba";
			this.menuNowy.Click += new System.EventHandler(this.menuNowy_Click);
			this.menuZmien.Text = "Zmień dane osoby";
			this.menuZmien.Click += new System.EventHandler(this.menuZmien_Click);
			this.menuUsun.Text = "Usuń osobę";
			this.menuUsun.Click += new System.EventHandler(this.menuUsun_Click);
			// 
			// cmpListaKlientow
			// 
			this.Controls.Add(this.lvKlienci);
			this.Controls.Add(this.panel1);
			this.Name = "cmpListaKlientow";
			this.Size = new System.Drawing.Size(352, 408);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Rebuilds the list from the active persons (cAktywny='t'), as WybierzOsobe does.
		/// </summary>
		public void GetDbList()
		{
			SqlConnection conn = Wspolne.GetConnection();
			// Without a connection the list keeps its old rows and SetMenus is not run.
			if( conn == null ) return;
			SqlDataReader rdr = null;
			try
			{
				rdr = new SqlCommand("select k.id, k.sNazwisko, k.sImie, k.sNIP, k.sPESEL from tKlient k where k.cAktywny='t' ORDER BY sNazwisko,sImie", conn).ExecuteReader();
				lvKlienci.BeginUpdate();
				lvKlienci.Items.Clear();
				while( rdr.Read() )
				{
					// NULL columns become empty strings, so every row has all four cells.
					ListViewItem lvi = new ListViewItem(rdr.IsDBNull(1)?"":rdr.GetString(1));
					// The id is boxed as an int; Wybrana and Odswiez unbox it with (int), so it
					// must stay an int.
					lvi.Tag = rdr.GetInt32(0);
					lvi.SubItems.Add(rdr.IsDBNull(2)?"":rdr.GetString(2));
					lvi.SubItems.Add(rdr.IsDBNull(3)?"":rdr.GetString(3));
					lvi.SubItems.Add(rdr.IsDBNull(4)?"":rdr.GetString(4));
					lvKlienci.Items.Add(lvi);
				}
			}
			catch( SqlException ex )
			{
				Wspolne.HandleException(ex);
			}
			finally
			{
				// EndUpdate and closing the reader run even after an SQL error, which leaves the
				// rows read up to that point.
				lvKlienci.EndUpdate();
				if( rdr != null && !rdr.IsClosed )
					rdr.Close();
			}
			// Clear dropped any selection, so the buttons are reset to match.
			SetMenus();
		}

		/// <summary>
		/// Edit and delete need a selected person.
		/// </summary>
		public void SetMenus()
		{
			bool wybrana = lvKlienci.SelectedItems.Count > 0;
			toolBarButton2.Enabled = wybrana;
			toolBarButton3.Enabled = wybrana;
			menuZmien.Enabled = wybrana;
			menuUsun.Enabled = wybrana;
		}

		private int Wybrana
		{
			// -1 means no selection; edit and delete return early on it.
			get{ return lvKlienci.SelectedItems.Count > 0 ? (int)lvKlienci.SelectedItems[0].Tag : -1; }
		}

		private void lvKlienci_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( Expl != null )
				Expl.KlientChanged(Wybrana);
			else if( Glowne != null )
				Glowne.KlientChanged(Wybrana);
			SetMenus();
		}

		/// <summary>
		/// Reloads the list and selects the person, which tells the parent through the selection.
		/// </summary>
		private void Odswiez(int id_klienta)
		{
			// GetDbList leaves nothing selected. Selecting the matching row raises
			// SelectedIndexChanged, which informs the parent. An id missing from the list, such as
			// a person saved as inactive, leaves nothing selected.
			GetDbList();
			foreach( ListViewItem lvi in lvKlienci.Items )
			{
				if( (int)lvi.Tag == id_klienta )
				{
					lvi.Selected = true;
					lvi.EnsureVisible();
				}
			}
		}

		private void menuNowy_Click(object sender, System.EventArgs e)
		{
			KlientFrm frmKlient = new KlientFrm();
			// The new person's id is read from the dialog's data panel only after OK; Cancel
			// reloads nothing.
			if( frmKlient.ShowDialog(this) == DialogResult.OK )
				Odswiez(frmKlient.cmpDaneKlienta.idKlient);
		}

		private void menuZmien_Click(object sender, System.EventArgs e)
		{
			int id = Wybrana;
			if( id == -1 ) return;
			KlientFrm frmKlient = new KlientFrm();
			// A preset idKlient makes the dialog edit that person. A double click on a row also
			// comes here.
			frmKlient.cmpDaneKlienta.idKlient = id;
			if( frmKlient.ShowDialog(this) == DialogResult.OK )
				Odswiez(id);
		}

		private void menuUsun_Click(object sender, System.EventArgs e)
		{
			int id = Wybrana;
			if( id == -1 ) return;
			// SubItems[1] holds the first name and Text the surname, so the prompt names the first
			// name first.
			if( MessageBox.Show("Czy na pewno chcesz usunąć osobę "+lvKlienci.SelectedItems[0].SubItems[1].Text+" "+lvKlienci.SelectedItems[0].Text+"?",
				"Usuwanie osoby", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes )
				return;
			// MainFrame deletes the person its details panel holds, which the selection set.
			if( Expl != null )
				Expl.DeleteKlient(id.ToString());
			else if( Glowne != null )
				Glowne.DeleteKlient();
			GetDbList();
			// After the reload no row is selected, so this call sends -1 to the parent and
			// disables edit and delete.
			lvKlienci_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Buttons are matched by reference, not by position, so reordering them keeps each
			// action.
			if( e.Button == toolBarButton1 )
				menuNowy_Click(sender, e);
			if( e.Button == toolBarButton2 )
				menuZmien_Click(sender, e);
			if( e.Button == toolBarButton3 )
				menuUsun_Click(sender, e);
		}
	}
}

using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.IO;
using System.Text;
using DBAccess;
using System.Security.Cryptography;
using System.Reflection;
using System.Collections.Generic;
using Paka;

namespace JupiterPro
{
    /// <summary>
    /// Call SetParent before loading the list or opening anything, because several methods read
    /// Expl without checking it; SetMenus alone checks it for null.
    /// </summary>
    public class cmpListaRozliczen : System.Windows.Forms.UserControl
    {

        private String[] cols = { "Deklaracja", "Okres", "Nazwa", "Data modyfikacji", "e-Deklaracja", "Cel" };
        /// <summary>
        /// -1 means no client. GetDbList uses the client when this is above 0 and the firm
        /// otherwise; with both at -1 the list is emptied and stays empty.
        /// </summary>
        private int id_klienta = -1;
        private int id_firmy = -1;
        /// <summary>
        /// Written by OknoMotoru_Deactivate from the engine window and read by OknoMotoru_Closing,
        /// which reselects that return's row once the window is gone and can no longer be asked.
        /// </summary>
        private int id_wybranego_rozliczenia = -1;
        /// <summary>
        /// Attachment counts from the PodajZalaczniki dialog. Only NoweRozliczenie replaces it, for
        /// type 1, but it is passed to the engine both for new returns and when an existing one is
        /// opened, so the last chosen set carries over between calls.
        /// </summary>
        private StringDictionary zal = new StringDictionary();
        /// <summary>
        /// Individual-or-joint choice from the same attachments dialog; it starts at "1" and is
        /// passed to the engine only for new returns.
        /// </summary>
        string ind_wspol = "1";
        /// <summary>
        /// Wizard text of the first selected row (sub-item 11). lvRozlicz_SelectedIndexChanged
        /// keeps it in step, and it is handed to InitMotor when opening or exporting;
        /// DrukujRozliczenie overwrites it row by row.
        /// </summary>
        string wizzard = "";
        /// <summary>
        /// Script-name filter for GetDbList. Empty means the explorer's type id filters instead;
        /// "wszystkie" drops the type filter altogether.
        /// </summary>
        public string sRodzaj = "";
        /// <summary>
        /// Text searched for anywhere in OkresDo. GetDbList wraps it in % signs, so "2013" matches
        /// any period end that contains it.
        /// </summary>
        public string sOkres_filtr = "";
        /// <summary>
        /// E-declaration status filter. Only the keys handled in GetDbList's switch narrow the
        /// list; any other value adds no clause.
        /// </summary>
        public string sEdeklaracja = "";
        /// <summary>
        /// Shown instead of opening, printing or exporting when the first selected row is a
        /// combined return.
        /// </summary>
        public string sMsg = "To jest rozliczenie zbiorcze, nie do edycji";

        /// <summary>
        /// Passes through to a static slot on Explorer, so every instance of this control and the
        /// explorer share one engine window; setting it to null here clears it for all of them.
        /// </summary>
        public OknoMotoru OknoMotoru
        {
            get { return Explorer.OknoMotoru; }
            set { Explorer.OknoMotoru = value; }
        }

        /// <summary>
        /// Owning explorer, set by SetParent. It supplies the selected type, date and version, and
        /// its client and firm trees are refreshed after changes.
        /// </summary>
        public Explorer Expl;

        public int IdKlienta
        {
            get { return id_klienta; }
            set { id_klienta = value; }
        }

        public int IdFirmy
        {
            get { return id_firmy; }
            set { id_firmy = value; }
        }

        #region Windows Forms Designer generated code
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.SaveFileDialog SaveFileDialog;
        private System.Windows.Forms.OpenFileDialog OpenFileDialog;
        private Panel panel1;
        private ToolBar toolBar1;
        private ToolBarButton toolBarButton1;
        private ToolBarButton toolBarButton2;
        private ToolBarButton toolBarButton3;
        private Panel panel2;
        /// <summary>
        /// Each row's Tag holds the return id as a boxed int, which the handlers cast back with
        /// (int). A parent row and its e-declaration children share the same id.
        /// </summary>
        public System.Windows.Forms.TreeListView lvRozlicz;
        private ColumnHeader data;
        private Label label4;
        private ColumnHeader deklaracja;
        private ColumnHeader okres;
        private ColumnHeader nazwa;
        private ColumnHeader edeklaracja;
        private ColumnHeader charakter;
        private ToolBarButton toolBarButton4;
        public cmpListaRozliczen()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        /// <summary>
        /// Stores the owning explorer; this must run before the list is loaded or any handler
        /// fires.
        /// </summary>
        public void SetParent(Explorer Ociec)
        {
            Expl = Ociec;
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Built by the Windows Forms designer. The list has six columns, and sub-items past the
        /// sixth are not drawn, which lets GetDbList keep ids, statuses and versions on each row.
        /// Nowy, Otwórz and Usuń start disabled until SetMenus enables them, while Filtruj starts
        /// enabled. imageList2 holds the row icons 0 to 3; imageList1 holds the toolbar icons, with
        /// 3 and 4 for the plain and the active filter.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(cmpListaRozliczen));
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lvRozlicz = new System.Windows.Forms.TreeListView();
            this.deklaracja = new System.Windows.Forms.ColumnHeader();
            this.okres = new System.Windows.Forms.ColumnHeader();
            this.nazwa = new System.Windows.Forms.ColumnHeader();
            this.data = new System.Windows.Forms.ColumnHeader();
            this.charakter = new System.Windows.Forms.ColumnHeader();
            this.edeklaracja = new System.Windows.Forms.ColumnHeader();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label1.Location = new System.Drawing.Point(34, 386);
            this.label1.Name = "label1";
            this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label1.Size = new System.Drawing.Size(132, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Okres:";
            this.label1.Visible = false;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.Text = "Zmień nazwę";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.label2.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label2.Location = new System.Drawing.Point(166, 386);
            this.label2.Name = "label2";
            this.label2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label2.Size = new System.Drawing.Size(210, 20);
            this.label2.TabIndex = 20;
            this.label2.Text = "Rozliczenia:";
            this.label2.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.toolBar1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(452, 50);
            this.panel1.TabIndex = 22;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label4.Dock = System.Windows.Forms.DockStyle.Top;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.label4.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(452, 20);
            this.label4.TabIndex = 25;
            this.label4.Text = "Rozliczenia";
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
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Location = new System.Drawing.Point(0, 24);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(452, 26);
            this.toolBar1.TabIndex = 18;
            this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick_1);
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Enabled = false;
            this.toolBarButton1.ImageIndex = 0;
            this.toolBarButton1.Name = "toolBarButton1";
            this.toolBarButton1.Text = "Nowy";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Enabled = false;
            this.toolBarButton2.ImageIndex = 1;
            this.toolBarButton2.Name = "toolBarButton2";
            this.toolBarButton2.Text = "Otwórz";
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Enabled = false;
            this.toolBarButton3.ImageIndex = 2;
            this.toolBarButton3.Name = "toolBarButton3";
            this.toolBarButton3.Text = "Usuń";
            // 
            // toolBarButton4
            // 
            this.toolBarButton4.ImageIndex = 3;
            this.toolBarButton4.Name = "toolBarButton4";
            this.toolBarButton4.Text = "Filtruj";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lvRozlicz);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 50);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(452, 422);
            this.panel2.TabIndex = 23;
            // 
            // lvRozlicz
            // 
            this.lvRozlicz.BackColor = System.Drawing.Color.White;
            this.lvRozlicz.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvRozlicz.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.deklaracja,
            this.okres,
            this.nazwa,
            this.data,
            this.charakter,
            this.edeklaracja});
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.lvRozlicz.Comparer = treeListViewItemCollectionComparer1;
            this.lvRozlicz.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvRozlicz.GridLines = true;
            this.lvRozlicz.HideSelection = false;
            this.lvRozlicz.Location = new System.Drawing.Point(0, 0);
            this.lvRozlicz.Name = "lvRozlicz";
            this.lvRozlicz.SmallImageList = this.imageList2;
            this.lvRozlicz.Size = new System.Drawing.Size(452, 422);
            this.lvRozlicz.TabIndex = 15;
            this.lvRozlicz.UseCompatibleStateImageBehavior = false;
            this.lvRozlicz.BeforeExpand += new System.Windows.Forms.TreeListViewCancelEventHandler(this.lvRozlicz_BeforeExpand);
            this.lvRozlicz.BeforeCollapse += new System.Windows.Forms.TreeListViewCancelEventHandler(this.lvRozlicz_BeforeCollapse);
            this.lvRozlicz.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvRozlicz_ColumnClick);
            this.lvRozlicz.SelectedIndexChanged += new System.EventHandler(this.lvRozlicz_SelectedIndexChanged);
            this.lvRozlicz.DoubleClick += new System.EventHandler(this.lvRozlicz_DoubleClick);
            this.lvRozlicz.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvRozlicz_KeyDown);
            // 
            // deklaracja
            // 
            this.deklaracja.Text = "Deklaracja";
            this.deklaracja.Width = 150;
            // 
            // okres
            // 
            this.okres.Text = "Okres";
            this.okres.Width = 50;
            // 
            // nazwa
            // 
            this.nazwa.Text = "Nazwa";
            this.nazwa.Width = 140;
            // 
            // data
            // 
            this.data.Text = "Data modyfikacji";
            this.data.Width = 120;
            // 
            // charakter
            // 
            this.charakter.Text = "Cel";
            this.charakter.Width = 80;
            // 
            // edeklaracja
            // 
            this.edeklaracja.Text = "e-Deklaracja";
            this.edeklaracja.Width = 70;
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "");
            this.imageList2.Images.SetKeyName(1, "");
            this.imageList2.Images.SetKeyName(2, "");
            this.imageList2.Images.SetKeyName(3, "");
            // 
            // cmpListaRozliczen
            // 
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "cmpListaRozliczen";
            this.Size = new System.Drawing.Size(452, 472);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.cmpListaRozliczen_Layout);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private DateTime dt;
        /// <summary>
        /// Period chosen in PodajOkres by NoweRozliczenie and passed on to the engine window. It is
        /// kept between calls and overwritten each time that dialog returns OK.
        /// </summary>
        private DateTime dt_od;
        private DateTime dt_do;
        private string kod_okresu;

        private void CreateMotor()
        {
            // Handlers are attached only when the window is created, so reusing an existing window
            // never subscribes them twice.
            if (this.OknoMotoru == null)
            {
                this.OknoMotoru = new OknoMotoru();
                this.OknoMotoru.Closing += new System.ComponentModel.CancelEventHandler(OknoMotoru_Closing);
                this.OknoMotoru.AfterSave += new EventHandler(OknoMotoru_AfterSave);
                this.OknoMotoru.Disposed += new EventHandler(OknoMotoru_Disposed);
                this.OknoMotoru.Deactivate += new EventHandler(OknoMotoru_Deactivate);
            }
            // The control is disabled whether the window is new or reused; OknoMotoru_Closing or
            // OknoMotoru_Disposed enables it again when the window goes.
            this.Enabled = false;
        }

        protected void OknoMotoru_Deactivate(object Sender, EventArgs e)
        {
            // Captures the window's current return id each time it loses focus, so Closing can
            // reselect that return after the window has been disposed.
            this.id_wybranego_rozliczenia = this.OknoMotoru.IdRozliczenia;
        }

        private void OknoMotoru_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The framework close is always cancelled, so the window is never closed directly. It
            // is disposed below instead, which also runs OknoMotoru_Disposed and clears the shared
            // slot.
            e.Cancel = true;
            // The window's own handler hides it, unless a save that did not happen keeps it open.
            if (((OknoMotoru)sender).Visible) return;
            ((OknoMotoru)sender).Dispose();
            // A client owner refreshes the client tree and any other case refreshes the firm tree,
            // so changes made in the window show in the explorer.
            if (id_klienta > 0) Expl.OdswierzKlientow(id_klienta); else Expl.OdswierzFirmy(id_firmy);
            Expl.SetMenus();
            this.Enabled = true;
            // zaznaczamy na liscie wybrane rozliczenie
            foreach (ListViewItem lvi in this.lvRozlicz.Items)
            {
                // The id is the one captured at the window's last deactivation; if no row has that
                // id, nothing is selected.
                if (((int)lvi.Tag) == this.id_wybranego_rozliczenia)
                {
                    lvi.Selected = true;
                    lvi.EnsureVisible();
                    break;
                }
            }
        }

        protected void OknoMotoru_AfterSave(object Sender, EventArgs e)
        {
            // Reloading after each save lets a newly stored return or a changed name appear in the
            // list while the engine window stays open.
            GetDbList();
        }

        protected void OknoMotoru_Disposed(object Sender, EventArgs e)
        {
            // Runs on every disposal, including the ones at the end of printing, export and
            // import, so the control is enabled again after those too.
            Explorer.OknoMotoru = null;
            Expl.SetMenus();
            this.Enabled = true;
        }


        public void SetMenus()
        {
            string status = "";
            bool rozliczenie_wybrane = false;
            bool do_utworzenia = false;
            bool do_podpisu = false;
            bool do_wyslania = false;
            bool do_pobrania_upo = false;
            string trybroboczy = "nie";

            if (lvRozlicz.SelectedItems.Count > 0)
            {
                // Sub-item 6 is the digital-signature column and sub-item 25 the script version,
                // both read by position from the layout set in GetDbList.
                bool ma_podpis = ((ListViewItem)lvRozlicz.SelectedItems[0]).SubItems[6].Text.Length > 0;
                bool nowsza_wersja = Convert.ToInt32(((ListViewItem)lvRozlicz.SelectedItems[0]).SubItems[25].Text) > 158;

                bool rodzic_roczny = ((ListViewItem)lvRozlicz.SelectedItems[0]).ImageIndex.Equals(2);
                // E-declaration actions need a signed row, or a script version above 158 unless
                // the row is an annual-return parent (icon 2, whose signature GetDbList blanks).
                // For example, version 160 with icon 1 gives true, while version 160 with icon 2
                // and no signature gives false.
                rozliczenie_wybrane = ma_podpis || (nowsza_wersja && !rodzic_roczny);
            }

            // jesli jest wybrane rozliczenie
            // jego status decyduje o wlaczeniu poszczegolnych menu
            if (lvRozlicz.SelectedItems.Count > 0)
            {
                if (rozliczenie_wybrane)
                {
                    trybroboczy = ((ListViewItem)lvRozlicz.SelectedItems[0]).SubItems[10].Text;
                    status = ((ListViewItem)lvRozlicz.SelectedItems[0]).SubItems[5].Text;

                    // Status maps to the next step: empty means create; utworzona or zweryfikowana
                    // means sign; podpisana or autoryzowana means send; przetwarzana or złożona
                    // means fetch the receipt.
                    do_utworzenia = status.Equals("");
                    do_podpisu = status.Equals("utworzona") || status.Equals("zweryfikowana");
                    do_wyslania = status.Equals("podpisana") || status.Equals("autoryzowana");
                    do_pobrania_upo = status.Equals("przetwarzana") || status.Equals("złożona");
                    // Trace: status złożona with working mode "nie" turns sending on, and the next
                    // line then turns receipt fetching off. With mode "tak", sending stays off and
                    // fetching stays on.
                    do_wyslania = do_wyslania || (status.Equals("złożona") && trybroboczy.Equals("nie"));
                    do_pobrania_upo = do_pobrania_upo && !do_wyslania;
                }
            }

            // Otwórz and Usuń need at least one selected row.
            toolBar1.Buttons[1].Enabled = lvRozlicz.SelectedItems.Count > 0;
            toolBar1.Buttons[2].Enabled = lvRozlicz.SelectedItems.Count > 0;

            // The rename menu is attached only while a row is selected, so right-clicking an empty
            // list shows nothing.
            lvRozlicz.ContextMenu = (lvRozlicz.SelectedItems.Count > 0) ? contextMenu1 : null;
            if (Expl != null)
            {
                // Nowy and Filtruj need both a type chosen in the explorer and a client or firm.
                toolBar1.Buttons[0].Enabled = (Expl.id_rodzaju != -1 && (id_klienta != -1 || id_firmy != -1));
                toolBar1.Buttons[3].Enabled = (Expl.id_rodzaju != -1 && (id_klienta != -1 || id_firmy != -1));

                // White period text marks an e-declaration child row painted by GetDbList, so
                // saving to file stays off for those rows.
                Expl.menuPlik_zapisz.Enabled = (lvRozlicz.SelectedItems.Count > 0 && ((ListViewItem)lvRozlicz.SelectedItems[0]).SubItems[1].ForeColor != Color.White);
                Expl.menuPlik_drukuj.Enabled = (lvRozlicz.SelectedItems.Count > 0);
                // The four e-declaration menus stay off unless rozliczenie_wybrane holds, and then
                // follow the status flags computed above.
                Expl.menuEdeklaracja_utworz.Enabled = (rozliczenie_wybrane && lvRozlicz.SelectedItems.Count > 0) ? do_utworzenia : false;
                Expl.menuEdeklaracja_podpisz_autoryzuj.Enabled = (rozliczenie_wybrane && lvRozlicz.SelectedItems.Count > 0) ? do_podpisu : false;
                Expl.menuEdeklaracja_wyslij.Enabled = (rozliczenie_wybrane && lvRozlicz.SelectedItems.Count > 0) ? do_wyslania : false;
                Expl.menuEdeklaracja_pobierzupo.Enabled = (rozliczenie_wybrane && lvRozlicz.SelectedItems.Count > 0) ? do_pobrania_upo : false;
            }
        }

        /// <summary>
        /// Deletion order matters: dependent rows (data, e-declarations, links where this return is
        /// the combined one or a source) go first and the return itself goes last, all in one batch.
        /// </summary>
        protected void DeleteRozliczenie(String id_rozl)
        {
            // A missing connection returns silently, and SQL errors go to HandleException, so
            // callers carry on and just reload the list.
            SqlConnection cn = Wspolne.GetConnection();
            if (cn == null) return;
            String sql = "DELETE from tDaneRozliczenia where id_rozl=@id_rozl ;";
            sql += "DELETE from tEDEKLARACJE where id_rozliczenia=@id_rozl ;";
            sql += "DELETE from tPOWIAZANIA_ROZLICZEN where id_zbiorcze=@id_rozl or id_rozliczenie=@id_rozl ;";
            sql += "DELETE from tRozliczenia where id=@id_rozl ;";

            try
            {
                SqlCommand cmd = new SqlCommand(sql, cn);
                cmd.CommandType = CommandType.Text;
                // One parameter serves all four statements; the id arrives as the row's Tag in
                // string form.
                cmd.Parameters.AddWithValue("@id_rozl", id_rozl);
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                DBAccess.Wspolne.HandleException(e);
            }
        }

        public void GetDbList()
        {
            // The filter is built as extra AND clauses that are appended after the owner condition
            // of the query below.
            string filtr = "";
            if (sRodzaj.Length > 0)
            {
                // No wildcards are added, so this matches the script name as given unless the
                // filter holds its own % or _.
                filtr += " AND nazwa_skryptu LIKE @sRodzaj ";
            }
            else
            {
                // Without a name filter, the explorer's type id limits the rows.
                filtr += " AND id_rodzaj LIKE '" + Expl.id_rodzaju + "'";
                // Types 69, 41 and 57, and separately 70, 42 and 58, are listed together: choosing
                // any one of a group shows all three.
                if (Expl.id_rodzaju == 69 || Expl.id_rodzaju == 41 || Expl.id_rodzaju == 57)
                    filtr = " AND id_rodzaj IN(69, 41, 57) ";
                if (Expl.id_rodzaju == 70 || Expl.id_rodzaju == 42 || Expl.id_rodzaju == 58)
                    filtr = " AND id_rodzaj IN(70, 42, 58) ";
            }
            // The filter is cleared before the period and status clauses are added, so "wszystkie"
            // still combines with them. Example: "wszystkie" with period "2012" leaves only
            // OkresDo LIKE '%2012%'.
            if (sRodzaj.Equals("wszystkie"))
                filtr = "";
            if (sOkres_filtr.Length > 0)
                filtr += " AND OkresDo LIKE @sOkres ";
            if (sEdeklaracja.Length > 0)
            {
                // The starred keys keep only rows in working mode (cTrybRoboczy 't'). "podpisana"
                // also takes autoryzowana rows, and "bez e-deklaracji" takes rows that have no
                // status.
                switch (sEdeklaracja)
                {
                    case "utworzona":
                        filtr += " AND sStatusElfina = 'utworzona' ";
                        break;
                    case "podpisana":
                        filtr += " AND (sStatusElfina = 'autoryzowana' OR sStatusElfina = 'podpisana') ";
                        break;
                    case "przetwarzana*":
                        filtr += " AND (sStatusElfina = 'przetwarzana' AND cTrybRoboczy = 't') ";
                        break;
                    case "złożona*":
                        filtr += " AND (sStatusElfina = 'złożona' AND cTrybRoboczy = 't') ";
                        break;
                    case "bez e-deklaracji":
                        filtr += " AND sStatusElfina IS NULL ";
                        break;
                }
            }

            string sql = "";
            // Cleared before the owner check, so switching to no owner leaves an empty list rather
            // than stale rows.
            lvRozlicz.Items.Clear();
            if (id_klienta == -1 && id_firmy == -1)
                return;

            // Both queries select the same 32 columns in the same order, and the reader indexes
            // below depend on it. ORDER BY id keeps all rows of one return next to each other.
            if (id_klienta > 0)
                sql = "SELECT id,nazwa_skryptu,okres,nazwa,data_rozliczenia,data_modyfikacji,sStatusElfina,charakter,cast(OkresOd as datetime), cast(OkresDo as datetime),id_typ_okresu,c_podpis_cyfrowy,t_xslt,nazwa_skryptu,cTrybRoboczy,wizzard,id_klient,id_firma,sImie,sNazwisko,nip_osoby,firma,forma_prawna,nip_firmy,id_edeklaracji,nazwa_edeklaracji,dtModyfikacjiEdeklaracji,dtUtworzeniaEdeklaracji,sPesel,cIdentyfikatorPodatkowy, sCharakter, wersja_skryptu FROM vRozliczenia where id_klient=" + id_klienta.ToString() + filtr + " ORDER BY id";
            else
                sql = "SELECT id,nazwa_skryptu,okres,nazwa,data_rozliczenia,data_modyfikacji,sStatusElfina,charakter,cast(OkresOd as datetime), cast(OkresDo as datetime),id_typ_okresu,c_podpis_cyfrowy,t_xslt, nazwa_skryptu,cTrybRoboczy,wizzard,id_klient,id_firma,sImie,sNazwisko,nip_osoby,firma,forma_prawna,nip_firmy,id_edeklaracji,nazwa_edeklaracji,dtModyfikacjiEdeklaracji,dtUtworzeniaEdeklaracji,sPesel,cIdentyfikatorPodatkowy, sCharakter, wersja_skryptu FROM vRozliczenia where id_firma=" + id_firmy.ToString() + filtr + " ORDER BY id";

            SqlCommand cmd = null;
            SqlDataReader dr = null;
            SqlConnection cn = Wspolne.GetConnection();
            if (cn == null)
                return;

            try
            {
                ArrayList rodzice = new ArrayList();
                ArrayList dzieci = new ArrayList();
                cmd = new SqlCommand(sql, cn);
                // Both parameters are added whatever the filter; a query without the matching
                // placeholder ignores that value.
                cmd.Parameters.AddWithValue("@sRodzaj", sRodzaj);
                cmd.Parameters.AddWithValue("@sOkres", "%" + sOkres_filtr + "%");
                dr = cmd.ExecuteReader();
                // Holds the previous row's id, so only the first row of each id becomes a
                // top-level item.
                int poprzedni_id = -1;
                int id = -1;
                while (dr.Read())
                {
                    // A null working-mode column counts as "nie"; any value counts as "tak".
                    string tryb_roboczy = dr.IsDBNull(14) ? "nie" : "tak";
                    string status = dr.IsDBNull(6) ? "" : dr.GetString(6);
                    int id_okresu = dr.IsDBNull(2) ? -1 : dr.GetInt32(2);
                    int typ_okresu = dr.IsDBNull(10) ? -1 : dr.GetInt32(10);
                    DateTime okres_od = dr.IsDBNull(8) ? DateTime.MinValue : dr.GetDateTime(8);
                    DateTime okres_do = dr.IsDBNull(9) ? DateTime.MinValue : dr.GetDateTime(9);
                    // sCharakter wins when present. Otherwise charakter 'p' gives pierwotne, any
                    // other value gives korekta, and null gives an empty string. The next line
                    // shows pierwotne as złożenie.
                    string cel = dr.IsDBNull(30) ? (dr.IsDBNull(7) ? "" : (dr.GetString(7).Equals("p") ? "pierwotne" : "korekta")) : dr.GetString(30);
                    string cel_opis = cel.Replace("pierwotne", "złożenie");
                    id = dr.GetInt32(0);

                    // Each row yields two items with the same data: rodzic for the top level and
                    // dziecko as a possible child. Later changes to the parent's sub-items
                    // therefore leave the child's copies untouched.
                    TreeListViewItem rodzic = new TreeListViewItem();
                    rodzic.Tag = id;
                    rodzic.Text = dr.IsDBNull(1) ? "" : dr.GetString(1);
                    TreeListViewItem dziecko = new TreeListViewItem();
                    dziecko.Tag = id;
                    dziecko.Text = dr.IsDBNull(1) ? "" : dr.GetString(1);

                    // Sub-item n of a row is kolumny[n-1], since sub-item 0 is the item text;
                    // kolumny[4], the status, is SubItems[5] elsewhere. Only kolumny[0] to
                    // kolumny[4] fall under visible columns.
                    string[] kolumny = new string[25];
                    kolumny[0] = DBAccess.Wspolne.GetOkresString(id_okresu, typ_okresu, okres_od, okres_do);
                    kolumny[1] = dr.IsDBNull(3) ? "" : dr.GetString(3);
                    // Modification date, falling back to the return date when it is null.
                    kolumny[2] = dr.IsDBNull(5) ? dr.GetString(4) : dr.GetString(5);
                    kolumny[3] = cel_opis;
                    kolumny[4] = status;
                    kolumny[5] = dr.IsDBNull(11) ? "" : dr.GetString(11);
                    kolumny[6] = dr.IsDBNull(12) ? "" : dr.GetString(12);
                    kolumny[7] = id_okresu.ToString();
                    kolumny[8] = dr.IsDBNull(13) ? "" : dr.GetString(13);
                    kolumny[9] = tryb_roboczy;
                    kolumny[10] = dr.IsDBNull(15) ? "" : dr.GetString(15);
                    kolumny[11] = dr.IsDBNull(16) ? "-1" : dr.GetInt32(16).ToString();
                    kolumny[12] = dr.IsDBNull(17) ? "-1" : dr.GetInt32(17).ToString();
                    kolumny[13] = dr.IsDBNull(18) ? "" : dr.GetString(18);
                    kolumny[14] = dr.IsDBNull(19) ? "" : dr.GetString(19);
                    kolumny[15] = dr.IsDBNull(20) ? "" : dr.GetString(20);
                    kolumny[16] = dr.IsDBNull(21) ? "" : dr.GetString(21);
                    kolumny[17] = dr.IsDBNull(22) ? "" : dr.GetString(22);
                    kolumny[18] = dr.IsDBNull(23) ? "" : dr.GetString(23);
                    kolumny[19] = dr.IsDBNull(24) ? "-1" : dr.GetInt32(24).ToString();
                    kolumny[20] = dr.IsDBNull(25) ? "" : dr.GetString(25);
                    // E-declaration modification date, falling back to its creation date.
                    kolumny[21] = dr.IsDBNull(26) ? (dr.IsDBNull(27) ? "" : dr.GetString(27)) : dr.GetString(26);
                    kolumny[22] = dr.IsDBNull(28) ? "" : dr.GetString(28);
                    kolumny[23] = dr.IsDBNull(29) ? "" : dr.GetString(29);
                    kolumny[24] = dr.IsDBNull(31) ? "-1" : dr.GetInt32(31).ToString();

                    rodzic.SubItems.AddRange(kolumny);
                    dziecko.SubItems.AddRange((string[])kolumny.Clone());

                    // Outside working mode, a processing or submitted status is painted red.
                    // UseItemStyleForSubItems must be off, or the sub-item colour is ignored.
                    if (tryb_roboczy.Equals("nie"))
                    {
                        if (status.Equals("przetwarzana") || status.Equals("złożona"))
                        {
                            rodzic.UseItemStyleForSubItems = false;
                            rodzic.SubItems[5].ForeColor = Color.Red;
                            dziecko.UseItemStyleForSubItems = false;
                            dziecko.SubItems[5].ForeColor = Color.Red;
                        }
                    }

                    // Icon 0 means no e-declaration, icon 2 an annual return with one, and icon 1
                    // any other return with one. Only icon 2 parents are prepared for children
                    // below.
                    if (dr.IsDBNull(24))
                        rodzic.ImageIndex = 0;
                    else
                        rodzic.ImageIndex = dr.GetString(1).Equals("rozliczenie roczne") ? 2 : 1;

                    // A parent is added on each change of id, while every row, the first included,
                    // also yields a child.
                    if (!id.Equals(poprzedni_id))
                    {
                        rodzice.Add(rodzic);
                        poprzedni_id = id;
                    }
                    dzieci.Add(dziecko);
                }

                foreach (TreeListViewItem rodzic in rodzice)
                {
                    // An annual parent drops its own status, signature and e-declaration id; these
                    // stay on its children. The -1 also reaches Explorer.RozliczenieChanged when
                    // the parent is selected.
                    if (rodzic.ImageIndex.Equals(2))
                    {
                        rodzic.SubItems[5].Text = "";
                        rodzic.SubItems[6].Text = "";
                        rodzic.SubItems[20].Text = "-1";
                    }
                    lvRozlicz.Items.Add(rodzic);
                    bool korekta = false;
                    foreach (TreeListViewItem dziecko in dzieci)
                    {
                        // A child is nested only under an annual return and only if it has an
                        // e-declaration id; other children are dropped. Every child is compared
                        // with every parent.
                        if (dziecko.Tag.ToString() == rodzic.Tag.ToString() && dziecko.Text == "rozliczenie roczne" && dziecko.SubItems[20].Text != "-1")
                        {
                            dziecko.ImageIndex = 1;
                            // The child shows the e-declaration's name and date in place of the
                            // return's. Its period, name and purpose are painted white, so they
                            // vanish against the white list and SetMenus can tell the row apart.
                            dziecko.Text = dziecko.SubItems[21].Text;
                            dziecko.SubItems[3].Text = dziecko.SubItems[22].Text;
                            dziecko.SubItems[1].ForeColor = Color.White;
                            dziecko.SubItems[2].ForeColor = Color.White;
                            dziecko.SubItems[4].ForeColor = Color.White;
                            rodzic.Items.Add(dziecko);
                            if (dziecko.SubItems[4].Text == "korekta")
                                korekta = true;
                        }
                    }
                    // One correction among the children is enough to label the parent korekta.
                    if (korekta)
                        rodzic.SubItems[4].Text = "korekta";
                }
            }
            catch (SqlException err)
            {
                DBAccess.Wspolne.HandleException(err);
            }
            finally
            {
                // The reader is closed even after an error, so later commands on the same
                // connection aren't blocked by it.
                if (dr != null)
                    if (!dr.IsClosed)
                        dr.Close();
            }
        }

        private void NoweRozliczenie()
        {
            // The explorer's current version id; -1 means no form is available for the chosen
            // date, and nothing is started.
            if (Expl.id_wersji == -1)
            {
                MessageBox.Show("Za ten okres nie można przygotować rozliczenia", "Uwaga!");
                return;
            }

            if (id_klienta > -1)
            {
                char cIdentyfikatorPodatkowy = Wspolne.GetIdentyfikatorPodatkowy(id_klienta);
                // A blank identifier means neither PESEL nor NIP is set. The client form opens,
                // and after OK the method goes on without checking again.
                if (cIdentyfikatorPodatkowy.Equals(' '))
                {
                    MessageBox.Show("Aby przygotować rozliczenie uzupełnij najpierw dane podatnika, \nokreślając jego identyfikator podatkowy (PESEL albo NIP).",
                        "Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    KlientFrm kfrm = new KlientFrm();
                    kfrm.cmpDaneKlienta.idKlient = id_klienta;
                    if (kfrm.ShowDialog(this) == DialogResult.Cancel)
                        return;
                }
            }
            if (id_firmy > -1)
            {
                FirmaData fD = new FirmaData(id_firmy);
                // A null legal form means incomplete firm data. After the firm form is confirmed,
                // the data is read again for the check below.
                if (fD.sFormaPrawna == null)
                {
                    MessageBox.Show("Dane wybranej firmy są niepełne - proszę uzupełnić.", "Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    FirmaFrm fFrm = new FirmaFrm();
                    fFrm.cmpDaneFirmy.idFirma = id_firmy;
                    if (fFrm.ShowDialog(this) == DialogResult.Cancel)
                        return;
                    fD = new FirmaData(id_firmy);
                }
                // A sole proprietorship ("dg") needs a linked owner, so the firm form opens on the
                // tab at index 2 for adding one.
                if (fD.sFormaPrawna.Equals("dg") && fD.idAdres_w.Equals(-1))
                {
                    MessageBox.Show("Forma prawna wybranej firmy to jednosobowa działalność gospodarcza - nie wybrano osoby będącej właścicielem.\nWybierz lub dodaj osobę oraz określ powiązanie z firmą \"właściciel\"",
                        "Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    FirmaFrm fFrm = new FirmaFrm();
                    fFrm.cmpDaneFirmy.idFirma = id_firmy;
                    fFrm.cmpDaneFirmy.tabControl1.SelectedIndex = 2;
                    if (fFrm.ShowDialog(this) == DialogResult.Cancel)
                        return;
                }
            }

            // The period dialog is seeded with the explorer's date and type; its result goes into
            // dt_od, dt_do and kod_okresu.
            PodajOkres pOkres = new PodajOkres();
            pOkres.Text = " Nowa deklaracja: " + Expl.nazwa_rodzaju;
            pOkres.dt_in = Expl.dt;
            pOkres.rodzaj_in = Expl.id_rodzaju;
            pOkres.Process();

            DialogResult diag_res = pOkres.ShowDialog();
            if (diag_res == DialogResult.OK)
            {
                this.dt_od = pOkres.dt_out_od;
                this.dt_do = pOkres.dt_out_do;
                this.kod_okresu = pOkres.kod_okresu;
            }
            else
                return;

            // The annual return (rodzaj 1, as OknoMotoru treats it) takes its attachments next.
            if (Expl.id_rodzaju == 1)
            {
                PodajZalaczniki pZal = new PodajZalaczniki();
                pZal.rodzaj_in = Expl.id_rodzaju;
                pZal.Process();
                if (pZal.ShowDialog() != DialogResult.OK)
                    return;
                // Kept in fields, so the choice outlives this call and is passed on by later opens
                // too.
                zal = pZal.zalaczniki;
                ind_wspol = pZal.indywidualnie_wspolnie;
            }

            // The version is looked up again for the chosen period end, because that period can
            // differ from the explorer's date checked above.
            int id_wersji = DBAccess.Wspolne.GetWersja(Expl.id_rodzaju, dt_do);
            if (id_wersji == -1)
            {
                MessageBox.Show("Za ten okres nie można przygotować rozliczenia", "Uwaga!");
                return;
            }

            // Demo check on the owner. Full and demo-subject results go on. First-settlement asks,
            // and Yes also calls Zapisz right after InitMotor. Connection errors, SQL errors and
            // any other text stop with a message.
            string retval = Expl.DemoRestrictions(id_klienta, id_firmy);
            bool carry_on = false;
            switch (retval)
            {
                case "pelna_wersja":
                    break;
                case "podmiot_demo":
                    break;
                case "brak_polaczenia":
                    MessageBox.Show("Błąd połączenia z bazą danych", "Uwaga!",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                case "pierwsze_rozliczenie":
                    DialogResult dlg = MessageBox.Show(
                                "W wersji demonstracyjnej można wykonać rozliczenie za " + DBAccess.Wspolne.AppYear +
                                " r. tylko dla jednej osoby i firmy.\nMożliwość edycji i usuwania danych podatnika jest zablokowana.\n" +
                                "Czy chcesz teraz wykonać rozliczenie demonstracyjne dla wybranego podmiotu",
                                "Demo " + DBAccess.Wspolne.AppYear,
                                MessageBoxButtons.YesNoCancel,
                                MessageBoxIcon.Question);
                    switch (dlg)
                    {
                        case DialogResult.Yes:
                            {
                                carry_on = true;
                                break;
                            }
                        case DialogResult.No:
                            return;
                        case DialogResult.Cancel:
                            return;
                    }
                    break;
                case "sql_exeption":
                    MessageBox.Show("SqlExeption", "Uwaga!",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;

                default:
                    MessageBox.Show("W wersji demonstracyjnej można wykonać rozliczenie za " + DBAccess.Wspolne.AppYear +
                               " r. tylko dla jednej osoby i firmy (" + retval + ")",
                               "Uwaga!",
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Warning);
                    return;
            }

            // jesli sie rozliczenie udalo, to otwieramy okno z motorem
            CreateMotor();
            // IdRozliczenia -1 with RozliczenieNowe "1" starts a blank return. The window is shown
            // before InitMotor here, unlike in OtworzRozliczenie.
            this.OknoMotoru.readOnly = 0;
            this.OknoMotoru.DataKontekstowa = Expl.dt;
            this.OknoMotoru.DataOd = dt_od;
            this.OknoMotoru.DataDo = dt_do;
            this.OknoMotoru.KodOkresu = kod_okresu;
            this.OknoMotoru.IdRozliczenia = -1;
            this.OknoMotoru.IdKlienta = id_klienta;
            this.OknoMotoru.IdFirmy = id_firmy;
            this.OknoMotoru.IdRodzaju = Expl.id_rodzaju;
            this.OknoMotoru.IdWersji = id_wersji;
            this.OknoMotoru.IloscZalacznikow = zal;
            this.OknoMotoru.IndywidualneWspolne = ind_wspol;
            this.OknoMotoru.RozliczenieNowe = "1";
            this.OknoMotoru.Show();
            Expl.SetMenus();
            this.OknoMotoru.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.OknoMotoru.InitMotor(null);
            // InitMotor disposes the window when the script can't be opened.
            if (carry_on == true && this.OknoMotoru != null)
                this.OknoMotoru.Zapisz();
        }
        private void OtworzRozliczenie()
        {
            // Assumes a selected row, which the toolbar and double-click paths ensure. Combined
            // returns are refused before any window is made.
            if (DBAccess.Wspolne.CzyRozliczenieZbiorcze(Convert.ToInt32(this.lvRozlicz.SelectedItems[0].Tag)))
            {
                MessageBox.Show(this.sMsg);
                return;
            }

            string tryb = "";

            // wyswietl okno z motorem
            CreateMotor();

            this.OknoMotoru.IdRozliczenia = Convert.ToInt32(this.lvRozlicz.SelectedItems[0].Tag);
            // Client and firm ids come from the row (sub-items 12 and 13, -1 when null), not from
            // this control's owner.
            this.OknoMotoru.IdKlienta = Convert.ToInt32(this.lvRozlicz.SelectedItems[0].SubItems[12].Text);
            this.OknoMotoru.IdFirmy = Convert.ToInt32(this.lvRozlicz.SelectedItems[0].SubItems[13].Text);
            this.OknoMotoru.RozliczenieNowe = "0";
            // The new-return context, for a return started by Nowy in this window.
            this.OknoMotoru.DataKontekstowa = Expl.dt;
            this.OknoMotoru.IloscZalacznikow = zal;
            // Raised for the whole of InitMotor and lowered only after it returns.
            this.OknoMotoru.RozliczenieIsLoading = true;
            Expl.SetMenus();

            this.OknoMotoru.WindowState = System.Windows.Forms.FormWindowState.Normal;

            // The engine window decides the mode for this return: edit, read-only preview or new.
            tryb = this.OknoMotoru.Check_tryb_otwarcia();
            if (tryb.Equals("edycja"))
            {
                this.OknoMotoru.InitMotor(this.wizzard);
            }
            else
                if (tryb.Equals("podglad"))
                {
                    // Read-only is set before loading, so the script starts in preview.
                    this.OknoMotoru.SetRO();
                    this.OknoMotoru.InitMotor(this.wizzard);
                }
                else
                    if (tryb.Equals("nowe"))
                    {
                        this.OknoMotoru.InitMotor(this.wizzard);
                        // Loaded from the chosen return, then marked new with id -1, so saving
                        // stores a new return and leaves the source unchanged.
                        this.OknoMotoru.SetNew();
                        this.OknoMotoru.IdRozliczenia = -1;
                    }
                    else
                    {
                        // Any other answer loads the return as for edit.
                        this.OknoMotoru.InitMotor(this.wizzard);
                    }

            // InitMotor disposes the window when the script can't be opened.
            if (this.OknoMotoru == null)
                return;
            this.OknoMotoru.RozliczenieIsLoading = false;

            // Shown only after loading, so the user never sees a half-filled window.
            this.OknoMotoru.Show();
        }
        public void DrukujRozliczenie()
        {
            // Only the first selected row is checked for being combined; other selected rows are
            // printed regardless.
            if (DBAccess.Wspolne.CzyRozliczenieZbiorcze(Convert.ToInt32(this.lvRozlicz.SelectedItems[0].Tag)))
            {
                MessageBox.Show(this.sMsg);
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            // One engine window is reused for all selected rows, and each row is loaded read-only
            // in turn.
            CreateMotor();

            // przejsc po wszystkich wybranych rozliczeniach
            for (int i = 0; i < this.lvRozlicz.SelectedItems.Count; i++)
            {
                this.OknoMotoru.IdRozliczenia = Convert.ToInt32(this.lvRozlicz.SelectedItems[i].Tag);
                this.OknoMotoru.IdKlienta = Convert.ToInt32(this.lvRozlicz.SelectedItems[i].SubItems[12].Text);
                this.OknoMotoru.IdFirmy = Convert.ToInt32(this.lvRozlicz.SelectedItems[i].SubItems[13].Text);
                this.OknoMotoru.SetRO();

                // Each row's own wizard replaces the field, so after printing it holds the last
                // printed row's wizard.
                this.wizzard = this.lvRozlicz.SelectedItems[i].SubItems[11].Text;
                this.OknoMotoru.InitMotor(this.wizzard);

                // From the second row on, MotorAutoPrint runs before the print. A 0 from
                // MotorPrintEx stops the loop and leaves the remaining rows unprinted.
                if (i > 0)
                    this.OknoMotoru.MotorAutoPrint();
                if (this.OknoMotoru.MotorPrintEx(2, "", "") == 0)
                    break;
            }

            // Disposing fires OknoMotoru_Disposed, which enables the control again and clears the
            // shared slot.
            if (this.OknoMotoru != null)
            {
                this.OknoMotoru.Dispose();
                this.OknoMotoru = null;
            }

            this.Cursor = Cursors.Default;
        }
        public void ExportujRozliczenie()
        {
            if (DBAccess.Wspolne.CzyRozliczenieZbiorcze(Convert.ToInt32(this.lvRozlicz.SelectedItems[0].Tag)))
            {
                MessageBox.Show(this.sMsg);
                return;
            }

            string haslo = null;
            this.Cursor = Cursors.WaitCursor;

            // wyswietl okno z motorem
            CreateMotor();
            // Only the first selected row is exported, loaded with the wizard remembered from the
            // selection.
            this.OknoMotoru.RozliczenieIsLoading = true;
            //wyladuj wybrane rozliczenie
            this.OknoMotoru.IdRozliczenia = Convert.ToInt32(this.lvRozlicz.SelectedItems[0].Tag);
            this.OknoMotoru.IdKlienta = Convert.ToInt32(this.lvRozlicz.SelectedItems[0].SubItems[12].Text);
            this.OknoMotoru.IdFirmy = Convert.ToInt32(this.lvRozlicz.SelectedItems[0].SubItems[13].Text);
            this.OknoMotoru.InitMotor(this.wizzard);
            this.OknoMotoru.RozliczenieIsLoading = false;
            //pobierz dane do XML
            string xml_userdata = this.OknoMotoru.MotorGetUserData();
            // User data and export variables are taken as XML strings while the window is still
            // loaded; the file below is built from these copies.
            string xml_export = this.OknoMotoru.MotorGetExport();

            //okresl rodzaj i rok pliku
            string root = "jpi";
            // The year is the four digits the period text starts with ("2013", a date) or ends with
            // ("II kwartał 2013", "Marzec 2013"), capped at AppYear. An empty period uses AppYear.
            string rok = this.lvRozlicz.SelectedItems[0].SubItems[1].Text.Trim();
            if (rok.Equals(""))
            {
                rok = Wspolne.AppYear.ToString();
            }
            else
            {
                // Example: "Marzec 2013" gives 2013; with AppYear 2012 it becomes 2012, so the
                // extension below is jpi12.
                rok = Char.IsDigit(rok[0]) ? rok.Substring(0, 4) : rok.Substring(rok.Length - 4);
                if (Convert.ToInt32(rok) > Wspolne.AppYear) rok = Wspolne.AppYear.ToString();
            }
            // Years from 2006 on add their last two digits to the extension, so 2013 gives jpi13.
            // Earlier years skip the save dialog by setting rok to null.
            if (Convert.ToInt32(rok) > 2005)
                root = root + rok.Substring(2);
            else
            {
                MessageBox.Show("Zapis do pliku rozliczeń wykonanych wcześniej niż w roku 2006 nie jest obsługiwany");
                rok = null;
            }

            // The file name offered is the return's name taken from the engine window.
            SaveFileDialog.FileName = this.OknoMotoru.sNazwaRozliczenia;
            SaveFileDialog.DefaultExt = root;
            SaveFileDialog.Filter = "Pliki rozliczeń|*." + root;

            // wh stays null when the password dialog is cancelled, which ends like a cancelled save.
            WprowadzHaslo wh = null;
            if (rok != null && DialogResult.OK == SaveFileDialog.ShowDialog())
            {
                // zapytac o haslo
                wh = new WprowadzHaslo();
                if (wh.ShowDialog() == DialogResult.OK)
                {
                    haslo = wh.haslo;
                }
                else
                    wh = null;
            }
            if (wh != null)
            {

                // FileData is disposed when the using block ends, after the save.
                using (FileData answerfile = new FileData())
                {
                    answerfile.PrepareToSaveRozl();
                    XmlDocument tmp = new XmlDocument();
                    tmp.LoadXml(xml_userdata);

                    answerfile.rozl = tmp.DocumentElement;
                    tmp = new XmlDocument();
                    tmp.LoadXml(xml_export);
                    answerfile.Export = tmp.DocumentElement;
                    // The return's stored e-declarations go into the file with it, read through
                    // EdeklaracjeNode.
                    answerfile.Edeklaracje = this.EdeklaracjeNode(Convert.ToInt32(this.lvRozlicz.SelectedItems[0].Tag));
                    XmlNode node = answerfile.Export;


                    answerfile.ProductSubname = rok;
                    string filetype = this.lvRozlicz.SelectedItems[0].Text.Trim();
                    // The short type name is mapped back to "rozliczenie roczne" by CheckScript on
                    // import.
                    if (filetype.Equals("rozliczenie roczne"))
                        filetype = "rozliczenie";
                    answerfile.FileType = filetype;
                    answerfile.EncryptedPrefix = "Jupiter" + rok;
                    answerfile.FullProductName = System.Windows.Forms.Application.ProductName;
                    answerfile.ProductVersion = System.Windows.Forms.Application.ProductVersion;
                    answerfile.InterfaceVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    // Commas in the engine version become dots, so "1, 2, 3" gives "1.2.3".
                    answerfile.MotorVersion = this.OknoMotoru.GetMotorVersion().Replace(", ", ".");
                    // The version id is written so that CheckScript can take it directly on
                    // import.
                    answerfile.ScriptVersion = this.OknoMotoru.IdWersji.ToString();
                    answerfile.ScriptName = this.lvRozlicz.SelectedItems[0].SubItems[9].Text.Trim();
                    answerfile.ScriptWizzard = this.wizzard;

                    // Taxpayer and payer details are copied from named var elements of the export
                    // XML into the file's header fields.
                    answerfile.Podatnik_IDP = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPodatnik_IDP']"));
                    answerfile.PodatnikRodzaj = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPodatnik_Rodzaj']"));
                    answerfile.PodatnikImie = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPodatnik_Imie']"));
                    answerfile.PodatnikNazwisko = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPodatnik_Nazwisko']"));
                    answerfile.PodatnikNazwa = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPodatnik_Nazwa']"));
                    answerfile.PodatnikNIP = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPodatnik_NIP']"));
                    answerfile.PodatnikPESEL = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPodatnik_PESEL']"));

                    answerfile.Platnik_IDP = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPlatnik_IDP']"));
                    answerfile.PlatnikRodzaj = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPlatnik_Rodzaj']"));
                    answerfile.PlatnikNazwa = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPlatnik_Nazwa']"));
                    answerfile.PlatnikImie = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPlatnik_Imie']"));
                    answerfile.PlatnikNazwisko = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPlatnik_Nazwisko']"));
                    answerfile.PlatnikNIP = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPlatnik_NIP']"));
                    answerfile.PlatnikPESEL = DBAccess.Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPlatnik_PESEL']"));

                    // Dates are written in the current culture's short format; ImportujRozliczenie
                    // parses OkresOd and OkresDo back with DateTime.Parse.
                    answerfile.OkresOd = this.OknoMotoru.DataOd.ToShortDateString();
                    answerfile.OkresDo = this.OknoMotoru.DataDo.ToShortDateString();

                    // Saved with the password entered in WprowadzHaslo.
                    answerfile.Save(SaveFileDialog.FileName, haslo);
                    // For a file name containing "elfin.support", a plain XML copy is also written
                    // next to it.
                    if (SaveFileDialog.FileName.IndexOf("elfin.support") > -1)
                    {
                        XmlDocument tdoc = new XmlDocument();
                        tdoc.LoadXml(answerfile.AllData.OuterXml);
                        tdoc.Save(Path.ChangeExtension(SaveFileDialog.FileName, "xml"));
                    }
                }
            }

            // Disposed whether or not a file was written, which also enables the control again.
            if (this.OknoMotoru != null)
            {
                this.OknoMotoru.Dispose();
                this.OknoMotoru = null;
            }

            this.Cursor = Cursors.Default;
        }
        public void ImportujRozliczenie()
        {
            // These locals hide the fields of the same name, so import never changes this
            // control's owner; the ids found from the file are used instead.
            int id_klienta = -1;
            int id_firmy = -1;
            // The person running an "OF" payer's business; the taxpayer stays in id_klienta.
            int id_platnika = -1;
            this.Cursor = Cursors.WaitCursor;

            string fullname, root, filetype, nazwa_pliku;
            string[] pola_naglowka;
            if (DialogResult.OK == OpenFileDialog.ShowDialog())
            {
                //nazwa pliku z pelna sciezka
                fullname = OpenFileDialog.FileName;
                string filename = System.IO.Path.GetFileName(fullname);
                // The name up to the first dot (the whole name without one) becomes the return's
                // name.
                nazwa_pliku = filename.Split('.')[0];
            }
            else
            {
                this.Cursor = Cursors.Default;
                return;
            }
            try
            {
                using (FileStream fs = new FileStream(fullname, FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default))
                    {
                        // Only the first line is read here, to get the file's root and type before
                        // FileData loads the file.
                        string naglowek = sr.ReadLine();
                        if (naglowek == null)
                        {
                            MessageBox.Show("Plik pusty.");
                            this.Cursor = Cursors.Default;
                            return;
                        }

                        // NUL characters become '|', so both act as separators. Example: "A\0B|C"
                        // gives fields A, B and C, so root is B and filetype is C.
                        char[] znaki = naglowek.ToCharArray();
                        for (int i = 0; i < znaki.Length; i++)
                            if (znaki[i].Equals('\0'))
                                znaki[i] = '|';

                        naglowek = new String(znaki);
                        pola_naglowka = naglowek.Split('|');

                        // A header with fewer than three fields throws here and ends in the
                        // read-error message below.
                        root = pola_naglowka[1];
                        filetype = pola_naglowka[2];
                    }
                }
            }
            catch
            {
                MessageBox.Show("Nie udało się odczytać pliku.\nProszę sprawdzić czy wybrany został właściwy plik rozliczenia", "Uwaga!");
                this.Cursor = Cursors.Default;
                return;
            }

            try
            {
                FileData extract_file = new FileData();

                // LoadPlain must succeed before the password check. LoadEncrypted then runs with a
                // null password when the file has none.
                if (!extract_file.LoadPlain(fullname, root, filetype))
                {
                    MessageBox.Show("Nie udało się odczytać pliku.\nProszę sprawdzić czy wybrany został właściwy plik rozliczenia", "Uwaga!");
                    this.Cursor = Cursors.Default;
                    return;
                }

                string passwd = null;
                if (extract_file.IsPasswordProtected)
                {
                    PodajHaslo ph = new PodajHaslo();
                    if (ph.ShowDialog() == DialogResult.OK)
                    {
                        passwd = ph.haslo;
                    }
                    else
                    {
                        this.Cursor = Cursors.Default;
                        return;
                    }
                }

                if (!extract_file.LoadEncrypted(passwd, root))
                {
                    MessageBox.Show("Nie udało się odczytać pliku zabezpieczonego hasłem."
                        , "Uwaga");
                    this.Cursor = Cursors.Default;
                    return;
                }

                // Header values used below; rok is the year the export wrote as ProductSubname.
                string 
                    rok = extract_file.ProductSubname,
                    typ = extract_file.FileType,
                    scriptversion = extract_file.ScriptVersion,
                    PlatnikRodzaj = extract_file.PlatnikRodzaj,
                    PlatnikNazwa = extract_file.PlatnikNazwa,
                    PlatnikNIP = extract_file.PlatnikNIP,
                    PodatnikNIP = extract_file.PodatnikNIP,
                    PodatnikPESEL = extract_file.PodatnikPESEL,
                    wizzard = extract_file.ScriptWizzard;

                //Podatnik
                if (!Wspolne.IsNullOrEmpty(PodatnikNIP) || !Wspolne.IsNullOrEmpty(PodatnikPESEL))
                {
                    // Lookup by NIP first and PESEL second; -1 means no such person in the
                    // database.
                    id_klienta = this.CheckOsoba(PodatnikNIP, PodatnikPESEL);
                    if (id_klienta.Equals(-1))
                    {
                        XmlNode node = extract_file.Export;
                        string msg = "Próbujesz zaimportować rozliczenie przygotowane dla osoby, której nie ma w bazie danych.\n";
                        msg += "Dane zostaną pobrane z rozliczenia - w razie potrzeby wprowadź pozostałe dane.";

                        DialogResult confirm = MessageBox.Show(msg, "Import rozliczenia", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        if (confirm == DialogResult.Cancel)
                        {
                            this.Cursor = Cursors.Default;
                            return;
                        }

                        KlientFrm kl_frm = new KlientFrm();
                        // Each form field prefers the export's ex-named var and falls back to the
                        // older name, as GetFromTwoNodes decides.
                        kl_frm.cmpDaneKlienta.elImie.Value = GetFromTwoNodes(node, "podatnik_imie_pierwsze", "exPodatnik_Imie");
                        kl_frm.cmpDaneKlienta.elNazwisko.Value = GetFromTwoNodes(node, "podatnik_nazwisko", "exPodatnik_Nazwisko");
                        try
                        {
                            // The birth date is split on '-' as day, month and year, so
                            // "05-11-1970" sets 5, 11 and 1970. A missing or malformed value is
                            // ignored and leaves the form's default.
                            string[] data_ur = GetFromTwoNodes(node, "", "exPodatnik_Data_Ur").Split('-');
                            kl_frm.cmpDaneKlienta.dcDUrodz.Day = int.Parse(data_ur[0]);
                            kl_frm.cmpDaneKlienta.dcDUrodz.Month = int.Parse(data_ur[1]);
                            kl_frm.cmpDaneKlienta.dcDUrodz.Year = int.Parse(data_ur[2]);
                        }
                        catch
                        { }
                        
                        kl_frm.cmpDaneKlienta.peselc.Value = GetFromTwoNodes(node, "podatnik_pesel", "exPodatnik_PESEL");
                        try
                        {
                            kl_frm.cmpDaneKlienta.nipc.SetNIP(GetFromTwoNodes(node, "podatnik_NIP", "exPodatnik_NIP"));
                        }
                        catch { }
                        // Sex is derived from the PESEL just filled in.
                        kl_frm.cmpDaneKlienta.scPlec.sex = Wspolne.GetPlecFromPesel(kl_frm.cmpDaneKlienta.peselc.Value);
                        kl_frm.cmpDaneKlienta.rdNip.Checked = GetFromTwoNodes(node, "", "exPodatnik_IDP").Equals("N");
                        kl_frm.cmpDaneKlienta.rdPesel.Checked = GetFromTwoNodes(node, "", "exPodatnik_IDP").Equals("P");
                        kl_frm.cmpDaneKlienta.cmbUS.Value = Wspolne.FindKey(kl_frm.cmpDaneKlienta.ht_us, GetFromTwoNodes(node, "", "exUS_Kod"));
                        kl_frm.cmpDaneKlienta.elUlica.Value = GetFromTwoNodes(node, "podatnik_adres_ulica", "exPodatnik_Adres_ulica");
                        kl_frm.cmpDaneKlienta.tElokal.Text1 = GetFromTwoNodes(node, "podatnik_adres_nr_domu", "exPodatnik_Adres_nr_domu");
                        kl_frm.cmpDaneKlienta.tElokal.Text2 = GetFromTwoNodes(node, "podatnik_adres_nr_lokalu", "exPodatnik_Adres_nr_lokalu");
                        kl_frm.cmpDaneKlienta.elMiejscowosc.Value = GetFromTwoNodes(node, "podatnik_adres_miejscowosc", "exPodatnik_Adres_miejscowosc");
                        kl_frm.cmpDaneKlienta.tEPoczta.Text1 = GetFromTwoNodes(node, "podatnik_adres_kod_pocztowy", "exPodatnik_Adres_kod_pocztowy");
                        kl_frm.cmpDaneKlienta.tEPoczta.Text2 = GetFromTwoNodes(node, "podatnik_adres_poczta", "exPodatnik_Adres_poczta");
                        kl_frm.cmpDaneKlienta.elGmina.Value = GetFromTwoNodes(node, "podatnik_adres_gmina", "exPodatnik_Adres_gmina");
                        kl_frm.cmpDaneKlienta.elPowiat.Value = GetFromTwoNodes(node, "podatnik_adres_powiat", "exPodatnik_Adres_powiat");
                        string tmp_kraj = GetFromTwoNodes(node, "podatnik_adres_kraj", "exPodatnik_Adres_kraj").ToUpper();
                        // The country is upper-cased and kept only if it is a key the form knows;
                        // the voivodeship is handled the same way after lower-casing.
                        kl_frm.cmpDaneKlienta.cmbKraj.Value = (kl_frm.cmpDaneKlienta.ht_kraj.ContainsKey(tmp_kraj)) ? tmp_kraj : "";
                        string tmp_woj = GetFromTwoNodes(node, "podatnik_adres_wojewodztwo", "exPodatnik_Adres_wojewodztwo").ToLower();
                        kl_frm.cmpDaneKlienta.cmbWojewodztwo.Value = (kl_frm.cmpDaneKlienta.ht_woj.ContainsKey(tmp_woj)) ? tmp_woj : "";



                        if (kl_frm.ShowDialog(this) == DialogResult.OK)
                        {
                            // After OK, the new person is found again by the file's NIP or PESEL
                            // rather than read from the form.
                            id_klienta = this.CheckOsoba(PodatnikNIP, PodatnikPESEL);
                            Expl.OdswierzKlientow(id_klienta);
                        }
                        else
                        {
                            this.Cursor = Cursors.Default;
                            return;
                        }
                    }
                }
                //Platnik, osoba prowadzaca dzialalnosc gospodarcza
                // Dodajemy jeszcze osobę prowadzącą działalność gospodarczą.

                if (!Wspolne.IsNullOrEmpty(PlatnikRodzaj) && PlatnikRodzaj.Equals("OF"))
                {
                    // The owner of a sole-proprietor payer (OF) is looked up by NIP only.
                    id_platnika = this.CheckOsoba(PlatnikNIP, null);
                    if (id_platnika.Equals(-1))
                    {
                        XmlNode node = extract_file.Export;
                        string msg = "Próbujesz zaimportować dane osoby prowadzącej jednoosobową działalność gospodarczą, której nie ma w bazie danych.\n";
                        msg += "Dane zostaną pobrane z rozliczenia - w razie potrzeby wprowadź pozostałe dane.";

                        DialogResult confirm = MessageBox.Show(msg, "Import rozliczenia", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        if (confirm == DialogResult.Cancel)
                        {
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        KlientFrm kl_frm = new KlientFrm();
                        kl_frm.cmpDaneKlienta.elImie.Value = GetFromTwoNodes(node, "", "exPlatnik_Imie");
                        kl_frm.cmpDaneKlienta.elNazwisko.Value = GetFromTwoNodes(node, "", "exPlatnik_Nazwisko");
                        try
                        {
                            string[] data_ur = GetFromTwoNodes(node, "", "exPlatnik_Data_Ur").Split('-');
                            kl_frm.cmpDaneKlienta.dcDUrodz.Day = int.Parse(data_ur[0]);
                            kl_frm.cmpDaneKlienta.dcDUrodz.Month = int.Parse(data_ur[1]);
                            kl_frm.cmpDaneKlienta.dcDUrodz.Year = int.Parse(data_ur[2]);
                        }
                        catch { }
                        try
                        {
                            kl_frm.cmpDaneKlienta.nipc.SetNIP(GetFromTwoNodes(node, "platnik_NIP", "exPlatnik_NIP"));
                        }
                        catch { }
                        kl_frm.cmpDaneKlienta.rdNip.Checked = GetFromTwoNodes(node, "", "exPlatnik_IDP").Equals("N");
                        kl_frm.cmpDaneKlienta.rdPesel.Checked = GetFromTwoNodes(node, "", "exPlatnik_IDP").Equals("P");
                        kl_frm.cmpDaneKlienta.cmbUS.Value = Wspolne.FindKey(kl_frm.cmpDaneKlienta.ht_us, GetFromTwoNodes(node, "", "exUS_Kod"));
                        kl_frm.cmpDaneKlienta.elUlica.Value = GetFromTwoNodes(node, "platnik_adres_ulica", "exPlatnik_Adres_ulica");
                        kl_frm.cmpDaneKlienta.tElokal.Text1 = GetFromTwoNodes(node, "platnik_adres_nr_domu", "exPlatnik_Adres_nr_domu");
                        kl_frm.cmpDaneKlienta.tElokal.Text2 = GetFromTwoNodes(node, "platnik_adres_nr_lokalu", "exPlatnik_Adres_nr_lokalu");
                        kl_frm.cmpDaneKlienta.elMiejscowosc.Value = GetFromTwoNodes(node, "platnik_adres_miejscowosc", "exPlatnik_Adres_miejscowosc");
                        kl_frm.cmpDaneKlienta.tEPoczta.Text1 = GetFromTwoNodes(node, "platnik_adres_kod_pocztowy", "exPlatnik_Adres_kod_pocztowy");
                        kl_frm.cmpDaneKlienta.tEPoczta.Text2 = GetFromTwoNodes(node, "platnik_adres_poczta", "exPlatnik_Adres_poczta");
                        kl_frm.cmpDaneKlienta.elGmina.Value = GetFromTwoNodes(node, "platnik_adres_gmina", "exPlatnik_Adres_gmina");
                        kl_frm.cmpDaneKlienta.elPowiat.Value = GetFromTwoNodes(node, "platnik_adres_powiat", "exPlatnik_Adres_powiat");
                        string tmp_kraj = GetFromTwoNodes(node, "platnik_adres_kraj", "exPlatnik_Adres_kraj").ToUpper();
                        kl_frm.cmpDaneKlienta.cmbKraj.Value = (kl_frm.cmpDaneKlienta.ht_kraj.ContainsKey(tmp_kraj)) ? tmp_kraj : "";
                        string tmp_woj = GetFromTwoNodes(node, "platnik_adres_wojewodztwo", "exPlatnik_Adres_wojewodztwo").ToLower();
                        kl_frm.cmpDaneKlienta.cmbWojewodztwo.Value = (kl_frm.cmpDaneKlienta.ht_woj.ContainsKey(tmp_woj)) ? tmp_woj : "";



                        if (kl_frm.ShowDialog(this) == DialogResult.OK)
                        {
                            id_platnika = this.CheckOsoba(PlatnikNIP, null);
                            Expl.OdswierzKlientow(id_platnika);
                        }
                        else
                        {
                            this.Cursor = Cursors.Default;
                            return;
                        }
                    }
                }

                //Platnik - firma, w przypadku rozliczen firm
                if (!Wspolne.IsNullOrEmpty(PlatnikNIP))
                {
                    // Any payer NIP leads to a firm lookup, even after an OF person was handled
                    // above, so both may be created. The firm is matched by NIP alone.
                    id_firmy = this.CheckFirma(PlatnikNIP, PlatnikNazwa);
                    if (id_firmy.Equals(-1))
                    {
                        XmlNode node = extract_file.Export;
                        string msg = "Próbujesz zaimportować rozliczenie związane z firmą, której nie ma w bazie danych.\n";
                        msg += "Dane zostaną pobrane z rozliczenia - w razie potrzeby wprowadź pozostałe dane.";

                        DialogResult confirm = MessageBox.Show(msg, "Import rozliczenia", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        if (confirm == DialogResult.Cancel)
                        {
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        
                        FirmaFrm f_frm = new FirmaFrm();
                        f_frm.cmpDaneFirmy.elNazwa.Value = GetFromTwoNodes(node, "platnik_nazwa", "exPlatnik_Nazwa");
                        // The payer name fills both the full and the short name.
                        f_frm.cmpDaneFirmy.elNazwaSkr.Value = GetFromTwoNodes(node, "platnik_nazwa", "exPlatnik_Nazwa");
                        try
                        {
                            f_frm.cmpDaneFirmy.nipc.SetNIP(GetFromTwoNodes(node, "platnik_NIP", "exPlatnik_NIP"));
                        }
                        catch { }
                        f_frm.cmpDaneFirmy.elREGON.Value = GetFromTwoNodes(node, "", "exPlatnik_Regon");
                        f_frm.cmpDaneFirmy.elImieReprezentant.Value = GetFromTwoNodes(node, "", "exSporzadzajacy_Imie");
                        f_frm.cmpDaneFirmy.elNazwiskoReprezentant.Value = GetFromTwoNodes(node, "", "exSporzadzajacy_Nazwisko");
                        f_frm.cmpDaneFirmy.cmbUS.Value = Wspolne.FindKey(f_frm.cmpDaneFirmy.ht_us, GetFromTwoNodes(node, "", "exUS_Kod"));
                        string platnik_rodzaj = Wspolne.GetNodeValue(node.SelectSingleNode("var[@name='exPlatnik_Rodzaj']"));
                        // An OF payer sets the legal form to sole proprietorship.
                        if (platnik_rodzaj.Equals("OF"))
                            f_frm.cmpDaneFirmy.cmbFormaPrawna.Value = "jednoosobowa działalność gospodarcza";
                        f_frm.cmpDaneFirmy.elUlica.Value = GetFromTwoNodes(node, "platnik_adres_ulica", "exPlatnik_Adres_ulica");
                        f_frm.cmpDaneFirmy.tElokal.Text1 = GetFromTwoNodes(node, "platnik_adres_nr_domu", "exPlatnik_Adres_nr_domu");
                        f_frm.cmpDaneFirmy.tElokal.Text2 = GetFromTwoNodes(node, "platnik_adres_nr_lokalu", "exPlatnik_Adres_nr_lokalu");
                        f_frm.cmpDaneFirmy.elMiejscowosc.Value = GetFromTwoNodes(node, "platnik_adres_miejscowosc", "exPlatnik_Adres_miejscowosc");
                        f_frm.cmpDaneFirmy.tEPoczta.Text1 = GetFromTwoNodes(node, "platnik_adres_kod_pocztowy", "exPlatnik_Adres_kod_pocztowy");
                        f_frm.cmpDaneFirmy.tEPoczta.Text2 = GetFromTwoNodes(node, "platnik_adres_poczta", "exPlatnik_Adres_poczta");
                        f_frm.cmpDaneFirmy.elGmina.Value = GetFromTwoNodes(node, "platnik_adres_gmina", "exPlatnik_Adres_gmina");
                        f_frm.cmpDaneFirmy.elPowiat.Value = GetFromTwoNodes(node, "platnik_adres_powiat", "exPlatnik_Adres_powiat");
                        string tmp_kraj = GetFromTwoNodes(node, "platnik_adres_kraj", "exPlatnik_Adres_kraj").ToUpper();
                        f_frm.cmpDaneFirmy.cmbKraj.Value = (f_frm.cmpDaneFirmy.ht_kraj.ContainsKey(tmp_kraj)) ? tmp_kraj : "";
                        string tmp_woj = GetFromTwoNodes(node, "platnik_adres_wojewodztwo", "exPlatnik_Adres_wojewodztwo").ToLower();
                        f_frm.cmpDaneFirmy.cmbWojewodztwo.Value = (f_frm.cmpDaneFirmy.ht_woj.ContainsKey(tmp_woj)) ? tmp_woj : "";

                        if (f_frm.ShowDialog(this) == DialogResult.OK)
                        {
                            id_firmy = this.CheckFirma(PlatnikNIP, PlatnikNazwa);
                            Expl.OdswierzFirmy(id_firmy);
                        }
                        else
                        {
                            this.Cursor = Cursors.Default;
                            return;
                        }
                    }
                }

                // Neither a client nor a firm was found or created, so there is nothing to attach
                // the return to and the import stops.
                if (id_klienta.Equals(-1) && id_firmy.Equals(-1))
                {
                    MessageBox.Show("W otwieranym pliku nie znaleziono niezbędnych informacji.", "Uwaga");
                    this.Cursor = Cursors.Default;
                    return;
                }

                // The version id written in the file, or else the newest one for the file's year
                // and type.
                int id_wersji = this.CheckScript(scriptversion.Trim(), rok.Trim(), typ.Trim());

                //otworz okno z motorem i zaladuj rozliczenie
                if ((id_klienta > 0 || id_firmy > 0) && id_wersji > 3)
                {
                    // Reached only with an owner id above 0 and a version id above 3; otherwise
                    // the message below ends the import.
                    this.CreateMotor();

                    this.OknoMotoru.sNazwaRozliczenia = nazwa_pliku;

                    // Both ids are handed to the engine as found, and either may be -1.
                    this.OknoMotoru.IdKlienta = id_klienta;
                    this.OknoMotoru.IdFirmy = id_firmy;
                    this.OknoMotoru.IdWersji = id_wersji;

                    // Missing period dates default to the file's year, so "2013" gives 1 January
                    // to 31 December 2013.
                    DateTime poczatek_roku = new DateTime(int.Parse(extract_file.ProductSubname), 1, 1);
                    DateTime koniec_roku = new DateTime(int.Parse(extract_file.ProductSubname), 12, 31);
                    this.OknoMotoru.DataOd = extract_file.OkresOd == null ? poczatek_roku : DateTime.Parse(extract_file.OkresOd);
                    this.OknoMotoru.DataDo = extract_file.OkresDo == null ? koniec_roku : DateTime.Parse(extract_file.OkresDo);

                    this.OknoMotoru.RozliczenieNowe = "0";
                    this.OknoMotoru.RozliczenieIsLoading = true;
                    this.OknoMotoru.edeklaracje = extract_file.Edeklaracje;
                    // Loaded with the file's wizard and e-declarations, as an existing return
                    // rather than a new one.
                    this.OknoMotoru.InitMotor(wizzard);

                    // A 0 from OpenUserData means the data didn't load, and nothing is saved;
                    // otherwise Zapisz is called on the loaded return.
                    if (this.OknoMotoru.OpenUserData(extract_file.rozl.OuterXml) == 0)
                    {
                        MessageBox.Show("Błąd podczas otwierania rozliczenia", "Uwaga");
                    }
                    else
                        this.OknoMotoru.Zapisz();
                }
                else
                {
                    MessageBox.Show("W otwieranym pliku nie znaleziono wystarczających informacji do otwarcia rozliczenia.", "Uwaga");
                    this.Cursor = Cursors.Default;
                    return;
                }
                // Both trees are refreshed, so the imported return shows under its owners.
                if (id_klienta > 0)
                {
                    Expl.OdswierzKlientow(id_klienta);
                }
                if (id_firmy > 0)
                {
                    Expl.OdswierzFirmy(id_firmy);
                }
            }
            catch (Exception e)
            {
                // Any failure after the header is shown in full; the engine window is disposed below.
                MessageBox.Show(e.ToString());
            }
                
            if (this.OknoMotoru != null)
            {
                this.OknoMotoru.Dispose();
                this.OknoMotoru = null;
            }

            this.Cursor = Cursors.Default;

        }

        /////////////////////////////////////
        /////////////////////////////////////
        #region edeklaracje

        public void EdeklaracjeWizzard()
        {
            
            // Type, period, status and mode come from the first selected row and apply to every
            // selected return.
            string rSelTag = this.lvRozlicz.SelectedItems[0].Tag.ToString();
            string nazwa_typu = this.lvRozlicz.SelectedItems[0].Text;
            string rok = this.lvRozlicz.SelectedItems[0].SubItems[1].Text;
            string status = this.lvRozlicz.SelectedItems[0].SubItems[5].Text;
            string trybroboczy = this.lvRozlicz.SelectedItems[0].SubItems[10].Text;
            List<string> idRozliczenList = new List<string>();

            string q;
            #region Ostrzeżenia
            // Period text "2010" on an annual return stops the wizard before anything is created.
            if (rok == "2010" && nazwa_typu.Equals("rozliczenie roczne"))
            {
                q = "Sporządzanie e-deklaracji za rok 2010 na podstawie rozliczenia rocznego nie jest możliwe.";
                MessageBox.Show(q, "E-deklaracja");
                return;
            }
            #endregion

            if (String.IsNullOrEmpty(status))
                status = "nowa";

            // A new e-declaration takes the global working-mode setting, not the row's.
            if (status.Equals("nowa"))
                trybroboczy = DBAccess.Wspolne.sTrybRoboczy;

            #region Edeklaracje
            
            if (status == "nowa")
            {
                q = "Utworzenie e-deklaracji spowoduje zablokowanie możliwości zmiany danych w deklaracji.\n\nCzy chcesz kontynuować?";
                if (MessageBox.Show(q, "Uwaga"
                    , MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return;

                // Sets the static default-mode flag in Paka to whether working mode is "tak".
                Paka.JupiterFeeder.trybDomyslny = trybroboczy.Equals("tak");
                 
            }

            string tag = "";
            // Ids are de-duplicated, because a parent and its e-declaration children share one
            // Tag.
            for (int i = 0; i < this.lvRozlicz.SelectedItems.Count; i++)
            {
                tag = this.lvRozlicz.SelectedItems[i].Tag.ToString();
                if (!idRozliczenList.Contains(tag))
                    idRozliczenList.Add(tag);
            }
            List<string> rl = new List<string>();
            this.Cursor = Cursors.WaitCursor;
            foreach (string id_rozliczeniatmp in idRozliczenList)
            {

                // Each id is wrapped in a Paka.Rozliczenie to ask whether that return is ready.
                Paka.Rozliczenie rozliczeniatmp = new Paka.Rozliczenie(id_rozliczeniatmp, Wspolne.GetConnection());
                // Returns that are not ready are skipped without notice.
                if (rozliczeniatmp.IsReady())
                    rl.Add(id_rozliczeniatmp);
            }
            this.Cursor = Cursors.Default;

            // The wizard opens for each return that qualified, one after another; for a new
            // e-declaration it creates it itself.
            foreach (string id_rozl in rl)
                OtworzWizzard(id_rozl, status, trybroboczy);

            // Reloading clears the selection, so the first selected return is found again by id
            // and reselected.
            this.GetDbList();
            SetMenus();
            foreach (ListViewItem lvi in this.lvRozlicz.Items)
            {
                if (((int)lvi.Tag) == Convert.ToInt32(rSelTag))
                {
                    lvi.Selected = true;
                    lvi.EnsureVisible();
                    break;
                }
            }
            #endregion

        }


        public void EdeklaracjeWysylkaPakietowa()
        {
            List<string> idRozliczenList = new List<string>();



            ArrayList allrozl = new ArrayList();

            // Status comes from the first selected row only.
            string status = this.lvRozlicz.SelectedItems[0].SubItems[5].Text;

            // As in EdeklaracjeWizzard, a row without an e-declaration (empty status) is a new one.
            if (String.IsNullOrEmpty(status) || status.Equals("nowa"))
            {
                string q = "Utworzenie e-deklaracji spowoduje zablokowanie możliwości zmiany danych w deklaracji.\n\nCzy chcesz kontynuować?";
                if (MessageBox.Show(q, "Uwaga"
                    , MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return;

                Paka.JupiterFeeder.trybDomyslny = DBAccess.Wspolne.sTrybRoboczy.Equals("tak");
            }
            string tag = "";
            for (int i = 0; i < this.lvRozlicz.SelectedItems.Count; i++)
            {
                tag = this.lvRozlicz.SelectedItems[i].Tag.ToString();
                if (!idRozliczenList.Contains(tag))
                    idRozliczenList.Add(tag);
            }
            // Every unique selected return is added without a readiness check, unlike in
            // EdeklaracjeWizzard.
            foreach (string id_rozliczeniatmp in idRozliczenList)
            {
                Paka.Rozliczenie rozliczeniatmp = new Paka.Rozliczenie(id_rozliczeniatmp, Wspolne.GetConnection());
                allrozl.Add(rozliczeniatmp);
            }
            {
                RCollection rl = new RCollection(RCollection.CollectionType.bulk);
                this.Cursor = Cursors.WaitCursor;
                foreach (Paka.Rozliczenie roz in allrozl)
                    rl.Add(roz);
                {
                    // Merges the data of all collected returns into one engine data string for the
                    // named combined form.
                    string t_dane = rl.GetBulkMotorData("PIT_11Z(21)");
                    {
                        string sWizzard = null;
                        {
                            // The version and the script year are both looked up for type 16 at
                            // the date that MaxDataDo(1, Expl.dt) returns.
                            int id_wersji = DBAccess.Wspolne.GetWersja(16, DBAccess.Wspolne.MaxDataDo(1, Expl.dt));
                            {
                                string sRokSkryptu = DBAccess.Wspolne.GetRokAplikacji(16, DBAccess.Wspolne.MaxDataDo(1, Expl.dt));
                                {
                                    // The combined return is stored before the links. If storing
                                    // it failed (-1, the error already shown), nothing follows.
                                    int id_zbiorcze = this.ZapiszRozliczenieZbiorcze(sRokSkryptu, id_wersji, t_dane);
                                    if (id_zbiorcze == -1)
                                    {
                                        this.Cursor = Cursors.Default;
                                        return;
                                    }
                                    // Links each source return to the new combined id.
                                    this.ZapiszPowiazania(id_zbiorcze, idRozliczenList);
                                    this.Cursor = Cursors.WaitCursor;
                                    {
                                        {
                                            // The list is reloaded and the combined row selected,
                                            // because OtworzWizzard looks for its id among the
                                            // selected rows. If the current filters hide that row,
                                            // no wizard opens.
                                            this.GetDbList();
                                            SetMenus();
                                            foreach (ListViewItem lvi in this.lvRozlicz.Items)
                                            {
                                                if (((int)lvi.Tag) == id_zbiorcze)
                                                {
                                                    lvi.Selected = true;
                                                    lvi.EnsureVisible();
                                                    break;
                                                }
                                            }
                                            this.Cursor = Cursors.Default;
                                            // The combined return always starts as a new
                                            // e-declaration in the global working mode.
                                            OtworzWizzard(id_zbiorcze.ToString(), "nowa", DBAccess.Wspolne.sTrybRoboczy);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the e-declaration wizard for the selected row of the return with that id.
        /// </summary>
        private void OtworzWizzard(string id_rozl, string status, string tryb)
        {
            foreach (ListViewItem w in this.lvRozlicz.SelectedItems)
            {
                if (w.Tag.ToString() == id_rozl)
                {
                    EDeklaracjaWizz wizz = new EDeklaracjaWizz();
                    // Passes the row's e-declaration id (sub-item 20), transform (7), type name,
                    // period (1) and signature (6), together with the explorer date and the mode.
                    wizz.PrepareWizzard(id_rozl, w.SubItems[20].Text, w.SubItems[7].Text, w.Text, w.SubItems[1].Text, status, w.SubItems[6].Text, Expl.dt, tryb);
                    wizz.ShowDialog();
                    // Returns after the first match, so each call opens at most one wizard.
                    return;
                }
            }
        }

        private int ZapiszRozliczenieZbiorcze(string sRokSkryptu, int id_wersji, string t_dane)
        {
            SqlConnection cn = Wspolne.GetConnection();
            int id_zbiorcze = -1;
            try
            {
                // A null @id asks spRozliczenie for a new row; the new id comes back in @idout.
                SqlCommand cmd = new SqlCommand("spRozliczenie", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter param;
                param = cmd.Parameters.Add("@id", SqlDbType.Int);
                param.Value = DBNull.Value;
                param = cmd.Parameters.Add("@idklient", SqlDbType.Int);
                // The combined return is owned by the current firm with no client. Its period
                // dates are null, its name and comment fixed, and its purpose 'p'.
                param.Value = -1;
                param = cmd.Parameters.Add("@idfirma", SqlDbType.Int);
                param.Value = id_firmy;
                param = cmd.Parameters.Add("@imotorv", SqlDbType.Int);
                param.Value = -1;
                param = cmd.Parameters.Add("@iskryptv", SqlDbType.Int);
                param.Value = id_wersji;
                param = cmd.Parameters.Add("@swizzard", SqlDbType.VarChar);
                param.Value = "";
                param = cmd.Parameters.Add("@irok", SqlDbType.Int);
                param.Value = Convert.ToInt32(sRokSkryptu);
                param = cmd.Parameters.Add("@snazwa", SqlDbType.VarChar);
                param.Value = "PIT-11 rozliczenie zbiorcze";
                param = cmd.Parameters.Add("@skomentarz", SqlDbType.VarChar);
                param.Value = "rozliczenie zbiorcze";
                param = cmd.Parameters.Add("@c_charakter", SqlDbType.VarChar);
                param.Value = 'p';
                param = cmd.Parameters.Add("@dtOkresOd", SqlDbType.DateTime);
                param.Value = DBNull.Value;
                param = cmd.Parameters.Add("@dtOkresDo", SqlDbType.DateTime);
                param.Value = DBNull.Value;
                param = cmd.Parameters.Add("@tdane", SqlDbType.Text);
                param.Value = t_dane;
                param = cmd.Parameters.Add("@idout", SqlDbType.Int);
                param.Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                id_zbiorcze = Convert.ToInt32(param.Value);
            }
            catch (SqlException err)
            {
                // On a SQL error the text is shown and handled, and -1 goes back to the caller.
                MessageBox.Show(err.ToString());
                DBAccess.Wspolne.HandleException(err);
            }
            return id_zbiorcze;
        }
        public bool ZapiszPowiazania(int id_zbiorcze, List<string> id_rozl_uniquelist)
        {
            SqlConnection cn = Wspolne.GetConnection();
            string sql = "";
            List<SqlParameter> parametry = new List<SqlParameter>();

            foreach (string id_rozliczenia in id_rozl_uniquelist)
            {
                // Parameters are numbered by position: ids "12" and "15" give @id_rozliczenia0 and
                // @id_rozliczenia1, two INSERTs in one batch that share @id_zbiorcze.
                string nazwa_parametru = "@id_rozliczenia" + parametry.Count;
                sql += "INSERT INTO tPOWIAZANIA_ROZLICZEN (id_rozliczenie, id_zbiorcze)";
                sql += " VALUES (" + nazwa_parametru + ", @id_zbiorcze); ";
                parametry.Add(new SqlParameter(nazwa_parametru, id_rozliczenia));
            }
            SqlCommand cmd = null;
            try
            {
                cmd = new SqlCommand(sql, cn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddRange(parametry.ToArray());
                cmd.Parameters.AddWithValue("@id_zbiorcze", id_zbiorcze);
                cmd.ExecuteNonQuery();
            }
            catch (SqlException err)
            {
                DBAccess.Wspolne.HandleException(err);
                // Returns false on a SQL error after HandleException, and true otherwise.
                return (false);
            }
            return (true);
        }
        #endregion
        /////////////////////////////////////
        /////////////////////////////////////

        private int CheckOsoba(string nip, string pesel)
        {
            int id = -1;

            // Nulls become empty strings, so the length checks below work for either argument.
            if (nip == null) nip = "";
            if (pesel == null) pesel = "";

            string sql;
            // NIP is tried first: with dashes removed and trimmed, it must have 10 characters, so
            // "111-222-33-44" gives "1112223344". Otherwise an 11-character PESEL is used, and
            // anything else returns -1 without a query.
            if (nip.Replace("-", "").Trim().Length == 10)
            {
                // Dashes are removed on the database side too, so the stored and the given forms
                // may differ in dashes.
                sql = "SELECT k.id FROM tklient k WHERE REPLACE(k.sNIP , '-' , '')=@nip";
            }
            else
                if (pesel.Trim().Length == 11)
                {
                    sql = "SELECT k.id FROM tklient k WHERE k.sPESEL=@pesel";
                }
                else
                {
                    return -1;
                }

            SqlCommand cmd = null;
            SqlDataReader dr = null;
            SqlConnection cn = Wspolne.GetConnection();
            if (cn == null)
            {
                return (-1);
            }

            try
            {
                cmd = new SqlCommand(sql, cn);
                cmd.Parameters.AddWithValue("@nip", nip.Replace("-", ""));
                // Both parameters are always added; each query reads only its own.
                cmd.Parameters.AddWithValue("@pesel", pesel);
                dr = cmd.ExecuteReader();
                // The first matching id wins; no row or a null id leaves -1.
                if (dr.Read() && !dr.IsDBNull(0))
                    id = dr.GetInt32(0);
                dr.Close();
            }
            catch (SqlException err)
            {
                DBAccess.Wspolne.HandleException(err);
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed)
                        dr.Close();
            }

            return id;
        }
        private int CheckFirma(string nip, string sNazwa)
        {
            int id = -1;

            string sql;
            SqlCommand cmd = null;
            SqlDataReader dr = null;
            SqlConnection cn = Wspolne.GetConnection();
            if (cn == null)
            {
                return (-1);
            }
            try
            {
                // The stored NIP is stripped of dashes and of spaces at both ends, while the given
                // one is stripped only of dashes.
                sql = "SELECT f.id FROM tfirma f WHERE RTRIM(LTRIM(REPLACE(f.sNIP,'-','')))=@nip";
                cmd = new SqlCommand(sql, cn);
                // nip must not be null; ImportujRozliczenie calls this only with a non-empty NIP.
                cmd.Parameters.AddWithValue("@nip", nip.Replace("-", ""));
                dr = cmd.ExecuteReader();
                if (dr.Read() && !dr.IsDBNull(0))
                    id = dr.GetInt32(0);
                dr.Close();
            }
            catch (SqlException err)
            {
                DBAccess.Wspolne.HandleException(err);
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed)
                        dr.Close();
            }

            return id;
        }

        private int CheckScript(string sSkrypt, string rok, string typ)
        {
            int id;

            try
            {
                // A positive number in the file is taken as the version id directly, with no
                // database check.
                id = Int32.Parse(sSkrypt);
                if (id > 0)
                    return id;
            }
            catch (FormatException)
            {
                id = -1;
            }
            catch (OverflowException)
            {
                id = -1;
            }

            // Otherwise the type name written by export is mapped back, "rozliczenie" to
            // "rozliczenie roczne", and the newest version for that year and type is looked up.
            typ =  typ.Equals("rozliczenie") ? "rozliczenie roczne" : typ;
            string sql;
            SqlCommand cmd = null;
            SqlDataReader dr = null;
            SqlConnection cn = Wspolne.GetConnection();
            if (cn == null)
            {
                return (-1);
            }
            try
            {
                sql = "SELECT MAX(id) FROM tWERSJA_ROZLICZEN f WHERE sRokAplikacji=@rok and t_nazwa=@typ";
                cmd = new SqlCommand(sql, cn);
                cmd.Parameters.AddWithValue("@rok", rok);
                cmd.Parameters.AddWithValue("@typ", typ);
                dr = cmd.ExecuteReader();
                // If nothing matches, id keeps its earlier value: -1 after a parse failure, or the
                // parsed 0 or negative number.
                if (dr.Read() && !dr.IsDBNull(0))
                    id = dr.GetInt32(0);
                dr.Close();
            }
            catch (SqlException err)
            {
                DBAccess.Wspolne.HandleException(err);
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed)
                        dr.Close();
            }

            return id;
        }
        private XmlElement EdeklaracjeNode(int id_rozl)
        {
            // Reads the return's e-declarations through Paka.Rozliczenie and returns them as the
            // element that export writes into the file.
            Paka.Rozliczenie rl = new Paka.Rozliczenie(id_rozl.ToString(), Wspolne.GetConnection());
            return rl.XmlSaveElement;
        }




        // wywolywane przyciekiem w guziku na rozliczeniu
        public void DeleteRozl()
        {

            List<string> idRozliczenList = new List<string>();
            string tag = "";
            // Ids are de-duplicated. Selecting an e-declaration child deletes the whole return,
            // since the child carries its parent's id.
            for (int i = 0; i < this.lvRozlicz.SelectedItems.Count; i++)
            {
                tag = this.lvRozlicz.SelectedItems[i].Tag.ToString();
                if (!idRozliczenList.Contains(tag))
                    idRozliczenList.Add(tag);
            }
            // With nothing selected, no confirmation is asked.
            if (idRozliczenList.Count == 0)
                return;

            // przejsc po wszystkich wybranych rozliczeniach
            if (MessageBox.Show("Czy na pewno chcesz usunąć rozliczenie(a)?", "Usuwanie Rozliczenia",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.Cursor = Cursors.WaitCursor;
                foreach (string id_rozliczeniatmp in idRozliczenList)
                    this.DeleteRozliczenie(id_rozliczeniatmp);
                // The list is reloaded once after all deletions.
                this.GetDbList();
                this.Cursor = Cursors.Default;
            }
        }
        void button1_Click(object sender, System.EventArgs e)
        {
            this.NoweRozliczenie();
        }
        void button2_Click(object sender, System.EventArgs e)
        {
            this.OtworzRozliczenie();
        }


        private void cmpListaRozliczen_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            // Resizes the list and toolbar to the control on each layout pass, leaving 225 pixels
            // below the list.
            lvRozlicz.Width = this.Width;
            lvRozlicz.Height = this.Height - 225;
            toolBar1.Width = this.Width;
        }

        private void rozliczFrm_dbChanged(object sender, string e)
        {
            this.GetDbList();
        }


        private void lvRozlicz_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Menus are updated first; then the explorer is told the return id and the
            // e-declaration id of the first selected row.
            this.SetMenus();
            if (lvRozlicz.SelectedItems.Count > 0)
            {
                // Sub-item 20 is always numeric: an id or "-1", and annual parents carry "-1".
                Expl.RozliczenieChanged((int)lvRozlicz.SelectedItems[0].Tag, int.Parse(lvRozlicz.SelectedItems[0].SubItems[20].Text));
                // Remembered for opening and export, which use this field rather than re-reading
                // the row.
                this.wizzard = lvRozlicz.SelectedItems[0].SubItems[11].Text;
            }
            else
            {
                Expl.RozliczenieChanged(-1, -1);
                this.wizzard = "";
            }
        }

        private void bUsun_Click(object sender, System.EventArgs e)
        {
            this.DeleteRozl();
        }

        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            if (lvRozlicz.SelectedItems.Count == 0)
            {
                return;
            }
            PodajNazwe pn = new PodajNazwe();
            // The current name is shown from sub-item 2.
            pn.textBox1.Text = lvRozlicz.SelectedItems[0].SubItems[2].Text;
            string tag = Convert.ToString(lvRozlicz.SelectedItems[0].Tag);
            // The list has no comment column, so the stored comment is read for the dialog.
            SqlCommand kom = new SqlCommand("SELECT sKomentarz FROM tRozliczenia WHERE id=@id", DBAccess.Wspolne.GetConnection());
            kom.Parameters.AddWithValue("@id", Convert.ToInt32(tag));
            // Convert.ToString turns a database null, or no row at all, into an empty string.
            pn.textBox2.Text = Convert.ToString(kom.ExecuteScalar());
            // The update saves both the name and the comment text, only after OK.
            if (pn.ShowDialog(this) != DialogResult.OK)
                return;
            SqlConnection cn = DBAccess.Wspolne.GetConnection();
            if (cn == null)
            {
                return;
            }
            try
            {
                SqlCommand cmd = new SqlCommand("UPDATE tRozliczenia SET sNazwa=@sNazwa, sKomentarz=@sKomentarz WHERE id=@id", cn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@sNazwa", pn.textBox1.Text);
                cmd.Parameters.AddWithValue("@sKomentarz", pn.textBox2.Text);
                // The id is passed as the Tag's string form, whereas the earlier read used its int
                // value.
                cmd.Parameters.AddWithValue("@id", tag);
                cmd.ExecuteNonQuery();
            }
            catch (SqlException err)
            {
                DBAccess.Wspolne.HandleException(err);
            }

            // The reload shows the new name; it also runs after a SQL error.
            GetDbList();
        }

        private void lvRozlicz_DoubleClick(object sender, System.EventArgs e)
        {
            if (lvRozlicz.SelectedItems.Count == 0)
                return;
            this.OtworzRozliczenie();
        }

        private void toolBar1_ButtonClick_1(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if (e.Button == toolBarButton1)
                this.NoweRozliczenie();
            if (e.Button == toolBarButton2)
                this.OtworzRozliczenie();
            if (e.Button == toolBarButton3)
                this.DeleteRozl();
            if (e.Button == toolBarButton4)
            {
                // An empty name filter is seeded with the explorer's type name, so the dialog
                // opens on the current type. The seed stays even if the dialog is cancelled, so
                // later reloads filter by that name.
                if (this.sRodzaj == "") this.sRodzaj = Expl.nazwa_rodzaju;
                FiltrRozliczenie FR = new FiltrRozliczenie(this.id_firmy, this.id_klienta, this.sRodzaj, this.sOkres_filtr, this.sEdeklaracja);
                if (FR.ShowDialog(this) == DialogResult.OK)
                {
                    this.sRodzaj = FR.sRodzajFilter;
                    this.sOkres_filtr = FR.sOkresFilter;
                    this.sEdeklaracja = FR.sEdeklaracjaFilter;


                        // Icon 3 means no filter is set; icon 4 means at least one is.
                        e.Button.ImageIndex = (this.sRodzaj == "" && this.sOkres_filtr == "" && this.sEdeklaracja == "") ? 3 : 4;
                        this.GetDbList();
                        this.SetMenus();

                }
            }
        }
        public void ResetFilter()
        {
            // Clears all three filters and restores the unfiltered icon. The list is not reloaded
            // here; the next GetDbList uses the cleared filters.
            this.sRodzaj = "";
            this.sOkres_filtr = "";
            this.sEdeklaracja = "";
            this.toolBar1.Buttons[3].ImageIndex = 3;
        }

        public static string GetFromTwoNodes(XmlNode node, string old_name, string new_name)
        {
            // Looks up var children by their name attribute; an empty old name matches only a var
            // whose name is empty.
            XmlNode old_node = node.SelectSingleNode("var[@name='" + old_name + "']");
            XmlNode new_node = node.SelectSingleNode("var[@name='" + new_name + "']");
            string old_str = "";
            string new_str = "";
            // The text "(null)" counts as empty for both lookups.
            if (old_node != null)
                if (old_node.InnerText != "(null)")
                    old_str = old_node.InnerText;
            if (new_node != null)
                if (new_node.InnerText != "(null)")
                    new_str = new_node.InnerText;

            // The new name wins when it has text. For example, new "(null)" with old "X" gives
            // "X", and both missing give "".
            if (!new_str.Equals(""))
                return new_str;

            return old_str;
        }

        private void lvRozlicz_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
        }

        private void lvRozlicz_BeforeCollapse(object sender, System.Windows.Forms.TreeListViewCancelEventArgs e)
        {
            TreeListViewItem item = (TreeListViewItem)e.Item;
            // Icon 3 is the open form of the annual-return icon 2; collapsing and expanding swap
            // between them.
            if (item.ImageIndex == 3) item.ImageIndex = 2;
        }

        private void lvRozlicz_BeforeExpand(object sender, System.Windows.Forms.TreeListViewCancelEventArgs e)
        {
            TreeListViewItem item = (TreeListViewItem)e.Item;
            if (item.ImageIndex == 2) item.ImageIndex = 3;
        }
        public void ShowOutput(String txt, String name)
        {
            // Shows the text in a modal XMLOutput dialog titled with name.
            XMLOutput xout = new XMLOutput();
            xout.test_output.Text = txt;
            xout.Text = name;
            xout.ShowDialog();
        }
        private string FormatXml(string sUnformattedXml)
        {
            XmlDocument xd = new XmlDocument();
            // Invalid XML throws here, before any output. The document is written back with
            // indentation, one element per line, nested by depth.
            xd.LoadXml(sUnformattedXml);
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            XmlTextWriter xtw = null;
            try
            {
                xtw = new XmlTextWriter(sw);
                xtw.Formatting = System.Xml.Formatting.Indented;
                xd.WriteTo(xtw);
            }
            finally
            {
                // Closing the writer flushes it into sb before the text is returned.
                if (xtw != null)
                    xtw.Close();
            }
            return sb.ToString();
        }

        private void lvRozlicz_KeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}

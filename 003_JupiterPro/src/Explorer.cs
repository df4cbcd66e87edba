/*
 * Main window of a desktop program for preparing declarations, together with its Main entry point.
 * Main validates the serial number, shows a timed About box, prepares the database server and then
 * runs the form. The form reads modules valid on the chosen date into a column of buttons and a
 * matching menu (Init), lays them out and fills the declaration-type list for the checked module
 * (MoveRadios, FillList). Choosing a type loads either the person or the company list, and
 * choosing one of those refills the return list and the detail panes (KlientChanged, FirmaChanged,
 * RozliczenieChanged). The handlers share dt, id_modulu, id_rodzaju, id_typu_okresu and the static
 * bEXPERT flag, and every rebuild sets dt first, then calls Init and then MoveRadios.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

using DBAccess;
using System.Collections.Generic;

namespace JupiterPro
{
	/// <summary>
	/// Opis podsumowujący dla Explorer
	/// </summary>
	public class Explorer : System.Windows.Forms.Form
	{
		#region Znaczniki
        /// <summary>
        /// Static and public, so every piece of code that reads Explorer.OknoMotoru sees one shared
        /// value. It starts as null.
        /// </summary>
        static public OknoMotoru OknoMotoru = null;
		/// <summary>
		/// Holds the Id of the selected person. KlientChanged writes it, -1 means none, and
		/// DeleteKlient delegates to this object.
		/// </summary>
		private KlientData klient = new KlientData();
		/// <summary>
		/// Holds the Id of the selected company, with -1 for none. DeleteFirma and the serial and
		/// finance-import handlers read this Id rather than taking an argument.
		/// </summary>
		private FirmaData firma = new FirmaData();
        private PomocFrm pomoc;
        /// <summary>
        /// The constructor replaces this placeholder with the file version of motorx.ocx, and the
        /// Informacje menu passes it to the About box. If the version cannot be read, the
        /// placeholder text stays.
        /// </summary>
        public string MotorVersion = "niedostępna";
		/// <summary>
		/// RadioButtons created by Init, in the order the module query returns them. MoveRadios,
		/// SetMenus, RedrawForm and the menu handlers index into it, and every Init clears it.
		/// </summary>
		private ArrayList listaModulow;
		/// <summary>
		/// First command-line argument, or an empty string when none is given. Main sets it before
		/// anything else runs.
		/// </summary>
		public static string program_argument = "";
        /// <summary>
        /// Set in Main from the serial number and switchable in the Options dialog. When false,
        /// modules and types whose c_pro column is null are disabled or hidden, and the import,
        /// export and serial menus are turned off.
        /// </summary>
        public static bool bEXPERT = false;
		/// <summary>
		/// Whether the detail panes under the two lists are shown. Only the Widok menu toggles it.
		/// </summary>
		private bool infoVisible = true;
        /// <summary>
        /// Working date for every query. The initializer's value is replaced by the date picker's
        /// value in the constructor before Init reads it.
        /// </summary>
        public DateTime dt = System.DateTime.Now;
        /// <summary>
        /// Id of the checked module, parsed from the button name in MoveRadios. The value -1 means
        /// no module is checked.
        /// </summary>
        public int id_modulu = -1;
        public string nazwa_modulu = "";
        /// <summary>
        /// Id of the chosen declaration type, read from SubItems[2] of the selected list item. The
        /// value -1 means none, and MoveRadios resets it whenever the module changes.
        /// </summary>
        public int id_rodzaju = -1;
        public string nazwa_rodzaju = "";
        /// <summary>
        /// Computed in the type-selection handler by Wspolne.GetWersja from the type and the period
        /// end date.
        /// </summary>
        public int id_wersji = -1;
        /// <summary>
        /// Period type of the chosen declaration, from SubItems[5]. MaxDataDo uses it to derive the
        /// date for the version lookup.
        /// </summary>
        public int id_typu_okresu = -1;

        /// <summary>
        /// Starts with a space because the serial generate and print handlers prepend a verb, for
        /// example "Generowanie" + this text.
        /// </summary>
        public string komunikat_deklaracje_seryjne = " rozliczeń seryjnych dostępne jest dla deklaracji:" + Environment.NewLine +
                      "PIT-11 i PIT-8C." + Environment.NewLine + Environment.NewLine + 
                      "Proszę wybrać jedną z wyżej wymienionych deklaracji oraz zaznaczyć firmę.";

        /// <summary>
        /// Numeric id of the Win32 WM_SHOWWINDOW message (0x0018), which WndProc compares against.
        /// </summary>
        private const int WM_SHOWWINDOW = 24;

		#endregion
		#region Kontrolki

		private System.Windows.Forms.MainMenu menuGlowne;
		private System.Windows.Forms.MenuItem menuPlik;
		private System.Windows.Forms.MenuItem menuRozliczenia;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel panelLewy;
        private System.Windows.Forms.Panel panelSrodkowy;
        private System.Windows.Forms.Panel panelGlowny;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem menuWidok;
        private System.Windows.Forms.Panel panelPrawyTop;
        private System.Windows.Forms.Panel panelPrawy;
        private cmpListaRozliczen cmpListaRozliczen;
        private cmpListaFirm cmpListaFirm;
        public System.Windows.Forms.ImageList imagesToolBar;
        private System.Windows.Forms.ImageList imageList3;
        private System.Windows.Forms.SaveFileDialog SaveFileDialog;
        private System.Windows.Forms.OpenFileDialog OpenFileDialog;
        private cmpListaKlientow cmpListaKlientow;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Splitter splitter_srodkowy;
        private System.Windows.Forms.Splitter splitterInfo2;
        private System.Windows.Forms.Splitter splitterModul;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.Splitter splitterInfo1;
        private System.Windows.Forms.Panel panelSrodkowyBottom;
        private System.Windows.Forms.Panel panelSrodkowyTop;
        private System.Windows.Forms.Panel panelPrawyBottom;
        private cmpWebBrowser cmpWebBrowser1;
        private cmpWebBrowser cmpWebBrowser2;
        public System.Windows.Forms.MenuItem menuEdeklaracja_podpisz_autoryzuj;
        private System.Windows.Forms.Panel panelLewyTop;
        private System.Windows.Forms.Label labelModul;
        public System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.ListView lvRodzajlRozliczen;
        private System.Windows.Forms.MenuItem menuDane;
        private System.Windows.Forms.MenuItem menuDane_osoby;
        private System.Windows.Forms.MenuItem menuDane_firmy;
        private System.Windows.Forms.MenuItem menuDane_US;
        private System.Windows.Forms.MenuItem menuDane_OPP;
        private System.Windows.Forms.MenuItem menuDane_rozliczenia;
        private System.Windows.Forms.MenuItem menuPlik_strona;
        public System.Windows.Forms.MenuItem menuPlik_otworz;
        public System.Windows.Forms.MenuItem menuPlik_zapisz;
        public System.Windows.Forms.MenuItem menuPlik_drukuj;
        private System.Windows.Forms.MenuItem menuPlik_archiwum;
        private System.Windows.Forms.MenuItem menuPlik_archiwum_zapisz;
        private System.Windows.Forms.MenuItem menuPlik_archiwum_odtworz;
        public System.Windows.Forms.MenuItem menuEdeklaracja;
        public System.Windows.Forms.MenuItem menuEdeklaracja_utworz;
        public System.Windows.Forms.MenuItem menuEdeklaracja_wyslij;
        public System.Windows.Forms.MenuItem menuEdeklaracja_pobierzupo;
        private System.Windows.Forms.MenuItem menuWidok_pokazmoduly;
        private System.Windows.Forms.MenuItem menuNarzedzia;
        private System.Windows.Forms.MenuItem menuPomoc;
        private System.Windows.Forms.MenuItem menuPomoc_tematy;
        private System.Windows.Forms.MenuItem menuPomoc_opinia;
        private System.Windows.Forms.MenuItem menuPomoc_informacje;
        private System.Windows.Forms.MenuItem menuNarzedzia_sprawdz;
        private System.Windows.Forms.MenuItem menuNarzedzia_importuj;
        private System.Windows.Forms.MenuItem menuNarzedzia_eksportuj;
        private System.Windows.Forms.MenuItem menuNarzedzia_seryjne;
        private System.Windows.Forms.MenuItem menuNarzedzia_opcje;
        private System.Windows.Forms.MenuItem menuNarzedzia_importuj_identyfikacyjne;
        private System.Windows.Forms.MenuItem menuNarzedzia_importuj_finansowe;
        private System.Windows.Forms.MenuItem menuNarzedzia_seryjne_generuj;
        private System.Windows.Forms.MenuItem menuNarzedzia_seryjne_drukuj;
        private System.Windows.Forms.MenuItem menuWidok_pokazszczegolypodglad;
        private System.Windows.Forms.MenuItem menuWidok_filtruj;
        private System.Windows.Forms.MenuItem menuPlik_zakoncz;
        #endregion
        private System.Windows.Forms.MenuItem menuNarzedzia_seryjne_UBD;
        private System.Windows.Forms.MenuItem menuPlik_zmien_haslo;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Builds the controls, wires the three list controls back to this form, sets the title and
        /// menus from the edition flags, then loads the modules for the picker's date.
        /// </summary>
        public Explorer()
		{
			InitializeComponent();
			// Each list control receives this form before Init runs, so any callbacks they make
			// can reach it.
			this.cmpListaKlientow.SetParent(this);
			this.cmpListaFirm.SetParent(this);
            this.cmpListaRozliczen.SetParent(this);
            
            // Maximized here overrides the Minimized state that InitializeComponent sets.
            WindowState = FormWindowState.Maximized;
            // The title is built from bEXPERT and DEMO, which Main has already set. The Options
            // handler rebuilds it the same way when the edition changes.
            this.Text = bEXPERT ? "Jupiter EXPERT" : "Jupiter PRO";
            if (Wspolne.DEMO) this.Text += " DEMO";
            
            menuPomoc_informacje.Text = this.Text + " - informacje";
            // Import, export and serial tools follow the expert flag. SetMenus and the Options
            // handler apply the same rule again later.
            menuNarzedzia_importuj.Enabled = bEXPERT;
            menuNarzedzia_eksportuj.Enabled = bEXPERT;
            menuNarzedzia_seryjne.Enabled = bEXPERT;
            try
            {
                // Reads the version resource of motorx.ocx in the startup folder. A missing file
                // shows the exception message, and MotorVersion keeps its placeholder.
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(Application.StartupPath + "\\motorx.ocx");
                MotorVersion = myFileVersionInfo.FileVersion;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString());
            }
            listaModulow = new ArrayList();
            // dt must come from the picker before Init, because Init's module query filters on it.
            dt = dateTimePicker1.Value;
			// At startup no button is checked, so MoveRadios finds id_modulu -1, the same as its
			// previous value. It returns early with the type list hidden and FillList is never
			// called, so no type is loaded until a module is clicked.
			Init();
            MoveRadios();
        }

        /// <summary>
        /// Punkt wejciowy
        /// </summary>
        /// <param name="args">parametry wywoania</param>
        [STAThread()]
		static void Main( string[] args )
		{
            // Only the first argument is kept, and with no arguments the field becomes empty.
            program_argument = (args.Length > 0 ? args[0] : "");

            // Registry settings are keyed by the product name, so each product keeps its own
            // subkey.
            Wspolne.SetParams("SOFTWARE\\Elfin\\" + Application.ProductName);

            // bEXPERT is taken before the validity check. An invalid number shows the message and
            // returns, so the form is never created.
            SerialNumbers.TSerialNumber sn = new SerialNumbers.TSerialNumber();
            bEXPERT = sn.IsExpert();
            if (!sn.IsValid())
            {
                MessageBox.Show("Wprowadzono niepoprawny (lub niezgodny z numerem NIP) numer seryjny produktu" + 
                    "\nProszę przeinstalować aplikację!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

			// DEMO must be set before the form is built, because the constructor appends it to the
			// title and DemoRestrictions checks it.
			Wspolne.DEMO = sn.IsDemo();

            // Same version lookup as the constructor, but here failures are swallowed and the
            // About box shows "0.0".
            string motorVersion = "0.0";
            try
            {
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(Application.StartupPath + "\\motorx.ocx");
                motorVersion = myFileVersionInfo.FileVersion;
            }
            catch (Exception ) { }

			// Splash: the About box with its buttons hidden and a 2000 ms timer. The timer is
			// started before ShowDialog because ShowDialog blocks until the box closes.
			About aboutFrm = new About(motorVersion);
			aboutFrm.timer1.Interval = 2000;
			aboutFrm.button1.Visible = false;
			aboutFrm.button2.Visible = false;
			aboutFrm.timer1.Start();
			aboutFrm.ShowDialog();

            // The server is started and the password is entered before the schema upgrade. The
            // form runs only when UpgradeBazy returns true; otherwise Main ends without a window.
            Wspolne.StartServer();
            Wspolne.EnterOwnPassword();
			if (Wspolne.UpgradeBazy(Application.ProductName, Application.StartupPath))
			{
				try
				{
					// Application.Run blocks until the form closes. Any exception that escapes the
					// message loop ends here with a generic message, and then Main returns.
					Application.Run( new Explorer() );
				}
				catch
				{
					MessageBox.Show("Wystąpił nieobsługiwany wyjątek w aplikacji.\nAplikacja zostanie zamknięta.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
		}//Main

		/// <summary>
		/// tworzy liste modulow rozliczen w panelu i w menu
		/// </summary>
        private void Init()
        {
            // Rebuilds the module buttons and the Rozliczenia menu from scratch. Every call drops
            // the previous buttons, so after Init no module is checked.
            menuRozliczenia.MenuItems.Clear();

            // The loop runs backwards because each Remove shifts later controls down one index.
            // Only controls whose name has the module prefix are removed; the list and the top
            // panel stay.
            for (int I = this.panelLewy.Controls.Count - 1; I >= 0; I--)
                if (panelLewy.Controls[I].Name.StartsWith("rbModulRozliczen"))
                    this.panelLewy.Controls.Remove(this.panelLewy.Controls[I]);

            this.listaModulow.Clear();

            SqlConnection con = Wspolne.GetConnection();
            // With no connection the method returns before the Dock lines at its end, leaving an
            // empty module column and menu.
            if (con == null) return;

            // The comparison is strict, so a module becomes visible only on the day after its
            // dt_obowiazuje_od. str(id) returns right-aligned text, for example "        12",
            // which is why MoveRadios trims the id cut from the button name.
            string query = "SELECT t_nazwa,str(id)as id, c_pro FROM tMODUL_ROZLICZEN " +
                "where convert(varchar,dt_obowiazuje_od,102)<@data";
            SqlCommand myCommand = new SqlCommand(query, con);
            // yyyy.MM.dd like SQL style 102 on the left, so text order is date order.
            myCommand.Parameters.Add("@data", SqlDbType.VarChar).Value = dt.ToString("yyyy.MM.dd");
            SqlDataReader myReader = null;
            try
            {
                int i = 0;
                myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    // A row counts as available in the PRO edition when c_pro is not null. Expert
                    // mode enables every row.
                    bool pro = !myReader.IsDBNull(2);

                    RadioButton rb = new RadioButton();
                    listaModulow.Add(rb);
                    rb.Appearance = Appearance.Button;
                    // This position is provisional; MoveRadios recomputes Top and Width for every
                    // button.
                    rb.Location = new Point(0, panelLewyTop.Height + i * 22);
                    rb.Size = new Size(88, 20);
                    rb.Text = myReader.GetString(0);
                    this.toolTip1.SetToolTip(rb, "Moduł " + rb.Text);
                    // The prefix "rbModulRozliczen" is 16 characters long. MoveRadios cuts from
                    // index 16 to get the id back, for example "rbModulRozliczen        12" gives
                    // 12. Init's removal loop also matches on this prefix.
                    rb.Name = "rbModulRozliczen" + myReader.GetString(1);

                    // The menu item shares the button's text. menuItemModul_Click finds the button
                    // by comparing texts, so two modules with the same name would both map to the
                    // first.
                    MenuItem mi = new MenuItem(rb.Text, this.menuItemModul_Click);
                    mi.Enabled = pro || bEXPERT;
                    menuRozliczenia.MenuItems.Add(mi);

                    // Every new button starts unchecked; a module becomes active only through a
                    // click or the menu.
                    rb.Checked = false;
                    rb.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
                    rb.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    rb.CheckedChanged += new System.EventHandler(this.rbModulRozliczen_CheckedChanged);
                    rb.Enabled = pro || bEXPERT;

                    this.panelLewy.Controls.Add(rb);
                    i++;
                }
            }
            catch (SqlException e)
            {
                // On an SQL error the buttons read so far stay in the panel and the menu.
                Wspolne.HandleException(e);
            }
            finally
            {
                // Only the reader is closed; the connection comes from Wspolne.GetConnection and
                // is not closed here.
                if (myReader != null && !myReader.IsClosed) myReader.Close();
            }

            panelPrawy.Dock = DockStyle.Fill;
            panelGlowny.Dock = DockStyle.Fill;
		}//Init

		/// <summary>
		/// rozmieszcza radiobuttony w panelu
		/// </summary>
		protected void MoveRadios()
		{
			// Buttons are stacked from y=50 with 22 px per row. Once the checked button is found,
			// the remaining buttons move to the bottom so the type list fits between them. For
			// example, with a parent height of 400, 5 modules and index 1 checked: button 0 at 50,
			// button 1 at 72, top becomes 290, buttons 2 to 4 at 334, 356 and 378, and the list at
			// 94 with height 240.
			int top = 50;
			int dist = 22; //odleglosc w pionie
			// The previous module id lets the method tell a real module change from a re-layout,
			// such as after a date change or a resize call.
			int poprz = id_modulu;
			id_modulu = -1;
			RadioButton rb = null;
			lvRodzajlRozliczen.Visible = false;
			bool vis = false;
			for (int i = 0; i < listaModulow.Count; i++)
			{
				rb = (RadioButton)listaModulow[i];
				rb.Top = top + i * dist;
				rb.Width = panelLewy.Width;
				if (rb.Checked == true)
				{
					// Parses the numeric id from the button name, using the 16-character prefix
					// set in Init.
					id_modulu = System.Convert.ToInt32(rb.Name.Substring(16).Trim());
					nazwa_modulu = rb.Text;
					labelModul.Text = rb.Text;

					// The rb.Top used for the list below was assigned before top changed, so the
					// list starts directly under the checked button.
					top = rb.Parent.Height - dist * listaModulow.Count;
					lvRodzajlRozliczen.Top = rb.Top + dist;
					lvRodzajlRozliczen.Height = rb.Parent.Height - 50 - dist * listaModulow.Count;
					vis = true;
				}
			}
			if (id_modulu == poprz) //może się zmienić data
			{
				lvRodzajlRozliczen.Visible = vis;
				return;
			}

			// A new module clears the chosen type and period type. FillList(false) reloads the
			// list with main types only.
			id_rodzaju = -1;
			nazwa_rodzaju = "";
            id_typu_okresu = -1;
			FillList(false);

			lvRodzajlRozliczen.Visible = vis;
		}//MoveRadios

		/// <summary>
		/// wypelnia liste
        /// tryb - true - listuje wszystkie wersje, false - nie liteuje wersji
		/// </summary>
        private void FillList(bool tryb)
        {
            // With tryb false only rows without an attachment id are listed. With tryb true, rows
            // whose id equals id_rodzaju are also listed and shown grayed with image 111. Both
            // variants keep rows valid on dt and sort them by dbo.CreateAlphanumericSortValue.
            string query = "";
            lvRodzajlRozliczen.Clear();
            SqlConnection con = Wspolne.GetConnection();
            if (con == null) return;

            if (tryb)
            {
                query = "SELECT t_nazwa, id, c_dla, t_opis, id_zalacznik, id_typ_okresu, c_pro " +
                    "FROM vRODZAJ_ROZLICZEN where id_modul=@id_modulu and (id_zalacznik is null or id=@id_rodzaju) " +
                    "and convert(varchar,dt_obowiazuje_od,112)<=@data " +
                    "and (dt_obowiazuje_do is null or convert(varchar,dt_obowiazuje_do,112)>=@data) " +
                    "order by dbo.CreateAlphanumericSortValue(t_nazwa,0)";
            }
            else
            {
                query = "SELECT t_nazwa, id, c_dla, t_opis, id_zalacznik, id_typ_okresu, c_pro " +
                    "FROM vRODZAJ_ROZLICZEN where id_modul=@id_modulu and id_zalacznik is null " +
                    "and convert(varchar,dt_obowiazuje_od,112)<=@data " +
                    "and (dt_obowiazuje_do is null or convert(varchar,dt_obowiazuje_do,112)>=@data) " +
                    "order by dbo.CreateAlphanumericSortValue(t_nazwa,0)";
            }
            SqlCommand myCommand = new SqlCommand(query, con);
            myCommand.Parameters.Add("@id_modulu", SqlDbType.Int).Value = id_modulu;
            myCommand.Parameters.Add("@id_rodzaju", SqlDbType.Int).Value = id_rodzaju;
            // Style 112 gives yyyyMMdd, so the string comparison is a date comparison. The start
            // is inclusive, and a null dt_obowiazuje_do means the row has no end date.
            myCommand.Parameters.Add("@data", SqlDbType.VarChar).Value = dt.ToString("yyyyMMdd");
            SqlDataReader myReader = null;

            int i = 0;
            try
            {
                myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    // The item text is t_opis. SubItems[1] is t_nazwa, [2] the id, [3] c_dla, [4]
                    // the attachment id or "", and [5] id_typ_okresu. The selection handlers read
                    // these positions by index.
                    ListViewItem lvi = new ListViewItem(myReader.GetString(3), i);
                    lvi.ImageIndex = i;
                    lvi.SubItems.Add(myReader.GetString(0));
                    lvi.SubItems.Add(myReader.GetInt32(1).ToString());
                    lvi.SubItems.Add(myReader.IsDBNull(2) ? "" : myReader.GetString(2));
                    lvi.SubItems.Add(myReader.IsDBNull(4) ? "" : myReader.GetInt32(4).ToString());
                    lvi.SubItems.Add(myReader.GetInt32(5).ToString());

                    if (tryb && !myReader.IsDBNull(4))
                    {
                        lvi.ForeColor = SystemColors.GrayText;
                        lvi.ImageIndex = 111;
                    }

                    bool pro = !myReader.IsDBNull(6);
                    // Every row is read, but rows whose c_pro is null are added only in expert
                    // mode.
                    if (pro || bEXPERT)
                    {
                        lvRodzajlRozliczen.Items.Add(lvi);
                    }
                }
            }
            catch (SqlException e)
            {
                Wspolne.HandleException(e);
            }
            finally
            {
                if (myReader != null && !myReader.IsClosed) myReader.Close();
            }
        }//FillList
        
		/// <summary>
		/// Ograniczenia wersji demo
		/// </summary>
        public string DemoRestrictions(int id_klienta, int id_firmy)
        {
            // Returns a code string: "pelna_wersja", "brak_polaczenia", "pierwsze_rozliczenie",
            // "podmiot_demo" or "sql_exeption", or otherwise the name of the subject that already
            // has a return this year.
            int id = -1;
            string query = "";
            // Limits apply only in a demo build and only when the working date's year is not
            // earlier than Wspolne.AppYear.
            if (dt.Year < Wspolne.AppYear || Wspolne.DEMO == false)
                return "pelna_wersja";

            SqlCommand myCommand = null;
            SqlDataReader myReader = null;
            SqlConnection con = Wspolne.GetConnection();
            if (con == null) return "brak_polaczenia";
            try
            {
                // A person id takes precedence over a company id. The person query joins tKlient,
                // so it sees only returns tied to persons; the company query does the same with
                // tFirma.
                if (id_klienta > 0)
                {
                    query = "select r.idKlient, k.sImie +' '+ k.sNazwisko "+
                            "from tRozliczenia r, tKlient k " +
                            "where r.iRok=@rok and r.idKlient=k.id";
                    id = id_klienta;
                }
                else if (id_firmy > 0)
                {
                    query = "select r.idFirma, f.sNazwa_skr " +
                            "from tRozliczenia r, tFirma f " +
                            "where r.iRok=@rok and r.idFirma=f.id";
                    id = id_firmy;
                }
                myCommand = new SqlCommand(query, con);
                myCommand.Parameters.AddWithValue("@rok", Wspolne.AppYear);
                myReader = myCommand.ExecuteReader();
                // Only the first row is read. For example, with id 5 asked and a first row for id
                // 7, the caller gets id 7's name instead of "podmiot_demo".
                if (!myReader.Read()) return "pierwsze_rozliczenie";
                if (myReader.GetInt32(0) == id) return "podmiot_demo";
                return myReader.GetString(1);
            }
            catch (SqlException e)
            {
                Wspolne.HandleException(e);
                // The SQL error is handled through Wspolne.HandleException first, and then the
                // code string is returned.
                return "sql_exeption";
            }
            finally
            {
                if (myReader != null && !myReader.IsClosed) myReader.Close();
            }
        }//DemoRestrictions

		/// <summary>
		/// zaznacza przycisk z menu
		/// </summary>
		protected internal void SetMenus()
		{
			//zaznacza przycisk w panelu i w menu
			string checkedRB = "";
			// Takes the text of the checked module button, or leaves it empty when none is
			// checked. The menu item is found by this text.
			for (int i = 0; i < listaModulow.Count; i++)
				if (((RadioButton)listaModulow[i]).Checked == true)
					checkedRB = ((RadioButton)listaModulow[i]).Text;

			// Only the checked module's menu item receives a submenu, built from the current
			// type-list item texts (t_opis). Every other module's submenu is emptied. Clicking a
			// submenu entry is handled by menuItemWariant_Click, which matches on the same texts.
			for (int i = 0; i < menuRozliczenia.MenuItems.Count; i++)
			{
				if (menuRozliczenia.MenuItems[i].Text == checkedRB)
				{
					menuRozliczenia.MenuItems[i].MenuItems.Clear();
					for (int j = 0; j < lvRodzajlRozliczen.Items.Count; j++)
					{
						menuRozliczenia.MenuItems[i].MenuItems.Add(lvRodzajlRozliczen.Items[j].Text,
							new EventHandler(this.menuItemWariant_Click));
					}
				}
				else
					menuRozliczenia.MenuItems[i].MenuItems.Clear();
			}
			// Re-enables the module menu and panel, and re-applies the expert rule to the import,
			// export and serial tools.
			menuRozliczenia.Enabled = true;
			panelLewy.Enabled = true;
			menuNarzedzia_importuj.Enabled = bEXPERT;
			menuNarzedzia_eksportuj.Enabled = bEXPERT;
			menuNarzedzia_seryjne.Enabled = bEXPERT;
		}//SetMenus

		/// <summary>
		/// Wybranie moduu rozliczen & wyczyszczenie list w prawej czesci okna
		/// </summary>
		private void rbModulRozliczen_CheckedChanged(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			// Unchecking a button raises the event too, so only the button that became checked
			// does any work. MoveRadios must run before SetMenus, because SetMenus copies the list
			// MoveRadios has just filled.
			if ((sender is RadioButton) && ((RadioButton)sender).Checked == true)
			{
				MoveRadios();
				SetMenus();
                // The person, company and return panes are reset only when the new module has at
                // least one type.
                if (lvRodzajlRozliczen.Items.Count != 0)
                {
                    KlientChanged(-1);
                    FirmaChanged(-1);
                    RozliczenieChanged(-1, -1);
                }
			}
			this.Cursor = Cursors.Default;
		}//radiobutton radiusa z panelu bocznego

		/// <summary>
        /// klikniecie listview - utworzenie listy klientow, deklaracji
		/// </summary>
		private void lvRodzajlRozliczen_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Any change of selection first clears the person, the company and the return pane,
			// including the deselection that comes before a new selection.
			KlientChanged(-1);
			FirmaChanged(-1);
            RozliczenieChanged(-1, -1);
			// With nothing selected both lists are emptied and the type fields return to -1.
			if (lvRodzajlRozliczen.SelectedItems.Count == 0)
			{
				cmpListaFirm.lvFirmy.Items.Clear();
				cmpListaKlientow.lvKlienci.Items.Clear();
				id_rodzaju = -1;
				nazwa_rodzaju = "";
				id_typu_okresu = -1;
				return;
			}
			// The three placeholder items created in InitializeComponent have text only. This
			// check skips them until FillList replaces them with real rows.
			if (lvRodzajlRozliczen.SelectedItems[0].SubItems.Count > 1)
			{
				id_rodzaju  = System.Convert.ToInt32(lvRodzajlRozliczen.SelectedItems[0].SubItems[2].Text);
				nazwa_rodzaju = lvRodzajlRozliczen.SelectedItems[0].SubItems[1].Text;
                id_typu_okresu = System.Convert.ToInt32(lvRodzajlRozliczen.SelectedItems[0].SubItems[5].Text);
				// c_dla "o" lists persons and "f" lists companies, ignoring case. Any other value,
				// including the empty text of a null, asks the user: Yes lists persons, while No
				// or Cancel list companies.
				if (lvRodzajlRozliczen.SelectedItems[0].SubItems[3].Text.ToLower() == "o")
				{
					cmpListaKlientow.Visible = true;
					cmpListaKlientow.GetDbList();
					cmpListaFirm.Visible = false;
                    cmpListaFirm.lvFirmy.Items.Clear();
				}
				else if (lvRodzajlRozliczen.SelectedItems[0].SubItems[3].Text.ToLower() == "f")
				{
					cmpListaKlientow.Visible = false;
					cmpListaKlientow.lvKlienci.Items.Clear();
					cmpListaFirm.Visible = true;
					cmpListaFirm.GetDbList();
				}
                else
                {
                    if (MessageBox.Show("Dla osoby zaznacz \"Tak\" dla firmy \"Nie\"", "Deklaracja dla osoby/firmy",
                                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        cmpListaKlientow.Visible = true;
                        cmpListaKlientow.GetDbList();
                        cmpListaFirm.Visible = false;
                        cmpListaFirm.lvFirmy.Items.Clear();
                    }
                    else
                    {
                        cmpListaKlientow.Visible = false;
                        cmpListaKlientow.lvKlienci.Items.Clear();
                        cmpListaFirm.Visible = true;
                        cmpListaFirm.GetDbList();
                    }
                }
                // The version is looked up for the chosen type at the end date that MaxDataDo
                // derives from the period type and dt.
                id_wersji = Wspolne.GetWersja(id_rodzaju, Wspolne.MaxDataDo(id_typu_okresu, dt));
			}
		}//SelectedIndexChanged

        private void RodzajChanged(string co)
        {
        }

        /// <summary>
        /// Oswieza liste klientow
        /// </summary>
        /// <param name="id_klienta"></param>
        public void OdswierzKlientow(int id_klienta)
		{
			// Reloads persons and selects every item whose Tag equals the id; each item's Tag must
			// hold an int for the cast to succeed. The return list then follows through
			// KlientChanged.
			cmpListaKlientow.GetDbList();
			foreach (ListViewItem lvi in cmpListaKlientow.lvKlienci.Items)
			{
				if ((int)lvi.Tag == id_klienta) lvi.Selected = true;
			}
			KlientChanged(id_klienta);
		}//OdswierzKlientow

        /// <summary>
        /// Oswieza liste firm
        /// </summary>
        /// <param name="id_firmy"></param>
        public void OdswierzFirmy(int id_firmy)
        {
            // Same as OdswierzKlientow, for the company list and FirmaChanged.
            cmpListaFirm.GetDbList();
            foreach (ListViewItem lvi in cmpListaFirm.lvFirmy.Items)
            {
                if ((int)lvi.Tag == id_firmy) lvi.Selected = true;
            }
            FirmaChanged(id_firmy);
        }//OdswierzFirmy

        /// <summary>
        /// Utworzenie listy rozliczen
        /// </summary>
        /// <param name="id"></param>
        public void KlientChanged(int id)
        {
            // An id of -1 clears the return list and the details for the person. The refilled
            // list has no return selected, so the return pane is cleared too.
            this.klient.Id = id;
            this.cmpListaRozliczen.IdKlienta = id;
            this.cmpListaRozliczen.GetDbList();
            this.cmpListaRozliczen.SetMenus();
            this.cmpListaRozliczen.ResetFilter();
            this.cmpListaKlientow.SetMenus();
            // The person detail pane receives the id unchanged, including -1.
            cmpWebBrowser2.ShowOsobaDetails(id);
            RozliczenieChanged(-1, -1);
        }//KlientChanged

        /// <summary>
        /// Utworzenie listy rozliczen
        /// </summary>
        /// <param name="id"></param>
        public void FirmaChanged(int id)
        {
            // An id of -1 clears the return list and the details for the company. The refilled
            // list has no return selected, so the return pane is cleared too.
            this.firma.Id = id;
            this.cmpListaRozliczen.IdFirmy = id;
            this.cmpListaRozliczen.GetDbList();
            this.cmpListaRozliczen.SetMenus();
            this.cmpListaRozliczen.ResetFilter();
            this.cmpListaFirm.SetMenus();
            // The company detail pane receives the id unchanged, including -1.
            cmpWebBrowser2.ShowFirmaDetails(id);
            RozliczenieChanged(-1, -1);
        }//FirmaChanged

        /// <summary>
        /// Rozliczenie wybrane z listy
        /// </summary>
        /// <param name="id"></param>
        /// <param name="id_edeklaracji"></param>
        public void RozliczenieChanged(int id, int id_edeklaracji)
        {
            // Every caller in this form passes -1, -1 to clear the return pane; other values come
            // from the return list control.
            cmpWebBrowser1.ShowRozliczenieDetails(id, id_edeklaracji);
        }

        /// <summary>
        /// Usuniecie klienta
        /// </summary>
        /// <param name="id"></param>
        public void DeleteKlient(string id)
        {
            // Delegates removal of the person with the given id to the KlientData object.
            this.klient.DeleteKlient(id);
        }//DeleteKlient

        /// <summary>
        /// Usuniecie firmy
        /// </summary>
        public void DeleteFirma()
        {
            // Takes no id and uses the company Id set by the last FirmaChanged call.
            this.firma.DeleteFirma();
        }//DeleteFirma

		/// <summary>
		/// wygaszenie wszystkich radiobuttonw podczas pokazywania opcji z menu
		/// </summary>
		protected void RedrawForm()
		{
			// Unchecks every module button. Each change raises CheckedChanged, but the handler
			// acts only when a button becomes checked, so nothing reloads.
			for (int i = 0; i < listaModulow.Count; i++)
			{
				RadioButton rb = (RadioButton)listaModulow[i];
				rb.Checked = false;
			}
		}//RedrawForm

		#region Destruktor
		/// <summary>
		/// Wyczyszczenie zasobow.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Frees the designer's component container (image lists, tooltip, main menu) and then
			// the form itself.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Generated

		/// <summary>
		/// Wymagana metoda wsparcia projektanta - nie należy modyfikować
		/// jej zawartości w edytorze kodu.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Explorer));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("dsfdsf", 0);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("sdafsaf", 1);
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("asfasfasf", 2);
            this.menuGlowne = new System.Windows.Forms.MainMenu(this.components);
            this.menuPlik = new System.Windows.Forms.MenuItem();
            this.menuPlik_strona = new System.Windows.Forms.MenuItem();
            this.menuPlik_otworz = new System.Windows.Forms.MenuItem();
            this.menuPlik_zapisz = new System.Windows.Forms.MenuItem();
            this.menuPlik_drukuj = new System.Windows.Forms.MenuItem();
            this.menuPlik_zmien_haslo = new System.Windows.Forms.MenuItem();
            this.menuPlik_archiwum = new System.Windows.Forms.MenuItem();
            this.menuPlik_archiwum_zapisz = new System.Windows.Forms.MenuItem();
            this.menuPlik_archiwum_odtworz = new System.Windows.Forms.MenuItem();
            this.menuPlik_zakoncz = new System.Windows.Forms.MenuItem();
            this.menuDane = new System.Windows.Forms.MenuItem();
            this.menuDane_osoby = new System.Windows.Forms.MenuItem();
            this.menuDane_firmy = new System.Windows.Forms.MenuItem();
            this.menuDane_US = new System.Windows.Forms.MenuItem();
            this.menuDane_OPP = new System.Windows.Forms.MenuItem();
            this.menuDane_rozliczenia = new System.Windows.Forms.MenuItem();
            this.menuRozliczenia = new System.Windows.Forms.MenuItem();
            this.menuEdeklaracja = new System.Windows.Forms.MenuItem();
            this.menuEdeklaracja_utworz = new System.Windows.Forms.MenuItem();
            this.menuEdeklaracja_podpisz_autoryzuj = new System.Windows.Forms.MenuItem();
            this.menuEdeklaracja_wyslij = new System.Windows.Forms.MenuItem();
            this.menuEdeklaracja_pobierzupo = new System.Windows.Forms.MenuItem();
            this.menuWidok = new System.Windows.Forms.MenuItem();
            this.menuWidok_pokazmoduly = new System.Windows.Forms.MenuItem();
            this.menuWidok_pokazszczegolypodglad = new System.Windows.Forms.MenuItem();
            this.menuWidok_filtruj = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_sprawdz = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_importuj = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_importuj_identyfikacyjne = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_importuj_finansowe = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_eksportuj = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_seryjne = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_seryjne_generuj = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_seryjne_drukuj = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_seryjne_UBD = new System.Windows.Forms.MenuItem();
            this.menuNarzedzia_opcje = new System.Windows.Forms.MenuItem();
            this.menuPomoc = new System.Windows.Forms.MenuItem();
            this.menuPomoc_tematy = new System.Windows.Forms.MenuItem();
            this.menuPomoc_opinia = new System.Windows.Forms.MenuItem();
            this.menuPomoc_informacje = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.panelPrawy = new System.Windows.Forms.Panel();
            this.panelPrawyBottom = new System.Windows.Forms.Panel();
            this.cmpWebBrowser1 = new cmpWebBrowser();
            this.splitterInfo2 = new System.Windows.Forms.Splitter();
            this.panelPrawyTop = new System.Windows.Forms.Panel();
            this.cmpListaRozliczen = new cmpListaRozliczen();
            this.imageList3 = new System.Windows.Forms.ImageList(this.components);
            this.imagesToolBar = new System.Windows.Forms.ImageList(this.components);
            this.panelSrodkowy = new System.Windows.Forms.Panel();
            this.panelSrodkowyBottom = new System.Windows.Forms.Panel();
            this.cmpWebBrowser2 = new cmpWebBrowser();
            this.splitterInfo1 = new System.Windows.Forms.Splitter();
            this.panelSrodkowyTop = new System.Windows.Forms.Panel();
            this.cmpListaKlientow = new cmpListaKlientow();
            this.cmpListaFirm = new cmpListaFirm();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lvRodzajlRozliczen = new System.Windows.Forms.ListView();
            this.panelLewy = new System.Windows.Forms.Panel();
            this.panelLewyTop = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.labelModul = new System.Windows.Forms.Label();
            this.panelGlowny = new System.Windows.Forms.Panel();
            this.splitter_srodkowy = new System.Windows.Forms.Splitter();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.splitterModul = new System.Windows.Forms.Splitter();
            this.SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.panelPrawy.SuspendLayout();
            this.panelPrawyBottom.SuspendLayout();
            this.panelPrawyTop.SuspendLayout();
            this.panelSrodkowy.SuspendLayout();
            this.panelSrodkowyBottom.SuspendLayout();
            this.panelSrodkowyTop.SuspendLayout();
            this.panelLewy.SuspendLayout();
            this.panelLewyTop.SuspendLayout();
            this.panelGlowny.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuGlowne
            // 
            this.menuGlowne.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuPlik,
            this.menuDane,
            this.menuRozliczenia,
            this.menuEdeklaracja,
            this.menuWidok,
            this.menuNarzedzia,
            this.menuPomoc,
            this.menuItem1});
            // 
            // menuPlik
            // 
            this.menuPlik.Index = 0;
            this.menuPlik.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuPlik_strona,
            this.menuPlik_otworz,
            this.menuPlik_zapisz,
            this.menuPlik_drukuj,
            this.menuPlik_zmien_haslo,
            this.menuPlik_archiwum,
            this.menuPlik_zakoncz});
            this.menuPlik.Text = "Plik";
            // 
            // menuPlik_strona
            // 
            this.menuPlik_strona.Index = 0;
            this.menuPlik_strona.Text = "_Strona głowna";
            this.menuPlik_strona.Visible = false;
            this.menuPlik_strona.Click += new System.EventHandler(this.menuPlik_strona_Click);
            // 
            // menuPlik_otworz
            // 
            this.menuPlik_otworz.Index = 1;
            this.menuPlik_otworz.Text = "Otwórz z pliku";
            this.menuPlik_otworz.Click += new System.EventHandler(this.menuPlik_otworz_Click);
            // 
            // menuPlik_zapisz
            // 
            this.menuPlik_zapisz.Enabled = false;
            this.menuPlik_zapisz.Index = 2;
            this.menuPlik_zapisz.Text = "Zapisz jako plik";
            this.menuPlik_zapisz.Click += new System.EventHandler(this.menuPlik_zapisz_Click);
            // 
            // menuPlik_drukuj
            // 
            this.menuPlik_drukuj.Enabled = false;
            this.menuPlik_drukuj.Index = 3;
            this.menuPlik_drukuj.Text = "Drukuj";
            this.menuPlik_drukuj.Click += new System.EventHandler(this.menuPlik_drukuj_Click);
            // 
            // menuPlik_zmien_haslo
            // 
            this.menuPlik_zmien_haslo.Index = 4;
            this.menuPlik_zmien_haslo.Text = "Zmień hasło dostępu";
            this.menuPlik_zmien_haslo.Click += new System.EventHandler(this.menuPlik_zmien_haslo_Click);
            // 
            // menuPlik_archiwum
            // 
            this.menuPlik_archiwum.Index = 5;
            this.menuPlik_archiwum.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuPlik_archiwum_zapisz,
            this.menuPlik_archiwum_odtworz});
            this.menuPlik_archiwum.Text = "Archiwum";
            // 
            // menuPlik_archiwum_zapisz
            // 
            this.menuPlik_archiwum_zapisz.Index = 0;
            this.menuPlik_archiwum_zapisz.Text = "Zapisz";
            this.menuPlik_archiwum_zapisz.Click += new System.EventHandler(this.menuPlik_archiwum_zapisz_Click);
            // 
            // menuPlik_archiwum_odtworz
            // 
            this.menuPlik_archiwum_odtworz.Index = 1;
            this.menuPlik_archiwum_odtworz.Text = "Odtwórz";
            this.menuPlik_archiwum_odtworz.Click += new System.EventHandler(this.menuPlik_archiwum_odtworz_Click);
            // 
            // menuPlik_zakoncz
            // 
            this.menuPlik_zakoncz.Index = 6;
            this.menuPlik_zakoncz.Text = "Zakończ";
            this.menuPlik_zakoncz.Click += new System.EventHandler(this.menuPlik_zakoncz_Click);
            // 
            // menuDane
            // 
            this.menuDane.Index = 1;
            this.menuDane.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuDane_osoby,
            this.menuDane_firmy,
            this.menuDane_US,
            this.menuDane_OPP,
            this.menuDane_rozliczenia});
            this.menuDane.Text = "Dane";
            this.menuDane.Click += new System.EventHandler(this.menuDane_Click);
            // 
            // menuDane_osoby
            // 
            this.menuDane_osoby.Index = 0;
            this.menuDane_osoby.Text = "Osoby";
            this.menuDane_osoby.Click += new System.EventHandler(this.menuDane_osoby_Click);
            // 
            // menuDane_firmy
            // 
            this.menuDane_firmy.Index = 1;
            this.menuDane_firmy.Text = "Firmy";
            this.menuDane_firmy.Click += new System.EventHandler(this.menuDane_firmy_Click);
            // 
            // menuDane_US
            // 
            this.menuDane_US.Index = 2;
            this.menuDane_US.Text = "Urzędy skarbowe";
            this.menuDane_US.Visible = false;
            this.menuDane_US.Click += new System.EventHandler(this.menuDane_US_Click);
            // 
            // menuDane_OPP
            // 
            this.menuDane_OPP.Index = 3;
            this.menuDane_OPP.Text = "OPP";
            this.menuDane_OPP.Visible = false;
            this.menuDane_OPP.Click += new System.EventHandler(this.menuDane_OPP_Click);
            // 
            // menuDane_rozliczenia
            // 
            this.menuDane_rozliczenia.Index = 4;
            this.menuDane_rozliczenia.Text = "Rozliczenia";
            this.menuDane_rozliczenia.Visible = false;
            this.menuDane_rozliczenia.Click += new System.EventHandler(this.menuDane_rozliczenia_Click);
            // 
            // menuRozliczenia
            // 
            this.menuRozliczenia.Index = 2;
            this.menuRozliczenia.Text = "Rozliczenia";
            this.menuRozliczenia.Click += new System.EventHandler(this.menuRozliczenia_Click);
            // 
            // menuEdeklaracja
            // 
            this.menuEdeklaracja.Index = 3;
            this.menuEdeklaracja.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuEdeklaracja_utworz,
            this.menuEdeklaracja_podpisz_autoryzuj,
            this.menuEdeklaracja_wyslij,
            this.menuEdeklaracja_pobierzupo});
            this.menuEdeklaracja.Text = "E-deklaracja";
            this.menuEdeklaracja.Click += new System.EventHandler(this.menuEdeklaracja_Click);
            // 
            // menuEdeklaracja_utworz
            // 
            this.menuEdeklaracja_utworz.Enabled = false;
            this.menuEdeklaracja_utworz.Index = 0;
            this.menuEdeklaracja_utworz.Text = "Utwórz";
            this.menuEdeklaracja_utworz.Click += new System.EventHandler(this.menuEdeklaracja_utworz_Click);
            // 
            // menuEdeklaracja_podpisz_autoryzuj
            // 
            this.menuEdeklaracja_podpisz_autoryzuj.Enabled = false;
            this.menuEdeklaracja_podpisz_autoryzuj.Index = 1;
            this.menuEdeklaracja_podpisz_autoryzuj.Text = "Podpisz/autoryzuj";
            this.menuEdeklaracja_podpisz_autoryzuj.Click += new System.EventHandler(this.menuEdeklaracja_podpisz_autoryzuj_Click);
            // 
            // menuEdeklaracja_wyslij
            // 
            this.menuEdeklaracja_wyslij.Enabled = false;
            this.menuEdeklaracja_wyslij.Index = 2;
            this.menuEdeklaracja_wyslij.Text = "Wyślij";
            this.menuEdeklaracja_wyslij.Click += new System.EventHandler(this.menuEdeklaracja_wyslij_Click);
            // 
            // menuEdeklaracja_pobierzupo
            // 
            this.menuEdeklaracja_pobierzupo.Enabled = false;
            this.menuEdeklaracja_pobierzupo.Index = 3;
            this.menuEdeklaracja_pobierzupo.Text = "Pobierz UPO";
            this.menuEdeklaracja_pobierzupo.Click += new System.EventHandler(this.menuEdeklaracja_pobierzupo_Click);
            // 
            // menuWidok
            // 
            this.menuWidok.Index = 4;
            this.menuWidok.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuWidok_pokazmoduly,
            this.menuWidok_pokazszczegolypodglad,
            this.menuWidok_filtruj});
            this.menuWidok.Text = "Widok";
            // 
            // menuWidok_pokazmoduly
            // 
            this.menuWidok_pokazmoduly.Checked = true;
            this.menuWidok_pokazmoduly.Index = 0;
            this.menuWidok_pokazmoduly.Text = "Pokaż moduły";
            this.menuWidok_pokazmoduly.Click += new System.EventHandler(this.menuWidok_pokazmoduly_Click);
            // 
            // menuWidok_pokazszczegolypodglad
            // 
            this.menuWidok_pokazszczegolypodglad.Checked = true;
            this.menuWidok_pokazszczegolypodglad.Index = 1;
            this.menuWidok_pokazszczegolypodglad.Text = "Pokaż szczegóły/podgląd";
            this.menuWidok_pokazszczegolypodglad.Click += new System.EventHandler(this.menuWidok_pokazszczegolypodglad_Click);
            // 
            // menuWidok_filtruj
            // 
            this.menuWidok_filtruj.Index = 2;
            this.menuWidok_filtruj.Text = "Filtruj";
            this.menuWidok_filtruj.Visible = false;
            this.menuWidok_filtruj.Click += new System.EventHandler(this.menuWidok_filtruj_Click);
            // 
            // menuNarzedzia
            // 
            this.menuNarzedzia.Index = 5;
            this.menuNarzedzia.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNarzedzia_sprawdz,
            this.menuNarzedzia_importuj,
            this.menuNarzedzia_eksportuj,
            this.menuNarzedzia_seryjne,
            this.menuNarzedzia_opcje});
            this.menuNarzedzia.Text = "Narzędzia";
            // 
            // menuNarzedzia_sprawdz
            // 
            this.menuNarzedzia_sprawdz.Index = 0;
            this.menuNarzedzia_sprawdz.Text = "Sprawdź aktualizacje";
            this.menuNarzedzia_sprawdz.Click += new System.EventHandler(this.menuNarzedzia_sprawdz_Click);
            // 
            // menuNarzedzia_importuj
            // 
            this.menuNarzedzia_importuj.Enabled = false;
            this.menuNarzedzia_importuj.Index = 1;
            this.menuNarzedzia_importuj.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNarzedzia_importuj_identyfikacyjne,
            this.menuNarzedzia_importuj_finansowe});
            this.menuNarzedzia_importuj.Text = "Importuj dane";
            this.menuNarzedzia_importuj.Click += new System.EventHandler(this.menuNarzedzia_importuj_Click);
            // 
            // menuNarzedzia_importuj_identyfikacyjne
            // 
            this.menuNarzedzia_importuj_identyfikacyjne.Index = 0;
            this.menuNarzedzia_importuj_identyfikacyjne.Text = "Identyfikacyjne";
            this.menuNarzedzia_importuj_identyfikacyjne.Click += new System.EventHandler(this.menuNarzedzia_importuj_identyfikacyjne_Click);
            // 
            // menuNarzedzia_importuj_finansowe
            // 
            this.menuNarzedzia_importuj_finansowe.Index = 1;
            this.menuNarzedzia_importuj_finansowe.Text = "Finansowe";
            this.menuNarzedzia_importuj_finansowe.Click += new System.EventHandler(this.menuNarzedzia_importuj_finansowe_Click);
            // 
            // menuNarzedzia_eksportuj
            // 
            this.menuNarzedzia_eksportuj.Enabled = false;
            this.menuNarzedzia_eksportuj.Index = 2;
            this.menuNarzedzia_eksportuj.Text = "Eksportuj dane identyfikacyjne";
            this.menuNarzedzia_eksportuj.Click += new System.EventHandler(this.menuNarzedzia_eksportuj_Click);
            // 
            // menuNarzedzia_seryjne
            // 
            this.menuNarzedzia_seryjne.Enabled = false;
            this.menuNarzedzia_seryjne.Index = 3;
            this.menuNarzedzia_seryjne.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNarzedzia_seryjne_generuj,
            this.menuNarzedzia_seryjne_drukuj,
            this.menuNarzedzia_seryjne_UBD});
            this.menuNarzedzia_seryjne.Text = "Deklaracje seryjne";
            // 
            // menuNarzedzia_seryjne_generuj
            // 
            this.menuNarzedzia_seryjne_generuj.Index = 0;
            this.menuNarzedzia_seryjne_generuj.Text = "Generuj";
            this.menuNarzedzia_seryjne_generuj.Click += new System.EventHandler(this.menuNarzedzia_seryjne_generuj_Click);
            // 
            // menuNarzedzia_seryjne_drukuj
            // 
            this.menuNarzedzia_seryjne_drukuj.Index = 1;
            this.menuNarzedzia_seryjne_drukuj.Text = "Drukuj";
            this.menuNarzedzia_seryjne_drukuj.Click += new System.EventHandler(this.menuNarzedzia_seryjne_drukuj_Click);
            // 
            // menuNarzedzia_seryjne_UBD
            // 
            this.menuNarzedzia_seryjne_UBD.Index = 2;
            this.menuNarzedzia_seryjne_UBD.Text = "Wyślij do UBD";
            this.menuNarzedzia_seryjne_UBD.Visible = false;
            this.menuNarzedzia_seryjne_UBD.Click += new System.EventHandler(this.menuNarzedzia_seryjne_UBD_Click);
            // 
            // menuNarzedzia_opcje
            // 
            this.menuNarzedzia_opcje.Index = 4;
            this.menuNarzedzia_opcje.Text = "Opcje";
            this.menuNarzedzia_opcje.Click += new System.EventHandler(this.menuNarzedzia_opcje_Click);
            // 
            // menuPomoc
            // 
            this.menuPomoc.Index = 6;
            this.menuPomoc.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuPomoc_tematy,
            this.menuPomoc_opinia,
            this.menuPomoc_informacje});
            this.menuPomoc.Text = "Pomoc";
            // 
            // menuPomoc_tematy
            // 
            this.menuPomoc_tematy.Index = 0;
            this.menuPomoc_tematy.Text = "Tematy pomocy";
            this.menuPomoc_tematy.Click += new System.EventHandler(this.menuPomoc_tematy_Click);
            // 
            // menuPomoc_opinia
            // 
            this.menuPomoc_opinia.Index = 1;
            this.menuPomoc_opinia.Text = "Opinia o programie";
            this.menuPomoc_opinia.Visible = false;
            this.menuPomoc_opinia.Click += new System.EventHandler(this.menuPomoc_opinia_Click);
            // 
            // menuPomoc_informacje
            // 
            this.menuPomoc_informacje.Index = 2;
            this.menuPomoc_informacje.Text = "Jupiter - informacje";
            this.menuPomoc_informacje.Click += new System.EventHandler(this.menuPomoc_informacje_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 7;
            this.menuItem1.Text = "Test";
            this.menuItem1.Visible = false;
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.White;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            // 
            // panelPrawy
            // 
            this.panelPrawy.BackColor = System.Drawing.SystemColors.Control;
            this.panelPrawy.Controls.Add(this.panelPrawyBottom);
            this.panelPrawy.Controls.Add(this.splitterInfo2);
            this.panelPrawy.Controls.Add(this.panelPrawyTop);
            this.panelPrawy.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPrawy.Location = new System.Drawing.Point(355, 0);
            this.panelPrawy.Name = "panelPrawy";
            this.panelPrawy.Size = new System.Drawing.Size(426, 198);
            this.panelPrawy.TabIndex = 12;
            // 
            // panelPrawyBottom
            // 
            this.panelPrawyBottom.BackColor = System.Drawing.SystemColors.Control;
            this.panelPrawyBottom.Controls.Add(this.cmpWebBrowser1);
            this.panelPrawyBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPrawyBottom.Location = new System.Drawing.Point(0, 411);
            this.panelPrawyBottom.Name = "panelPrawyBottom";
            this.panelPrawyBottom.Size = new System.Drawing.Size(426, 0);
            this.panelPrawyBottom.TabIndex = 16;
            // 
            // cmpWebBrowser1
            // 
            this.cmpWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmpWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.cmpWebBrowser1.Name = "cmpWebBrowser1";
            this.cmpWebBrowser1.Size = new System.Drawing.Size(426, 0);
            this.cmpWebBrowser1.TabIndex = 0;
            // 
            // splitterInfo2
            // 
            this.splitterInfo2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitterInfo2.Location = new System.Drawing.Point(0, 408);
            this.splitterInfo2.MinExtra = 100;
            this.splitterInfo2.MinSize = 100;
            this.splitterInfo2.Name = "splitterInfo2";
            this.splitterInfo2.Size = new System.Drawing.Size(426, 3);
            this.splitterInfo2.TabIndex = 7;
            this.splitterInfo2.TabStop = false;
            // 
            // panelPrawyTop
            // 
            this.panelPrawyTop.Controls.Add(this.cmpListaRozliczen);
            this.panelPrawyTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPrawyTop.Location = new System.Drawing.Point(0, 0);
            this.panelPrawyTop.Name = "panelPrawyTop";
            this.panelPrawyTop.Size = new System.Drawing.Size(426, 408);
            this.panelPrawyTop.TabIndex = 15;
            // 
            // cmpListaRozliczen
            // 
            this.cmpListaRozliczen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmpListaRozliczen.IdFirmy = -1;
            this.cmpListaRozliczen.IdKlienta = -1;
            this.cmpListaRozliczen.Location = new System.Drawing.Point(0, 0);
            this.cmpListaRozliczen.Name = "cmpListaRozliczen";
            this.cmpListaRozliczen.OknoMotoru = null;
            this.cmpListaRozliczen.Size = new System.Drawing.Size(426, 408);
            this.cmpListaRozliczen.TabIndex = 0;
            // 
            // imageList3
            // 
            this.imageList3.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList3.ImageStream")));
            this.imageList3.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList3.Images.SetKeyName(0, "");
            this.imageList3.Images.SetKeyName(1, "");
            this.imageList3.Images.SetKeyName(2, "");
            // 
            // imagesToolBar
            // 
            this.imagesToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesToolBar.ImageStream")));
            this.imagesToolBar.TransparentColor = System.Drawing.Color.Silver;
            this.imagesToolBar.Images.SetKeyName(0, "");
            this.imagesToolBar.Images.SetKeyName(1, "");
            this.imagesToolBar.Images.SetKeyName(2, "");
            this.imagesToolBar.Images.SetKeyName(3, "");
            this.imagesToolBar.Images.SetKeyName(4, "");
            this.imagesToolBar.Images.SetKeyName(5, "");
            this.imagesToolBar.Images.SetKeyName(6, "");
            this.imagesToolBar.Images.SetKeyName(7, "");
            this.imagesToolBar.Images.SetKeyName(8, "");
            this.imagesToolBar.Images.SetKeyName(9, "");
            this.imagesToolBar.Images.SetKeyName(10, "");
            this.imagesToolBar.Images.SetKeyName(11, "");
            this.imagesToolBar.Images.SetKeyName(12, "");
            this.imagesToolBar.Images.SetKeyName(13, "");
            this.imagesToolBar.Images.SetKeyName(14, "");
            this.imagesToolBar.Images.SetKeyName(15, "");
            this.imagesToolBar.Images.SetKeyName(16, "");
            this.imagesToolBar.Images.SetKeyName(17, "");
            this.imagesToolBar.Images.SetKeyName(18, "");
            this.imagesToolBar.Images.SetKeyName(19, "");
            // 
            // panelSrodkowy
            // 
            this.panelSrodkowy.BackColor = System.Drawing.SystemColors.Window;
            this.panelSrodkowy.Controls.Add(this.panelSrodkowyBottom);
            this.panelSrodkowy.Controls.Add(this.splitterInfo1);
            this.panelSrodkowy.Controls.Add(this.panelSrodkowyTop);
            this.panelSrodkowy.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelSrodkowy.Location = new System.Drawing.Point(0, 0);
            this.panelSrodkowy.Name = "panelSrodkowy";
            this.panelSrodkowy.Size = new System.Drawing.Size(352, 198);
            this.panelSrodkowy.TabIndex = 10;
            // 
            // panelSrodkowyBottom
            // 
            this.panelSrodkowyBottom.BackColor = System.Drawing.SystemColors.Control;
            this.panelSrodkowyBottom.Controls.Add(this.cmpWebBrowser2);
            this.panelSrodkowyBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSrodkowyBottom.Location = new System.Drawing.Point(0, 411);
            this.panelSrodkowyBottom.Name = "panelSrodkowyBottom";
            this.panelSrodkowyBottom.Size = new System.Drawing.Size(352, 0);
            this.panelSrodkowyBottom.TabIndex = 17;
            // 
            // cmpWebBrowser2
            // 
            this.cmpWebBrowser2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmpWebBrowser2.Location = new System.Drawing.Point(0, 0);
            this.cmpWebBrowser2.Name = "cmpWebBrowser2";
            this.cmpWebBrowser2.Size = new System.Drawing.Size(352, 0);
            this.cmpWebBrowser2.TabIndex = 2;
            // 
            // splitterInfo1
            // 
            this.splitterInfo1.BackColor = System.Drawing.SystemColors.Control;
            this.splitterInfo1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitterInfo1.Location = new System.Drawing.Point(0, 408);
            this.splitterInfo1.Name = "splitterInfo1";
            this.splitterInfo1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.splitterInfo1.Size = new System.Drawing.Size(352, 3);
            this.splitterInfo1.TabIndex = 16;
            this.splitterInfo1.TabStop = false;
            // 
            // panelSrodkowyTop
            // 
            this.panelSrodkowyTop.BackColor = System.Drawing.SystemColors.Window;
            this.panelSrodkowyTop.Controls.Add(this.cmpListaKlientow);
            this.panelSrodkowyTop.Controls.Add(this.cmpListaFirm);
            this.panelSrodkowyTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSrodkowyTop.Location = new System.Drawing.Point(0, 0);
            this.panelSrodkowyTop.Name = "panelSrodkowyTop";
            this.panelSrodkowyTop.Size = new System.Drawing.Size(352, 408);
            this.panelSrodkowyTop.TabIndex = 15;
            // 
            // cmpListaKlientow
            // 
            this.cmpListaKlientow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmpListaKlientow.Location = new System.Drawing.Point(0, 0);
            this.cmpListaKlientow.Name = "cmpListaKlientow";
            this.cmpListaKlientow.Size = new System.Drawing.Size(352, 408);
            this.cmpListaKlientow.TabIndex = 1;
            this.cmpListaKlientow.Load += new System.EventHandler(this.cmpListaKlientow_Load);
            // 
            // cmpListaFirm
            // 
            this.cmpListaFirm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmpListaFirm.Location = new System.Drawing.Point(0, 0);
            this.cmpListaFirm.Name = "cmpListaFirm";
            this.cmpListaFirm.Size = new System.Drawing.Size(352, 408);
            this.cmpListaFirm.TabIndex = 0;
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "");
            this.imageList2.Images.SetKeyName(1, "");
            this.imageList2.Images.SetKeyName(2, "");
            this.imageList2.Images.SetKeyName(3, "");
            this.imageList2.Images.SetKeyName(4, "");
            // 
            // lvRodzajlRozliczen
            // 
            this.lvRodzajlRozliczen.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lvRodzajlRozliczen.HideSelection = false;
            this.lvRodzajlRozliczen.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3});
            this.lvRodzajlRozliczen.LargeImageList = this.imageList2;
            this.lvRodzajlRozliczen.Location = new System.Drawing.Point(-6, 92);
            this.lvRodzajlRozliczen.MultiSelect = false;
            this.lvRodzajlRozliczen.Name = "lvRodzajlRozliczen";
            this.lvRodzajlRozliczen.Size = new System.Drawing.Size(176, 146);
            this.lvRodzajlRozliczen.SmallImageList = this.imageList1;
            this.lvRodzajlRozliczen.TabIndex = 19;
            this.toolTip1.SetToolTip(this.lvRodzajlRozliczen, "Rodzaj rozliczenia");
            this.lvRodzajlRozliczen.UseCompatibleStateImageBehavior = false;
            this.lvRodzajlRozliczen.View = System.Windows.Forms.View.List;
            this.lvRodzajlRozliczen.SelectedIndexChanged += new System.EventHandler(this.lvRodzajlRozliczen_SelectedIndexChanged);
            this.lvRodzajlRozliczen.Click += new System.EventHandler(this.lvRodzajlRozliczen_Click);
            // 
            // panelLewy
            // 
            this.panelLewy.BackColor = System.Drawing.SystemColors.Control;
            this.panelLewy.Controls.Add(this.lvRodzajlRozliczen);
            this.panelLewy.Controls.Add(this.panelLewyTop);
            this.panelLewy.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLewy.Location = new System.Drawing.Point(0, 0);
            this.panelLewy.Name = "panelLewy";
            this.panelLewy.Size = new System.Drawing.Size(152, 198);
            this.panelLewy.TabIndex = 8;
            this.panelLewy.Layout += new System.Windows.Forms.LayoutEventHandler(this.panelLewy_Layout);
            // 
            // panelLewyTop
            // 
            this.panelLewyTop.BackColor = System.Drawing.SystemColors.Control;
            this.panelLewyTop.Controls.Add(this.label1);
            this.panelLewyTop.Controls.Add(this.dateTimePicker1);
            this.panelLewyTop.Controls.Add(this.labelModul);
            this.panelLewyTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelLewyTop.Location = new System.Drawing.Point(0, 0);
            this.panelLewyTop.Name = "panelLewyTop";
            this.panelLewyTop.Size = new System.Drawing.Size(152, 40);
            this.panelLewyTop.TabIndex = 16;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 20);
            this.label1.TabIndex = 3;
            this.label1.Text = "Data:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.CalendarTitleBackColor = System.Drawing.SystemColors.ControlDark;
            this.dateTimePicker1.Dock = System.Windows.Forms.DockStyle.Right;
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker1.Location = new System.Drawing.Point(68, 20);
            this.dateTimePicker1.MinDate = new System.DateTime(2004, 1, 1, 0, 0, 0, 0);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(84, 20);
            this.dateTimePicker1.TabIndex = 2;
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // labelModul
            // 
            this.labelModul.BackColor = System.Drawing.SystemColors.ControlDark;
            this.labelModul.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelModul.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.labelModul.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelModul.Location = new System.Drawing.Point(0, 0);
            this.labelModul.Name = "labelModul";
            this.labelModul.Size = new System.Drawing.Size(152, 20);
            this.labelModul.TabIndex = 0;
            this.labelModul.Text = "Moduł";
            this.labelModul.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelGlowny
            // 
            this.panelGlowny.BackColor = System.Drawing.SystemColors.Desktop;
            this.panelGlowny.Controls.Add(this.panelPrawy);
            this.panelGlowny.Controls.Add(this.splitter_srodkowy);
            this.panelGlowny.Controls.Add(this.panelSrodkowy);
            this.panelGlowny.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelGlowny.Location = new System.Drawing.Point(155, 0);
            this.panelGlowny.Name = "panelGlowny";
            this.panelGlowny.Size = new System.Drawing.Size(781, 198);
            this.panelGlowny.TabIndex = 13;
            // 
            // splitter_srodkowy
            // 
            this.splitter_srodkowy.BackColor = System.Drawing.SystemColors.Control;
            this.splitter_srodkowy.Location = new System.Drawing.Point(352, 0);
            this.splitter_srodkowy.Name = "splitter_srodkowy";
            this.splitter_srodkowy.Size = new System.Drawing.Size(3, 198);
            this.splitter_srodkowy.TabIndex = 15;
            this.splitter_srodkowy.TabStop = false;
            this.splitter_srodkowy.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_srodkowy_SplitterMoved);
            // 
            // splitterModul
            // 
            this.splitterModul.Location = new System.Drawing.Point(152, 0);
            this.splitterModul.Name = "splitterModul";
            this.splitterModul.Size = new System.Drawing.Size(3, 198);
            this.splitterModul.TabIndex = 15;
            this.splitterModul.TabStop = false;
            // 
            // SaveFileDialog
            // 
            this.SaveFileDialog.DefaultExt = "bac";
            this.SaveFileDialog.Filter = "Pliki archiwalne bazy danych|*.bac";
            this.SaveFileDialog.Title = "Zapisz bazę danych do pliku";
            // 
            // OpenFileDialog
            // 
            this.OpenFileDialog.Filter = "Pliki archiwalne bazy danych|*.bac";
            this.OpenFileDialog.Title = "Odtwórz bazę danych z pliku";
            // 
            // Explorer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(936, 198);
            this.Controls.Add(this.panelGlowny);
            this.Controls.Add(this.splitterModul);
            this.Controls.Add(this.panelLewy);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.menuGlowne;
            this.Name = "Explorer";
            this.Text = "Jupiter Pro";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Activated += new System.EventHandler(this.Explorer_Activated);
            this.Load += new System.EventHandler(this.Explorer_Load);
            this.panelPrawy.ResumeLayout(false);
            this.panelPrawyBottom.ResumeLayout(false);
            this.panelPrawyTop.ResumeLayout(false);
            this.panelSrodkowy.ResumeLayout(false);
            this.panelSrodkowyBottom.ResumeLayout(false);
            this.panelSrodkowyTop.ResumeLayout(false);
            this.panelLewy.ResumeLayout(false);
            this.panelLewyTop.ResumeLayout(false);
            this.panelGlowny.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region Zdarzenia

        /// <summary>
        /// modul rozliczen - wyczyszczenie panelu w prawej czesci okna
        /// </summary>
        private void menuItemModul_Click(object sender, System.EventArgs e)
        {
            // True when the person or company full view is open; PokazOsoby and PokazFirmy keep
            // these check marks.
            bool widok = this.menuDane.MenuItems[0].Checked || this.menuDane.MenuItems[1].Checked;
            this.SetDefaultView();
            // Clearing both marks makes the next Dane click open its view again instead of
            // toggling back.
            this.menuDane.MenuItems[0].Checked = false;
            this.menuDane.MenuItems[1].Checked = false;

            // Setting Checked raises rbModulRozliczen_CheckedChanged, which does the actual
            // switch. If no button has the menu text, only the default view is restored. Back from
            // a view to the module already checked, no event is raised, so the chosen type's list
            // is restored here as the views' second click does.
            for (int i = 0; i < listaModulow.Count; i++)
                if (((RadioButton)listaModulow[i]).Text == ((MenuItem)sender).Text)
                {
                    if (widok && ((RadioButton)listaModulow[i]).Checked)
                    {
                        lvRodzajlRozliczen_Click(this, e);
                        lvRodzajlRozliczen_SelectedIndexChanged(this, e);
                    }
                    ((RadioButton)listaModulow[i]).Checked = true;
                    return;
                }
        }//menuItemModul_Click

        /// <summary>
        /// wariant rozliczen - wyczyszczenie panelu w prawej czesci okna
        /// </summary>
        private void menuItemWariant_Click(object sender, System.EventArgs e)
        {
            // Same view bookkeeping as menuItemModul_Click: remember whether a full view was open,
            // restore the three columns and clear both Dane marks.
            bool widok = this.menuDane.MenuItems[0].Checked || this.menuDane.MenuItems[1].Checked;
            this.SetDefaultView();
            this.menuDane.MenuItems[0].Checked = false;
            this.menuDane.MenuItems[1].Checked = false;
            // Changing the selection raises lvRodzajlRozliczen_SelectedIndexChanged, which loads
            // the client or company list. Back from a view to the type already selected, no event
            // is raised, so the handler is run here.
            for (int i = 0; i < lvRodzajlRozliczen.Items.Count; i++)
            {
                // Submenu entries carry the list item texts (t_opis) that SetMenus copied, so the
                // match is by text. Every non-matching item is deselected.
                if (lvRodzajlRozliczen.Items[i].Text == ((MenuItem)sender).Text)
                {
                    if (widok && lvRodzajlRozliczen.Items[i].Selected) lvRodzajlRozliczen_SelectedIndexChanged(this, e);
                    lvRodzajlRozliczen.Items[i].Selected = true;
                }
                else
                {
                    lvRodzajlRozliczen.Items[i].Selected = false;
                }
            }
            if (panelLewy.Visible == false) SetMenus();
        }//menuItemWariant_Click

        /// <summary>
        /// Keeps the type list and every module button as wide as the left panel when the splitter
        /// resizes it. Left 0 replaces the designer's offset of -6.
        /// </summary>
        private void panelLewy_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            lvRodzajlRozliczen.Width = panelLewy.Width;
            lvRodzajlRozliczen.Left = 0;
            for (int i = 0; i < listaModulow.Count; i++)
            {
                ((RadioButton)listaModulow[i]).Width = panelLewy.Width;
            }
        }

        /// <summary>
        /// menu pokazuj cego/ukrywajcego panel z modulami rozliczen
        /// </summary>
        private void menuWidok_pokazmoduly_Click(object sender, System.EventArgs e)
        {
            // The check mark mirrors the panel's visibility, and the splitter is hidden and shown
            // together with the panel.
            if (((MenuItem)sender).Checked)
            {
                this.panelLewy.Visible = false;
                this.splitterModul.Visible = false;
                ((MenuItem)sender).Checked = false;
            }
            else
            {
                this.panelLewy.Visible = true;
                this.splitterModul.Visible = true;
                ((MenuItem)sender).Checked = true;
            }
        }//pokazuj/ukrywajacy panel z modulami

        /// <summary>
        /// menu pokazuj cego/ukrywajcego panel z info o programie
        /// </summary>
        private void menuWidok_pokazszczegolypodglad_Click(object sender, System.EventArgs e)
        {
            // When the details are hidden, the top panels switch to Fill and take the whole column
            // height. When they are shown again, the top panels dock to Top and the bottom panels
            // fill the rest.
            infoVisible = !infoVisible;
            ((MenuItem)sender).Checked = infoVisible;

            if (infoVisible)
            {
                this.panelSrodkowyTop.Dock = DockStyle.Top;
                this.panelSrodkowyBottom.Visible = true;
                this.splitterInfo1.Visible = true;
                this.panelPrawyTop.Dock = DockStyle.Top;
                this.panelPrawyBottom.Visible = true;
                this.splitterInfo2.Visible = true;
            }
            else
            {
                this.panelSrodkowyTop.Dock = DockStyle.Fill;
                this.panelSrodkowyBottom.Visible = false;
                this.splitterInfo1.Visible = false;
                this.panelPrawyTop.Dock = DockStyle.Fill;
                this.panelPrawyBottom.Visible = false;
                this.splitterInfo2.Visible = false;
            }
        }

        /// <summary>
        /// baza klientow
        /// </summary>
        private void menuDane_osoby_Click(object sender, System.EventArgs e)
        {
            // Toggles the full-window person view; PokazOsoby uses the menu item's check mark as
            // the state.
            PokazOsoby(sender, e);
        }//Rozliczenia_Klienci_Click

        /// <summary>
        /// urzedy skarbowe
        /// </summary>
        private void menuDane_US_Click(object sender, System.EventArgs e)
        {

        }//US_Click

        /// <summary>
        /// OPP
        /// </summary>
        private void menuDane_OPP_Click(object sender, System.EventArgs e)
        {

        }//OPP_Click

        /// <summary>
        /// Rozliczenia
        /// </summary>
        private void menuDane_rozliczenia_Click(object sender, System.EventArgs e)
        {
        }//Rozliczenia_Rozliczenia_Click

        /// <summary>
        /// Firmy
        /// </summary>
        private void menuDane_firmy_Click(object sender, System.EventArgs e)
        {
            // Toggles the full-window company view through PokazFirmy.
            PokazFirmy(sender, e);
        }//Rozliczenia_Firmy_Click

        /// <summary>
        /// Restores the three-column layout: the module panel, the middle panel docked left, and
        /// the return panel. It does not change which of the person or company lists is visible.
        /// </summary>
        private void SetDefaultView()
        {
            this.panelLewy.Visible = true;
            this.splitterModul.Visible = true;
            this.panelSrodkowy.Dock = DockStyle.Left;
            this.splitter_srodkowy.Visible = true;
            this.panelPrawy.Visible = true;
        }

        /// <summary>
        /// baza klientow
        /// </summary>
        private void PokazOsoby(object sender, System.EventArgs e)
        {
            // This toggles the view. A second click restores the default layout, reselects the
            // main declaration type and shows its list as choosing the type does. The
            // ColumnClickEventArgs only fills the EventArgs slot; the handlers ignore it.
            if (((MenuItem)sender).Checked)
            {
                // The layout is restored before the type list is re-read, because both handlers
                // below read the type list's current selection.
                SetDefaultView();
                ((MenuItem)sender).Checked = false;
                ColumnClickEventArgs drugi = new ColumnClickEventArgs(0);
                lvRodzajlRozliczen_Click(this, drugi);
                lvRodzajlRozliczen_SelectedIndexChanged(this, drugi);
            }
            else
            {
                // Full view: the module and return columns are hidden, and the middle column fills
                // the window.
                this.panelLewy.Visible = false;
                this.splitterModul.Visible = false;
                this.panelSrodkowy.Dock = DockStyle.Fill;
                this.splitter_srodkowy.Visible = false;
                this.panelPrawy.Visible = false;
                ((MenuItem)sender).Checked = true;
                // Only one Dane view is marked at a time, so the company mark is cleared.
                this.menuDane.MenuItems[1].Checked = false;
                // The company list is emptied as well as hidden, so it cannot show stale rows when
                // a later type chooses it again.
                this.cmpListaFirm.Visible = false;
                this.cmpListaFirm.lvFirmy.Items.Clear();
                this.cmpListaKlientow.Visible = true;
                this.cmpListaKlientow.GetDbList();
                // Zaznaczenie pierwszego elementu
                if (this.cmpListaKlientow.lvKlienci.Items.Count != 0)
                {
                    this.cmpListaKlientow.lvKlienci.Items[0].Selected = true;
                    this.cmpListaKlientow.lvKlienci.Select();
                }
            }
        }
        
        /// <summary>
        /// baza firm
        /// </summary>
        private void PokazFirmy(object sender, System.EventArgs e)
        {
            // Mirror of PokazOsoby for companies: a second click restores the layout and reloads
            // the chosen type's list, while the first click opens the full company list with its
            // first row selected.
            if (((MenuItem)sender).Checked)
            {
                SetDefaultView();
                ((MenuItem)sender).Checked = false;
                ColumnClickEventArgs drugi = new ColumnClickEventArgs(0);
                lvRodzajlRozliczen_Click(this, drugi);
                lvRodzajlRozliczen_SelectedIndexChanged(this, drugi);
            }
            else
            {
                this.panelLewy.Visible = false;
                this.splitterModul.Visible = false;
                this.panelSrodkowy.Dock = DockStyle.Fill;
                this.splitter_srodkowy.Visible = false;
                this.panelPrawy.Visible = false;
                ((MenuItem)sender).Checked = true;
                // Clears the person mark so that only the company view is marked.
                this.menuDane.MenuItems[0].Checked = false;
                cmpListaKlientow.Visible = false;
                cmpListaKlientow.lvKlienci.Items.Clear();
                cmpListaFirm.Visible = true;
                cmpListaFirm.GetDbList();
                // Zaznaczenie pierwszego elementu
                if (cmpListaFirm.lvFirmy.Items.Count != 0)
                {
                    cmpListaFirm.lvFirmy.Items[0].Selected = true;
                    cmpListaFirm.lvFirmy.Select();
                }
            }
        }//Explorer_PokazFirmy

		#region Abstrakcja



		/// <summary>
		/// Pomoc
		/// </summary>
        private void menuPomoc_tematy_Click(object sender, System.EventArgs e)
		{
            // The expert edition opens its own help file from the startup folder.
            string chmFile = (Explorer.bEXPERT ? "PomocExpert.chm" : "Pomoc.chm");
            // The viewer gets the path as it is (under Mono no backslash mapping), so it is joined for the system.
            Help.ShowHelp(this, System.IO.Path.Combine(Application.StartupPath, chmFile));
		}//Pomoc_Click

		/// <summary>
		/// Opinia
		/// </summary>
		private void menuPomoc_opinia_Click(object sender, System.EventArgs e)
		{
            // A new help window is created on every click and shown modally, with the page loaded
            // before ShowDialog.
            pomoc = new PomocFrm();
            pomoc.Width = 850;
            pomoc.Height = 1500;
            pomoc.Text = "Opinia o programie";
            pomoc.ShowHtmlPageNew("opinia_o_programie.html");
            pomoc.ShowDialog();
		}//Opinia_Click

		/// <summary>
		/// Informacje
		/// </summary>
		private void menuPomoc_informacje_Click(object sender, System.EventArgs e)
		{
			// The same About box as the splash, this time with its buttons visible and no timer
			// started.
			About aboutFrm= new About(MotorVersion);
			aboutFrm.ShowDialog();
		}//Informacje_Click

		/// <summary>
		/// Zamykanie programu
		/// </summary>
		private void menuPlik_zakoncz_Click(object sender, System.EventArgs e)
		{
			// Closing the main form ends Application.Run in Main, so the process exits.
			Close();
		}//Zamknij_Click

        private void dateTimePicker1_ValueChanged(object sender, System.EventArgs e)
        {
            // Order matters here. Init reads dt, and MoveRadios must run after Init. The rebuilt
            // buttons are all unchecked, so after a date change no module stays selected; the person,
            // company and return (with their panes and menus) are reset as choosing a module does.
            dt = dateTimePicker1.Value;
            Init();
            MoveRadios();
            SetMenus();
            // The three lists are emptied directly, because the rebuilt module column no longer
            // matches any of their rows.
            cmpListaKlientow.lvKlienci.Items.Clear();
            cmpListaFirm.lvFirmy.Items.Clear();
            cmpListaRozliczen.lvRozlicz.Items.Clear();
            KlientChanged(-1);
            FirmaChanged(-1);
        }

        /// <summary>
        /// ZApisz jako plik archiwalny
        /// </summary>
        private void menuPlik_archiwum_zapisz_Click(object sender, System.EventArgs e)
        {
            // Runs only when the user confirms a target file in the save dialog.
            if (DialogResult.OK == SaveFileDialog.ShowDialog())
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = Application.StartupPath + "\\SQLBackupRestore.exe";
                // The arguments are split on spaces, so spaces in the path are replaced by '#' to
                // keep the path a single argument. The password goes to the helper's standard input,
                // not its command line. The helper process is started but not waited for.
                info.Arguments = string.Format("{0} {1} {2} {3} {4}", Wspolne.GetServerName(), Wspolne.dataBaseName,
                    SaveFileDialog.FileName.Replace(" ", "#"), "sa", "backup");
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardInput = true;
                info.WorkingDirectory = Application.StartupPath;
                Process backupdb = new Process();
                backupdb.StartInfo = info;
                backupdb.Start();
                // One line with the password is written and then standard input is closed, so the
                // helper sees the end of its input.
                backupdb.StandardInput.WriteLine(Wspolne.GetPassword());
                backupdb.StandardInput.Close();
            }
        }

        /// <summary>
        /// Odtwórz z archiwum
        /// </summary>
        private void menuPlik_archiwum_odtworz_Click(object sender, System.EventArgs e)
        {
            // Runs only when the user picks a .bac file in the open dialog.
            if (DialogResult.OK == OpenFileDialog.ShowDialog())
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = Application.StartupPath + "\\SQLBackupRestore.exe";
                // The same argument layout and password input as the backup, with "restore" as the
                // mode. The window closes right after the process starts; the process is not waited
                // for.
                info.Arguments = string.Format("{0} {1} {2} {3} {4}", Wspolne.GetServerName(), Wspolne.dataBaseName,
                    OpenFileDialog.FileName.Replace(" ", "#"), "sa", "restore");
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardInput = true;
                info.WorkingDirectory = Application.StartupPath;
                Process restoredb = new Process();
                restoredb.StartInfo = info;
                restoredb.Start();
                restoredb.StandardInput.WriteLine(Wspolne.GetPassword());
                restoredb.StandardInput.Close();
                this.Close();
            }
        }

		/// <summary>
		/// sprawdza czy na serwerze jest najnowsza wersja programu
		/// </summary>
		private void menuNarzedzia_sprawdz_Click(object sender, System.EventArgs e)
		{
			// The program's version is added to the query string, and the page is opened by
			// starting a browser executable by name. No result is read back.
			string url = "https://www.vendor.example/?id=vendor/ver_check//sprawdz_wersje/ver.php&app=J25PRO&ver_klient=" + 
				Application.ProductVersion;
			System.Diagnostics.Process.Start("IExplore", url);
		}//Sprawdz_Click

        /// <summary>
        /// menu import
        /// </summary>
        private void menuPlik_otworz_Click(object sender, System.EventArgs e)
        {
            // Opening a return from a file is delegated to the return list control.
            cmpListaRozliczen.ImportujRozliczenie();
        }//menuPlik_otworz_Click

        /// <summary>
        /// menu export
        /// </summary>
        private void menuPlik_zapisz_Click(object sender, System.EventArgs e)
        {
            // Saving the selected return to a file is delegated to the return list control.
            cmpListaRozliczen.ExportujRozliczenie();
        }//menuPlik_zapisz_Click

        // dla eDeklaracji RPO
        private void menuEdeklaracja_utworz_Click(object sender, System.EventArgs e)
        {
            // The create, sign, send and fetch UPO menu items all call the same wizard on the
            // return list control.
            cmpListaRozliczen.EdeklaracjeWizzard();            
        }

        // dla eDeklaracji nieRPO
        private void menuEdeklaracja_wyslij_Click(object sender, System.EventArgs e)
        {
            cmpListaRozliczen.EdeklaracjeWizzard();
        }

        // pobierz UPO
        private void menuEdeklaracja_pobierzupo_Click(object sender, System.EventArgs e)
        {
            cmpListaRozliczen.EdeklaracjeWizzard();
        }

        // test
        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            
        }

        /// <summary>
        /// klikniecie na liscie rodzajow rozliczen w lewym panelu
        /// </summary>
        private void lvRodzajlRozliczen_Click(object sender, System.EventArgs e)
        {
            // Does nothing without a selection. It copies the type and period ids, then selects
            // every item with the same id and an empty attachment column, which is the main row
            // for that type. The menu and view handlers also call it with another sender, which is
            // ignored.
            if (lvRodzajlRozliczen.SelectedItems.Count != 0)
            {
                id_rodzaju = System.Convert.ToInt32(lvRodzajlRozliczen.SelectedItems[0].SubItems[2].Text);
                id_typu_okresu = System.Convert.ToInt32(lvRodzajlRozliczen.SelectedItems[0].SubItems[5].Text);
                lvRodzajlRozliczen.Focus();
                foreach (ListViewItem item in lvRodzajlRozliczen.Items)
                {
                    if (System.Convert.ToInt32(item.SubItems[2].Text) == id_rodzaju && item.SubItems[4].Text == "")
                    {
                        item.Selected = true;
                    }
                }
            }
        }//tbIkonkaListView_Click

        private void menuPlik_drukuj_Click(object sender, System.EventArgs e)
        {
            // Printing the selected return is delegated to the return list control.
            cmpListaRozliczen.DrukujRozliczenie();
        }

        /// <summary>
        /// eksperckie menu
        /// </summary>
        private void menuNarzedzia_opcje_Click(object sender, System.EventArgs e)
        {
            // The dialog opens with the current expert flag. The form is rebuilt only when the
            // user confirms and the flag actually changed.
            Reminder f = new Reminder();
            f.bExpert = bEXPERT;
            f.SetDemo(bEXPERT);
            if (System.Windows.Forms.DialogResult.OK == f.ShowDialog() && bEXPERT != f.bExpert)
            {
                bEXPERT = f.bExpert;
                this.Text = bEXPERT ? "Jupiter EXPERT" : "Jupiter PRO";
                if (Wspolne.DEMO)
                    this.Text += " DEMO";
                menuPomoc_informacje.Text = this.Text + " - informacje";
                // Same rebuild order as a date change. Afterwards no module is checked, the person
                // list is shown, the company list is emptied and both Ids are set to -1.
                Init();
                MoveRadios();
                SetMenus();
                cmpListaRozliczen.lvRozlicz.Items.Clear();
                cmpListaFirm.lvFirmy.Items.Clear();
                cmpListaFirm.Visible = false;
                this.firma.Id = -1;
                cmpListaKlientow.Visible = true;
                this.klient.Id = -1;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // When message WM_SHOWWINDOW arrives, a fresh Reminder is shown if its bShow is set. The
            // message is then always passed on to the base form.
            if( m.Msg == WM_SHOWWINDOW ) 
            {
                Reminder f = new Reminder();
                if (f.bShow) f.ShowDialog();
            }
            base.WndProc (ref m);
        }


        private void menuPlik_strona_Click(object sender, System.EventArgs e)
        {

        }

        private void menuListy_Click(object sender, System.EventArgs e)
        {

        }

        private void menuWidok_filtruj_Click(object sender, System.EventArgs e)
        {
            
        }

        private void menuNarzedzia_importuj_Click(object sender, System.EventArgs e)
        {

        }

        #endregion
        #region walka z toolbarem

		private void Explorer_Load(object sender, System.EventArgs e)
		{
		}//Explorer_Load


		/// <summary>
		/// Actions to import 'identyfication' datas to database
		/// </summary>
		private void menuNarzedzia_importuj_identyfikacyjne_Click(object sender, System.EventArgs e)
		{
			// Person import: the dialog is told the data kind, and when it returns OK the person
			// list is reloaded.
			ImportFromCsvFrm frm = new ImportFromCsvFrm();
			frm.Text = "Import danych osobowych";
			frm.rodzaj = "osobowe";			
			if (frm.ShowDialog(this) == DialogResult.OK)
			{
				//Aktualizacja bazy klientów
				cmpListaKlientow.GetDbList();
			}

		}//import_identyfikacyjne

		/// <summary>
		/// Actions to import 'finance' datas to database
		/// </summary>
		private void menuNarzedzia_importuj_finansowe_Click(object sender, System.EventArgs e)
		{
			// Finance import receives the current type and the selected company Id, which is -1
			// when none is chosen. When it returns OK, the person list is reloaded.
			ImportFromCsvFrm frm = new ImportFromCsvFrm();
			frm.Text = "Import danych finansowych";
			frm.rodzaj = "finansowe";
			frm.id_rodzaju_rozliczenia = this.id_rodzaju;
			frm.id_platnika = this.firma.Id;
			if (frm.ShowDialog(this) == DialogResult.OK)
			{
				//Aktualizacja bazy klientów
				cmpListaKlientow.GetDbList();
			}

		}//import_finansowe

        /// <summary>
        /// generowanie rozliczen seryjnych
        /// </summary>
        private void menuNarzedzia_seryjne_generuj_Click(object sender, System.EventArgs e)
        {
            string komunikat;
            // A serial run requires a selected company and one of the type ids checked below. In
            // every other case the shared message is shown with the "Generowanie" verb.
            if (this.firma.Id > 0)
            {
                if (id_rodzaju.Equals(16) || id_rodzaju.Equals(17) || id_rodzaju.Equals(18)) //deklaracja seryjna
                {
                    RozliczenieSeryjne f = new RozliczenieSeryjne(this.dt, id_rodzaju, nazwa_rodzaju, this.firma.Id, "generuj");
                    if (f.ShowDialog(this) == DialogResult.OK)
                    {
                        // After a confirmed run the return list is reloaded so the new returns
                        // appear.
                        cmpListaRozliczen.GetDbList();
                    }
                    return;
                }
            }
            komunikat = "Generowanie" + this.komunikat_deklaracje_seryjne;
            MessageBox.Show(komunikat, "Rozliczenia Seryjne");
        }//menuNarzedzia_seryjne_generuj_Click

        /// <summary>
        /// drukowanie rozliczen seryjnych
        /// </summary>
        private void menuNarzedzia_seryjne_drukuj_Click(object sender, System.EventArgs e)
        {
            string komunikat;
            if (this.firma.Id > 0)
            {
                // Same conditions as generation. Printing does not reload the return list
                // afterwards.
                if (id_rodzaju.Equals(16) || id_rodzaju.Equals(17) || id_rodzaju.Equals(18)) //deklaracja seryjna
                {
                    RozliczenieSeryjne f = new RozliczenieSeryjne(this.dt, id_rodzaju, nazwa_rodzaju, this.firma.Id, "drukuj");
                    f.ShowDialog(this);
                    return;
                }
            }
            komunikat = "Drukowanie" + this.komunikat_deklaracje_seryjne;
            MessageBox.Show(komunikat, "Rozliczenia Seryjne");
        }//menuNarzedzia_seryjne_drukuj_Click

        /// <summary>
        /// Eksporowanie danych identyfikacyjnych - zall CSV
        /// </summary>
        private void menuNarzedzia_eksportuj_Click(object sender, System.EventArgs e)
        {
            // The export dialog is shown modally and its result is not checked.
            ExportToCsvFrm frm = new ExportToCsvFrm();
            frm.Text = "Eksport danych do pliku";
            frm.ShowDialog(this);
        }//menuNarzedzia_eksportuj_Click

        private void menuEdeklaracja_Click(object sender, System.EventArgs e)
        {

        }

        private void Explorer_Activated(object sender, System.EventArgs e)
        {

        }

        private void menuEdeklaracja_podpisz_autoryzuj_Click(object sender, System.EventArgs e)
        {
            cmpListaRozliczen.EdeklaracjeWizzard();
        }

        private void splitter_srodkowy_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
        {

        }

        //
        // metoda jest na razie nieuzywana.
        //
        private static void GetVersionFromRegistry()
        {
            // Opens the registry key for the .NET Framework entry.
            using (RegistryKey ndpKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
            {
                // Only subkeys whose names start with "v" are read. A message shows the name and
                // Version, with SP appended when an SP value exists and Install is "1". A missing
                // Install value shows the name and version only.
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    if (versionKeyName.StartsWith("v"))
                    {
                        RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                        string version = (string)versionKey.GetValue("Version", "");
                        string sp = versionKey.GetValue("SP", "").ToString();
                        string install = versionKey.GetValue("Install", "").ToString();
                        if (install == "")
                        {
                            MessageBox.Show(versionKeyName + "  " + version, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                        else if (sp != "" && install == "1")
                        {
                            MessageBox.Show(versionKeyName + "  " + version + "  SP" + sp, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                        if (version == "")
                        {
                            // When the version key itself has no Version value, each of its
                            // subkeys is read with the same rules. A subkey with Install "1" and
                            // no SP also gets a message.
                            foreach (string subKeyName in versionKey.GetSubKeyNames())
                            {
                                RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                                version = (string)subKey.GetValue("Version", "");
                                if (version != "")
                                    sp = subKey.GetValue("SP", "").ToString();
                                install = subKey.GetValue("Install", "").ToString();
                                if (install == "")
                                {
                                    MessageBox.Show(versionKeyName + "  " + version, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                                else
                                    if (sp != "" && install == "1")
                                {
                                    MessageBox.Show(subKeyName + "  " + version + "  SP" + sp, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                                else if (install == "1")
                                {
                                    MessageBox.Show(subKeyName + "  " + version, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void menuDane_Click(object sender, System.EventArgs e)
        {
            
        }

        private void menuRozliczenia_Click(object sender, System.EventArgs e)
        {
            
        }

        private void cmpListaKlientow_Load(object sender, System.EventArgs e)
        {

        }

        private void menuNarzedzia_seryjne_UBD_Click(object sender, System.EventArgs e)
        {
            // Package sending starts only when more than one return is selected. A single
            // selection or no selection shows the explanation instead. The menu item is hidden in
            // the designer.
            if (this.cmpListaRozliczen.lvRozlicz.SelectedItems.Count > 1)
                this.cmpListaRozliczen.EdeklaracjeWysylkaPakietowa();
            else
            {
                string komunikat = "Generowanie e-deklaracji wielopozycyjnych dostępne jest dla deklaracji:" + Environment.NewLine +
                          "PIT-11" + Environment.NewLine +
                          "Proszę zaznaczyć więcej niż jedno rozliczenie PIT-11.";
                MessageBox.Show(komunikat, "E-deklaracje wielopozycyjne");
            }
        }

        private void menuPlik_zmien_haslo_Click(object sender, System.EventArgs e)
        {
            // The password dialog is shown modally with this form as owner, and its result is not
            // used.
            ZmienHasloDlg dlg = new ZmienHasloDlg();
            dlg.Text = "Zmień hasło dostępu";
            dlg.ShowDialog(this);
        }

        #endregion
        #endregion 
    }
}

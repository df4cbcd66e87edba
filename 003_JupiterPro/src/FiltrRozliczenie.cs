/*
 * Two modal dialogs used while working with tax settlements and declarations. FiltrRozliczenie
 * collects filter criteria: a declaration type loaded from the database, a period text and an
 * e-declaration status. It hands them back through public string fields once the caller's
 * ShowDialog returns. PodajOkres asks for the period of a new declaration. The caller sets dt_in
 * and rodzaj_in, calls Process to look up the period type and build the choices, shows the dialog,
 * and after OK reads dt_out_od, dt_out_do, nazwa_okresu and kod_okresu.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Filter dialog whose OK and Resetuj buttons both close it with DialogResult.OK. Resetuj
	/// differs only in leaving all three result fields empty.
	/// </summary>
	public class FiltrRozliczenie : System.Windows.Forms.Form
	{
		public System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		public System.Windows.Forms.Button button3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbOkres;
		public Kontrolki.ComboCtrl cmbDeklaracja;
		private System.Windows.Forms.Label label3;
		public Kontrolki.ComboCtrl cmbEDeklaracja;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
        /// <summary>
        /// Filter results, read by the caller after the dialog closes. They start empty and are
        /// written only by the OK and Resetuj click handlers, so Anuluj leaves them empty.
        /// </summary>
        public string sRodzajFilter = "";
        public string sOkresFilter = "";
        public string sEdeklaracjaFilter = "";

		/// <summary>
		/// Fills the declaration-type combo from the database and the e-declaration combo from a
		/// fixed list, then preselects the values passed in.
		/// </summary>
		public FiltrRozliczenie( int id_firmy, int id_klienta, string sRodzaj, string sOkres, string sEdeklaracja )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.tbOkres.Text = sOkres;

            string sSQL;
            System.Data.SqlClient.SqlCommand dc = null;
            System.Data.SqlClient.SqlDataReader dr = null;

            // polaczenie
            if ( DBAccess.Wspolne.IsConnOpen() )
            {
                System.Data.SqlClient.SqlConnection sc = DBAccess.Wspolne.GetConnection();
                // A null connection ends the constructor here, so the e-declaration combo is not
                // filled and neither initial selection is applied.
                if (sc == null)
                    return;
            // wczytanie itemow w tabeli
                try
                {
                    // Only declaration types that appear as a main declaration (no attachment id)
                    // and have no end-of-validity date are listed.
                    sSQL = "select r.id, r.t_nazwa from dbo.tRODZAJ_ROZLICZEN r, dbo.tDEKLARACJA_ZALACZNIK dz ";
                    sSQL += "WHERE ";
                    sSQL += "r.id = dz.id_deklaracja AND ";
                    sSQL += "dz.id_zalacznik is null AND ";
                    sSQL += "r.dt_obowiazuje_do is null AND ";
                    // With a client id above zero, the list has types marked 'o', types with no
                    // marking, and PIT-11 and PIT-40 by name; otherwise it has types marked 'f' or
                    // unmarked.
                    if ( id_klienta > 0 )
                        sSQL += "(r.c_dla = 'o' or r.c_dla is null or r.t_nazwa='PIT-11' or r.t_nazwa='PIT-40')";
                    else
                        sSQL += "(r.c_dla = 'f' or r.c_dla is null)";         
                         
                    dc = new System.Data.SqlClient.SqlCommand(sSQL, sc);
                    dr = dc.ExecuteReader();
                    // The fixed "wszystkie" entry goes ahead of the database names, so it is
                    // always the first item.
                    cmbDeklaracja.cb.Items.Add("wszystkie");
                    while (dr.Read())
                    {
                        int id = dr.GetInt32(0);
                        string sName = dr.GetString(1);
                        cmbDeklaracja.cb.Items.Add(sName);
                    }
                    dr.Close();
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    DBAccess.Wspolne.HandleException(e);
                }
                finally
                {
                    // Closes the reader when an exception skipped the normal Close above.
                    if (dr != null && dr.IsClosed == false)
                        dr.Close();
                }
            }
            // Runs even when the connection was not open and the list was not loaded.
            cmbDeklaracja.Value = sRodzaj;
            cmbEDeklaracja.cb.Items.Add("bez znaczenia");
            cmbEDeklaracja.cb.Items.Add("utworzona");
            cmbEDeklaracja.cb.Items.Add("podpisana");
            // Entries ending in an asterisk match the footnote shown in label4.
            cmbEDeklaracja.cb.Items.Add("przetwarzana*");
            cmbEDeklaracja.cb.Items.Add("złożona*");
            cmbEDeklaracja.cb.Items.Add("bez e-deklaracji");

            // An empty status from the caller selects "bez znaczenia".
            if ( sEdeklaracja.Equals("") )
            {
                cmbEDeklaracja.Value = "bez znaczenia";
            }
            else
            {
                cmbEDeklaracja.Value = sEdeklaracja;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tbOkres = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbDeklaracja = new Kontrolki.ComboCtrl();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbEDeklaracja = new Kontrolki.ComboCtrl();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(184, 130);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(273, 130);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "Anuluj";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button3.Location = new System.Drawing.Point(12, 130);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 2;
            this.button3.Text = "Resetuj";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(14, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "Rodzaj deklaracji:";
            // 
            // tbOkres
            // 
            this.tbOkres.BackColor = System.Drawing.Color.White;
            this.tbOkres.Location = new System.Drawing.Point(128, 42);
            this.tbOkres.Name = "tbOkres";
            this.tbOkres.Size = new System.Drawing.Size(220, 20);
            this.tbOkres.TabIndex = 12;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(14, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 16);
            this.label1.TabIndex = 11;
            this.label1.Text = "Okres:";
            // 
            // cmbDeklaracja
            // 
            this.cmbDeklaracja.BackColor = System.Drawing.SystemColors.Control;
            this.cmbDeklaracja.EditColor = System.Drawing.SystemColors.Window;
            this.cmbDeklaracja.Location = new System.Drawing.Point(128, 12);
            this.cmbDeklaracja.Name = "cmbDeklaracja";
            this.cmbDeklaracja.ReadOnly = false;
            this.cmbDeklaracja.Size = new System.Drawing.Size(220, 20);
            this.cmbDeklaracja.TabIndex = 13;
            this.cmbDeklaracja.Value = "";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(14, 76);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(99, 16);
            this.label3.TabIndex = 14;
            this.label3.Text = "E-deklaracje:";
            // 
            // cmbEDeklaracja
            // 
            this.cmbEDeklaracja.BackColor = System.Drawing.SystemColors.Control;
            this.cmbEDeklaracja.EditColor = System.Drawing.SystemColors.Window;
            this.cmbEDeklaracja.Location = new System.Drawing.Point(128, 72);
            this.cmbEDeklaracja.Name = "cmbEDeklaracja";
            this.cmbEDeklaracja.ReadOnly = false;
            this.cmbEDeklaracja.Size = new System.Drawing.Size(220, 20);
            this.cmbEDeklaracja.TabIndex = 15;
            this.cmbEDeklaracja.Value = "";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(125, 95);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(164, 16);
            this.label4.TabIndex = 16;
            this.label4.Text = "*/ statusy w trybie roboczym";
            // 
            // FiltrRozliczenie
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(362, 161);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cmbEDeklaracja);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbDeklaracja);
            this.Controls.Add(this.tbOkres);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FiltrRozliczenie";
            this.ShowInTaskbar = false;
            this.Text = "Filtr - rozliczenia";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Copies the current selections into the result fields; only the period text is trimmed.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            sRodzajFilter = this.cmbDeklaracja.Value;
            sOkresFilter = this.tbOkres.Text.Trim() ;
            sEdeklaracjaFilter = this.cmbEDeklaracja.Value;
        }

        /// <summary>
        /// Clears every filter; the button's DialogResult is OK, so the caller receives OK with
        /// three empty strings.
        /// </summary>
        private void button3_Click(object sender, System.EventArgs e)
        {
            sRodzajFilter = "";
            sOkresFilter = "";
            sEdeklaracjaFilter = "";
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
        }
	}







    /// <summary>
    /// Period picker for a new declaration. Process must run after dt_in and rodzaj_in are set and
    /// before the form is shown, because it fills cmbOkres or presets the date pickers according to
    /// the period type.
    /// </summary>
    public class PodajOkres : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// Period type code read from the database: 0 to 6 select a layout in Process, and -1
        /// stands for NULL.
        /// </summary>
        private int typ_okresu;
        /// <summary>
        /// Inputs: the reference date and the settlement type id, both set by the caller.
        /// </summary>
        public DateTime dt_in;
        public int rodzaj_in;
        /// <summary>
        /// Outputs, written by the Next button: period start and end, display name and period code
        /// ("D", "R", "K", "M" or "DD").
        /// </summary>
        public DateTime dt_out_od;
        public DateTime dt_out_do;
        public string nazwa_okresu;
        public string kod_okresu;
        private System.Windows.Forms.Panel pnlStep1;
        private System.Windows.Forms.ComboBox cmbOkres;
        private System.Windows.Forms.Label lblOd;
        private System.Windows.Forms.Label lblOkres;
        private System.Windows.Forms.Label lblDo;
        private System.Windows.Forms.DateTimePicker dateTimePicker2;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.RadioButton rbKwartal;
        private System.Windows.Forms.RadioButton rbMiesiac;

        /* private class klasa
         * Opis: Prywatna klasa zawierajaca dane okresu w deklaracji.
         **/
        private class Okres
        {
            public DateTime data_poczatkowa;
            public DateTime data_koncowa;

            public string nazwa_okresu;
            public string kod_okresu;

            /* konstruktor
             * Opis: Wypenianie danych obiektu.
             * Parametry: o kodzie, nazwie, dacie poczatkowej i dacie koncowej okresu.
             **/

            public Okres(string ko, string no, DateTime dp, DateTime dk)
            {
                kod_okresu = ko;
                nazwa_okresu = no;
                data_poczatkowa = dp;
                data_koncowa = dk;
            }

            /* fun: ToString
             * Opis: Funkcja zwraca reprezentacje tekstowa obiektu.
             * Parametry: brak
             **/

            public override string ToString()
            {
                return nazwa_okresu;
            }
        }

        private System.ComponentModel.Container components;

        public PodajOkres()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the period type for rodzaj_in from vRODZAJ_ROZLICZEN, looking only at rows without
        /// an attachment id.
        /// </summary>
        void PobierzTypOkresu()
        {
            string sql;

            System.Data.SqlClient.SqlConnection connection = DBAccess.Wspolne.GetConnection();
            // Without a connection typ_okresu is left unchanged.
            if (connection == null)
            {
                return;
            }

            sql = "select id_typ_okresu from vRODZAJ_ROZLICZEN where id_zalacznik is NULL and id=@id";
            System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(sql, connection);
            // The type id is passed as a parameter, not concatenated into the SQL text.
            myCommand.Parameters.AddWithValue("@id", this.rodzaj_in);
            System.Data.SqlClient.SqlDataReader reader = null;

            try
            {
                reader = myCommand.ExecuteReader();
                if (reader.Read())
                {
                    typ_okresu = reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                }
                else
                {
                    // Returning here still runs the finally block, so the reader is closed.
                    return;
                }
            }
            catch (Exception e)
            {
                // Errors are reported through the shared handler and typ_okresu keeps its previous
                // value.
                DBAccess.Wspolne.HandleException(e);
            }
            finally
            {
                // zamkniecie readera DataMng
                if (reader != null && reader.IsClosed == false)
                    reader.Close();
            }
        }

        /* fun: Process
         * Opis: Uzupenianie pól na ekranie (kalendarz, cmbOkres) na podstawie typu okresu deklaracji.
         **/

        public void Process()
        {
            // PobierzTypOkresu must run before the switch. If no row is found, typ_okresu keeps
            // its previous value, which is 0 on first use, and the dialog behaves as "na dzień". A
            // NULL type gives -1, which matches no case, so the list is left unfilled and Next
            // does not accept it.
            this.PobierzTypOkresu();
            // dla PRZECH-Z-DZIAL i PRZYCH-NAL - od 2017 sa ZAWSZE miesieczne
            if (this.typ_okresu == 6)
            {
                // Only settlement types 69 and 70 are switched from type 6 to monthly, and only
                // for a reference date on or after 1 February 2017.
                if (this.rodzaj_in == 69 || this.rodzaj_in == 70)
                {
                    if (this.dt_in >= new DateTime(2017, 2, 1))
                    {
                        this.typ_okresu = 3;
                    }
                }
            }

            switch (typ_okresu)
            {
                // One fixed, disabled entry for the reference date itself, e.g. dt_in 2021-03-15
                // gives name "2021-03-15", code "D", start = end = dt_in.
                case 0: // na dzien
                    {
                        lblOkres.Text = "Na dzień: ";
                        cmbOkres.Visible = true;
                        cmbOkres.Enabled = false;

                        // Cases 0, 1 and 4 add their item without clearing the list first.
                        cmbOkres.Items.Add(new Okres("D", this.dt_in.ToString("yyyy-MM-dd"), this.dt_in, this.dt_in));
                        cmbOkres.SelectedIndex = 0;
                        dateTimePicker1.Visible = false;
                        dateTimePicker2.Visible = false;
                        lblOd.Visible = false;
                        lblDo.Visible = false;
                    }
                    break;
                case 1: // za rok poprzedni
                    {
                        this.lblOkres.Text = "Za okres: ";
                        cmbOkres.Visible = true;
                        cmbOkres.Enabled = false;

                        // Previous calendar year, e.g. dt_in 2021-03-15 gives name "2020", with
                        // the range taken from GetStartOfYear(2020) to GetEndOfYear(2020).
                        cmbOkres.Items.Add(new Okres("R", (this.dt_in.Year - 1).ToString(), DBAccess.Wspolne.GetStartOfYear(this.dt_in.Year - 1), DBAccess.Wspolne.GetEndOfYear(this.dt_in.Year - 1)));
                        cmbOkres.SelectedIndex = 0;
                        dateTimePicker1.Visible = false;
                        dateTimePicker2.Visible = false;
                        lblOd.Visible = false;
                        lblDo.Visible = false;
                    }
                    break;

                case 2: // za kwartal poprzedni
                    {
                        FillQuarter();
                    }
                    break;

                case 3: // za miesiac poprzedni
                    {
                        FillMonth();
                    }
                    break;
                
                // Builds exactly the same single-day entry as case 0.
                case 4: // za rok aktualny
                    {
                        this.lblOkres.Text = "Na dzień: ";
                        cmbOkres.Visible = true;
                        cmbOkres.Enabled = false;

                        cmbOkres.Items.Add(new Okres("D", this.dt_in.ToString("yyyy-MM-dd"), this.dt_in, this.dt_in));
                        cmbOkres.SelectedIndex = 0;
                        dateTimePicker1.Visible = false;
                        dateTimePicker2.Visible = false;
                        lblOd.Visible = false;
                        lblDo.Visible = false;
                    }
                    break;

                // Hides the combo and presets both pickers to the start and end of the previous
                // year; the user may change both, and button1_Click validates the range.
                case 5: // od - do
                    {
                        this.lblOkres.Text = "Za okres: ";
                        this.cmbOkres.Visible = false;
                        this.dateTimePicker2.Visible = true;
                        this.dateTimePicker2.Enabled = true;
                        this.dateTimePicker1.Value = DBAccess.Wspolne.GetStartOfYear(this.dt_in.AddYears(-1).Year);
                        this.dateTimePicker2.Value = DBAccess.Wspolne.GetEndOfYear(this.dt_in.AddYears(-1).Year);
                        this.dateTimePicker1.Visible = true;
                        this.lblOd.Visible = true;
                        this.lblDo.Visible = true;
                    }
                    break;

                // The radio buttons appear only here, with monthly preselected by the designer;
                // clicking them refills the list through FillMonth or FillQuarter.
                case 6: // PIT-2(KR) jak miesieczna
                    {
                        this.rbKwartal.Visible = true;
                        this.rbMiesiac.Visible = true;
                        FillMonth();
                    }
                    break;
            }
        }

        /// <summary>
        /// Offers finished quarters as a selectable list, newest first, with the first one
        /// preselected.
        /// </summary>
        private void FillQuarter()
        {
            this.lblOkres.Text = "Za okres: ";
            this.cmbOkres.Visible = true;
            this.cmbOkres.Enabled = true;
            this.cmbOkres.Items.Clear();

            // In the first quarter the only choice is the fourth quarter of the previous year.
            if (DBAccess.Wspolne.GetQuarter(this.dt_in.Month) == 1)
            {
                cmbOkres.Items.Add(new Okres("K", DBAccess.Wspolne.Kwartal(4) + " " + (this.dt_in.Year - 1).ToString(), DBAccess.Wspolne.GetStartOfQuarter(this.dt_in.Year - 1, 4), DBAccess.Wspolne.GetEndOfQuarter(this.dt_in.Year - 1, 4)));
            }
            else
            {
                // Otherwise it lists earlier quarters of the current year, e.g. GetQuarter
                // returning 3 gives quarter 2, then quarter 1. GetStartOfQuarter takes the year
                // first and the quarter second.
                for (int i = DBAccess.Wspolne.GetQuarter(this.dt_in.Month) - 1; i > 0; i--)
                {
                    cmbOkres.Items.Add(new Okres("K", DBAccess.Wspolne.Kwartal(i) + " " + this.dt_in.Year.ToString(), DBAccess.Wspolne.GetStartOfQuarter(this.dt_in.Year, i), DBAccess.Wspolne.GetEndOfQuarter(this.dt_in.Year, i)));
                }
            }
            cmbOkres.SelectedIndex = 0;
            dateTimePicker1.Visible = false;
            dateTimePicker2.Visible = false;
            lblOd.Visible = false;
            lblDo.Visible = false;
        }

        /// <summary>
        /// Monthly counterpart of FillQuarter; clearing first lets the radio buttons switch between
        /// the two lists repeatedly.
        /// </summary>
        private void FillMonth()
        {
            this.lblOkres.Text = "Za okres: ";
            this.cmbOkres.Visible = true;
            this.cmbOkres.Enabled = true;
            this.cmbOkres.Items.Clear();

            // In January the only choice is December of the previous year.
            if (dt_in.Month == 1)
            {
                this.cmbOkres.Items.Add(new Okres("M", DBAccess.Wspolne.Miesiac(12) + " " + (this.dt_in.Year - 1).ToString(), DBAccess.Wspolne.GetStartOfMonth(12, this.dt_in.Year - 1), DBAccess.Wspolne.GetEndOfMonth(12, this.dt_in.Year - 1)));
            }
            else
            {
                // Otherwise it lists earlier months of the current year, e.g. dt_in in April 2020
                // gives March, February, January 2020, with March selected. GetStartOfMonth takes
                // the month first and the year second.
                for (int i = dt_in.Month - 1; i > 0; i--)
                {
                    this.cmbOkres.Items.Add(new Okres("M", DBAccess.Wspolne.Miesiac(i) + " " + this.dt_in.Year.ToString(), DBAccess.Wspolne.GetStartOfMonth(i, this.dt_in.Year), DBAccess.Wspolne.GetEndOfMonth(i, this.dt_in.Year)));
                }
            }
            this.cmbOkres.SelectedIndex = 0;
            this.dateTimePicker1.Visible = false;
            this.dateTimePicker2.Visible = false;
            this.lblOd.Visible = false;
            this.lblDo.Visible = false;
        }

        /* fun: Dispose
         * Opis: Zwalnianie komponentow.
         * Parametry: disposing - czy zwalniac zasoby zarzadzane.
         **/
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.pnlStep1 = new System.Windows.Forms.Panel();
            this.rbKwartal = new System.Windows.Forms.RadioButton();
            this.rbMiesiac = new System.Windows.Forms.RadioButton();
            this.lblDo = new System.Windows.Forms.Label();
            this.lblOd = new System.Windows.Forms.Label();
            this.dateTimePicker2 = new System.Windows.Forms.DateTimePicker();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.cmbOkres = new System.Windows.Forms.ComboBox();
            this.lblOkres = new System.Windows.Forms.Label();
            this.pnlStep1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(42, 110);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Dalej >";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(186, 110);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 5;
            this.button2.Text = "Anuluj";
            // 
            // pnlStep1
            // 
            this.pnlStep1.Controls.Add(this.rbKwartal);
            this.pnlStep1.Controls.Add(this.rbMiesiac);
            this.pnlStep1.Controls.Add(this.lblDo);
            this.pnlStep1.Controls.Add(this.lblOd);
            this.pnlStep1.Controls.Add(this.dateTimePicker2);
            this.pnlStep1.Controls.Add(this.dateTimePicker1);
            this.pnlStep1.Controls.Add(this.cmbOkres);
            this.pnlStep1.Controls.Add(this.lblOkres);
            this.pnlStep1.Location = new System.Drawing.Point(12, 16);
            this.pnlStep1.Name = "pnlStep1";
            this.pnlStep1.Size = new System.Drawing.Size(312, 78);
            this.pnlStep1.TabIndex = 11;
            // 
            // rbKwartal
            // 
            this.rbKwartal.AutoSize = true;
            this.rbKwartal.Location = new System.Drawing.Point(214, 0);
            this.rbKwartal.Name = "rbKwartal";
            this.rbKwartal.Size = new System.Drawing.Size(71, 17);
            this.rbKwartal.TabIndex = 18;
            this.rbKwartal.Text = "kwartalna";
            this.rbKwartal.UseVisualStyleBackColor = true;
            this.rbKwartal.Visible = false;
            this.rbKwartal.Click += new System.EventHandler(this.rbKwartal_Click);
            // 
            // rbMiesiac
            // 
            this.rbMiesiac.AutoSize = true;
            this.rbMiesiac.Checked = true;
            this.rbMiesiac.Location = new System.Drawing.Point(131, 0);
            this.rbMiesiac.Name = "rbMiesiac";
            this.rbMiesiac.Size = new System.Drawing.Size(77, 17);
            this.rbMiesiac.TabIndex = 17;
            this.rbMiesiac.TabStop = true;
            this.rbMiesiac.Text = "miesięczna";
            this.rbMiesiac.UseVisualStyleBackColor = true;
            this.rbMiesiac.Visible = false;
            this.rbMiesiac.Click += new System.EventHandler(this.rbMiesiac_Click);
            // 
            // lblDo
            // 
            this.lblDo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblDo.Location = new System.Drawing.Point(103, 54);
            this.lblDo.Name = "lblDo";
            this.lblDo.Size = new System.Drawing.Size(22, 14);
            this.lblDo.TabIndex = 16;
            this.lblDo.Text = "do:";
            // 
            // lblOd
            // 
            this.lblOd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblOd.Location = new System.Drawing.Point(103, 14);
            this.lblOd.Name = "lblOd";
            this.lblOd.Size = new System.Drawing.Size(22, 14);
            this.lblOd.TabIndex = 15;
            this.lblOd.Text = "od:";
            // 
            // dateTimePicker2
            // 
            this.dateTimePicker2.CalendarTitleBackColor = System.Drawing.SystemColors.ControlDark;
            this.dateTimePicker2.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker2.Location = new System.Drawing.Point(131, 50);
            this.dateTimePicker2.MinDate = new System.DateTime(2004, 1, 1, 0, 0, 0, 0);
            this.dateTimePicker2.Name = "dateTimePicker2";
            this.dateTimePicker2.Size = new System.Drawing.Size(84, 20);
            this.dateTimePicker2.TabIndex = 14;
            this.dateTimePicker2.Value = new System.DateTime(2009, 9, 18, 12, 52, 59, 85);
            this.dateTimePicker2.Visible = false;
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.CalendarTitleBackColor = System.Drawing.SystemColors.ControlDark;
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker1.Location = new System.Drawing.Point(133, 10);
            this.dateTimePicker1.MinDate = new System.DateTime(2004, 1, 1, 0, 0, 0, 0);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(84, 20);
            this.dateTimePicker1.TabIndex = 13;
            this.dateTimePicker1.Value = new System.DateTime(2009, 9, 18, 12, 52, 59, 85);
            this.dateTimePicker1.Visible = false;
            // 
            // cmbOkres
            // 
            this.cmbOkres.ItemHeight = 13;
            this.cmbOkres.Location = new System.Drawing.Point(131, 30);
            this.cmbOkres.Name = "cmbOkres";
            this.cmbOkres.Size = new System.Drawing.Size(150, 21);
            this.cmbOkres.TabIndex = 12;
            this.cmbOkres.Text = "comboBox1";
            // 
            // lblOkres
            // 
            this.lblOkres.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblOkres.Location = new System.Drawing.Point(37, 36);
            this.lblOkres.Name = "lblOkres";
            this.lblOkres.Size = new System.Drawing.Size(69, 14);
            this.lblOkres.TabIndex = 11;
            this.lblOkres.Text = "Za okres:";
            // 
            // PodajOkres
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(342, 146);
            this.ControlBox = false;
            this.Controls.Add(this.pnlStep1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PodajOkres";
            this.ShowInTaskbar = false;
            this.Text = " Nowa deklaracja";
            this.pnlStep1.ResumeLayout(false);
            this.pnlStep1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /* fun: button1_Click
         * Opis: Procedura wypelnia pola na ekranie na podstawie przyjetych danych.
         * Parametry: sender - obiekt wywolujacy zdarzenie, e - argumenty zdarzenia.
         **/

        private void button1_Click(object sender, System.EventArgs e)
        {
            // A visible combo means one of the list layouts is active; otherwise the two date
            // pickers hold the range.
            if (cmbOkres.Visible)
            {
                Okres wybrany = cmbOkres.SelectedItem as Okres;
                // A period type that fills no list (NULL in the database) leaves nothing to
                // accept, so the dialog stays open as after a wrong date range.
                if (wybrany == null)
                {
                    // The button's own DialogResult of OK has already been applied to the form
                    // before Click runs, so resetting it to None keeps the dialog open.
                    this.DialogResult = DialogResult.None;
                    return;
                }

                dt_out_od = wybrany.data_poczatkowa;
                dt_out_do = wybrany.data_koncowa;

                nazwa_okresu = wybrany.nazwa_okresu;
                kod_okresu = wybrany.kod_okresu;
            }
            else
            {
                dt_out_od = dateTimePicker1.Value;
                dt_out_do = dateTimePicker2.Value;

                // The range is accepted only when the end is not before the start, it spans at
                // most 730 whole days, and the years differ by 0 or 1.
                int roznicaLat = dt_out_do.Year - dt_out_od.Year;
                int liczbaDni = (dt_out_do - dt_out_od).Days;

                // E.g. 2019-01-01 to 2020-12-31 gives 730 days and a one-year difference and is
                // accepted. 2019-06-01 to 2021-01-01 gives 580 days but a two-year difference and
                // is rejected.
                if (liczbaDni >= 0 && liczbaDni <= 730 && roznicaLat >= 0 && roznicaLat <= 1)
                {
                    // The name joins both dates with a hyphen, e.g. "2020-01-01-2020-12-31", and
                    // the code "DD" marks a free range.
                    nazwa_okresu = dt_out_od.ToString("yyyy-MM-dd") + "-" + dt_out_do.ToString("yyyy-MM-dd");
                    kod_okresu = "DD";
                }
                else
                {
                    MessageBox.Show("Wybrano nieprawidłowy zakres dat", "Wybór okresu deklaracji");
                    this.DialogResult = DialogResult.None;
                }
            }
        }

        /// <summary>
        /// Both radio handlers act only on the button that ends up checked, so a click on the
        /// already-selected option rebuilds the same list.
        /// </summary>
        private void rbMiesiac_Click(object sender, EventArgs e)
        {
            if (this.rbMiesiac.Checked)
            {
                FillMonth();
            }
        }

        private void rbKwartal_Click(object sender, EventArgs e)
        {
            if (this.rbKwartal.Checked)
            {
                FillQuarter();
            }
        }
    }
}

/*
 * Shows people or companies from the database in a read-only grid, filtered by up to two text
 * conditions, and writes the loaded rows to a delimited text file. Pobierz builds a SELECT on
 * vKLIENCI or vFIRMY from the mode in tryb. It appends one parameterised LIKE condition per
 * non-empty filter box through GetSqlCond and stores the result in ds. Load, the mode radio
 * buttons and the filter button all rerun Pobierz, while the separator radio buttons and text box
 * only change delimiter. The export button then passes ds.Tables[0] and the chosen path to
 * CreateCSVFile.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Exports client data to a delimited text file.
	/// </summary>
	public class ExportToCsvFrm : System.Windows.Forms.Form
	{
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel pnlGround;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlCenter;
        private System.Windows.Forms.DataGrid dgDane;
        private System.Windows.Forms.Panel pnlBottom2;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button btnZapisz;
        private System.Windows.Forms.GroupBox grpKryteria;
        private System.Windows.Forms.RadioButton rdbFirma;
        private System.Windows.Forms.RadioButton rdbOsoba;
        private System.Windows.Forms.TextBox txtSeparatorOtherChar;
        private System.Windows.Forms.RadioButton rdbSeparatorOther;
        private System.Windows.Forms.RadioButton rdbTab;
        private System.Windows.Forms.RadioButton rdbSemicolon;
        private System.Windows.Forms.Button btnFiltruj;
        private System.Windows.Forms.GroupBox grpSeparator;
        private System.Windows.Forms.GroupBox gpbTryb;
        private System.Windows.Forms.ComboBox cmbKryteria1;
        private System.Windows.Forms.TextBox txtNazwa1;
        private System.Windows.Forms.Label lblKryteria1;
        private System.Windows.Forms.ComboBox cmbKryteria2;
        private System.Windows.Forms.TextBox txtNazwa2;
        private System.Windows.Forms.Label lblKryteria2;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;

        public ExportToCsvFrm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExportToCsvFrm));
            this.pnlGround = new System.Windows.Forms.Panel();
            this.pnlCenter = new System.Windows.Forms.Panel();
            this.dgDane = new System.Windows.Forms.DataGrid();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlBottom2 = new System.Windows.Forms.Panel();
            this.btnZapisz = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.grpSeparator = new System.Windows.Forms.GroupBox();
            this.txtSeparatorOtherChar = new System.Windows.Forms.TextBox();
            this.rdbSeparatorOther = new System.Windows.Forms.RadioButton();
            this.rdbTab = new System.Windows.Forms.RadioButton();
            this.rdbSemicolon = new System.Windows.Forms.RadioButton();
            this.grpKryteria = new System.Windows.Forms.GroupBox();
            this.cmbKryteria2 = new System.Windows.Forms.ComboBox();
            this.txtNazwa2 = new System.Windows.Forms.TextBox();
            this.lblKryteria2 = new System.Windows.Forms.Label();
            this.btnFiltruj = new System.Windows.Forms.Button();
            this.cmbKryteria1 = new System.Windows.Forms.ComboBox();
            this.txtNazwa1 = new System.Windows.Forms.TextBox();
            this.lblKryteria1 = new System.Windows.Forms.Label();
            this.gpbTryb = new System.Windows.Forms.GroupBox();
            this.rdbFirma = new System.Windows.Forms.RadioButton();
            this.rdbOsoba = new System.Windows.Forms.RadioButton();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.pnlGround.SuspendLayout();
            this.pnlCenter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgDane)).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.pnlBottom2.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.grpSeparator.SuspendLayout();
            this.grpKryteria.SuspendLayout();
            this.gpbTryb.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlGround
            // 
            this.pnlGround.Controls.Add(this.pnlCenter);
            this.pnlGround.Controls.Add(this.pnlBottom);
            this.pnlGround.Controls.Add(this.pnlTop);
            this.pnlGround.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGround.Location = new System.Drawing.Point(0, 0);
            this.pnlGround.Name = "pnlGround";
            this.pnlGround.Size = new System.Drawing.Size(742, 415);
            this.pnlGround.TabIndex = 25;
            // 
            // pnlCenter
            // 
            this.pnlCenter.Controls.Add(this.dgDane);
            this.pnlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCenter.Location = new System.Drawing.Point(0, 80);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new System.Drawing.Size(742, 295);
            this.pnlCenter.TabIndex = 26;
            // 
            // dgDane
            // 
            this.dgDane.CaptionVisible = false;
            this.dgDane.DataMember = "";
            this.dgDane.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgDane.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgDane.Location = new System.Drawing.Point(0, 0);
            this.dgDane.Name = "dgDane";
            this.dgDane.ReadOnly = true;
            this.dgDane.Size = new System.Drawing.Size(742, 295);
            this.dgDane.TabIndex = 20;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.pnlBottom2);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 375);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(742, 40);
            this.pnlBottom.TabIndex = 25;
            // 
            // pnlBottom2
            // 
            this.pnlBottom2.Controls.Add(this.btnZapisz);
            this.pnlBottom2.Controls.Add(this.button2);
            this.pnlBottom2.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlBottom2.Location = new System.Drawing.Point(470, 0);
            this.pnlBottom2.Name = "pnlBottom2";
            this.pnlBottom2.Size = new System.Drawing.Size(272, 40);
            this.pnlBottom2.TabIndex = 21;
            // 
            // btnZapisz
            // 
            this.btnZapisz.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnZapisz.Location = new System.Drawing.Point(48, 12);
            this.btnZapisz.Name = "btnZapisz";
            this.btnZapisz.Size = new System.Drawing.Size(100, 24);
            this.btnZapisz.TabIndex = 19;
            this.btnZapisz.Text = "Eksportuj";
            this.btnZapisz.Click += new System.EventHandler(this.btnZapisz_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(158, 12);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(100, 24);
            this.button2.TabIndex = 20;
            this.button2.Text = "Anuluj";
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.grpSeparator);
            this.pnlTop.Controls.Add(this.grpKryteria);
            this.pnlTop.Controls.Add(this.gpbTryb);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(742, 80);
            this.pnlTop.TabIndex = 23;
            // 
            // grpSeparator
            // 
            this.grpSeparator.Controls.Add(this.txtSeparatorOtherChar);
            this.grpSeparator.Controls.Add(this.rdbSeparatorOther);
            this.grpSeparator.Controls.Add(this.rdbTab);
            this.grpSeparator.Controls.Add(this.rdbSemicolon);
            this.grpSeparator.Location = new System.Drawing.Point(516, 4);
            this.grpSeparator.Name = "grpSeparator";
            this.grpSeparator.Size = new System.Drawing.Size(214, 74);
            this.grpSeparator.TabIndex = 29;
            this.grpSeparator.TabStop = false;
            this.grpSeparator.Text = "Separator";
            // 
            // txtSeparatorOtherChar
            // 
            this.txtSeparatorOtherChar.Location = new System.Drawing.Point(176, 34);
            this.txtSeparatorOtherChar.MaxLength = 1;
            this.txtSeparatorOtherChar.Name = "txtSeparatorOtherChar";
            this.txtSeparatorOtherChar.Size = new System.Drawing.Size(30, 20);
            this.txtSeparatorOtherChar.TabIndex = 3;
            this.txtSeparatorOtherChar.Text = "";
            this.txtSeparatorOtherChar.WordWrap = false;
            this.txtSeparatorOtherChar.TextChanged += new System.EventHandler(this.txtSeparatorOtherChar_TextChanged);
            // 
            // rdbSeparatorOther
            // 
            this.rdbSeparatorOther.Location = new System.Drawing.Point(128, 34);
            this.rdbSeparatorOther.Name = "rdbSeparatorOther";
            this.rdbSeparatorOther.Size = new System.Drawing.Size(44, 24);
            this.rdbSeparatorOther.TabIndex = 2;
            this.rdbSeparatorOther.Text = "Inny";
            this.rdbSeparatorOther.CheckedChanged += new System.EventHandler(this.rdbSeparatorOther_CheckedChanged);
            // 
            // rdbTab
            // 
            this.rdbTab.Location = new System.Drawing.Point(78, 34);
            this.rdbTab.Name = "rdbTab";
            this.rdbTab.Size = new System.Drawing.Size(46, 24);
            this.rdbTab.TabIndex = 1;
            this.rdbTab.Text = "TAB";
            this.rdbTab.CheckedChanged += new System.EventHandler(this.rdbTab_CheckedChanged);
            // 
            // rdbSemicolon
            // 
            this.rdbSemicolon.Checked = true;
            this.rdbSemicolon.Location = new System.Drawing.Point(8, 34);
            this.rdbSemicolon.Name = "rdbSemicolon";
            this.rdbSemicolon.Size = new System.Drawing.Size(66, 24);
            this.rdbSemicolon.TabIndex = 0;
            this.rdbSemicolon.TabStop = true;
            this.rdbSemicolon.Text = "Średnik";
            this.rdbSemicolon.CheckedChanged += new System.EventHandler(this.rdbSemicolon_CheckedChanged);
            // 
            // grpKryteria
            // 
            this.grpKryteria.Controls.Add(this.cmbKryteria2);
            this.grpKryteria.Controls.Add(this.txtNazwa2);
            this.grpKryteria.Controls.Add(this.lblKryteria2);
            this.grpKryteria.Controls.Add(this.btnFiltruj);
            this.grpKryteria.Controls.Add(this.cmbKryteria1);
            this.grpKryteria.Controls.Add(this.txtNazwa1);
            this.grpKryteria.Controls.Add(this.lblKryteria1);
            this.grpKryteria.Location = new System.Drawing.Point(138, 4);
            this.grpKryteria.Name = "grpKryteria";
            this.grpKryteria.Size = new System.Drawing.Size(372, 74);
            this.grpKryteria.TabIndex = 28;
            this.grpKryteria.TabStop = false;
            this.grpKryteria.Text = "Kryteria wyboru";
            // 
            // cmbKryteria2
            // 
            this.cmbKryteria2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKryteria2.Items.AddRange(new object[] {
            "Równa się",
            "Jest różny od",
            "Zawiera",
            "Zaczyna się od"});
            this.cmbKryteria2.Location = new System.Drawing.Point(72, 48);
            this.cmbKryteria2.Name = "cmbKryteria2";
            this.cmbKryteria2.Size = new System.Drawing.Size(104, 21);
            this.cmbKryteria2.TabIndex = 29;
            // 
            // txtNazwa2
            // 
            this.txtNazwa2.Location = new System.Drawing.Point(182, 50);
            this.txtNazwa2.Name = "txtNazwa2";
            this.txtNazwa2.Size = new System.Drawing.Size(94, 20);
            this.txtNazwa2.TabIndex = 28;
            this.txtNazwa2.Text = "";
            // 
            // lblKryteria2
            // 
            this.lblKryteria2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.lblKryteria2.Location = new System.Drawing.Point(8, 52);
            this.lblKryteria2.Name = "lblKryteria2";
            this.lblKryteria2.Size = new System.Drawing.Size(60, 14);
            this.lblKryteria2.TabIndex = 27;
            this.lblKryteria2.Text = "Imię:";
            // 
            // btnFiltruj
            // 
            this.btnFiltruj.Location = new System.Drawing.Point(284, 34);
            this.btnFiltruj.Name = "btnFiltruj";
            this.btnFiltruj.Size = new System.Drawing.Size(80, 24);
            this.btnFiltruj.TabIndex = 26;
            this.btnFiltruj.Text = "Filtruj";
            this.btnFiltruj.Click += new System.EventHandler(this.btnFiltruj_Click);
            // 
            // cmbKryteria1
            // 
            this.cmbKryteria1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKryteria1.Items.AddRange(new object[] {
            "Równa się",
            "Jest różny od",
            "Zawiera",
            "Zaczyna się od"});
            this.cmbKryteria1.Location = new System.Drawing.Point(72, 20);
            this.cmbKryteria1.Name = "cmbKryteria1";
            this.cmbKryteria1.Size = new System.Drawing.Size(104, 21);
            this.cmbKryteria1.TabIndex = 23;
            // 
            // txtNazwa1
            // 
            this.txtNazwa1.Location = new System.Drawing.Point(182, 22);
            this.txtNazwa1.Name = "txtNazwa1";
            this.txtNazwa1.Size = new System.Drawing.Size(94, 20);
            this.txtNazwa1.TabIndex = 21;
            this.txtNazwa1.Text = "";
            // 
            // lblKryteria1
            // 
            this.lblKryteria1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.lblKryteria1.Location = new System.Drawing.Point(8, 24);
            this.lblKryteria1.Name = "lblKryteria1";
            this.lblKryteria1.Size = new System.Drawing.Size(60, 14);
            this.lblKryteria1.TabIndex = 19;
            this.lblKryteria1.Text = "Nazwisko:";
            // 
            // gpbTryb
            // 
            this.gpbTryb.Controls.Add(this.rdbFirma);
            this.gpbTryb.Controls.Add(this.rdbOsoba);
            this.gpbTryb.Location = new System.Drawing.Point(12, 4);
            this.gpbTryb.Name = "gpbTryb";
            this.gpbTryb.Size = new System.Drawing.Size(120, 74);
            this.gpbTryb.TabIndex = 27;
            this.gpbTryb.TabStop = false;
            this.gpbTryb.Text = "Pobierz dane";
            // 
            // rdbFirma
            // 
            this.rdbFirma.Location = new System.Drawing.Point(62, 36);
            this.rdbFirma.Name = "rdbFirma";
            this.rdbFirma.Size = new System.Drawing.Size(50, 20);
            this.rdbFirma.TabIndex = 1;
            this.rdbFirma.Text = "firm";
            this.rdbFirma.CheckedChanged += new System.EventHandler(this.rdbFirma_CheckedChanged);
            // 
            // rdbOsoba
            // 
            this.rdbOsoba.Checked = true;
            this.rdbOsoba.Location = new System.Drawing.Point(8, 36);
            this.rdbOsoba.Name = "rdbOsoba";
            this.rdbOsoba.Size = new System.Drawing.Size(50, 20);
            this.rdbOsoba.TabIndex = 0;
            this.rdbOsoba.TabStop = true;
            this.rdbOsoba.Text = "osób";
            this.rdbOsoba.CheckedChanged += new System.EventHandler(this.rdbOsoba_CheckedChanged);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "csv";
            this.saveFileDialog.Filter = "Pliki tekstowe|*.txt";
            this.saveFileDialog.Title = "Zapisz dane do pliku";
            // 
            // ExportToCsvFrm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(742, 415);
            this.Controls.Add(this.pnlGround);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "ExportToCsvFrm";
            this.Text = "Eksport danych do pliku";
            this.Load += new System.EventHandler(this.ExportToCsvFrm_Load);
            this.pnlGround.ResumeLayout(false);
            this.pnlCenter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgDane)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom2.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.grpSeparator.ResumeLayout(false);
            this.grpKryteria.ResumeLayout(false);
            this.gpbTryb.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// LIKE templates indexed by combo box position: 0 is equality (only the user's own
        /// wildcards apply), 1 is not equal, 2 is contains and 3 is starts with. {0} takes the
        /// bracketed column name and {1} the parameter name, so the typed value never enters the
        /// SQL text.
        /// </summary>
        string[] znak = new string[]{
                                        " {0} like {1}",
                                        " {0} not like {1} ",
                                        " {0} LIKE '%' + {1} + '%'",
                                        " {0} LIKE {1} + '%'"
        };
        /// <summary>
        /// Holds either "osoba" or "firma" and picks the view and filter column names in Pobierz;
        /// any value other than "osoba" is treated as companies.
        /// </summary>
        string tryb = "osoba";
        /// <summary>
        /// Written between columns by CreateCSVFile; it can be empty when Inny is chosen while its
        /// box is empty.
        /// </summary>
        string delimiter = ";";
        ArrayList parametry = new ArrayList();

        private void Pobierz()
        {
            string sql = "";
            parametry.Clear();

            if (tryb.Equals("osoba"))
            {
                // The always-true condition lets every filter be appended with a leading AND,
                // whether or not another condition came before it.
                sql = "SELECT * FROM vKLIENCI WHERE 'dummy'='dummy'";
            }
            else
            {
                sql = "SELECT * FROM vFIRMY WHERE 'dummy'='dummy'";
            }

            // A blank box adds no condition, but the untrimmed text is what gets matched.
            if (txtNazwa1.Text.Trim().Length>0)
            {
                string firstcolumn = tryb.Equals("osoba")?"Nazwisko":"Nazwa";
                sql = sql + " AND " + GetSqlCond(txtNazwa1.Text, firstcolumn, cmbKryteria1.SelectedIndex);
            }

            if (txtNazwa2.Text.Trim().Length>0)
            {
                string secondcolumn = tryb.Equals("osoba")?"Imię":"Nazwa skrócona";
                sql = sql + " AND " + GetSqlCond(txtNazwa2.Text, secondcolumn, cmbKryteria2.SelectedIndex);
            }

            // Without an open connection the grid and ds keep their previous contents.
            if (!DBAccess.Wspolne.IsConnOpen())
                return;
            System.Data.SqlClient.SqlConnection conn = DBAccess.Wspolne.GetConnection();
            if (null == conn)
                return;

            try
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, conn);
                foreach (System.Data.SqlClient.SqlParameter p in parametry)
                    cmd.Parameters.Add(p);
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd);
                System.Data.DataSet wynik = new System.Data.DataSet();
                da.Fill(wynik);
                // ds is replaced only after Fill succeeds, so after an SqlException the last good
                // result is still exportable.
                ds = wynik;
                dgDane.DataSource = ds.Tables[0].DefaultView;
            }
            catch (System.Data.SqlClient.SqlException err)
            {
                DBAccess.Wspolne.HandleException(err);
            }
        }

        System.Data.DataSet ds;

        private void btnZapisz_Click(object sender, System.EventArgs e)
        {
            // ds stays null if no query has run, for example when the connection was closed at
            // load; there is then nothing to export.
            if (ds != null && DialogResult.OK==saveFileDialog.ShowDialog())
            {
                // Rows go out in the table's own order; sorting done in the grid's view does not
                // change the file.
                CreateCSVFile(ds.Tables[0], saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Writes the header row and then every data row, with the delimiter placed only between
        /// columns. Null cells are written as empty fields and other values are trimmed. A value that
        /// contains the delimiter or a quote is enclosed in quotes ("" for a quote), as ImportFromCsvFrm reads it.
        /// </summary>
        public void CreateCSVFile(System.Data.DataTable dt,string strFilePath) 
        { 
            // Create the CSV file to which grid data will be exported. 
            System.IO.StreamWriter sw = new System.IO.StreamWriter(strFilePath,false); 
            int iColCount = dt.Columns.Count; 


            // First we will write the headers. 
            for (int i = 0;i<iColCount;i++) 
            { 
                // Header cells are written as they are, without the quoting applied to data
                // values.
                sw.Write(dt.Columns[i]); 
                if(i<iColCount-1) 
                { 
                    sw.Write(delimiter); 
                } 
            } 
            sw.Write(sw.NewLine); 

            // Now write all the rows.
            foreach (System.Data.DataRow dr in dt.Rows) 
            { 
                for(int i=0;i<iColCount;i++) 
                { 
                    if(!System.Convert.IsDBNull(dr[i])) 
                    { 
                        string s = dr[i].ToString().Trim();
                        // The length check matters because Contains of an empty string is true, so
                        // an empty delimiter would otherwise quote every value. With ";" the value
                        // a;b becomes "a;b", and say "hi" becomes "say ""hi""".
                        if ((delimiter.Length > 0 && s.Contains(delimiter)) || s.Contains("\""))
                            s = "\"" + s.Replace("\"", "\"\"") + "\"";
                        sw.Write(s); 
                    } 
                    if(i<iColCount-1) 
                    { 
                        sw.Write(delimiter); 
                    } 
                } 
                sw.Write(sw.NewLine); 
            } 
            sw.Close();
        }

        /// <summary>
        /// Sets each grid column's width to its widest measured text, header or cell, in the grid's
        /// font, plus 5 pixels. For example, a header 40 wide and cells up to 63.7 give 63 + 5 =
        /// 68. grid.DataSource must be a DataTable for the cast to succeed.
        /// </summary>
        protected void SizeColumns(DataGrid grid)
        {
            Graphics g = this.CreateGraphics();
            //get the datatable 
            System.Data.DataTable myTable = (System.Data.DataTable)grid.DataSource; 

            //remove all old styles 
            grid.TableStyles.Clear();

            //create new style 
            DataGridTableStyle newGridStyle = new DataGridTableStyle();
            newGridStyle.MappingName = myTable.TableName;

            //------------------------------------------- 
            // Create columns for each of the columns 
            //------------------------------------------- 
            foreach (System.Data.DataColumn myColumn in myTable.Columns)
            {
                int maxwidth = 0;

                //Find size of header 
                SizeF x = g.MeasureString(myColumn.ColumnName,grid.Font); 
                if (x.Width>maxwidth) maxwidth= (int)x.Width;

                //Find the size of each row 
                foreach (System.Data.DataRow dr in myTable.Rows)
                {
                    x = g.MeasureString( dr[myColumn.ColumnName].ToString(),grid.Font);
                    if (x.Width>maxwidth) maxwidth= (int)x.Width;
                }

                //We have the maximum size, so create the column 
                DataGridTextBoxColumn newColumnStyle = new DataGridTextBoxColumn();
                newColumnStyle.MappingName = myColumn.ColumnName;
                newColumnStyle.HeaderText = myColumn.ColumnName;
                newColumnStyle.Width = maxwidth+5;  //5 pixel padding 
                
                //Add columns to TableStyle 
                newGridStyle.GridColumnStyles.Add(newColumnStyle);
            }

            grid.TableStyles.Add(newGridStyle);
            g.Dispose();
        }

        protected string GetSqlCond(string val, string name, int typ)
        {
            // Names follow the list size, so the first condition in a query gets @p0 and the
            // second @p1.
            string param = "@p" + parametry.Count;
            // Literal % and _ are escaped before * and ? become wildcards, so the new wildcards
            // are not escaped themselves. Example: a_b* becomes a[_]b%, and 50%? becomes 50[%]_.
            parametry.Add(new System.Data.SqlClient.SqlParameter(param, val.Replace("%", "[%]").Replace("*", "%").Replace("_", "[_]").Replace("?", "_")));
            // typ is the combo index and must be 0 to 3 to select a template.
            return string.Format(znak[typ], "[" + name + "]", param);
        }

        private void ExportToCsvFrm_Load(object sender, System.EventArgs e)
        {
            // Both conditions start at equality before the first query runs.
            cmbKryteria1.SelectedIndex = 0;
            cmbKryteria2.SelectedIndex = 0;
            Pobierz();
        }

        private void rdbFirma_CheckedChanged(object sender, System.EventArgs e)
        {
            // Each mode handler derives tryb from its own button's state, so whichever one fires,
            // the mode comes out the same.
            tryb = rdbFirma.Checked?"firma":"osoba";
            lblKryteria1.Text = tryb.Equals("firma")?"Nazwa":"Nazwisko";
            lblKryteria2.Text = tryb.Equals("firma")?"Nazwa skrócona":"Imię";
            // The boxes are cleared so that a filter typed for one mode's columns is not applied
            // to the other view.
            txtNazwa1.Text = "";
            txtNazwa2.Text = "";
            Pobierz();
        }

        private void rdbOsoba_CheckedChanged(object sender, System.EventArgs e)
        {
            tryb = rdbOsoba.Checked?"osoba":"firma";
            lblKryteria1.Text = tryb.Equals("osoba")?"Nazwisko":"Nazwa";
            lblKryteria2.Text = tryb.Equals("osoba")?"Imię":"Nazwa skr.";
            txtNazwa1.Text = "";
            txtNazwa2.Text = "";
            Pobierz();
        }

        private void btnFiltruj_Click(object sender, System.EventArgs e)
        {
            Pobierz();
        }

        private void rdbSemicolon_CheckedChanged(object sender, System.EventArgs e)
        {
            // CheckedChanged also fires when a button is cleared; the check leaves delimiter to
            // the newly selected button.
            if (rdbSemicolon.Checked) delimiter = ";";
        }

        private void rdbTab_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rdbTab.Checked) delimiter = "\t";
        }

        private void rdbSeparatorOther_CheckedChanged(object sender, System.EventArgs e)
        {
            // Takes the box's text as it is, even when it is empty.
            if (rdbSeparatorOther.Checked) delimiter = txtSeparatorOtherChar.Text;
        }

        private void txtSeparatorOtherChar_TextChanged(object sender, System.EventArgs e)
        {
            string val = txtSeparatorOtherChar.Text;
            // Clearing the box keeps the last delimiter; a typed character replaces it only while
            // Inny is selected.
            if (rdbSeparatorOther.Checked && val.Length>0) delimiter = val;
        }
    }
}

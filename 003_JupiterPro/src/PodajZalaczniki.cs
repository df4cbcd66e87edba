/*
 * A dialog that builds attachment rows at run time for the declaration type in rodzaj_in and
 * records the user's choices in the zalaczniki dictionary. The caller sets rodzaj_in and calls
 * Process. Process loads countries from tKraje, then lays out the fixed PIT-36 set through
 * Process36 for type 3, or builds rows from vRODZAJ_ROZLICZEN for other types. Each Insert* helper
 * adds a label and an input to a group box, registers the row's key in zalaczniki with "0", and
 * hooks a change handler that overwrites that key. On OK, ReorderAtt moves chosen countries up to
 * fill gaps, and indywidualnie_wspolnie is set from the radio buttons.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace JupiterPro
{
    public class PodajZalaczniki : System.Windows.Forms.Form
    {
        private System.Windows.Forms.RadioButton rdIndywidualne;
        private System.Windows.Forms.RadioButton rdWspolne;
        private System.Windows.Forms.GroupBox grpLista;
        private System.Windows.Forms.GroupBox grpRodzaj;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components =null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button btnAnuluj;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.GroupBox grpListaP;
        private System.Windows.Forms.GroupBox grpListaM;
        /// <summary>
        /// Country names keyed by code, filled by Process. InsertZG reads this table, so it must be
        /// loaded before any country row is built.
        /// </summary>
        private Hashtable ht_kraj;

        /// <summary>
        /// Maps each row's key to its value: "0" for nothing chosen, "1" for a checked box, "1"–"3"
        /// from a count combo, or the composite string from a country combo. StringDictionary
        /// compares keys ignoring case and stores them in lowercase, so ReorderAtt can read
        /// "pit-zg1" for a key added as "PIT-ZG1".
        /// </summary>
        public StringDictionary zalaczniki= new StringDictionary();

        /// <summary>
        /// Declaration type, set by the caller before Process. Type 3 gets the fixed PIT-36 layout
        /// with the individual/joint choice, type 5 shows that choice above the queried rows, and
        /// any other value hides it.
        /// </summary>
        public int rodzaj_in = 0;
        /// <summary>
        /// Holds the last ilosc_zal read by the query in Process, or 8 once Process36 has run.
        /// </summary>
        public int ilosc_zal = 0;

        /// <summary>
        /// Vertical step between rows in pixels. Row n sits at y = n * h, so the first row (n = 1)
        /// starts at 25, below the group caption.
        /// </summary>
        private int h = 25;
        /// <summary>
        /// Mirrors whether the PIT-D box is checked, so a PIT-2K check can be refused without
        /// looking up the PIT-D control.
        /// </summary>
        private bool pitd = false;


        /// <summary>
        /// "1" for individual, "2" for joint; only btnOk_Click changes it.
        /// </summary>
        public string indywidualnie_wspolnie="1";

        public PodajZalaczniki()
        {
          
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Shared by every check box. The box's Tag is its key in zalaczniki.
        /// </summary>
        private void chbox_CheckedChanged(object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                if (((CheckBox)sender).Tag.ToString() == "PIT-D")
                {
                    pitd = ((CheckBox)sender).Checked;
                    // PIT-2K goes with PIT-D, so unchecking PIT-D unchecks it too.
                    if (!pitd)
                        foreach (Control c in ((CheckBox)sender).Parent.Controls)
                            if (c is CheckBox && "PIT-2K".Equals(c.Tag))
                                ((CheckBox)c).Checked = false;
                }

                // Unchecking here raises CheckedChanged again on the same box, and that nested
                // call writes "0". The outer call then also writes "0", since Checked is now
                // false.
                if ((((CheckBox)sender).Tag.ToString() == "PIT-2K") && ((CheckBox)sender).Checked && !pitd)
                {
                    MessageBox.Show("Proszę najpierw wybrać załącznik PIT-D");
                    ((CheckBox)sender).Checked = false;
                }

                // Example: checking PIT-B stores "1" under PIT-B; unchecking it stores "0" again.
                zalaczniki[((CheckBox)sender).Tag.ToString()] = ((CheckBox)sender).Checked ? "1" : "0";
            }
        }

        private void cbox_Selected_Index_Changed(object sender, EventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboItemBis o = (ComboItemBis)((ComboBox)sender).SelectedItem;
                // The blank first item means no choice and is stored as "0". Choosing "2" on the
                // PIT-O row stores "2" under PIT-O.
                zalaczniki[o.Value]  = o.Name.Equals("") ? "0" : o.Name;
            }
        }

        private void cbox_kraj_Selected_Index_Changed(object sender, EventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboItemBis o = (ComboItemBis)((ComboBox)sender).SelectedItem;
                // The placeholder item's Value is the bare row key, so it can be used as the key
                // directly.
                if (o.Name.Equals("wybierz kraj"))
                {
                    zalaczniki[o.Value] = "0";
                    return;
                }

                // Country items carry Value = key#code#name. The key is the text before the first
                // '#', and the whole composite is stored as the value, e.g.
                // "PIT-ZG2#<code>#<name>" under PIT-ZG2.
                string s = o.Value;
                s = s.Substring(0, s.IndexOf("#"));

                zalaczniki[s] = o.Value;
            }
        }
        
        /// <summary>
        /// Call this after setting rodzaj_in and before showing the form. With no connection it
        /// returns at once, leaving the form as the designer built it.
        /// </summary>
        public void Process()
        {
            ht_kraj = new Hashtable();

            //wczytuje dostepne kraje
            SqlCommand cmd = null;
            SqlDataReader rdr = null;
            SqlConnection cn = DBAccess.Wspolne.GetConnection();

            if (cn == null)
            {
                 return;
            }

            try
            {
                string q = "SELECT s_kod, s_nazwa FROM tKraje ORDER BY s_nazwa";
                cmd = new SqlCommand(q, cn);
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    // Hashtable.Add throws on a repeated code. The exception goes to
                    // HandleException and ends the load with only the countries read so far.
                    ht_kraj.Add(rdr.GetString(0), rdr.GetString(1));
                }

                rdr.Close();
            }
            catch (Exception ex)
            {
                DBAccess.Wspolne.HandleException(ex);
            }
            finally
            {
                if (rdr != null && !rdr.IsClosed)
                {
                    rdr.Close();
                }
            }



            //sprawdz czy wys. PIT-36(1)
            int licz = 1;

            if ((rodzaj_in == 3) || (rodzaj_in == 5))
            {
                grpRodzaj.Visible = true;
                grpRodzaj.Size = new Size (300, 40);

                // Type 3 returns here, so grpLista keeps its designer location and the query below
                // is not run. Switching the radio buttons later rebuilds the rows through
                // Process36.
                if (rodzaj_in == 3)
                {
                    Process36(false);
                    return;
                }
            }
            else
            {
                grpRodzaj.Visible = false;
                // Height 0 lets the later position sums leave out the hidden group.
                grpRodzaj.Size = new Size(300, 0);
            }

            // Places the list directly under the choice group, or at the top when that group has
            // height 0.
            grpLista.Location = new Point(10, grpRodzaj.Size.Height);

            try
            {
                string s;

                string q = "select t_nazwa, ilosc_zal from vRODZAJ_ROZLICZEN where (id_zalacznik is not NULL OR id=42) and id="+rodzaj_in;
                cmd = new SqlCommand(q, cn);
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    s = rdr.GetString(0);
                    ilosc_zal = rdr.GetInt32(1);

                    // An ilosc_zal of 1 gives a check box. PIT-ZG with any other count expands
                    // into three country rows, and every other row becomes a 0–3 count combo.
                    if (ilosc_zal == 1)
                    {
                        InsertCheckRow(grpLista, s, s, licz);
                        licz++;
                    }
                    else if (s.Equals("PIT-ZG"))
                    {
                        InsertZG(grpLista, "PIT-ZG(1)", "PIT-ZG1", licz);
                        licz++;
                        InsertZG(grpLista, "PIT-ZG(2)", "PIT-ZG2", licz);
                        licz++;
                        InsertZG(grpLista, "PIT-ZG(3)", "PIT-ZG3", licz);
                        licz++;
                    }
                    else
                    {
                        InsertComboRow(grpLista, s, s, licz);
                        licz++;
                    }

                    // Recomputed inside the loop, so the last row decides the size. Three check
                    // rows leave licz at 4, giving 4 * 25 + 10 = 110 for the group and 60 + 110 +
                    // 40 = 210 for the form when the choice group is shown.
                    grpLista.Size = new Size(300, (licz) * h + 10);
                    Size = new Size(325, 60 + grpLista.Size.Height + grpRodzaj.Size.Height);
                }
            }
            catch (Exception ex)
            {
                DBAccess.Wspolne.HandleException(ex);
            }
            finally
            {
                if (rdr != null && !rdr.IsClosed)
                {
                    rdr.Close();
                }
            }
        }

        /// <summary>
        /// With wspolne false, all eight rows go in grpLista. With true, they are split into
        /// shared, taxpayer and spouse groups, and the spouse rows use separate "mal" keys.
        /// </summary>
        private void Process36(bool wspolne)
        {

            // Old controls go too (disposed, which takes them out of the group), so their handlers
            // can no longer write into the new dictionary.
            while (grpLista.Controls.Count > 0) grpLista.Controls[0].Dispose();

            while (grpListaP.Controls.Count > 0) grpListaP.Controls[0].Dispose();
            while (grpListaM.Controls.Count > 0) grpListaM.Controls[0].Dispose();

            // Insert* use Add, which throws on an existing key, so the dictionary must be emptied
            // before the rows are rebuilt. Earlier selections are lost on every rebuild, PIT-D's
            // too.
            zalaczniki.Clear();
            pitd = false;

            // Fixed number of rows in the individual layout.
            ilosc_zal = 8;

            int licz = 1;

            #region Pojedyncze PIT-36
            if (!wspolne) 
            {
                grpListaP.Size = new Size(300, 0);
                grpListaM.Size = new Size(300, 0);

                grpLista.Text = "Wybierz załączniki";
                grpListaP.Visible = false;
                grpListaM.Visible = false;
                

                InsertComboRow(grpLista, "PIT-O", "PIT-O", licz);
                licz++;

                InsertCheckRow(grpLista, "PIT-D", "PIT-D", licz);
                licz++;
                InsertCheckRow(grpLista, "PIT-2K", "PIT-2K", licz);
                licz++;
                InsertCheckRow(grpLista, "PIT-B", "PIT-B", licz);
                licz++;
                InsertCheckRow(grpLista, "PIT-M", "PIT-M", licz);
                licz++;

                InsertZG(grpLista, "PIT-ZG(1)", "PIT-ZG1", licz);
                licz++;
                InsertZG(grpLista, "PIT-ZG(2)", "PIT-ZG2", licz);
                licz++;
                InsertZG(grpLista, "PIT-ZG(3)", "PIT-ZG3", licz);
                licz++;
       

                // Eight rows leave licz at 9, so the group is 9 * 25 + 10 = 235 and the form is 60
                // + 235 + 0 + 0 + 40 + 10 = 345.
                grpLista.Size = new Size(300, licz * h + 10);
                Size = new Size(325, 60 + grpLista.Size.Height + grpListaP.Size.Height + grpListaM.Size.Height + grpRodzaj.Size.Height + 10);

                return;
            }
	        #endregion
	
            #region Wspólne PIT-36
            // The joint layout stacks three groups below the choice group with 10 px gaps.
            grpLista.Text = "Wybierz załączniki - wspólne";
            grpListaP.Visible = true;
            grpListaM.Visible = true;

            InsertComboRow(grpLista, "PIT-O", "PIT-O", licz);
            licz++;
            InsertCheckRow(grpLista, "PIT-D", "PIT-D", licz);
            licz++;
            InsertCheckRow(grpLista, "PIT-2K", "PIT-2K", licz);
            licz++;

            grpLista.Size = new Size(300, licz * h + 10);


            // Each group numbers its rows from 1 because row positions are relative to the group.
            licz=1;
            
            // With the choice group at height 40 and three shared rows (110), the taxpayer group
            // starts at 40 + 110 + 10 = 160.
            grpListaP.Location = new Point(10, grpRodzaj.Size.Height + grpLista.Size.Height + 10);

            InsertCheckRow(grpListaP, "PIT-B", "PIT-B", licz);
            licz++;
            InsertCheckRow(grpListaP, "PIT-M", "PIT-M", licz);
            licz++;
            InsertZG(grpListaP, "PIT-ZG(1)", "PIT-ZG1", licz);
            licz++;
            InsertZG(grpListaP, "PIT-ZG(2)", "PIT-ZG2", licz);
            licz++;
            InsertZG(grpListaP, "PIT-ZG(3)", "PIT-ZG3", licz);
            licz++;
            grpListaP.Size = new Size(300, licz * h + 10);

            licz = 1;

            // The taxpayer group's five rows give 6 * 25 + 10 = 160, so the spouse group starts at
            // 40 + 110 + 160 + 20 = 330.
            grpListaM.Location = new Point(10, grpRodzaj.Size.Height + grpLista.Size.Height + grpListaP.Size.Height + 20);

            InsertCheckRow(grpListaM, "PIT-B małżonka", "PIT-Bmal", licz);
            licz++;
            InsertCheckRow(grpListaM, "PIT-M małżonka", "PIT-Mmal", licz);
            licz++;
            InsertZG(grpListaM, "PIT-ZG(1) małżonka", "PIT-ZG1mal", licz);
            licz++;
            InsertZG(grpListaM, "PIT-ZG(2) małżonka", "PIT-ZG2mal", licz);
            licz++;
            InsertZG(grpListaM, "PIT-ZG(3) małżonka", "PIT-ZG3mal", licz);
            licz++;
          
            grpListaM.Size = new Size(300, licz * h + 10);
          
            // Example: 60 + 110 + 160 + 160 + 40 + 20 = 550.
            Size = new Size(325, 60 + grpLista.Size.Height + grpListaP.Size.Height + grpListaM.Size.Height + grpRodzaj.Size.Height + 20);
        }
            
            #endregion


        /// <summary>
        /// Adds a label and a combo offering blank and 1–3. Choosing an item writes its number
        /// under name.
        /// </summary>
        private void InsertComboRow(Control grp, string label, string name, int licz)
        {
            #region label 1

            Label l1 = new Label();
            l1.Text = label;
            l1.Location = new Point(20, licz * h);
            l1.Size = new Size(110, 15);
            grp.Controls.Add(l1);

            #endregion

            #region comboBox

            ComboBox cbox = new ComboBox();

            cbox.Name = "cb" + name;

            // Every item carries the row key as Value; the number is only the displayed Name.
            cbox.Items.Add(new ComboItemBis("", name));

            for (int i=1; i<=3; i++)
            {
                cbox.Items.Add(new ComboItemBis(i.ToString(), name));
            }

            cbox.Location = new Point(130, licz * h);
            cbox.Size = new Size(45, 15);
            cbox.SelectedIndexChanged += new EventHandler(this.cbox_Selected_Index_Changed);
            grp.Controls.Add(cbox);

            #endregion

            // Add throws if name is already a key (ignoring case), so each name may be inserted
            // only once between clears.
            zalaczniki.Add(name, "0");
        }

        private void InsertCheckRow(Control grp, string label, string name, int licz)
        {
            #region label 1

            Label l1 = new Label();
            l1.Text = label;
            l1.Location = new Point(20, licz * h);
            l1.Size = new Size(110, 15);
            grp.Controls.Add(l1);

            #endregion

            #region checkBox

            CheckBox ch = new CheckBox();
            ch.Location = new Point(130, licz * h);
            ch.Size = new Size(15, 15);

            // chbox_CheckedChanged uses the Tag as the dictionary key.
            ch.Tag = name;
            ch.Name = "ch" + name;

            ch.CheckedChanged += new EventHandler(this.chbox_CheckedChanged);
                        
            grp.Controls.Add(ch);

            #endregion

            zalaczniki.Add(name, "0");
        }

        /// <summary>
        /// Adds a label, a fixed "dla kraju" caption and a country combo. It needs ht_kraj to be
        /// loaded first.
        /// </summary>
        private void InsertZG(Control grp, string label, string name, int licz)
        {
            #region label 1

            Label l1 = new Label();
            l1.Text = label;
            l1.Location = new Point(20, licz * h);
            l1.Size = new Size(110, 15);
            grp.Controls.Add(l1);

            #endregion

            #region label dla kraju

            l1 = new Label();
            l1.Text = "dla kraju";
            l1.Location = new Point(130, licz * h);
            l1.Size = new Size(50, 15);
            grp.Controls.Add(l1);

            #endregion

            #region comboBox

            ComboBox cbox = new ComboBox();

            cbox.Items.Add(new ComboItemBis("wybierz kraj", name));

            foreach (string k in ht_kraj.Keys)
            {
                // Items follow the Hashtable's enumeration of ht_kraj. Each item displays the
                // country name, and its value joins the row key, code and name.
                cbox.Items.Add(new ComboItemBis((string)ht_kraj[k], name + "#" + k + "#" + (string)ht_kraj[k]));
            }

            // This is set before the handler is attached, so the initial placeholder selection
            // writes nothing; the "0" comes from the Add below.
            cbox.SelectedIndex = 0;
            
            cbox.Location = new Point(180, licz * h);
            cbox.Size = new Size(100, 15);
            cbox.SelectedIndexChanged+=new EventHandler(this.cbox_kraj_Selected_Index_Changed);
            grp.Controls.Add(cbox);

            #endregion
            
            zalaczniki.Add(name, "0");
        }
    

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpRodzaj = new System.Windows.Forms.GroupBox();
            this.rdWspolne = new System.Windows.Forms.RadioButton();
            this.rdIndywidualne = new System.Windows.Forms.RadioButton();
            this.grpLista = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button3 = new System.Windows.Forms.Button();
            this.btnAnuluj = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.grpListaP = new System.Windows.Forms.GroupBox();
            this.grpListaM = new System.Windows.Forms.GroupBox();
            this.grpRodzaj.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpRodzaj
            // 
            this.grpRodzaj.Controls.Add(this.rdWspolne);
            this.grpRodzaj.Controls.Add(this.rdIndywidualne);
            this.grpRodzaj.Location = new System.Drawing.Point(10, 0);
            this.grpRodzaj.Name = "grpRodzaj";
            this.grpRodzaj.Size = new System.Drawing.Size(300, 40);
            this.grpRodzaj.TabIndex = 15;
            this.grpRodzaj.TabStop = false;
            this.grpRodzaj.Text = "Wybierz rodzaj rozliczenia:";
            // 
            // rdWspolne
            // 
            this.rdWspolne.Location = new System.Drawing.Point(152, 20);
            this.rdWspolne.Name = "rdWspolne";
            this.rdWspolne.Size = new System.Drawing.Size(144, 14);
            this.rdWspolne.TabIndex = 1;
            this.rdWspolne.Text = "Wspólne z małżonkiem";
            this.rdWspolne.CheckedChanged += new System.EventHandler(this.rdWspolne_CheckedChanged);
            // 
            // rdIndywidualne
            // 
            this.rdIndywidualne.Checked = true;
            this.rdIndywidualne.Location = new System.Drawing.Point(16, 22);
            this.rdIndywidualne.Name = "rdIndywidualne";
            this.rdIndywidualne.Size = new System.Drawing.Size(102, 14);
            this.rdIndywidualne.TabIndex = 0;
            this.rdIndywidualne.TabStop = true;
            this.rdIndywidualne.Text = "Indywidualne";
            this.rdIndywidualne.CheckedChanged += new System.EventHandler(this.rdIndywidualne_CheckedChanged);
            // 
            // grpLista
            // 
            this.grpLista.Location = new System.Drawing.Point(10, 46);
            this.grpLista.Name = "grpLista";
            this.grpLista.Size = new System.Drawing.Size(300, 20);
            this.grpLista.TabIndex = 16;
            this.grpLista.TabStop = false;
            this.grpLista.Text = "Wybierz załączniki:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.btnAnuluj);
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 192);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(319, 30);
            this.panel1.TabIndex = 17;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(274, 12);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(30, 10);
            this.button3.TabIndex = 15;
            this.button3.Text = "button3";
            this.button3.Visible = false;
            this.button3.Click += new System.EventHandler(this.button3_Click_1);
            // 
            // btnAnuluj
            // 
            this.btnAnuluj.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAnuluj.Location = new System.Drawing.Point(186, 4);
            this.btnAnuluj.Name = "btnAnuluj";
            this.btnAnuluj.TabIndex = 14;
            this.btnAnuluj.Text = "Anuluj";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(56, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 13;
            this.btnOk.Text = "Dalej >";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // grpListaP
            // 
            this.grpListaP.Location = new System.Drawing.Point(10, 86);
            this.grpListaP.Name = "grpListaP";
            this.grpListaP.Size = new System.Drawing.Size(300, 20);
            this.grpListaP.TabIndex = 18;
            this.grpListaP.TabStop = false;
            this.grpListaP.Text = "Wybierz załączniki  - podatnika:";
            this.grpListaP.Visible = false;
            // 
            // grpListaM
            // 
            this.grpListaM.Location = new System.Drawing.Point(10, 132);
            this.grpListaM.Name = "grpListaM";
            this.grpListaM.Size = new System.Drawing.Size(300, 20);
            this.grpListaM.TabIndex = 19;
            this.grpListaM.TabStop = false;
            this.grpListaM.Text = "Wybierz załączniki - małżonka:";
            this.grpListaM.Visible = false;
            // 
            // PodajZalaczniki
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(319, 222);
            this.ControlBox = false;
            this.Controls.Add(this.grpListaM);
            this.Controls.Add(this.grpListaP);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.grpLista);
            this.Controls.Add(this.grpRodzaj);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PodajZalaczniki";
            this.ShowInTaskbar = false;
            this.Text = " Nowa deklaracja";
            this.grpRodzaj.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Builds one key:value line per entry, with keys in lowercase as StringDictionary stores
        /// them. The hidden button3 shows the result.
        /// </summary>
        public string ShowDane()
        {
            string o = "";
            foreach (DictionaryEntry x in zalaczniki)
            {
                    o += x.Key + ":" + x.Value + "\n";
            }

            return o;
        }

        /// <summary>
        /// Moves chosen countries up so that filled slots come first, for the taxpayer rows and
        /// then for the spouse rows. A key that was never added reads as null, which is not "0", so
        /// a set whose rows weren't built is left unchanged.
        /// </summary>
        private void ReorderAtt()
        {
            //indywidualne - uaktualni ranking

            if (zalaczniki["pit-zg1"] == "0")
            {
                // Example 0, 0, X: this shift gives 0, X, 0, and the inner step gives X, 0, 0.
                // Values move as whole strings, so X keeps its PIT-ZG3 prefix.
                zalaczniki["pit-zg1"] = zalaczniki["pit-zg2"];
                zalaczniki["pit-zg2"] = zalaczniki["pit-zg3"];
                zalaczniki["pit-zg3"] = "0";

                if (zalaczniki["pit-zg1"] == "0")
                {
                    zalaczniki["pit-zg1"] = zalaczniki["pit-zg2"];
                    zalaczniki["pit-zg2"] = "0";
                }
            }

            // Closes a gap in the middle: A, 0, B becomes A, B, 0.
            if (zalaczniki["pit-zg2"] == "0")
            {
                zalaczniki["pit-zg2"] = zalaczniki["pit-zg3"];
                zalaczniki["pit-zg3"] = "0";
            }

            //wspolne - uaktualnij ranking
             
            if (zalaczniki["pit-zg1mal"] == "0")
            {
                // The same compaction, applied to the spouse's keys.
                zalaczniki["pit-zg1mal"] = zalaczniki["pit-zg2mal"];
                zalaczniki["pit-zg2mal"] = zalaczniki["pit-zg3mal"];
                zalaczniki["pit-zg3mal"] = "0";

                if (zalaczniki["pit-zg1mal"] == "0")
                {
                    zalaczniki["pit-zg1mal"] = zalaczniki["pit-zg2mal"];
                    zalaczniki["pit-zg2mal"] = "0";
                }
            }

            if (zalaczniki["pit-zg2mal"] == "0")
            {
                zalaczniki["pit-zg2mal"] = zalaczniki["pit-zg3mal"];
                zalaczniki["pit-zg3mal"] = "0";
            }

        }
        private void button3_Click_1(object sender, EventArgs e)
        {
            MessageBox.Show(ShowDane());
        }

        /// <summary>
        /// Toggling the pair raises CheckedChanged on both buttons. Testing Checked makes only the
        /// newly selected one rebuild the rows, and only for type 3.
        /// </summary>
        private void rdWspolne_CheckedChanged(object sender, EventArgs e)
        {
            if ((rodzaj_in == 3) && rdWspolne.Checked)
                    Process36(true);
        }

        private void rdIndywidualne_CheckedChanged(object sender, EventArgs e)
        {
            if ((rodzaj_in == 3) && rdIndywidualne.Checked)
                    Process36(false);
        }

        /// <summary>
        /// btnOk has DialogResult.OK, so the form closes after this handler.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            ReorderAtt();

            if (rdWspolne.Checked)
                indywidualnie_wspolnie = "2";
            else
                indywidualnie_wspolnie = "1";
        }

        /// <summary>
        /// Combo item that displays Name through ToString and carries Value as the data the
        /// handlers read.
        /// </summary>
        public class ComboItemBis
        {
            public string Name;
            public string Value;
            public ComboItemBis(string name, string value)
            {
                Name = name;
                Value = value;
            }
            public override string ToString()
            {
                return Name;
            }
        }

    }
}

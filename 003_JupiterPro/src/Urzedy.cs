/*
 * Tax office dialog that also holds the chosen office's data. Urzedy_Load lists every office
 * sorted by post town. Choosing one runs GetDaneUrzedu and then GetRachunkiUrzedu for its code,
 * and the caller reads the public tables afterwards. Code can also call the two loaders directly
 * without showing the form. Each loader clears its own table before querying, so a failed or empty
 * lookup never leaves an earlier office's data behind.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace JupiterPro
{
	/// <summary>
	/// Tax office picker that also holds the data of the office last chosen or loaded by code:
	/// dane_urzedu under the engine's us_ tokens, dane_urzedu_old and text1..text11 under the old
	/// token names, rachunki_urzedu with the accounts by tax kind ("PIT", "CIT", "VAT"). Cancel
	/// leaves the data as it was.
	/// </summary>
	public class Urzedy : Form
	{
		public Hashtable dane_urzedu = new Hashtable();
		public Hashtable dane_urzedu_old = new Hashtable();
		public Hashtable rachunki_urzedu = new Hashtable();
		public string text1 = "", text2 = "", text3 = "", text4 = "", text5 = "", text6 = "";
		public string text7 = "", text8 = "", text9 = "", text10 = "", text11 = "";
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private Button btnOK;
		private Button btnAnuluj;

		public Urzedy()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Loads the office with that code; an empty or unknown code leaves every table empty.
		/// </summary>
		public void GetDaneUrzedu(string kodUS)
		{
			// The reset comes before the connection and code checks, so a missing connection, an
			// empty code or no matching row all leave empty tables and empty text fields.
			dane_urzedu.Clear();
			dane_urzedu_old.Clear();
			text1 = text2 = text3 = text4 = text5 = text6 = text7 = text8 = text9 = text10 = text11 = "";
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			if (conn == null || kodUS == null || kodUS == "")
				return;
			SqlDataReader dr = null;
			try
			{
				// Bank and account come through a LEFT JOIN limited to the PIT account, so an
				// office without one still yields its row; the other kinds are read by
				// GetRachunkiUrzedu.
				SqlCommand cmd = new SqlCommand("SELECT u.s_kod_urzedu,u.s_nazwa,u.s_kod_naczelnika,u.s_ulica_dom,u.s_kod_pocztowy,u.s_miejscowosc," +
					"w.sNazwa,u.s_poczta,u.s_izba_skarbowa,u.id_wojew,r.s_bank,r.s_rachunek FROM tUSK_DANE_PODSTAWOWE u " +
					"LEFT JOIN twojewodztwa w ON w.id=u.id_wojew LEFT JOIN tUSK_RACHUNKI r ON r.s_kod_urzedu=u.s_kod_urzedu AND r.s_rodzaj='PIT' " +
					"WHERE u.s_kod_urzedu=@kod", conn);
				cmd.Parameters.AddWithValue("@kod", kodUS);
				dr = cmd.ExecuteReader();
				if (!dr.Read())
					return;
				// Chained assignments store one value under several names, e.g. the office code
				// goes to us_kod, usKodUS and text10 at once.
				dane_urzedu["us_kod"] = dane_urzedu["usKodUS"] = text10 = KlientData.Pole(dr, 0);
				dane_urzedu["us_nazwa"] = dane_urzedu["usNazwa"] = text7 = KlientData.Pole(dr, 1);
				dane_urzedu["us_kod_naczelnika"] = text11 = KlientData.Pole(dr, 2);
				dane_urzedu["us_adres_ulica_dom"] = text2 = KlientData.Pole(dr, 3);
				dane_urzedu["us_adres_kod"] = text3 = KlientData.Pole(dr, 4);
				dane_urzedu["us_adres_miejscowosc"] = text1 = KlientData.Pole(dr, 5);
				dane_urzedu["us_adres_wojewodztwo"] = text5 = KlientData.Pole(dr, 6);
				dane_urzedu["us_adres_poczta"] = text4 = KlientData.Pole(dr, 7);
				dane_urzedu["usIzbaSkarbowa"] = KlientData.Pole(dr, 8);
				// Columns 9 and 10 (province id and bank) go only to the text fields, and through
				// them only to the old-name table.
				text6 = KlientData.Pole(dr, 9);
				text8 = KlientData.Pole(dr, 10);
				dane_urzedu["us_rachunek_pit"] = text9 = KlientData.Pole(dr, 11);
				// stare and wartosci are paired by position: usMiejscowosc takes text1 (column 5)
				// and usKodNaczelnika takes text11 (column 2), so both arrays must keep the same
				// order and length.
				string[] stare = { "usMiejscowosc", "usUlica", "usKod", "usPoczta", "usWojewodztwo", "usnr_woj", "usNazwa", "usBank", "usRachunek", "usKodUS", "usKodNaczelnika" };
				string[] wartosci = { text1, text2, text3, text4, text5, text6, text7, text8, text9, text10, text11 };
				for (int i = 0; i < stare.Length; i++)
					dane_urzedu_old[stare[i]] = wartosci[i];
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

		/// <summary>
		/// Loads the office's accounts keyed by tax kind.
		/// </summary>
		public void GetRachunkiUrzedu(string kodUS)
		{
			rachunki_urzedu.Clear();
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			if (conn == null || kodUS == null || kodUS == "")
				return;
			SqlDataReader dr = null;
			try
			{
				SqlCommand cmd = new SqlCommand("SELECT s_rodzaj,s_rachunek FROM tUSK_RACHUNKI WHERE s_kod_urzedu=@kod", conn);
				cmd.Parameters.AddWithValue("@kod", kodUS);
				dr = cmd.ExecuteReader();
				// Kind and account are trimmed, and a second row of the same kind replaces the
				// first under that key.
				while (dr.Read())
					rachunki_urzedu[dr.GetString(0).Trim()] = dr.GetString(1).Trim();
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

		private void Urzedy_Load(object sender, EventArgs e)
		{
			listView1.Items.Clear();
			SqlConnection conn = DBAccess.Wspolne.GetConnection();
			if (conn == null)
				return;
			SqlDataReader dr = null;
			try
			{
				// The visible text is post town plus name, with the code kept in Tag and in the
				// second column; OK passes the Tag to the loaders.
				dr = new SqlCommand("SELECT s_kod_urzedu,s_poczta+' '+s_nazwa FROM tUSK_DANE_PODSTAWOWE ORDER BY s_poczta", conn).ExecuteReader();
				while (dr.Read())
				{
					ListViewItem item = new ListViewItem(dr.GetString(1));
					item.Tag = dr.GetString(0);
					item.SubItems.Add(dr.GetString(0));
					listView1.Items.Add(item);
					// The office chosen last is selected again.
					if (item.Tag.Equals(dane_urzedu["us_kod"]))
					{
						item.Selected = true;
						item.EnsureVisible();
					}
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
			if (listView1.SelectedItems.Count == 0)
			{
				MessageBox.Show("Proszę najpierw wybrać urząd z listy");
				return;
			}
			// Double-click also lands here. Both tables are reloaded from the database for the
			// chosen code rather than taken from the list row, and setting DialogResult closes the
			// modal form.
			string kod = (string)listView1.SelectedItems[0].Tag;
			GetDaneUrzedu(kod);
			GetRachunkiUrzedu(kod);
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
			columnHeader1.Text = "Urząd skarbowy";
			columnHeader1.Width = 330;
			columnHeader2.Text = "Kod";
			columnHeader2.Width = 60;
			listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
			listView1.FullRowSelect = true;
			listView1.GridLines = true;
			listView1.HideSelection = false;
			listView1.MultiSelect = false;
			listView1.View = View.Details;
			listView1.Location = new Point(8, 8);
			listView1.Size = new Size(416, 300);
			listView1.Name = "listView1";
			listView1.DoubleClick += new EventHandler(btnOK_Click);
			btnOK.Location = new Point(268, 316);
			btnOK.Name = "btnOK";
			btnOK.Text = "Wybierz";
			btnOK.Click += new EventHandler(btnOK_Click);
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(349, 316);
			btnAnuluj.Name = "btnAnuluj";
			btnAnuluj.Text = "Anuluj";
			AcceptButton = btnOK;
			CancelButton = btnAnuluj;
			ClientSize = new Size(432, 348);
			Controls.AddRange(new Control[] { listView1, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Urzedy";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Wybierz urząd skarbowy";
			Load += new EventHandler(Urzedy_Load);
			ResumeLayout(false);
		}
	}
}

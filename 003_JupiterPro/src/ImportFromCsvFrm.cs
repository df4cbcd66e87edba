using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows.Forms;
using DBAccess;

namespace JupiterPro
{
	/// <summary>
	/// Imports persons ("osobowe") or financial data ("finansowe") from a delimited text file laid
	/// out as ExportToCsvFrm writes it: a header row of column names, then one row a line, the same
	/// delimiters (";", TAB or one other character). A field may also be enclosed in double quotes
	/// ("" inside stands for one quote), so it can hold the delimiter.
	/// Persons: the vKLIENCI column names (Nazwisko required); a person found by PESEL, else by NIP,
	/// is updated, another is added (KlientData).
	/// Financial: Pesel and/or NIP, OkresOd, OkresDo and one column per financial category
	/// (tKATEGORIE_FINANSOWE, the codes the form scripts import); Imię, Nazwisko and id are only
	/// read by the user. Each amount goes to tKSIEGOWE for the person, the payer and the declaration
	/// kind, which vKSIEGOWE and spGetSumKsiegowe read back.
	/// The grid shows the rows read with a remark column; only rows without a remark are imported,
	/// and each is then marked "zaimportowano" or with the reason it failed.
	/// </summary>
	public class ImportFromCsvFrm : System.Windows.Forms.Form
	{
		public string rodzaj = "osobowe";
		public int id_rodzaju_rozliczenia = -1;
		public int id_platnika = -1;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.DataGrid dgDane;
		private System.Windows.Forms.GroupBox grpPlik;
		private System.Windows.Forms.TextBox txtPlik;
		private System.Windows.Forms.Button btnWybierz;
		private System.Windows.Forms.GroupBox grpSeparator;
		private System.Windows.Forms.TextBox txtSeparatorOtherChar;
		private System.Windows.Forms.RadioButton rdbSeparatorOther;
		private System.Windows.Forms.RadioButton rdbTab;
		private System.Windows.Forms.RadioButton rdbSemicolon;
		private System.Windows.Forms.Button btnWczytaj;
		private System.Windows.Forms.Label lblStan;
		private System.Windows.Forms.Button btnImportuj;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.OpenFileDialog openFileDialog;

		public ImportFromCsvFrm()
		{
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
		private void InitializeComponent()
		{
			this.pnlTop = new System.Windows.Forms.Panel();
			this.grpPlik = new System.Windows.Forms.GroupBox();
			this.txtPlik = new System.Windows.Forms.TextBox();
			this.btnWybierz = new System.Windows.Forms.Button();
			this.btnWczytaj = new System.Windows.Forms.Button();
			this.grpSeparator = new System.Windows.Forms.GroupBox();
			this.txtSeparatorOtherChar = new System.Windows.Forms.TextBox();
			this.rdbSeparatorOther = new System.Windows.Forms.RadioButton();
			this.rdbTab = new System.Windows.Forms.RadioButton();
			this.rdbSemicolon = new System.Windows.Forms.RadioButton();
			this.dgDane = new System.Windows.Forms.DataGrid();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.lblStan = new System.Windows.Forms.Label();
			this.btnImportuj = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.pnlTop.SuspendLayout();
			this.grpPlik.SuspendLayout();
			this.grpSeparator.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgDane)).BeginInit();
			this.pnlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlTop
			// 
			this.pnlTop.Controls.Add(this.grpPlik);
			this.pnlTop.Controls.Add(this.grpSeparator);
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(742, 80);
			// 
			// grpPlik
			// 
			this.grpPlik.Controls.Add(this.txtPlik);
			this.grpPlik.Controls.Add(this.btnWybierz);
			this.grpPlik.Controls.Add(this.btnWczytaj);
			this.grpPlik.Location = new System.Drawing.Point(12, 4);
			this.grpPlik.Name = "grpPlik";
			this.grpPlik.Size = new System.Drawing.Size(498, 74);
			this.grpPlik.TabStop = false;
			this.grpPlik.Text = "Plik";
			// 
			// txtPlik
			// 
			this.txtPlik.Location = new System.Drawing.Point(8, 34);
			this.txtPlik.Name = "txtPlik";
			this.txtPlik.Size = new System.Drawing.Size(330, 20);
			this.txtPlik.TabIndex = 0;
			// 
			// btnWybierz
			// 
			this.btnWybierz.Location = new System.Drawing.Point(342, 32);
			this.btnWybierz.Name = "btnWybierz";
			this.btnWybierz.Size = new System.Drawing.Size(30, 24);
			this.btnWybierz.TabIndex = 1;
			this.btnWybierz.Text = "...";
			this.btnWybierz.Click += new System.EventHandler(this.btnWybierz_Click);
			// 
			// btnWczytaj
			// 
			this.btnWczytaj.Location = new System.Drawing.Point(380, 32);
			this.btnWczytaj.Name = "btnWczytaj";
			this.btnWczytaj.Size = new System.Drawing.Size(100, 24);
			this.btnWczytaj.TabIndex = 2;
			this.btnWczytaj.Text = "Wczytaj";
			this.btnWczytaj.Click += new System.EventHandler(this.btnWczytaj_Click);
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
			this.grpSeparator.TabStop = false;
			this.grpSeparator.Text = "Separator";
			// 
			// txtSeparatorOtherChar
			// 
			this.txtSeparatorOtherChar.Location = new System.Drawing.Point(176, 34);
			this.txtSeparatorOtherChar.MaxLength = 1;
			this.txtSeparatorOtherChar.Name = "txtSeparatorOtherChar";
			this.txtSeparatorOtherChar.Size = new System.Drawing.Size(30, 20);
			this.txtSeparatorOtherChar.TabIndex = 6;
			// 
			// rdbSeparatorOther
			// 
			this.rdbSeparatorOther.Location = new System.Drawing.Point(128, 34);
			this.rdbSeparatorOther.Name = "rdbSeparatorOther";
			this.rdbSeparatorOther.Size = new System.Drawing.Size(44, 24);
			this.rdbSeparatorOther.TabIndex = 5;
			this.rdbSeparatorOther.Text = "Inny";
			// 
			// rdbTab
			// 
			this.rdbTab.Location = new System.Drawing.Point(78, 34);
			this.rdbTab.Name = "rdbTab";
			this.rdbTab.Size = new System.Drawing.Size(46, 24);
			this.rdbTab.TabIndex = 4;
			this.rdbTab.Text = "TAB";
			// 
			// rdbSemicolon
			// 
			this.rdbSemicolon.Checked = true;
			this.rdbSemicolon.Location = new System.Drawing.Point(8, 34);
			this.rdbSemicolon.Name = "rdbSemicolon";
			this.rdbSemicolon.Size = new System.Drawing.Size(66, 24);
			this.rdbSemicolon.TabIndex = 3;
			this.rdbSemicolon.TabStop = true;
			this.rdbSemicolon.Text = "Średnik";
			// 
			// dgDane
			// 
			this.dgDane.CaptionVisible = false;
			this.dgDane.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgDane.Name = "dgDane";
			this.dgDane.ReadOnly = true;
			this.dgDane.TabIndex = 7;
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.lblStan);
			this.pnlBottom.Controls.Add(this.btnImportuj);
			this.pnlBottom.Controls.Add(this.button2);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(742, 40);
			// 
			// lblStan
			// 
			this.lblStan.Location = new System.Drawing.Point(12, 14);
			this.lblStan.Name = "lblStan";
			this.lblStan.Size = new System.Drawing.Size(490, 16);
			// 
			// btnImportuj
			// 
			this.btnImportuj.Enabled = false;
			this.btnImportuj.Location = new System.Drawing.Point(518, 10);
			this.btnImportuj.Name = "btnImportuj";
			this.btnImportuj.Size = new System.Drawing.Size(100, 24);
			this.btnImportuj.TabIndex = 8;
			this.btnImportuj.Text = "Importuj";
			this.btnImportuj.Click += new System.EventHandler(this.btnImportuj_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(628, 10);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(100, 24);
			this.button2.TabIndex = 9;
			this.button2.Text = "Anuluj";
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Pliki tekstowe|*.txt;*.csv|Wszystkie pliki|*.*";
			this.openFileDialog.Title = "Wczytaj dane z pliku";
			// 
			// ImportFromCsvFrm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(742, 415);
			this.Controls.Add(this.dgDane);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.pnlTop);
			this.MinimizeBox = false;
			this.Name = "ImportFromCsvFrm";
			this.Text = "Import danych z pliku";
			this.Load += new System.EventHandler(this.ImportFromCsvFrm_Load);
			this.pnlTop.ResumeLayout(false);
			this.grpPlik.ResumeLayout(false);
			this.grpSeparator.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgDane)).EndInit();
			this.pnlBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// vKLIENCI column (as the export names it) and the KlientData field it fills; Płeć,
		/// Województwo and NazwaUS are translated in ImportujOsobe.
		/// </summary>
		static readonly string[,] pola = {
			{"Imię", "sImie"}, {"Nazwisko", "sNazwisko"}, {"NazwiskoRodowe", "sNazwiskoRodowe"},
			{"ImięOjca", "sImieOjca"}, {"ImięMatki", "sImieMatki"}, {"DataUrodzenia", "sDataUrodz"},
			{"MiejsceUrodzenia", "sMiejsceUrodz"}, {"RodzajDokumentu", "sRodzajDokumentu"},
			{"NumerDokumentu", "sNumerDokumentu"}, {"KodKrajuDokumentu", "sKodKraju"},
			{"NIP", "sNIP"}, {"Pesel", "sPesel"}, {"Ulica", "sUlica"}, {"Dom", "sDom"}, {"Lokal", "sLokal"},
			{"KodPocztowy", "sKodpocztowy"}, {"Miejscowość", "sMiejscowosc"}, {"Poczta", "sPoczta"},
			{"Powiat", "sPowiat"}, {"Gmina", "sGmina"}, {"Kraj", "sKraj"}, {"Telefon", "sTelefon"},
			{"Faks", "sFaks"}, {"Email", "sEmail"}, {"Komentarz", "sKomentarz"}};
		static readonly string[] formatyDat = {"yyyy-MM-dd", "dd-MM-yyyy", "dd.MM.yyyy"};
		const string UWAGI = "Uwagi";
		DataTable dt;
		/// <summary>
		/// Financial categories by name (tKATEGORIE_FINANSOWE).
		/// </summary>
		Hashtable kategorie = new Hashtable();

		private void ImportFromCsvFrm_Load(object sender, System.EventArgs e)
		{
			dgDane.DataSource = new DataTable("dane");
			// Amounts are booked for the selected payer, so without one there is nothing to import.
			if (rodzaj == "finansowe" && id_platnika <= 0)
			{
				grpPlik.Enabled = false;
				lblStan.Text = "Wybierz firmę (płatnika), dla której importowane są dane finansowe.";
			}
		}

		private void btnWybierz_Click(object sender, System.EventArgs e)
		{
			if (DialogResult.OK == openFileDialog.ShowDialog())
			{
				txtPlik.Text = openFileDialog.FileName;
				Wczytaj();
			}
		}

		private void btnWczytaj_Click(object sender, System.EventArgs e)
		{
			Wczytaj();
		}

		private char Separator()
		{
			if (rdbTab.Checked) return '\t';
			if (rdbSeparatorOther.Checked && txtSeparatorOtherChar.Text.Length > 0) return txtSeparatorOtherChar.Text[0];
			return ';';
		}

		/// <summary>
		/// Splits one line on the delimiter; a field starting with a quote runs to its closing quote.
		/// Null when a quote is left open.
		/// </summary>
		private static ArrayList PodzielWiersz(string linia, char sep)
		{
			ArrayList wynik = new ArrayList();
			int i = 0;
			while (true)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				if (i < linia.Length && linia[i] == '"')
				{
					for (i++; ; i++)
					{
						if (i >= linia.Length) return null;
						if (linia[i] == '"' && (i + 1 >= linia.Length || linia[i + 1] != '"')) { i++; break; }
						if (linia[i] == '"') i++;
						sb.Append(linia[i]);
					}
				}
				while (i < linia.Length && linia[i] != sep) sb.Append(linia[i++]);
				wynik.Add(sb.ToString().Trim());
				if (i >= linia.Length) return wynik;
				i++;
			}
		}

		/// <summary>
		/// Reads the file into the grid and checks the header and each row's form.
		/// </summary>
		private void Wczytaj()
		{
			btnImportuj.Enabled = false;
			// The grid stays bound: Mono's DataGrid ends the edit of its list manager on leaving focus.
			dgDane.DataSource = new DataTable("dane");
			string[] linie;
			try
			{
				linie = System.IO.File.ReadAllLines(txtPlik.Text);
			}
			catch (Exception ex)
			{
				lblStan.Text = "Nie można odczytać pliku: " + ex.Message;
				return;
			}
			ArrayList naglowek = linie.Length > 0 ? PodzielWiersz(linie[0], Separator()) : null;
			string blad = SprawdzNaglowek(naglowek);
			if (blad != null)
			{
				lblStan.Text = blad;
				return;
			}
			dt = new DataTable("dane");
			foreach (string kol in naglowek) dt.Columns.Add(kol);
			dt.Columns.Add(UWAGI);
			int zle = 0;
			for (int n = 1; n < linie.Length; n++)
			{
				if (linie[n].Trim().Length == 0) continue;
				ArrayList wiersz = PodzielWiersz(linie[n], Separator());
				DataRow dr = dt.NewRow();
				if (wiersz == null)
					dr[UWAGI] = "wiersz " + (n + 1) + ": niezamknięty cudzysłów";
				else if (wiersz.Count != naglowek.Count)
					dr[UWAGI] = "wiersz " + (n + 1) + ": pól " + wiersz.Count + " zamiast " + naglowek.Count;
				else
				{
					for (int k = 0; k < wiersz.Count; k++) dr[k] = wiersz[k];
					dr[UWAGI] = SprawdzWiersz(dr);
				}
				if (dr[UWAGI].ToString().Length > 0) zle++;
				dt.Rows.Add(dr);
			}
			dgDane.DataSource = dt;
			lblStan.Text = "Wierszy: " + dt.Rows.Count + ", z błędami: " + zle;
			btnImportuj.Enabled = dt.Rows.Count > zle;
		}

		/// <summary>
		/// Null when the header fits the import kind, otherwise why the file is refused.
		/// </summary>
		private string SprawdzNaglowek(ArrayList naglowek)
		{
			if (naglowek == null) return "Plik nie ma wiersza nagłówka.";
			// Column names of a DataTable ignore case, and the remark column is the grid's own.
			ArrayList nazwy = new ArrayList(new string[] {UWAGI.ToLower()});
			foreach (string kol in naglowek)
			{
				if (nazwy.Contains(kol.ToLower())) return "Powtórzona kolumna w nagłówku: " + kol;
				nazwy.Add(kol.ToLower());
			}
			if (rodzaj == "osobowe")
				return naglowek.Contains("Nazwisko") ? null : "Brak kolumny Nazwisko w nagłówku.";
			if (!naglowek.Contains("OkresOd") || !naglowek.Contains("OkresDo") || !(naglowek.Contains("Pesel") || naglowek.Contains("NIP")))
				return "Nagłówek musi mieć kolumny OkresOd, OkresDo oraz Pesel lub NIP.";
			PobierzKategorie();
			foreach (string kol in naglowek)
			{
				if (Array.IndexOf(new string[] {"id", "Imię", "Nazwisko", "Pesel", "NIP", "OkresOd", "OkresDo"}, kol) < 0 && !kategorie.ContainsKey(kol))
					return "Nieznana kategoria finansowa: " + kol;
			}
			return null;
		}

		private void PobierzKategorie()
		{
			kategorie.Clear();
			SqlConnection conn = Wspolne.GetConnection();
			if (conn == null) return;
			SqlDataReader dr = null;
			try
			{
				dr = new SqlCommand("SELECT id, s_nazwa, c_typ FROM tKATEGORIE_FINANSOWE", conn).ExecuteReader();
				while (dr.Read())
					kategorie[dr.GetString(1)] = new KategoriaFinansowa(dr.GetInt32(0), dr.GetString(1), dr.GetString(2)[0]);
			}
			catch (SqlException sex)
			{
				Wspolne.HandleException(sex);
			}
			finally
			{
				if (dr != null) dr.Close();
			}
		}

		private static string Pole(DataRow dr, string kol)
		{
			return dr.Table.Columns.Contains(kol) ? dr[kol].ToString() : "";
		}

		/// <summary>
		/// "" for a row that can be imported, otherwise what is wrong with it.
		/// </summary>
		private string SprawdzWiersz(DataRow dr)
		{
			DateTime d;
			if (rodzaj == "osobowe")
				return Pole(dr, "Nazwisko").Length == 0 ? "brak nazwiska" : "";
			if (Pole(dr, "Pesel").Length == 0 && Pole(dr, "NIP").Length == 0)
				return "brak PESEL i NIP";
			if (!DateTime.TryParseExact(Pole(dr, "OkresOd"), formatyDat, null, DateTimeStyles.None, out d)
				|| !DateTime.TryParseExact(Pole(dr, "OkresDo"), formatyDat, null, DateTimeStyles.None, out d))
				return "zła data okresu";
			foreach (string kod in kategorie.Keys)
			{
				if (dr.Table.Columns.Contains(kod) && Pole(dr, kod).Length > 0 && Kwota(Pole(dr, kod)) == null)
					return "zła kwota: " + kod;
			}
			return "";
		}

		/// <summary>
		/// Amount written with a comma or a dot and optional spaces; null when it is no number.
		/// </summary>
		private static object Kwota(string s)
		{
			decimal m;
			if (decimal.TryParse(s.Replace(" ", "").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out m)) return m;
			return null;
		}

		private static object Szukaj(SqlConnection conn, string sql, string wartosc)
		{
			SqlCommand cmd = new SqlCommand(sql, conn);
			cmd.Parameters.Add("@p", SqlDbType.NVarChar).Value = wartosc;
			return cmd.ExecuteScalar();
		}

		/// <summary>
		/// Active person with this PESEL or, without one, with this NIP (dashes ignored); -1 if none.
		/// </summary>
		private static int ZnajdzOsobe(SqlConnection conn, string pesel, string nip)
		{
			if (pesel.Length == 0 && nip.Length == 0) return -1;
			object id = pesel.Length > 0
				? Szukaj(conn, "SELECT id FROM tKlient WHERE cAktywny='t' AND sPESEL=@p", pesel)
				: Szukaj(conn, "SELECT id FROM tKlient WHERE cAktywny='t' AND REPLACE(sNIP,'-','')=@p", nip.Replace("-", ""));
			return id == null || id == DBNull.Value ? -1 : Convert.ToInt32(id);
		}

		private void btnImportuj_Click(object sender, System.EventArgs e)
		{
			SqlConnection conn = Wspolne.GetConnection();
			if (conn == null) return;
			int dobre = 0, zle = 0;
			foreach (DataRow dr in dt.Rows)
			{
				if (dr[UWAGI].ToString().Length > 0) continue;
				try
				{
					dr[UWAGI] = rodzaj == "osobowe" ? ImportujOsobe(conn, dr) : ImportujFinansowe(conn, dr);
				}
				catch (SqlException sex)
				{
					dr[UWAGI] = sex.Message;
				}
				if (dr[UWAGI].ToString() == "zaimportowano") dobre++; else zle++;
			}
			lblStan.Text = "Zaimportowano: " + dobre + ", nie zaimportowano: " + zle;
			btnImportuj.Enabled = false;
			// All done: the dialog closes with OK. Otherwise it stays open with the remarks, and
			// closing it still reports OK if anything came in, so the caller refreshes its list.
			if (dobre > 0) button2.DialogResult = DialogResult.OK;
			if (zle == 0) DialogResult = DialogResult.OK;
		}

		private string ImportujOsobe(SqlConnection conn, DataRow dr)
		{
			int id = ZnajdzOsobe(conn, Pole(dr, "Pesel"), Pole(dr, "NIP"));
			KlientData klient = id > 0 ? new KlientData(id) : new KlientData();
			for (int i = 0; i < pola.GetLength(0); i++)
			{
				if (dr.Table.Columns.Contains(pola[i, 0]))
					typeof(KlientData).GetField(pola[i, 1]).SetValue(klient, Pole(dr, pola[i, 0]));
			}
			if (Pole(dr, "Płeć").Length > 0) klient.cPlec = Pole(dr, "Płeć")[0];
			if (dr.Table.Columns.Contains("Pesel") || dr.Table.Columns.Contains("NIP"))
				klient.cIdentyfikatorPodatkowy = klient.sPesel.Length > 0 ? 'p' : 'n';
			if (Pole(dr, "Województwo").Length > 0)
			{
				object w = Szukaj(conn, "SELECT id FROM twojewodztwa WHERE sNazwa=@p", Pole(dr, "Województwo"));
				if (w == null) return "nieznane województwo";
				klient.idWojew = Convert.ToInt32(w);
			}
			if (Pole(dr, "NazwaUS").Length > 0)
			{
				object us = Szukaj(conn, "SELECT s_kod_urzedu FROM tUSK_DANE_PODSTAWOWE WHERE s_nazwa=@p", Pole(dr, "NazwaUS"));
				if (us == null) return "nieznany urząd skarbowy";
				klient.sKodUS = us.ToString();
			}
			klient.SetDbData();
			return klient.Id > 0 ? "zaimportowano" : "nie zapisano osoby";
		}

		private string ImportujFinansowe(SqlConnection conn, DataRow dr)
		{
			int id_klient = ZnajdzOsobe(conn, Pole(dr, "Pesel"), Pole(dr, "NIP"));
			if (id_klient < 0) return "nie znaleziono osoby";
			foreach (string kod in kategorie.Keys)
			{
				if (!dr.Table.Columns.Contains(kod) || Pole(dr, kod).Length == 0) continue;
				SqlCommand cmd = new SqlCommand("INSERT INTO tKSIEGOWE (id_klient, id_firma, id_deklaracji, s_kod, m_kwota, dtOkresOd, dtOkresDo) " +
					"VALUES (@id_klient, @id_firma, @id_deklaracji, @s_kod, @m_kwota, @dtOkresOd, @dtOkresDo)", conn);
				cmd.Parameters.Add("@id_klient", SqlDbType.Int).Value = id_klient;
				cmd.Parameters.Add("@id_firma", SqlDbType.Int).Value = id_platnika;
				cmd.Parameters.Add("@id_deklaracji", SqlDbType.Int).Value = id_rodzaju_rozliczenia;
				cmd.Parameters.Add("@s_kod", SqlDbType.NVarChar).Value = kod;
				cmd.Parameters.Add("@m_kwota", SqlDbType.Money).Value = Kwota(Pole(dr, kod));
				cmd.Parameters.Add("@dtOkresOd", SqlDbType.DateTime).Value = DateTime.ParseExact(Pole(dr, "OkresOd"), formatyDat, null, DateTimeStyles.None);
				cmd.Parameters.Add("@dtOkresDo", SqlDbType.DateTime).Value = DateTime.ParseExact(Pole(dr, "OkresDo"), formatyDat, null, DateTimeStyles.None);
				cmd.ExecuteNonQuery();
			}
			return "zaimportowano";
		}
	}
}

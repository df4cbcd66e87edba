/*
 * Windows Forms dialog that runs one batch over many clients of one company for one kind of tax
 * return, for the year before the context date. It either generates new returns or prints the
 * newest saved ones. The constructor fixes the year, mode and layout, and loading the form fills
 * the list through one of two queries chosen by the mode. The main button walks the list. In
 * generating mode it loads each client's bookkeeping sums, starts or resets the AxMotorX engine,
 * steps its wizard, and stores the data plus its exported variables in one transaction. In
 * printing mode it reopens each saved return in the engine and prints it. While running, the
 * engine raises EventGetExVar and EventImport, whose handlers answer from shared fields (klient,
 * firma, sdDaneFinansowe, id_rozliczenia, the signer boxes), so these must be set before each
 * engine call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Specialized;
using AxMotorXLib;
using DBAccess;

namespace JupiterPro
{
	/// <summary>
	/// Formularz odpowiedzialny za generowanie rozliczen seryjnych.
	/// id_klient - id klienta dla ktorego zapisywane sa rozliczenia.
	/// tryb_pracy - okresla, jaki z biegow nalezy wykonac po wypelnieniu formularza.
	/// </summary>
	public class RozliczenieSeryjne : System.Windows.Forms.Form
	{
		/// <summary>
		/// Stays -1 until the generating loop sets it per client; the event handlers copy it into
		/// klient.Id when the engine asks for "osoba" or "podatnik_us".
		/// </summary>
		int id_klient = -1;				// Id klienta dla którego zapisywane będzie rozliczenie.
		int id_wlasciciel = -1;				// Id wlasciciela firmy.
		/// <summary>
		/// Id of the saved return being printed. The printing loop sets it per list item, and
		/// EventImport reads it to load UPO values.
		/// </summary>
		int id_rozliczenia = -1;
		/// <summary>
		/// "generuj" selects generating; the batch loop also acts on "drukuj", and any other value
		/// only advances the progress bar.
		/// </summary>
		string tryb_pracy = "";
		int id_rodzaju = -1;
		string nazwa_rodzaju = "";
		int id_firmy = -1;
		/// <summary>
		/// Filled by InitMotor from tWersja_Rozliczen, together with sNazwaWersji; DodajRozliczenie
		/// reuses both as the year and wizard name of the stored return.
		/// </summary>
		string sRokSkryptu;
		string sNazwaWersji;
		int id_wersji = -1;
		/// <summary>
		/// Year every query and engine variable works on: the context date's year minus one.
		/// </summary>
		int rok_filtr_seryjne	= -1;
		/// <summary>
		/// Replaced with a new KlientData for each client in the generating loop; the engine event
		/// handlers read its fields, so it must match the client being processed.
		/// </summary>
		KlientData klient = new KlientData();
		FirmaData firma  = new FirmaData();    
		DateTime data_kontekstowa;		// Używana do wyszukania wersji rozliczenia i jego aktualności.
		DateTime data_od;
		DateTime data_do;
		/// <summary>
		/// Created lazily by the event handlers on first use, then reused for every tax-office
		/// lookup.
		/// </summary>
		Urzedy urz;

		/// <summary>
		/// A StringDictionary, so keys match regardless of case and a missing key reads as null;
		/// PobierzFinansowe refills it for each client.
		/// </summary>
		public StringDictionary sdDaneFinansowe = new StringDictionary();	// Dane finansowe podatnika wyciagniete z podsumowania zapisow ksiegowych.
		/// <summary>
		/// Patterns for GetSqlCond, indexed like the operator combo boxes: equals, not equals,
		/// contains, starts with.
		/// </summary>
		private string[] znak = new string[] {" {0} like '{1}'", " {0} not like '{1}' ", " {0} LIKE '%{1}%'", " {0} LIKE '{1}%'"};
		private System.ComponentModel.Container components;
		private AxMotorXLib.AxMotorX axMotorX1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox grpOsoba;
		private System.Windows.Forms.TextBox txtNazwisko;
		private System.Windows.Forms.TextBox txtImie;
		private System.Windows.Forms.GroupBox grpKryteria;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblOpis;
		private System.Windows.Forms.ListView lstOsoby;
		private System.Windows.Forms.TextBox txtImie_search;
		private System.Windows.Forms.TextBox txtNazwisko_search;
		private System.Windows.Forms.ComboBox cmbNazwisko;
		private System.Windows.Forms.ComboBox cmbImie;
		private System.Windows.Forms.Button btnPobierz;
		private System.Windows.Forms.Label lblUwaga;
		private System.Windows.Forms.Label lblImie;
		private System.Windows.Forms.Label lblNazwisko;
		private System.Windows.Forms.Button btnGenerujDrukuj;
		private System.Windows.Forms.CheckBox chkNieGeneruj;
		public Kontrolki.ComboCtrl cmbEDeklaracja;
		private System.Windows.Forms.Label lblEdeklaracje;
		private System.Windows.Forms.Label lblStatusy;
		/// <summary>
		/// Order matters here: InitializeComponent must create the controls first, then the year,
		/// the company and the mode-specific layout are set. The column headers are built last so
		/// that cols and the sorter agree on column count.
		/// </summary>
		public RozliczenieSeryjne(DateTime DataKontekstowa, int IdRodzaju, string NazwaRodzaju, int IdFirmy, string TrybPracy)
		{
			InitializeComponent();

			data_kontekstowa = DataKontekstowa; //na jakim formularzu byla naciskana opcja seryjnego wygenerowania rozliczen
			// For a context date of 2024-03-10 this gives 2023, and data_od/data_do become the
			// boundaries of 2023 as returned by Wspolne.
			rok_filtr_seryjne = data_kontekstowa.Year - 1;
			data_od = Wspolne.GetStartOfYear(rok_filtr_seryjne);
			data_do = Wspolne.GetEndOfYear(rok_filtr_seryjne);
			id_rodzaju = IdRodzaju;
			nazwa_rodzaju = NazwaRodzaju;
			id_firmy = IdFirmy;
			tryb_pracy = TrybPracy;
			firma = new FirmaData(id_firmy);
			firma.Id = id_firmy;

			// Index 0 ("Równa się") is selected because GetSqlCondParam uses SelectedIndex to
			// index its patterns, and -1 would not index them.
			cmbNazwisko.SelectedIndex = 0;
			cmbImie.SelectedIndex = 0;

			cmbEDeklaracja.cb.Items.Add("bez znaczenia");
			cmbEDeklaracja.cb.Items.Add("utworzona");
			cmbEDeklaracja.cb.Items.Add("podpisana");
			cmbEDeklaracja.cb.Items.Add("przetwarzana*");
			cmbEDeklaracja.cb.Items.Add("złożona*");
			cmbEDeklaracja.cb.Items.Add("bez e-deklaracji");

			// The designer leaves Value empty; "bez znaczenia" is the case in
			// PobierzRozliczeniaKlientow that adds no status filter.
			if (cmbEDeklaracja.Value.Equals(""))
			{
				cmbEDeklaracja.Value = "bez znaczenia";
			}
			// akomodacja interfejsu w zaleznosci od trybu pracy
			if(tryb_pracy == "generuj")
			{
				// Generating mode: the signer fields are shown and prefilled from the company
				// representative. Their text is what the engine receives for the sporzadzajacy_
				// and firmaReprezentant variables.
				grpOsoba.Text = "Osoba podpisująca:";
				lblUwaga.Visible = false;
				lblImie.Visible = true;
				txtImie.Visible = true;
				lblNazwisko.Visible = true;
				txtNazwisko.Visible = true;
				txtImie.Text = firma.sImieReprezentant;
				txtNazwisko.Text = firma.sNazwiskoReprezentant;
				btnGenerujDrukuj.Text = "Generuj";
				this.Text = "Rozliczenia seryjne " + nazwa_rodzaju + " za rok " + rok_filtr_seryjne.ToString();
				// cols keeps the plain header texts in column order; lstOsoby_ColumnClick restores
				// headers from it before adding the sort marker.
				cols = new string[] {"Imię", "Nazwisko"};
				lstOsoby.Columns.Add("Imię", 200, HorizontalAlignment.Left);
				lstOsoby.Columns.Add("Nazwisko", 200, HorizontalAlignment.Left);
				chkNieGeneruj.Visible = true;
				lblEdeklaracje.Visible = false;
                lblStatusy.Visible = false;
                cmbEDeklaracja.Visible = false;
			}
			else
			{
				// Printing mode hides the signer fields, shows the note about the newest returns,
				// and shows the e-declaration status filter, which only PobierzRozliczeniaKlientow
				// reads.
				grpOsoba.Text = "Uwaga:";
				lblUwaga.Text = "Wybrane zostaną najnowsze rozliczenia " + nazwa_rodzaju + " za rok " + rok_filtr_seryjne.ToString();
				lblUwaga.Visible = true;
				lblImie.Visible = false;
				txtImie.Visible = false;
				lblNazwisko.Visible = false;
				txtNazwisko.Visible = false;
				btnGenerujDrukuj.Text = "Drukuj";
				this.Text = "Wydruki seryjne " + nazwa_rodzaju + " za rok " + rok_filtr_seryjne.ToString();
				// Three visible columns. Each row also carries a fourth subitem, filled by
				// PobierzRozliczeniaKlientow, that the loop reads.
				cols = new string[] {"Imię", "Nazwisko", "Data"};
				lstOsoby.Columns.Add("Imię", 135, HorizontalAlignment.Left);
				lstOsoby.Columns.Add("Nazwisko", 135, HorizontalAlignment.Left);
				lstOsoby.Columns.Add("Data", 130, HorizontalAlignment.Left);
				chkNieGeneruj.Visible = false;
				lblEdeklaracje.Visible = true;
                lblStatusy.Visible = true;
                cmbEDeklaracja.Visible = true;
			}
			// lista akceptuje funkcje sortowania
			lvwColumnSorter = new ListViewColumnSorter();
			// lstOsoby.Sort() and every later sort use this comparer with its SortColumn and
			// Order.
			this.lstOsoby.ListViewItemSorter = lvwColumnSorter;
			// Wykonanie sortowania dla pierwszej kolumny
			lvwColumnSorter.SortColumn = 0;
			lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
			// Column 0 starts as the ascending sort column, so its header gets the same ascending
			// marker character that lstOsoby_ColumnClick uses.
			lstOsoby.Columns[0].Text = cols[0] + " " + '\u06F8';
			lstOsoby.Sort();

		}

		/// <summary>
		/// Builds the form without InitializeComponent, so no controls exist and none of the mode
		/// setup above runs.
		/// </summary>
		public RozliczenieSeryjne()
		{	}

		private void RozliczenieSeryjne_Load(object sender, System.EventArgs e)
		{
			// Fills the list as soon as the form opens, with the same code the "Filtruj" button
			// runs.
			this.btnPobierz_Click(sender, e);
		}

		//******************************************************************
		//******************************************************************

		private void btnPobierz_Click(object sender, System.EventArgs e)
		{
			// The mode decides which list is built: clients, with their id in Tag, for generating,
			// or saved returns, with the return id in Tag, for printing.
			if(tryb_pracy == "generuj")
			{
				PobierzKlientow();
				return;
			}
			PobierzRozliczeniaKlientow();
		}

		private void PobierzKlientow()
		{
			// Clients are taken from vKSIEGOWE, so only clients with bookkeeping rows for this
			// declaration type, company and year-long period are listed.
			lstOsoby.Items.Clear();

			// The period filter compares the yyyy-mm-dd part of the dates converted to text in style 120.
			string sSql = "WHERE id_deklaracji=" + Convert.ToString(id_rodzaju) + " and id_firma=" + Convert.ToString(id_firmy) +
				" and convert(varchar(10), dtOkresOd, 120)>='" + data_od.ToString("yyyy-MM-dd") + "' and convert(varchar(10), dtOkresDo, 120)<='" + data_do.ToString("yyyy-MM-dd") + "'";
			System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand();
			// The name filters add parameters to comm now, before its CommandText is set, so they
			// travel with the final query.
			if (txtNazwisko_search.Text.Trim().Length > 0) sSql += " AND " + GetSqlCondParam(comm, txtNazwisko_search.Text, "sNazwisko", cmbNazwisko.SelectedIndex, "@nazwisko");
			if (txtImie_search.Text.Trim().Length > 0) sSql += " AND " + GetSqlCondParam(comm, txtImie_search.Text, "sImie", cmbImie.SelectedIndex, "@imie");
			System.Data.SqlClient.SqlConnection conn = Wspolne.GetConnection();
			System.Data.SqlClient.SqlDataReader dr = null;
            // distinct keeps one row per client even when the view holds many entries for them.
            string strSql = @"SELECT distinct id_klient, sImie, sNazwisko FROM vKSIEGOWE " + sSql; 
            // When checked, clients that already have a row in vROZLICZENIA for this type and
            // company within the date filter are left out.
            if(chkNieGeneruj.Checked)
			{
				string pom = "WHERE id_rodzaj=" + Convert.ToString(id_rodzaju) + " and id_firma=" + Convert.ToString(id_firmy) +
					" and convert(varchar, OkresOd, 112)>='" + data_od.ToString("yyyy.MM.dd") + "' and convert(varchar, OkresOd, 112)<='" + data_od.ToString("yyyy.MM.dd") + "'";

				strSql += @" AND id_klient NOT IN (SELECT id_klient FROM vROZLICZENIA " + pom + ")";
			}
			try
			{
				comm.CommandText = strSql;
				comm.Connection = conn;
				dr = comm.ExecuteReader();
				while(dr.Read())
				{
					ListViewItem lwi = new ListViewItem();
					// Tag keeps the client id; the generating loop casts it back to int.
					lwi.Tag = dr.GetInt32(0);

					lwi.Text = (!dr.IsDBNull(1)) ? dr.GetString(1).Trim() : "";
					lwi.SubItems.Add((!dr.IsDBNull(2)) ? dr.GetString(2).Trim() : "");

					lstOsoby.Items.Add(lwi);
				}
				// An empty result leaves the list empty and only changes the caption.
				lblOpis.Text = (lstOsoby.Items.Count > 0) ? "Rozliczenia seryjne dla:" : "Brak danych finansowych dla zadanych kryteriów.";
			}
			catch (SqlException er)
			{
				Wspolne.HandleException(er);
				return;
			}
			dr.Close();
		}

		/// <summary>
		/// Builds the printing list: for each client, the newest saved return of this type, company
		/// and year.
		/// </summary>
		private void PobierzRozliczeniaKlientow()
		{
			lstOsoby.Items.Clear();
			// The year test matches text: with 2023, any OkresDo whose text form contains "2023"
			// passes.
			string sFilter = "WHERE id_klient>-1 AND id_rodzaj=" + Convert.ToString(id_rodzaju) + " AND id_firma=" + Convert.ToString(id_firmy) +
				" AND OkresDo LIKE '%" + Convert.ToString(rok_filtr_seryjne) + "%'";
			System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand();
			if ( txtNazwisko_search.Text.Trim().Length > 0 ) sFilter += " AND " + GetSqlCondParam(comm, txtNazwisko_search.Text, "sNazwisko", cmbNazwisko.SelectedIndex, "@nazwisko");
			if ( txtImie_search.Text.Trim().Length > 0 ) sFilter += " AND " + GetSqlCondParam(comm, txtImie_search.Text, "sImie", cmbImie.SelectedIndex, "@imie");
			// Maps the combo choice to sStatusElfina conditions. "podpisana" accepts two stored
			// statuses, and the starred choices also require cTrybRoboczy = 't'.
			switch(cmbEDeklaracja.Value)
			{
				case "bez znaczenia":
					break;
				case "utworzona":
					sFilter += " AND sStatusElfina = 'utworzona' ";
					break;
				case "podpisana":
					sFilter += " AND (sStatusElfina = 'autoryzowana' OR sStatusElfina = 'podpisana') ";
					break;
				case "przetwarzana*":
					sFilter += " AND (sStatusElfina = 'przetwarzana' AND cTrybRoboczy = 't') ";
					break;
				case "złożona*":
					sFilter += " AND (sStatusElfina = 'złożona' AND cTrybRoboczy = 't') ";
					break;
				case "bez e-deklaracji":
					sFilter += " AND sStatusElfina IS NULL ";
					break;
				default:
					break;
			}
	

			System.Data.SqlClient.SqlConnection conn = Wspolne.GetConnection();
			System.Data.SqlClient.SqlDataReader dr = null;

			// The inner query finds each client's latest data_modyfikacji, and the join returns
			// the rows carrying it. Two rows with the same latest time both come back. Rows are
			// ordered by wizzard.
			string strSql = @"select a.id, a.sImie, a.sNazwisko, a.data_modyfikacji, a.wizzard from
				( select id_klient, max(data_modyfikacji) as maxdata from vRozliczenia " +
				sFilter + @" group by id_klient) as b inner join vRozliczenia as a on 
				a.id_klient = b.id_klient and a.data_modyfikacji = b.maxdata  order by a.wizzard";

			try
			{
				comm.CommandText = strSql;
				comm.Connection = conn;
				dr = comm.ExecuteReader();
				while(dr.Read())
				{
					ListViewItem lwi = new ListViewItem();
					// Tag holds the return id (a.id), not the client id.
					lwi.Tag = dr.GetInt32(0);
	
					lwi.Text = (!dr.IsDBNull(1)) ? dr.GetString(1).Trim() : "";
					lwi.SubItems.Add((!dr.IsDBNull(2)) ? dr.GetString(2).Trim() : "");
					// Subitem 2 is the visible Data column; subitem 3 holds the wizzard value,
					// which the printing loop reads.
					lwi.SubItems.Add((!dr.IsDBNull(3)) ? dr.GetString(3).Trim() : "");
					lwi.SubItems.Add((!dr.IsDBNull(4)) ? dr.GetString(4).Trim() : "");
					
					lstOsoby.Items.Add(lwi);
				}
				lblOpis.Text = (lstOsoby.Items.Count > 0) ? "Rozliczenia seryjne dla:" : "Brak rozliczeń dla zadanych kryteriów.";
			}
			catch (SqlException er)
			{
				Wspolne.HandleException(er);
				return;
			}
			dr.Close();
		}

		/// <summary>
		/// Runs the batch over every row still in the list, in display order. A return from
		/// InitMotor or PobierzFinansowe failing ends the whole batch at once, and the progress bar
		/// and summary are then left as they were.
		/// </summary>
		private void btnGeneruj_Click(object sender, System.EventArgs e)
		{
			int i = 0;
			// Returns whose save failed are not counted in the summary.
			int niezapisane = 0;
			string DataModyfikacji = "";
			progressBar1.Minimum = 0;
			// One progress step per list row, so Maximum equals the row count.
			progressBar1.Maximum = lstOsoby.Items.Count;
			progressBar1.Visible = true;

			try
			{
				foreach(ListViewItem item in lstOsoby.Items)
				{
					i++;
					if(tryb_pracy == "generuj")
					{
						// klient and id_klient are set before the engine starts, because its
						// events read them while the wizard runs.
						klient = new KlientData((int)item.Tag);
						id_klient = (int)item.Tag;
						// The client's sums must be loaded before the wizard step, since
						// EventImport answers "finansowe" requests from sdDaneFinansowe.
						if (!PobierzFinansowe((int)item.Tag, id_firmy, id_rodzaju, rok_filtr_seryjne)) return;
						// Only the first client loads the script through InitMotor; later clients
						// reuse the loaded engine after Reset.
						if(i == 1)
						{
							if(!InitMotor(-1, nazwa_rodzaju + "_seria")) return;
						}
						else
							axMotorX1.Reset();
						// One wizard step is taken per client; the engine's events fill in client
						// and financial data during it.
						axMotorX1.GoNextWizardPage();
						// The batch goes on after a failed save. rollbackOcured has already told the
						// user about that client.
						if (!ZapiszRozliczenie((int)item.Tag)) niezapisane++;
					}
					else if(tryb_pracy == "drukuj")
					{
						// Set before InitMotor so that EventImport can load UPO values for this
						// return while the engine runs.
						id_rozliczenia = (int)item.Tag;
						// Subitem 3 holds the wizzard value, which is passed to InitMotor as the
						// wizard name.
						DataModyfikacji = item.SubItems[3].Text;
						if (!InitMotor((int)item.Tag, DataModyfikacji)) return;
						// The first return is printed without auto-print; from the second one on,
						// auto-print is switched on in the engine.
						if(i > 1) axMotorX1.SetAutoPrint(true);
						axMotorX1.OpenUserData(GetRozliczenieXML((int)item.Tag));
						axMotorX1.SaveUserData();
						// PrintEx returning 0 stops the batch; the items already printed stay
						// printed, and the summary counts the stopped item too.
						if( axMotorX1.PrintEx(2, "", "") == 0 ) break;
					}
					progressBar1.Value = i;
				}
				progressBar1.Visible = false;
			}
			catch(Exception ex)
			{
				Wspolne.HandleException(ex);
			}
			this.label2.Refresh();
			// Example: 10 rows with 2 failed saves show 8. In printing mode niezapisane stays 0,
			// so the count is the number of items reached.
			this.label2.Text = "wygenerowano: " + (i - niezapisane).ToString() + " rozliczeń";
		}

		/// <summary>
		/// Loads the engine script for either the current version (id_rozliczenia -1) or the
		/// version stored with a saved return. It returns false when no version row is found, when
		/// any of the four text fields is null, or when InitByFile returns 0.
		/// </summary>
		public bool InitMotor(int id_rozliczenia, string sWizzard)
		{
			// The current version is looked up from the declaration type and a date Wspolne
			// derives from the context date, on every call, even for saved returns.
			id_wersji = Wspolne.GetWersja(id_rodzaju, Wspolne.MaxDataDo(1, data_kontekstowa));

			string sSQL;
			string t_skrypt = null;
			string t_skrypt_pass = null;
			string path_to_emf = null;
			SqlConnection conn = Wspolne.GetConnection();
			if(conn == null) return false;

			if (id_rozliczenia == -1)
				sSQL =  @"select id, t_skrypt, t_skrypt_pass, t_nazwa, sRokAplikacji from tWersja_Rozliczen where id="
					+ id_wersji;
			else
				sSQL = @"select id, t_skrypt, t_skrypt_pass, t_nazwa, sRokAplikacji from tWersja_Rozliczen where id=(select wersja_skryptu from vRozliczenia where id="
					+ Convert.ToString(id_rozliczenia) + ")";

			// Reads one tWersja_Rozliczen row: script file, script password, version name and
			// application year.
			SqlCommand myComm = new SqlCommand(sSQL, conn);
			SqlDataReader dr = null;

			try
			{
				dr = myComm.ExecuteReader();
				if(dr.Read())
				{
					t_skrypt = (dr.IsDBNull(1)) ? null : dr.GetString(1);
					t_skrypt_pass = (dr.IsDBNull(2)) ? null : dr.GetString(2);
					sNazwaWersji = (dr.IsDBNull(3)) ? null : dr.GetString(3);
					sRokSkryptu = (dr.IsDBNull(4)) ? null : dr.GetString(4);
				}
				else return false;
			}
			catch (SqlException er)
			{
				Wspolne.HandleException(er);
			}
			finally
			{
				if (dr != null)
					if (!dr.IsClosed)
						dr.Close();
			}

			// A SqlException is handled above without returning, so t_skrypt stays null and this
			// check turns it into false.
			if( t_skrypt == null || t_skrypt_pass == null || sRokSkryptu == null || sNazwaWersji == null ) return false;

			t_skrypt = Application.StartupPath + "\\skrypty\\" + t_skrypt;
			// Image folder name includes the script year, e.g. year "2023" gives
			// ...\obrazy\emf2023 under the application folder.
			path_to_emf = Application.StartupPath + "\\obrazy\\emf" + sRokSkryptu;
			if(axMotorX1.InitByFile(t_skrypt, t_skrypt_pass, sWizzard, path_to_emf, "") == 0)
				return false;

			return true;
		}

		/// <summary>
		/// Saves the engine's current data for one client as a new return plus its exported
		/// variables. Both writes run in one transaction, so either both are stored or neither is;
		/// every failure path rolls back and shows the "not saved" message.
		/// </summary>
		public bool ZapiszRozliczenie(int id_klienta)
		{
			// If the engine refuses to save, nothing is opened or written, and no message is
			// shown.
			if( axMotorX1.SaveUserData() == 0 ) return false;
			string t_dane = axMotorX1.GetUserData();
			string export = axMotorX1.GetExport();

			SqlConnection conn = Wspolne.GetConnection();
			if(conn == null) return false;
			SqlTransaction objSqlTran = conn.BeginTransaction();
		
			try 
			{
				// -1 means the stored procedure failed or gave no id.
				int id_rozl = DodajRozliczenie(conn, objSqlTran, id_klienta, t_dane);
				if(id_rozl == -1) 
				{
					rollbackOcured(objSqlTran);
					return false;
				}
				if(!ExportXML2db(conn, objSqlTran, id_rozl, export)) 
				{
					rollbackOcured(objSqlTran);
					return false;
				}
				
				objSqlTran.Commit();
				return true;

			}
			catch (Exception er) 
			{
				Wspolne.HandleException(er);
				rollbackOcured(objSqlTran);
			}
			return false;
		}

		private int DodajRozliczenie(SqlConnection conn, SqlTransaction myTran, int id_klienta, string t_dane)
		{
			int id_rozliczenia = -1;
			try
			{
				SqlCommand comm = new SqlCommand("spRozliczenie", conn);
				comm.Transaction = myTran;
				comm.CommandType = CommandType.StoredProcedure;

				SqlParameter param = comm.Parameters.Add("@id", SqlDbType.Int);
				param.Value = DBNull.Value;

				param = comm.Parameters.Add("@idklient", SqlDbType.Int);
				param.Value = id_klienta;

				param = comm.Parameters.Add("@idfirma", SqlDbType.Int);
				param.Value = id_firmy;

				param = comm.Parameters.Add("@imotorv", SqlDbType.Int);
				string sVersia = axMotorX1.GetMotorVersion();
				string[] number = sVersia.Split(new char[] {'.'}, 4);
				param.Value = (((Convert.ToInt32(number[0]) * 256 + Convert.ToInt32(number[1])) * 256
					+ Convert.ToInt32(number[2])) * 256 + Convert.ToInt32(number[3]));

				param = comm.Parameters.Add("@iskryptv", SqlDbType.Int);
				param.Value = id_wersji;

				param = comm.Parameters.Add("@swizzard", SqlDbType.VarChar);
				// The wizard name is stored with the "_seria" suffix, matching the name given to
				// InitMotor for the first client.
				param.Value = this.sNazwaWersji + "_seria";

				param = comm.Parameters.Add("@irok", SqlDbType.Int);
				param.Value = Convert.ToInt32(this.sRokSkryptu);

				param = comm.Parameters.Add("@snazwa", SqlDbType.VarChar);
				param.Value = nazwa_rodzaju + " " + klient.sNazwisko + " " + klient.sImie;

				param = comm.Parameters.Add("@skomentarz", SqlDbType.VarChar);
				param.Value = "wygenerowano seryjnie";

				param = comm.Parameters.Add("@c_charakter", SqlDbType.VarChar);
				param.Value = 'p';

				param = comm.Parameters.Add("@dtOkresOd", SqlDbType.DateTime);
				// DateTime.MinValue is sent as SQL NULL instead of as a date.
				if(this.data_od == DateTime.MinValue)  param.Value = DBNull.Value;
				else param.Value = this.data_od;

				param = comm.Parameters.Add("@dtOkresDo", SqlDbType.DateTime);
				if(this.data_do == DateTime.MinValue) param.Value = DBNull.Value;
				else param.Value = this.data_do;

				param = comm.Parameters.Add("@tdane", SqlDbType.Text);
				param.Value = t_dane;

				param = comm.Parameters.Add("@idout", SqlDbType.Int);
				param.Direction = ParameterDirection.Output;

				comm.ExecuteNonQuery();
				// Read after execution, when the output parameter holds the value set by the
				// procedure.
				id_rozliczenia = Convert.ToInt32(param.Value);
			}
			catch (SqlException er)
			{
				// The error is shown both as raw text and through HandleException.
				MessageBox.Show(er.ToString());
				Wspolne.HandleException(er);
				return id_rozliczenia;
			}
			return id_rozliczenia;
		}

		/// <summary>
		/// Replaces a return's exported variables inside the caller's transaction. All statements
		/// are built into one batch and executed once, so a failure anywhere writes none of them.
		/// Any parsing or SQL error gives false.
		/// </summary>
		private bool ExportXML2db(SqlConnection conn, SqlTransaction myTran, int id_rozliczenia, string export)
		{
			// Old rows for this return are deleted first in the same batch, so the inserts below
			// replace rather than add to them.
			string sSql =  "delete from tDaneRozliczenia where id_rozl='" +  id_rozliczenia + "' ;" +
				"delete from tEDEKLARACJE where id_rozliczenia='" + id_rozliczenia + "' ;";
			// An empty export returns true at once, and the delete statements are then not run
			// either.
			if(export == null || export == "") return true;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(export);

				XmlNode xn = xmlDoc.SelectSingleNode("Export");
				// Expects a root <Export> with <var> children; a missing root, name or type
				// attribute, or an empty type raises an exception and the method returns false.
				foreach (XmlElement var in xn.SelectNodes("var")) 
				{
					string sNazwa = var.Attributes["name"].Value;
					// Only the first character of the type attribute counts.
					char cTyp = var.Attributes["type"].Value[0];
					string sWartosc = var.InnerText;
					string s_wartoscINT = "null";
					string s_wartoscTXT = "null";
					string s_wartoscMONEY = "null";
					if(sWartosc != null)
					{
						// Money values go through SQL convert with quotes removed, e.g. "123.45"
						// becomes convert(money,'123.45'), and the text and int columns stay null.
						if(cTyp =='m' || cTyp =='M')
						{
							if(sWartosc != "")
								s_wartoscMONEY = "convert(money,'" + sWartosc.Replace("'","") + "')";
						}

						else if(cTyp =='i' || cTyp =='I')
						{
							// Int32.Parse throws on non-numeric text; the general catch below then
							// returns false for the whole export.
							if(sWartosc != "")
							{s_wartoscINT = Int32.Parse(sWartosc).ToString();}
						}
						else
							s_wartoscTXT = "'" + sWartosc.Replace("'","''") + "'";
					}
					sSql += "INSERT INTO tDaneRozliczenia (id_rozl,s_nazwa,c_typ,s_wartosc,i_wartosc,m_wartosc)";
					// Any non-letter type character is stored as 't'. Its value was already routed
					// to the text column above, since it matched neither 'm' nor 'i'.
					if( cTyp <'a' || cTyp > 'z' ) if(cTyp <'A' || cTyp >'Z') cTyp = 't';


					// Single quotes in names and text values are doubled so that the literals stay
					// intact.
					sSql += " VALUES (" + id_rozliczenia + ",'" + sNazwa.Replace("'","''") + "','" + cTyp + "'," + s_wartoscTXT
						+ "," + s_wartoscINT + "," + s_wartoscMONEY + "); ";
				}
			}
			catch(SqlException er)
			{
				Wspolne.HandleException(er);
				return false;
			}
			catch (Exception er)
			{
				Wspolne.HandleException(er);
				return false;
			}

			SqlCommand comm = null;
			try 
			{
				comm = new SqlCommand(sSql,conn);
				comm.Transaction = myTran;
				comm.CommandType = CommandType.Text;
				comm.ExecuteNonQuery();
			}
			catch (SqlException er)
			{
				Wspolne.HandleException(er);
				return false;
			}
			return true;
		}

		// Odwoluje zmiany.
		private void rollbackOcured(SqlTransaction tran)
		{
			// Every failure in ZapiszRozliczenie passes through here, so the user sees one warning
			// per unsaved client.
			tran.Rollback();
			MessageBox.Show("Rozliczenie nie zostało zapisane.", "Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		//******************************************************************
		//******************************************************************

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RozliczenieSeryjne));
			this.axMotorX1 = new AxMotorXLib.AxMotorX();
			this.btnGenerujDrukuj = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.grpOsoba = new System.Windows.Forms.GroupBox();
			this.txtImie = new System.Windows.Forms.TextBox();
			this.txtNazwisko = new System.Windows.Forms.TextBox();
			this.lblImie = new System.Windows.Forms.Label();
			this.lblNazwisko = new System.Windows.Forms.Label();
			this.lblUwaga = new System.Windows.Forms.Label();
			this.grpKryteria = new System.Windows.Forms.GroupBox();
			this.lblStatusy = new System.Windows.Forms.Label();
			this.cmbEDeklaracja = new Kontrolki.ComboCtrl();
			this.lblEdeklaracje = new System.Windows.Forms.Label();
			this.chkNieGeneruj = new System.Windows.Forms.CheckBox();
			this.btnPobierz = new System.Windows.Forms.Button();
			this.cmbImie = new System.Windows.Forms.ComboBox();
			this.cmbNazwisko = new System.Windows.Forms.ComboBox();
			this.txtImie_search = new System.Windows.Forms.TextBox();
			this.txtNazwisko_search = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lblOpis = new System.Windows.Forms.Label();
			this.lstOsoby = new System.Windows.Forms.ListView();
			((System.ComponentModel.ISupportInitialize)(this.axMotorX1)).BeginInit();
			this.panel1.SuspendLayout();
			this.grpOsoba.SuspendLayout();
			this.grpKryteria.SuspendLayout();
			this.SuspendLayout();
			// 
			// axMotorX1
			// 
			this.axMotorX1.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
			this.axMotorX1.Enabled = true;
			this.axMotorX1.Location = new System.Drawing.Point(11, 13);
			this.axMotorX1.Name = "axMotorX1";
			this.axMotorX1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axMotorX1.OcxState")));
			this.axMotorX1.Size = new System.Drawing.Size(64, 16);
			this.axMotorX1.TabIndex = 9;
			this.axMotorX1.EventImport += new AxMotorXLib._DMotorXEvents_EventImportEventHandler(this.axMotorX1_EventImport);
			this.axMotorX1.EventGetExVar += new AxMotorXLib._DMotorXEvents_EventGetExVarEventHandler(this.axMotorX1_EventGetExVar);
			// 
			// btnGenerujDrukuj
			// 
			this.btnGenerujDrukuj.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnGenerujDrukuj.Location = new System.Drawing.Point(312, 403);
			this.btnGenerujDrukuj.Name = "btnGenerujDrukuj";
			this.btnGenerujDrukuj.Size = new System.Drawing.Size(96, 24);
			this.btnGenerujDrukuj.TabIndex = 10;
			this.btnGenerujDrukuj.Text = "Generuj";
			this.btnGenerujDrukuj.Click += new System.EventHandler(this.btnGeneruj_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.axMotorX1);
			this.panel1.Location = new System.Drawing.Point(8, 361);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(88, 30);
			this.panel1.TabIndex = 15;
			this.panel1.Visible = false;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(16, 16);
			this.label2.TabIndex = 17;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 372);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(400, 16);
			this.progressBar1.TabIndex = 18;
			this.progressBar1.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(184, 403);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(96, 24);
			this.btnCancel.TabIndex = 20;
			this.btnCancel.Text = "Anuluj";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// grpOsoba
			// 
			this.grpOsoba.Controls.Add(this.txtImie);
			this.grpOsoba.Controls.Add(this.txtNazwisko);
			this.grpOsoba.Controls.Add(this.lblImie);
			this.grpOsoba.Controls.Add(this.lblNazwisko);
			this.grpOsoba.Controls.Add(this.lblUwaga);
			this.grpOsoba.Location = new System.Drawing.Point(8, 8);
			this.grpOsoba.Name = "grpOsoba";
			this.grpOsoba.Size = new System.Drawing.Size(400, 48);
			this.grpOsoba.TabIndex = 23;
			this.grpOsoba.TabStop = false;
			this.grpOsoba.Text = "Osoba podpisująca";
			// 
			// txtImie
			// 
			this.txtImie.Location = new System.Drawing.Point(80, 20);
			this.txtImie.Name = "txtImie";
			this.txtImie.Size = new System.Drawing.Size(108, 20);
			this.txtImie.TabIndex = 22;
			// 
			// txtNazwisko
			// 
			this.txtNazwisko.Location = new System.Drawing.Point(252, 20);
			this.txtNazwisko.Name = "txtNazwisko";
			this.txtNazwisko.Size = new System.Drawing.Size(140, 20);
			this.txtNazwisko.TabIndex = 21;
			// 
			// lblImie
			// 
			this.lblImie.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lblImie.Location = new System.Drawing.Point(8, 24);
			this.lblImie.Name = "lblImie";
			this.lblImie.Size = new System.Drawing.Size(40, 14);
			this.lblImie.TabIndex = 20;
			this.lblImie.Text = "Imię:";
			// 
			// lblNazwisko
			// 
			this.lblNazwisko.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lblNazwisko.Location = new System.Drawing.Point(192, 24);
			this.lblNazwisko.Name = "lblNazwisko";
			this.lblNazwisko.Size = new System.Drawing.Size(60, 14);
			this.lblNazwisko.TabIndex = 19;
			this.lblNazwisko.Text = "Nazwisko:";
			// 
			// lblUwaga
			// 
			this.lblUwaga.Location = new System.Drawing.Point(8, 20);
			this.lblUwaga.Name = "lblUwaga";
			this.lblUwaga.Size = new System.Drawing.Size(384, 24);
			this.lblUwaga.TabIndex = 23;
			// 
			// grpKryteria
			// 
			this.grpKryteria.Controls.Add(this.lblStatusy);
			this.grpKryteria.Controls.Add(this.cmbEDeklaracja);
			this.grpKryteria.Controls.Add(this.lblEdeklaracje);
			this.grpKryteria.Controls.Add(this.chkNieGeneruj);
			this.grpKryteria.Controls.Add(this.btnPobierz);
			this.grpKryteria.Controls.Add(this.cmbImie);
			this.grpKryteria.Controls.Add(this.cmbNazwisko);
			this.grpKryteria.Controls.Add(this.txtImie_search);
			this.grpKryteria.Controls.Add(this.txtNazwisko_search);
			this.grpKryteria.Controls.Add(this.label4);
			this.grpKryteria.Controls.Add(this.label5);
			this.grpKryteria.Location = new System.Drawing.Point(8, 60);
			this.grpKryteria.Name = "grpKryteria";
			this.grpKryteria.Size = new System.Drawing.Size(400, 129);
			this.grpKryteria.TabIndex = 24;
			this.grpKryteria.TabStop = false;
			this.grpKryteria.Text = "Kryteria wyboru";
			// 
			// lblStatusy
			// 
			this.lblStatusy.Location = new System.Drawing.Point(8, 105);
			this.lblStatusy.Name = "lblStatusy";
			this.lblStatusy.Size = new System.Drawing.Size(200, 16);
			this.lblStatusy.TabIndex = 31;
			this.lblStatusy.Text = "*/ statusy w trybie roboczym";
			// 
			// cmbEDeklaracja
			// 
			this.cmbEDeklaracja.BackColor = System.Drawing.SystemColors.Control;
			this.cmbEDeklaracja.EditColor = System.Drawing.SystemColors.Window;
			this.cmbEDeklaracja.Location = new System.Drawing.Point(80, 78);
			this.cmbEDeklaracja.Name = "cmbEDeklaracja";
			this.cmbEDeklaracja.ReadOnly = false;
			this.cmbEDeklaracja.Size = new System.Drawing.Size(150, 20);
			this.cmbEDeklaracja.TabIndex = 30;
			this.cmbEDeklaracja.Value = "";
			// 
			// lblEdeklaracje
			// 
			this.lblEdeklaracje.Location = new System.Drawing.Point(8, 80);
			this.lblEdeklaracje.Name = "lblEdeklaracje";
			this.lblEdeklaracje.Size = new System.Drawing.Size(77, 16);
			this.lblEdeklaracje.TabIndex = 29;
			this.lblEdeklaracje.Text = "E-deklaracje:";
			// 
			// chkNieGeneruj
			// 
			this.chkNieGeneruj.AutoSize = true;
			this.chkNieGeneruj.Location = new System.Drawing.Point(11, 77);
			this.chkNieGeneruj.Name = "chkNieGeneruj";
			this.chkNieGeneruj.Size = new System.Drawing.Size(293, 17);
			this.chkNieGeneruj.TabIndex = 28;
			this.chkNieGeneruj.Text = "Nie pokazuj osób, dla których wygenerowano rozliczenia";
			this.chkNieGeneruj.UseVisualStyleBackColor = true;
			// 
			// btnPobierz
			// 
			this.btnPobierz.Location = new System.Drawing.Point(321, 78);
			this.btnPobierz.Name = "btnPobierz";
			this.btnPobierz.Size = new System.Drawing.Size(71, 24);
			this.btnPobierz.TabIndex = 26;
			this.btnPobierz.Text = "Filtruj";
			this.btnPobierz.Click += new System.EventHandler(this.btnPobierz_Click);
			// 
			// cmbImie
			// 
			this.cmbImie.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbImie.Items.AddRange(new object[] {
            "Równa się",
            "Jest różny od",
            "Zawiera",
            "Zaczyna się od"});
			this.cmbImie.Location = new System.Drawing.Point(80, 49);
			this.cmbImie.Name = "cmbImie";
			this.cmbImie.Size = new System.Drawing.Size(150, 21);
			this.cmbImie.TabIndex = 24;
			// 
			// cmbNazwisko
			// 
			this.cmbNazwisko.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbNazwisko.Items.AddRange(new object[] {
            "Równa się",
            "Jest różny od",
            "Zawiera",
            "Zaczyna się od"});
			this.cmbNazwisko.Location = new System.Drawing.Point(80, 20);
			this.cmbNazwisko.Name = "cmbNazwisko";
			this.cmbNazwisko.Size = new System.Drawing.Size(150, 21);
			this.cmbNazwisko.TabIndex = 23;
			// 
			// txtImie_search
			// 
			this.txtImie_search.Location = new System.Drawing.Point(242, 49);
			this.txtImie_search.Name = "txtImie_search";
			this.txtImie_search.Size = new System.Drawing.Size(150, 20);
			this.txtImie_search.TabIndex = 22;
			// 
			// txtNazwisko_search
			// 
			this.txtNazwisko_search.Location = new System.Drawing.Point(242, 19);
			this.txtNazwisko_search.Name = "txtNazwisko_search";
			this.txtNazwisko_search.Size = new System.Drawing.Size(150, 20);
			this.txtNazwisko_search.TabIndex = 21;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label4.Location = new System.Drawing.Point(8, 54);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(60, 14);
			this.label4.TabIndex = 20;
			this.label4.Text = "Imię:";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label5.Location = new System.Drawing.Point(8, 26);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(60, 14);
			this.label5.TabIndex = 19;
			this.label5.Text = "Nazwisko:";
			// 
			// lblOpis
			// 
			this.lblOpis.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lblOpis.Location = new System.Drawing.Point(5, 192);
			this.lblOpis.Name = "lblOpis";
			this.lblOpis.Size = new System.Drawing.Size(392, 14);
			this.lblOpis.TabIndex = 27;
			this.lblOpis.Text = "Rozliczenia seryjne dla:";
			// 
			// lstOsoby
			// 
			this.lstOsoby.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lstOsoby.FullRowSelect = true;
			this.lstOsoby.GridLines = true;
			this.lstOsoby.Location = new System.Drawing.Point(8, 209);
			this.lstOsoby.Name = "lstOsoby";
			this.lstOsoby.Size = new System.Drawing.Size(400, 146);
			this.lstOsoby.TabIndex = 28;
			this.lstOsoby.UseCompatibleStateImageBehavior = false;
			this.lstOsoby.View = System.Windows.Forms.View.Details;
			this.lstOsoby.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstOsoby_ColumnClick);
			this.lstOsoby.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstOsoby_KeyDown);
			// 
			// RozliczenieSeryjne
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 434);
			this.Controls.Add(this.lstOsoby);
			this.Controls.Add(this.lblOpis);
			this.Controls.Add(this.grpKryteria);
			this.Controls.Add(this.grpOsoba);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnGenerujDrukuj);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RozliczenieSeryjne";
			this.Text = "Rozliczenia seryjne";
			this.Load += new System.EventHandler(this.RozliczenieSeryjne_Load);
			((System.ComponentModel.ISupportInitialize)(this.axMotorX1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.grpOsoba.ResumeLayout(false);
			this.grpOsoba.PerformLayout();
			this.grpKryteria.ResumeLayout(false);
			this.grpKryteria.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns the stored engine data (tDane) of a saved return, or "" when the id is not
		/// positive, no connection is available, no row matches, or a SqlException occurs.
		/// </summary>
		private string GetRozliczenieXML(int id_rozliczenia)
		{
			string t_dane = "";
			if(id_rozliczenia > 0)
			{
				SqlCommand comm = null;
				SqlDataReader dr = null;

				SqlConnection conn = Wspolne.GetConnection();
				if(conn == null) return "";
				try 
				{
					string strSql = "SELECT tDane FROM trozliczenia where id=" + id_rozliczenia;
					comm = new SqlCommand(strSql,conn);
					dr = comm.ExecuteReader();
					if (dr.Read())
					{
						// Only the first matching row is read.
						t_dane = dr.GetString(0);
					}
					return t_dane;
				}
				catch (SqlException er)
				{
					Wspolne.HandleException(er);
					return "";
				}
				finally
				{
					if (dr != null)
						if (!dr.IsClosed)
							dr.Close();
				}
			}
			return "";
		}


		/// <summary>
		/// Same wildcard translation as GetSqlCondParam, but the value is put into the SQL text
		/// after Wspolne.GetSafe, inside the quotes of a znak pattern.
		/// </summary>
		protected string GetSqlCond(string val, string name, int typ)
		{
			return string.Format(znak[typ], name, DBAccess.Wspolne.GetSafe(val).Replace("%", "[%]").Replace("*", "%").Replace("_", "[_]").Replace("?", "_"));
		}

		private string GetSqlCondParam(SqlCommand comm, string val, string name, int typ, string paramName)
		{
			string[] wzorce = new string[] {" {0} like {1}", " {0} not like {1} ", " {0} LIKE '%' + {1} + '%'", " {0} LIKE {1} + '%'"};
			SqlParameter param = comm.Parameters.Add(paramName, SqlDbType.NVarChar);
			// Literal % and _ are bracketed first, then * becomes % and ? becomes _. Doing it in
			// the other order would bracket the wildcards just produced.
			param.Value = val.Replace("%", "[%]").Replace("*", "%").Replace("_", "[_]").Replace("?", "_");
			return string.Format(wzorce[typ], name, paramName);
		}

		/// <summary>
		/// Fills sdDaneFinansowe with code→value pairs from spGetSumKsiegowe for one client,
		/// company, declaration type and year, plus okres_od and okres_do. It returns false on a
		/// null connection or a SqlException.
		/// </summary>
		public bool PobierzFinansowe(int id_klient, int id_firmy, int id_rodzaju, int rok)
		{
			string kod = "";
			string wartosc = "";
			string okres_od = "";
			string okres_do = "";
			// Cleared first so that one client's sums never carry over to the next.
			sdDaneFinansowe.Clear();
			SqlCommand comm = null;
			SqlDataReader dr = null;

			SqlConnection conn = Wspolne.GetConnection();
			if(conn == null) return false;
			try
			{
				comm = new SqlCommand("spGetSumKsiegowe", conn);
				comm.CommandType = CommandType.StoredProcedure;
				SqlParameter	param = comm.Parameters.Add("@id_klient", SqlDbType.Int);
				param.Value = id_klient;

				param = comm.Parameters.Add("@id_firma", SqlDbType.Int);
				param.Value = id_firmy;

				param = comm.Parameters.Add("@id_deklaracji", SqlDbType.Int);
				param.Value = id_rodzaju;

				param = comm.Parameters.Add("@rok", SqlDbType.Int);
				param.Value = rok;
			
				dr = comm.ExecuteReader();
				while(dr.Read())
				{
					kod = dr.GetString(0);
					wartosc = dr.GetString(1);
					okres_od = dr.GetString(2);
					okres_do = dr.GetString(3);
					// A code returned twice raises an ArgumentException from Add, which is not
					// caught here and ends the batch through btnGeneruj_Click.
					sdDaneFinansowe.Add(kod, wartosc);
				}
				// The period comes from the last row read; with no rows both keys are added as "",
				// which is returned to the engine instead of the "01-01-0001" fallback.
				sdDaneFinansowe.Add("okres_od", okres_od);
				sdDaneFinansowe.Add("okres_do", okres_do);
				dr.Close();
			}
			catch (SqlException er)
			{
				// No return is made from missing or partial amounts.
				Wspolne.HandleException(er);
				return false;
			}
			finally
			{
				if (dr != null)
					if (!dr.IsClosed)
						dr.Close();
			}
			return true;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Reported to the engine as "1" or "0" for "Czy_Formularze_Aktywne"; starts false.
		/// </summary>
		bool bCzy_Formularze_Aktywne = false;

		/// <summary>
		/// Answers an engine request for an external variable by name. The prefix tests below are
		/// separate ifs, not else-ifs, so a later match overwrites an earlier result.
		/// SetEventResult is called once at the end with the final value.
		/// </summary>
		private void axMotorX1_EventGetExVar(object sender, AxMotorXLib._DMotorXEvents_EventGetExVarEvent e)
		{
			string sExVar = e.a_sExVar;
			string sExRes = "";

			// Fixed value "2" for "jpiVER".
			if(sExVar.Equals("jpiVER"))
				sExRes = "2";

			// Prefix tests use a strict length check, so a name equal to the bare prefix (e.g.
			// "osoba") skips its block and is handled by an exact match further down.
			if(sExVar.Length > 9 && sExVar.Substring(0,9) == "podatnik_")	//zalatwianie podatnikow
			{
				if(klient.Id == -1)
				{
					sExRes = "";
				}
				else if (sExVar == "podatnik_us")
				{
					// Points klient at the current client and makes sure the tax-office helper
					// exists; the engine receives "podatnik".
					klient.Id = id_klient;
					if (urz == null)
						urz = new Urzedy();
					sExRes = "podatnik";
				}
				else
				{
					// Other podatnik_ names are looked up lower-cased in klient.gev_podatnik; a
					// missing entry gives "".
					Object o = this.klient.gev_podatnik[sExVar.ToLower()];
					sExRes = (o != null) ? o.ToString() : "";
				}
			}

			// Signer names come from the dialog's text boxes, not from stored data, so what is
			// typed there applies to every return in the batch.
			if(sExVar.Length > 14 && sExVar.Substring(0,14) == "sporzadzajacy_")	//zalatwianie podatnikow
			{
				if(firma.Id == -1)
				{
					sExRes = "";
				}
				else
				{
					//dane podpisujacego
					switch(sExVar.ToLower())
					{
						case "sporzadzajacy_imie":
							sExRes = txtImie.Text;
							break;
						case "sporzadzajacy_nazwisko":
							sExRes = txtNazwisko.Text;
							break;
						default:
							sExRes = "";
							break;
					}
				}
			}

			// platnik_ names are looked up lower-cased in firma.gev_platnik, trimmed, with "" for
			// a missing entry.
			if(sExVar.Length > 8 && sExVar.Substring(0,8) == "platnik_")	//zalatwianie platnikow
			{
				if(firma.Id == -1)
				{
					sExRes = "";
				}
				else
				{
					Object o = this.firma.gev_platnik[sExVar.ToLower()];
					sExRes = (o != null) ? o.ToString().Trim() : "";
				}
			}

			// Every "us" request reloads office data and accounts for the current client's office
			// code before picking the field.
			if(sExVar.Length > 2 && sExVar.Substring(0,2) == "us")	// zalatwianie US
			{
				if(urz == null)
					urz = new Urzedy();

				urz.GetDaneUrzedu(this.klient.sKodUS);
				urz.GetRachunkiUrzedu(this.klient.sKodUS);

				switch(sExVar)
				{
					case "us_adres_miejscowosc":
							// Only this field opens the Urzedy dialog; if the user does not
							// confirm with OK, the result stays "".
							if ( urz.ShowDialog() != DialogResult.OK ) break;
						sExRes = (urz.dane_urzedu.ContainsKey("us_adres_miejscowosc")) ? urz.dane_urzedu["us_adres_miejscowosc"].ToString() : "";
						break;
					case "us_kod":
						sExRes = (urz.dane_urzedu.ContainsKey("us_kod")) ? urz.dane_urzedu["us_kod"].ToString() : "";
						break;
					case "us_nazwa":
						sExRes = (urz.dane_urzedu.ContainsKey("us_nazwa")) ? urz.dane_urzedu["us_nazwa"].ToString() : "";
						break;
					case "us_kod_naczelnika":
						sExRes = (urz.dane_urzedu.ContainsKey("us_kod_naczelnika")) ? urz.dane_urzedu["us_kod_naczelnika"].ToString() : "";
						break;
					case "us_adres_ulica_dom":
						sExRes = (urz.dane_urzedu.ContainsKey("us_adres_ulica_dom")) ? urz.dane_urzedu["us_adres_ulica_dom"].ToString() : "";
						break;
					case "us_adres_kod":
						sExRes = (urz.dane_urzedu.ContainsKey("us_adres_kod")) ? urz.dane_urzedu["us_adres_kod"].ToString() : "";
						break;
					case "us_rachunek_pit":
						sExRes = (urz.dane_urzedu.ContainsKey("us_rachunek_pit")) ? urz.dane_urzedu["us_rachunek_pit"].ToString() : "";
						break;
					case "us_adres_wojewodztwo":
						sExRes = (urz.dane_urzedu.ContainsKey("us_adres_wojewodztwo")) ? urz.dane_urzedu["us_adres_wojewodztwo"].ToString() : "";
						break;
					case "us_adres_poczta":
						sExRes = (urz.dane_urzedu.ContainsKey("us_adres_poczta")) ? urz.dane_urzedu["us_adres_poczta"].ToString() : "";
						break;
					case "us_rachunek_cit":
						// Account numbers come from rachunki_urzedu keyed by tax kind, not from
						// dane_urzedu.
						sExRes = (urz.rachunki_urzedu.ContainsKey("CIT")) ? urz.rachunki_urzedu["CIT"].ToString() : "";
						break;
					case "us_rachunek_vat":
						sExRes = (urz.rachunki_urzedu.ContainsKey("VAT")) ? urz.rachunki_urzedu["VAT"].ToString() : "";
						break;
					default:
						sExRes = "";
						break;
				}
			}

			// Company fields come from firma, except the representative names, which are taken
			// trimmed from the signer text boxes. An unknown firma name gives "2".
			if(sExVar.Length > 5 && sExVar.Substring(0,5) == "firma")	// zalatwianie danych osobowy wyciaganych z programu
			{
				switch(sExVar)
				{
					case "firmaFormaPrawna":
						// Legal form code: "sp" gives "1", "op" gives "2", anything else gives
						// "0".
						if(firma.sFormaPrawna == "sp")
							sExRes = "1";
						else if (firma.sFormaPrawna == "op")
							sExRes = "2";
						else
							sExRes = "0";
						break;
					case "firmaNazwaSkrocona":
						sExRes = firma.sNazwaSkr;
						break;
					case "firmaNazwaPelna":
						sExRes = firma.sNazwa;
						break;
					case "firmaNIP":
						// The NIP is sent with its dashes removed.
						sExRes = firma.sNIP.Replace("-","");
						break;
					case "firmaRegon":
						sExRes = firma.sREGON;
						break;
					case "firmaReprezentantImie":
						sExRes = txtImie.Text.Trim();
						break;
					case "firmaReprezentantNazwisko":
						sExRes = txtNazwisko.Text.Trim();
						break;
					case "firmausKodUS":
						if (urz == null)
							urz = new Urzedy();
						urz.GetDaneUrzedu(this.firma.sKodUS);
						// Substring(5) drops "firma", so "firmausNazwa" looks up the key "usNazwa"
						// for the company's office.
						sExRes = (urz.dane_urzedu.ContainsKey(sExVar.Substring(5))) ? urz.dane_urzedu[sExVar.Substring(5)].ToString() : "";
						break;
					case "firmausNazwa":
						if (urz == null)
							urz = new Urzedy();
						urz.GetDaneUrzedu(this.firma.sKodUS);
						sExRes = (urz.dane_urzedu.ContainsKey(sExVar.Substring(5))) ? urz.dane_urzedu[sExVar.Substring(5)].ToString() : "";
						break;
					case "firmaAdresUlica":
						sExRes = firma.sUlica;
						break;
					case "firmaAdresDom":
						sExRes = firma.sDom;
						break;
					case "firmaAdresLokal":
						sExRes = firma.sLokal;
						break;
					case "firmaAdresMiejscowosc":
						sExRes = firma.sMiejscowosc;
						break;
					case "firmaAdresKod":
						sExRes = firma.sKodpocztowy;
						break;
					case "firmaAdresPoczta":
						sExRes = firma.sPoczta;
						break;
					case "firmaAdresPowiat":
						sExRes = firma.sPowiat;
						break;
					case "firmaAdresGmina":
						sExRes = firma.sGmina;
						break;
					case "firmaAdresWojewodztwo":
						sExRes = firma.sWojew;
						break;
					case "firmaAdresKraj":
						sExRes = firma.sKraj;
						break;
					case "firmaAdresKodKraj":
						sExRes = firma.sKodKraju;
						break;
					case "firmaAdresTelefon":
						sExRes = firma.sTelefon;
						break;
					case "firmaAdresFaks":
						sExRes = firma.sFaks;
						break;
					case "firmaAdresEmail":
						sExRes = firma.sEmail;
						break;
					default:
						sExRes="2";
						break;
				}
			}
			// These names also match the "firma" block above, which sets "2"; this lookup then
			// replaces that value with the owner data entry.
			if(sExVar.Length > 15 && sExVar.Substring(0,15) == "firmaWlasciciel")	// zalatwianie danych osobowy wyciaganych z programu
			{
				sExRes = firma.dane_wlasciciela[sExVar].ToString();
			}

			// Personal fields come from klient, so they describe whichever client the loop last
			// loaded. An unknown osoba name gives "2".
			if(sExVar.Length > 5 && sExVar.Substring(0,5) == "osoba")	// zalatwianie danych osobowy wyciaganych z programu
			{
				switch(sExVar)
				{
					case "osobaImie":
						sExRes = klient.sImie;
						break;
					case "osobaNazwisko":
						sExRes = klient.sNazwisko;
						break;
					case "osobaRodowe":
						sExRes = klient.sNazwiskoRodowe;
						break;
					case "osobaImieOjca":
						sExRes = klient.sImieOjca;
						break;
					case "osobaImieMatki":
						sExRes = klient.sImieMatki;
						break;
					case "osobaNIP1":
						// The NIP is split as 10 digits with three dashes ("123-456-78-90") or as
						// 10 digits alone ("1234567890"); both give "123", "456", "78" and "90".
						if(klient.sNIP.Length == 13)
							sExRes = klient.sNIP.Substring(0, 3);
						else if(klient.sNIP.Length == 10)
							sExRes = klient.sNIP.Substring(0, 3);
						else
							sExRes = "";
						break;
					case "osobaNIP2":
						// With dashes, "123-456-78-90" has digits at 0–2, 4–6, 8–9 and 11–12,
						// skipping the dashes at 3, 7 and 10.
						if(klient.sNIP.Length == 13)
							sExRes = klient.sNIP.Substring(4, 3);
						else if(klient.sNIP.Length == 10)
							sExRes = klient.sNIP.Substring(3, 3);
						else
							sExRes = "";
						break;
					case "osobaNIP3":
						if(klient.sNIP.Length == 13)
							sExRes = klient.sNIP.Substring(8, 2);
						else if(klient.sNIP.Length == 10)
							sExRes = klient.sNIP.Substring(6, 2);
						else
							sExRes = "";
						break;
					case "osobaNIP4":
						if(klient.sNIP.Length == 13)
							sExRes = klient.sNIP.Substring(11, 2);
						else if(klient.sNIP.Length == 10)
							sExRes = klient.sNIP.Substring(8, 2);
						else
							sExRes = "";
						break;
					case "osobaPesel":
						sExRes = klient.sPesel;
						break;
					case "osobaDataUrodzenia":
						sExRes = klient.sDataUrodz;
						break;
					case "osobaMiejsceUrodzenia":
						sExRes = klient.sMiejsceUrodz;
						break;
					case "osobaObywatelstwo":
						sExRes = klient.sObywatelstwo;
						break;
					case "osobaPlec":
						sExRes = Convert.ToString(klient.cPlec);
						break;
					case "osobaDokumentRodzaj":
						sExRes = klient.sRodzajDokumentu;
						break;
					case "osobaDokumentNumer":
						sExRes = klient.sNumerDokumentu;
						break;
					case "osobausKodUS":
						if (urz == null)
							urz = new Urzedy();
						urz.GetDaneUrzedu(this.klient.sKodUS);
						sExRes = (urz.dane_urzedu.ContainsKey(sExVar.Substring(5))) ? urz.dane_urzedu[sExVar.Substring(5)].ToString() : "";
						break;
					case "osobausNazwa":
						if (urz == null)
							urz = new Urzedy();
						urz.GetDaneUrzedu(this.klient.sKodUS);
						sExRes = (urz.dane_urzedu.ContainsKey(sExVar.Substring(5))) ? urz.dane_urzedu[sExVar.Substring(5)].ToString() : "";
						break;
					case "osobaAdresUlica":
						sExRes = klient.sUlica;
						break;
					case "osobaAdresDom":
						sExRes = klient.sDom;
						break;
					case "osobaAdresLokal":
						sExRes = klient.sLokal;
						break;
					case "osobaAdresMiejscowosc":
						sExRes = klient.sMiejscowosc;
						break;
					case "osobaAdresKod":
						sExRes = klient.sKodpocztowy;
						break;
					case "osobaAdresPoczta":
						sExRes = klient.sPoczta;
						break;
					case "osobaAdresPowiat":
						sExRes = klient.sPowiat;
						break;
					case "osobaAdresGmina":
						sExRes = klient.sGmina;
						break;
					case "osobaAdresWojewodztwo":
						sExRes = klient.sWojew;
						break;
					case "osobaAdresKraj":
						sExRes = klient.sKraj;
						break;
					case "osobaAdresKodKraj":
						sExRes = klient.sKodKraju;
						break;
					case "osobaAdresTelefon":
						sExRes = klient.sTelefon;
						break;
					case "osobaAdresFaks":
						sExRes = klient.sFaks;
						break;
					case "osobaAdresEmail":
						sExRes = klient.sEmail;
						break;
					case "osobaIdNIP":
						// "1" when the client's tax identifier type is 'n', otherwise "0".
						sExRes = (klient.cIdentyfikatorPodatkowy.Equals('n'))?"1":"0";
						break;
					default:
						sExRes = "2";
						break;
				}
			}

			if(sExVar == "RozliczenieNowe")
				sExRes = (tryb_pracy.Equals("generuj"))?"1":"0";

			// Re-points klient at the client being processed; "1" in generating mode, "0"
			// otherwise.
			if(sExVar == "osoba")
			{
				klient.Id = id_klient;
				sExRes = (tryb_pracy == "generuj")?"1":"0";
			}

			// "01-01-0001" is used only when the key is absent, e.g. before PobierzFinansowe has
			// run, as in printing mode.
			if(sExVar == "OkresOD")
				sExRes = (sdDaneFinansowe["okres_od"] == null) ? "01-01-0001" : sdDaneFinansowe["okres_od"];

			if(sExVar == "OkresDO")
				sExRes = (sdDaneFinansowe["okres_do"] == null) ? "01-01-0001" : sdDaneFinansowe["okres_do"];

			if(sExVar == "OkresRok")
				sExRes =rok_filtr_seryjne.ToString();

			if(sExVar == "DataOD")
				sExRes = (sdDaneFinansowe["okres_od"] == null) ? "01-01-0001" : sdDaneFinansowe ["okres_od"];

			if(sExVar == "DataDO")
				sExRes = (sdDaneFinansowe["okres_do"] == null) ? "01-01-0001" : sdDaneFinansowe["okres_do"];

			if(sExVar == "Rok")
				sExRes = rok_filtr_seryjne.ToString();

			// Scans the company's linked people for "właściciel"; with several, the last one wins.
			// When one is found, klient is pointed at that person and the engine receives "1".
			if(sExVar == "wlasciciel")
			{
				this.id_wlasciciel = -1;
				sExRes = "0";
				foreach(Klient_base kb in this.firma.klienci_baza)
				{
					if(kb.powiazanie == "właściciel")
					{
						this.id_wlasciciel = kb.id;
						sExRes = "1";
					}
				}
				if(this.id_wlasciciel > -1)
					klient.Id = this.id_wlasciciel;
			}

			if(sExVar == "Czy_Formularze_Aktywne")
			{
				if( bCzy_Formularze_Aktywne )
					sExRes = "1";
				else
					sExRes = "0";
			}

			// The engine always receives a string, never null.
			if(sExRes == null)
				sExRes = "";
			this.axMotorX1.SetEventResult(sExRes);
		}

		/// <summary>
		/// Answers an engine import request. Client fields are matched on a_s3 alone, before the
		/// "finansowe" source is checked. A missing financial code gives null from the dictionary.
		/// </summary>
		private void axMotorX1_EventImport(object sender, AxMotorXLib._DMotorXEvents_EventImportEvent e)
		{
			string sExRes = "";

			if(e.a_s3 == "s_nip"){
				sExRes = klient.sNIP;
			}
			else if(e.a_s3 == "s_nazwisko"){
				sExRes = klient.sNazwisko;
			}
			else if(e.a_s3 == "s_imie"){
				sExRes = klient.sImie;
			}
			else if(e.a_s3 == "dt_urodzenia"){
				sExRes = klient.sDataUrodz;
			}
			else if(e.a_s3 == "s_kraj"){
				sExRes = klient.sKraj;
			}
			else if(e.a_s3 == "s_wojewodztwo"){
				sExRes = klient.sWojew;
			}
			else if(e.a_s3 == "s_powiat"){
				sExRes = klient.sPowiat;
			}
			else if(e.a_s3 == "s_gmina"){
				sExRes = klient.sGmina;
			}
			else if(e.a_s3 == "s_ulica"){
				sExRes = klient.sUlica;
			}
			else if(e.a_s3 == "s_nrdomu"){
				sExRes = klient.sDom;
			}
			else if(e.a_s3 == "s_nrlokalu"){
				sExRes = klient.sLokal;
			}
			else if(e.a_s3 == "s_miejscowosc"){
				sExRes = klient.sMiejscowosc;
			}
			else if(e.a_s3 == "s_kod_pocztowy"){
				sExRes = klient.sKodpocztowy;
			}
			else if(e.a_s3 == "s_poczta"){
				sExRes = klient.sPoczta;
			}
			else if(e.a_s1 == "finansowe")
			{
				sExRes = sdDaneFinansowe[e.a_s3];
			}

			// In printing mode, a "dane_upo" request loads the saved return by id_rozliczenia. If
			// it is ready, the value comes from GetUpoVal, with an empty a_s2 passed as null and
			// the first four characters of a_s3 removed.
			if(e.a_s1.ToLower() == "dane_upo" && this.tryb_pracy == "drukuj")
			{
				Paka.Rozliczenie r = new Paka.Rozliczenie(this.id_rozliczenia.ToString(), Wspolne.GetConnection());
				if( r.IsReady() )
				{
					if(e.a_s2 == "")
						e.a_s2=null;
					sExRes = r.GetUpoVal(e.a_s2, e.a_s3.Substring(4));
				}
			}
			axMotorX1.SetEventResult(sExRes);
		}

		private void lstOsoby_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			int i = e.KeyValue;

			// Delete removes the selected rows from the list, so the batch skips them; nothing in
			// the database changes.
			if(i==(int)Keys.Delete)
			{
				foreach(ListViewItem item in this.lstOsoby.SelectedItems)
				{
					lstOsoby.Items.Remove(item);
				}
			}
		}

		private ListViewColumnSorter lvwColumnSorter;
		string[] cols;


		/// <summary>
		/// Clicking the sorted column flips its order; clicking another column sorts it ascending.
		/// The headers are then rebuilt from cols, with a marker character on the sorted column
		/// (one for ascending, another for descending).
		/// </summary>
		private void lstOsoby_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Sprawdzenie, czy kliknięta kolumna jest aktualnie posortowana
			if (e.Column == lvwColumnSorter.SortColumn)
			{
				// Odwrócenie wartości, jeżeli kolumna jest już posortowana
				if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
					lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
				else
					lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
			}
			else
			{
				// Wykonanie sortowania dla nowej kolumny, po wybraniu przez użytkownika nowej kolumny, do sortowania.
				lvwColumnSorter.SortColumn = e.Column;
				lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
			}
			// All headers are reset first so that only one column shows a marker.
			for(int i=0;i<lstOsoby.Columns.Count;i++)
			{
				lstOsoby.Columns[i].Text = this.cols[i];
			}
			if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
			{
				lstOsoby.Columns[e.Column].Text = this.cols[e.Column] + " " + '\u06F8';
			}
			else
			{
				lstOsoby.Columns[e.Column].Text = this.cols[e.Column] + " " + '\u06F7';
			}
			// Sortowanie zdefiniowane nowym sposobem sortowania (kolumny).
			this.lstOsoby.Sort();
		}
	}
}

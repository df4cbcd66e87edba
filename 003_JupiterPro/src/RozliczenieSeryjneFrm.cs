/*
 * Generates tax settlements in batch for a list of clients, driven by a hidden AxMotorX control
 * that asks for its values through events. GetDaneFinansowe reads per-field rows from
 * tDaneFinansowe and pivots them into one string DataRow per client in dt. btnGeneruj_Click walks
 * dt, and for each client sets the shared fields klient and wiersz, which the two event handlers
 * read whenever the control requests a value. Depending on akcja, it saves the filled form
 * (SaveRozliczenie, then SaveDaneRozliczenia), prints it, or reloads the client's last saved XML
 * and prints that. Callers set ListaKlientow and RodzajAkcji before OK is clicked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data; 
using DBAccess;
using AxMotorXLib;

namespace JupiterPro
{
	public class RozliczenieSeryjneFrm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The control sits inside panel1, which is not visible, so it only serves the event
		/// callbacks and printing.
		/// </summary>
		private AxMotorXLib.AxMotorX axMotorX1;

		/// <summary>
		/// Comma-separated client ids; parts that do not parse as int are skipped when the query is
		/// built.
		/// </summary>
		protected string lista = "";
		/// <summary>
		/// Recognised values are "generuj", "generuj_drukuj" and "drukuj"; any other value still
		/// walks the clients and advances the progress bar.
		/// </summary>
		protected string akcja = "";
		/// <summary>
		/// Written by GetDaneFinansowe while building rows and by btnGeneruj_Click for each client;
		/// read by axMotorX1_EventImport.
		/// </summary>
		private DataRow wiersz;             // wiersz danych rozliczenia
		private DataTable dt = new DataTable();    // generyczna postać danych powiązanych z rozliczeniem
		private DataColumn column; 
		public string idRok = "2004";
		private System.Windows.Forms.Panel panel1;
		private DataSet ds = new DataSet();
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ProgressBar progressBar1;
		/// <summary>
		/// Replaced for each data row before the control is initialised or reset, so EventImport
		/// answers with the current client's data.
		/// </summary>
		private KlientData klient;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Built once in the constructor, so every settlement in a batch reports the same
		/// submitter.
		/// </summary>
		private BiuroData biuro;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RozliczenieSeryjneFrm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			biuro = new BiuroData(1);
		}

		/// <summary>
		/// Answers the control's request for a named external variable with submitter data from
		/// biuro or the year; any unknown name gets "BRAK DANYCH".
		/// </summary>
		private void axMotorX1_EventGetExVar(object sender, AxMotorXLib._DMotorXEvents_EventGetExVarEvent e)
		{
			string result= "";
			if(e.a_sExVar == "Skladajacy_NIP")  // numer skladajacego
			{
				result= biuro.sNIP;
			}
			else
				if(e.a_sExVar == "rokRozliczeniowy")  // rok
			{
				result = idRok;
			}
			else
				if(e.a_sExVar == "Skladajacy_nazwa")  // nazwa biura
			{
				result = biuro.sNazwa;
			}
			else
				if(e.a_sExVar == "Skladajacy_kraj")   // kraj biura
			{
				result = biuro.sKraj;
			}
			else
				if(e.a_sExVar == "Skladajacy_wojewodztwo")  // wojewodztow biura
			{
				result = biuro.sWojew;
			}
			else
				if(e.a_sExVar == "Skladajacy_powiat")  // powiat biura
			{
				result = biuro.sPowiat;
			}
			else
				if(e.a_sExVar == "Skladajacy_gmina")   // gmina biura
			{
				result = biuro.sGmina;
			}
			else
				if(e.a_sExVar == "Skladajacy_ulica")   // ulica biura
			{
				result = biuro.sUlica;
			}
			else
				if(e.a_sExVar == "Skladajacy_nr_domu")  // nr domu biura
			{
				result = biuro.sDom;
			}
			else
				if(e.a_sExVar == "Skladajacy_nr_lokalu")  // nr lokalu biura
			{
				result = biuro.sLokal;
			}
			else
				if(e.a_sExVar == "Skladajacy_miejscowosc")   // miejscowosc biura
			{
				result = biuro.sMiejscowosc;
			}
			else
				if(e.a_sExVar == "Skladajacy_kod_pocztowy")   // kod pocztowy biura
			{
				result = biuro.sKodpocztowy;
			}
			else
				if(e.a_sExVar == "Skladajacy_poczta")   // poczta przychodowa biura
			{
				result = biuro.sPoczta;
			}
			else
			result="BRAK DANYCH";
			// Every branch reaches this call, so the control gets an answer for each request.
			axMotorX1.SetEventResult(result);
		}

		/// <summary>
		/// Answers import requests with the current client's personal fields first, then with a
		/// same-named column of wiersz; a fixed name wins over a dt column of the same name.
		/// </summary>
		private void axMotorX1_EventImport(object sender, AxMotorXLib._DMotorXEvents_EventImportEvent e)
		{
			string result= "";
			
			if(e.a_s3 == "s_nip")  // nip platnika
			{
				result= klient.sNIP;
			}
			else
				if(e.a_s3 == "s_nazwisko")  // nazwisko platnika
			{
				result= klient.sNazwisko;
			}
			else
				if(e.a_s3 == "s_imie")  // imie platnika
			{
				result= klient.sImie;
			}
			else
				if(e.a_s3 == "dt_urodzenia")  // data urodzenia platnika
			{
				result= klient.sDataUrodz;
			}
			else
				if(e.a_s3 == "s_kraj")  // kraj zamieszkania
			{
				result= klient.sKraj;
			}
			else
				if(e.a_s3 == "s_wojewodztwo")  // wojewodztwo miejsca zamieszkania
			{
				result = klient.sWojew;
			}
			else
				if(e.a_s3 == "s_powiat")  // powiat miejsca zamieszkania
			{
				result = klient.sPowiat;
			}
			else
				if(e.a_s3 == "s_gmina")  // gmina miejsca zamieszkania
			{
				result = klient.sGmina;
			}
			else
				if(e.a_s3 == "s_ulica")  // ulica miejsca zamieszkania
			{
				result = klient.sUlica;
			}
			else
				if(e.a_s3 == "s_nrdomu")  // nr domu miejsca zamieszkania
			{
				result = klient.sDom;
			}
			else
				if(e.a_s3 == "s_nrlokalu")  // nr lokalu miejsca zamieszkania
			{
				result = klient.sLokal;
			}
			else
				if(e.a_s3 == "s_miejscowosc")  // miejscowosc miejsca zamieszkania
			{
				result = klient.sMiejscowosc;
			}
			else
				if(e.a_s3 == "s_kod_pocztowy")  // kod pocztowy miejsca zamieszkania
			{
				result = klient.sKodpocztowy;
			}
			else
				if(e.a_s3 == "s_poczta")  // poczta przychodowa
			{
				result = klient.sPoczta;
			}
			else
				if(dt.Columns.Contains(e.a_s3))  // sprawdz czy dana jest wśród kolumn danych finansowych
			{
				result = wiersz[e.a_s3].ToString();
			}
			else
				result = "BRAK DANYCH";
			axMotorX1.SetEventResult(result);
		}

		private void RozliczenieSeryjneFrm_Load(object sender, System.EventArgs e)
		{
			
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RozliczenieSeryjneFrm));
			this.axMotorX1 = new AxMotorXLib.AxMotorX();
			this.btnOK = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.axMotorX1)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// axMotorX1
			// 
			this.axMotorX1.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
			this.axMotorX1.ContainingControl = this;
			this.axMotorX1.Enabled = true;
			this.axMotorX1.Location = new System.Drawing.Point(8, 8);
			this.axMotorX1.Name = "axMotorX1";
			this.axMotorX1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axMotorX1.OcxState")));
			this.axMotorX1.Size = new System.Drawing.Size(16, 8);
			this.axMotorX1.TabIndex = 9;
			this.axMotorX1.EventGetExVar += new AxMotorXLib._DMotorXEvents_EventGetExVarEventHandler(this.axMotorX1_EventGetExVar);
			this.axMotorX1.EventImport += new AxMotorXLib._DMotorXEvents_EventImportEventHandler(this.axMotorX1_EventImport);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(232, 80);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(96, 24);
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnGeneruj_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.axMotorX1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(32, 32);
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
			this.progressBar1.Location = new System.Drawing.Point(40, 32);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(352, 16);
			this.progressBar1.TabIndex = 18;
			this.progressBar1.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(80, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(96, 24);
			this.btnCancel.TabIndex = 20;
			this.btnCancel.Text = "Anuluj";
			// 
			// RozliczenieSeryjneFrm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 143);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RozliczenieSeryjneFrm";
			this.Text = "Rozliczenia seryjne";
			this.Load += new System.EventHandler(this.RozliczenieSeryjneFrm_Load);
			((System.ComponentModel.ISupportInitialize)(this.axMotorX1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// Generuje rozliczenia seryjne.
		// 1.- Pobierz dane finansowe do datatable
		// 2.- Wczytaj skrypt
		// 3.- iteracja po danych finansowych filtrowanych po kliencie
		//    z kazdej iteracji pobierz dane (dt row) do wypelnienia formularza
		// 4.- Zapisz rozliczenie do tabeli tRozliczenia (procedura spRozliczenie)
		// 5.- Zapisz dane rozliczenia do tabeli tDaneRozliczenia (id_rozl)



		private void btnGeneruj_Click(object sender, System.EventArgs e)
		{
			// dt must be filled before the progress bar range is taken from its row count.
			GetDaneFinansowe();
			int			idRozlicz,licznik = 0;
			progressBar1.Minimum = 0;
			progressBar1.Maximum = dt.Rows.Count;
			progressBar1.Visible = true;
			try
			{
				foreach (DataRow w in dt.Rows)
				{
					// id_klienta is the first column added to dt, so every pivoted row carries it.
					klient = new KlientData(Convert.ToInt32(w["id_klienta"]));
					licznik++;
					wiersz = w;
					// utwórz skrypt
					if(licznik == 1)
					{
						// Only the first client loads the script file, with the script password
						// and the "PIT8C_seria" name; later clients reuse it through Reset.
						axMotorX1.InitByFile(Application.StartupPath + @"\" + MainFrame.skrypt+idRok + ".dat", MainFrame.scriptpass,"PIT8C_seria",Application.StartupPath+"\\emf"+idRok,  "");
					}
					else
					{  
						axMotorX1.Reset();
						axMotorX1.SetAutoPrint(true);
					}
					if(akcja == "generuj" | akcja=="generuj_drukuj")
					{
						// zapisz rozliczenie i dane do niego
						idRozlicz = SaveRozliczenie(Convert.ToInt32(w["id_klienta"]));
						// -1: nothing was saved, so there is no settlement to hold the data.
						if(idRozlicz != -1)
							SaveDaneRozliczenia(idRozlicz,wiersz);
					}
					// Prints the form that was just filled and saved for this client.
					if(akcja == "generuj_drukuj")
						axMotorX1.Print(); 
					// Prints without saving anew: the client's most recent active stored XML is
					// loaded back into the control; for a client with none, an empty string is
					// passed.
					if(akcja == "drukuj")
					{
						axMotorX1.OpenUserData(GetRozliczenieXML(Convert.ToInt32(w["id_klienta"])));
						axMotorX1.SaveUserData();
						axMotorX1.Print();
					}
					progressBar1.Value = licznik;
				} 
				progressBar1.Visible=false;
			}
			finally
			{
				// Runs even when a client fails, but the label update below is then skipped
				// because the exception propagates.
				ds.Clear();   // zwolnij zasoby ds
			}
			label2.Refresh();
			this.label2.Text = "wygenerowano: " + licznik.ToString() + " rozliczeń";
		}

		
		public int	SaveRozliczenie(int idKlient)
		{
			string     xmlRozliczenie,sVer;
			SqlConnection myConnection;
			SqlCommand myCommand;
			SqlParameter sqlParameter; 
			string[] strMVersion;

			if(axMotorX1.SaveUserData()!=0)
			{
				xmlRozliczenie = axMotorX1.GetUserData(); 
				myConnection = Wspolne.GetConnection();
				if(myConnection==null)
				{
					return -1;
				}

				try
				{
					// zapisz dane rozliczenia
					myCommand = new SqlCommand("spRozliczenie", myConnection);
					myCommand.CommandType = System.Data.CommandType.StoredProcedure;
					sqlParameter = myCommand.Parameters.Add("@id",System.Data.SqlDbType.Int) ;    
					sqlParameter.Value = System.DBNull.Value;
					sqlParameter = myCommand.Parameters.Add("@idklient",System.Data.SqlDbType.Int) ;   
					sqlParameter.Value = idKlient;
 
					sqlParameter = myCommand.Parameters.Add("@imotorv", System.Data.SqlDbType.Int);
					sVer = axMotorX1.GetMotorVersion();
					// At most four parts are produced, and all four are indexed, so the version
					// must have four dot-separated numbers.
					strMVersion = sVer.Split(new char[] {'.'},4);						
					sqlParameter.Value = ((Convert.ToInt32(strMVersion[0])*256+Convert.ToInt32(strMVersion[1]))*256+Convert.ToInt32(strMVersion[2]))*256+Convert.ToInt32(strMVersion[3]);
				
					sqlParameter = myCommand.Parameters.Add("@iskryptv", System.Data.SqlDbType.Int);
					sqlParameter.Value = 2;
					sqlParameter = myCommand.Parameters.Add("@irok", System.Data.SqlDbType.Int);  
					sqlParameter.Value = Convert.ToInt32(idRok);   
					sqlParameter = myCommand.Parameters.Add("@snazwa",System.Data.SqlDbType.VarChar) ;
					sqlParameter.Value = "rozliczenie seryjne";    
					sqlParameter = myCommand.Parameters.Add("@tdane",System.Data.SqlDbType.Text) ;  
					sqlParameter.Value = xmlRozliczenie;    
					sqlParameter = myCommand.Parameters.Add("@idout",System.Data.SqlDbType.Int); 
					sqlParameter.Direction = ParameterDirection.Output;
					myCommand.ExecuteNonQuery();
					return (Int32)sqlParameter.Value;
				}
				catch(SqlException se)
				{
					Wspolne.HandleException(se);
					return -1;
				}
			}
			else
				return -1;
		}

		/// <summary>
		/// Reads tDane from the newest active (cAktywny='t') settlement of the client, ordered by
		/// dtData; it returns "" for id ≤ 0, no connection, no matching row or SqlException.
		/// </summary>
		public string GetRozliczenieXML(int idKlient)
		{
			string result ="";

			if(idKlient>0)
			{    
				SqlCommand sqlCommand = null;    
				SqlDataReader sqlDataReader = null;

				SqlConnection sqlConnection = Wspolne.GetConnection(); 
				if(sqlConnection==null)
				{
					return "";
				}
				try 
				{
					string sql = "SELECT top 1 tDane,snazwa, cast(iSkryptV as varchar(100)) "+
						"FROM trozliczenia "+
						"where cAktywny='t' and idKlient=" + (idKlient) + 
						"order by dtData desc" ;
					sqlCommand = new SqlCommand(sql, sqlConnection);       
					sqlDataReader =  sqlCommand.ExecuteReader();
					if(sqlDataReader.Read())
					{
						result = sqlDataReader.GetString(0);
					}
					return result;
				
				}
				catch(SqlException sqlException)
				{
					Wspolne.HandleException(sqlException);
					return "";
				}
				finally
				{
					// The reader is closed on both the success path and the error path.
					if(sqlDataReader != null && !sqlDataReader.IsClosed)
						sqlDataReader.Close();               
				}
			}
			else
				return "";

		}

		
		// Zapisz dane pozakutowe do tabeli tDaneRozliczenia o kluczu id_rozl
		// dane poszczególnych kolumn zmapuj do odpowiednich kolumn tabeli (text,int,money)
		//
		// TYP dt... boolean i string jako tekst, integer jako int, decimal jako money 
		// sWartosc (t,i,m),iWartosc,mWartosc
		public bool SaveDaneRozliczenia(int idRozlicz,DataRow wiersz)
		{
			// Builds one SQL batch text: a delete of the old rows for idRozlicz, then one INSERT
			// per dt column, all run by a single ExecuteNonQuery; it returns false on no
			// connection or SqlException.
			string sql="",nazwaPola="",iwartosc,twartosc,mwartosc,type;
			char charType='t';

			SqlConnection myConnection = Wspolne.GetConnection();

			if(myConnection == null)
				return false;

			// Deleting first makes a repeated save for the same idRozlicz replace its rows instead
			// of duplicating them.
			sql = "delete from tDaneRozliczenia where id_rozl=" + idRozlicz + " ;";  // kasuj wczesniejsze
			for(int x=0;x<dt.Columns.Count;x++)
			{
				// Reset for each column, so only the value slot matching the chosen type is
				// non-null in each INSERT.
				iwartosc = "null"; twartosc = "null"; mwartosc = "null";  // defaultowe wartości pól
				column = dt.Columns[x];
				nazwaPola = column.ColumnName;  // nazwa  
				type = column.DataType.ToString(); // typ

				// Indexing by position works because the row comes from dt; a DBNull cell yields
				// "".
				string value = wiersz[x].ToString();
				if(value != null)   // wartość pola
				{   
					if(type== "System.Decimal")
					{
						if(value !="")
						{
							// Quotes are removed rather than doubled, so "12.50" becomes
							// convert(money,'12.50').
							mwartosc = "convert(money,'" + value.Replace("'","") + "')";
							charType = 'm';
						}
					}
					else
						if(type== "System.Int16")
						{
							if(value !="")
							{
								// A non-numeric value throws FormatException here, which the catch
								// below does not handle.
								iwartosc = int.Parse(value).ToString();
								charType = 'i';
							}
						}
						else
						{
							// Quotes are doubled for SQL text, so O'Brien is stored as 'O''Brien'.
							value = "'" + value.Replace("'","''") + "'";    // dla bool i pozostałych
							twartosc = value;
							charType = 't';
						}
				}

				// Field names are quote-doubled too, since they come from stored data.
				sql = sql + "INSERT INTO tDaneRozliczenia (id_rozl,s_nazwa,c_typ,s_wartosc,i_wartosc,m_wartosc)" +
					" VALUES ("+ idRozlicz + ",'" + nazwaPola.Replace("'","''") + "','" + charType + "'," + twartosc + "," +
					iwartosc + "," + mwartosc + "); ";
				}
				SqlCommand myCommand = null;
				try 
				{

					myCommand = new SqlCommand(sql, myConnection);       
					myCommand.CommandType = System.Data.CommandType.Text;
					myCommand.ExecuteNonQuery();   
				}

				catch(SqlException se)
				{  
					Wspolne.HandleException(se);
					return false;
				}
				return true;


		}

		#region AKTUALNE FUNKCJE CHYBA NIEPOTRZEBNE ###
		/// <summary>
		/// Looks up a client by exact NIP, first name and surname, and returns the first matching
		/// id, or -1 when none matches or on SqlException.
		/// </summary>
		public int KlientId(string s_nip,string s_imie,string s_nazwisko)
		{
			string sql;
			SqlCommand sqlCommand = null;    
			SqlDataReader sqlDataReader = null;

			SqlConnection sqlConnection = Wspolne.GetConnection(); 
			try 
			{
				sql = "SELECT id FROM tKlient where sNIP=@nip and sImie=@imie and sNazwisko=@nazwisko";
				sqlCommand = new SqlCommand(sql, sqlConnection);       
				sqlCommand.Parameters.AddWithValue("@nip", s_nip ?? "");
				sqlCommand.Parameters.AddWithValue("@imie", s_imie ?? "");
				sqlCommand.Parameters.AddWithValue("@nazwisko", s_nazwisko ?? "");
				sqlDataReader =  sqlCommand.ExecuteReader();
				if(sqlDataReader.Read())
				{
					return sqlDataReader.GetInt32(0);
				}
				return -1;
				
			}
			catch(SqlException sqlException)
			{
				Wspolne.HandleException(sqlException);
				return -1;
			}
			finally
			{
				if(sqlDataReader != null && !sqlDataReader.IsClosed)
					sqlDataReader.Close();               
			}
		}
		#endregion

		// szczegółowe pobranie danych pozafinansowych
	    private void GetDaneFinansowe()
        {
			// Reads one database row per (client, field) and turns them into one DataRow per
			// client. For example, rows (7,a), (7,b), (9,a) give two rows, one with columns a and
			// b filled and one with only a filled.
			string     sql,type;
			int			idklient;
			string			value = "",nazwaPola;
			int		last = -1;

			SqlConnection sqlConnection; 
			SqlCommand sqlCommand = null;    
			SqlDataReader sqlDataReader = null;

			sqlConnection = Wspolne.GetConnection();
			// Added first so that id_klienta is always column 0 of dt.
			dt.Columns.Add("id_klienta");

			sqlCommand = new SqlCommand();
			string nazwyParametrow = "";
			int nrParametru = 0;
			// Builds one parameter per valid id: "3, x,5" gives @id0=3, @id1=5 and the clause in
			// (@id0,@id1).
			foreach (string czesc in (lista ?? "").Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries))
			{
				int idZListy;
				if (int.TryParse(czesc.Trim(), out idZListy))
				{
					string nazwaParametru = "@id" + nrParametru++;
					nazwyParametrow += (nazwyParametrow == "" ? "" : ",") + nazwaParametru;
					sqlCommand.Parameters.Add(nazwaParametru, SqlDbType.Int).Value = idZListy;
				}
			}

			// The order by id_klienta is what lets the loop start a new row whenever the id
			// changes.
			sql = "SELECT id_klienta, s_nazwa,c_typ,s_wartosc,cast(i_wartosc as varchar(100)) i,cast(m_wartosc as varchar(100)) m FROM tDaneFinansowe where id_klienta in (" + nazwyParametrow + ") order by id_klienta";
	  
			try
			{
				sqlCommand.CommandText = sql;
				sqlCommand.Connection = sqlConnection;
				sqlDataReader =  sqlCommand.ExecuteReader();

				while(sqlDataReader.Read())
				{
					idklient = sqlDataReader.GetInt32(0);   // id klienta
					nazwaPola = sqlDataReader.GetString(1);  // nazwa pola danych
					// The type code is trimmed and lowercased, so "T " selects the text column; i
					// and m are cast to varchar in the query, so every value is read as a string.
					type = sqlDataReader.GetString(2).Trim().ToLower();  // typ pola danych

					switch(type)
					{
						case "t":   if(sqlDataReader.IsDBNull(3))
										value = "";
									else
										value = sqlDataReader.GetString(3);
									break;
						case "i":  	if(sqlDataReader.IsDBNull(4))
										value = "";
									else
									{
										value = sqlDataReader.GetString(4);
										value = value.Trim().ToLower();
									}
									break;
						case "m": 	if(sqlDataReader.IsDBNull(5))
										value = "";
									else
									{
										value = sqlDataReader.GetString(5);
										value = value.Trim().ToLower();
									}
									break;
					}
				
					// Columns are added as they first appear, so rows of clients without that
					// field hold DBNull there.
					if(!dt.Columns.Contains(nazwaPola))   // jezeli pole nie istnieje w datatable to je dodaj
					{
						dt.Columns.Add(nazwaPola);
					}

					// Rows are pivoted to one DataRow per client, and a new row starts whenever
					// the client id changes; the query orders them by client, so each client's
					// fields come together.
					if(last!=idklient)        // nowa pozycja w wierszu, dodaj nowy wiersz
					{
						if(last!=-1)          
							dt.Rows.Add(wiersz); // dodaj poprzedni wiersz

						last=idklient;
						wiersz = dt.NewRow();
						wiersz["id_klienta"]=idklient;
						wiersz[nazwaPola] = value; // ustaw wartości wiersza
					}
					else						// ta sama pozycja wiersza
					{
						wiersz[nazwaPola] = value;
					}
				}

				// last stays -1 when the query returned nothing, so no empty row is added.
				if(last!=-1)
					dt.Rows.Add(wiersz); // dodaj ostatni wiersz
			}

			catch(SqlException se)
			{  
				// Nothing is generated from partly read data.
				Wspolne.HandleException(se);
				dt.Rows.Clear();
				if(sqlDataReader != null)
					sqlDataReader.Close();
				return;
			}
			// Only reached on success; other exception types leave the reader for the caller's
			// failure path.
			sqlDataReader.Close();
			
		}

		// ustawia listę klientów, dla których wykonywana będzie akcja
		public string ListaKlientow { get{return lista;} set{lista = value;}}
		// ustawia rodzaj akcji
		public string RodzajAkcji { get{return akcja;} set{akcja = value;}}
	}
}

using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Configuration;

using Microsoft.Win32;
using SQLDMO;

namespace DBAccess
{
    /// <summary>
    /// Process-wide state: one shared connection, the cached server name and the cached database
    /// version. Nothing here locks, so all calls belong on one thread.
    /// </summary>
    public class Wspolne
	{
        public static bool log2File = true;

        /// <summary>
        /// Tried before any dialog; the program's settings login_domyslny and haslo_domyslne give
        /// them. GetConnection clears both after a failure other than error 17, and from then on it
        /// always asks through Logowanie.
        /// </summary>
        public static string defaultUser = ConfigurationManager.AppSettings["login_domyslny"];
        public static string defaultPwd = ConfigurationManager.AppSettings["haslo_domyslne"];
        private static string regConnString = null;
        private static SqlConnection sqlConn = null;

        // ostatnio użyty login i hasło
        private static string llogin;
        private static string lpwd;

        public static string dataBaseName = "Jupiter2003";

        public static int AppYear = 2013;

        // wersja bazy danych
        private static string dbVer = null;
        /// <summary>
        /// -1 means CheckVersion has not read the version yet, and 0 means the read failed.
        /// UpgradeBazy relies on both being at most 0 in those cases.
        /// </summary>
        public static int dbVerHi = -1;
        public static int dbVerLo = -1;

        public static bool DEMO = true;
        public static string sTrybRoboczy = "nie";

        #region miesiące, kwartały, daty

        /// <summary>
        /// The key must be 1 to 12. Any other key makes ht[key] null, and ToString throws
        /// NullReferenceException.
        /// </summary>
        public static string Miesiac(int key)
        {
            Hashtable ht = new Hashtable();
            ht.Add(1, "styczeń");
            ht.Add(2, "Luty");
            ht.Add(3, "Marzec");
            ht.Add(4, "Kwiecień");
            ht.Add(5, "Maj");
            ht.Add(6, "Czerwiec");
            ht.Add(7, "Lipiec");
            ht.Add(8, "Sierpień");
            ht.Add(9, "Wrzesień");
            ht.Add(10, "Październik");
            ht.Add(11, "Listopad");
            ht.Add(12, "Grudzień");

            return ht[key].ToString();
        }
        /// <summary>
        /// The key must be 1 to 4. Any other key throws NullReferenceException.
        /// </summary>
        public static string Kwartal(int key)
        {
            Hashtable ht = new Hashtable();
            ht.Add(1, "I kwartał");
            ht.Add(2, "II kwartał");
            ht.Add(3, "III kwartał");
            ht.Add(4, "IV kwartał");

            return ht[key].ToString();
        }

        /// <summary>
        /// Get the first day of a year
        /// </summary>
        /// <param name="Year"></param>
        /// <returns></returns>
        public static DateTime GetStartOfYear(int Year)
        {
            return new DateTime(Year, 1, 1, 0, 0, 0, 0);
        }
        /// <summary>
        /// Get the last day of a year
        /// </summary>
        /// <param name="Year"></param>
        /// <returns></returns>
        public static DateTime GetEndOfYear(int Year)
        {
            return new DateTime(Year, 12,
                DateTime.DaysInMonth(Year, 12), 0, 0, 0, 0);
        }
        /// <summary>
        /// There is no range check: 0 or less gives 1 and 13 or more gives 4. For example, month 5
        /// gives 2.
        /// </summary>
        public static int GetQuarter(int month)
        {
            if (month <= 3)
            {
                return 1;
            }
            else
                if (month >= 4 && month <= 6)
                {
                    return 2;
                }
                else
                    if (month >= 7 && month <= 9)
                    {
                        return 3;
                    }
                    else
                        return 4;
        }
        /// <summary>
        /// Any Qtr other than 1 to 3 falls through to 1 October, so 0 and 7 both give the fourth
        /// quarter.
        /// </summary>
        public static DateTime GetStartOfQuarter(int Year, int Qtr)
        {
            if (Qtr == 1)
            {
                return new DateTime(Year, 1, 1, 0, 0, 0, 0);
            }
            else
                if (Qtr == 2)
                {
                    return new DateTime(Year, 4, 1, 0, 0, 0, 0);
                }
                else
                    if (Qtr == 3)
                    {
                        return new DateTime(Year, 7, 1, 0, 0, 0, 0);
                    }
                    else
                        return new DateTime(Year, 10, 1, 0, 0, 0, 0);
        }
        /// <summary>
        /// End dates are at midnight. A time later on that last day compares as after the end.
        /// </summary>
        public static DateTime GetEndOfQuarter(int Year, int Qtr)
        {
            if (Qtr == 1)
            {
                return new DateTime(Year, 3, DateTime.DaysInMonth(Year, 3), 0, 0, 0, 0);
            }
            else
                if (Qtr == 2)
                {
                    return new DateTime(Year, 6, DateTime.DaysInMonth(Year, 6), 0, 0, 0, 0);
                }
                else
                    if (Qtr == 3)
                    {
                        return new DateTime(Year, 9, DateTime.DaysInMonth(Year, 9), 0, 0, 0, 0);
                    }
                    else
                        return new DateTime(Year, 12, DateTime.DaysInMonth(Year, 12), 0, 0, 0, 0);
        }
        /// <summary>
        /// A month outside 1 to 12 makes the DateTime constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime GetStartOfMonth(int Month, int Year)
        {
            return new DateTime(Year, Month, 1, 0, 0, 0, 0);
        }
        public static DateTime GetEndOfMonth(int Month, int Year)
        {
            return new DateTime(Year, Month,
                DateTime.DaysInMonth(Year, Month), 0, 0, 0, 0);
        }
        /// <summary>
        /// Returns the last day of the period before the one containing dt_in. For type 2,
        /// 2013-02-15 gives 2012-12-31. For type 3, 2013-01-10 gives 2012-12-31 and 2013-05-10
        /// gives 2013-04-30. Types 4, 5 and any other value return dt_in unchanged.
        /// </summary>
        public static DateTime MaxDataDo(int typ_okresu, DateTime dt_in)
        {
            DateTime dt_out;

            switch (typ_okresu)
            {
                case 1: // rok
                    dt_out = GetEndOfYear(dt_in.Year - 1);
                    break;
                case 2: // kwartał
                    if (GetQuarter(dt_in.Month) == 1)
                        dt_out = GetEndOfQuarter(dt_in.Year - 1, 4);
                    else
                        dt_out = GetEndOfQuarter(dt_in.Year, GetQuarter(dt_in.Month) - 1);

                    break;
                case 3: // miesiąc
                    if (dt_in.Month == 1)
                        dt_out = GetEndOfMonth(12, dt_in.Year - 1);
                    else
                        dt_out = GetEndOfMonth(dt_in.Month - 1, dt_in.Year);

                    break;
                case 4: // dowolny
                    dt_out = dt_in;
                    break;
                case 5: // dowolny
                    dt_out = dt_in;
                    break;
                default:
                    dt_out = dt_in;
                    break;
            }

            return dt_out;
        }
        #endregion

        /// <summary>
        /// Builds the period label from o_do, except for type 5. For example, type 2 with
        /// 2013-05-31 gives "II kwartał 2013", and type 5 gives "2013-01-01-2013-03-31". An unknown
        /// type gives "".
        /// </summary>
        public static string GetOkresString(int temp_okres, int rodzaj,
            DateTime o_od, DateTime o_do)
        {
            string okres = "";
            switch (rodzaj)
            {
                case 1:
                    okres = o_do.Year.ToString();
                    // The year prints as "1" only for a date in year 0001, such as an unset
                    // DateTime. In that case temp_okres is used instead.
                    if (okres.Equals("1")) okres = temp_okres.ToString();
                    break;
                case 2:
                    okres = Kwartal(GetQuarter(o_do.Month)) + " " + o_do.Year.ToString();
                    break;
                case 3:
                    okres = Miesiac(o_do.Month) + " " + o_do.Year.ToString();
                    break;
                case 4:
                    okres = o_do.ToString("yyyy-MM-dd");
                    break;
                case 5:
                    okres = o_od.ToString("yyyy-MM-dd") + "-" +
                        o_do.ToString("yyyy-MM-dd");
                    break;
                default:
                    break;
            }
            return okres;
        }

        /// <summary>
        /// Odczytaj NIP klienta
        /// </summary>
        /// <param name="id_klienta"></param>
        /// <returns></returns>
        public static char GetIdentyfikatorPodatkowy(int id_klienta)
        {
            string zapyt;
            char iden = ' ';

            SqlConnection conn = GetConnection();
            if (conn == null) return ' ';

            zapyt = "select cIdentyfikatorPodatkowy from tKlient where id="
                + Convert.ToString(id_klienta);
            SqlCommand cmd = new SqlCommand(zapyt, conn);
            SqlDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    iden = (reader.IsDBNull(0)) ? ' ' : reader.GetString(0)[0];
                }

            }
            catch (SqlException sex)
            {
                Wspolne.HandleException(sex);
                return ' ';
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }

            return iden;
        } //GetIdentyfikatorPodatkowy


        /// <summary>
        /// Returns the id chosen by dbo.WersjaRozliczeniaNew for the kind and date, with the date
        /// sent as 'yyyy-MM-dd'. It returns -1 when there is no connection, no row, a NULL value,
        /// or a SqlException.
        /// </summary>
        public static int GetWersja(int id_rodzaju, DateTime dt)
            //1- PIT, 2- VAT, 3- KSIĘGI, 4- FIN
        {
            int ret = -1;
            string zapyt;

            SqlConnection conn = GetConnection();
            if (conn == null) return ret;

            zapyt="select id from tWersja_Rozliczen where id=dbo.WersjaRozliczeniaNew("
                +id_rodzaju.ToString()+",'"+dt.ToString("yyyy-MM-dd")+"')";
            SqlCommand cmd = new SqlCommand(zapyt, conn);
            SqlDataReader reader = null;
            try
            {

                reader = cmd.ExecuteReader();

                if (reader.Read())
                {
                    ret = (reader.IsDBNull(0)) ? -1 : reader.GetInt32(0);
                }

            }
            catch (SqlException sex)
            {
                Wspolne.HandleException(sex);
                return ret;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }

            return ret;
        } // GetWersja

        /// <summary>
        /// Rok aplikacji (sRokAplikacji) wersji, którą dbo.WersjaRozliczeniaNew wybiera dla rodzaju
        /// i daty; null, gdy nie ma połączenia, wersji lub wystąpi SqlException.
        /// </summary>
        public static string GetRokAplikacji(int id_rodzaju, DateTime dt)
        {
            SqlConnection conn = GetConnection();
            if (conn == null) return null;

            SqlCommand cmd = new SqlCommand("select sRokAplikacji from tWersja_Rozliczen " +
                "where id=dbo.WersjaRozliczeniaNew(@id_rodzaju,@data)", conn);
            cmd.Parameters.Add("@id_rodzaju", SqlDbType.Int).Value = id_rodzaju;
            cmd.Parameters.Add("@data", SqlDbType.DateTime).Value = dt.Date;
            try
            {
                return cmd.ExecuteScalar() as string;
            }
            catch (SqlException sex)
            {
                Wspolne.HandleException(sex);
                return null;
            }
        } // GetRokAplikacji

        /// <summary>
        /// Czy rozliczenie jest zbiorcze, czyli ma powiązane rozliczenia źródłowe
        /// (id_zbiorcze w tPOWIAZANIA_ROZLICZEN); false także bez połączenia lub po SqlException.
        /// </summary>
        public static bool CzyRozliczenieZbiorcze(int id_rozliczenia)
        {
            SqlConnection conn = GetConnection();
            if (conn == null) return false;

            SqlCommand cmd = new SqlCommand("select count(*) from tPOWIAZANIA_ROZLICZEN " +
                "where id_zbiorcze=@id", conn);
            cmd.Parameters.Add("@id", SqlDbType.Int).Value = id_rozliczenia;
            try
            {
                return (int)cmd.ExecuteScalar() > 0;
            }
            catch (SqlException sex)
            {
                Wspolne.HandleException(sex);
                return false;
            }
        } // CzyRozliczenieZbiorcze

        #region Połączenie z bazą

        /// <summary>
        /// Przypisuje lokalizację klucza w rejestrze windows, z którego odczytywane będą parametry połączenia z bazą
        /// </summary>
        /// <param name="regKey">lokalizacja klucza rejestru</param>
        public static void SetParams(string regKey)
        {
            // Must be called before the first connection. The key is opened under HKLM and must
            // hold the "dbname" value.
            keyName = regKey;
        }

        private static string keyName = null;

        /// <summary>
        /// Ustawia dane logowania, które GetConnection próbuje najpierw: login z ustawień programu
        /// z własnym hasłem (wartość "haslo" klucza z SetParams, bez niej hasło z ustawień), oraz tryb
        /// roboczy e-deklaracji (wartość "TrybRoboczy": "tak" to bramka produkcyjna).
        /// </summary>
        public static void EnterOwnPassword()
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(keyName, false);
            if (rk == null) return;
            defaultUser = ConfigurationManager.AppSettings["login_domyslny"];
            defaultPwd = (string)rk.GetValue("haslo", ConfigurationManager.AppSettings["haslo_domyslne"]);
            sTrybRoboczy = (string)rk.GetValue("TrybRoboczy", "nie");
            rk.Close();
        }

        /// <summary>
        /// Hasło ostatniego udanego lub próbowanego logowania (dla SQLBackupRestore).
        /// </summary>
        public static string GetPassword()
        {
            return lpwd;
        }
        /// <summary>
        /// Funkcja odczytująca z rejestru bazy danych powiązanej z aplikacją.
        /// </summary>
        /// 
        /// <returns>
        /// zwraca ciąg znaków stanowiący parametr Connection String
        /// </returns>
        ///
        public static string GetConnectionString()
        {
            // The server name is read once and cached, so calling SetParams later does not change
            // it. A missing "dbname" is not cached, so each call reads the registry again.
            if (regConnString == null)
            {
                RegistryKey rk = keyName == null ? null : Registry.LocalMachine.OpenSubKey(keyName, false);
                if (rk == null) return null;
                regConnString = (string)rk.GetValue("dbname");
                rk.Close();
                if (regConnString == null) return null;
            }

            // For server SERWER this gives "packet size=4096;data source=SERWER;persist security
            // info=False;initial catalog=Jupiter2003;". The trailing ';' lets GetConnection append
            // the credentials directly.
            return "packet size=4096;data source=" + regConnString +
                ";persist security info=False;initial catalog=" +
                dataBaseName + ";";
        }
        
        /// <summary>
        /// Zwraca nazwę serwera, na którym powinien działać serwer MSSQL obsługujący bazę danych
        /// </summary>
        /// <returns>Nazwa serwer</returns>
        public static string GetServerName()
        {
            // Null until GetConnectionString has read the registry.
            return regConnString;
        }

        /// <summary>
        /// Funkcja restartująca serwer MSSQL.
        /// </summary>
        /// 
        /// <returns>
        /// false, jeżeli brak parametrów połączenia, w przeciwnym razie true.
        /// </returns>
        ///
        public static bool StartServer()
        {
            // Returns false only when there is no connection string. Every failure below is
            // swallowed and the result is still true.
            if (GetConnectionString() == null) return false;

            SQLDMO.SQLServerClass svr = null;

            connBox boxDbConn = new connBox();
            boxDbConn.labelOpis.Text = "Startowanie serwera";
            boxDbConn.Show();
            boxDbConn.Update();
            boxDbConn.progressBarPostep.Value = 10;

            try
            {
                boxDbConn.progressBarPostep.Value = 20;
                svr = new SQLDMO.SQLServerClass();
                svr.Name = regConnString;

                boxDbConn.progressBarPostep.Value = 30;

                if ((SQLDMO.SQLDMO_SVCSTATUS_TYPE.SQLDMOSvcStatus_Running != svr.Status) )
                {
                    boxDbConn.progressBarPostep.Value = 30;
                    svr.Start(false, regConnString, null, null);

                    boxDbConn.progressBarPostep.Value = 40;
                    // Polls once a second until Status reports the service running, for at most 30
                    // seconds; Connect below then fails on a server that did not start.
                    for (int proba = 0; proba < 30 && SQLDMO.SQLDMO_SVCSTATUS_TYPE.SQLDMOSvcStatus_Running != svr.Status; proba++)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    boxDbConn.progressBarPostep.Value = 60;
                    svr.Connect(regConnString, defaultUser, defaultPwd);

                    boxDbConn.progressBarPostep.Value = 80;

                    System.Threading.Thread.Sleep(1000);
                }
            }
            catch (Exception) { }
            finally
            {
                svr = null;
                boxDbConn.progressBarPostep.Value = 100;
                boxDbConn.Dispose();
            }
            return true;
        } //StartServer

        /// <summary>
        /// Funkcja zwracająca obiekt połączenia się z bazą danych.
        /// </summary>
        /// 
        /// <returns>
        /// zwraca obiekt połączenia z bazą danych
        /// </returns>
        public static SqlConnection GetConnection()
        {
            string connectString;

            if (GetConnectionString() == null) return null;

            // Loops until the shared connection is open, and reuses it without prompting if it
            // already is. It leaves with null on a missing connection string, a cancelled login,
            // or Cancel in the error box.
            while (sqlConn == null || sqlConn.State != ConnectionState.Open)
            {
                if (defaultUser != null && defaultUser.Length > 0)
                {
                    connectString = ";user id=" + defaultUser
                        + ";pwd=" + defaultPwd + ";";
                    llogin = defaultUser;
                    lpwd = defaultPwd;
                }
                else
                {
                    Logowanie login = new Logowanie();

                    login.textBox1.Text = llogin;
                    DialogResult result = login.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        llogin = login.textBox1.Text;
                        lpwd = login.textBox2.Text;

                        // unikanie ataków do bazy (czyszczenie parametrów połączenia)
                        SqlConnectionStringBuilder loginBuilder = new SqlConnectionStringBuilder();
                        loginBuilder.UserID = llogin;
                        loginBuilder.Password = lpwd;
                        connectString = loginBuilder.ConnectionString + ";";
                    }
                    else
                        return null;
                }

                connBox boxDbConn = new connBox();
                boxDbConn.Show();
                boxDbConn.Update();
                boxDbConn.progressBarPostep.Value=10;
                int err=0;
                boxDbConn.progressBarPostep.Value = 20;
                try
                {

                    if (GetConnectionString() == null)
                    {
                        boxDbConn.Dispose();
                        return null;
                    }

                    boxDbConn.progressBarPostep.Value = 30;
                    // The full string is the registry part followed by the credentials, for
                    // example "...initial catalog=Jupiter2003;User ID=x;Password=y;".
                    sqlConn = new SqlConnection(GetConnectionString() + connectString);
                    boxDbConn.progressBarPostep.Value = 70;
                    sqlConn.Open();

                    boxDbConn.labelOpis.Text = "Sprawdzanie dostępu";
                }
                catch (SqlException sex)
                {
                    Wspolne.HandleException(sex);
                    err = sex.Number;
                }

                boxDbConn.progressBarPostep.Value = 100;
                boxDbConn.Dispose();

                if (sqlConn.State != ConnectionState.Open)
                {
                    // The first failure with the default credentials (other than error 17) clears
                    // them, and the loop then opens the login dialog. Error 17, which the code
                    // reports as the server being unreachable, or a failure with typed
                    // credentials, asks the user instead. OK retries and Cancel returns null.
                    if (defaultUser != null && defaultUser.Length > 0 && err != 17)
                    {
                        defaultUser = "";
                        defaultPwd = "";
                    }
                    else
                    {
                        string str = "Odmowa dostępu do bazy danych!";
                        if (err == 17)
                            str = "Nie można połączyć się z serwerem";

                        DialogResult rslt = MessageBox.Show(str, "Błąd!",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                        if (rslt == DialogResult.Cancel)
                            return null;
                    }
                }
            }


            return sqlConn;

        } // GetConnection


        /// <summary>
        /// Funkcja zamykająca połączenie z MSSQL.
        /// </summary>
        /// 
        /// <returns>
        /// Nie zwraca żadnej zmiany.
        /// </returns>
        ///
        public static void CloseConnection()
        {
            // A connection that is not open is left assigned. GetConnection then replaces it on
            // its next pass.
            if (sqlConn != null && sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
                sqlConn.Dispose();
                sqlConn = null;
            }
        }

        public static void DisposeAll()
        {
            CloseConnection();
        }

        public static bool IsConnOpen()
        {
            return (sqlConn != null && sqlConn.State == ConnectionState.Open);
        }
        #endregion

        #region Podaj wersję

        /// <summary>
        /// Zweryfikuj wersję bazy danych
        /// </summary>
        /// <returns>wersja bazy danych</returns>
        public static string CheckVersion()
        {
            string zapyt;
            SqlDataReader reader = null;

            // Read once per process. Later calls return the cached value even after reconnecting.
            if (dbVer == null)
            {
                // This does not open a connection. In that case it returns null and leaves dbVerHi
                // and dbVerLo unchanged.
                if (sqlConn == null || sqlConn.State != ConnectionState.Open)
                    return null;

                zapyt = "SELECT sVer FROM tDBVer";

                SqlCommand cmd = new SqlCommand(zapyt, sqlConn);
                try
                {

                    reader = cmd.ExecuteReader();

                    if (reader.Read())
                    {
                        dbVer = reader.GetString(0);
                    }
                    // "3.2" gives dbVerHi 3 and dbVerLo 2. With no row, or with no '.', an
                    // exception is thrown here and handled by the catch.
                    int index = dbVer.IndexOf('.');
                    dbVerHi = System.Convert.ToInt32(dbVer.Substring(0, index));
                    dbVerLo = System.Convert.ToInt32(dbVer.Substring(index + 1));
                }
                catch (Exception)
                {
                    // dbVer stays null so the next call reads again. dbVerHi and dbVerLo become 0,
                    // which UpgradeBazy reports as a read failure.
                    dbVer = null;
                    dbVerHi = 0;
                    dbVerLo = 0;

                    return "0.0";
                }
                finally
                {
                    if (reader != null && !reader.IsClosed)
                        reader.Close();
                }

            }
            return dbVer;
        }

        /// <summary>
        /// Weryfikacja poprawnej wersji bazy i ewentualna aktualizacja.
        /// </summary>
        /// <param name="nazwa_aplikacji">nazwa aplikacji</param>
        /// <param name="sciezka_aplikacji">ścieżka aplikacji, aby uruchomić
        ///     aktualizację</param>
        /// <returns>true jeżeli jest właściwa wersja bazy</returns>
        public static bool UpgradeBazy(string nazwa_aplikacji, string sciezka_aplikacji)
        {
            // sprawdzenie połączenia
            if (GetConnection() == null) return false;

            string wersja= Wspolne.CheckVersion();
            // "3.2" gives 32. dbVerLo is not limited to one digit, so "2.15" also gives 35.
            int wersja_new = 10 * dbVerHi + dbVerLo;

            // brak danych o wersji bazy danych
            if (wersja_new <= 0)
            {
                MessageBox.Show("Nieudana próba odczytu wersji danych",
                    nazwa_aplikacji, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // stara wersja bazy danych
            if (0 < wersja_new && wersja_new <32)
            {
                string[] w2_split = wersja.Split(new char[]{'.'});

                System.Diagnostics.ProcessStartInfo upgradeStartInfo =
                    new System.Diagnostics.ProcessStartInfo();
                upgradeStartInfo.FileName = sciezka_aplikacji
                    + @"\SQLBackupRestore.exe";
                upgradeStartInfo.Arguments = string.Format("{0} {1} {2} {3} {4}",
                    GetServerName(), dataBaseName,w2_split[1],"sa",
                    "upgrade");
                upgradeStartInfo.UseShellExecute = false;
                upgradeStartInfo.CreateNoWindow = true;
                upgradeStartInfo.WorkingDirectory = sciezka_aplikacji;
                
                System.Diagnostics.Process appUpgrade =
                    new System.Diagnostics.Process();
                appUpgrade.StartInfo = upgradeStartInfo;

                appUpgrade.Start();

                return false;
            }
            
            // właściwa wersja
            if (wersja_new == 32) return true;

            MessageBox.Show("Baza danych związana jest z nowszą wersją aplikacji"+
                " - prosimy zainstalować najnowszą wersję aplikacji.",
                nazwa_aplikacji, MessageBoxButtons.OK, 
                MessageBoxIcon.Error);
            return false;
        } //UpgradeBazy

        #endregion

        #region Obsługa Wyjątków

        /// <summary>
        /// Appends to log.txt in the current working directory, then always shows a modal box. If
        /// writing the log fails, it shows that error first and still continues.
        /// </summary>
        public static void HandleException(Exception sex)
        {

            if (log2File)
            {
                try
                {
                    System.IO.StreamWriter sw = System.IO.File.AppendText("log.txt");
                    sw.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sw.WriteLine(" Exception:" + sex.ToString());
                    sw.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Błąd zapisu do pliku log\n" + ex.Message, "Error");
                }

            }
            string txt = "Przechwycono wyjątek "
                + sex.GetType().ToString() + " o treści:\n"
                + sex.Message;

            MessageBox.Show(txt, "Uwaga", MessageBoxButtons.OK, MessageBoxIcon.Error);
        } // HandleException

        /// <summary>
        /// The log line records module and txt, but the message box shows info and txt. txt is
        /// reassigned only after it has been logged.
        /// </summary>
        public static void HandleError(string module, String info, string txt)
        {
            if (log2File)
            {
                try
                {
                    System.IO.StreamWriter sw = System.IO.File.AppendText("log.txt");
                    sw.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sw.WriteLine(":" + module + ":" + txt);
                    sw.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Błąd zapisu do pliku log\n" + ex.Message, "Error");
                }

            }
            txt = info + ":\n" + txt;
            MessageBox.Show(txt, "Uwaga", MessageBoxButtons.OK, MessageBoxIcon.Error);
        } // HandleError
        #endregion

        #region Zapytania

        /// <summary>
        /// Zabezpiecz apostrofy przed wykonaniem zapytania
        /// </summary>
        /// <param name="txt">dane do zmiany</param>
        /// <returns>z zamienionymi apostrofami</returns>
        public static string GetSafe(string txt)
        {
            // Doubles single quotes for use inside a T-SQL string literal: a'b becomes a''b. A
            // null txt throws NullReferenceException.
            return txt.Replace("'", "''");
        }


        /// <summary>
        /// Bezpieczne dodawanie do zapytania
        /// </summary>
        /// <param name="val">wartość do sprawdzenia</param>
        /// <returns>DBNull.Value jeżeli "wartość==null",
        ///     "wartość" jeżeli "wartość != Null"</returns>
        public static object SetSpar(object val)
        {
            // Lets a null value be stored as a SQL NULL parameter value.
            if (val == null)
                return DBNull.Value;
            return val;
        } // SetSpar

        /// <summary>
        /// Metoda statystycza sprawdzająca, czy string value ma nieokreśloną wartość
        /// (null lub długość rowną 0).
        /// </summary>
        /// <param name="value">Ciąg znaków do zbadania.</param>
        /// <returns>Wartość true, jeżeli <paramref name="value"/> jest null lub ma długość 0. W 
        /// przeciwnym wypadku false.</returns>
        /// <example>
        /// W przykładzie zmienna s nie ma określonej wartości (ma wartość null), więc zwrócona zmienna
        /// returnValue będzie mieć wartość true.
        /// <code>
        /// string s = null;
        /// bool returnValue = Wspolne.IsNullOrEmpty(s);
        /// </code>
        /// </example>
        public static bool IsNullOrEmpty(string value)
        {
            return (value == null || value.Length == 0);
        }

		/// <summary>
		/// Jeżeli wartość jest nullem, zwraca pusty ciąg znaków, jeżeli
		/// nie to wartość ciągu znaków. Przydatne podczas ustawiania wartości
		/// kontrolek, jeżeli nie wiadomo, czy dane są nullem czy nie.
		/// </summary>
		/// <example>
		/// Przykład poniżej ustawia zmienną s na pusty ciąg znaków.
		/// <code>
		/// string s = null;
		/// textBoxNazwa.Text = Wspolne.NotNull(s);
		/// </code>
		/// Przykład poniżej ustawia zmienną s2 na aktualną wartość tekstBoxNazwa.Text, ponieważ
		/// ciąg znaków s ma określoną wartość.
		/// <code>
		/// string s = textBoxNazwa.Text; // Dowolny ciąg znaków.
		/// string s2 = Wspolne.NotNull(s);
		/// </code>
		/// </example>
		/// <param name="str">Ciąg znaków wejściowy</param>
		/// <returns>
		/// Jeżeli wejściowy ciąg znaków jest null, zwracany jest pusty 
		/// ciąg znaków, w przeciwnym razie zwracana jest wartość
		/// ciągu znaków.
		/// </returns>
        public static string NotNull(string str)
        {
            if (str != null)
                return str;
            else
                return "";
        }

        /// <summary>
        /// s must not be null. The case change uses the current culture, so "ąb" becomes "Ąb".
        /// </summary>
        public static string UppercaseFirst(string s)
        {
            if (s.Equals(""))
                return string.Empty;

            return char.ToUpper(s[0]) + s.Substring(1);

        }

        public static string LowercaseFirst(string s)
        {
            if (s.Equals(""))
                return string.Empty;

            return char.ToLower(s[0]) + s.Substring(1);

        }
        #endregion

        #region Obsługa danych XML
        public static string GetNodeValue(System.Xml.XmlNode node)
        {
            // The literal text "(null)" is treated the same as a missing node.
            if (node==null || node.InnerText.Equals("(null)")) return "";
            return node.InnerText;
        } // GetNodeValue
        #endregion

        #region Inne

        /// <summary>
        /// Podaj płeć z numeru pesel
        /// </summary>
        /// <param name="pesel">numer pesel</param>
        /// <returns>' ' - brak określenia płci , 'k' - kobieta, 'm' - mężczyzna</returns>
        public static char GetPlecFromPesel(string pesel)
        {
            // The tenth character decides: odd gives 'm' and even gives 'k', so a '4' there gives
            // 'k'. A wrong length or a non-digit gives ' '. A null pesel throws
            // NullReferenceException.
            string plec;
            if (pesel.Length != 11) return ' ';
            try
            {
                plec = pesel.Substring(9, 1);
            }
            catch (System.Exception )
            {
                return ' ';
            }

            int plciowka;
            try
            {
                plciowka = System.Int32.Parse(plec);
            }
            catch (System.Exception)
            {
                return ' ';
            }
            
            if ((plciowka % 2) != 0)
            {
                return 'm';
            }
            else
                return 'k';
        } // GetPlecFromPesel

        /// <summary>
        /// Odczytaj klucz wyszukujący wartość w powiązanej tabeli
        /// </summary>
        /// <param name="ht">powiązana tabela</param>
        /// <param name="myValue">szukana wartość</param>
        /// <returns>klucz w tabeli - można na jego podstawie dostać 
        ///     indeks w list box lub techer box</returns>
        public static string FindKey(Hashtable ht, string myValue)
        {
            // Every key must be a string, or the foreach cast throws InvalidCastException. The
            // first match in Hashtable enumeration order wins, and that order is not insertion
            // order. Returns null when no value matches.
            string strKey = null;

            foreach (string key in ht.Keys)
            {
                if (ht[key].ToString() == myValue)
                {
                    strKey = key;
                    break;
                }
            }

            return strKey;
        } // FindKey

        #endregion

    } // class Wspolne
}

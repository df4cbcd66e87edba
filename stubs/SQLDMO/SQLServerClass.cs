// Stand-in for SQL Server's COM admin library SQLDMO (SQL Server 2000 DMO), of which DBAccess
// uses SQLServerClass.Name/Status/Start/Connect. It speaks to the SQL Server stand-in of stubs/.
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Net.Sockets;

namespace SQLDMO
{
    public enum SQLDMO_SVCSTATUS_TYPE
    {
        SQLDMOSvcStatus_Unknown = 0,
        SQLDMOSvcStatus_Running = 1,
        SQLDMOSvcStatus_Stopped = 3
    }

    public class SQLServerClass
    {
        public string Name;

        /// <summary>Running when the server named answers on its port.</summary>
        public SQLDMO_SVCSTATUS_TYPE Status
        {
            get
            {
                string host; int port;
                Split(Name, out host, out port);
                try
                {
                    using (TcpClient c = new TcpClient())
                    {
                        IAsyncResult r = c.BeginConnect(host, port, null, null);
                        if (r.AsyncWaitHandle.WaitOne(1000) && c.Connected)
                            return SQLDMO_SVCSTATUS_TYPE.SQLDMOSvcStatus_Running;
                    }
                }
                catch (Exception) { }
                return SQLDMO_SVCSTATUS_TYPE.SQLDMOSvcStatus_Stopped;
            }
        }

        /// <summary>Starts the server stand-in with the command in JUPITER_SQL_START (stubs/SqlServer/start.sh),
        /// on the port of the server named.</summary>
        public void Start(bool startMode, string server, string login, string password)
        {
            string cmd = Environment.GetEnvironmentVariable("JUPITER_SQL_START");
            if (string.IsNullOrEmpty(cmd))
                throw new InvalidOperationException("Brak polecenia startu serwera (JUPITER_SQL_START)");
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "-c \"" + cmd.Replace("\"", "\\\"") + "\"");
            psi.UseShellExecute = false;
            string host; int port;
            Split(server, out host, out port);
            psi.EnvironmentVariables["JUPITER_SQL_PORT"] = port.ToString();
            Process.Start(psi);
        }

        /// <summary>Checks the login against the server.</summary>
        public void Connect(string server, string login, string password)
        {
            using (SqlConnection c = new SqlConnection("Data Source=" + server + ";User ID=" + login + ";Password=" + password + ";Pooling=false"))
                c.Open();
        }

        static void Split(string name, out string host, out int port)
        {
            host = string.IsNullOrEmpty(name) ? "127.0.0.1" : name;
            port = 1433;
            int i = host.IndexOf(',');
            if (i >= 0) { port = int.Parse(host.Substring(i + 1).Trim()); host = host.Substring(0, i); }
            i = host.IndexOf('\\');
            if (i >= 0) host = host.Substring(0, i);
            if (host == "." || host.ToLower() == "(local)") host = "127.0.0.1";
        }
    }
}

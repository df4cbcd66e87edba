// Stand-in for Microsoft SQL Server (the server behind DBAccess.Wspolne.GetConnection): listens for
// TDS on 127.0.0.1 and runs each request on PostgreSQL after the T-SQL rewrites of TSql.cs.
// Usage: SqlServerStandIn [port] (env JUPITER_SQL_PORT, default 1433); JUPITER_SQL_DATA is the folder
// of the logins file and the log; JUPITER_PG the Npgsql connection string (default: role jupiter on
// 127.0.0.1:5432, as db/prepare.sh creates it; the database is the one the login asks for).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Npgsql;

namespace SqlServerStandIn
{
    class SqlError : Exception
    {
        public int Number; public string Sql;
        public SqlError(int number, string msg) : base(msg) { Number = number; }
    }

    static class Program
    {
        public static string Data, PgConn;
        static readonly object FileLock = new object();

        static void Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("JUPITER_SQL_PORT") ?? "1433");
            Data = Environment.GetEnvironmentVariable("JUPITER_SQL_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
            Directory.CreateDirectory(Data);
            PgConn = Environment.GetEnvironmentVariable("JUPITER_PG") ?? "Host=127.0.0.1;Port=5432;Username=jupiter;Password=jupiter";
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            for (int spid = 51; ; spid++)
            {
                TcpClient c = l.AcceptTcpClient();
                int id = spid;
                new Thread(() => { using (c) try { new Session(c.GetStream(), id).Run(); } catch (Exception e) when (e is IOException || e is EndOfStreamException) { } catch (Exception e) { Log("session: " + e); } }) { IsBackground = true }.Start();
            }
        }

        public static void Log(string s)
        {
            lock (FileLock) File.AppendAllText(Path.Combine(Data, "unrun.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + s + "\n\n");
        }

        // Logins: one "name<TAB>sha256(password)" a line; without the file, sa with an empty password.
        static string LoginsFile => Path.Combine(Data, "logins");
        static string Hash(string p) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(p ?? "")));

        static Dictionary<string, string> Logins()
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(LoginsFile)) d["sa"] = Hash("");
            else foreach (string line in File.ReadAllLines(LoginsFile)) { var p = line.Split('\t'); if (p.Length == 2) d[p[0]] = p[1]; }
            return d;
        }

        public static bool CheckLogin(string user, string pwd) { lock (FileLock) return Logins().TryGetValue(user ?? "", out string h) && h == Hash(pwd); }

        /// <summary>sp_password / ALTER LOGIN: old is checked when given.</summary>
        public static void SetPassword(string login, string old, string nw)
        {
            lock (FileLock)
            {
                var d = Logins();
                if (!d.ContainsKey(login ?? "")) throw new SqlError(15151, "Cannot alter the login '" + login + "', because it does not exist or you do not have permission.");
                if (old != null && d[login] != Hash(old)) throw new SqlError(15151, "Old (current) password incorrect for user. The password was not changed.");
                d[login] = Hash(nw);
                File.WriteAllLines(LoginsFile, d.Select(k => k.Key + "\t" + k.Value));
            }
        }

        /// <summary>BACKUP DATABASE x TO DISK = 'f' / RESTORE DATABASE x FROM DISK = 'f', handed on to pg_dump / psql.</summary>
        public static void BackupRestore(bool backup, string db, string file)
        {
            var b = new NpgsqlConnectionStringBuilder(PgConn) { Database = db };
            var psi = new ProcessStartInfo(backup ? "pg_dump" : "psql") { RedirectStandardError = true, RedirectStandardOutput = true };
            foreach (string a in new[] { "-h", b.Host, "-p", b.Port.ToString(), "-d", db }) psi.ArgumentList.Add(a);
            if (b.Username != null) { psi.ArgumentList.Add("-U"); psi.ArgumentList.Add(b.Username); }
            if (b.Password != null) psi.Environment["PGPASSWORD"] = b.Password;
            foreach (string a in backup ? new[] { "--clean", "--if-exists", "-f", file } : new[] { "-q", "-v", "ON_ERROR_STOP=1", "-f", file }) psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            p.StandardOutput.ReadToEndAsync();
            string err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new SqlError(backup ? 3201 : 3013, (backup ? "BACKUP" : "RESTORE") + " DATABASE is terminating abnormally. " + err.Trim());
        }
    }
}

using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DBAccess;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// DBAccess.Wspolne as Explorer.Main and the jobs call it, against the SQL Server stand-in on
    /// 127.0.0.1,1433 over the seeded Jupiter2003 (db/prepare.sh). Rows a test adds are removed.
    /// </summary>
    [Collection("Jupiter2003")]
    public class WspolneDbTests
    {
        [Fact]
        public void Start_as_in_Main_accepts_the_seeded_database_version_3_2()
        {
            using (Okna okna = new Okna())
            {
                Jupiter.Start();
                Assert.Equal("3.2", Wspolne.CheckVersion());
                // Start and the version check must run without showing any window.
                Assert.Empty(okna.Pokazane);
            }
        }

        [Fact]
        public void Wrong_own_password_is_refused_and_the_login_dialog_lets_the_user_in()
        {
            Jupiter.Start();
            Jupiter.Ustaw("haslo", "zle-haslo");
            try
            {
                // Closing the connection forces the next GetConnection to log in again with the
                // wrong saved password.
                Wspolne.CloseConnection();
                Wspolne.EnterOwnPassword();
                bool logowanie = false;
                // The callback answers only the Logowanie dialog, returning false for every other
                // window so it is recorded and left alone.
                using (Okna okna = new Okna(f =>
                {
                    Logowanie l = f as Logowanie;
                    if (l == null) return false;
                    logowanie = true;
                    l.textBox1.Text = "sa";
                    l.textBox2.Text = "";
                    l.DialogResult = System.Windows.Forms.DialogResult.OK;
                    return true;
                }))
                {
                    Assert.NotNull(Wspolne.GetConnection());
                    // Two windows: first the SqlException message from the refused password, then
                    // the login dialog.
                    Assert.Equal(2, okna.Pokazane.Count);
                    Assert.Contains("SqlException", okna.Pokazane[0]);
                    Assert.True(logowanie);
                }
            }
            finally
            {
                Jupiter.Ustaw("haslo", null);
                Wspolne.EnterOwnPassword();
            }
        }

        [Fact]
        public void Start_of_a_server_that_does_not_come_up_is_waited_for_at_most_30_seconds()
        {
            FieldInfo serwer = typeof(Wspolne).GetField("regConnString", BindingFlags.NonPublic | BindingFlags.Static);
            object dawny = serwer.GetValue(null);
            string polecenie = Environment.GetEnvironmentVariable("JUPITER_SQL_START");
            // Binding to port 0 lets the system pick a free port, which is then released for the
            // late listener to reuse.
            TcpListener wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();
            // the server's port starts answering only 90 s on, so an unbounded wait ends only then
            TcpListener pozno = new TcpListener(IPAddress.Loopback, port);
            // The timer starts listening only after 90000 ms and accepts connections until Stop
            // throws SocketException.
            using (new System.Threading.Timer(_ => { pozno.Start(); try { while (true) pozno.AcceptTcpClient().Close(); } catch (SocketException) { } }, null, 90000, System.Threading.Timeout.Infinite))
            {
                try
                {
                    // regConnString is private and static, so it is redirected by reflection and
                    // restored in finally.
                    serwer.SetValue(null, "127.0.0.1," + port);
                    Environment.SetEnvironmentVariable("JUPITER_SQL_START", "true");
                    Stopwatch sw = Stopwatch.StartNew();
                    Assert.True(Wspolne.StartServer());
                    // A result between 29 and 89 s shows the wait was cut off near 30 s, well
                    // before the port answered.
                    Assert.InRange(sw.Elapsed.TotalSeconds, 29, 89);
                }
                finally
                {
                    serwer.SetValue(null, dawny);
                    Environment.SetEnvironmentVariable("JUPITER_SQL_START", polecenie);
                }
            }
            pozno.Stop();
        }

        [Fact]
        public void GetWersja_picks_the_version_valid_on_the_date()
        {
            Jupiter.Start();
            using (Okna okna = new Okna())
            {
                // 2012-12-31 has version 201, while 2011-12-31 has no valid version and gives -1.
                Assert.Equal(201, Wspolne.GetWersja(1, new DateTime(2012, 12, 31)));
                Assert.Equal(-1, Wspolne.GetWersja(1, new DateTime(2011, 12, 31)));
                Assert.Equal("2013", Wspolne.GetRokAplikacji(16, Wspolne.MaxDataDo(1, new DateTime(2013, 5, 10))));
                Assert.Null(Wspolne.GetRokAplikacji(16, new DateTime(2011, 12, 31)));
                Assert.Empty(okna.Pokazane);
            }
        }

        [Fact]
        public void GetIdentyfikatorPodatkowy_reads_the_persons_choice_or_a_space()
        {
            Jupiter.Start();
            using (Okna okna = new Okna())
            {
                // spKlient returns the new client id and address id through its two output
                // parameters, and both are used for cleanup.
                int[] pesel = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@id", null,
                    "@simie", "Jan", "@snazwisko", "Próbny", "@cidentyfikatorpodatkowy", "p");
                int[] brak = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@id", null,
                    "@simie", "Anna", "@snazwisko", "Próbna");
                try
                {
                    Assert.Equal('p', Wspolne.GetIdentyfikatorPodatkowy(pesel[0]));
                    // A client saved without the identifier gives a space, not a null or an
                    // exception.
                    Assert.Equal(' ', Wspolne.GetIdentyfikatorPodatkowy(brak[0]));
                    Assert.Empty(okna.Pokazane);
                }
                finally
                {
                    Jupiter.Wykonaj("delete from tKlient where id in (@a,@b); delete from tadres where id in (@c,@d)",
                        "@a", pesel[0], "@b", brak[0], "@c", pesel[1], "@d", brak[1]);
                }
            }
        }

        [Fact]
        public void CzyRozliczenieZbiorcze_is_true_only_for_the_combined_return()
        {
            Jupiter.Start();
            using (Okna okna = new Okna())
            {
                int zrodlo = Jupiter.Rozliczenie(200, "PIT-11 Próbny Jan", "<dane/>");
                int zbiorcze = Jupiter.Rozliczenie(200, "PIT-11 rozliczenie zbiorcze", "<dane/>");
                try
                {
                    // as cmpListaRozliczen links a combined PIT-11 to its sources
                    Jupiter.Wykonaj("INSERT INTO tPOWIAZANIA_ROZLICZEN (id_rozliczenie, id_zbiorcze) VALUES (@id_rozliczenia0, @id_zbiorcze); ",
                        "@id_rozliczenia0", zrodlo.ToString(), "@id_zbiorcze", zbiorcze);
                    Assert.True(Wspolne.CzyRozliczenieZbiorcze(zbiorcze));
                    Assert.False(Wspolne.CzyRozliczenieZbiorcze(zrodlo));
                    Assert.Empty(okna.Pokazane);
                }
                finally
                {
                    Jupiter.UsunRozliczenie(zbiorcze);
                    Jupiter.UsunRozliczenie(zrodlo);
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DBAccess;
using Microsoft.Win32;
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
        const string Klucz = "SOFTWARE\\Elfin\\JupiterPro";

        public WspolneDbTests()
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(Klucz);
            if (rk.GetValue("dbname") == null) rk.SetValue("dbname", "127.0.0.1,1433");
            rk.Close();
            Wspolne.SetParams(Klucz);
        }

        [Fact]
        public void Start_as_in_Main_accepts_the_seeded_database_version_3_2()
        {
            using (Okna okna = new Okna(null))
            {
                Assert.True(Wspolne.StartServer());
                Wspolne.EnterOwnPassword();
                Assert.True(Wspolne.UpgradeBazy("JupiterPro", "."));
                Assert.Equal("3.2", Wspolne.CheckVersion());
                Assert.Empty(okna.Pokazane);
            }
        }

        [Fact]
        public void Wrong_own_password_is_refused_and_the_login_dialog_lets_the_user_in()
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(Klucz);
            rk.SetValue("haslo", "zle-haslo");
            try
            {
                Wspolne.CloseConnection();
                Wspolne.EnterOwnPassword();
                using (Okna okna = new Okna(""))
                {
                    Assert.NotNull(Wspolne.GetConnection());
                    Assert.Equal(2, okna.Pokazane.Count);
                    Assert.Contains("SqlException", okna.Pokazane[0]);
                    Assert.Equal("Logowanie", okna.Pokazane[1]);
                }
            }
            finally
            {
                rk.DeleteValue("haslo");
                rk.Close();
                Wspolne.EnterOwnPassword();
            }
        }

        [Fact]
        public void GetWersja_picks_the_version_valid_on_the_date()
        {
            using (Okna okna = new Okna(null))
            {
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
            using (Okna okna = new Okna(null))
            {
                int[] pesel = Procedura("spKlient", "@idkout", "@idaout", "@id", DBNull.Value,
                    "@simie", "Jan", "@snazwisko", "Próbny", "@cidentyfikatorpodatkowy", "p");
                int[] brak = Procedura("spKlient", "@idkout", "@idaout", "@id", DBNull.Value,
                    "@simie", "Anna", "@snazwisko", "Próbna");
                try
                {
                    Assert.Equal('p', Wspolne.GetIdentyfikatorPodatkowy(pesel[0]));
                    Assert.Equal(' ', Wspolne.GetIdentyfikatorPodatkowy(brak[0]));
                    Assert.Empty(okna.Pokazane);
                }
                finally
                {
                    Wykonaj("delete from tKlient where id in (@a,@b); delete from tadres where id in (@c,@d)",
                        "@a", pesel[0], "@b", brak[0], "@c", pesel[1], "@d", brak[1]);
                }
            }
        }

        [Fact]
        public void CzyRozliczenieZbiorcze_is_true_only_for_the_combined_return()
        {
            using (Okna okna = new Okna(null))
            {
                int zrodlo = Rozliczenie("PIT-11 Próbny Jan");
                int zbiorcze = Rozliczenie("PIT-11 rozliczenie zbiorcze");
                try
                {
                    // as cmpListaRozliczen links a combined PIT-11 to its sources
                    Wykonaj("INSERT INTO tPOWIAZANIA_ROZLICZEN (id_rozliczenie, id_zbiorcze) VALUES (@id_rozliczenia0, @id_zbiorcze); ",
                        "@id_rozliczenia0", zrodlo.ToString(), "@id_zbiorcze", zbiorcze);
                    Assert.True(Wspolne.CzyRozliczenieZbiorcze(zbiorcze));
                    Assert.False(Wspolne.CzyRozliczenieZbiorcze(zrodlo));
                    Assert.Empty(okna.Pokazane);
                }
                finally
                {
                    foreach (int id in new int[] { zbiorcze, zrodlo })
                        Wykonaj("DELETE from tDaneRozliczenia where id_rozl=@id_rozl ;DELETE from tEDEKLARACJE where id_rozliczenia=@id_rozl ;DELETE from tPOWIAZANIA_ROZLICZEN where id_zbiorcze=@id_rozl ;DELETE from tRozliczenia where id=@id_rozl ;",
                            "@id_rozl", id.ToString());
                }
            }
        }

        static int Rozliczenie(string nazwa)
        {
            return Procedura("spRozliczenie", "@idout", null, "@id", DBNull.Value, "@idklient", -1,
                "@idfirma", -1, "@imotorv", -1, "@iskryptv", 200, "@swizzard", "", "@irok", 2013,
                "@snazwa", nazwa, "@skomentarz", "", "@c_charakter", "p", "@tdane", "<dane/>")[0];
        }

        /// <summary>Runs a stored procedure with the given name/value pairs; returns its int outputs.</summary>
        static int[] Procedura(string nazwa, string wyjscie1, string wyjscie2, params object[] parametry)
        {
            SqlCommand cmd = Polecenie(nazwa, parametry);
            cmd.CommandType = CommandType.StoredProcedure;
            List<SqlParameter> wyjscia = new List<SqlParameter>();
            foreach (string w in new string[] { wyjscie1, wyjscie2 }.Where(w => w != null))
            {
                SqlParameter p = cmd.Parameters.Add(w, SqlDbType.Int);
                p.Direction = ParameterDirection.Output;
                wyjscia.Add(p);
            }
            cmd.ExecuteNonQuery();
            return wyjscia.Select(p => Convert.ToInt32(p.Value)).ToArray();
        }

        static void Wykonaj(string sql, params object[] parametry)
        {
            Polecenie(sql, parametry).ExecuteNonQuery();
        }

        static SqlCommand Polecenie(string sql, object[] parametry)
        {
            SqlCommand cmd = new SqlCommand(sql, Wspolne.GetConnection());
            for (int i = 0; i < parametry.Length; i += 2)
                cmd.Parameters.AddWithValue((string)parametry[i], parametry[i + 1]);
            return cmd;
        }

        /// <summary>
        /// Answers the modal windows DBAccess opens on the test's thread: the login dialog as "sa"
        /// with the given password (Cancel when null), a message box with Cancel; keeps what each
        /// showed.
        /// </summary>
        sealed class Okna : IDisposable
        {
            readonly Timer timer = new Timer();
            public readonly List<string> Pokazane = new List<string>();

            public Okna(string haslo)
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    {
                        Logowanie l = f as Logowanie;
                        if (l != null)
                        {
                            Pokazane.Add("Logowanie");
                            l.textBox1.Text = "sa";
                            l.textBox2.Text = haslo;
                            l.DialogResult = haslo == null ? DialogResult.Cancel : DialogResult.OK;
                            continue;
                        }
                        FieldInfo tekst = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Pokazane.Add(tekst == null ? f.Text : (string)tekst.GetValue(f));
                        f.DialogResult = DialogResult.Cancel;
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }
    }
}

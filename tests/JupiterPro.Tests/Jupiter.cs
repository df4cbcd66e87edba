using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DBAccess;
using Microsoft.Win32;

namespace JupiterPro.Tests
{
    /// <summary>
    /// The program as Explorer.Main runs it behind the licence check, for the tests: its registry key pointing
    /// at the SQL Server stand-in on 127.0.0.1,1433, its data files beside the executable, the database opened
    /// as Main opens it, and SQL run over the program's own connection.
    /// </summary>
    static class Jupiter
    {
        public static readonly string Klucz = "SOFTWARE\\Elfin\\" + Application.ProductName;
        static bool pliki;

        /// <summary>What Main does after the licence check, up to Application.Run.</summary>
        public static void Start()
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(Klucz);
            if (rk.GetValue("dbname") == null) rk.SetValue("dbname", "127.0.0.1,1433");
            rk.Close();
            Wspolne.SetParams(Klucz);
            if (!pliki)
            {
                // The program reads its files beside its executable, which under the test host is the host's folder.
                Kopiuj(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'), Application.StartupPath);
                pliki = true;
            }
            Wspolne.StartServer();
            Wspolne.EnterOwnPassword();
            if (!Wspolne.UpgradeBazy(Application.ProductName, Application.StartupPath))
                throw new InvalidOperationException("UpgradeBazy");
        }

        /// <summary>The main window as Main opens it after the check, shown; EXPERT and DEMO as the serial would set them.</summary>
        public static Explorer Explorer(bool expert = false, bool demo = false)
        {
            Start();
            Wspolne.DEMO = demo;
            JupiterPro.Explorer.bEXPERT = expert;
            Explorer e = new Explorer();
            e.Show();
            Application.DoEvents();
            return e;
        }

        /// <summary>Sets (or, with null, removes) a value of the program's key; Mono shares one
        /// handle per key, so none is kept open across the dialogs.</summary>
        public static void Ustaw(string nazwa, object wartosc)
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(Klucz);
            if (wartosc == null) rk.DeleteValue(nazwa, false); else rk.SetValue(nazwa, wartosc);
            rk.Close();
        }

        static void Kopiuj(string z, string dokad)
        {
            if (Path.GetFullPath(z) == Path.GetFullPath(dokad)) return;
            foreach (string f in new[] { "motorx.ocx", "SQLBackupRestore.exe", "libEC2XadesDll.so", "Pomoc.chm", "PomocExpert.chm", "opinia_o_programie.html" })
                if (File.Exists(Path.Combine(z, f))) File.Copy(Path.Combine(z, f), Path.Combine(dokad, f), true);
            foreach (string d in new[] { "skrypty", "xsl", "external_pages" })
            {
                if (!Directory.Exists(Path.Combine(z, d))) continue;
                foreach (string f in Directory.GetFiles(Path.Combine(z, d), "*", SearchOption.AllDirectories))
                {
                    string cel = Path.Combine(dokad, f.Substring(z.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(cel));
                    File.Copy(f, cel, true);
                }
            }
        }

        public static SqlCommand Polecenie(string sql, params object[] p)
        {
            SqlCommand cmd = new SqlCommand(sql, Wspolne.GetConnection());
            for (int i = 0; i < p.Length; i += 2) cmd.Parameters.AddWithValue((string)p[i], p[i + 1] ?? DBNull.Value);
            return cmd;
        }

        public static object Skalar(string sql, params object[] p)
        {
            return Polecenie(sql, p).ExecuteScalar();
        }

        public static void Wykonaj(string sql, params object[] p)
        {
            Polecenie(sql, p).ExecuteNonQuery();
        }

        /// <summary>A stored procedure as the program calls it; the values of the named OUTPUT parameters (int).</summary>
        public static int[] Procedura(string nazwa, string[] wyjscia, params object[] p)
        {
            SqlCommand cmd = Polecenie(nazwa, p);
            cmd.CommandType = CommandType.StoredProcedure;
            foreach (string w in wyjscia) cmd.Parameters.Add(w, SqlDbType.Int).Direction = ParameterDirection.Output;
            cmd.ExecuteNonQuery();
            return wyjscia.Select(w => Convert.ToInt32(cmd.Parameters[w].Value)).ToArray();
        }

        /// <summary>A return of 2013 saved through spRozliczenie as the program saves one, with no person or company; its id.</summary>
        public static int Rozliczenie(int wersja, string nazwa, string dane)
        {
            return Procedura("spRozliczenie", new[] { "@idout" }, "@id", null, "@idklient", -1, "@idfirma", -1, "@imotorv", -1, "@iskryptv", wersja,
                "@swizzard", "", "@irok", 2013, "@snazwa", nazwa, "@skomentarz", "", "@c_charakter", "p", "@tdane", dane)[0];
        }

        /// <summary>Removes a return as cmpListaRozliczen does, with its data, e-declarations and the links of a combined one.</summary>
        public static void UsunRozliczenie(int id)
        {
            Wykonaj("DELETE from tDaneRozliczenia where id_rozl=@id_rozl ;DELETE from tEDEKLARACJE where id_rozliczenia=@id_rozl ;DELETE from tPOWIAZANIA_ROZLICZEN where id_zbiorcze=@id_rozl ;DELETE from tRozliczenia where id=@id_rozl ;",
                "@id_rozl", id.ToString());
        }

        /// <summary>Shows the window modally, runs the steps on it once it is up and closes it if they left it open.</summary>
        public static DialogResult Pokaz(Form f, Action<Form> kroki)
        {
            using (Timer t = new Timer { Interval = 100 })
            {
                t.Tick += delegate { t.Stop(); kroki(f); if (f.Visible) f.Close(); };
                t.Start();
                return f.ShowDialog();
            }
        }
    }

    /// <summary>
    /// Answers the modal windows the program opens on the test's thread while it lives: each one goes to the
    /// given answer (which fills and closes it; when it returns false, or with no answer, the window is
    /// cancelled). Keeps each window's text (a message box's message) in Pokazane.
    /// </summary>
    sealed class Okna : IDisposable
    {
        readonly Timer timer = new Timer();
        public readonly List<string> Pokazane = new List<string>();

        public Okna(Func<Form, bool> odpowiedz = null)
        {
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray())
                {
                    Pokazane.Add(Tekst(f));
                    if (odpowiedz == null || !odpowiedz(f))
                        f.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
        }

        /// <summary>A message box's message, or a window's title.</summary>
        public static string Tekst(Form f)
        {
            FieldInfo tekst = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return tekst == null ? f.Text : (string)tekst.GetValue(f);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}

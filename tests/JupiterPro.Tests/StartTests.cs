/*
 * Drives the start-up dialogs (the timed About screen, the backup Reminder with its options, the
 * password-change dialog and the CSV import) the way Explorer opens them, answering each one
 * through Jupiter.Pokaz and reading its controls and fields by name with Pole. Each test writes
 * settings or database rows first, checks what the dialog did, and clears them again in a finally
 * block so that later tests in the Jupiter2003 collection start from the seeded state. ZmienHaslo
 * and Importuj wrap one dialog round trip each, so several tests can share them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DBAccess;
using Xunit;
using static JupiterPro.Tests.ExplorerTests;

namespace JupiterPro.Tests
{
    /// <summary>
    /// About, Reminder, ZmienHasloDlg and ImportFromCsvFrm as Explorer opens them; each dialog is
    /// answered from the test on its own message loop. The database ones use the SQL Server
    /// stand-in on 127.0.0.1,1433 (seeded Jupiter2003) and remove what they add.
    /// </summary>
    [Collection("Jupiter2003")]
    public class StartTests
    {
        public StartTests()
        {
            // Each test gets a freshly constructed class, so this start-up call runs before every
            // test.
            Jupiter.Start();
        }

        [Fact]
        public void Splash_closes_itself_on_its_timer()
        {
            About about = new About("1.2.3.4");
            // 200 ms keeps the test short, and hiding both buttons means only the timer can close
            // the form.
            about.timer1.Interval = 200;
            about.button1.Visible = false;
            about.button2.Visible = false;
            about.timer1.Start();
            // ShowDialog returns only when the form closes, so reaching the assert shows the timer
            // closed it.
            about.ShowDialog();
            Assert.False(about.Visible);
        }

        [Fact]
        public void Backup_reminder_is_due_once_the_set_days_have_passed_and_options_set_the_working_mode()
        {
            try
            {
                // With 7 days set and the last reminder 7 days ago, the interval has fully passed
                // and bShow must be true.
                Jupiter.Ustaw("PrzypomnijDni", 7);
                Jupiter.Ustaw("DataPrzypomnienia", DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"));
                Reminder r = new Reminder();
                Assert.True(r.bShow);
                // shown: the next reminder counts from today
                Jupiter.Pokaz(r, f => { });
                Assert.False(new Reminder().bShow);
                // A count of 0 with a long-past date still gives no reminder, so 0 switches the
                // reminder off.
                Jupiter.Ustaw("PrzypomnijDni", 0);
                Jupiter.Ustaw("DataPrzypomnienia", "2000-01-01");
                Assert.False(new Reminder().bShow);

                // never saved: test mode, as the options show it
                Jupiter.Ustaw("TrybRoboczy", null);
                Wspolne.EnterOwnPassword();
                Assert.Equal("nie", Wspolne.sTrybRoboczy);
                Reminder opcje = new Reminder();
                opcje.bExpert = true;
                opcje.SetDemo(true);
                Assert.False(Pole<CheckBox>(opcje, "chkTrybRoboczy").Checked);
                // Picking rbPro, ticking the mode and pressing button1 must close with OK, turn
                // bExpert off and set the mode to "tak".
                DialogResult wynik = Jupiter.Pokaz(opcje, f =>
                {
                    Pole<RadioButton>(f, "rbPro").Checked = true;
                    Pole<CheckBox>(f, "chkTrybRoboczy").Checked = true;
                    Pole<Button>(f, "button1").PerformClick();
                });
                Assert.Equal(DialogResult.OK, wynik);
                Assert.False(opcje.bExpert);
                Assert.Equal("tak", Wspolne.sTrybRoboczy);
                // Resetting the in-memory value and logging in again shows that "tak" was saved,
                // not merely kept in memory.
                Wspolne.sTrybRoboczy = "nie";
                Wspolne.EnterOwnPassword();
                Assert.Equal("tak", Wspolne.sTrybRoboczy);
            }
            finally
            {
                // Passing null clears each setting this test wrote, and the mode goes back to
                // "nie" even when an assert failed.
                foreach (string v in new[] { "PrzypomnijDni", "DataPrzypomnienia", "TrybRoboczy" }) Jupiter.Ustaw(v, null);
                Wspolne.sTrybRoboczy = "nie";
            }
        }

        /// <summary>Fills the password dialog, clicks OK; returns the result and the error shown.</summary>
        internal static Tuple<DialogResult, string> ZmienHaslo(string stare, string nowe, string powtorz)
        {
            // The error label is read after the dialog has closed, so it holds the text of the
            // last failed check.
            ZmienHasloDlg dlg = new ZmienHasloDlg();
            DialogResult wynik = Jupiter.Pokaz(dlg, f =>
            {
                Pole<TextBox>(f, "txtStare").Text = stare;
                Pole<TextBox>(f, "txtNowe").Text = nowe;
                Pole<TextBox>(f, "txtPowtorz").Text = powtorz;
                Pole<Button>(f, "button1").PerformClick();
            });
            return Tuple.Create(wynik, Pole<Label>(dlg, "lblBlad").Text);
        }

        [Fact]
        public void Password_change_refuses_a_mismatch_and_a_wrong_old_password()
        {
            // The old password here is empty, so the mismatch check must come before the old
            // password is checked.
            Assert.Equal("Nowe hasło i jego powtórzenie różnią się.", ZmienHaslo("", "abc", "abd").Item2);
            Wspolne.EnterOwnPassword();
            Tuple<DialogResult, string> zle = ZmienHaslo("nie-to-haslo", "abc", "abc");
            // A wrong old password closes with Cancel and leaves its message in lblBlad.
            Assert.Equal(DialogResult.Cancel, zle.Item1);
            Assert.Equal("Niepoprawne obecne hasło.", zle.Item2);
        }

        [Fact]
        public void Changed_password_is_kept_and_used_by_the_next_login_and_the_backup()
        {
            Wspolne.EnterOwnPassword();
            // A null password is treated as empty so that it can be typed back into the dialog.
            string stare = Wspolne.GetPassword() ?? "";
            Assert.Equal(DialogResult.OK, ZmienHaslo(stare, "Nowe-haslo1", "Nowe-haslo1").Item1);
            try
            {
                Assert.NotNull(Wspolne.GetConnection());
                // The new password must be the one GetPassword now returns, and a connection must
                // still be possible.
                Assert.Equal("Nowe-haslo1", Wspolne.GetPassword());
            }
            finally
            {
                // Changing back to the old password runs even when an assert fails, so later tests
                // log in as before.
                Assert.Equal(DialogResult.OK, ZmienHaslo("Nowe-haslo1", stare, stare).Item1);
            }
        }

        /// <summary>Opens the import as Explorer does, reads the file, optionally imports; returns the grid's rows.</summary>
        static DataTable Importuj(string rodzaj, int id_platnika, string tresc, bool importuj)
        {
            // The content goes to a temporary file, which the form reads by path and which is
            // deleted once the dialog has closed.
            string plik = Path.GetTempFileName();
            File.WriteAllText(plik, tresc);
            ImportFromCsvFrm frm = new ImportFromCsvFrm { rodzaj = rodzaj, id_rodzaju_rozliczenia = 16, id_platnika = id_platnika };
            Jupiter.Pokaz(frm, f =>
            {
                // the grid gives the focus away before and after a read, good or not
                Action klik = () => { Pole<DataGrid>(f, "dgDane").Focus(); Pole<TextBox>(f, "txtPlik").Focus(); };
                klik();
                Pole<TextBox>(f, "txtPlik").Text = plik;
                Pole<Button>(f, "btnWczytaj").PerformClick();
                klik();
                if (importuj) Pole<Button>(f, "btnImportuj").PerformClick();
            });
            File.Delete(plik);
            // The form's dt field is returned; the tests expect null when the form refused the
            // whole file.
            return Pole<DataTable>(frm, "dt");
        }

        [Fact]
        public void Csv_rows_are_split_on_the_delimiter_with_quotes_and_bad_rows_are_marked()
        {
            // One good row and three bad ones, all kept in the grid with the reason for each in
            // Uwagi.
            DataTable dt = Importuj("osobowe", -1,
                "Nazwisko;Imię;Komentarz\n" +
                "Kowalski;Jan;\"a;b \"\"c\"\"\"\n" +
                "Nowak;Anna\n" +
                "Wiśniewska;Ewa;\"otwarty\n" +
                ";Piotr;bez nazwiska\n", false);
            Assert.Equal(4, dt.Rows.Count);
            // Inside quotes the semicolon does not split, and each doubled quote becomes one
            // quote.
            Assert.Equal("a;b \"c\"", dt.Rows[0]["Komentarz"]);
            Assert.Equal("", dt.Rows[0]["Uwagi"]);
            Assert.Equal("wiersz 3: pól 2 zamiast 3", dt.Rows[1]["Uwagi"]);
            Assert.Equal("wiersz 4: niezamknięty cudzysłów", dt.Rows[2]["Uwagi"]);
            Assert.Equal("brak nazwiska", dt.Rows[3]["Uwagi"]);
            // a header without Nazwisko refuses the whole file
            Assert.Null(Importuj("osobowe", -1, "Imię\tNazwisko\nJan\tKowalski\n", false));
            Assert.Null(Importuj("osobowe", -1, "Nazwisko;nazwisko\nNowak;Nowak\n", false));
        }

        [Fact]
        public void Imported_persons_and_amounts_are_what_the_serial_returns_read()
        {
            string pesel = "44051401458";
            object firma = Jupiter.Skalar("INSERT INTO tFirma (sNazwa, sNazwa_skr, cAktywny) VALUES ('Test', 'Test', 't'); SELECT max(id) FROM tFirma");
            // Only categories missing from the seed are added, and only those are deleted at the
            // end.
            string[] nowe = new[] { "przychod", "koszty" }.Where(k => Convert.ToInt32(Jupiter.Skalar("SELECT count(*) FROM tKATEGORIE_FINANSOWE WHERE s_nazwa=@k", "@k", k)) == 0).ToArray();
            foreach (string k in nowe) Jupiter.Skalar("INSERT INTO tKATEGORIE_FINANSOWE (s_nazwa, c_typ) VALUES (@k, 'm')", "@k", k);
            try
            {
                string osoba = "Nazwisko;Imię;Pesel;Województwo\nTestowy;Jan;" + pesel + ";mazowieckie\n";
                Assert.Equal("zaimportowano", Importuj("osobowe", -1, osoba, true).Rows[0]["Uwagi"]);
                // the same PESEL again updates the person
                Importuj("osobowe", -1, osoba.Replace(";Jan;", ";Janusz;"), true);
                Assert.Equal(1, Convert.ToInt32(Jupiter.Skalar("SELECT count(*) FROM tKlient WHERE sPESEL=@p", "@p", pesel)));
                Assert.Equal("Janusz", Jupiter.Skalar("SELECT sImie FROM tKlient WHERE sPESEL=@p", "@p", pesel));

                // Both periods give przychod "1 000,50" + 2000 = 3000.50 and koszty 100 + empty =
                // 100; the dates come in both yyyy-MM-dd and dd-MM-yyyy.
                DataTable dt = Importuj("finansowe", Convert.ToInt32(firma),
                    "Pesel;OkresOd;OkresDo;przychod;koszty\n" +
                    pesel + ";2013-01-01;2013-06-30;\"1 000,50\";100\n" +
                    pesel + ";01-07-2013;31-12-2013;2000;\n" +
                    "99999999999;2013-01-01;2013-12-31;1;1\n" +
                    pesel + ";2013-01-01;2013-12-31;abc;1\n", true);
                // An unknown PESEL and a non-numeric amount are reported per row without stopping
                // the rows around them.
                Assert.Equal(new object[] { "zaimportowano", "zaimportowano", "nie znaleziono osoby", "zła kwota: przychod" },
                    dt.Rows.Cast<DataRow>().Select(r => r["Uwagi"]).ToArray());
                // The procedure returns category name and amount as strings; koszty comes first,
                // then the 3000.50 total.
                SqlCommand cmd = Jupiter.Polecenie("spGetSumKsiegowe", "@id_klient", Jupiter.Skalar("SELECT id FROM tKlient WHERE sPESEL=@p", "@p", pesel),
                    "@id_firma", firma, "@id_deklaracji", 16, "@rok", 2013);
                cmd.CommandType = CommandType.StoredProcedure;
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    Assert.True(dr.Read());
                    Assert.Equal("koszty", dr.GetString(0));
                    // Amounts are parsed with the invariant culture, so the point is the decimal
                    // separator.
                    Assert.Equal(100m, decimal.Parse(dr.GetString(1), System.Globalization.CultureInfo.InvariantCulture));
                    Assert.True(dr.Read());
                    Assert.Equal(3000.50m, decimal.Parse(dr.GetString(1), System.Globalization.CultureInfo.InvariantCulture));
                }
                // an unknown category column refuses the file
                Assert.Null(Importuj("finansowe", Convert.ToInt32(firma), "Pesel;OkresOd;OkresDo;premia\n", false));
            }
            finally
            {
                // Bookings are deleted before their firm, and idAdres is read before the client
                // row that holds it is deleted.
                Jupiter.Skalar("DELETE FROM tKSIEGOWE WHERE id_firma=@f; DELETE FROM tFirma WHERE id=@f", "@f", firma);
                object adres = Jupiter.Skalar("SELECT idAdres FROM tKlient WHERE sPESEL=@p", "@p", pesel);
                Jupiter.Skalar("DELETE FROM tKlient WHERE sPESEL=@p", "@p", pesel);
                if (adres != null) Jupiter.Skalar("DELETE FROM tadres WHERE id=@a", "@a", adres);
                foreach (string k in nowe) Jupiter.Skalar("DELETE FROM tKATEGORIE_FINANSOWE WHERE s_nazwa=@k", "@k", k);
            }
        }
    }
}

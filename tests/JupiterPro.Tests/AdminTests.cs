/*
 * Drives Explorer's backup, restore, options, reminder and exit menu handlers directly and checks
 * their effects on the window, the settings and the database. The backup and restore tool runs as
 * a separate process, so Komunikat finds it under /proc by a marker in its command line and kills
 * it once it has opened the display. Czekaj polls for that while keeping the window's messages
 * running. Each test puts back what it changes (the password, the settings and the rows) in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static JupiterPro.Tests.ExplorerTests;

namespace JupiterPro.Tests
{
    /// <summary>Explorer's database and options jobs (J52, J53, J55-J57) through its menu handlers.</summary>
    [Collection("Jupiter2003")]
    public class AdminTests
    {
        /// <summary>Waits (with the window's messages running) until the condition holds; false after 60 s.</summary>
        static bool Czekaj(Func<bool> warunek)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < 60)
            {
                // A condition that throws counts as not yet true, so a process that ends between
                // the checks in Komunikat, or a statement that fails, is simply retried on the
                // next round, about 300 rounds in 60 s.
                try { if (warunek()) return true; } catch (Exception) { }
                Application.DoEvents();
                Thread.Sleep(200);
            }
            return false;
        }

        /// <summary>The command line of the last SQLBackupRestore.exe Komunikat found.</summary>
        static string wywolanie;

        /// <summary>Whether SQLBackupRestore.exe on this test's file shows its outcome (it has opened the display); the message box is then closed.</summary>
        static bool Komunikat()
        {
            string d = Directory.GetDirectories("/proc").FirstOrDefault(p => File.Exists(p + "/cmdline") && File.ReadAllText(p + "/cmdline").Contains("kopia#z#menu.bac"));
            // A process that has not yet mapped libX11 has not shown anything, so it is not
            // counted yet and the caller keeps waiting.
            if (d == null || !File.ReadAllText(d + "/maps").Contains("libX11")) return false;
            wywolanie = File.ReadAllText(d + "/cmdline");
            // The directory name under /proc is the process id, and killing the process closes the
            // message box it shows.
            Process.GetProcessById(int.Parse(Path.GetFileName(d))).Kill();
            return true;
        }

        internal static IEnumerable<Control> Wszystkie(Control c)
        {
            // Depth first, each control before its own children, so nested controls such as the
            // file dialog's combo box are found at any depth.
            return c.Controls.Cast<Control>().SelectMany(d => new[] { d }.Concat(Wszystkie(d)));
        }

        [Fact]
        public void Backup_from_the_menu_is_restored_from_the_menu_and_the_window_closes()
        {
            string plik = Path.Combine(Path.GetTempPath(), "kopia z menu.bac");
            File.Delete(plik);
            // a password of the program's own, which the tool gets on its input and not on its command line
            Jupiter.Start();
            // A null password is taken as empty, so the finally block can set the same old value
            // back.
            string stare = DBAccess.Wspolne.GetPassword() ?? "";
            Assert.Equal(DialogResult.OK, StartTests.ZmienHaslo(stare, "Haslo-kopii1", "Haslo-kopii1").Item1);
            Explorer e = Jupiter.Explorer();
            // the file dialog answered as the user does: the file's name typed in, the dialog's button clicked
            Func<Form, bool> dialog = f =>
            {
                Wszystkie(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = plik;
                ((Button)f.AcceptButton).PerformClick();
                return true;
            };
            try
            {
                using (new Okna(dialog)) Klik(e, "menuPlik_archiwum_zapisz_Click", null);
                Assert.True(Czekaj(() => Komunikat()));
                Assert.DoesNotContain("Haslo-kopii1", wywolanie);
                Assert.True(File.Exists(plik));
                Jupiter.Wykonaj("insert into tKlient (sImie, sNazwisko) values ('Po', 'Archiwizacji')");
                using (new Okna(dialog)) Klik(e, "menuPlik_archiwum_odtworz_Click", null);
                Assert.True(e.IsDisposed);
                Assert.True(Czekaj(() => Komunikat()));
                Assert.DoesNotContain("Haslo-kopii1", wywolanie);
                // The row inserted after the backup is gone, so the restore brought the database
                // back to its state at the backup.
                Assert.Equal(0, (int)Jupiter.Skalar("select count(*) from tKlient where sNazwisko = 'Archiwizacji'"));
            }
            finally
            {
                e.Dispose();
                Assert.Equal(DialogResult.OK, StartTests.ZmienHaslo("Haslo-kopii1", stare, stare).Item1);
                // Repeated until the delete runs without throwing, for at most 60 s.
                Czekaj(() => { Jupiter.Wykonaj("delete from tKlient where sNazwisko = 'Archiwizacji'"); return true; });
                File.Delete(plik);
            }
        }

        [Fact]
        public void Options_switch_expert_to_pro_with_the_title_and_the_expert_menus_following()
        {
            // Explorer(true) opens the window in expert mode, as the title checked next shows.
            Explorer e = Jupiter.Explorer(true);
            try
            {
                Assert.Equal("Jupiter EXPERT", e.Text);
                Assert.True(Pole<MenuItem>(e, "menuNarzedzia_seryjne").Enabled);
                using (new Okna(f =>
                {
                    Pole<RadioButton>(f, "rbPro").Checked = true;
                    Pole<Button>(f, "button1").PerformClick();
                    return true;
                }))
                    Klik(e, "menuNarzedzia_opcje_Click", null);
                // Switching to PRO clears the static Explorer.bEXPERT as well as changing the
                // title, the information menu's text and the expert menus.
                Assert.False(Explorer.bEXPERT);
                Assert.Equal("Jupiter PRO", e.Text);
                Assert.Equal("Jupiter PRO - informacje", Pole<MenuItem>(e, "menuPomoc_informacje").Text);
                Assert.False(Pole<MenuItem>(e, "menuNarzedzia_seryjne").Enabled);
                Assert.False(Pole<MenuItem>(e, "menuNarzedzia_importuj").Enabled);
            }
            finally
            {
                e.Close();
                // Setting these back to null puts back the settings the options form may have
                // written.
                Jupiter.Ustaw("PrzypomnijDni", null);
                Jupiter.Ustaw("DataPrzypomnienia", null);
                Jupiter.Ustaw("TrybRoboczy", null);
            }
        }

        [Fact]
        public void Backup_reminder_shows_when_the_window_shows_and_is_due()
        {
            Jupiter.Ustaw("PrzypomnijDni", 7);
            // A last reminder 8 days ago with a 7-day interval makes the reminder one day overdue,
            // so it is due when the window shows.
            Jupiter.Ustaw("DataPrzypomnienia", DateTime.Today.AddDays(-8).ToString("yyyy-MM-dd"));
            Explorer e = null;
            try
            {
                using (Okna okna = new Okna())
                {
                    e = Jupiter.Explorer();
                    // The form may show during Explorer() or only after later messages run, so the
                    // count is checked once and then polled.
                    Assert.True(okna.Pokazane.Count > 0 || Czekaj(() => okna.Pokazane.Count > 0));
                    Assert.Equal("Opcje", okna.Pokazane[0]);
                }
            }
            finally
            {
                if (e != null) e.Close();
                Jupiter.Ustaw("PrzypomnijDni", null);
                Jupiter.Ustaw("DataPrzypomnienia", null);
            }
        }

        [Fact]
        public void Exit_closes_the_main_window()
        {
            Explorer e = Jupiter.Explorer();
            Klik(e, "menuPlik_zakoncz_Click", null);
            // The handler closes the window, and Windows Forms disposes a closed form that was
            // shown modelessly.
            Assert.True(e.IsDisposed);
        }
    }
}

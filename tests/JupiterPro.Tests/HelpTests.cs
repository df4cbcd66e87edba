/*
 * Calls the Explorer's Help and Tools menu handlers by name and checks what each one opens: the
 * help file handed to an external viewer, the opinion and partner pages in PomocFrm, the version
 * labels in About, and the address handed to the browser for the update check. The external
 * programs are pointed at programs that write their arguments to a temp log; Log clears that log
 * first and Czytaj waits for it. The tests change process-wide environment variables and open
 * forms, and the shared Jupiter2003 collection keeps xUnit from running them in parallel with the
 * other tests in it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static JupiterPro.Tests.ExplorerTests;

namespace JupiterPro.Tests
{
    /// <summary>Explorer's help menu (J58-J61): the help viewer and IExplore it starts, recorded by stand-ins; the pages and About.</summary>
    [Collection("Jupiter2003")]
    public class HelpTests
    {
        static string Log(string nazwa)
        {
            // Deleting any old log first makes Czytaj wait for output from this run, not from an
            // earlier one.
            string log = Path.Combine(Path.GetTempPath(), nazwa);
            File.Delete(log);
            return log;
        }

        static string Czytaj(string log)
        {
            // Polls every 100 ms for up to 20 s; if the file never appears, ReadAllText throws
            // FileNotFoundException and the test fails there.
            Stopwatch sw = Stopwatch.StartNew();
            while (!File.Exists(log) && sw.Elapsed.TotalSeconds < 20) Thread.Sleep(100);
            // The extra 200 ms lets the writer finish after the file first appears; Trim drops
            // echo's trailing newline.
            Thread.Sleep(200);
            return File.ReadAllText(log).Trim();
        }

        [Fact]
        public void Help_topics_open_the_help_file_of_the_mode()
        {
            string log = Log("pomoc.log"), viewer = Path.Combine(Path.GetTempPath(), "przegladarka-pomocy.sh");
            // The script appends all its arguments, as one line, to the log.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" >> " + log + "\n");
            // Without the execute bit the script could not be started directly.
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            // MONO_HELP_VIEWER names the program to run for the help file, here the script above.
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            foreach (bool expert in new[] { false, true })
            {
                Explorer e = Jupiter.Explorer(expert);
                try
                {
                    Klik(e, "menuPomoc_tematy_Click", null);
                    string plik = Path.Combine(Application.StartupPath, expert ? "PomocExpert.chm" : "Pomoc.chm");
                    Assert.Equal(plik, Czytaj(log));
                    Assert.True(File.Exists(plik));
                    // The script appends, so the log is removed between modes; otherwise the
                    // second read would hold both lines.
                    File.Delete(log);
                }
                finally
                {
                    e.Close();
                }
            }
        }

        [Fact]
        public void Opinion_item_stays_hidden_and_its_page_and_the_partner_pages_are_shown()
        {
            Explorer e = Jupiter.Explorer();
            try
            {
                // The item is hidden, yet its handler still opens the page when called directly.
                Assert.False(Pole<MenuItem>(e, "menuPomoc_opinia").Visible);
                string strona = null;
                using (new Okna(f => { strona = Pole<Control>(f, "axWebBrowser1").Text; return false; }))
                    Klik(e, "menuPomoc_opinia_Click", null);
                Assert.Equal("Opinia o programie", strona);
                PomocFrm pomoc = new PomocFrm();
                foreach (string id in new[] { "partner2008_1", "partner2009_1", "partner2010_3", "partner2010_4", "partner2011_1" })
                {
                    pomoc.ShowHtmlPage(id);
                    // a page found gives its text, a missing one a blank window
                    Assert.NotEqual("", Pole<Control>(pomoc, "axWebBrowser1").Text);
                }
                pomoc.Dispose();
            }
            finally
            {
                e.Close();
            }
        }

        [Fact]
        public void About_shows_the_program_and_engine_versions()
        {
            Explorer e = Jupiter.Explorer();
            try
            {
                string wersja = null, motor = null;
                using (new Okna(f => { wersja = Pole<Label>(f, "lblWersja").Text; motor = Pole<Label>(f, "lblMotor").Text; return false; }))
                    Klik(e, "menuPomoc_informacje_Click", null);
                Assert.Equal("Wersja programu: " + Application.ProductVersion, wersja);
                // what Application.ProductVersion reads when JupiterPro.exe runs: the plain version
                Assert.Equal(typeof(Explorer).Assembly.GetName().Version.ToString(), typeof(Explorer).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
                Assert.Equal("Wersja silnika formularzy: " + FileVersionInfo.GetVersionInfo(Path.Combine(Application.StartupPath, "motorx.ocx")).FileVersion, motor);
                // The engine version is the last space-separated word of the label and must be
                // four dot-separated numbers.
                Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", motor.Substring(motor.LastIndexOf(' ') + 1));
            }
            finally
            {
                e.Close();
            }
        }

        [Fact]
        public void Update_check_opens_the_version_check_address_in_IExplore()
        {
            string log = Log("iexplore.log");
            // Goes four directories up from the test output directory to stubs/IExplore, then puts
            // it first on PATH (':'-separated, as on Unix) so it is found before any other
            // IExplore.
            string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "IExplore"));
            Environment.SetEnvironmentVariable("PATH", stub + ":" + Environment.GetEnvironmentVariable("PATH"));
            // IEXPLORE_LOG tells the program found there where to write its arguments, which
            // Czytaj then reads.
            Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);
            Explorer e = Jupiter.Explorer();
            try
            {
                Klik(e, "menuNarzedzia_sprawdz_Click", null);
                // The expected address ends with the running ProductVersion, so the test follows
                // the version without being edited.
                Assert.Equal("https://www.vendor.example/?id=vendor/ver_check//sprawdz_wersje/ver.php&app=J25PRO&ver_klient=" + Application.ProductVersion,
                    Czytaj(log));
            }
            finally
            {
                e.Close();
            }
        }
    }
}

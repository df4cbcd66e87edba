using System;
using System.Diagnostics;
using System.IO;
using DBAccess;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// SQLBackupRestore.exe started as Explorer (Plik > Archiwum) and Wspolne.UpgradeBazy start it, against
    /// the SQL Server stand-in; its outcome read from its output line, then its message box closed. The restore brings back the backup the test made at
    /// its start, so the database stays as the other tests left it.
    /// </summary>
    [Collection("Jupiter2003")]
    public class BackupTests
    {
        const string Nazwisko = "Sprzed-Kopii";

        public BackupTests()
        {
            // a login dialog or message box (the stand-in down) is cancelled, not waited on
            using (new Okna())
                Jupiter.Start();
        }

        [Fact]
        public void Backup_then_restore_brings_the_database_back_without_the_person_added_since()
        {
            string plik = Path.Combine(Path.GetTempPath(), "kopia bazy.bac");
            Assert.Contains("nie powiodło się", Narzedzie(Wspolne.GetServerName(), Wspolne.dataBaseName, Path.Combine(Path.GetTempPath(), "brak", "kopia.bac"), "sa", "backup"));
            Assert.Contains("zapisana", Narzedzie(Wspolne.GetServerName(), Wspolne.dataBaseName, plik.Replace(" ", "#"), "sa", "backup"));
            try
            {
                Jupiter.Wykonaj("insert into tKlient (sImie, sNazwisko) values ('Jan', @nazwisko)", "@nazwisko", Nazwisko);
                Assert.Equal(1, (int)Jupiter.Skalar("select count(*) from tKlient where sNazwisko = @nazwisko", "@nazwisko", Nazwisko));

                Assert.Contains("odtworzona", Narzedzie(Wspolne.GetServerName(), Wspolne.dataBaseName, plik.Replace(" ", "#"), "sa", "restore"));
                Assert.Equal(0, (int)Jupiter.Skalar("select count(*) from tKlient where sNazwisko = @nazwisko", "@nazwisko", Nazwisko));
            }
            finally
            {
                Jupiter.Wykonaj("delete from tKlient where sNazwisko = @nazwisko", "@nazwisko", Nazwisko);
                File.Delete(plik);
            }
        }

        [Fact]
        public void Upgrade_says_there_is_nothing_to_upgrade_from_and_leaves_the_database()
        {
            Assert.Contains("nie została zmieniona", Narzedzie(Wspolne.GetServerName(), Wspolne.dataBaseName, "1", "sa", "upgrade"));
            Assert.Equal("3.2", (string)Jupiter.Skalar("select sVer from tDBVer"));
        }

        /// <summary>Starts the tool beside the program with the arguments and the password on its input as its callers give them; its outcome line, its message box then closed.</summary>
        static string Narzedzie(params string[] argumenty)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "\\SQLBackupRestore.exe";
            info.Arguments = string.Join(" ", argumenty);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            using (Process p = Process.Start(info))
            {
                p.StandardInput.WriteLine(Wspolne.GetPassword());
                p.StandardInput.Close();
                string wynik = p.StandardOutput.ReadLine();
                p.Kill();
                return wynik;
            }
        }
    }
}

using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace SQLBackupRestore
{
    /// <summary>
    /// Archiwizacja bazy danych, uruchamiana przez JupiterPro (Plik > Archiwum) i Wspolne.UpgradeBazy:
    /// SQLBackupRestore serwer baza plik login backup|restore [hasło] ('#' w pliku zamiast spacji; bez
    /// hasła w argumentach czyta je z pierwszego wiersza wejścia),
    /// SQLBackupRestore serwer baza wersja login upgrade.
    /// Wynik: wiersz na konsoli, komunikat dla użytkownika i kod wyjścia (0 - powodzenie).
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string tryb = args.Length < 5 ? "" : args[4].ToLower();
            if (tryb != "backup" && tryb != "restore" && tryb != "upgrade")
            {
                return Wynik("Użycie: SQLBackupRestore serwer baza plik login backup|restore [hasło]", 2);
            }
            string baza = args[1];
            if (tryb == "upgrade")
            {
                // Nie ma w programie starszych wersji bazy, z których można by ją aktualizować.
                return Wynik("Brak aktualizacji bazy " + baza + " z wersji 3." + args[2] + " - baza nie została zmieniona.", 1);
            }
            string plik = args[2].Replace("#", " ");

            // Odtwarzanie zastępuje bazę, więc łączy się z bazą master.
            SqlConnection conn = new SqlConnection("data source=" + args[0] + ";persist security info=False;initial catalog=" +
                (tryb == "restore" ? "master" : baza) + ";user id=" + args[3] + ";password=" + (args.Length > 5 ? args[5] : Console.In.ReadLine() ?? ""));
            SqlCommand cmd = new SqlCommand(tryb == "backup" ? "BACKUP DATABASE @baza TO DISK = @plik WITH INIT"
                : "RESTORE DATABASE @baza FROM DISK = @plik WITH REPLACE", conn);
            cmd.Parameters.AddWithValue("@baza", baza);
            cmd.Parameters.AddWithValue("@plik", plik);
            cmd.CommandTimeout = 0;
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException sex)
            {
                return Wynik((tryb == "backup" ? "Archiwizacja" : "Odtwarzanie") + " bazy " + baza + " nie powiodło się: " + sex.Message, 1);
            }
            finally
            {
                conn.Close();
            }
            return Wynik((tryb == "backup" ? "Baza " + baza + " zapisana do " : "Baza " + baza + " odtworzona z ") + plik, 0);
        }

        /// <summary>Tells the outcome: a line on the console, then the user's message box.</summary>
        static int Wynik(string tekst, int kod)
        {
            Console.WriteLine(tekst);
            MessageBox.Show(tekst, "SQLBackupRestore", MessageBoxButtons.OK, kod == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Error);
            return kod;
        }
    }
}

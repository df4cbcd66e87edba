/*
 * Drives the EXPERT tools of the main window against the database. Each test inserts a company
 * (and PESELs) through Dane, opens the window through Ekspert, and clicks menu items through
 * Kliknij, while Odpowiedz or Importuj fill in the dialogs those items open. It then checks rows
 * and printout files, and finally removes its data through Usun. Dialog steps run inside the
 * click, so a failure inside them is parked in the static blad and rethrown by Kliknij once the
 * click returns. Every Dane is paired with Usun in try/finally, and Ekspert runs before any
 * Narzędzia click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// The EXPERT tools (jobs J47-J51) from Explorer's Narzędzia menu, with EXPERT switched on in the
    /// options dialog, PIT-11 and a company made by the test chosen; dialogs answered from the test.
    /// Everything a test adds is removed afterwards.
    /// </summary>
    [Collection("Jupiter2003")]
    public class ExpertTests
    {
        /// <summary>
        /// One shared generator for the random PESEL digits and the printout folder suffix.
        /// </summary>
        static readonly Random los = new Random();

        /// <summary>
        /// xUnit builds a new instance for every test, so Jupiter.Start runs before each one.
        /// </summary>
        public ExpertTests()
        {
            Jupiter.Start();
        }

        /// <summary>
        /// Reads a field of any visibility by name through reflection, so the tests can reach
        /// designer-generated controls; a misspelt name makes GetField return null and the call
        /// ends in NullReferenceException.
        /// </summary>
        static T Pole<T>(object o, string nazwa)
        {
            return (T)o.GetType().GetField(nazwa, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Holds the exception from the last dialog step: the Odpowiedz handler returns false
        /// instead of throwing, and the exception waits here until Kliknij reads it after the
        /// click.
        /// </summary>
        static Exception blad;

        /// <summary>Answers each window of type T once with the given steps (a failing step cancels it and is thrown by Kliknij); other windows are cancelled.</summary>
        static Func<Form, bool> Odpowiedz<T>(Action<T> kroki) where T : Form
        {
            // Each returned handler keeps its own set, so one Odpowiedz value answers every
            // distinct window of T once.
            HashSet<Form> odpowiedziane = new HashSet<Form>();
            return f =>
            {
                if (!(f is T)) return false;
                // A window already answered is reported as handled again without rerunning the
                // steps.
                if (!odpowiedziane.Add(f)) return true;
                try { kroki((T)f); }
                catch (Exception ex) { blad = ex; return false; }
                return true;
            };
        }

        /// <summary>Clicks an item of Explorer's menu while the given answers handle the windows it opens.</summary>
        static Okna Kliknij(Explorer e, string menu, Func<Form, bool> odpowiedz)
        {
            // Okna gets the handler before the click, so windows the menu item opens are answered
            // while PerformClick is still running.
            Okna okna = new Okna(odpowiedz);
            // Cleared first, so an exception from an earlier click is not reported for this one.
            blad = null;
            using (okna) Pole<MenuItem>(e, menu).PerformClick();
            // The menu field name becomes the message and the dialog's exception the inner one,
            // e.g. an assertion failing in the RozliczenieSeryjne steps surfaces as
            // Exception("menuNarzedzia_seryjne_generuj").
            if (blad != null) throw new Exception(menu, blad);
            // Returned so callers can inspect Pokazane, the texts shown while the click ran.
            return okna;
        }

        /// <summary>Explorer with EXPERT switched on through Narzędzia > Opcje; PIT-11 and the company chosen in its lists.</summary>
        static Explorer Ekspert(int firma)
        {
            Explorer e;
            using (new Okna()) e = Jupiter.Explorer(); // a backup reminder that falls due is put off
            // The options dialog is a Reminder form; checking rbExpert and pressing button1 sets
            // the static Explorer.bEXPERT, which Usun clears again.
            Kliknij(e, "menuNarzedzia_opcje", Odpowiedz<Reminder>(r =>
            {
                Pole<RadioButton>(r, "rbExpert").Checked = true;
                Pole<Button>(r, "button1").PerformClick();
            }));
            Assert.True(Explorer.bEXPERT);
            // The serial menu must now be enabled; a fresh window shows it disabled.
            Assert.True(Pole<MenuItem>(e, "menuNarzedzia_seryjne").Enabled);
            // Picks the module radio button whose name, from the seventeenth character on and
            // trimmed, reads 1; Substring throws for a name shorter than 16 characters.
            Pole<System.Collections.IList>(e, "listaModulow").Cast<RadioButton>().First(rb => rb.Name.Substring(16).Trim() == "1").Checked = true;
            // Selects the kind whose third column reads 17, the id later queried as id_deklaracji;
            // items with fewer than three columns are skipped, so the index cannot fail.
            Pole<ListView>(e, "lvRodzajlRozliczen").Items.Cast<ListViewItem>().First(i => i.SubItems.Count > 2 && i.SubItems[2].Text == "17").Selected = true;
            // DoEvents lets the selection handlers fill the company list before it is searched.
            Application.DoEvents();
            // Company rows carry the tFirma id in Tag, so the company inserted by Dane is found by
            // its id.
            Pole<cmpListaFirm>(e, "cmpListaFirm").lvFirmy.Items.Cast<ListViewItem>().First(i => (int)i.Tag == firma).Selected = true;
            Application.DoEvents();
            return e;
        }

        /// <summary>A company, and persons with the given surnames and random PESELs; returns the company id and the PESELs.</summary>
        static Tuple<int, string[]> Dane(params string[] nazwiska)
        {
            // One batch both inserts and returns max(id), taken as the new company's id; this NIP
            // is what the serial test expects as exPlatnik_NIP.
            int firma = Convert.ToInt32(Jupiter.Skalar("INSERT INTO tFirma (sNazwa, sNazwa_skr, sNIP, sImieReprezentant, sNazwiskoReprezentant, cAktywny) " +
                "VALUES ('Ekspert Sp. z o.o.', 'Ekspert', '5260001246', 'Jan', 'Prezes', 't'); SELECT max(id) FROM tFirma"));
            // Only a PESEL per surname is made here; the persons themselves come from
            // ImportujPracownikow. Each PESEL is 9, nine random digits and 1, e.g. 9 + 123456789 +
            // 1 = 91234567891, eleven characters.
            return Tuple.Create(firma, nazwiska.Select(n => "9" + los.Next(100000000, 999999999) + "1").ToArray());
        }

        static void Usun(int firma, string[] pesele)
        {
            // Children go first: return data and e-declarations are found through tRozliczenia
            // before those returns are deleted, then the company's accounting rows.
            Jupiter.Wykonaj("DELETE FROM tDaneRozliczenia WHERE id_rozl IN (SELECT id FROM tRozliczenia WHERE idFirma=@f); " +
                "DELETE FROM tEDEKLARACJE WHERE id_rozliczenia IN (SELECT id FROM tRozliczenia WHERE idFirma=@f); " +
                "DELETE FROM tRozliczenia WHERE idFirma=@f; DELETE FROM tKSIEGOWE WHERE id_firma=@f", "@f", firma);
            foreach (string p in pesele)
            {
                // The address id is read before the person row that holds it is removed.
                object adres = Jupiter.Skalar("SELECT idAdres FROM tKlient WHERE sPESEL=@p", "@p", p);
                Jupiter.Wykonaj("DELETE FROM tKlient WHERE sPESEL=@p", "@p", p);
                // A person without an address yields null or DBNull, and then no address is
                // deleted.
                if (adres != null && adres != DBNull.Value) Jupiter.Wykonaj("DELETE FROM tadres WHERE id=@a", "@a", adres);
            }
            // The company goes last, after every row found through its id.
            Jupiter.Wykonaj("DELETE FROM tFirma WHERE id=@f", "@f", firma);
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(Jupiter.Klucz);
            // Removes the values the options dialog and the reminder may have written; false makes
            // a missing value no error.
            foreach (string v in new[] { "PrzypomnijDni", "DataPrzypomnienia", "TrybRoboczy" }) rk.DeleteValue(v, false);
            rk.Close();
            // Resets the static flag so the next test starts without EXPERT.
            Explorer.bEXPERT = false;
        }

        /// <summary>Reads the file through the import dialog the menu item opens and imports it.</summary>
        static Func<Form, bool> Importuj(string tresc)
        {
            // The file is written when the handler is built, before the click, and deleted by the
            // steps once imported.
            string plik = Path.GetTempFileName();
            File.WriteAllText(plik, tresc);
            return Odpowiedz<ImportFromCsvFrm>(f =>
            {
                Pole<TextBox>(f, "txtPlik").Text = plik;
                // Loads the file, then imports it, in the order a user would press the two
                // buttons.
                Pole<Button>(f, "btnWczytaj").PerformClick();
                Pole<Button>(f, "btnImportuj").PerformClick();
                File.Delete(plik);
            });
        }

        static void ImportujPracownikow(Explorer e, string[] nazwiska, string[] pesele, int rok)
        {
            // The first file names the persons; the second gives each PESEL two periods of
            // amounts.
            string osoby = "Nazwisko;Imię;Pesel;Województwo\n", kwoty = "Pesel;OkresOd;OkresDo;przychod;koszty;zaliczka\n";
            for (int i = 0; i < pesele.Length; i++)
            {
                osoby += nazwiska[i] + ";Jan;" + pesele[i] + ";mazowieckie\n";
                // First half: ISO dates and revenue "1 000,50", quoted for its space and comma,
                // with costs 100 and advance 90. Second half: day-first dates, revenue (i+1)*1000,
                // and empty costs and advance. For i = 1 revenue sums to 1000.50 + 2000 = 3000.50,
                // and for i = 0 to 2000.50.
                kwoty += pesele[i] + ";" + rok + "-01-01;" + rok + "-06-30;\"1 000,50\";100;90\n" + pesele[i] + ";01-07-" + rok + ";31-12-" + rok + ";" + (i + 1) * 1000 + ";;\n";
            }
            // Persons are imported before amounts, because the amount rows refer to them only by
            // PESEL.
            Kliknij(e, "menuNarzedzia_importuj_identyfikacyjne", Importuj(osoby));
            Kliknij(e, "menuNarzedzia_importuj_finansowe", Importuj(kwoty));
        }

        [Fact]
        public void Persons_and_amounts_imported_from_csv_are_listed_for_the_company()
        {
            // Two surnames give two PESELs; Item1 is the company id.
            Tuple<int, string[]> d = Dane("Ekspertowy", "Ekspertowa");
            try
            {
                Explorer e = Ekspert(d.Item1);
                try
                {
                    ImportujPracownikow(e, new[] { "Ekspertowy", "Ekspertowa" }, d.Item2, 2013);
                }
                finally { e.Close(); }
                // The first name comes from the Imię column, Jan for every person.
                Assert.Equal("Jan Ekspertowa", Jupiter.Skalar("SELECT sImie + ' ' + sNazwisko FROM tKlient WHERE sPESEL=@p", "@p", d.Item2[1]));
                // Both persons have accounting rows under id 17 for the company.
                Assert.Equal(2, Convert.ToInt32(Jupiter.Skalar("SELECT count(DISTINCT id_klient) FROM vKSIEGOWE WHERE id_firma=@f AND id_deklaracji=17", "@f", d.Item1)));
                // Sums both periods of the second person: 1000.50 + 2000 = 3000.50.
                Assert.Equal(3000.50m, Convert.ToDecimal(Jupiter.Skalar("SELECT sum(m_kwota) FROM vKSIEGOWE WHERE id_firma=@f AND s_kod='przychod' AND sNazwisko='Ekspertowa'", "@f", d.Item1)));
            }
            finally { Usun(d.Item1, d.Item2); }
        }

        [Fact]
        public void Serial_pit11_returns_are_generated_for_the_employees_left_and_printed()
        {
            // Pominięty, the third person, is later removed from the serial list.
            string[] nazwiska = { "Seryjny", "Seryjna", "Pominięty" };
            Tuple<int, string[]> d = Dane(nazwiska);
            // A random suffix keeps printout folders apart; the folder is deleted in finally.
            string wydruki = Path.Combine(Path.GetTempPath(), "seryjne" + los.Next());
            // Sets the print directory in the environment, the folder whose files are read after
            // the printing click.
            Environment.SetEnvironmentVariable("MOTORX_PRINT_DIR", wydruki);
            try
            {
                Explorer e = Ekspert(d.Item1);
                string wynik = null;
                try
                {
                    // Amounts are for the year before the window's date e.dt.
                    ImportujPracownikow(e, nazwiska, d.Item2, e.dt.Year - 1);
                    // one person's data ends on the period's last day only
                    Jupiter.Wykonaj("DELETE FROM tKSIEGOWE WHERE id_klient=(SELECT id FROM tKlient WHERE sPESEL=@p) AND dtOkresOd=@od", "@p", d.Item2[2], "@od", new DateTime(e.dt.Year - 1, 1, 1));
                    // one person is identified by a NIP kept as the person form keeps it, without dashes
                    Jupiter.Wykonaj("UPDATE tKlient SET sNIP='1234563218', cIdentyfikatorPodatkowy='n' WHERE sPESEL=@p", "@p", d.Item2[0]);
                    // Kliknij returns Okna, whose Pokazane is checked below for the unsaved-return
                    // message.
                    Okna okna = Kliknij(e, "menuNarzedzia_seryjne_generuj", Odpowiedz<RozliczenieSeryjne>(f =>
                    {
                        ListView lista = Pole<ListView>(f, "lstOsoby");
                        // All three imported persons are listed before one is removed.
                        Assert.Equal(3, lista.Items.Count);
                        lista.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == "Pominięty").Selected = true;
                        // Calls the list's key handler directly with Delete, as pressing the key
                        // would, removing the selected Pominięty.
                        f.GetType().GetMethod("lstOsoby_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { lista, new KeyEventArgs(Keys.Delete) });
                        // The preparer's surname, later expected in the printout.
                        Pole<TextBox>(f, "txtNazwisko").Text = "Kadrowa";
                        Pole<Button>(f, "btnGenerujDrukuj").PerformClick();
                        // The label is read inside the handler, while the form is still open.
                        wynik = Pole<Label>(f, "label2").Text;
                    }));
                    // Three persons less the removed one give two returns.
                    Assert.Equal("wygenerowano: 2 rozliczeń", wynik);
                    Assert.DoesNotContain("Rozliczenie nie zostało zapisane.", okna.Pokazane);
                    // one return a person, filled by the engine with the person's and the company's data and the amounts
                    DataTable dt = new DataTable();
                    // Selects four values per return, ordered by return name and value name, so
                    // Seryjna precedes Seryjny and, within each, exPlatnik_NIP, exPodatnik_PESEL,
                    // exPrzychod, exZaliczka.
                    new System.Data.SqlClient.SqlDataAdapter(Jupiter.Polecenie("SELECT r.sNazwa, r.sWizzard, x.s_nazwa, x.s_wartosc, x.m_wartosc FROM tRozliczenia r " +
                        "JOIN tDaneRozliczenia x ON x.id_rozl = r.id WHERE r.idFirma=@f AND x.s_nazwa IN ('exPodatnik_PESEL', 'exPlatnik_NIP', 'exPrzychod', 'exZaliczka') ORDER BY r.sNazwa, x.s_nazwa", "@f", d.Item1)).Fill(dt);
                    // Each row becomes name|value name|text|amount, with amounts in invariant
                    // two-decimal form; revenue matches the import sums, and the advance is only
                    // the first period's 90.
                    Assert.Equal(new[] {
                        "PIT-11 Seryjna Jan|exPlatnik_NIP|5260001246|", "PIT-11 Seryjna Jan|exPodatnik_PESEL|" + d.Item2[1] + "|", "PIT-11 Seryjna Jan|exPrzychod||3000.50", "PIT-11 Seryjna Jan|exZaliczka||90.00",
                        "PIT-11 Seryjny Jan|exPlatnik_NIP|5260001246|", "PIT-11 Seryjny Jan|exPodatnik_PESEL|" + d.Item2[0] + "|", "PIT-11 Seryjny Jan|exPrzychod||2000.50", "PIT-11 Seryjny Jan|exZaliczka||90.00" },
                        dt.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[2] + "|" + r[3] + "|" + (r[4] == DBNull.Value ? "" : ((decimal)r[4]).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))));
                    // sWizzard of the first row, Seryjna's return, names the serial script.
                    Assert.Equal("PIT-11_seria", dt.Rows[0][1]);
                    // The NIP set above is stored as given, without dashes.
                    Assert.Equal("1234563218", Jupiter.Skalar("SELECT x.s_wartosc FROM tRozliczenia r JOIN tDaneRozliczenia x ON x.id_rozl = r.id " +
                        "WHERE r.idFirma=@f AND r.sNazwa='PIT-11 Seryjny Jan' AND x.s_nazwa='exPodatnik_NIP'", "@f", d.Item1));

                    // Only Seryjna's return gets a filed e-declaration with a UPO, so her printout
                    // can carry its reference number.
                    Jupiter.Wykonaj("INSERT INTO tEDEKLARACJE (id_rozliczenia, sId_edekl, sStatusElfina, sNazwa, cTrybRoboczy, tTrescUPO) SELECT id, 'PIT11', 'złożona', 'PIT-11', 't', " +
                        "'<Potwierdzenie><NumerReferencyjny>0a1b2c3d</NumerReferencyjny></Potwierdzenie>' FROM tRozliczenia WHERE idFirma=@f AND sNazwa='PIT-11 Seryjna Jan'", "@f", d.Item1);
                    // printing: the latest return of each employee, one printout each, with the signer and the stored UPO
                    Kliknij(e, "menuNarzedzia_seryjne_drukuj", Odpowiedz<RozliczenieSeryjne>(f =>
                    {
                        // Only the two generated persons are listed for printing.
                        Assert.Equal(2, Pole<ListView>(f, "lstOsoby").Items.Count);
                        Pole<Button>(f, "btnGenerujDrukuj").PerformClick();
                    }));
                }
                finally { e.Close(); }
                // Sorted by content, so indices do not depend on file names; the asserts below
                // expect Seryjna's text first.
                string[] teksty = Directory.GetFiles(wydruki).Select(File.ReadAllText).OrderBy(t => t).ToArray();
                Assert.Equal(2, teksty.Length);
                Assert.Contains("Nazwisko: Seryjna", teksty[0]);
                // The trailing newline shows the short name ends its line.
                Assert.Contains("Płatnik - nazwa skrócona: Ekspert\n", teksty[0]);
                Assert.Contains("Przychód: 3000.50", teksty[0]);
                Assert.Contains("Sporządzający - nazwisko: Kadrowa", teksty[0]);
                Assert.Contains("UPO - numer referencyjny: 0a1b2c3d", teksty[0]);
                Assert.Contains("Nazwisko: Seryjny", teksty[1]);
            }
            finally
            {
                // Clears the variable set for this test.
                Environment.SetEnvironmentVariable("MOTORX_PRINT_DIR", null);
                if (Directory.Exists(wydruki)) Directory.Delete(wydruki, true);
                Usun(d.Item1, d.Item2);
            }
        }

        /// <summary>J33: the selected PIT-11 returns have no e-declaration yet, so making the combined one is confirmed first; "Nie" leaves them.</summary>
        [Fact]
        public void Combined_PIT_11_of_returns_without_e_declaration_is_confirmed_first()
        {
            // No surnames, so only the company is made, and the empty PESEL array leaves Usun's
            // person loop idle.
            Tuple<int, string[]> d = Dane();
            try
            {
                // Two PIT-11 returns of the company, made straight through the stored procedure,
                // with no e-declaration.
                foreach (string nazwa in new[] { "PIT-11 A", "PIT-11 B" })
                    Jupiter.Procedura("spRozliczenie", new[] { "@idout" }, "@idklient", -1, "@idfirma", d.Item1, "@iskryptv", 202, "@irok", 2013,
                        "@snazwa", nazwa, "@c_charakter", "p", "@tdane", "<rozl/>");
                Explorer e = Ekspert(d.Item1);
                try
                {
                    ListView lista = Pole<cmpListaRozliczen>(e, "cmpListaRozliczen").lvRozlicz;
                    Assert.Equal(2, lista.Items.Count);
                    foreach (ListViewItem i in lista.Items) i.Selected = true;
                    // Every window is answered No, declining the confirmation.
                    Okna okna = Kliknij(e, "menuNarzedzia_seryjne_UBD", f => { f.DialogResult = DialogResult.No; return true; });
                    Assert.Contains(okna.Pokazane, t => t.StartsWith("Utworzenie e-deklaracji"));
                }
                finally { e.Close(); }
                // After No, the company has no combined return.
                Assert.Equal(0, Convert.ToInt32(Jupiter.Skalar("SELECT count(*) FROM tRozliczenia WHERE idFirma=@f AND sNazwa='PIT-11 rozliczenie zbiorcze'", "@f", d.Item1)));
            }
            finally { Usun(d.Item1, d.Item2); }
        }

        [Fact]
        public void Persons_are_exported_to_csv_as_the_import_reads_them()
        {
            Tuple<int, string[]> d = Dane("Eksportowy");
            // GetTempFileName creates an empty file, which the export overwrites.
            string plik = Path.GetTempFileName();
            try
            {
                Explorer e = Ekspert(d.Item1);
                try
                {
                    // Komentarz holds a quoted value with a semicolon and doubled quotes, which
                    // the import reads as a;b "c".
                    Kliknij(e, "menuNarzedzia_importuj_identyfikacyjne", Importuj("Nazwisko;Imię;Pesel;Komentarz\nEksportowy;Jan;" + d.Item2[0] + ";\"a;b \"\"c\"\"\"\n"));
                    Kliknij(e, "menuNarzedzia_eksportuj", Odpowiedz<ExportToCsvFrm>(f =>
                    {
                        Pole<TextBox>(f, "txtNazwa1").Text = "Eksportowy";
                        Pole<Button>(f, "btnFiltruj").PerformClick();
                        // With tab as the delimiter, the quotes inside the value still make the
                        // export quote the field and double them.
                        Pole<RadioButton>(f, "rdbTab").Checked = true;
                        // what Eksportuj does once the file is chosen in the save dialog
                        f.CreateCSVFile(Pole<DataSet>(f, "ds").Tables[0], plik);
                        f.Close();
                    }));
                }
                finally { e.Close(); }
                // One header line and one row; columns are found by header name, so their order
                // does not matter.
                string[] linie = File.ReadAllLines(plik);
                Assert.Equal(2, linie.Length);
                string[] naglowek = linie[0].Split('\t'), wiersz = linie[1].Split('\t');
                Assert.Equal(naglowek.Length, wiersz.Length);
                Assert.Equal("Eksportowy", wiersz[Array.IndexOf(naglowek, "Nazwisko")]);
                Assert.Equal(d.Item2[0], wiersz[Array.IndexOf(naglowek, "Pesel")]);
                // The value comes back quoted with doubled quotes, the same form the import read.
                Assert.Equal("\"a;b \"\"c\"\"\"", wiersz[Array.IndexOf(naglowek, "Komentarz")]);
            }
            finally
            {
                File.Delete(plik);
                Usun(d.Item1, d.Item2);
            }
        }

        [Fact]
        public void Csv_export_quotes_a_value_holding_the_delimiter_or_a_quote()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Nazwisko");
            dt.Columns.Add("Komentarz");
            // Expected output: surrounding spaces trimmed, a value holding the delimiter quoted, a
            // quote doubled inside a quoted field, and DBNull written as an empty field.
            dt.Rows.Add(" Nowak ", "a;b");
            dt.Rows.Add("O\"Brien", DBNull.Value);
            string plik = Path.GetTempFileName();
            try
            {
                // The expected header shows the semicolon as the default delimiter.
                new ExportToCsvFrm().CreateCSVFile(dt, plik);
                Assert.Equal(new[] { "Nazwisko;Komentarz", "Nowak;\"a;b\"", "\"O\"\"Brien\";" }, File.ReadAllLines(plik));
            }
            finally { File.Delete(plik); }

            // opened while the connection is closed, the form has no list to export: a file chosen gets nothing
            File.Delete(plik);
            ExportToCsvFrm frm = new ExportToCsvFrm();
            // Closes the shared connection before Show, so the form loads without one.
            DBAccess.Wspolne.CloseConnection();
            frm.Show();
            using (new Okna(f =>
            {
                // Answers the save dialog by typing the path into its editable combo box and
                // pressing its accept button.
                AdminTests.Wszystkie(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = plik;
                ((Button)f.AcceptButton).PerformClick();
                return true;
            }))
                ExplorerTests.Klik(frm, "btnZapisz_Click", null);
            frm.Close();
            // The path was deleted beforehand, so any file here could only have come from this
            // export.
            Assert.False(File.Exists(plik));
        }
    }
}

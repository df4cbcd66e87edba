/*
 * Takes test returns through the e-declaration wizard's states (created, signed or authorized,
 * sent, and filed with its UPO) and checks the status, the stored documents and the messages shown
 * after each step. Each step is one click on the wizard's action button, run from inside its
 * ShowDialog by Kreator. Kreator opens the wizard with the values cmpListaRozliczen would pass for
 * the return's row and records every other window that shows. The static constructor makes the
 * signing key and certificate once, and the returns each test adds are kept in rozliczenia and
 * removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DBAccess;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// E-declarations (J29-J32) through EDeklaracjaWizz as cmpListaRozliczen opens it for a row of
    /// vRozliczenia, against the SQL Server stand-in (127.0.0.1,1433), the gateway stand-in
    /// (App.config url_testowy, 127.0.0.1:8092) and the signer stand-in libEC2XadesDll.so with a
    /// certificate made here by openssl. Returns the tests add are removed.
    /// </summary>
    [Collection("Jupiter2003")]
    public class EDeklaracjeTests : IDisposable
    {
        const string Pit11 = "PIT11(20).xsl";
        readonly List<int> rozliczenia = new List<int>();

        static EDeklaracjeTests()
        {
            // The process id in the folder name keeps separate test runs from sharing a key.
            string katalog = Path.Combine(Path.GetTempPath(), "edekl-cert-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(katalog);
            Process p = Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=Podpis_testowy"
                + " -keyout klucz.pem -out cert.pem") { WorkingDirectory = katalog, UseShellExecute = false, RedirectStandardError = true });
            // Standard error is read to its end before waiting, so openssl cannot block on a full
            // pipe while the test waits for it to exit.
            p.StandardError.ReadToEnd();
            p.WaitForExit();
            Environment.SetEnvironmentVariable("EC2XADES_KLUCZ", Path.Combine(katalog, "klucz.pem"));
            Environment.SetEnvironmentVariable("EC2XADES_CERTYFIKAT", Path.Combine(katalog, "cert.pem"));
            // the signer beside the program, also where the runner shadow-copies it
            string program = Path.GetDirectoryName(new Uri(typeof(EDeklaracjaWizz).Assembly.CodeBase).LocalPath);
            string kopia = Path.GetDirectoryName(typeof(EDeklaracjaWizz).Assembly.Location);
            // When the runner shadow-copies the assembly, CodeBase and Location name different
            // folders, so the native library is copied beside the copy that was loaded.
            if (program != kopia)
                File.Copy(Path.Combine(program, "libEC2XadesDll.so"), Path.Combine(kopia, "libEC2XadesDll.so"), true);
        }

        public EDeklaracjeTests()
        {
            Jupiter.Start();
        }

        public void Dispose()
        {
            // Every return a test saved through Zapisz is removed, whether or not the test passed.
            rozliczenia.ForEach(Jupiter.UsunRozliczenie);
        }

        [Fact]
        public void Create_makes_the_declaration_through_the_kinds_XSL_and_stores_it_utworzona()
        {
            int id = Rozliczenie(202, "PIT-11", "PIT11(20)");
            EDeklaracjaWizz wiz = null;
            // The row has no XSL yet, so Pit11 is given, and one click on a new return creates the
            // declaration with no window shown.
            Assert.Empty(Kreator(id, Pit11, w => { wiz = w; Klik(w, "btnAkcja_Click"); }));
            Assert.Equal("utworzona", Pole(id, "sStatusElfina"));
            Assert.Equal("utworzona", ExplorerTests.Pole<Label>(wiz, "lblStatus").Text);
            string xml = Pole(id, "tDeklaracjaUtworzona");
            Assert.Contains("<KodFormularza kodSystemowy=\"PIT-11 (20)\"", xml);
            Assert.Contains("<etd:PESEL>80010112345</etd:PESEL>", xml);
        }

        [Fact]
        public void Sign_puts_an_xml_signature_with_the_certificate_and_stores_it_podpisana()
        {
            int id = Podpisana();
            string podpisany = Encoding.UTF8.GetString(Convert.FromBase64String(Pole(id, "tDeklaracjaWysylka")));
            Assert.Contains("<etd:PESEL>80010112345</etd:PESEL>", podpisany);
            // The key is RSA 2048, so a signature is 256 bytes, or 344 characters in Base64, which
            // meets the pattern's minimum of 300.
            Assert.Matches("<ds:SignatureValue>[A-Za-z0-9+/=\\s]{300,}</ds:SignatureValue>", podpisany);
            Assert.Contains("<ds:X509Certificate>", podpisany);
        }

        [Fact]
        public void Authorize_adds_the_authorizing_data_and_a_wrong_amount_is_refused()
        {
            int id = Rozliczenie(201, "rozliczenie roczne", "PIT37(19)");
            List<string> pokazane = Kreator(id, null, w => Klik(w, "btnAkcja_Click"));
            // With no XSL, the first click shows a single window whose text names PIT37.
            Assert.Contains("PIT37", Assert.Single(pokazane));

            // The amount is typed with the culture's decimal separator, and one with three
            // decimals, 12.345, is refused.
            pokazane = Kreator(id, null, w => Autoryzuj(w, "12" + EDeklaracjaWizz.DecimalSeparator() + "345"));
            Assert.StartsWith("Błędna kwota.", Assert.Single(pokazane));
            // A refused amount leaves the status as the create step left it.
            Assert.Equal("utworzona", Pole(id, "sStatusElfina"));

            Assert.Empty(Kreator(id, null, w => Autoryzuj(w, "1234" + EDeklaracjaWizz.DecimalSeparator() + "56")));
            Assert.Equal("autoryzowana", Pole(id, "sStatusElfina"));
            string wysylka = Encoding.UTF8.GetString(Convert.FromBase64String(Pole(id, "tDeklaracjaWysylka")));
            Assert.Contains("<podp:PESEL>80010112345</podp:PESEL><podp:ImiePierwsze>Jan</podp:ImiePierwsze>", wysylka);
            // The stored amount uses a point whatever separator was typed.
            Assert.Contains("<podp:Kwota>1234.56</podp:Kwota>", wysylka);
        }

        [Fact]
        public void Send_gets_a_reference_number_and_the_declaration_is_przetwarzana()
        {
            int id = Podpisana();
            // On a signed return, the action sends it to the gateway.
            Assert.Empty(Kreator(id, Pit11, w => Klik(w, "btnAkcja_Click")));
            Assert.Equal("przetwarzana", Pole(id, "sStatusElfina"));
            // The gateway's reference number is 32 lowercase hex characters, and status 100 goes
            // with przetwarzana.
            Assert.Matches("^[0-9a-f]{32}$", Pole(id, "sNumerReferencyjny"));
            Assert.Equal("100", Pole(id, "iStatusNumer"));
        }

        [Fact]
        public void A_send_the_gateway_refuses_leaves_the_declaration_podpisana()
        {
            int id = Podpisana();
            // Changing a name inside the signed document means the signature no longer matches it,
            // so the gateway refuses the send.
            string zmieniony = Encoding.UTF8.GetString(Convert.FromBase64String(Pole(id, "tDeklaracjaWysylka"))).Replace("Próbny", "Inny");
            Jupiter.Wykonaj("UPDATE tEDEKLARACJE SET tDeklaracjaWysylka=@t WHERE id_rozliczenia=@id", "@t", Convert.ToBase64String(Encoding.UTF8.GetBytes(zmieniony)), "@id", id);
            EDeklaracjaWizz wiz = null;
            List<string> pokazane = Kreator(id, Pit11, w => { wiz = w; Klik(w, "btnAkcja_Click"); });
            Assert.Contains("Dokument z niepoprawnym podpisem", Assert.Single(pokazane));
            Assert.Contains("Błąd wysyłki podpisanego pliku", ExplorerTests.Pole<Label>(wiz, "lblInfo").Text);
            Assert.Equal("podpisana", Pole(id, "sStatusElfina"));
        }

        [Fact]
        public void Fetching_the_UPO_files_the_declaration_and_the_UPO_is_read_back()
        {
            int id = Podpisana();
            // The first click sends the declaration, and the second fetches the UPO and files it.
            Kreator(id, Pit11, w => Klik(w, "btnAkcja_Click"));
            Assert.Empty(Kreator(id, Pit11, w => Klik(w, "btnAkcja_Click")));
            Assert.Equal("złożona", Pole(id, "sStatusElfina"));
            Assert.Equal("200", Pole(id, "iStatusNumer"));
            string numer = Pole(id, "sNumerReferencyjny");
            Paka.Rozliczenie rozl = new Paka.Rozliczenie(id.ToString(), Wspolne.GetConnection());
            Assert.Equal(numer, rozl.GetUpoVal(null, "NumerReferencyjny"));
            Assert.Equal("PIT-11", rozl.GetUpoVal(null, "KodFormularza"));
            List<string> pokazane = Kreator(id, Pit11, w => Klik(w, "btnPokazXML_Click"));
            // Showing the XML opens an XMLOutput window whose text holds the UPO with the same
            // reference number.
            Assert.Contains("<NumerReferencyjny>" + numer + "</NumerReferencyjny>", Assert.Single(pokazane));
        }

        [Fact]
        public void The_combined_PIT_11_made_from_the_selected_returns_is_created_through_the_wizard()
        {
            Paka.RCollection rl = new Paka.RCollection(Paka.RCollection.CollectionType.bulk);
            // Two PIT-11 returns, each with przychod 50000.00, go into one bulk collection.
            for (int i = 0; i < 2; i++)
                rl.Add(new Paka.Rozliczenie(Rozliczenie(202, "PIT-11", "PIT11(20)").ToString(), Wspolne.GetConnection()));
            // stored as cmpListaRozliczen.ZapiszRozliczenieZbiorcze stores it, at the kind's version
            int id = Zapisz(Wspolne.GetWersja(16, new DateTime(2013, 12, 31)), "PIT-11 rozliczenie zbiorcze", rl.GetBulkMotorData("PIT_11Z(21)"));
            Assert.Empty(Kreator(id, Pit11, w => Klik(w, "btnAkcja_Click")));
            Assert.Equal("utworzona", Pole(id, "sStatusElfina"));
            // P_1 sums the two returns: 2 × 50000.00 = 100000.00.
            Assert.Contains("<P_1>100000.00</P_1>", Pole(id, "tDeklaracjaUtworzona"));
        }

        int Podpisana()
        {
            int id = Rozliczenie(202, "PIT-11", "PIT11(20)");
            // The first click creates the declaration, and any message it shows is not checked;
            // the second click signs it.
            Kreator(id, Pit11, w => Klik(w, "btnAkcja_Click"));
            Assert.Empty(Kreator(id, Pit11, w => Klik(w, "btnAkcja_Click")));
            Assert.Equal("podpisana", Pole(id, "sStatusElfina"));
            return id;
        }

        static void Autoryzuj(EDeklaracjaWizz w, string kwota)
        {
            // The btnBezPodpisu_Click handler runs first, then the amount is typed and the action
            // run, so the action proceeds with that amount.
            Klik(w, "btnBezPodpisu_Click");
            ExplorerTests.Pole<TextBox>(w, "txtKwota").Text = kwota;
            Klik(w, "btnAkcja_Click");
        }

        /// <summary>A finished return of that script version (its user data with the End page), saved through spRozliczenie as the program does.</summary>
        int Rozliczenie(int wersja, string nazwa, string arkusz)
        {
            // The page queue ends with the End page, and the decldata carries the variables the
            // declaration is made from, such as pesel 80010112345, which the tests find in the
            // created XML.
            string dane = "<rozl name=\"" + nazwa + "\"><wizpgqueue><pgref name=\"Dane\"/><pgref name=\"End\"/></wizpgqueue><rozldecldata><decldata name=\"" + arkusz + "\">"
                + "<var name=\"arkusz_xsl\" type=\"text\">" + arkusz + "</var><var name=\"fCel_zlozenia\" type=\"int\">1</var><var name=\"rok\" type=\"int\">2013</var>"
                + "<var name=\"p_nip\" type=\"text\">5260250274</var><var name=\"p_nazwa\" type=\"text\">Firma Próbna</var><var name=\"imie\" type=\"text\">Jan</var>"
                + "<var name=\"nazwisko\" type=\"text\">Próbny</var><var name=\"pesel\" type=\"text\">80010112345</var><var name=\"data_ur\" type=\"text\">1980-01-01</var>"
                + "<var name=\"us_kod\" type=\"text\">1471</var><var name=\"przychod\" type=\"money\">50000.00</var></decldata></rozldecldata></rozl>";
            // The return's name is the kind name followed by the person's surname and first name.
            return Zapisz(wersja, nazwa + " Próbny Jan", dane);
        }

        int Zapisz(int wersja, string nazwa, string dane)
        {
            // The id is recorded so that Dispose removes the return.
            rozliczenia.Add(Jupiter.Rozliczenie(wersja, nazwa, dane));
            return rozliczenia.Last();
        }

        /// <summary>
        /// Opens the wizard as cmpListaRozliczen does for the return's row of vRozliczenia (the row's
        /// XSL given when the row has none), runs the action from inside ShowDialog and closes it;
        /// returns the texts of the dialogs and message boxes it showed, each answered with OK.
        /// </summary>
        static List<string> Kreator(int id, string xslt, Action<EDeklaracjaWizz> akcja)
        {
            // The seven values follow the select's column order: w[0] nazwa_skryptu, w[1] okres,
            // w[2] sStatusElfina, w[3] c_podpis_cyfrowy, w[4] t_xslt, w[5] cTrybRoboczy, w[6]
            // id_edeklaracji.
            object[] w = new object[7];
            using (SqlDataReader dr = Jupiter.Polecenie("select nazwa_skryptu, okres, sStatusElfina, c_podpis_cyfrowy, t_xslt, cTrybRoboczy, id_edeklaracji from vRozliczenia where id=@id", "@id", id).ExecuteReader())
            {
                dr.Read();
                dr.GetValues(w);
            }
            // A return with no e-declaration yet has a null status and is passed as nowa.
            string status = w[2] is DBNull ? "nowa" : (string)w[2];
            List<string> pokazane = new List<string>();
            using (EDeklaracjaWizz wiz = new EDeklaracjaWizz())
            using (new Okna(f =>
            {
                // The wizard itself is allowed to show without being recorded or closed.
                if (f == wiz) return true;
                pokazane.Add(f is XMLOutput ? ((XMLOutput)f).test_output.Text : Okna.Tekst(f));
                f.DialogResult = DialogResult.OK;
                return true;
            }))
            {
                // A missing e-declaration id is passed as -1, the date passed is fixed, and
                // cTrybRoboczy gives tak for any non-null value and nie for null.
                wiz.PrepareWizzard(id.ToString(), w[6] is DBNull ? "-1" : w[6].ToString(), w[4] is DBNull ? xslt : (string)w[4], (string)w[0], w[1].ToString(),
                    status, w[3] is DBNull ? "" : (string)w[3], new DateTime(2014, 1, 1), w[5] is DBNull ? "nie" : "tak");
                // The action runs once the dialog is showing, and setting DialogResult then closes
                // it, so each call to Kreator is one step.
                Jupiter.Pokaz(wiz, f => { akcja(wiz); wiz.DialogResult = DialogResult.OK; });
            }
            return pokazane;
        }

        static void Klik(EDeklaracjaWizz w, string obsluga)
        {
            ExplorerTests.Klik(w, obsluga, null);
        }

        static string Pole(int id, string kolumna)
        {
            // The column name is put into the SQL text, and a null or DBNull value comes back as
            // an empty string.
            return Convert.ToString(Jupiter.Skalar("select " + kolumna + " from tEDEKLARACJE where id_rozliczenia=@id", "@id", id));
        }
    }
}

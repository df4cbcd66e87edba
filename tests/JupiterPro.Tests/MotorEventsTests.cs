/*
 * Opens the engine window (OknoMotoru) for new returns of several script versions against a test
 * database, then checks the values the engine receives by reading them back as XML through
 * MotorGetUserData. The constructor seeds a person, a company that person owns and a second
 * company with no owner; Dispose removes these and every return, detail and e-filing row made for
 * them. Each test builds a window with Okno, presses engine buttons with Akcja, and answers the
 * dialogs that follow in an Okna callback, which finds controls with Znajdz and picks list rows
 * with Wybierz. The tests share the database and the static Explorer.OknoMotoru, so they run in
 * the Jupiter2003 collection and never in parallel with its other members.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;
using static JupiterPro.Tests.Jupiter;

namespace JupiterPro.Tests
{
    /// <summary>
    /// The engine window opened as cmpListaRozliczen opens it for a new return, with the shipped scripts:
    /// the engine asks MotorEvents for data through its fields and action buttons (jobs.md J34-J46).
    /// A seeded person (owner of a seeded company) and a second company.
    /// </summary>
    [Collection("Jupiter2003")]
    public class MotorEventsTests : IDisposable
    {
        /// <summary>
        /// Each holds Procedura's two output values: [0] the person's or company's id and [1] its
        /// address id, as Dispose uses them.
        /// </summary>
        readonly int[] k, f, f2;

        public MotorEventsTests()
        {
            Start();
            // The person's identifier type starts as 'p'; J38 checks that it becomes 'n' once a
            // NIP is entered.
            k = Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Jan", "@snazwisko", "Silnikowy",
                "@spesel", "80010112340", "@snip", "1234563218", "@cidentyfikatorpodatkowy", "p", "@cplec", "m",
                "@skodus", "1471", "@smiejscowosc", "Kraków", "@sulica", "Długa", "@sdom", "5", "@skodpocztowy", "30-001",
                "@spoczta", "Kraków", "@sgmina", "Kraków", "@spowiat", "Kraków", "@idwojew", 6, "@skraj", "POLSKA", "@skodkraju", "PL");
            f = Procedura("spFirma", new[] { "@idfout", "@idaout" }, "@snazwa", "Silnikowa Spółka z o.o.", "@snazwaskr", "Silnikowa",
                "@snip", "5261040828", "@sregon", "123456785", "@cformaprawna", "op", "@skodus", "1207",
                "@simiereprezentant", "Anna", "@snazwiskoreprezentant", "Sporządzająca");
            f2 = Procedura("spFirma", new[] { "@idfout", "@idaout" }, "@snazwa", "Druga Silnikowa S.A.", "@snazwaskr", "Druga",
                "@snip", "7740001454", "@cformaprawna", "op", "@skodus", "3064", "@simiereprezentant", "Piotr", "@snazwiskoreprezentant", "Drugi");
            // This link makes the person the first company's owner; f2 gets none, so its owner
            // fields stay empty.
            Wykonaj("INSERT INTO tFirmaKlient (id_klient, id_firma, sPowiazanie) VALUES (@k, @f, 'właściciel')", "@k", k[0], "@f", f[0]);
        }

        public void Dispose()
        {
            // Explorer.OknoMotoru keeps only the last window, so tests dispose the earlier ones
            // themselves.
            if (Explorer.OknoMotoru != null) Explorer.OknoMotoru.Dispose();
            // ToArray copies the list first, because disposing a form removes it from OpenForms
            // during the loop.
            foreach (Form p in Application.OpenForms.OfType<PomocFrm>().ToArray()) p.Dispose();
            // Rows that point at a return, person or company go before the rows they point at, and
            // addresses go last; returns are matched both by company and by person, so those the
            // tests create are removed too.
            Wykonaj("DELETE FROM tKSIEGOWE WHERE id_klient=@k; DELETE FROM tEDEKLARACJE WHERE id_rozliczenia IN (SELECT id FROM tRozliczenia WHERE idFirma IN (@f, @f2) OR idKlient=@k); " +
                "DELETE FROM tDaneRozliczenia WHERE id_rozl IN (SELECT id FROM tRozliczenia WHERE idFirma IN (@f, @f2) OR idKlient=@k); " +
                "DELETE FROM tRozliczenia WHERE idFirma IN (@f, @f2) OR idKlient=@k; DELETE FROM tFirmaKlient WHERE id_klient=@k; " +
                "DELETE FROM tKlient WHERE id=@k; DELETE FROM tFirma WHERE id IN (@f, @f2); DELETE FROM tadres WHERE id IN (@ka, @fa, @f2a)",
                "@k", k[0], "@f", f[0], "@f2", f2[0], "@ka", k[1], "@fa", f[1], "@f2a", f2[1]);
        }

        /// <summary>As cmpListaRozliczen.NoweRozliczenie: the window for a new return of the version, shown, engine started.</summary>
        static OknoMotoru Okno(int wersja, int rodzaj, int klient, int firma, string kod = "R", int miesiac = 1, int id = -1)
        {
            // Also stored in the static field, so Dispose and the tests can reach the current
            // window.
            OknoMotoru o = Explorer.OknoMotoru = new OknoMotoru();
            o.readOnly = 0;
            o.DataKontekstowa = new DateTime(2013, 12, 31);
            o.DataOd = new DateTime(2013, miesiac, 1);
            // A monthly period ends on the last day of its start month: month 3 starts on the 1st,
            // and DataDo is the 1st of month 4 minus one day, the 31st. Every other code ends at
            // the year's end.
            o.DataDo = kod == "M" ? o.DataOd.AddMonths(1).AddDays(-1) : new DateTime(2013, 12, 31);
            o.KodOkresu = kod;
            // The default -1 means no saved return is opened; J45 passes a saved return's id so
            // that return's confirmation data is found.
            o.IdRozliczenia = id;
            o.IdKlienta = klient;
            o.IdFirmy = firma;
            o.IdRodzaju = rodzaj;
            o.IdWersji = wersja;
            o.RozliczenieNowe = "1";
            o.Show();
            o.InitMotor(null);
            return o;
        }

        static string Pole(OknoMotoru o, string nazwa)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(o.MotorGetUserData());
            // For a name the engine lacks, SelectSingleNode gives null and the test fails with
            // NullReferenceException; an empty string means the field exists but is blank.
            return doc.SelectSingleNode("//var[@name='" + nazwa + "']").InnerText;
        }

        static T Znajdz<T>(Control c, Func<T, bool> warunek) where T : Control
        {
            // Searches depth-first in Controls order: each child is tested before its own
            // children, the first match wins, and null comes back when nothing matches.
            foreach (Control d in c.Controls)
            {
                if (d is T && warunek((T)d)) return (T)d;
                T t = Znajdz(d, warunek);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>Clicks the engine's action button (or "Dalej >") with the label.</summary>
        static void Akcja(OknoMotoru o, string etykieta)
        {
            // The label must match exactly; if no such button exists, Znajdz returns null and this
            // call throws.
            Znajdz<Button>(o, b => b.Text == etykieta).PerformClick();
        }

        /// <summary>Selects the list row holding the text and clicks the dialog's button of that field name.</summary>
        static bool Wybierz(Form okno, string tekst, string przycisk, object tag = null)
        {
            // Takes the first ListView found, so each dialog is expected to have one list.
            ListView lv = Znajdz<ListView>(okno, l => true);
            // With a tag, a row matches when the text of its Tag equals tag.ToString(), so an int
            // id matches; without a tag, a row matches when any of its cells contains the text.
            ListViewItem it = lv.Items.Cast<ListViewItem>().FirstOrDefault(i => tag != null ? Convert.ToString(i.Tag) == tag.ToString()
                : i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text.Contains(tekst)));
            // With no matching row nothing is clicked, and false goes back to the Okna callback.
            if (it == null) return false;
            // Clearing first keeps the chosen row the only one selected.
            lv.SelectedItems.Clear();
            it.Selected = true;
            Klik(okno, przycisk);
            return true;
        }

        static void Klik(Form okno, string przycisk)
        {
            ((Button)okno.GetType().GetField(przycisk, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(okno)).PerformClick();
        }

        [Fact]
        public void J34_DaneOsobyFirmyISporzadzajacegoZBazy()
        {
            OknoMotoru o;
            Okna okna;
            using (okna = new Okna()) o = Okno(201, 1, k[0], -1);
            // Opening with a known person shows no dialog.
            Assert.Equal(new string[0], okna.Pokazane);
            Assert.Equal("Silnikowy", Pole(o, "nazwisko"));
            Assert.Equal("80010112340", Pole(o, "pesel"));
            Assert.Equal("1234563218", Pole(o, "nip"));
            Assert.Equal("Długa", Pole(o, "ulica"));
            Assert.Equal("1471", Pole(o, "us_kod"));
            Assert.Equal("Kraków", Pole(o, "gmina"));
            // No company was given (-1), so firma_jest is 0.
            Assert.Equal("0", Pole(o, "firma_jest"));
            Assert.Equal("1", Pole(o, "dzialalnosc"));
            o.Dispose();

            o = Okno(202, 17, k[0], f[0]);
            Assert.Equal("Silnikowa", Pole(o, "p_nazwa_skr"));
            // No PIT-11 has been saved yet for this person and company, unlike in J35.
            Assert.Equal("0", Pole(o, "pit11_zapisany"));
            o.Dispose();

            o = Okno(204, 29, -1, f[0], "M", 3);
            // Only the company is given, so wl_nip comes from its owner through the tFirmaKlient
            // link made in the constructor.
            Assert.Equal("1234563218", Pole(o, "wl_nip"));
            Assert.Equal("5261040828", Pole(o, "nip"));
            Assert.Equal("Silnikowa Spółka z o.o.", Pole(o, "nazwa"));
            Assert.Equal("123456785", Pole(o, "regon"));
            // The office name is found from the company's office code 1207, the only office data
            // stored with the company.
            Assert.Equal("Urząd Skarbowy Kraków-Podgórze", Pole(o, "us_nazwa"));
            Assert.Equal("Sporządzająca", Pole(o, "spo_nazwisko"));
        }

        [Fact]
        public void J35_WyborOsoby()
        {
            // A saved PIT-11 of this person and company for the year; it makes pit11_zapisany 1
            // once the person is chosen, and Dispose removes it by company.
            Procedura("spRozliczenie", new[] { "@idout" }, "@idklient", k[0], "@idfirma", f[0], "@iskryptv", 202, "@irok", 2013,
                "@snazwa", "PIT-11", "@c_charakter", "p", "@tdane", "<rozl/>", "@dtokresod", new DateTime(2013, 1, 1),
                "@dtokresdo", new DateTime(2013, 12, 31));
            // Opened without a person (-1), so the person's fields start empty.
            OknoMotoru o = Okno(202, 17, -1, f[0]);
            Assert.Equal("", Pole(o, "nazwisko"));
            Assert.Equal("0", Pole(o, "pit11_zapisany"));
            // the PESEL filter narrows the list as it is typed
            int[] widoczne = new int[2];
            using (Okna okna = new Okna(w =>
            {
                if (!(w is WybierzOsobe)) return false;
                TextBox pesel = (TextBox)typeof(WybierzOsobe).GetField("tPESEL", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);
                // A PESEL prefix that no person has leaves 0 rows; the full seeded PESEL leaves 1,
                // as long as no other person in the database shares it.
                pesel.Text = "99999";
                widoczne[0] = ((WybierzOsobe)w).listView1.Items.Count;
                pesel.Text = "80010112340";
                widoczne[1] = ((WybierzOsobe)w).listView1.Items.Count;
                // Picks the row by its Tag, the person's id, not by its text.
                return Wybierz(w, null, "btnWybierz", k[0]);
            }))
                Akcja(o, "Wybierz podatnika");
            Assert.Equal(new[] { 0, 1 }, widoczne);
            Assert.Equal("Jan", Pole(o, "imie"));
            Assert.Equal("1471", Pole(o, "us_kod"));
            // The choice also changes the window's person id.
            Assert.Equal(k[0], o.IdKlienta);
            // The chosen person already has this payer's PIT-11 for the year.
            Assert.Equal("1", Pole(o, "pit11_zapisany"));

            // in the annual return every field of the person comes from the one chosen
            int[] k2 = Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Ewa", "@snazwisko", "Wybrana",
                "@snazwiskorodowe", "Rodowa", "@skodus", "1207", "@sgmina", "Wieliczka", "@smiejscowosc", "Wieliczka");
            // Dispose does not know k2, so its rows are deleted in the finally below.
            o.Dispose();
            try
            {
                o = Okno(201, 1, k[0], -1);
                using (new Okna(w => w is WybierzOsobe && Wybierz(w, null, "btnWybierz", k2[0])))
                    Akcja(o, "Wybierz podatnika");
                Assert.Equal("Wybrana", Pole(o, "nazwisko"));
                Assert.Equal("Rodowa", Pole(o, "nazwisko_rodowe"));
                Assert.Equal("Wieliczka", Pole(o, "gmina"));
                // The account follows the chosen person's office code 1207, not the 1471 of the
                // person the window was opened for.
                Assert.Equal("10 1010 1270 0000 0000 0000 1207", Pole(o, "us_rachunek"));
            }
            finally
            {
                Wykonaj("DELETE FROM tKlient WHERE id=@k; DELETE FROM tadres WHERE id=@a", "@k", k2[0], "@a", k2[1]);
            }
        }

        [Fact]
        public void J36_WyborFirmy()
        {
            OknoMotoru o = Okno(202, 17, -1, f[0]);
            Okna okna;
            using (okna = new Okna(w => w is WybierzFirme && Wybierz(w, "Druga", "btnWybierz")))
                Akcja(o, "Wybierz płatnika");
            // Exactly one dialog, the company picker, was recorded.
            Assert.Single(okna.Pokazane);
            Assert.Equal("7740001454", Pole(o, "p_nip"));
            Assert.Equal("Druga Silnikowa S.A.", Pole(o, "p_nazwa"));
            // every field that reads the company follows the choice, its signer too
            Assert.Equal("Druga", Pole(o, "p_nazwa_skr"));
            Assert.Equal("Drugi", Pole(o, "sp_nazwisko"));
            o.Dispose();

            // The same choice made in a second script version, where the signer must follow as
            // well.
            o = Okno(203, 18, -1, f[0]);
            using (new Okna(w => w is WybierzFirme && Wybierz(w, "Druga", "btnWybierz")))
                Akcja(o, "Wybierz płatnika");
            Assert.Equal("Drugi", Pole(o, "sp_nazwisko"));
            o.Dispose();

            // In this version the button has a different label and the fields have no p_ prefix.
            o = Okno(204, 29, -1, f[0], "M", 3);
            using (new Okna(w => w is WybierzFirme && Wybierz(w, "Druga", "btnWybierz")))
                Akcja(o, "Wybierz firmę");
            Assert.Equal("7740001454", Pole(o, "nip"));
            Assert.Equal("Drugi", Pole(o, "spo_nazwisko"));
            // the second company has no owner
            Assert.Equal("", Pole(o, "wl_nip"));
        }

        [Fact]
        public void J37_WlascicielJakoPodatnik()
        {
            OknoMotoru o = Okno(204, 29, -1, f[0], "M", 3);
            // No dialog opens: the owner comes from the link to the first company.
            Akcja(o, "Właściciel");
            Assert.Equal("Jan", Pole(o, "wl_imie"));
            Assert.Equal("80010112340", Pole(o, "wl_pesel"));
        }

        [Fact]
        public void J38_ZmianaIdentyfikatoraPodatnika()
        {
            // With the NIP cleared, the engine reports _idnip 0 and an empty nip.
            Wykonaj("UPDATE tKlient SET sNIP='' WHERE id=@k", "@k", k[0]);
            OknoMotoru o = Okno(201, 1, k[0], -1);
            Assert.Equal("0", Pole(o, "_idnip"));
            Assert.Equal("", Pole(o, "nip"));
            int proby = 0;
            using (new Okna(w =>
            {
                if (!(w is KlientFrm)) return false;
                // Only the first KlientFrm shown is filled in; on later calls the callback just
                // returns, true until the fiftieth call.
                if (proby++ > 0) return proby < 50;
                ((KlientFrm)w).cmpDaneKlienta.rdNip.Checked = true;
                ((KlientFrm)w).cmpDaneKlienta.nipc.SetNIP("1234563218");
                // BeginInvoke queues the OK click, so it runs after this callback has returned,
                // once the form is handling messages.
                w.BeginInvoke((Action)(() => Klik(w, "btnOK")));
                return true;
            }))
                Akcja(o, "Identyfikator podatnika");
            Assert.Equal("1", Pole(o, "_idnip"));
            Assert.Equal("1234563218", Pole(o, "nip"));
            // The change also reaches the person's row: the identifier type goes from 'p' to 'n'.
            Assert.Equal("n", Skalar("SELECT cIdentyfikatorPodatkowy FROM tKlient WHERE id=@k", "@k", k[0]));
        }

        [Fact]
        public void J39_UrzadSkarbowyIRachunek()
        {
            OknoMotoru o = Okno(204, 29, -1, f[0], "M", 3);
            // Before any choice is made, the account comes from the company's own office code
            // 1207.
            Assert.Equal("10 1010 1270 0000 0000 0002 1207", Pole(o, "us_rachunek"));
            using (new Okna(w => w is Urzedy && Wybierz(w, "Poznań-Wilda", "btnOK")))
                Akcja(o, "Urząd skarbowy");
            // Choosing another office replaces its code, name and account together.
            Assert.Equal("3064", Pole(o, "us_kod"));
            Assert.Equal("Urząd Skarbowy Poznań-Wilda", Pole(o, "us_nazwa"));
            Assert.Equal("10 1010 1469 0000 0000 0002 3064", Pole(o, "us_rachunek"));
        }

        [Fact]
        public void J40_OppIDomyslnaOppWRejestrze()
        {
            OknoMotoru o = Okno(201, 1, k[0], -1);
            using (new Okna(w => w is OPP && Wybierz(w, "Caritas", "btnOK")))
                Akcja(o, "Wybierz OPP");
            Assert.Equal("0000198645", Pole(o, "opp_krs"));
            Assert.Equal("Caritas Polska", Pole(o, "opp_nazwa"));

            // The default is kept in the current user's registry, under a key named after the
            // product.
            string klucz = "SOFTWARE\\Elfin\\" + Application.ProductName + "\\opp";
            try
            {
                Akcja(o, "Zapamiętaj OPP jako domyślną");
                // The name is saved as the list shows it.
                Assert.Equal("Caritas Polska", Registry.CurrentUser.OpenSubKey(klucz).GetValue("nazwa"));
                o.Dispose();
                o = Okno(201, 1, k[0], -1);
                // A new window fills in the KRS from the saved default, with nothing chosen.
                Assert.Equal("0000198645", Pole(o, "opp_krs"));
            }
            finally
            {
                // With false, a key that was never written raises no exception, so cleanup still
                // works when an assertion above fails.
                Registry.CurrentUser.DeleteSubKeyTree(klucz, false);
            }
        }

        [Fact]
        public void J41_Kraj()
        {
            OknoMotoru o = Okno(201, 1, k[0], -1);
            using (new Okna(w => w is Kraje && Wybierz(w, "NIEMCY", "btnOK")))
                Akcja(o, "Kraj");
            // Picking the country by name fills in both its code and its name.
            Assert.Equal("DE", Pole(o, "zg_kod"));
            Assert.Equal("NIEMCY", Pole(o, "zg_kraj"));
        }

        [Fact]
        public void J42_NadwyzkaZPoprzedniegoVat7()
        {
            // A saved February VAT-7 that holds 150.5 to carry forward.
            int r = Procedura("spRozliczenie", new[] { "@idout" }, "@idklient", -1, "@idfirma", f[0], "@iskryptv", 204, "@irok", 2013,
                "@snazwa", "VAT-7", "@c_charakter", "p", "@tdane", "<rozl/>", "@dtokresod", new DateTime(2013, 2, 1),
                "@dtokresdo", new DateTime(2013, 2, 28))[0];
            Wykonaj("INSERT INTO tDaneRozliczenia (id_rozl, s_nazwa, c_typ, m_wartosc) VALUES (@r, 'exdo_przeniesienia', 'm', 150.5)", "@r", r);
            // March reads February's value with two decimals, so 150.5 becomes 150.50.
            Assert.Equal("150.50", Pole(Okno(204, 29, -1, f[0], "M", 3), "przeniesienie"));
            Explorer.OknoMotoru.Dispose();
            // February has no saved January return, so the value is 0.00.
            Assert.Equal("0.00", Pole(Okno(204, 29, -1, f[0], "M", 2), "przeniesienie"));
            Explorer.OknoMotoru.Dispose();

            // Annual returns are looked up by their period's year, not by the script's year.
            foreach (int rok in new[] { 2012, 2013 })
                Procedura("spRozliczenie", new[] { "@idout" }, "@idklient", k[0], "@idfirma", -1, "@iskryptv", 201, "@irok", 2013,
                    "@snazwa", "PIT-37 za " + rok, "@c_charakter", "p", "@tdane", "<rozl/>", "@dtokresod", new DateTime(rok, 1, 1),
                    "@dtokresdo", new DateTime(rok, 12, 31));
            // The loss goes only to the return whose period is the earlier year, picked by its
            // name.
            Wykonaj("INSERT INTO tDaneRozliczenia (id_rozl, s_nazwa, c_typ, m_wartosc) SELECT id, 'exstrata', 'm', 300 FROM tRozliczenia " +
                "WHERE idKlient=@k AND sNazwa='PIT-37 za 2012'", "@k", k[0]);
            OknoMotoru o = Okno(201, 1, k[0], -1);
            string[] lista = null;
            // The callback records every row the dialog lists before it chooses, so the test can
            // see that the other year's return was left out.
            using (new Okna(w => w is WybierzRozliczenie && (lista = Znajdz<ListView>(w, l => true).Items.Cast<ListViewItem>()
                .Select(i => i.Text).ToArray()) != null && Wybierz(w, "PIT-37 za 2012", "btnOK")))
                Akcja(o, "Rozliczenie za 2012");
            Assert.Equal(new[] { "PIT-37 za 2012" }, lista);
            // The chosen return's loss of 300 comes back as 300.00.
            Assert.Equal("300.00", Pole(o, "strata_2012"));
            // the MF file is still read after the year's archive
            ZPlikuMF(o);
            Assert.Equal("1200.00", Pole(o, "mf_przychody"));
        }

        /// <summary>The engine's "Dane z pliku MF" with an MF export file of one company chosen in the file dialog and in WybierzMF.</summary>
        static void ZPlikuMF(OknoMotoru o)
        {
            // A unique temp name keeps runs apart; the file is deleted in finally.
            string plik = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mf_" + Guid.NewGuid().ToString("N") + ".mfexp");
            // One company with a name, an activity, income 1200 and costs 200, which J42 and J43
            // read back.
            System.IO.File.WriteAllText(plik, "<eksport><firmy><firma><wielkosc nazwa=\"nazwa\">Sklep</wielkosc>" +
                "<wielkosc nazwa=\"rodzaj działalności\">handel</wielkosc><wielkosc nazwa=\"przychody\">1200</wielkosc>" +
                "<wielkosc nazwa=\"koszty\">200</wielkosc></firma></firmy></eksport>");
            try
            {
                using (new Okna(w =>
                {
                    // The company list: pick the row, then press its button1.
                    if (w is WybierzMF) return Wybierz(w, "Sklep", "button1");
                    // Any other window is treated as the file dialog if it has an editable combo
                    // box for the file name; windows without one are left alone.
                    ComboBox nazwa = Znajdz<ComboBox>(w, c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (nazwa == null) return false;
                    nazwa.Text = plik;
                    // Open is found by its text with the mnemonic & removed; BeginInvoke clicks it
                    // after the path is in place and this callback has returned.
                    w.BeginInvoke((Action)(() => Znajdz<Button>(w, b => b.Text.Replace("&", "") == "Open").PerformClick()));
                    return true;
                }))
                    Akcja(o, "Dane z pliku MF");
            }
            finally
            {
                System.IO.File.Delete(plik);
            }
        }

        [Fact]
        public void J45_DaneFinansoweIWartosciUpo()
        {
            // the amounts asked before the seria token are empty
            Assert.Equal("", new MotorEvents().Import("finansowe", "", "przychod", "", "", "", "", ""));
            // Two book entries for this person and company in the year: income 5000 and costs
            // 1335.
            Wykonaj("INSERT INTO tKSIEGOWE (id_klient, id_firma, id_deklaracji, s_kod, m_kwota, dtOkresOd, dtOkresDo) VALUES " +
                "(@k, @f, 17, 'przychod', 5000, '2013-01-01', '2013-12-31'), (@k, @f, 17, 'koszty', 1335, '2013-01-01', '2013-12-31')", "@k", k[0], "@f", f[0]);
            OknoMotoru o = Okno(202, 17, k[0], f[0]);
            Akcja(o, "Dalej >");
            Assert.Equal("5000.00", Pole(o, "przychod"));
            // Income is passed through unchanged, and income minus costs gives 5000 - 1335 =
            // 3665.00.
            Assert.Equal("3665.00", Pole(o, "dochod"));
            o.Dispose();

            int r = Procedura("spRozliczenie", new[] { "@idout" }, "@idklient", -1, "@idfirma", f[0], "@iskryptv", 204, "@irok", 2013,
                "@snazwa", "VAT-7", "@c_charakter", "p", "@tdane", "<rozl/>")[0];
            // An e-filing row whose confirmation XML holds a reference number and an arrival time,
            // which the engine reads from NumerReferencyjny and DataWplyniecia.
            Wykonaj("INSERT INTO tEDEKLARACJE (id_rozliczenia, sId_edekl, sStatusElfina, sNazwa, cTrybRoboczy, tTrescUPO) VALUES (@r, 'VAT7', 'złożona', 'VAT-7', 't', " +
                "'<Potwierdzenie><NumerReferencyjny>0a1b2c3d</NumerReferencyjny><DataWplyniecia>2013-04-30T10:00:00</DataWplyniecia></Potwierdzenie>')", "@r", r);
            // Opening the window with the saved id r is what links it to that row.
            o = Okno(204, 29, -1, f[0], "M", 3, r);
            Assert.Equal("0a1b2c3d", Pole(o, "upo_numer"));
            Assert.Equal("2013-04-30T10:00:00", Pole(o, "upo_data"));
        }

        [Fact]
        public void J43_DaneMFZPliku()
        {
            OknoMotoru o = Okno(201, 1, k[0], -1);
            // an MF value asked before any file is loaded is empty
            Assert.Equal("", o.me.GetExVar("MF_przychody"));
            ZPlikuMF(o);
            // The file's 1200 and 200 come back with two decimals.
            Assert.Equal("1200.00", Pole(o, "mf_przychody"));
            Assert.Equal("200.00", Pole(o, "mf_koszty"));
        }

        [Fact]
        public void J44_PomocKontekstowaIStronaPartnera()
        {
            OknoMotoru o = Okno(201, 1, k[0], -1);
            Akcja(o, "Pomoc");
            // Single also checks that no other help window is open.
            PomocFrm p = Application.OpenForms.OfType<PomocFrm>().Single();
            Assert.Equal("Rozliczenie roczne", p.Text);
            Assert.Contains("Wybierz podatnika", Znajdz<Control>(p, c => c.Text.Contains("Wybierz podatnika")).Text);
            Akcja(o, "Przekaż 1%");
            // Last takes the newest window, because the first help window stays open.
            p = Application.OpenForms.OfType<PomocFrm>().Last();
            Assert.Equal("Przekaż 1% podatku", p.Text);
            Assert.NotNull(Znajdz<Control>(p, c => c.Text.Contains("1%")));
        }

        [Fact]
        public void J46_OkresStanIBledySilnika()
        {
            OknoMotoru o = Okno(204, 29, -1, f[0], "M", 3);
            // Period fields are day-month-year with dashes and a two-digit month; kwartal stays
            // empty for a monthly period.
            Assert.Equal("01-03-2013", Pole(o, "okres_od"));
            Assert.Equal("31-03-2013", Pole(o, "okres_do"));
            Assert.Equal("03", Pole(o, "miesiac"));
            Assert.Equal("", Pole(o, "kwartal"));
            Assert.Equal("2013", Pole(o, "rok"));
            Okna okna;
            using (okna = new Okna())
                Assert.Equal(0, o.OpenUserData(""));
            Assert.Contains("właściwy rodzaj rozliczeń", okna.Pokazane.Single());
            o.Dispose();

            // Code K starting in month 10 gives kwartal 4 and an empty miesiac, even though Okno
            // sets DataDo to the year's end for this code.
            o = Okno(204, 30, -1, f[0], "K", 10);
            Assert.Equal("", Pole(o, "miesiac"));
            Assert.Equal("4", Pole(o, "kwartal"));
            o.Dispose();

            // the annual return: the wizard hidden and shown again; a typed amount the program has nothing for stays
            o = Okno(201, 1, k[0], -1);
            // The fill-in date is the window's DataKontekstowa.
            Assert.Equal("31-12-2013", Pole(o, "data_wypelnienia"));
            Akcja(o, "Ukryj kreator");
            // Hiding the wizard switches the view to the forms, and showing it switches back.
            Assert.True(ExplorerTests.Pole<MenuItem>(o, "menuWidokFormularze").Checked);
            Akcja(o, "Pokaż kreator");
            Assert.True(ExplorerTests.Pole<MenuItem>(o, "menuWidokRozliczenie").Checked);
            // Form text boxes carry their field name in Tag; the program has no value of its own
            // for pit11_koszty, so the typed 250 is kept as 250.00.
            Znajdz<TextBox>(o, t => (string)t.Tag == "pit11_koszty").Text = "250";
            Akcja(o, "Dalej >");
            Assert.Equal("250.00", Pole(o, "pit11_koszty"));
            // on the last page the form reads its own income back through getvalue
            Znajdz<TextBox>(o, t => (string)t.Tag == "przychod_inne").Text = "1000";
            Akcja(o, "Dalej >");
            // The 1000 typed comes back through the engine as 1000.00.
            Assert.Equal("1000.00", Pole(o, "_przychod_formularza"));
        }
    }
}

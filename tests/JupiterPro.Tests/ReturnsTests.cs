/*
 * Drives the returns list and the engine window through their private fields and handlers, reached
 * by reflection, to run jobs J15-J28 end to end against the database. The constructor seeds a
 * person and a company through stored procedures and keeps their ids. Dispose deletes every row
 * those ids own, child tables first. Each test picks a kind with Lista, creates returns with
 * Zapisany, selects them by name with Zaznacz and presses list buttons with Przycisk, while an
 * Okna scope answers the dialogs that come up. Results are checked in the window's user data, in
 * the list's rows and in counts from Ile.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// Returns (jobs J15-J28) as a user runs them from Explorer's return list and the engine window,
    /// for a person and a company the test seeds itself.
    /// </summary>
    [Collection("Jupiter2003")]
    public class ReturnsTests : IDisposable
    {
        /// <summary>
        /// Two ids each, as Dispose reads them: [0] the person's or company's row id, [1] its
        /// address id. Ile and the SQL below rely on that order.
        /// </summary>
        readonly int[] osoba, firma;
        readonly Explorer e;

        public ReturnsTests()
        {
            // xUnit builds a new instance for every test, so each test gets its own Explorer and
            // its own seeded rows.
            e = Jupiter.Explorer();
            // The output names come first, then input name/value pairs. The returned ints follow
            // the output names' order, giving the client id and then the address id.
            osoba = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Jan", "@snazwisko", "Zwrotny",
                "@cplec", "m", "@spesel", "80010112345", "@cidentyfikatorpodatkowy", "p", "@smiejscowosc", "Kraków");
            // The NIP gets two random two-digit groups, 10 to 98 because Next's upper bound is
            // exclusive (e.g. 987-654-42-17), so the number varies from run to run.
            firma = Jupiter.Procedura("spFirma", new[] { "@idfout", "@idaout" }, "@snazwa", "Zwrotna Spółka z o.o.",
                "@snazwaskr", "Zwrotna Sp.", "@snip", "987-654-" + new Random().Next(10, 99) + "-" + new Random().Next(10, 99), "@cformaprawna", "op");
        }

        public void Dispose()
        {
            e.Close();
            // Children go first: return data and e-declarations are found through the return ids,
            // so both deletes must run while tRozliczenia still holds those rows. Then come the
            // returns, the person, the company and both addresses.
            Jupiter.Wykonaj("DELETE FROM tDaneRozliczenia WHERE id_rozl IN (SELECT id FROM tRozliczenia WHERE idKlient=@k OR idFirma=@f); " +
                "DELETE FROM tEDEKLARACJE WHERE id_rozliczenia IN (SELECT id FROM tRozliczenia WHERE idKlient=@k OR idFirma=@f); " +
                "DELETE FROM tRozliczenia WHERE idKlient=@k OR idFirma=@f; DELETE FROM tKlient WHERE id=@k; " +
                "DELETE FROM tFirma WHERE id=@f; DELETE FROM tadres WHERE id IN (@ka, @fa)",
                "@k", osoba[0], "@f", firma[0], "@ka", osoba[1], "@fa", firma[1]);
        }

        static T Pole<T>(object o, string nazwa)
        {
            // Reads a field by name, public or not. A wrong name makes GetField return null and
            // GetValue throw, and a field of another type fails the cast, so a renamed control
            // fails the test here.
            return (T)o.GetType().GetField(nazwa, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        static System.Collections.Generic.IEnumerable<Control> Wszystkie(Control c)
        {
            // Depth first: each child is yielded before its descendants, and the root itself is
            // left out. It is lazy, so Controls is read as the sequence is enumerated.
            return c.Controls.Cast<Control>().SelectMany(d => new[] { d }.Concat(Wszystkie(d)));
        }

        static bool Kliknij(Form f, string przycisk)
        {
            // Returns true so a dialog handler can end by returning this call.
            Pole<Button>(f, przycisk).PerformClick();
            return true;
        }

        /// <summary>Explorer on the given kind (rodzaj), its list showing the seeded person's or company's returns.</summary>
        cmpListaRozliczen Lista(int rodzaj, bool dlaFirmy = false)
        {
            // Fixes the context date. The expected periods follow from it: the annual return ends
            // on 31 December 2013 and the quarter starts on 1 October 2013.
            e.dt = new DateTime(2014, 3, 10);
            ListView rodzaje = Pole<ListView>(e, "lvRodzajlRozliczen");
            // Ticks module after module while no row's third column reads the kind (e.g. "30").
            // Once a module lists the kind, the condition fails and later modules are left as they
            // are.
            foreach (RadioButton modul in Pole<System.Collections.IList>(e, "listaModulow"))
                if (!rodzaje.Items.Cast<ListViewItem>().Any(i => i.SubItems.Count > 2 && i.SubItems[2].Text == rodzaj.ToString())) modul.Checked = true;
            // First throws when no module lists the kind, so an unknown kind fails here.
            rodzaje.Items.Cast<ListViewItem>().First(i => i.SubItems.Count > 2 && i.SubItems[2].Text == rodzaj.ToString()).Selected = true;
            // Restricts the list to the seeded company or person.
            if (dlaFirmy) e.OdswierzFirmy(firma[0]); else e.OdswierzKlientow(osoba[0]);
            return Pole<cmpListaRozliczen>(e, "cmpListaRozliczen");
        }

        static void Przycisk(cmpListaRozliczen lista, string przycisk)
        {
            // Calls the toolbar's private click handler with the named button, passing the list as
            // sender, instead of clicking on screen.
            typeof(cmpListaRozliczen).GetMethod("toolBar1_ButtonClick_1", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(lista, new object[] { lista, new ToolBarButtonClickEventArgs(Pole<ToolBarButton>(lista, przycisk)) });
        }

        static bool Nazwa(Form f, string nazwa)
        {
            // Any other form is left unanswered with false. The comment is always "komentarz",
            // which the rename test later expects to be kept.
            if (!(f is PodajNazwe)) return false;
            ((PodajNazwe)f).textBox1.Text = nazwa;
            ((PodajNazwe)f).textBox2.Text = "komentarz";
            return Kliknij(f, "btnOK");
        }

        /// <summary>The period, attachment and name dialogs of a new return answered with OK; name: the return's name.</summary>
        static bool Nowy(Form f, string nazwa)
        {
            // The period dialog is accepted with its default period, and the attachment dialog is
            // accepted unchanged.
            if (f is PodajOkres) return Kliknij(f, "button1");
            if (f is PodajZalaczniki) return Kliknij(f, "btnOk");
            return Nazwa(f, nazwa);
        }

        static void Wpisz(OknoMotoru okno, string pole, string wartosc)
        {
            // The field is found by its Tag, the variable name in the return's data. First throws
            // when no such field exists.
            Wszystkie(okno).OfType<TextBox>().First(t => (string)t.Tag == pole).Text = wartosc;
        }

        /// <summary>A new return of the list's kind saved under the given name (J15, J17); the engine window stays open.</summary>
        static OknoMotoru Zapisany(cmpListaRozliczen lista, string nazwa, string pole = null, string wartosc = null)
        {
            // While the scope lasts, the dialogs from both the new button and saving are answered
            // by Nowy with the given name.
            using (new Okna(f => Nowy(f, nazwa)))
            {
                Przycisk(lista, "toolBarButton1");
                // Typed before Zapisz so the value goes into the saved data.
                if (pole != null) Wpisz(Explorer.OknoMotoru, pole, wartosc);
                Explorer.OknoMotoru.Zapisz();
            }
            // Left open; callers close it or keep working in it.
            return Explorer.OknoMotoru;
        }

        static void Zaznacz(cmpListaRozliczen lista, params string[] nazwy)
        {
            // Every row is set, so rows not named are deselected as well. Matching uses the name
            // column, index 2.
            foreach (ListViewItem i in lista.lvRozlicz.Items) i.Selected = nazwy.Contains(i.SubItems[2].Text);
        }

        int Ile(string warunek, params object[] p)
        {
            // The seeded pair's condition is parenthesised so the caller's condition applies to
            // both. @k and @f are bound first, then the caller's pairs; e.g. Ile("id=@r", "@r",
            // id) binds @k, @f and @r.
            return Convert.ToInt32(Jupiter.Skalar("SELECT count(*) FROM tRozliczenia WHERE (idKlient=@k OR idFirma=@f) AND " + warunek,
                new object[] { "@k", osoba[0], "@f", firma[0] }.Concat(p).ToArray()));
        }

        /// <summary>J15 then J17: a new annual return with an attachment, saved under a name.</summary>
        [Fact]
        public void New_annual_return_takes_period_and_attachments_and_saves()
        {
            // Kind 1 opens the window titled "rozliczenie roczne", as asserted below.
            cmpListaRozliczen lista = Lista(1);
            using (Okna okna = new Okna(f =>
            {
                if (f is PodajOkres) return Kliknij(f, "button1");
                if (f is PodajZalaczniki)
                {
                    // Ticking the box tagged PIT-D shows up below as one PIT-D attachment and
                    // zal_pit_d = 1.
                    Wszystkie(f).OfType<CheckBox>().First(c => (string)c.Tag == "PIT-D").Checked = true;
                    return Kliknij(f, "btnOk");
                }
                return Nazwa(f, "PIT-37 Zwrotny");
            }))
            {
                Przycisk(lista, "toolBarButton1");
                OknoMotoru okno = Explorer.OknoMotoru;
                Assert.True(okno.Visible);
                Assert.Equal("rozliczenie roczne", okno.Text);
                Assert.Equal(new DateTime(2013, 12, 31), okno.DataDo);
                Assert.Equal("1", okno.IloscZalacznikow["PIT-D"]);
                Assert.Contains("<var name=\"zal_pit_d\" type=\"int\">1</var>", okno.MotorGetUserData());
                okno.Zapisz();
                // Checked in the database by name and year, since the year comes from the period.
                Assert.Equal(1, Convert.ToInt32(Jupiter.Skalar("SELECT count(*) FROM tRozliczenia WHERE idKlient=@k AND sNazwa='PIT-37 Zwrotny' AND iRok=2013", "@k", osoba[0])));
                Assert.Equal(1, lista.lvRozlicz.Items.Count);
                Assert.Equal(" Nowa deklaracja: rozliczenie roczne", okna.Pokazane[0]);
                // Three dialogs are recorded in all, the first titled for a new annual return.
                Assert.Equal(3, okna.Pokazane.Count);
                okno.Close();
            }
            // J19: opened, it shows its own date; Nowy there starts a new one on the context date
            e.dt = new DateTime(2014, 4, 1);
            Zaznacz(lista, "PIT-37 Zwrotny");
            Przycisk(lista, "toolBarButton2");
            OknoMotoru otwarte = Explorer.OknoMotoru;
            // The saved return shows the date it was filled in, 10 March 2014, not the new context
            // date.
            Assert.Contains("<var name=\"data_wypelnienia\" type=\"text\">10-03-2014</var>", otwarte.MotorGetUserData());
            Pole<MenuItem>(otwarte, "menuPlikNowy").PerformClick();
            string nowe = otwarte.MotorGetUserData();
            // Nowy fills in the current context date, sets the _nowe flag and resets attachment
            // counts, e.g. zal_pit_o to 0.
            Assert.Contains("<var name=\"data_wypelnienia\" type=\"text\">01-04-2014</var>", nowe);
            Assert.Contains("<var name=\"_nowe\" type=\"text\">1</var>", nowe);
            Assert.Contains("<var name=\"zal_pit_o\" type=\"int\">0</var>", nowe);
        }

        /// <summary>J15 for a company, J18 save as, J22 close: two returns listed, the list usable again, the placement kept.</summary>
        [Fact]
        public void Company_return_saved_as_a_copy_and_closed()
        {
            // Kind 30 for the company gives the quarterly VAT-7K used through the rest of these
            // tests.
            cmpListaRozliczen lista = Lista(30, true);
            OknoMotoru okno = Zapisany(lista, "VAT-7K IV");
            // The quarter before the context date's quarter, so with 10 March 2014 it starts on 1
            // October 2013.
            Assert.Equal(new DateTime(2013, 10, 1), okno.DataOd);
            // Save as under a new name adds a second row and leaves the first in place.
            using (new Okna(f => Nazwa(f, "VAT-7K kopia")))
                Pole<MenuItem>(okno, "menuPlikZapiszJako").PerformClick();
            Assert.Equal(2, Ile("idFirma=@f AND sNazwa LIKE 'VAT-7K %'"));
            // Set before closing; the registry check at the end expects this Left value to be
            // stored.
            okno.Left = 37;
            // No handler: closing a window that was just saved is expected to show no dialog.
            using (Okna okna = new Okna())
            {
                Pole<MenuItem>(okno, "menuPlikZamknij").PerformClick();
                Assert.Empty(okna.Pokazane);
            }
            Assert.Null(Explorer.OknoMotoru);
            Assert.True(lista.Enabled);
            // Both rows are listed in this order, the copy after the original.
            Assert.Equal(new[] { "VAT-7K IV", "VAT-7K kopia" }, lista.lvRozlicz.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray());
            Assert.Equal("IV kwartał 2013", lista.lvRozlicz.Items.Cast<ListViewItem>().First().SubItems[1].Text);
            // The key path includes the application's product name.
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Elfin\\" + Application.ProductName + "\\OknoMotoru"))
                Assert.Equal(37, k.GetValue("Left"));
        }

        /// <summary>J15 for a company without its legal form: the company form asked for it, the new return goes on.</summary>
        [Fact]
        public void New_return_for_a_company_without_legal_form_goes_on_once_the_form_is_completed()
        {
            // Clears the legal form so that starting a return opens the company form for it. The
            // tax numbers are set along with it.
            Jupiter.Wykonaj("UPDATE tFirma SET cFormaPrawna=NULL, sNIP='1234567883', sRegon='123456785' WHERE id=@f", "@f", firma[0]);
            cmpListaRozliczen lista = Lista(30, true);
            using (new Okna(f =>
            {
                FirmaFrm ff = f as FirmaFrm;
                if (ff == null) return Nowy(f, "VAT-7K forma");
                ff.cmpDaneFirmy.cmbFormaPrawna.Value = "osoba prawna";
                PeopleTests.WypelnijAdresFirmy(ff.cmpDaneFirmy);
                // BeginInvoke queues the OK click on the form's thread to run after this handler
                // returns.
                f.BeginInvoke((Action)(() => Kliknij(f, "btnOK")));
                return true;
            }))
                Przycisk(lista, "toolBarButton1");
            // The chosen "osoba prawna" is stored as the code "op", the same code the constructor
            // seeded.
            Assert.Equal("op", Jupiter.Skalar("SELECT cFormaPrawna FROM tFirma WHERE id=@f", "@f", firma[0]));
            Assert.True(Explorer.OknoMotoru.Visible);
            Assert.Equal(firma[0], Explorer.OknoMotoru.IdFirmy);
        }

        /// <summary>J16, J19, J22: an edited return opens with its data, asks to save on close; Nowy starts a blank one.</summary>
        [Fact]
        public void Saved_return_opens_with_its_data_and_new_starts_blank()
        {
            cmpListaRozliczen lista = Lista(30, true);
            // Saved with sprzedaz 1000. Reopened, nalezny reads 230.00, the engine's 23% of the
            // sale.
            Zapisany(lista, "VAT-7K dane", "sprzedaz", "1000").Close();
            Zaznacz(lista, "VAT-7K dane");
            Przycisk(lista, "toolBarButton2");
            OknoMotoru okno = Explorer.OknoMotoru;
            Assert.Contains("<var name=\"nalezny\"", okno.MotorGetUserData());
            Assert.Equal("230.00", Wszystkie(okno).OfType<TextBox>().First(t => (string)t.Tag == "nalezny").Text);
            Wpisz(okno, "sprzedaz", "2000");
            // Every dialog is answered No, so the edit to 2000 is dropped and the window starts a
            // blank return.
            using (Okna okna = new Okna(f => { f.DialogResult = DialogResult.No; return true; }))
            {
                Pole<MenuItem>(okno, "menuPlikNowy").PerformClick();
                Assert.Equal(new[] { "Czy chcesz zapisać dane rozliczenia?" }, okna.Pokazane);
            }
            // -1 marks a return with no database row.
            Assert.Equal(-1, okno.IdRozliczenia);
            Assert.Equal("", Wszystkie(okno).OfType<TextBox>().First(t => (string)t.Tag == "sprzedaz").Text);
            Wpisz(okno, "sprzedaz", "10");
            // Nowy, "Tak", the name not given: nothing is saved and the data stays
            using (new Okna(f => { if (f is PodajNazwe) return false; f.DialogResult = DialogResult.Yes; return true; }))
                Pole<MenuItem>(okno, "menuPlikNowy").PerformClick();
            Assert.Equal("10", Wszystkie(okno).OfType<TextBox>().First(t => (string)t.Tag == "sprzedaz").Text);
            // the same with the toolbar's Nowy, and closing: the window stays open with the data
            using (new Okna(f => { if (f is PodajNazwe) return false; f.DialogResult = DialogResult.Yes; return true; }))
            {
                ToolBar pasek = Pole<ToolBar>(okno, "toolBar5");
                // The button tagged "0" is the toolbar's Nowy. It is called through the private
                // handler like the list's toolbar.
                typeof(OknoMotoru).GetMethod("toolBar5_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(okno,
                    new object[] { pasek, new ToolBarButtonClickEventArgs(pasek.Buttons.Cast<ToolBarButton>().First(b => (string)b.Tag == "0")) });
                okno.Close();
            }
            // Closing with the name declined leaves the window open.
            Assert.True(okno.Visible);
            Assert.Equal("10", Wszystkie(okno).OfType<TextBox>().First(t => (string)t.Tag == "sprzedaz").Text);
            // With the name given, closing saves a new row and leaves "VAT-7K dane" as the only
            // row with that name.
            using (new Okna(f => { if (f is PodajNazwe) return Nazwa(f, "VAT-7K nowy"); f.DialogResult = DialogResult.Yes; return true; }))
                okno.Close();
            Assert.Equal(1, Ile("sNazwa='VAT-7K nowy'"));
            Assert.Equal(1, Ile("sNazwa='VAT-7K dane'"));
        }

        /// <summary>J16 on a return with an e-declaration: "Nie" opens a read-only preview, "Tak" a copy saved as new.</summary>
        [Fact]
        public void Return_with_e_declaration_opens_as_preview_or_copy()
        {
            cmpListaRozliczen lista = Lista(30, true);
            OknoMotoru okno = Zapisany(lista, "VAT-7K wysłany");
            int id = okno.IdRozliczenia;
            okno.Close();
            // Gives the saved return an e-declaration, which changes how opening it behaves below.
            Jupiter.Procedura("spEDEKLARACJA", new[] { "@idout" }, "@id_rozliczenia", id, "@sakcja", "utworz", "@snazwa", "VAT-7K", "@tdane", "<Deklaracja/>");
            // No first, then Yes, each with its own open and close.
            foreach (DialogResult odpowiedz in new[] { DialogResult.No, DialogResult.Yes })
            {
                Zaznacz(lista, "VAT-7K wysłany");
                using (new Okna(f => { if (f is PodajNazwe) return Nazwa(f, "VAT-7K kopia"); f.DialogResult = odpowiedz; return true; }))
                {
                    Przycisk(lista, "toolBarButton2");
                    okno = Explorer.OknoMotoru;
                    // No opens the stored return with Save disabled. Yes opens a copy with no id,
                    // which Zapisz then stores under the name "VAT-7K kopia".
                    Assert.Equal(odpowiedz == DialogResult.No, !Pole<MenuItem>(okno, "menuPlikZapisz").Enabled);
                    Assert.Equal(odpowiedz == DialogResult.No ? id : -1, okno.IdRozliczenia);
                    if (odpowiedz == DialogResult.Yes) okno.Zapisz();
                    okno.Close();
                }
            }
            // Only the Yes round saved a row.
            Assert.Equal(1, Ile("sNazwa='VAT-7K kopia'"));
        }

        /// <summary>J20, J21 and J23: the open return prints, the annual one switches views, selected returns print in a batch.</summary>
        [Fact]
        public void Returns_print_one_and_in_a_batch()
        {
            // A unique folder per run, so the file counts below only see this test's prints.
            string katalog = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wydruki_" + Guid.NewGuid().ToString("N"));
            // Print output is expected as files in this folder. Each print below adds to the
            // count.
            Environment.SetEnvironmentVariable("MOTORX_PRINT_DIR", katalog);
            try
            {
                cmpListaRozliczen lista = Lista(1);
                OknoMotoru okno = Zapisany(lista, "PIT-37 A");
                Pole<MenuItem>(okno, "menuPlikDrukuj").PerformClick();
                // One file per print of the open window.
                Assert.Single(System.IO.Directory.GetFiles(katalog));
                // Each view item is checked after it is clicked.
                Pole<MenuItem>(okno, "menuWidokFormularze").PerformClick();
                Assert.True(Pole<MenuItem>(okno, "menuWidokFormularze").Checked);
                Pole<MenuItem>(okno, "menuWidokRozliczenie").PerformClick();
                Assert.True(Pole<MenuItem>(okno, "menuWidokRozliczenie").Checked);
                okno.Close();
                Zapisany(lista, "PIT-37 B").Close();
                Zaznacz(lista, "PIT-37 A", "PIT-37 B");
                Pole<MenuItem>(e, "menuPlik_drukuj").PerformClick();
                // Two more from the batch of the selected returns, three in all.
                Assert.Equal(3, System.IO.Directory.GetFiles(katalog).Length);
                // A batch print leaves no engine window open and the list enabled.
                Assert.Null(Explorer.OknoMotoru);
                Assert.True(lista.Enabled);
            }
            finally
            {
                // Cleared in finally so later tests do not print into this folder.
                Environment.SetEnvironmentVariable("MOTORX_PRINT_DIR", null);
            }
        }

        /// <summary>J24 then J25: a quarterly return goes to a .jpi13 file under a password and comes back for the company.</summary>
        [Fact]
        public void Return_exported_to_a_file_with_password_and_imported()
        {
            // A unique temp file with the .jpi13 extension the export is meant to write.
            string plik = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpi13");
            cmpListaRozliczen lista = Lista(30, true);
            OknoMotoru zapisany = Zapisany(lista, "VAT-7K plik", "sprzedaz", "500");
            zapisany.Close();
            // its e-declaration, made as EDeklaracjaWizz makes one of a return's only form
            Jupiter.Procedura("spEDEKLARACJA", new[] { "@idout" }, "@id_rozliczenia", zapisany.IdRozliczenia, "@sakcja", "utworz", "@tdane", "<Deklaracja/>");
            Zaznacz(lista, "VAT-7K plik");
            Func<Form, bool> odpowiedz = f =>
            {
                // The new password goes in twice, into the password and repeat boxes; the password
                // dialog on import takes it once.
                if (f is WprowadzHaslo) { Pole<TextBox>(f, "tbHaslo").Text = Pole<TextBox>(f, "tbPowtorz").Text = "tajne"; return Kliknij(f, "btnOK"); }
                if (f is PodajHaslo) { Pole<TextBox>(f, "tbHaslo").Text = "tajne"; return Kliknij(f, "btnOK"); }
                if (f is PodajNazwe) return Kliknij(f, "btnOK");
                // A file dialog is told apart by its title, "Open" or "Otw" for opening. It is
                // answered by setting FileDialog's private file name box and clicking its private
                // open/save button.
                FileDialog d = Pole<FileDialog>(lista, f.Text.Contains("Open") || f.Text.Contains("Otw") ? "OpenFileDialog" : "SaveFileDialog");
                BindingFlags b = BindingFlags.NonPublic | BindingFlags.Instance;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", b).GetValue(d)).Text = plik;
                ((Button)typeof(FileDialog).GetField("openSaveButton", b).GetValue(d)).PerformClick();
                return true;
            };
            try
            {
                using (Okna okna = new Okna(odpowiedz))
                    Pole<MenuItem>(e, "menuPlik_zapisz").PerformClick();
                Assert.True(System.IO.File.Exists(plik));
                Assert.True(lista.Enabled);
                // The company's returns are removed first, so after the import the count and
                // Single see only the imported one.
                Jupiter.Wykonaj("DELETE FROM tDaneRozliczenia WHERE id_rozl IN (SELECT id FROM tRozliczenia WHERE idFirma=@f); DELETE FROM tEDEKLARACJE WHERE id_rozliczenia IN (SELECT id FROM tRozliczenia WHERE idFirma=@f); DELETE FROM tRozliczenia WHERE idFirma=@f", "@f", firma[0]);
                using (Okna okna = new Okna(odpowiedz))
                    Pole<MenuItem>(e, "menuPlik_otworz").PerformClick();
                Assert.Equal(1, Ile("idFirma=@f"));
                Assert.Equal("IV kwartał 2013", lista.lvRozlicz.Items.Cast<ListViewItem>().Single().SubItems[1].Text);
                // 115 is 23% of the exported sprzedaz 500, so the data came back with the computed
                // values.
                Assert.Matches("name=\"nalezny\"[^>]*>115", (string)Jupiter.Skalar("SELECT tDane FROM tRozliczenia WHERE idFirma=@f", "@f", firma[0]));
                Assert.Equal("VAT-7", Jupiter.Skalar("SELECT e.sNazwa FROM tEDEKLARACJE e JOIN tRozliczenia r ON r.id=e.id_rozliczenia WHERE r.idFirma=@f", "@f", firma[0]));
            }
            finally
            {
                System.IO.File.Delete(plik);
            }
        }

        /// <summary>J26: the name changes after OK only; the comment offered is the stored one.</summary>
        [Fact]
        public void Rename_changes_name_and_comment_only_after_OK()
        {
            cmpListaRozliczen lista = Lista(1);
            Zapisany(lista, "PIT-37 stara").Close();
            Zaznacz(lista, "PIT-37 stara");
            // A new name is typed, but false leaves the dialog unconfirmed, so the name stays.
            using (new Okna(f => { ((PodajNazwe)f).textBox1.Text = "anulowana"; return false; }))
                Pole<MenuItem>(lista, "menuItem1").PerformClick();
            Zaznacz(lista, "PIT-37 stara");
            // Reselected first, then renamed with OK.
            using (new Okna(f => { ((PodajNazwe)f).textBox1.Text = "PIT-37 nowa"; return Kliknij(f, "btnOK"); }))
                Pole<MenuItem>(lista, "menuItem1").PerformClick();
            // The comment offered and kept is the "komentarz" stored when the return was saved.
            Assert.Equal(1, Ile("sNazwa='PIT-37 nowa' AND sKomentarz='komentarz'"));
            Assert.Equal("PIT-37 nowa", lista.lvRozlicz.Items.Cast<ListViewItem>().First().SubItems[2].Text);
        }

        /// <summary>J27: deleting asks first and removes the return with its data, e-declarations and links both ways.</summary>
        [Fact]
        public void Delete_removes_return_with_its_rows_and_links()
        {
            cmpListaRozliczen lista = Lista(1);
            OknoMotoru okno = Zapisany(lista, "PIT-37 do usunięcia");
            int id = okno.IdRozliczenia;
            okno.Close();
            Jupiter.Procedura("spEDEKLARACJA", new[] { "@idout" }, "@id_rozliczenia", id, "@sakcja", "utworz", "@snazwa", "PIT-37", "@tdane", "<Deklaracja/>");
            // Links the return both ways to id -5 so the delete must clear each direction.
            Jupiter.Wykonaj("INSERT INTO tPOWIAZANIA_ROZLICZEN (id_rozliczenie, id_zbiorcze) VALUES (@r, -5), (-5, @r)", "@r", id);
            // false answers No and the row must remain; true answers Yes and it must go.
            foreach (bool tak in new[] { false, true })
            {
                Zaznacz(lista, "PIT-37 do usunięcia");
                using (Okna okna = new Okna(f => { f.DialogResult = tak ? DialogResult.Yes : DialogResult.No; return true; }))
                    Przycisk(lista, "toolBarButton3");
                Assert.Equal(tak ? 0 : 1, Ile("id=@r", "@r", id));
            }
            // The sum of the data rows, e-declarations and links in either direction must be zero.
            Assert.Equal(0, Convert.ToInt32(Jupiter.Skalar("SELECT (SELECT count(*) FROM tDaneRozliczenia WHERE id_rozl=@r) + (SELECT count(*) FROM tEDEKLARACJE WHERE id_rozliczenia=@r) + " +
                "(SELECT count(*) FROM tPOWIAZANIA_ROZLICZEN WHERE id_rozliczenie=@r OR id_zbiorcze=@r)", "@r", id)));
            Assert.Empty(lista.lvRozlicz.Items);
        }

        /// <summary>J28: the period filter narrows the list.</summary>
        [Fact]
        public void Filter_narrows_the_list_by_period()
        {
            cmpListaRozliczen lista = Lista(30, true);
            // The first return is saved for Q4 2013 and then moved by SQL to Q4 2012, so the
            // second save under the same name is the only 2013 one.
            Zapisany(lista, "VAT-7K 2013").Close();
            Jupiter.Wykonaj("UPDATE tRozliczenia SET dtOkresOd='2012-10-01', dtOkresDo='2012-12-31' WHERE idFirma=@f", "@f", firma[0]);
            Zapisany(lista, "VAT-7K 2013").Close();
            Assert.Equal(2, lista.lvRozlicz.Items.Count);
            // "2012" keeps one row; an empty period lifts the filter and both rows are back.
            foreach (string okres in new[] { "2012", "" })
                using (new Okna(f => { Pole<TextBox>(f, "tbOkres").Text = okres; return Kliknij(f, "button1"); }))
                {
                    Przycisk(lista, "toolBarButton4");
                    // Checked inside the scope, after the filter dialog has been answered.
                    Assert.Equal(okres == "" ? 2 : 1, lista.lvRozlicz.Items.Count);
                }
        }
    }
}

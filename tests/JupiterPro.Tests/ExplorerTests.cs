/*
 * Opens the main Explorer window through Jupiter.Explorer and drives it through its controls and
 * private handlers. It checks which modules, kinds, lists and detail panes the window shows. Pole
 * reads designer fields by reflection, and Klik invokes a private handler with EventArgs.Empty.
 * Application.DoEvents after each change lets queued selection events update the lists before the
 * asserts. Each test inserts its own rows, then closes the window and deletes them in finally;
 * ExpertTests also calls Klik.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DBAccess;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>The main window opened as Main opens it behind the licence check (jobs J01-J10), driven through its own handlers.</summary>
    [Collection("Jupiter2003")]
    public class ExplorerTests
    {
        /// <summary>
        /// Public twin of the ExpertTests helper: finds a field of any visibility by name and casts
        /// it to T.
        /// </summary>
        public static T Pole<T>(object o, string nazwa)
        {
            return (T)o.GetType().GetField(nazwa, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Runs a handler of the window as its menu item or control runs it.</summary>
        public static void Klik(object o, string handler, object sender)
        {
            // Only non-public instance methods are found, and the handler must take an object and
            // an EventArgs.
            o.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new[] { sender, EventArgs.Empty });
            // Lets events the handler queued run before the caller asserts.
            Application.DoEvents();
        }

        static RadioButton Modul(Explorer e, string nazwa)
        {
            // Finds panelLewy anywhere in the window, then its direct radio buttons by caption;
            // Single fails when no button, or more than one, carries the name.
            return e.Controls.Find("panelLewy", true)[0].Controls.OfType<RadioButton>().Single(r => r.Text == nazwa);
        }

        static string[] Rodzaje(Explorer e)
        {
            // Captions of the kind list in display order.
            return Pole<ListView>(e, "lvRodzajlRozliczen").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void Main_window_opens_with_the_seeded_modules()
        {
            // Collects what is shown while the window opens; the assert at the end expects
            // nothing.
            using (Okna okna = new Okna())
            {
                Explorer e = Jupiter.Explorer();
                try
                {
                    Assert.True(e.Visible);
                    Assert.Equal("Jupiter PRO", e.Text);
                    // The Rozliczenia menu lists the seeded modules.
                    Assert.Equal(new[] { "PIT", "VAT" }, Pole<MenuItem>(e, "menuRozliczenia").MenuItems.Cast<MenuItem>().Select(m => m.Text));
                    // The serial tools stay disabled without EXPERT.
                    Assert.False(Pole<MenuItem>(e, "menuNarzedzia_seryjne").Enabled);
                    Assert.Empty(okna.Pokazane);
                }
                finally
                {
                    e.Close();
                }
            }
        }

        [Fact]
        public void Context_date_lists_the_modules_in_force_then_and_expert_only_ones_only_in_expert()
        {
            // This class has no constructor calling Start, so this test calls it before touching
            // the database.
            Jupiter.Start();
            // Deletes first so a row left by an earlier run does not clash with id 90; CIT is
            // valid from 2013-02-01, with c_pro NULL.
            Jupiter.Wykonaj("DELETE FROM tMODUL_ROZLICZEN WHERE id = 90; INSERT INTO tMODUL_ROZLICZEN (id, t_nazwa, c_pro, dt_obowiazuje_od) VALUES (90, 'CIT', NULL, '2013-02-01')");
            Explorer e = null;
            try
            {
                // The same dates are checked with EXPERT off and then on.
                foreach (bool expert in new[] { false, true })
                {
                    e = Jupiter.Explorer(expert);
                    DateTimePicker data = Pole<DateTimePicker>(e, "dateTimePicker1");
                    // 15 January 2013 is before CIT's start, so only PIT and VAT are listed.
                    data.Value = new DateTime(2013, 1, 15);
                    Assert.Equal(new[] { "PIT", "VAT" }, Pole<MenuItem>(e, "menuRozliczenia").MenuItems.Cast<MenuItem>().Select(m => m.Text));
                    // 15 June 2013 is after it; CIT is then enabled, in the module list and the
                    // menu alike, only when expert is true.
                    data.Value = new DateTime(2013, 6, 15);
                    Assert.Equal(expert, Modul(e, "CIT").Enabled);
                    Assert.Equal(expert, Pole<MenuItem>(e, "menuRozliczenia").MenuItems.Cast<MenuItem>().Single(m => m.Text == "CIT").Enabled);
                    e.Close();
                }
            }
            finally
            {
                if (e != null) e.Close();
                // Removes the module so other tests see the seeded list.
                Jupiter.Wykonaj("DELETE FROM tMODUL_ROZLICZEN WHERE id = 90");
            }
        }

        [Fact]
        public void Module_kind_person_and_return_fill_the_lists_and_the_details_panes_and_the_annual_return_opens()
        {
            Explorer e = Jupiter.Explorer();
            // spKlient returns the person id and the address id, used as k[0] and k[1] and deleted
            // in finally.
            int[] k = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Ewa", "@snazwisko", "Eksplorator",
                "@cplec", "k", "@snip", "123-456-78-90", "@smiejscowosc", "Kraków");
            int[] k2 = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Adam", "@snazwisko", "Eksplorator", "@cplec", "m");
            // A PIT-37 return for the first person only; the second person has none.
            int r = Jupiter.Procedura("spRozliczenie", new[] { "@idout" }, "@idklient", k[0], "@idfirma", -1,
                "@iskryptv", 201, "@irok", 2013, "@snazwa", "PIT-37 Eksploratora", "@c_charakter", "p", "@tdane", "<dane/>")[0];
            // An e-declaration of that return, which appears below as the return's child item.
            int d = Jupiter.Procedura("spEDEKLARACJA", new[] { "@idout" }, "@id_rozliczenia", r, "@sakcja", "utworz",
                "@snazwa", "PIT-37", "@tdane", "<Deklaracja/>")[0];
            try
            {
                // J02: the PIT module lists its main kinds, in the menu too
                Modul(e, "PIT").Checked = true;
                Application.DoEvents();
                // Both sides are sorted, so the order of the kind list does not matter.
                Assert.Equal(new[] { "PIT-11 - informacja o dochodach", "PIT-36, PIT-37 - rozliczenie roczne", "PIT-8C - informacja o przychodach" }.OrderBy(s => s),
                    Rodzaje(e).OrderBy(s => s));
                // The first submenu of Rozliczenia holds the same three kinds.
                Assert.Equal(3, Pole<MenuItem>(e, "menuRozliczenia").MenuItems[0].MenuItems.Count);

                // J03: a kind for persons shows the person list, a kind for companies the company list
                ListView rodzaje = Pole<ListView>(e, "lvRodzajlRozliczen");
                // The fourth column reads f for company kinds and o for person kinds; First takes
                // any f kind, while Single needs exactly one o kind.
                rodzaje.Items.Cast<ListViewItem>().First(i => i.SubItems[3].Text == "f").Selected = true;
                Application.DoEvents();
                Assert.True(Pole<cmpListaFirm>(e, "cmpListaFirm").Visible);
                rodzaje.Items.Cast<ListViewItem>().Single(i => i.SubItems[3].Text == "o").Selected = true;
                Application.DoEvents();
                cmpListaKlientow osoby = Pole<cmpListaKlientow>(e, "cmpListaKlientow");
                Assert.True(osoby.Visible);
                Assert.False(Pole<cmpListaFirm>(e, "cmpListaFirm").Visible);

                // J04: the person chosen lists their returns and shows their details
                osoby.lvKlienci.Items.Cast<ListViewItem>().Single(i => (int)i.Tag == k[0]).Selected = true;
                Application.DoEvents();
                // The person pane shows the chosen person's first name and surname.
                Assert.Contains("Ewa Eksplorator", Pole<cmpWebBrowser>(e, "cmpWebBrowser2").Controls[0].Text);
                TreeListView zwroty = Pole<cmpListaRozliczen>(e, "cmpListaRozliczen").lvRozlicz;
                // Returns carry their id in Tag; the person has only the return inserted above.
                Assert.Equal(new[] { r }, zwroty.Items.Cast<TreeListViewItem>().Select(i => (int)i.Tag));

                // J05: the return chosen shows its details
                zwroty.Items.Cast<TreeListViewItem>().First().Selected = true;
                Application.DoEvents();
                Assert.Contains("rozliczenie roczne", Pole<cmpWebBrowser>(e, "cmpWebBrowser1").Controls[0].Text);

                // J06: the annual return opens into its e-declaration and closes again
                TreeListViewItem roczne = zwroty.Items.Cast<TreeListViewItem>().First();
                // The e-declaration is the return's only child, named PIT-37.
                Assert.Equal(new[] { "PIT-37" }, roczne.Items.Cast<TreeListViewItem>().Select(i => i.Text));
                roczne.Expand();
                // Image 3 while expanded, 2 once collapsed.
                Assert.Equal(3, roczne.ImageIndex);
                Assert.True(zwroty.Items.Cast<TreeListViewItem>().First().IsExpanded);
                roczne.Collapse();
                Assert.Equal(2, roczne.ImageIndex);

                // J04 after J05: another person's list has no return chosen, and the return pane is empty
                cmpWebBrowser rozliczenie = Pole<cmpWebBrowser>(e, "cmpWebBrowser1");
                osoby.lvKlienci.Items.Cast<ListViewItem>().Single(i => (int)i.Tag == k2[0]).Selected = true;
                Application.DoEvents();
                // Choosing the second person, who has no returns, clears the first person's return
                // from the pane.
                Assert.DoesNotContain("rozliczenie roczne", rozliczenie.Controls[0].Text);

                // J01 with a return chosen: the lists, panes and return toolbar are reset with the date
                osoby.lvKlienci.Items.Cast<ListViewItem>().Single(i => (int)i.Tag == k[0]).Selected = true;
                Application.DoEvents();
                zwroty.Items.Cast<TreeListViewItem>().First().Selected = true;
                Application.DoEvents();
                ToolBar pasek = Pole<ToolBar>(Pole<cmpListaRozliczen>(e, "cmpListaRozliczen"), "toolBar1");
                // With a return chosen, the second toolbar button is enabled.
                Assert.True(pasek.Buttons[1].Enabled);
                // Moving the date one day back resets everything: no returns listed, the button
                // disabled, and both panes cleared.
                Pole<DateTimePicker>(e, "dateTimePicker1").Value = e.dt.AddDays(-1);
                Application.DoEvents();
                Assert.Empty(zwroty.Items);
                Assert.False(pasek.Buttons[1].Enabled);
                Assert.DoesNotContain("rozliczenie roczne", rozliczenie.Controls[0].Text);
                Assert.DoesNotContain("Ewa Eksplorator", Pole<cmpWebBrowser>(e, "cmpWebBrowser2").Controls[0].Text);
            }
            finally
            {
                e.Close();
                // The e-declaration goes before its return, and persons before their addresses.
                Jupiter.Wykonaj("DELETE FROM tEDEKLARACJE WHERE id=@d; DELETE FROM tRozliczenia WHERE id=@r; DELETE FROM tKlient WHERE id IN (@k, @k2); DELETE FROM tadres WHERE id IN (@a, @a2)",
                    "@d", d, "@r", r, "@k", k[0], "@a", k[1], "@k2", k2[0], "@a2", k2[1]);
            }
        }

        [Fact]
        public void Persons_and_companies_views_take_the_window_and_a_second_click_gives_it_back()
        {
            Explorer e = Jupiter.Explorer();
            int[] k = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Ola", "@snazwisko", "Widokowa", "@cplec", "k");
            try
            {
                Control lewy = e.Controls.Find("panelLewy", true)[0], prawy = e.Controls.Find("panelPrawy", true)[0];
                MenuItem osoby = Pole<MenuItem>(e, "menuDane_osoby"), firmy = Pole<MenuItem>(e, "menuDane_firmy");
                // The persons view checks its item and shows the person list in place of both
                // panels.
                Klik(e, "menuDane_osoby_Click", osoby);
                Assert.True(osoby.Checked);
                Assert.False(lewy.Visible || prawy.Visible);
                Assert.True(Pole<cmpListaKlientow>(e, "cmpListaKlientow").Visible);
                // The companies view swaps to the company list and unchecks the persons item.
                Klik(e, "menuDane_firmy_Click", firmy);
                Assert.True(firmy.Checked && !osoby.Checked);
                Assert.True(Pole<cmpListaFirm>(e, "cmpListaFirm").Visible);
                Assert.False(Pole<cmpListaKlientow>(e, "cmpListaKlientow").Visible);
                // A second click on the checked view unchecks it and gives the panels back.
                Klik(e, "menuDane_firmy_Click", firmy);
                Assert.False(firmy.Checked);
                Assert.True(lewy.Visible && prawy.Visible);

                // with a kind for persons chosen, the second click brings back its person list
                Modul(e, "PIT").Checked = true;
                // With a person kind chosen, hiding and showing the companies view brings back the
                // person list, not the company one.
                Pole<ListView>(e, "lvRodzajlRozliczen").Items.Cast<ListViewItem>().Single(i => i.SubItems[3].Text == "o").Selected = true;
                Application.DoEvents();
                Klik(e, "menuDane_firmy_Click", firmy);
                Klik(e, "menuDane_firmy_Click", firmy);
                Assert.True(Pole<cmpListaKlientow>(e, "cmpListaKlientow").Visible);
                Assert.False(Pole<cmpListaFirm>(e, "cmpListaFirm").Visible);

                // back from a view through Rozliczenia to the module or kind already chosen: the kind's company list, no person
                Modul(e, "VAT").Checked = true;
                Pole<ListView>(e, "lvRodzajlRozliczen").Items.Cast<ListViewItem>().Single(i => i.Text == "VAT-7 - deklaracja miesięczna").Selected = true;
                Application.DoEvents();
                MenuItem vat = Pole<MenuItem>(e, "menuRozliczenia").MenuItems.Cast<MenuItem>().Single(m => m.Text == "VAT");
                // Goes back once through the module item and once through the kind item; the
                // second pass opens the companies view over the persons view first.
                foreach (MenuItem wroc in new[] { vat, vat.MenuItems.Cast<MenuItem>().Single(m => m.Text == "VAT-7 - deklaracja miesięczna") })
                {
                    Klik(e, "menuDane_osoby_Click", osoby);
                    if (wroc != vat) Klik(e, "menuDane_firmy_Click", firmy);
                    // IdKlienta is not -1 before going back and is -1 afterwards, with the company
                    // list shown.
                    Assert.NotEqual(-1, Pole<cmpListaRozliczen>(e, "cmpListaRozliczen").IdKlienta);
                    wroc.PerformClick();
                    Application.DoEvents();
                    Assert.True(Pole<cmpListaFirm>(e, "cmpListaFirm").Visible);
                    Assert.False(Pole<cmpListaKlientow>(e, "cmpListaKlientow").Visible);
                    Assert.Equal(-1, Pole<cmpListaRozliczen>(e, "cmpListaRozliczen").IdKlienta);
                }
            }
            finally
            {
                e.Close();
                // The person goes before the address it uses.
                Jupiter.Wykonaj("DELETE FROM tKlient WHERE id=@k; DELETE FROM tadres WHERE id=@a", "@k", k[0], "@a", k[1]);
            }
        }

        [Fact]
        public void View_menu_hides_and_shows_the_modules_and_the_details_panes()
        {
            Explorer e = Jupiter.Explorer();
            try
            {
                MenuItem moduly = Pole<MenuItem>(e, "menuWidok_pokazmoduly"), szczegoly = Pole<MenuItem>(e, "menuWidok_pokazszczegolypodglad");
                Control lewy = e.Controls.Find("panelLewy", true)[0], dol = e.Controls.Find("panelPrawyBottom", true)[0];
                // The first click hides panelLewy and unchecks the item.
                Klik(e, "menuWidok_pokazmoduly_Click", moduly);
                Assert.False(lewy.Visible || moduly.Checked);
                // Hiding the details hides panelPrawyBottom and makes panelPrawyTop fill the right
                // side.
                Klik(e, "menuWidok_pokazszczegolypodglad_Click", szczegoly);
                Assert.False(dol.Visible || szczegoly.Checked);
                Assert.Equal(DockStyle.Fill, e.Controls.Find("panelPrawyTop", true)[0].Dock);
                // A second click on each item restores both panels and both checks.
                Klik(e, "menuWidok_pokazmoduly_Click", moduly);
                Klik(e, "menuWidok_pokazszczegolypodglad_Click", szczegoly);
                Assert.True(lewy.Visible && dol.Visible && moduly.Checked && szczegoly.Checked);
            }
            finally
            {
                e.Close();
            }
        }
    }
}

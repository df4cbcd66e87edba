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
        readonly int[] osoba, firma;
        Explorer e;

        public ReturnsTests()
        {
            Jupiter.Start();
            osoba = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Jan", "@snazwisko", "Zwrotny",
                "@cplec", "m", "@spesel", "80010112345", "@cidentyfikatorpodatkowy", "p", "@smiejscowosc", "Kraków");
            firma = Jupiter.Procedura("spFirma", new[] { "@idfout", "@idaout" }, "@snazwa", "Zwrotna Spółka z o.o.",
                "@snazwaskr", "Zwrotna Sp.", "@snip", "987-654-32-10", "@cformaprawna", "op");
        }

        public void Dispose()
        {
            if (e != null) e.Close();
            Jupiter.Wykonaj("DELETE FROM tDaneRozliczenia WHERE id_rozl IN (SELECT id FROM tRozliczenia WHERE idKlient=@k OR idFirma=@f); " +
                "DELETE FROM tEDEKLARACJE WHERE id_rozliczenia IN (SELECT id FROM tRozliczenia WHERE idKlient=@k OR idFirma=@f); " +
                "DELETE FROM tRozliczenia WHERE idKlient=@k OR idFirma=@f; DELETE FROM tKlient WHERE id=@k; " +
                "DELETE FROM tFirma WHERE id=@f; DELETE FROM tadres WHERE id IN (@ka, @fa)",
                "@k", osoba[0], "@f", firma[0], "@ka", osoba[1], "@fa", firma[1]);
        }

        static T Pole<T>(object o, string nazwa)
        {
            return (T)o.GetType().GetField(nazwa, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        static System.Collections.Generic.IEnumerable<Control> Wszystkie(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(d => new[] { d }.Concat(Wszystkie(d)));
        }

        static bool Kliknij(Form f, string przycisk)
        {
            Pole<Button>(f, przycisk).PerformClick();
            return true;
        }

        /// <summary>Explorer on the given kind (rodzaj), its list showing the seeded person's or company's returns.</summary>
        cmpListaRozliczen Lista(int rodzaj, bool dlaFirmy = false)
        {
            e = Jupiter.Explorer();
            e.dt = new DateTime(2014, 3, 10);
            ListView rodzaje = Pole<ListView>(e, "lvRodzajlRozliczen");
            foreach (RadioButton modul in Pole<System.Collections.IList>(e, "listaModulow"))
                if (!rodzaje.Items.Cast<ListViewItem>().Any(i => i.SubItems.Count > 2 && i.SubItems[2].Text == rodzaj.ToString())) modul.Checked = true;
            rodzaje.Items.Cast<ListViewItem>().First(i => i.SubItems.Count > 2 && i.SubItems[2].Text == rodzaj.ToString()).Selected = true;
            if (dlaFirmy) e.OdswierzFirmy(firma[0]); else e.OdswierzKlientow(osoba[0]);
            return Pole<cmpListaRozliczen>(e, "cmpListaRozliczen");
        }

        static void Przycisk(cmpListaRozliczen lista, string przycisk)
        {
            typeof(cmpListaRozliczen).GetMethod("toolBar1_ButtonClick_1", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(lista, new object[] { lista, new ToolBarButtonClickEventArgs(Pole<ToolBarButton>(lista, przycisk)) });
        }

        static bool Nazwa(Form f, string nazwa)
        {
            if (!(f is PodajNazwe)) return false;
            ((PodajNazwe)f).textBox1.Text = nazwa;
            ((PodajNazwe)f).textBox2.Text = "komentarz";
            return Kliknij(f, "btnOK");
        }

        /// <summary>J15 then J17: a new annual return with an attachment, saved under a name.</summary>
        [Fact]
        public void New_annual_return_takes_period_and_attachments_and_saves()
        {
            using (Okna okna = new Okna(f =>
            {
                if (f is PodajOkres) return Kliknij(f, "button1");
                if (f is PodajZalaczniki)
                {
                    Wszystkie(f).OfType<CheckBox>().First(c => (string)c.Tag == "PIT-D").Checked = true;
                    return Kliknij(f, "btnOk");
                }
                return Nazwa(f, "PIT-37 Zwrotny");
            }))
            {
                cmpListaRozliczen lista = Lista(1);
                Przycisk(lista, "toolBarButton1");
                OknoMotoru okno = Explorer.OknoMotoru;
                Assert.True(okno.Visible);
                Assert.Equal("rozliczenie roczne", okno.Text);
                Assert.Equal(new DateTime(2013, 12, 31), okno.DataDo);
                Assert.Equal("1", okno.IloscZalacznikow["PIT-D"]);
                okno.Zapisz();
                Assert.Equal(1, Convert.ToInt32(Jupiter.Skalar("SELECT count(*) FROM tRozliczenia WHERE idKlient=@k AND sNazwa='PIT-37 Zwrotny' AND iRok=2013", "@k", osoba[0])));
                Assert.Equal(1, lista.lvRozlicz.Items.Count);
                Assert.Equal(" Nowa deklaracja: rozliczenie roczne", okna.Pokazane[0]);
                Assert.Equal(3, okna.Pokazane.Count);
            }
        }
    }
}

/*
 * Seeds two persons, two companies, a return and its e-declaration through the program's stored
 * procedures and links them in tFirmaKlient. It then checks the text the details pane shows for
 * the person, the company and the return. Every seeded row, including the addresses the procedures
 * made, is deleted afterwards.
 */
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// Explorer's details panes (cmpWebBrowser) over the SQL Server stand-in on 127.0.0.1,1433 and
    /// the seeded Jupiter2003: the details query's FOR XML row, made into HTML by the pane's XSL view.
    /// </summary>
    [Collection("Jupiter2003")]
    public class BrowserTests
    {
        [Fact]
        public void Details_panes_show_the_seeded_person_company_and_return()
        {
            Jupiter.Start();
            Okna okna = new Okna();
            // Procedura gives back the named output parameters in order, so k[0] is the person's
            // id and k[1] the id of its address, which the cleanup deletes.
            int[] k = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Jan", "@snazwisko", "Próbny",
                "@cplec", "m", "@snip", "123-456-78-90", "@smiejscowosc", "Kraków");
            int[] k2 = Jupiter.Procedura("spKlient", new[] { "@idkout", "@idaout" }, "@simie", "Anna", "@snazwisko", "Próbna",
                "@cplec", "k", "@smiejscowosc", "Kraków");
            int[] f2 = Jupiter.Procedura("spFirma", new[] { "@idfout", "@idaout" }, "@snazwa", "Druga Próbna S.A.",
                "@snazwaskr", "Druga Próbna", "@cformaprawna", "op");
            int[] f = Jupiter.Procedura("spFirma", new[] { "@idfout", "@idaout" }, "@snazwa", "Próbna Spółka z o.o.",
                "@snazwaskr", "Próbna Sp.", "@snip", "987-654-32-10", "@cformaprawna", "op");
            int r = Jupiter.Procedura("spRozliczenie", new[] { "@idout" }, "@idklient", k[0], "@idfirma", -1,
                "@iskryptv", 201, "@irok", 2013, "@snazwa", "PIT-37 Próbny", "@c_charakter", "p", "@tdane", "<dane/>")[0];
            int e = Jupiter.Procedura("spEDEKLARACJA", new[] { "@idout" }, "@id_rozliczenia", r, "@sakcja", "utworz",
                "@snazwa", "PIT-37", "@tdane", "<Deklaracja/>")[0];
            try
            {
                // The send recorded here, with status 301 and reference ab12cd, is what the return
                // pane shows below.
                Jupiter.Procedura("spEDEKLARACJA", new string[0], "@id_edeklaracji", e, "@sakcja", "wyslij",
                    "@snumerreferencyjny", "ab12cd", "@istatusnumer", 301, "@sstatusopis", "Dokument w trakcie przetwarzania");
                // two persons in one relation, and the person in that relation with two companies
                Jupiter.Wykonaj("INSERT INTO tFirmaKlient (id_klient, id_firma, sPowiazanie) VALUES (@k, @f, 'właściciel'), (@k2, @f, 'właściciel'), (@k, @f2, 'właściciel')",
                    "@k", k[0], "@f", f[0], "@k2", k2[0], "@f2", f2[0]);
                cmpWebBrowser pane = new cmpWebBrowser();

                pane.ShowOsobaDetails(k[0]);
                // The pane's first control holds the rendered page as text, with cells separated
                // by tabs.
                Assert.Contains("Jan Próbny", pane.Controls[0].Text);
                Assert.Contains("Płeć\tmężczyzna", pane.Controls[0].Text);
                Assert.Contains("Próbna Sp.\t987-654-32-10\tosoba prawna\twłaściciel", pane.Controls[0].Text);
                // The second company was given no NIP, so its NIP cell is empty between two tabs,
                // and the same holds for Anna below.
                Assert.Contains("Druga Próbna\t\tosoba prawna\twłaściciel", pane.Controls[0].Text);

                pane.ShowFirmaDetails(f[0]);
                Assert.Contains("Nazwa\tPróbna Spółka z o.o.", pane.Controls[0].Text);
                Assert.Contains("Jan Próbny\t123-456-78-90\twłaściciel", pane.Controls[0].Text);
                Assert.Contains("Anna Próbna\t\twłaściciel", pane.Controls[0].Text);

                pane.ShowRozliczenieDetails(r, e);
                Assert.Contains("rozliczenie roczne", pane.Controls[0].Text);
                Assert.Contains("Składający\tJan Próbny", pane.Controls[0].Text);
                Assert.Contains("Stan\tprzetwarzana", pane.Controls[0].Text);
                Assert.Contains("Numer referencyjny\tab12cd", pane.Controls[0].Text);
                // No message box or other window may have shown while the panes loaded.
                Assert.Empty(okna.Pokazane);
            }
            finally
            {
                okna.Dispose();
                // Link rows go first, then the e-declaration before its return, and the addresses
                // last, after the persons and companies that use them.
                Jupiter.Wykonaj("DELETE FROM tFirmaKlient WHERE id_klient IN (@k, @k2); DELETE FROM tEDEKLARACJE WHERE id_rozliczenia=@r; " +
                    "DELETE FROM tRozliczenia WHERE id=@r; DELETE FROM tKlient WHERE id IN (@k, @k2); DELETE FROM tFirma WHERE id IN (@f, @f2); " +
                    "DELETE FROM tadres WHERE id IN (@ka, @fa, @k2a, @f2a)", "@k", k[0], "@r", r, "@f", f[0], "@ka", k[1], "@fa", f[1],
                    "@k2", k2[0], "@f2", f2[0], "@k2a", k2[1], "@f2a", f2[1]);
            }
        }
    }
}

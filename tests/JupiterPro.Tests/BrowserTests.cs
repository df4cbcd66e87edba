using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using JupiterPro;
using Xunit;

namespace JupiterPro.Tests
{
    public class BrowserTests
    {
        static BrowserTests()
        {
            // The program reads xsl\ beside its executable, which under the test host is the host's folder.
            string xsl = Path.Combine(Application.StartupPath, "xsl");
            Directory.CreateDirectory(xsl);
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xsl")))
                File.Copy(f, Path.Combine(xsl, Path.GetFileName(f)), true);
        }

        // The details panes: the row the details query returns FOR XML AUTO, ELEMENTS, made into
        // HTML by the pane's XSL view from xsl\ and shown in the pane's browser.
        [Theory]
        [InlineData("Osoba.xsl",
            "<klient><Imię>Jan</Imię><Nazwisko>Kowalski</Nazwisko><Płeć>mężczyzna</Płeć><NIP>123-456-78-90</NIP>" +
            "<powiazanie><sPowiazanie>właściciel</sPowiazanie><firma><sNazwa_skr>Kowalski Sp.</sNazwa_skr>" +
            "<FormaPrawna>osoba prawna</FormaPrawna></firma></powiazanie></klient>",
            "Jan Kowalski", "Płeć\tmężczyzna", "Kowalski Sp.\t\tosoba prawna\twłaściciel")]
        [InlineData("Firma.xsl",
            "<firma><NazwaSkrócona>Kowalski Sp.</NazwaSkrócona><NIP>987-654-32-10</NIP><Miejscowość>Kraków</Miejscowość>" +
            "<powiazanie><sPowiazanie>właściciel</sPowiazanie><klient><sNazwisko>Kowalski</sNazwisko><sImie>Jan</sImie></klient></powiazanie></firma>",
            "Kowalski Sp.", "NIP\t987-654-32-10", "Jan Kowalski\t\twłaściciel")]
        [InlineData("Rozliczenie.xsl",
            "<vRozliczenia><typ_rozliczenia>rozliczenie roczne</typ_rozliczenia><skladajacy>Jan Kowalski</skladajacy>" +
            "<charakter>złożenie</charakter><dtUtworzeniaEdeklaracji>2013-02-01</dtUtworzeniaEdeklaracji><iStatusNumer>200</iStatusNumer>" +
            "<sStatusOpis>Przetwarzanie dokumentu zakończone poprawnie</sStatusOpis><sNumerReferencyjny>ab12</sNumerReferencyjny>" +
            "<tTrescUPO>&lt;UPO/&gt;</tTrescUPO></vRozliczenia>",
            "Składający\tJan Kowalski", "Status\t200 - Przetwarzanie dokumentu zakończone poprawnie", "UPO\tpobrane")]
        public void DetailsPaneShowsItsViewOfTheRow(string xsl, string row, string a, string b, string c)
        {
            cmpWebBrowser pane = new cmpWebBrowser();
            string html = (string)Call(pane, "Transform", "<?xml version=\"1.0\"?>" + row, xsl);
            Call(pane, "setBrowserHtml", html);

            string shown = pane.Controls[0].Text;
            Assert.Contains(a, shown);
            Assert.Contains(b, shown);
            Assert.Contains(c, shown);
        }

        private static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }
    }
}

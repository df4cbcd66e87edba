using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// Company data by NIP through FirmaFrm's "Pobierz dane z GUS" (cmpDaneFirmy.LoadData, Paka.Services)
    /// against the GUS stand-in stubs/GUS (App.config GUSUrl, 127.0.0.1:8091) started by .ci/run.
    /// </summary>
    public class GusTests
    {
        /// <summary>Types the NIP, clicks the GUS button and returns the message boxes it showed.</summary>
        static List<string> Pobierz(string nip)
        {
            using (FirmaFrm frm = new FirmaFrm())
            using (Okna okna = new Okna())
            {
                frm.Show();
                frm.cmpDaneFirmy.nipc.Value = nip;
                ((Button)frm.Controls.Find("btnGUS", true)[0]).PerformClick();
                return okna.Pokazane;
            }
        }

        [Fact]
        public void Known_NIP_shows_the_company_from_GUS()
        {
            string dane = Pobierz("111-222-33-32").Single();
            Assert.Contains("<prefix>PL</prefix>", dane);
            Assert.Contains("<nazwa>Piekarnia Złoty Kłos Spółka z o.o.</nazwa>", dane);
            Assert.Contains("<regon>123456785</regon>", dane);
        }

        [Fact]
        public void Unknown_or_invalid_NIP_gives_no_data_found()
        {
            Assert.Equal("Nie znaleziono danych", Pobierz("3334445554").Single());
            Assert.Equal("Nie znaleziono danych", Pobierz("123").Single());
        }

        [Fact]
        public void Unreachable_service_gives_its_message()
        {
            TcpListener wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();
            // Mono's ConfigurationManager keeps the .config it read and builds AppSettings from it on each call.
            object system = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            KeyValueConfigurationElement gusUrl = ((Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system)).AppSettings.Settings["GUSUrl"];
            string url = gusUrl.Value;
            gusUrl.Value = "http://127.0.0.1:" + port + "/gus";
            try
            {
                Assert.Equal("Nie udało się pobrać danych z serwisu", Pobierz("1112223332").Single());
            }
            finally
            {
                gusUrl.Value = url;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using AxMotorXLib;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// The form engine through the program's wrapper: AxMotorX made as OknoMotoru makes it, loading
    /// motorx.ocx and the shipped scripts from beside the program; the host answers as OknoMotoru does,
    /// with SetEventResult inside the handler.
    /// </summary>
    public class MotorXTests
    {
        readonly Dictionary<string, string> odpowiedzi = new Dictionary<string, string>();
        readonly List<string> pytania = new List<string>();
        readonly List<string> bledy = new List<string>();

        AxMotorX Motor(string skrypt)
        {
            AxMotorX ax = new AxMotorX();
            ((ISupportInitialize)ax).BeginInit();
            ax.OcxState = null;
            ax.Dock = DockStyle.Fill;
            ax.EventGetExVar += (s, e) => Odpowiedz(ax, e.a_sExVar);
            ax.EventImport += (s, e) => Odpowiedz(ax, e.a_s1 + "|" + e.a_s2 + "|" + e.a_s3);
            ax.EventErrorInfo += (s, e) => { bledy.Add(e.a_sErrMsg); ax.SetEventResult(""); };
            ((ISupportInitialize)ax).EndInit();
            ax.SelectWizard("");
            Assert.Equal(1, ax.InitByFile(AppDomain.CurrentDomain.BaseDirectory + "\\skrypty\\" + skrypt, "x", null, "", ""));
            return ax;
        }

        void Odpowiedz(AxMotorX ax, string pytanie)
        {
            pytania.Add(pytanie);
            string r;
            ax.SetEventResult(odpowiedzi.TryGetValue(pytanie, out r) ? r : "");
        }

        static string Pole(string xml, string nazwa)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectSingleNode("//var[@name='" + nazwa + "']").InnerText;
        }

        static void Wpisz(Control c, string pole, string wartosc)
        {
            foreach (Control d in c.Controls)
            {
                if (d is TextBox && (string)d.Tag == pole) d.Text = wartosc;
                Wpisz(d, pole, wartosc);
            }
        }

        [Fact]
        public void InitByFile_PytaHostaOPola_IDaneWracajaPrzezOpenUserData()
        {
            odpowiedzi["firmaNIP"] = "5261040828";
            odpowiedzi["OkresOD"] = "01-03-2013";
            odpowiedzi["do_przeniesienia"] = "20,50";
            AxMotorX ax = Motor("vat7_2013.xml");
            Assert.Equal(new[] { "OkresOD", "OkresDO", "Okres_Rodzaj", "Miesiac", "Kwartal", "OkresRok", "firmaNIP" }, pytania.GetRange(0, 7));
            Assert.Contains("do_przeniesienia", pytania);
            string dane = ax.GetUserData();
            Assert.Equal("5261040828", Pole(dane, "nip"));
            Assert.Equal("20.50", Pole(dane, "przeniesienie"));
            Assert.Equal("End", new XmlDocument { InnerXml = dane }.SelectSingleNode("rozl[@name='VAT-7']/wizpgqueue/pgref[2]/@name").Value);
            Assert.NotEqual(0, ax.IsModified(-1));

            odpowiedzi.Clear();
            AxMotorX drugi = Motor("vat7_2013.xml");
            Assert.Equal(1, drugi.OpenUserData(dane));
            Assert.Equal(dane, drugi.GetUserData());
        }

        [Fact]
        public void WartosciWpisaneWWidoku_PrzeliczajaEksport()
        {
            odpowiedzi["do_przeniesienia"] = "20";
            AxMotorX ax = Motor("vat7_2013.xml");
            ax.SetModified(3, 0);
            Wpisz(ax, "sprzedaz", "1000");
            Wpisz(ax, "naliczony", "100");
            Assert.Equal(1, ax.IsModified(-1));
            Assert.Equal(1, ax.SaveUserData());
            string eksport = ax.GetExport();
            Assert.Equal("110.00", Pole(eksport, "exdo_zaplaty"));
            Assert.Equal("0.00", Pole(eksport, "exdo_przeniesienia"));
            Assert.Equal("p", Pole(eksport, "korekta"));
            Wpisz(ax, "naliczony", "300,5");
            Wpisz(ax, "fCel_zlozenia", "2");
            eksport = ax.GetExport();
            Assert.Equal("90.50", Pole(eksport, "exdo_przeniesienia"));
            Assert.Equal("k", Pole(eksport, "korekta"));
            Assert.Equal("300.50", Pole(ax.GetUserData(), "naliczony"));
        }

        [Fact]
        public void SeriaResetIDalej_PobieraDaneFinansoweNaStronieEnd()
        {
            odpowiedzi["osobaNazwisko"] = "Nowak";
            AxMotorX ax = Motor("pit11_2013.xml");
            Assert.DoesNotContain("finansowe||przychod", pytania);
            odpowiedzi["osobaNazwisko"] = "Kowalski";
            odpowiedzi["finansowe||przychod"] = "5000.00";
            odpowiedzi["finansowe||koszty"] = "1335";
            ax.Reset();
            ax.GoNextWizardPage();
            Assert.True(pytania.IndexOf("seria") < pytania.IndexOf("finansowe||przychod"));
            string dane = ax.GetUserData();
            Assert.Equal("Kowalski", Pole(dane, "nazwisko"));
            Assert.Equal("3665.00", Pole(dane, "dochod"));
            Assert.Contains("<pgref name=\"End\" />", dane);
            Assert.Equal("5000.00", Pole(ax.GetExport(), "exPrzychod"));
        }

        [Fact]
        public void PrintEx_ZapisujeWypelnionyFormularzDoPliku()
        {
            string katalog = Path.Combine(Path.GetTempPath(), "motorx_test_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MOTORX_PRINT_DIR", katalog);
            try
            {
                odpowiedzi["osobaImie"] = "Jan";
                AxMotorX ax = Motor("roczne_2013.xml");
                Assert.Equal(1, ax.PrintEx(2, "", ""));
                Assert.Contains("Imię: Jan", File.ReadAllText(Directory.GetFiles(katalog)[0]));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MOTORX_PRINT_DIR", null);
            }
        }

        [Fact]
        public void NieczytelnyPlikLubDane_EventErrorInfoIZero()
        {
            AxMotorX ax = Motor("pit8c_2013.xml");
            Assert.Equal(0, ax.OpenUserData(""));
            Assert.True(bledy[0].IndexOf("data not compatible with current engine") > 0);
            Assert.Equal(0, ax.InitByFile(AppDomain.CurrentDomain.BaseDirectory + "\\skrypty\\rozliczenie_pomoc_2013.xml", null, null, "", ""));
            Assert.Equal(2, bledy.Count);
            string[] wersja = ax.GetMotorVersion().Split('.');
            Assert.Equal(4, wersja.Length);
            Array.ForEach(wersja, v => int.Parse(v));
        }
    }
}

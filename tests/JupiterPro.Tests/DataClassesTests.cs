/*
 * Saves persons and companies through KlientData and FirmaData, reads them back by id, and checks
 * the fields the program derives from them. These are the province and tax office names, the
 * digits-only NIP in the engine tokens, the owner's data and the company a person belongs to. Tax
 * office lookups and the UPO read from a stored e-declaration are checked the same way. xUnit
 * makes a new instance for each test, so every test starts the program and ends with the check
 * that no message box showed.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using DBAccess;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>
    /// The person/company records, the tax office data and the return's UPO as the program reads
    /// and writes them, against the SQL Server stand-in over the seeded Jupiter2003. Rows a test
    /// adds are removed.
    /// </summary>
    [Collection("Jupiter2003")]
    public class DataClassesTests : IDisposable
    {
        readonly Okna okna = new Okna();

        public DataClassesTests()
        {
            Jupiter.Start();
        }

        // A message box (HandleException) is closed and kept: none may show.
        public void Dispose()
        {
            okna.Dispose();
            // Fails the test if any window was recorded while it ran.
            Assert.Empty(okna.Pokazane);
        }

        static KlientData Osoba(string imie, string pesel)
        {
            KlientData k = new KlientData();
            k.sImie = imie; k.sNazwisko = "Testowy"; k.sPesel = pesel; k.sNIP = "123-456-32-18";
            k.cIdentyfikatorPodatkowy = 'p'; k.cPlec = 'm'; k.sDataUrodz = "15-03-1980";
            k.sUlica = "Polna"; k.sDom = "5"; k.sMiejscowosc = "Kraków"; k.sKodpocztowy = "30-552";
            k.idWojew = 6; k.sKraj = "POLSKA"; k.sKodKraju = "PL"; k.sKodUS = "1207";
            // Saving a new record gives it its database id, so an id above zero shows the insert
            // happened.
            k.SetDbData();
            Assert.True(k.Id > 0);
            return k;
        }

        static void Usun(string tabela, int id)
        {
            // Link rows in tFirmaKlient are deleted before the record itself, by id_klient or
            // id_firma depending on the table.
            Jupiter.Wykonaj("DELETE FROM tFirmaKlient WHERE id_" + (tabela == "tKlient" ? "klient" : "firma") + "=@id; " +
                "DELETE FROM " + tabela + " WHERE id=@id", "@id", id);
        }

        [Fact]
        public void Person_saved_is_read_back_with_address_office_and_engine_tokens()
        {
            int id = Osoba("Jan", "80031512345").Id;
            try
            {
                KlientData k = new KlientData(id);
                Assert.Equal("Jan", k.sImie);
                Assert.Equal("15-03-1980", k.sDataUrodz);
                Assert.Equal('p', k.cIdentyfikatorPodatkowy);
                Assert.Equal("Polna", k.sUlica);
                // idWojew 6 is read back as the province name, and code 1207 as the place and the
                // office name joined by a space.
                Assert.Equal("małopolskie", k.sWojew);
                Assert.Equal("Kraków Urząd Skarbowy Kraków-Podgórze", k.sUS);
                // The engine token keeps only the NIP's digits, so 123-456-32-18 becomes
                // 1234563218, and a token the record lacks gives null.
                Assert.Equal("1234563218", k.gev_podatnik["podatnik_nip"]);
                Assert.Null(k.gev_podatnik["podatnik_nieznany"]);
                // -1 means the person belongs to no company.
                Assert.Equal(-1, k.CheckFirma());
                k.sUlica = "Leśna";
                k.SetDbData();
                // Saving a record that already has an id updates it in place and keeps the same
                // id.
                Assert.Equal(id, k.Id);
                Assert.Equal("Leśna", new KlientData(id).sUlica);
            }
            finally
            {
                Usun("tKlient", id);
            }
        }

        [Fact]
        public void Company_keeps_its_linked_persons_and_owner_and_deleting_hides_them_from_the_lists()
        {
            KlientData wlasciciel = Osoba("Adam", "80031500001");
            KlientData pracownik = Osoba("Ewa", "80031500002");
            FirmaData f = new FirmaData();
            f.sNazwa = "Testowa Sp. z o.o."; f.sNazwaSkr = "Testowa"; f.sNIP = "526-000-12-46"; f.sFormaPrawna = "dg";
            f.sMiejscowosc = "Warszawa"; f.idWojew = 7; f.sKodUS = "1471";
            f.klienci_baza = new ArrayList {
                new Klient_base(wlasciciel.Id, "Adam", "Testowy", "", "80031500001", "p", "właściciel"),
                new Klient_base(pracownik.Id, "Ewa", "Testowy", "", "80031500002", "p", "pracownik") };
            f.SetDbData();
            try
            {
                FirmaData g = new FirmaData(f.Id);
                Assert.Equal("Testowa", g.sNazwaSkr);
                Assert.Equal("dg", g.sFormaPrawna);
                Assert.Equal("5260001246", g.gev_platnik["platnik_nip"]);
                Assert.Equal(2, g.klienci_baza.Count);
                // The owner's data come from the person linked with the role właściciel.
                Assert.Equal(wlasciciel.Id.ToString(), g.dane_wlasciciela["firmaWlascicielId"]);
                Assert.Equal("Adam", g.dane_wlasciciela["firmaWlascicielImie"]);
                Assert.NotEqual(-1, g.idAdres_w);
                Assert.Equal(f.Id, new KlientData(pracownik.Id).CheckFirma());

                WybierzFirme wf = new WybierzFirme();
                wf.IdOsoby = pracownik.Id;
                // With pelna false, the list holds just the companies linked with IdOsoby, and
                // each item is tagged with the company's id.
                wf.pelna = false;
                wf.GetDbList();
                Assert.Equal(new object[] { f.Id }, wf.listView1.Items.Cast<ListViewItem>().Select(i => i.Tag).ToArray());

                pracownik.DeleteKlient(pracownik.Id.ToString());
                // Deleting the employee leaves only the owner linked to the company.
                Assert.Single(new FirmaData(f.Id).klienci_baza);
                g.DeleteFirma();
                wf.GetDbList();
                Assert.Empty(wf.listView1.Items);
                // After the company is deleted it is gone from the list, and the owner no longer
                // belongs to it.
                Assert.Equal(-1, new KlientData(wlasciciel.Id).CheckFirma());
            }
            finally
            {
                // The rows are deleted by id even after the program's own deletes, which the test
                // checks only through the lists.
                Usun("tFirma", f.Id);
                Usun("tKlient", wlasciciel.Id);
                Usun("tKlient", pracownik.Id);
            }
        }

        [Fact]
        public void Tax_office_data_and_accounts_are_read_for_a_code()
        {
            Urzedy urz = new Urzedy();
            urz.GetDaneUrzedu("1471");
            urz.GetRachunkiUrzedu("1471");
            Assert.Equal("Urząd Skarbowy Warszawa-Mokotów", urz.dane_urzedu["us_nazwa"]);
            Assert.Equal("ul. Postępu 10", urz.dane_urzedu["us_adres_ulica_dom"]);
            Assert.Equal("10 1010 1010 0000 0000 0000 1471", urz.dane_urzedu["us_rachunek_pit"]);
            Assert.Equal("Izba Skarbowa w Warszawie", urz.dane_urzedu["usIzbaSkarbowa"]);
            Assert.Equal("02-676", urz.dane_urzedu_old["usKod"]);
            Assert.Equal("10 1010 1010 0000 0000 0002 1471", urz.rachunki_urzedu["VAT"]);
            // An empty code leaves no office data.
            urz.GetDaneUrzedu("");
            Assert.Empty(urz.dane_urzedu);
        }

        [Fact]
        public void Upo_value_is_read_back_for_a_return_with_a_stored_upo()
        {
            SqlConnection cn = Wspolne.GetConnection();
            // A return that is needed only as the parent of the e-declaration row inserted next.
            int id = Jupiter.Rozliczenie(-1, "UPO test", "<rozl/>");
            try
            {
                Jupiter.Wykonaj("INSERT INTO tEDEKLARACJE (id_rozliczenia, sId_edekl, sStatusElfina, sNazwa, cTrybRoboczy, tTrescUPO) " +
                    "VALUES (@id, 'PIT37', 'złożona', 'PIT-37', 't', @upo)", "@id", id, "@upo",
                    "<Potwierdzenie xmlns=\"http://e-deklaracje.mf.gov.pl/Repozytorium/Definicje/UPO.xsd\">" +
                    "<NumerReferencyjny>0a1b2c3d</NumerReferencyjny><DataWplyniecia>2013-04-30T10:00:00</DataWplyniecia></Potwierdzenie>");

                Paka.Rozliczenie rozl = new Paka.Rozliczenie(id.ToString(), cn);
                Assert.True(rozl.IsReady());
                // A null name takes the UPO of any declaration, PIT-37 matches the row's sNazwa,
                // and PIT-36, which has no row, gives an empty string.
                Assert.Equal("0a1b2c3d", rozl.GetUpoVal(null, "NumerReferencyjny"));
                Assert.Equal("2013-04-30T10:00:00", rozl.GetUpoVal("PIT-37", "DataWplyniecia"));
                Assert.Equal("", rozl.GetUpoVal("PIT-36", "NumerReferencyjny"));
                // The saved XML groups the UPO under the declaration's sId_edekl code, PIT37, not
                // under its name.
                Assert.Contains("0a1b2c3d", rozl.XmlSaveElement.SelectSingleNode("Edeklaracja[@kod='PIT37']/Wysylki/Robocza/UPO").InnerText);
                // No return has id -5, so it is not ready.
                Assert.False(new Paka.Rozliczenie("-5", cn).IsReady());
            }
            finally
            {
                Jupiter.UsunRozliczenie(id);
            }
        }
    }
}

/*
 * Turns each token name asked for by the form engine into a string value. The values cover
 * taxpayer and firm details, tax office data, fields of archived returns, the MF and OPP
 * selections, period dates, attachments and receipt values. Each call first sets klient.Id and
 * firma.Id from the picker overrides or the engine window, then passes the name through a long run
 * of prefix and exact-name checks. Several checks can match the same name, and a later one
 * overwrites the earlier result. Where the needed taxpayer or firm is missing, the call returns
 * early with whatever it has so far. Some tokens show dialogs, change overrides or window ids,
 * load archives, save engine data, or prepare seria for Import.
 */
namespace JupiterPro
{
	using System;
	using System.Windows.Forms;
	using DBAccess;

    // Metoda GetExVar zwraca wartości potrzebne środowisku dynamicznemu w
    // sytuacjach wykonania działań w arkuszu dokumentu rozliczeniowego,
    // gdy zajdzie konieczność odwołania się do danych "zewnętrznych"

    /* Pobranie Id podatnika i Id firmy

        Sa dwa sposoby pobrania Id, pierwszy jest domyślny, drugi ustawiany przez zdarzenia
        wywoływane za pomocą przycisków (wybór osoby, wybór firmy).

        Domyślne pobranie Id podatnika jako Explorer.OknoMotoru.IdKlienta i analogicznie
        Id firmy jako Explorer.OknoMotoru.IdFirmy.

        Alternatywne pobranie Id podatnika (gdy zdarzenie ma przypisany przycisk wyboru osoby)
        jako alt_klient_id i analogicznie Id firmy alt_firma_id.
    */

    public partial class MotorEvents
    {
        /// <summary>
        /// Tokens read klient and firma as set at the top of this call. A token that changes an
        /// override, or calls Dane_firmy, affects later tokens and not itself.
        /// </summary>
        public string GetExVar(string event_name)
        {
            // For example, after "osoba" picks person 42, alt_klient_id is 42 and every person
            // token uses 42. That lasts until "osoba" or "wlasciciel" clears the override back to
            // -1.
            klient.Id = alt_klient_id == -1 ? Explorer.OknoMotoru.IdKlienta : alt_klient_id;
            firma.Id = alt_firma_id == -1 ? Explorer.OknoMotoru.IdFirmy : alt_firma_id;
            
            string retVal = "";

            // "jpiVER" also matches the jpi prefix below. With a taxpayer it falls to that
            // switch's default, which is also "2". Without one, that block returns early with the
            // "2" already set.
            if ( event_name.Equals("jpiVER") )
            {
                retVal = "2";
            }

            // dokumenty standardowe
			#region info o podatniku
			if (event_name.Length > 9 && event_name.Substring(0, 9).ToLower() == "podatnik_")
			{
                if (klient.Id == -1)
                {
                    return retVal;
                }
                // This token fills the shared office form with the taxpayer's office and its
                // accounts and returns "" itself. Later us_ tokens then read from that form.
                if (event_name.ToLower() == "podatnik_us")
                {
                    if (urz == null) urz = new Urzedy();
                    urz.GetDaneUrzedu(klient.sKodUS);
                    urz.GetRachunkiUrzedu(klient.sKodUS);
                }
                else
				try
				{
                    // The lookup key is the lower-cased token name. A missing key or a null entry
                    // is caught and gives "".
                    retVal = klient.gev_podatnik[event_name.ToLower()].ToString();
				}
				catch (Exception)
				{
                    retVal = "";
				}
			}
			#endregion

			#region info o sporządzającym
			// tokeny sporządzającego
			if (event_name.Length > 14 && event_name.Substring(0, 14) == "sporzadzajacy_")
			{
				// jeżeli nie ma firmy, to nie ma sporządzającego
                if (firma.Id == -1)
                {
                    return retVal;
                }
				// Only the representative's first name and surname are known here; any other
				// sporzadzajacy_ token gives "".
				switch(event_name.ToLower())
				{
					case "sporzadzajacy_imie":
                        retVal = firma.sImieReprezentant;
						break;
                    case "sporzadzajacy_nazwisko":
                        retVal = firma.sNazwiskoReprezentant;
						break;
					default:
                        retVal = "";
						break;
				}
			}
			#endregion

			#region info o płatniku
			// This works like the podatnik_ block but for the firm, and the values are trimmed.
			if (event_name.Length > 8 && event_name.Substring(0, 8).ToLower() == "platnik_")
			{
				if (firma.Id == -1)
				{
                    return retVal;
				}
                // Loads the firm's office and accounts into the shared form for later us_ tokens.
                if (event_name.ToLower() == "platnik_us")
                {
                    if (urz == null) urz = new Urzedy();
                    urz.GetDaneUrzedu(firma.sKodUS);
                    urz.GetRachunkiUrzedu(firma.sKodUS);
                }
                else
				{
                    retVal = firma.gev_platnik[event_name.ToLower()].ToString().Trim();
				}
			}
			#endregion

			#region organ podatkowy (US)
			// Only us_adres_miejscowosc opens the office dialog. Every other us_ token reads what
			// the shared form holds from that dialog or from an earlier podatnik_us, platnik_us,
			// osobaus or firmaus load. If the dialog is cancelled, that token gives "".
			if (event_name.Length > 2 && event_name.Substring(0, 3).ToLower() == "us_")
			{
                if (urz == null) urz = new Urzedy();

				switch (event_name.ToLower())
				{
					case "us_adres_miejscowosc":
                        if (urz.ShowDialog() != DialogResult.OK) break;
                        retVal = urz.dane_urzedu.ContainsKey( "us_adres_miejscowosc" ) ? urz.dane_urzedu[ "us_adres_miejscowosc" ].ToString() : "";
                        break;
                    case "us_kod":
                        retVal = urz.dane_urzedu.ContainsKey( "us_kod" ) ? urz.dane_urzedu[ "us_kod" ].ToString() : "";
                        break;
                    case "us_nazwa":
                        retVal = urz.dane_urzedu.ContainsKey( "us_nazwa" ) ? urz.dane_urzedu[ "us_nazwa" ].ToString() : "";
                        break;
                    case "us_kod_naczelnika":
                        retVal = urz.dane_urzedu.ContainsKey( "us_kod_naczelnika" ) ? urz.dane_urzedu[ "us_kod_naczelnika" ].ToString() : "";
                        break;
                    case "us_adres_ulica_dom":
                        retVal = urz.dane_urzedu.ContainsKey( "us_adres_ulica_dom" ) ? urz.dane_urzedu[ "us_adres_ulica_dom" ].ToString() : "";
                        break;
                    case "us_adres_kod":
                        retVal = urz.dane_urzedu.ContainsKey( "us_adres_kod" ) ? urz.dane_urzedu[ "us_adres_kod" ].ToString() : "";
                        break;
                    case "us_rachunek_pit":
                        retVal = urz.dane_urzedu.ContainsKey( "us_rachunek_pit" ) ? urz.dane_urzedu[ "us_rachunek_pit" ].ToString() : "";
                        break;
                    case "us_adres_wojewodztwo":
                        retVal = urz.dane_urzedu.ContainsKey( "us_adres_wojewodztwo" ) ? urz.dane_urzedu[ "us_adres_wojewodztwo" ].ToString() : "";
                        break;
                    case "us_adres_poczta":
                        retVal = urz.dane_urzedu.ContainsKey( "us_adres_poczta" ) ? urz.dane_urzedu[ "us_adres_poczta" ].ToString() : "";
                        break;
                    case "us_rachunek_cit":
                        // The CIT and VAT accounts come from the accounts dictionary, not from the
                        // office data.
                        retVal = urz.rachunki_urzedu.ContainsKey( "CIT" ) ? urz.rachunki_urzedu[ "CIT" ].ToString() : "";
                        break;
                    case "us_rachunek_vat":
                        retVal = urz.rachunki_urzedu.ContainsKey( "VAT" ) ? urz.rachunki_urzedu[ "VAT" ].ToString() : "";
                        break;
                    default:
                        retVal = "";
                        break;
                }
            }
            // These are the older "us" tokens without an underscore, read from the dane_urzedu_old
            // dictionary. A cancelled usMiejscowosc dialog falls through to the last branch, which
            // returns the place kept from the earlier selection.
            if (event_name.Length >= 2 && event_name.Substring(0, 2) == "us" && event_name.Substring(0, 3) != "us_" )
            {
                if( urz == null ) urz = new Urzedy();

                if (event_name == "usMiejscowosc" && urz.ShowDialog() == DialogResult.OK)
                {
                    retVal = urz.dane_urzedu_old.ContainsKey("usMiejscowosc") ? urz.dane_urzedu_old["usMiejscowosc"].ToString() : "";
                }
                else
                if (event_name.Length > 10 && event_name.Substring(0, 10) == "usRachunek")
                {
                    // The text after "usRachunek" is the account key, so "usRachunekVAT" reads the
                    // key "VAT".
                    retVal = urz.rachunki_urzedu.ContainsKey(event_name.Substring(10)) ? urz.rachunki_urzedu[event_name.Substring(10)].ToString() : "";
                }
                else
                {
                    retVal = urz.dane_urzedu_old.ContainsKey(event_name) ? urz.dane_urzedu_old[event_name].ToString() : "";
                }
            }
			#endregion

            // Decides whose record the edit form opens. With no person override and a firm loaded,
            // it uses the firm owner's id. Otherwise, if the firm id is zero or more, it takes the
            // override even when that is -1. If neither applies, the id set at the top is kept.
            if (event_name == "zmien_idp_podatnika")
            {
                if (alt_klient_id == -1 && firma.Id > 0)
                {
                    klient.Id = Int32.Parse(firma.dane_wlasciciela["firmaWlascicielId"].ToString());
                }
                else if (firma.Id >= 0)
                {
                    klient.Id = alt_klient_id;
                }

                KlientFrm zmien_klienta = new KlientFrm();
                zmien_klienta.cmpDaneKlienta.idKlient = klient.Id;
                // Only an OK reloads the record from the database. The result is the
                // tax-identifier type, upper-cased, and "" if the form was cancelled.
                if (zmien_klienta.ShowDialog() == DialogResult.OK)
                {
                    klient.GetDbData();
                    retVal = klient.cIdentyfikatorPodatkowy.ToString().ToUpper();
                }
                zmien_klienta.Dispose();
			}

			#region JupiterXML3
			// pozostałe tokeny
			if (event_name.Length >= 3 && event_name.Substring(0, 3)=="jpi")
			{   
                if (klient.Id == -1)
                {
                    return retVal;
                }
                switch (event_name)
                {
                    case "jpiFirstName":
                        retVal = klient.sImie;
                        break;
                    case "jpiName":
                        retVal = klient.sNazwisko;
                        break; 
                    case "jpiRodowe":
                        retVal = klient.sNazwiskoRodowe;
                        break; 
                    case "jpiImieOjca":
                        retVal = klient.sImieOjca;
                        break; 
                    case "jpiImieMatki":
                        retVal = klient.sImieMatki;
                        break; 
                    // NIP is split into four parts. A 13-character form with dashes,
                    // "123-456-78-90", and a 10-digit form, "1234567890", both give "123", "456",
                    // "78" and "90" for parts 1 to 4. Any other length gives "".
                    case "jpiNIP1":
                        if (klient.sNIP.Length == 13)
                        {
                            retVal = klient.sNIP.Substring(0, 3);
                        }
                        else if (klient.sNIP.Length == 10)
                        {
                            retVal = klient.sNIP.Substring(0, 3);
                        }
                        else
                        {
                            retVal = "";
                        }
                        break;
                    case "jpiNIP2":
                        if (klient.sNIP.Length == 13)
                        {
                            retVal = klient.sNIP.Substring(4, 3);
                        }
                        else if (klient.sNIP.Length == 10)
                        {
                            retVal = klient.sNIP.Substring(3, 3);
                        }
                        else
                        {
                            retVal = "";
                        }
                        break;
                    case "jpiNIP3":
                        if (klient.sNIP.Length == 13)
                        {
                            retVal = klient.sNIP.Substring(8, 2);
                        }
                        else if (klient.sNIP.Length == 10)
                        {
                            retVal = klient.sNIP.Substring(6, 2);
                        }
                        else
                        {
                            retVal = "";
                        }
                        break;
                    case "jpiNIP4":
                        if (klient.sNIP.Length == 13)
                        {
                            retVal = klient.sNIP.Substring(11, 2);
                        }
                        else if (klient.sNIP.Length == 10)
                        {
                            retVal = klient.sNIP.Substring(8, 2);
                        }
                        else
                        {
                            retVal = "";
                        }
                        break;
                    case "jpiPesel":
                        retVal = klient.sPesel;
                        break;
                    case "jpiDokument":
                        retVal = klient.sRodzajDokumentu;
                        break;
                    case "jpiNrDokument":
                        retVal = klient.sNumerDokumentu;
                        break;
                    case "jpiDataUrodz":
                        retVal = klient.sDataUrodz;
                        break;
                    case "jpiMscUrodz":
                        retVal = klient.sMiejsceUrodz;
                        break;
                    case "jpiObywatelstwo":
                        retVal = klient.sObywatelstwo;
                        break;
                    case "jpiPlec":
                        retVal = Convert.ToString(klient.cPlec);
                        break;
                    default:
                        retVal = "2";
                        break;
                }
			}
			#endregion

			#region Info o osobie zależnej
			// Clears the person override and returns "0" unless the picker ends with OK, which
			// gives "1". With a firm loaded, the picker lists that firm's people and the choice is
			// also written to the window's IdKlienta. Without a firm, it starts from the current
			// person and only the override is set.
			if (event_name == "osoba")
			{
                alt_klient_id = -1;
                retVal = "0";
                if (firma.Id > 0)
				{
					if (wybierz_osobe == null) wybierz_osobe=new WybierzOsobe();
                    wybierz_osobe.IdFirmy = firma.Id;

					bool pelna = true;

                    // The full list is shown unless any person linked to the firm has powiazanie
                    // "pracownik".
                    foreach (Klient_base k in firma.klienci_baza)
					{
                        if (k.powiazanie == "pracownik")
                        {
                            pelna = false;
                            break;
                        }
					}

					wybierz_osobe.pelna = pelna;

					wybierz_osobe.GetDbList();
					if (DialogResult.OK == wybierz_osobe.ShowDialog())
					{
                        alt_klient_id = wybierz_osobe.IdOsoby;
                        Explorer.OknoMotoru.IdKlienta = wybierz_osobe.IdOsoby;
                        retVal = "1";
					}
				}
                else
                {
					if (wybierz_osobe == null) wybierz_osobe=new WybierzOsobe();
                    wybierz_osobe.IdOsoby = klient.Id;

					wybierz_osobe.GetDbList();
					if (DialogResult.OK == wybierz_osobe.ShowDialog())
					{
                        alt_klient_id = wybierz_osobe.IdOsoby;
                        retVal = "1";
					}
                }
			}
			#endregion

			#region Info o właścicielu firmy
			// Every linked person with powiazanie "właściciel" is checked and the loop does not
			// stop, so the last one becomes the override. With none, the result is "0" and the
			// window ids are used.
			if (event_name == "wlasciciel")
			{
                alt_klient_id = -1;
                retVal = "0";
                foreach (Klient_base kb in firma.klienci_baza)
                {
                    if (kb.powiazanie == "właściciel")
                    {
                        alt_klient_id = kb.id;
                        retVal = "1";
                    }
                }
            }
			#endregion

			#region Tokeny osoby zależnej
			// This also matches the "osobaIndywidualne" token handled further on; with a taxpayer
			// loaded it first gets "2" here and is overwritten later, and without one it goes on to
			// that handler.
			if (event_name.Length > 5 && event_name.Substring(0, 5) == "osoba")
			{
                // osobaIndywidualne skips this early return, so with no taxpayer it still reaches
                // its own handler further down.
                if (klient.Id == -1 && event_name != "osobaIndywidualne")
                {
                    return retVal;
                }
                switch (event_name)
                {
                    case "osobaImie":
                        retVal = klient.sImie;
                        break;
                    case "osobaNazwisko":
                        retVal = klient.sNazwisko;
                        break;
                    case "osobaRodowe":
                        retVal = klient.sNazwiskoRodowe;
                        break;
                    case "osobaImieOjca":
                        retVal = klient.sImieOjca;
                        break;
                    case "osobaImieMatki":
                        retVal = klient.sImieMatki;
                        break;
                    case "osobaNIP1":
                        if (klient.sNIP.Length == 13)
                        {
                            retVal = klient.sNIP.Substring(0, 3);
                        }
                        else if (klient.sNIP.Length == 10)
                        {
                            retVal = klient.sNIP.Substring(0, 3);
                        }
                        else
                        {
                            retVal = "";
                        }
                        break;
                    case "osobaNIP2":
                        if (klient.sNIP.Length == 13)
                        {
                            retVal = klient.sNIP.Substring(4, 3);
                        }
                        else if (klient.sNIP.Length == 10)
                        {
                            retVal = klient.sNIP.Substring(3, 3);
                        }
                        else
                        {
                            retVal = "";
                        }
                        break;
                    case "osobaNIP3":
                        if (klient.sNIP.Length == 13)
                        {
                            retVal = klient.sNIP.Substring(8, 2);
                        }
                        else if (klient.sNIP.Length == 10)
                        {
                            retVal = klient.sNIP.Substring(6, 2);
                        }
                        else
                        {
                            retVal = "";
                        }
                        break;
                    case "osobaNIP4":
                        if (klient.sNIP.Length == 13)
                        {
                            retVal = klient.sNIP.Substring(11, 2);
                        }
                        else if (klient.sNIP.Length == 10)
                        {
                            retVal = klient.sNIP.Substring(8, 2);
                        }
                        else
                        {
                            retVal = "";
                        }
                        break;
                    case "osobaPesel":
                        retVal = klient.sPesel;
                        break;
                    case "osobaDataUrodzenia":
                        retVal = klient.sDataUrodz;
                        break;
                    case "osobaMiejsceUrodzenia":
                        retVal = klient.sMiejsceUrodz;
                        break;
                    case "osobaObywatelstwo":
                        retVal = klient.sObywatelstwo;
                        break;
                    case "osobaPlec":
                        retVal = Convert.ToString(klient.cPlec);
                        break;
                    case "osobaDokumentRodzaj":
                        retVal = klient.sRodzajDokumentu;
                        break;
                    case "osobaDokumentNumer":
                        retVal = klient.sNumerDokumentu;
                        break;
                    // Each osobaus token reloads the taxpayer's office into the shared form. A
                    // later us_ token then reads this office, not one picked earlier.
                    case "osobausKodUS":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_kod") ? urz.dane_urzedu["us_kod"].ToString() : "";
                        break;
                    case "osobausNazwa":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_nazwa") ? urz.dane_urzedu["us_nazwa"].ToString() : "";
                        break;
                    case "osobausKodNaczelnika":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_kod_naczelnika") ? urz.dane_urzedu["us_kod_naczelnika"].ToString() : "";
                        break;
                    case "osobausIzbaSkarbowa":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        // The key is the token without "osoba", that is "usIzbaSkarbowa", in the
                        // office data.
                        retVal = urz.dane_urzedu.ContainsKey(event_name.Substring(5)) ? urz.dane_urzedu[event_name.Substring(5)].ToString() : "";
                        break;
                    case "osobausUlica":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_ulica_dom") ? urz.dane_urzedu["us_adres_ulica_dom"].ToString() : "";
                        break;
                    case "osobausKod":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_kod") ? urz.dane_urzedu["us_adres_kod"].ToString() : "";
                        break;
                    case "osobausMiejscowosc":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_miejscowosc") ? urz.dane_urzedu["us_adres_miejscowosc"].ToString() : "";
                        break;
                    case "osobausWojewodztwo":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_wojewodztwo") ? urz.dane_urzedu["us_adres_wojewodztwo"].ToString() : "";
                        break;
                    case "osobausPoczta":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_poczta") ? urz.dane_urzedu["us_adres_poczta"].ToString() : "";
                        break;
                    case "osobausRachunek":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(klient.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_rachunek_pit") ? urz.dane_urzedu["us_rachunek_pit"].ToString() : "";
                        break;
                    case "osobaAdresUlica":
                        retVal = klient.sUlica;
                        break;
                    case "osobaAdresDom":
                        retVal = klient.sDom;
                        break;
                    case "osobaAdresLokal":
                        retVal = klient.sLokal;
                        break;
                    case "osobaAdresMiejscowosc":
                        retVal = klient.sMiejscowosc;
                        break;
                    case "osobaAdresKod":
                        retVal = klient.sKodpocztowy;
                        break;
                    case "osobaAdresPoczta":
                        retVal = klient.sPoczta;
                        break;
                    case "osobaAdresPowiat":
                        retVal = klient.sPowiat;
                        break;
                    case "osobaAdresGmina":
                        retVal = klient.sGmina;
                        break;
                    case "osobaAdresWojewodztwo":
                        retVal = klient.sWojew;
                        break;
                    case "osobaAdresKraj":
                        retVal = klient.sKraj;
                        break;
                    case "osobaAdresKodKraj":
                        retVal = klient.sKodKraju;
                        break;
                    case "osobaAdresTelefon":
                        retVal = klient.sTelefon;
                        break;
                    case "osobaAdresFaks":
                        retVal = klient.sFaks;
                        break;
                    case "osobaAdresEmail":
                        retVal = klient.sEmail;
                        break;
                    case "osobaIdNIP":
                        // Gives "1" when the tax-identifier type is 'n', and "0" for any other
                        // type.
                        retVal = klient.cIdentyfikatorPodatkowy.Equals( 'n' ) ? "1" : "0";
                        break;
                    // Unknown osoba tokens give "2". osobaIndywidualne also lands here and is
                    // overwritten further down.
                    default:
                        retVal = "2";
                        break;
				}
			}
			#endregion

			#region Info o firmie
			// Clears the firm override and returns "0" unless a firm is chosen. The two blocks
			// below are independent, so with both a firm and a person loaded, a second choice can
			// replace the first.
			if (event_name == "firma")
			{
                alt_firma_id = -1;
                retVal = "0";
                if (firma.Id > 0)
				{
					if (wybierz_firme == null) wybierz_firme=new WybierzFirme();
                    wybierz_firme.IdFirmy = firma.Id;
					wybierz_firme.GetDbList();
					if (DialogResult.OK == wybierz_firme.ShowDialog())
					{
                        alt_firma_id = wybierz_firme.IdFirmy;
                        retVal = "1";
					}
				}
                if (klient.Id > 0)
                {
                    // A person linked to exactly one firm gets that firm with no dialog. Otherwise
                    // a picker opens for that person, with the full list when the person has no
                    // linked firms.
                    if (klient.firmy_baza.Count == 1)
                    {
                        alt_firma_id = ((Firma_base)klient.firmy_baza[0]).id;
                        retVal = "1";
                    }
                    else
                    {
                        if (wybierz_firme == null) wybierz_firme = new WybierzFirme();
                        wybierz_firme.IdOsoby = klient.Id;
                        wybierz_firme.pelna = klient.firmy_baza.Count == 0;
                        wybierz_firme.GetDbList();
                        if (DialogResult.OK == wybierz_firme.ShowDialog())
                        {
                            alt_firma_id = wybierz_firme.IdFirmy;
                            retVal = "1";
                        }
                    }
                }
			}
			// The firmaWlasciciel tokens also enter this switch and get "2" from its default, and
			// the next block then overwrites that. With no firm, every one of them ends here with
			// "".
			if (event_name.Length > 5 && event_name.Substring(0, 5) == "firma")
			{
                if (firma.Id == -1)
                {
                    return retVal;
                }
                switch (event_name)
                {
                    case "firmaFormaPrawna":
                        // The legal form code "sp" gives "1", "op" gives "2", and anything else
                        // gives "0".
                        if (firma.sFormaPrawna == "sp")
                        {
                            retVal = "1";
                        }
                        else if (firma.sFormaPrawna == "op")
                        {
                            retVal = "2";
                        }
                        else
                        {
                            retVal = "0";
                        }
                        break;
                    case "firmaNazwaSkrocona":
                        retVal = firma.sNazwaSkr;
                        break;
                    case "firmaNazwaPelna":
                        retVal = firma.sNazwa;
                        break;
                    case "firmaNIP":
                        // Dashes are removed, so "123-456-78-90" becomes "1234567890".
                        retVal = firma.sNIP.Replace("-", "");
                        break;
                    case "firmaRegon":
                        retVal = firma.sREGON;
                        break;
                    case "firmaReprezentantImie":
                        retVal = firma.sImieReprezentant;
                        break;
                    case "firmaReprezentantNazwisko":
                        retVal = firma.sNazwiskoReprezentant;
                        break;
                    case "firmausKodUS":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_kod") ? urz.dane_urzedu["us_kod"].ToString() : "";
                        break;
                    case "firmausNazwa":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_nazwa") ? urz.dane_urzedu["us_nazwa"].ToString() : "";
                        break;
                    case "firmausKodNaczelnika":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_kod_naczelnika") ? urz.dane_urzedu["us_kod_naczelnika"].ToString() : "";
                        break;
                    // The key is the token without "firma", that is "usIzbaSkarbowa".
                    case "firmausIzbaSkarbowa":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey(event_name.Substring(5)) ? urz.dane_urzedu[event_name.Substring(5)].ToString() : "";
                        break;
                    case "firmausUlica":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_ulica_dom") ? urz.dane_urzedu["us_adres_ulica_dom"].ToString() : "";
                        break;
                    case "firmausKod":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_kod") ? urz.dane_urzedu["us_adres_kod"].ToString() : "";
                        break;
                    case "firmausMiejscowosc":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_miejscowosc") ? urz.dane_urzedu["us_adres_miejscowosc"].ToString() : "";
                        break;
                    case "firmausWojewodztwo":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_wojewodztwo") ? urz.dane_urzedu["us_adres_wojewodztwo"].ToString() : "";
                        break;
                    case "firmausPoczta":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_adres_poczta") ? urz.dane_urzedu["us_adres_poczta"].ToString() : "";
                        break;
                    // Only the token spelled exactly like this reads the firm office's PIT
                    // account.
                    case "firmaususRachunekPIT":
                        if (urz == null) urz = new Urzedy();
                        urz.GetDaneUrzedu(firma.sKodUS);
                        retVal = urz.dane_urzedu.ContainsKey("us_rachunek_pit") ? urz.dane_urzedu["us_rachunek_pit"].ToString() : "";
                        break;
                    case "firmaAdresUlica":
                        retVal = firma.sUlica;
                        break;
                    case "firmaAdresDom":
                        retVal = firma.sDom;
                        break;
                    case "firmaAdresLokal":
                        retVal = firma.sLokal;
                        break;
                    case "firmaAdresMiejscowosc":
                        retVal = firma.sMiejscowosc;
                        break;
                    case "firmaAdresKod":
                        retVal = firma.sKodpocztowy;
                        break;
                    case "firmaAdresPoczta":
                        retVal = firma.sPoczta;
                        break;
                    case "firmaAdresPowiat":
                        retVal = firma.sPowiat;
                        break;
                    case "firmaAdresGmina":
                        retVal = firma.sGmina;
                        break;
                    case "firmaAdresWojewodztwo":
                        retVal = firma.sWojew;
                        break;
                    case "firmaAdresKraj":
                        retVal = firma.sKraj;
                        break;
                    case "firmaAdresKodKraj":
                        retVal = firma.sKodKraju;
                        break;
                    case "firmaAdresTelefon":
                        retVal = firma.sTelefon;
                        break;
                    case "firmaAdresFaks":
                        retVal = firma.sFaks;
                        break;
                    case "firmaAdresEmail":
                        retVal = firma.sEmail;
                        break;
                    default:
                        retVal = "2";
                        break;
                }
			}
			#endregion
			#region Tokeny firmy wlasciciela
			if (event_name.Length > 15 && event_name.Substring(0, 15) == "firmaWlasciciel")
			{
                // The full token name is the key into the firm owner's data.
                retVal = firma.dane_wlasciciela[event_name].ToString();
			}
			#endregion

			#region JupiterXML - stare tokeny
			// tokeny na starej strukturze
			if (event_name.Length >= 3 && event_name.Substring(0, 3) == "adr")
			{   
                // Older address tokens read the taxpayer's address. An unknown adr token leaves
                // "", and with no taxpayer the call ends with "".
                if (klient.Id==-1)
                {
                    return retVal;
                }
                switch (event_name)
                {
                    case "adrUlica":
                        retVal = klient.sUlica;
                        break;
                    case "adrDom":
                        retVal = klient.sDom;
                        break;
                    case "adrLokal":
                        retVal = klient.sLokal;
                        break;
                    case "adrMiejscowosc":
                        retVal = klient.sMiejscowosc;
                        break;
                    case "adrKod":
                        retVal = klient.sKodpocztowy;
                        break;
                    case "adrPoczta":
                        retVal = klient.sPoczta;
                        break;
                    case "adrPowiat":
                        retVal = klient.sPowiat;
                        break;
                    case "adrGmina":
                        retVal = klient.sGmina;
                        break;
                    case "adrKraj":
                        retVal = klient.sKraj;
                        break;
                    case "adrTelefon":
                        retVal = klient.sTelefon;
                        break;
                    case "adrFaks":
                        retVal = klient.sFaks;
                        break;
                    case "adrEmail":
                        retVal = klient.sEmail;
                        break;
                    case "adrWojewodztwo":
                        retVal = klient.sWojew;
                        break;
                    default:
                        break;
                }
			}
			// Older firm tokens; any unknown frm name falls back to the firm NIP without dashes.
			if (event_name.Length > 3 && event_name.Substring(0, 3) == "frm")
			{   
                if (firma.Id == -1)
                {
                    return retVal;
                }
                switch (event_name)
                {
                    case "frmNazwaSkr":
                        retVal = firma.sNazwaSkr;
                        break;
                    case "frmNazwa":
                        retVal = firma.sNazwa;
                        break;
                    case "frmNIP":
                        retVal = firma.sNIP.Replace("-", "");
                        break;
                    case "frmRegon":
                        retVal = firma.sREGON;
                        break;
                    default:
                        retVal = firma.sNIP.Replace("-", "");
                        break;
                }
			}

            if (event_name == "Czy_jest_firma")
            {
                if (firma.Id > 0)
                {
                    retVal = "1";
                }
                else
                {
                    retVal = "0";
                }
            }

            // Replaces firma.Id with the firm found for the taxpayer. That holds only for the rest
            // of this call, because the next call resets it at the top.
            if (event_name == "Dane_firmy")
            {
                firma.Id = klient.CheckFirma();
                if (firma.Id > 0)
                {
                    retVal = "1";
                }
                else
                {
                    retVal = "0";
                }
            }

            // tokeny dotyczące "deklaracji"
            if (event_name == "y04" || event_name == "y05" ||
                event_name == "y06" || event_name == "y07" ||
                event_name == "y08" || event_name == "y09" ||
                event_name == "y10" || event_name == "y11" ||
                event_name == "y12" || event_name == "y13" ||
				event_name == "y14" || event_name == "y15" ||
				event_name == "y16" || event_name == "y17" ||
                event_name == "y18" || event_name == "y19" ||
				event_name == "y20" || event_name == "y21" ||
				event_name == "y22" || event_name == "y23" ||
				event_name == "y24")
			{
				// An exact year token (y04 to y24) sets the window's settlement kind to 1, looks
				// up the archive, and loads it into arch_new. It returns "1" whenever an archive
				// id is found, even if the load fails and goes to the shared handler, and "0" when
				// none is found.
				Explorer.OknoMotoru.IdRodzaju = 1;
				Explorer.OknoMotoru.CheckArch();

				// id_arch is kept for the field tokens below, which read from this archive until
				// another lookup replaces it.
				id_arch = Explorer.OknoMotoru.id_arch;
				if (id_arch != "")
				{
				    arch_new = new DaneRozliczenia();
				    try
				    {
				        arch_new.Load(id_arch);
				    }
                    catch (System.Exception e)
                    {
                        Wspolne.HandleException(e);
                    }
                    retVal = "1";
				}
				else
				{
                    retVal = "0";
				}
			}
            // These are field tokens: a year prefix followed by a field name.
            if (event_name.Length > 3 && (event_name.Substring(0, 3) == "y04" || event_name.Substring(0, 3) == "y05" ||
                                       event_name.Substring(0, 3) == "y06" || event_name.Substring(0, 3) == "y07" ||
                                       event_name.Substring(0, 3) == "y08" || event_name.Substring(0, 3) == "y09" ||
                                       event_name.Substring(0, 3) == "y10" || event_name.Substring(0, 3) == "y11" ||
                                       event_name.Substring(0, 3) == "y12" || event_name.Substring(0, 3) == "y13" ||
			                           event_name.Substring(0, 3) == "y14" || event_name.Substring(0, 3) == "y15" ||
			                           event_name.Substring(0, 3) == "y16" || event_name.Substring(0, 3) == "y17" ||
                                       event_name.Substring(0, 3) == "y18" || event_name.Substring(0, 3) == "y19" ||
			                           event_name.Substring(0, 3) == "y20" || event_name.Substring(0, 3) == "y21" ||
			                           event_name.Substring(0, 3) == "y22" || event_name.Substring(0, 3) == "y23" ||
			                           event_name.Substring(0, 3) == "y24" ))
			{
				// id_arch is whatever the last lookup left, whether from a year token, pit_11 in
				// Import or do_przeniesienia. With none, the call ends with "".
				if (id_arch == "") return "";

                // The archive is loaded only if none is held, so an archive already loaded by
                // pit_11 or a year token is reused.
                if (arch_new == null)
                {
                    arch_new = new DaneRozliczenia();
				    try
				    {
				        arch_new.Load(id_arch);
				    }
                    catch (System.Exception e)
                    {
                        Wspolne.HandleException(e);
                    }
                }
                // y04 and y05 fields are read by the full token name. Later years use "ex" plus
                // the text after the year, so "y12P1" reads "exP1".
                if (
				    event_name.Substring(0, 3) == "y04" ||
                    event_name.Substring(0, 3) == "y05")
                {
                    retVal = arch_new.GetDane(event_name);
                }
                else
                {
                    retVal = arch_new.GetDane("ex" + event_name.Substring(3));
                }

                if (retVal == null)
                {
                    retVal = "";
                }
            }

            // tokeny "dedykowanej" wersji formularza zmiany miejsca zamieszkania
            #region obsługa formularza zmiany miejsca zamieszkania

            if (event_name.Length >= 2 && event_name.Substring(0, 2) == "zg")
            {
                // zgKodKraj opens the country dialog and returns its second text even when the
                // dialog is cancelled, so the last chosen value comes back. zgKraj reads the first
                // text without a dialog, so it depends on zgKodKraj having run first.
                if (kraje == null) kraje = new Kraje();

                switch (event_name)
                {
                    case "zgKodKraj":
                        if (kraje.ShowDialog() == DialogResult.OK)
                        {
                            string kod_wynik = "Wynik: " + kraje.text1 + ", " + kraje.text2;
                        }

                        retVal = kraje.text2;
                        break;

                    case "zgKraj":
                        retVal = kraje.text1;
                        break;

                    default:
                        break;
                }
            }
            #endregion

            #region obsługa formularza MF
            // wyróźnik tego dodatkowego formularza
            if (event_name.Length >= 2 && event_name.Substring(0, 2) == "MF")
            {
                // "MF" always loads a new MF file. "MF_wybor" loads one only if none is held, then
                // returns the result of WybierzMF. Every other MF token reads a field, and gives
                // "" when nothing is loaded.
                if (event_name == "MF")
                {
                    arch_mf = new DaneRozliczenia();
                    retVal = arch_mf.LoadMF().ToString();
                    // "0" from LoadMF means nothing was loaded, so the archive is dropped and
                    // later MF field tokens give "".
                    if (retVal == "0")
                    {
                        arch_mf = null;
                    }
                }
                else
                if (event_name == "MF_wybor")
                {
                    if (arch_mf == null)
                    {
                        arch_mf = new DaneRozliczenia();
                        retVal = arch_mf.LoadMF().ToString();
                        if (retVal == "0")
                        {
                            arch_mf = null;
                        }
                    }

                    if (arch_mf != null)
                    {
                        retVal = arch_mf.WybierzMF().ToString();
                    }
                }
                else
                {
                    retVal = arch_mf != null ? arch_mf.GetDaneMF(event_name) : "";
                }
            }
            #endregion

            #region obsługa formularza OPP
            // oppKRS opens the dialog and returns its first text, whether the dialog ended with OK
            // or not. oppNazwa returns the second text without a dialog, so it relies on oppKRS
            // having run. The oppDefault tokens read what Import's opp_domyslne saved, and give ""
            // if nothing was saved.
            if (event_name.Length >= 3 && event_name.Substring(0, 3) == "opp")
            {
                if (opp == null) opp = new OPP();

                switch (event_name)
                {
                    case "oppKRS":
                        if (opp.ShowDialog() == DialogResult.OK)
                        {
                            string kod_wynik = "Wynik: " + opp.text1 + ", " + opp.text2;
                        }

                        retVal = opp.text1;
                        break;
                    case "oppNazwa":
                        retVal = opp.text2;
                        break;
                    case "oppDefaultKRS":
                        retVal = GetRegValue("krs");
                        break;
                    case "oppDefaultNazwa":
                        retVal = GetRegValue("nazwa");
                        break;
                    case "oppDefaultBeneficjent":
                        retVal = GetRegValue("beneficjent");
                        break;
                    case "oppShowSelection":
                        retVal = "1";
                        break;
                    default:
                        break;
                }
            }
            #endregion

            // inne "ogólne" tokeny
            if (event_name.Length > 5 && event_name.Substring(0, 5) == "Okres" && event_name != "Okres_Rodzaj")
            {
                // Okres tokens other than Okres_Rodzaj, which has its own check below. Any other
                // Okres name keeps the earlier value.
                switch (event_name)
                {
                    case "OkresRok":
                        retVal = Explorer.OknoMotoru.DataDo.Year.ToString();
                        break;
                    case "OkresMiesiac":
                        // The month is padded with a zero, so March gives "03".
                        retVal = Explorer.OknoMotoru.DataDo.Month.ToString().PadLeft(2, '0');
                        break;
                    case "OkresKwartal":
                        retVal = Wspolne.GetQuarter(Explorer.OknoMotoru.DataDo.Month).ToString();
                        break;
                    case "OkresOD":
                        // Dates are written day-month-year, so the 5th of March gives "05-03-"
                        // followed by the four-digit year.
                        retVal = Explorer.OknoMotoru.DataOd.ToString("dd-MM-yyyy");
                        break;
                    case "OkresDO":
                        retVal = Explorer.OknoMotoru.DataDo.ToString("dd-MM-yyyy");
                        break;
                }
            }
            if (event_name == "DataKontekstowa")
            {
                retVal = Explorer.OknoMotoru.DataKontekstowa.ToString("dd-MM-yyyy");
            }
            if (event_name == "Okres_Rodzaj")
            {
                retVal = Explorer.OknoMotoru.KodOkresu;
            }
            if (event_name == "Rok")
            {
                retVal = Explorer.OknoMotoru.DataDo.Year.ToString();
            }
            if (event_name == "Miesiac")
            {
                // The month is given only for a monthly period (KodOkresu "M"), and the quarter
                // only for a quarterly one ("K"); otherwise the result is "".
                if (Explorer.OknoMotoru.KodOkresu.Equals("M"))
                {
                    try
                    {
                        retVal = Explorer.OknoMotoru.DataDo.Month.ToString().PadLeft(2, '0');
                    }
                    catch (Exception)
                    {
                        retVal = "";
                    }
                }
                else
                {
                    retVal = "";
                }
            }
            if (event_name == "Kwartal")
            {
                if (Explorer.OknoMotoru.KodOkresu.Equals("K"))
                {
                    try
                    {
                        retVal = Wspolne.GetQuarter(Explorer.OknoMotoru.DataDo.Month).ToString();
                    }
                    catch (Exception)
                    {
                        retVal = "";
                    }
                }
                else
                {
                    retVal = "";
                }
            }
            if (event_name == "DataOD")
            {
                retVal = Explorer.OknoMotoru.DataOd.ToString("dd-MM-yyyy");
            }
            if (event_name == "DataDO")
            {
                retVal = Explorer.OknoMotoru.DataDo.ToString("dd-MM-yyyy");
            }
            // The attachment name is the text after "zalacznik", trimmed, and is looked up in the
            // window's zal collection.
            if (event_name.Length > 9 && event_name.Substring(0, 9) == "zalacznik")
            {
                string zal_nazwa = event_name.Substring(9).Trim();
                string zal_val = "";

                // A name ending in "KodKraj" loses those 7 characters and returns the second '#'
                // part of the stored value. A name ending in "Kraj" loses 4 characters and returns
                // the third part. For example, "a#b#c" gives "b" or "c", and a stored "0" or null
                // gives "".
                if (zal_nazwa.EndsWith("KodKraj"))
                {
                    zal_nazwa = zal_nazwa.Remove(zal_nazwa.Length - 7, 7);
                    zal_val = Explorer.OknoMotoru.zal[zal_nazwa];

                    retVal = zal_val == "0" || zal_val == null ? "" : zal_val.Split('#')[1];
                }
                else
                {
                    if (zal_nazwa.EndsWith("Kraj") && !zal_nazwa.EndsWith("KodKraj"))
                    {
                        zal_nazwa = zal_nazwa.Remove(zal_nazwa.Length - 4, 4);
                        zal_val = Explorer.OknoMotoru.zal[zal_nazwa];

                        retVal = zal_val == "0" || zal_val == null ? "" : zal_val.Split('#')[2];
                    }
                    else
                    {
                        // With neither suffix, the stored value is returned as it is.
                        retVal = Explorer.OknoMotoru.zal[zal_nazwa];
                    }
                }

                if (retVal == null)
                {
                    retVal = "";
                }
            }

            if (event_name == "osobaIndywidualne")
            {
                // This overwrites the "2" that the osoba token block set for this name.
                retVal = Explorer.OknoMotoru.IndywidualneWspolne;
            }


            // wykorzystywany do przekazania w trakcie dzialania motora wartosci niejawnej backform
            if (event_name == "RozliczenieNowe")
            {
                retVal = Explorer.OknoMotoru.RozliczenieNowe;
            }

            if (event_name == "UkryjKreator")
            {
                // The result of hiding or showing the wizard is returned as text.
                retVal = Explorer.OknoMotoru.HideWizzard().ToString();
            }

            if (event_name == "PokazKreator")
            {
                retVal = Explorer.OknoMotoru.ShowWizzard().ToString();
            }

            if (event_name == "savemotor")
            {
                // Engine data is saved only when no return is being loaded. The token gives ""
                // either way.
                if (!Explorer.OknoMotoru.RozliczenieIsLoading)
                {
                    Explorer.OknoMotoru.MotorSaveUserData();
                    retVal = "";
                }
            }

            if (event_name == "WersjaDedykowana")
            {
                retVal = "0";
            }

            // Builds new batch data for the current taxpayer, firm, settlement kind and year, and
            // returns "". Import's "finansowe" provider reads from it, so this token must come
            // first.
            if (event_name == "seria")
            {
                seria = new RozliczenieSeryjne();

                seria.PobierzFinansowe(klient.Id, firma.Id, Explorer.OknoMotoru.IdRodzaju, Explorer.OknoMotoru.DataDo.Year);
            }

            // Any name starting with Cel_Zlozenia, including the bare name, reads "ex" plus the
            // full name from the current return's own archive. If the return has not been saved
            // yet, the result is "".
            if (event_name.Length >= 12 && event_name.Substring(0, 12) == "Cel_Zlozenia")
            {
                if (Explorer.OknoMotoru.IdRozliczenia > 0)
                {
                    // The current return's own stored values, apart from the archives other tokens
                    // keep.
                    DaneRozliczenia arch_biezace = new DaneRozliczenia();
                    try
                    {
                        arch_biezace.Load(Explorer.OknoMotoru.IdRozliczenia.ToString());
                    }
                    catch (System.Exception e)
                    {
                        Wspolne.HandleException(e);
                    }
                    // When the load fails, the archive is empty, and the read goes on regardless.
                    retVal = arch_biezace.GetDane("ex" + event_name);
                }
                else
                {
                    return retVal;
                }
            }

            // The text after "UPO_" is the receipt key. A value is read only for a saved return
            // when e-declarations exist, and errors go to the shared handler with a result of "".
            if (event_name.Length > 4 && event_name.Substring(0, 4) == "UPO_")
            {
                try
                {
                    if (Explorer.OknoMotoru.IdRozliczenia > 0 && Explorer.OknoMotoru.EdeklaracjeExist())
                    {
                        Paka.Rozliczenie rozl = new Paka.Rozliczenie(Explorer.OknoMotoru.IdRozliczenia.ToString(), Wspolne.GetConnection());

                        if (rozl.IsReady())
                        {
                            retVal = rozl.GetUpoVal(null, event_name.Substring(4));
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Wspolne.HandleException(e);
                }
            }

            // wykorzystywany do przekazania w trakcie dzialania motora wartosci niejawnej backform
            if (event_name == "Czy_Formularze_Aktywne")
            {
                if (Explorer.OknoMotoru.bCzy_Formularze_Aktywne)
                {
                    retVal = "1";
                }
                else
                {
                    retVal = "0";
                }
            }

            // The match ignores case, but the archive key is "ex" plus the token exactly as
            // passed. The lookup replaces id_arch, which the year field tokens then use.
            if (event_name.ToLower() == "do_przeniesienia")
            {
                Explorer.OknoMotoru.CheckArchVat();
                id_arch = Explorer.OknoMotoru.id_arch;

                if (id_arch != "")
                {
                    DaneRozliczenia arch_vat = new DaneRozliczenia();
                    try
                    {
                        arch_vat.Load(id_arch);
                    }
                    catch (System.Exception e)
                    {
                        Wspolne.HandleException(e);
                    }
                    // Unlike the yNN tokens this always reloads, here from the VAT archive, kept
                    // apart from the year's one; a missing value gives "0".
                    retVal = arch_vat.GetDane("ex" + event_name);

                    if (retVal == null)
                    {
                        retVal = "0";
                    }
                }
                else
                {
                    // "0" is returned when no VAT archive is found.
                    retVal = "0";
                }
            }

            if (event_name == "zaliczka_39_101")
            {
                // This token returns a fixed value that is not read from any data.
                retVal = "111";
            }
			#endregion

            // Any lookup above that returned null ends as "", so the engine never receives null.
            if (retVal == null)
            {
                retVal = "";
            }

            return retVal;
        }
    }
}

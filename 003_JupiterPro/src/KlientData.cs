/*
 * A person record is loaded, saved and soft-deleted here, with every field kept as a public string
 * or char. Setting Id (the int constructor does this) runs GetDbData, which always clears first,
 * then reads the person with address, voivodeship and tax office names in one joined query, then
 * the linked active companies, and finally copies selected fields into gev_podatnik. SetDbData
 * sends the fields back to spKlient and keeps the returned key in id. The parameterless
 * constructor only clears, so such an object has empty fields and an empty gev_podatnik until Id
 * is set.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace JupiterPro
{
    /// <summary>
    /// Holds one person (taxpayer) with the address and the companies the person is linked to. It
    /// loads the record from tKlient, tadres and tFirmaKlient, saves it through spKlient, and marks
    /// it inactive instead of deleting it.
    /// </summary>
    public class KlientData
    {
        /// <summary>
        /// Text fields hold the trimmed column value from Pole, or an empty string for NULL or a
        /// missing row; ClearData resets them all to empty.
        /// </summary>
        public string sImie;
        public string sNazwisko;
        public string sNazwiskoRodowe;
        public string sImieOjca;
        public string sImieMatki;
        public string sNIP;
        public string sPesel;
        public string sRodzajDokumentu;
        public string sNumerDokumentu;
        public string sObywatelstwo;
        /// <summary>
        /// Birth date as the engine takes it, dd-MM-yyyy.
        /// </summary>
        public string sDataUrodz;
        public string sMiejsceUrodz;
        /// <summary>
        /// cPlec comes from Znak: the first character of the stored value, or a space when it is
        /// empty.
        /// </summary>
        public char cPlec;
        /// <summary>
        /// 'n' NIP, 'p' PESEL, ' ' none.
        /// </summary>
        public char cIdentyfikatorPodatkowy;
        public string sUlica;
        public string sDom;
        public string sLokal;
        public string sMiejscowosc;
        public string sKodpocztowy;
        public string sPoczta;
        public string sPowiat;
        public string sGmina;
        /// <summary>
        /// idWojew is -1 for no voivodeship, which is also what a person without an address row
        /// gets; SetDbData sends values not above 0 as NULL.
        /// </summary>
        public int idWojew;
        /// <summary>
        /// sWojew and sUS are display names read through joins on idWojew and sKodUS; SetDbData
        /// does not send them, so they change only on the next load.
        /// </summary>
        public string sWojew;
        public string sKraj;
        public string sKodKraju;
        public string sTelefon;
        public string sFaks;
        public string sEmail;
        public string sKodUS;
        public string sUS;
        public string sKomentarz;
        /// <summary>
        /// Firma_base items, the active companies linked through tFirmaKlient.
        /// </summary>
        public ArrayList firmy_baza = new ArrayList();
        /// <summary>
        /// Lower-case podatnik_* engine tokens and their values; an unknown token gives null.
        /// </summary>
        public Hashtable gev_podatnik = new Hashtable();
        /// <summary>
        /// Not above 0 means no stored record: GetDbData stops after clearing, and SetDbData passes
        /// NULL so spKlient creates a row.
        /// </summary>
        protected int id = -1;

        /// <summary>
        /// Goes through the Id setter, so the record is read from the database at construction.
        /// </summary>
        public KlientData(int idklienta)
        {
            Id = idklienta;
        }

        public KlientData()
        {
            ClearData();
        }

        /// <summary>
        /// Field initializers have already created firmy_baza and gev_podatnik when any constructor
        /// reaches this, so the Clear calls never meet null.
        /// </summary>
        private void ClearData()
        {
            sImie = ""; sNazwisko = ""; sNazwiskoRodowe = ""; sImieOjca = ""; sImieMatki = "";
            sNIP = ""; sPesel = ""; sRodzajDokumentu = ""; sNumerDokumentu = "";
            sObywatelstwo = ""; sDataUrodz = ""; sMiejsceUrodz = "";
            cPlec = ' ';
            cIdentyfikatorPodatkowy = ' ';
            sUlica = ""; sDom = ""; sLokal = ""; sMiejscowosc = ""; sKodpocztowy = ""; sPoczta = "";
            sPowiat = ""; sGmina = ""; sWojew = ""; sKraj = ""; sKodKraju = "";
            sTelefon = ""; sFaks = ""; sEmail = ""; sKodUS = ""; sUS = ""; sKomentarz = "";
            idWojew = -1;
            firmy_baza.Clear();
            gev_podatnik.Clear();
        }

        /// <summary>
        /// Marks the person with that id inactive (cAktywny='d'); the lists show only 't'.
        /// </summary>
        public void DeleteKlient(string idklienta)
        {
            SqlConnection cs = DBAccess.Wspolne.GetConnection();
            if (cs == null)
            {
                return;
            }
            try
            {
                SqlCommand cmd = new SqlCommand("UPDATE tKlient SET cAktywny='d' WHERE id=@id", cs);
                // A non-numeric idklienta makes Convert.ToInt32 throw FormatException, which the
                // SqlException handler below does not catch.
                cmd.Parameters.AddWithValue("@id", Convert.ToInt32(idklienta));
                cmd.ExecuteNonQuery();
            }
            catch (SqlException Sqlex)
            {
                DBAccess.Wspolne.HandleException(Sqlex);
            }
        }

        /// <summary>
        /// The company the person is linked to, or -1 when there is none.
        /// </summary>
        public int CheckFirma()
        {
            if (firmy_baza.Count == 0)
            {
                return -1;
            }
            // firmy_baza is filled ordered by company id, so with links to companies 7 and 3 this
            // returns 3.
            return ((Firma_base)firmy_baza[0]).id;
        }

        internal static string Pole(SqlDataReader dr, int i)
        {
            // Any column type goes through Convert.ToString, so numbers come back as text and
            // padded char columns lose their blanks.
            return dr.IsDBNull(i) ? "" : Convert.ToString(dr.GetValue(i)).Trim();
        }

        internal static char Znak(SqlDataReader dr, int i)
        {
            string s = Pole(dr, i);
            // Example: a stored 'n' gives 'n'; NULL or a blank value gives a space, the same value
            // ClearData uses.
            return s.Length > 0 ? s[0] : ' ';
        }

        public void GetDbData()
        {
            SqlDataReader dr = null;
            // Clearing first means a failed or empty read never leaves values from a previously
            // loaded person.
            ClearData();
            if (id <= 0)
            {
                return;
            }
            SqlConnection cs = DBAccess.Wspolne.GetConnection();
            if (cs == null)
            {
                return;
            }
            try
            {
                // The reader below takes columns by position, so the select list order must stay
                // in step with the indexes 0 to 31. LEFT JOINs keep a person without an address,
                // voivodeship or tax office, whose fields then come back empty.
                SqlCommand cmd = new SqlCommand("SELECT k.sImie,k.sNazwisko,k.sNazwiskoRodowe,k.sImieOjca,k.sImieMatki,k.sNIP,k.sPESEL," +
                    "k.sRodzajDokumentu,k.sNumerDokumentu,k.sObywatelstwo,k.sDataUrodz,k.sMiejsceUrodz," +
                    "k.cPlec,k.cIdentyfikatorPodatkowy,a.sUlica,a.sDom,a.sLokal,a.sMiejscowosc,a.sKodpocztowy,a.sPoczta,a.sPowiat,a.sGmina," +
                    "a.idWojew,w.sNazwa,a.sKraj,k.sKodKraju,a.sTelefon,a.sFaks,a.sEmail,k.sKodUS,u.s_poczta+' '+u.s_nazwa,k.sKomentarz " +
                    "FROM tKlient k LEFT JOIN tadres a ON k.idAdres=a.id LEFT JOIN twojewodztwa w ON a.idWojew=w.id " +
                    "LEFT JOIN tUSK_DANE_PODSTAWOWE u ON k.sKodUS=u.s_kod_urzedu WHERE k.id=@id", cs);
                cmd.Parameters.AddWithValue("@id", id);
                dr = cmd.ExecuteReader();
                // No matching row leaves the cleared values, and the company query and
                // gev_podatnik still run with them.
                if (dr.Read())
                {
                    sImie = Pole(dr, 0); sNazwisko = Pole(dr, 1); sNazwiskoRodowe = Pole(dr, 2);
                    sImieOjca = Pole(dr, 3); sImieMatki = Pole(dr, 4); sNIP = Pole(dr, 5); sPesel = Pole(dr, 6);
                    sRodzajDokumentu = Pole(dr, 7); sNumerDokumentu = Pole(dr, 8);
                    sObywatelstwo = Pole(dr, 9); sDataUrodz = Pole(dr, 10); sMiejsceUrodz = Pole(dr, 11);
                    cPlec = Znak(dr, 12); cIdentyfikatorPodatkowy = Znak(dr, 13);
                    sUlica = Pole(dr, 14); sDom = Pole(dr, 15); sLokal = Pole(dr, 16); sMiejscowosc = Pole(dr, 17);
                    sKodpocztowy = Pole(dr, 18); sPoczta = Pole(dr, 19); sPowiat = Pole(dr, 20); sGmina = Pole(dr, 21);
                    idWojew = dr.IsDBNull(22) ? -1 : dr.GetInt32(22);
                    sWojew = Pole(dr, 23); sKraj = Pole(dr, 24); sKodKraju = Pole(dr, 25);
                    sTelefon = Pole(dr, 26); sFaks = Pole(dr, 27); sEmail = Pole(dr, 28);
                    sKodUS = Pole(dr, 29); sUS = Pole(dr, 30); sKomentarz = Pole(dr, 31);
                }
                // The first reader is closed before the second command reuses the same connection,
                // which would otherwise refuse a second open reader unless multiple active result
                // sets are enabled.
                dr.Close();
                // Inactive companies are left out, so CheckFirma can return -1 even when links
                // exist.
                cmd = new SqlCommand("SELECT f.id FROM tFirmaKlient fk JOIN tFirma f ON f.id=fk.id_firma " +
                    "WHERE fk.id_klient=@id AND f.cAktywny='t' ORDER BY f.id", cs);
                cmd.Parameters.AddWithValue("@id", id);
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    firmy_baza.Add(new Firma_base(dr.GetInt32(0)));
                }
            }
            catch (SqlException Sqlex)
            {
                // After a database error the fields keep whatever was read before it, and
                // gev_podatnik below is still filled from them.
                DBAccess.Wspolne.HandleException(Sqlex);
            }
            finally
            {
                // Closes the reader when an exception left it open; on the normal path this is
                // where the company reader gets closed.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
            // Keys are the lower-case engine token names; values are the field strings at load
            // time, so later assignments to the fields do not change them until the next
            // GetDbData.
            gev_podatnik["podatnik_imie_pierwsze"] = sImie;
            gev_podatnik["podatnik_nazwisko"] = sNazwisko;
            gev_podatnik["podatnik_nazwisko_rodowe"] = sNazwiskoRodowe;
            gev_podatnik["podatnik_imie_ojca"] = sImieOjca;
            gev_podatnik["podatnik_imie_matki"] = sImieMatki;
            gev_podatnik["podatnik_data_urodzenia"] = sDataUrodz;
            gev_podatnik["podatnik_miejsce_urodzenia"] = sMiejsceUrodz;
            gev_podatnik["podatnik_pesel"] = sPesel;
            // Hyphens are dropped: 123-456-78-90 becomes 1234567890.
            gev_podatnik["podatnik_nip"] = sNIP.Replace("-", "");
            // The char becomes an upper-case letter or an empty string: 'n' gives N, a space gives
            // an empty string after Trim.
            gev_podatnik["podatnik_identyfikator"] = cIdentyfikatorPodatkowy.ToString().Trim().ToUpper();
            gev_podatnik["podatnik_adres_kraj"] = sKraj;
            gev_podatnik["podatnik_adres_kod_kraju"] = sKodKraju;
            gev_podatnik["podatnik_adres_wojewodztwo"] = sWojew;
            gev_podatnik["podatnik_adres_powiat"] = sPowiat;
            gev_podatnik["podatnik_adres_gmina"] = sGmina;
            gev_podatnik["podatnik_adres_ulica"] = sUlica;
            gev_podatnik["podatnik_adres_nr_domu"] = sDom;
            gev_podatnik["podatnik_adres_nr_lokalu"] = sLokal;
            gev_podatnik["podatnik_adres_miejscowosc"] = sMiejscowosc;
            gev_podatnik["podatnik_adres_kod_pocztowy"] = sKodpocztowy;
            gev_podatnik["podatnik_adres_poczta"] = sPoczta;
        }

        /// <summary>
        /// Saves every field through spKlient; after an insert id holds the new key.
        /// </summary>
        public void SetDbData()
        {
            SqlConnection cs = DBAccess.Wspolne.GetConnection();
            if (cs == null)
            {
                return;
            }
            try
            {
                SqlCommand cmd = new SqlCommand("spKlient", cs);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // Any id not above 0 goes out as NULL, which is the new-person case.
                cmd.Parameters.AddWithValue("@id", id > 0 ? (object)id : DBNull.Value);
                cmd.Parameters.AddWithValue("@simie", DBAccess.Wspolne.SetSpar(sImie));
                cmd.Parameters.AddWithValue("@snazwisko", DBAccess.Wspolne.SetSpar(sNazwisko));
                cmd.Parameters.AddWithValue("@snazwiskorodowe", DBAccess.Wspolne.SetSpar(sNazwiskoRodowe));
                cmd.Parameters.AddWithValue("@simieojca", DBAccess.Wspolne.SetSpar(sImieOjca));
                cmd.Parameters.AddWithValue("@simiematki", DBAccess.Wspolne.SetSpar(sImieMatki));
                cmd.Parameters.AddWithValue("@snip", DBAccess.Wspolne.SetSpar(sNIP));
                cmd.Parameters.AddWithValue("@spesel", DBAccess.Wspolne.SetSpar(sPesel));
                cmd.Parameters.AddWithValue("@srodzajdokumentu", DBAccess.Wspolne.SetSpar(sRodzajDokumentu));
                cmd.Parameters.AddWithValue("@snumerdokumentu", DBAccess.Wspolne.SetSpar(sNumerDokumentu));
                cmd.Parameters.AddWithValue("@sobywatelstwo", DBAccess.Wspolne.SetSpar(sObywatelstwo));
                cmd.Parameters.AddWithValue("@sdataurodz", DBAccess.Wspolne.SetSpar(sDataUrodz));
                cmd.Parameters.AddWithValue("@smiejsceurodz", DBAccess.Wspolne.SetSpar(sMiejsceUrodz));
                cmd.Parameters.AddWithValue("@cplec", DBAccess.Wspolne.SetSpar(cPlec.ToString()));
                cmd.Parameters.AddWithValue("@cidentyfikatorpodatkowy", DBAccess.Wspolne.SetSpar(cIdentyfikatorPodatkowy.ToString()));
                cmd.Parameters.AddWithValue("@skodus", DBAccess.Wspolne.SetSpar(sKodUS));
                cmd.Parameters.AddWithValue("@skomentarz", DBAccess.Wspolne.SetSpar(sKomentarz));
                cmd.Parameters.AddWithValue("@sulica", DBAccess.Wspolne.SetSpar(sUlica));
                cmd.Parameters.AddWithValue("@sdom", DBAccess.Wspolne.SetSpar(sDom));
                cmd.Parameters.AddWithValue("@slokal", DBAccess.Wspolne.SetSpar(sLokal));
                cmd.Parameters.AddWithValue("@smiejscowosc", DBAccess.Wspolne.SetSpar(sMiejscowosc));
                cmd.Parameters.AddWithValue("@skodpocztowy", DBAccess.Wspolne.SetSpar(sKodpocztowy));
                cmd.Parameters.AddWithValue("@spoczta", DBAccess.Wspolne.SetSpar(sPoczta));
                cmd.Parameters.AddWithValue("@spowiat", DBAccess.Wspolne.SetSpar(sPowiat));
                cmd.Parameters.AddWithValue("@sgmina", DBAccess.Wspolne.SetSpar(sGmina));
                cmd.Parameters.AddWithValue("@skraj", DBAccess.Wspolne.SetSpar(sKraj));
                cmd.Parameters.AddWithValue("@skodkraju", DBAccess.Wspolne.SetSpar(sKodKraju));
                cmd.Parameters.AddWithValue("@stelefon", DBAccess.Wspolne.SetSpar(sTelefon));
                cmd.Parameters.AddWithValue("@sfaks", DBAccess.Wspolne.SetSpar(sFaks));
                cmd.Parameters.AddWithValue("@semail", DBAccess.Wspolne.SetSpar(sEmail));
                // 0 and -1 alike go out as NULL.
                cmd.Parameters.AddWithValue("@idwojew", idWojew > 0 ? (object)idWojew : DBNull.Value);
                // The person key comes back in the @idkout output, read after ExecuteNonQuery.
                SqlParameter mypkout = cmd.Parameters.Add("@idkout", System.Data.SqlDbType.Int);
                mypkout.Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add("@idaout", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                // id is set on the field, not through Id, so no reload runs and firmy_baza and
                // gev_podatnik keep their earlier content.
                id = Convert.ToInt32(mypkout.Value);
            }
            catch (SqlException Sqlex)
            {
                DBAccess.Wspolne.HandleException(Sqlex);
            }
        }

        /// <summary>
        /// Setting Id reloads the record; -1 clears it without touching the database.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                // The field is set before GetDbData because that method reads id; assigning the
                // same value again re-reads the record.
                id = value;
                GetDbData();
            }
        }
    }
}

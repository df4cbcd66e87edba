/*
 * Keeps one company record in public fields and moves it between those fields and the database.
 * Setting Id, or using the int constructor, runs GetDbData: it clears everything, reads the
 * company with names joined from twojewodztwa and tUSK_DANE_PODSTAWOWE, lists the active linked
 * persons, then fills gev_platnik and dane_wlasciciela, loading the owner through KlientData.
 * SetDbData writes the fields back through spFirma and replaces the link rows in one transaction.
 * DeleteFirma only changes cAktywny, so the row and its links remain. Every method gets its
 * connection from DBAccess.Wspolne.GetConnection and does nothing when that returns null.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace JupiterPro
{
    /// <summary>
    /// Holds one company (payer) with its address, its linked persons and its owner. It loads the
    /// record from tFirma, tadres and tFirmaKlient, saves it through spFirma together with the
    /// links, and marks it inactive instead of deleting it.
    /// </summary>
    public class FirmaData
    {
        public string sNazwa;
        public string sNazwaSkr;
        public string sNIP;
        public string sREGON;
        /// <summary>
        /// "dg", "sp", "op"; null when the legal form is not set.
        /// </summary>
        public string sFormaPrawna;
        /// <summary>
        /// Read as one character: 'f' maps platnik_rodzaj to "1", and any other value, including
        /// the blank default, maps to "2".
        /// </summary>
        public char cRodzaj;
        public string sImie;
        public string sNazwisko;
        public string sDataUrodz;
        public string sImieReprezentant;
        public string sNazwiskoReprezentant;
        public string sKomentarz;
        public string sKodUS;
        /// <summary>
        /// Built in SQL as s_poczta and s_nazwa joined by a space. It is only read here: SetDbData
        /// sends sKodUS, not this field.
        /// </summary>
        public string sUS;
        public string sUlica;
        public string sDom;
        public string sLokal;
        public string sMiejscowosc;
        public string sKodpocztowy;
        public string sPoczta;
        public string sPowiat;
        public string sGmina;
        /// <summary>
        /// Key into twojewodztwa; -1 when the address has none. Any value not above 0 is saved as
        /// NULL.
        /// </summary>
        public int idWojew;
        /// <summary>
        /// Name joined from twojewodztwa for display and tokens. SetDbData does not send it, only
        /// idWojew.
        /// </summary>
        public string sWojew;
        public string sKraj;
        public string sKodKraju;
        public string sTelefon;
        public string sFaks;
        public string sEmail;
        /// <summary>
        /// Address of the owner ("właściciel"); -1 when no owner is linked.
        /// </summary>
        public int idAdres_w;
        /// <summary>
        /// Klient_base items, the active persons linked through tFirmaKlient. SetDbData writes the
        /// list back as a whole.
        /// </summary>
        public ArrayList klienci_baza = new ArrayList();
        /// <summary>
        /// Lower-case platnik_* engine tokens and their values.
        /// </summary>
        public Hashtable gev_platnik = new Hashtable();
        /// <summary>
        /// The owner's data under the firmaWlasciciel* engine tokens; firmaWlascicielId is -1
        /// without an owner.
        /// </summary>
        public Hashtable dane_wlasciciela = new Hashtable();
        protected int id = -1;

        /// <summary>
        /// Loads immediately through the Id setter; an id of 0 or less just leaves cleared fields.
        /// </summary>
        public FirmaData(int idfirmy)
        {
            Id = idfirmy;
        }

        public FirmaData()
        {
            ClearData();
        }

        /// <summary>
        /// Resets every field before a load, so a company with no row or a failed read keeps
        /// nothing from the previous one. klienci_baza gets a new list instead of Clear, so a list
        /// handed out earlier keeps its items; the two hashtables are cleared in place.
        /// </summary>
        private void ClearData()
        {
            sNazwa = ""; sNazwaSkr = ""; sNIP = ""; sREGON = ""; sFormaPrawna = null;
            cRodzaj = ' ';
            sImie = ""; sNazwisko = ""; sDataUrodz = "";
            sImieReprezentant = ""; sNazwiskoReprezentant = ""; sKomentarz = ""; sKodUS = ""; sUS = "";
            sUlica = ""; sDom = ""; sLokal = ""; sMiejscowosc = ""; sKodpocztowy = ""; sPoczta = "";
            sPowiat = ""; sGmina = ""; sWojew = ""; sKraj = ""; sKodKraju = "";
            sTelefon = ""; sFaks = ""; sEmail = "";
            idWojew = -1;
            idAdres_w = -1;
            klienci_baza = new ArrayList();
            gev_platnik.Clear();
            dane_wlasciciela.Clear();
        }

        /// <summary>
        /// Marks the current company inactive (cAktywny='d'); nothing happens for an unsaved one.
        /// </summary>
        public void DeleteFirma()
        {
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
                // Only the flag changes; the tFirmaKlient rows stay. GetDbData does not filter on
                // tFirma.cAktywny, so the record still loads by its id.
                SqlCommand cmd = new SqlCommand("UPDATE tFirma SET cAktywny='d' WHERE id=@id", cs);
                cmd.Parameters.AddWithValue("@id", id);
                cmd.ExecuteNonQuery();
            }
            catch (SqlException Sqlex)
            {
                // SQL errors are handed to HandleException and not rethrown from here.
                DBAccess.Wspolne.HandleException(Sqlex);
            }
        }

        protected void GetDbData()
        {
            // Declared outside the try so finally can close a reader that an exception left open.
            SqlDataReader dr = null;
            // Cleared before the id check, so setting Id to -1 empties the object without a query.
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
            int idWlasciciela = -1;
            try
            {
                // The LEFT JOINs keep the company row even without an address, voivodeship or
                // matching tax code; columns from the missing table come back NULL. With no match,
                // the joined s_poczta+' '+s_nazwa is NULL too, because + with NULL yields NULL
                // under SQL Server's default setting.
                SqlCommand cmd = new SqlCommand("SELECT f.sNazwa,f.sNazwa_skr,f.sNIP,f.sREGON,f.cFormaPrawna,f.cRodzaj,f.sImie,f.sNazwisko," +
                    "f.sDataUrodz,f.sImieReprezentant,f.sNazwiskoReprezentant,f.sKomentarz,f.sKodUS,u.s_poczta+' '+u.s_nazwa," +
                    "a.sUlica,a.sDom,a.sLokal,a.sMiejscowosc,a.sKodpocztowy,a.sPoczta,a.sPowiat,a.sGmina,a.idWojew,w.sNazwa,a.sKraj,f.sKodKraju," +
                    "a.sTelefon,a.sFaks,a.sEmail FROM tFirma f LEFT JOIN tadres a ON f.idAdres=a.id LEFT JOIN twojewodztwa w ON a.idWojew=w.id " +
                    "LEFT JOIN tUSK_DANE_PODSTAWOWE u ON f.sKodUS=u.s_kod_urzedu WHERE f.id=@id", cs);
                cmd.Parameters.AddWithValue("@id", id);
                dr = cmd.ExecuteReader();
                // With no row, the cleared values stay, yet the token tables below are still
                // filled from them.
                if (dr.Read())
                {
                    sNazwa = KlientData.Pole(dr, 0); sNazwaSkr = KlientData.Pole(dr, 1); sNIP = KlientData.Pole(dr, 2);
                    sREGON = KlientData.Pole(dr, 3);
                    // sFormaPrawna keeps null for a NULL column, matching ClearData, and SetDbData
                    // passes it on as is.
                    sFormaPrawna = dr.IsDBNull(4) ? null : KlientData.Pole(dr, 4);
                    cRodzaj = KlientData.Znak(dr, 5);
                    sImie = KlientData.Pole(dr, 6); sNazwisko = KlientData.Pole(dr, 7); sDataUrodz = KlientData.Pole(dr, 8);
                    sImieReprezentant = KlientData.Pole(dr, 9); sNazwiskoReprezentant = KlientData.Pole(dr, 10);
                    sKomentarz = KlientData.Pole(dr, 11); sKodUS = KlientData.Pole(dr, 12); sUS = KlientData.Pole(dr, 13);
                    sUlica = KlientData.Pole(dr, 14); sDom = KlientData.Pole(dr, 15); sLokal = KlientData.Pole(dr, 16);
                    sMiejscowosc = KlientData.Pole(dr, 17); sKodpocztowy = KlientData.Pole(dr, 18); sPoczta = KlientData.Pole(dr, 19);
                    sPowiat = KlientData.Pole(dr, 20); sGmina = KlientData.Pole(dr, 21);
                    // A NULL idWojew becomes -1, the same value ClearData sets.
                    idWojew = dr.IsDBNull(22) ? -1 : dr.GetInt32(22);
                    sWojew = KlientData.Pole(dr, 23); sKraj = KlientData.Pole(dr, 24); sKodKraju = KlientData.Pole(dr, 25);
                    sTelefon = KlientData.Pole(dr, 26); sFaks = KlientData.Pole(dr, 27); sEmail = KlientData.Pole(dr, 28);
                }
                // The first reader must be closed before the second command runs on the same
                // connection, since SqlConnection allows one open reader unless multiple active
                // result sets are enabled.
                dr.Close();
                // Only persons with cAktywny 't' are listed, sorted by surname and then first
                // name. Inactive persons never reach klienci_baza, so the next SetDbData drops
                // their tFirmaKlient rows.
                cmd = new SqlCommand("SELECT k.id,k.sImie,k.sNazwisko,k.sNIP,k.sPESEL,k.cIdentyfikatorPodatkowy,fk.sPowiazanie,k.idAdres " +
                    "FROM tFirmaKlient fk JOIN tKlient k ON k.id=fk.id_klient WHERE fk.id_firma=@id AND k.cAktywny='t' ORDER BY k.sNazwisko,k.sImie", cs);
                cmd.Parameters.AddWithValue("@id", id);
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // Column 7 (idAdres) is not passed to Klient_base; it is read only for the
                    // owner below.
                    Klient_base kb = new Klient_base(dr.GetInt32(0), KlientData.Pole(dr, 1), KlientData.Pole(dr, 2), KlientData.Pole(dr, 3),
                        KlientData.Pole(dr, 4), KlientData.Pole(dr, 5), KlientData.Pole(dr, 6));
                    klienci_baza.Add(kb);
                    // The owner is the link whose text is exactly "właściciel". With several such
                    // links, the last one in sort order wins; with none, idWlasciciela stays -1.
                    if (kb.powiazanie == "właściciel")
                    {
                        idWlasciciela = kb.id;
                        idAdres_w = dr.IsDBNull(7) ? -1 : dr.GetInt32(7);
                    }
                }
            }
            catch (SqlException Sqlex)
            {
                DBAccess.Wspolne.HandleException(Sqlex);
            }
            finally
            {
                // Closes the reader only if an exception left it open; the normal path has already
                // closed it.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
            // The token tables are built even after a SQL error, from whatever fields were read.
            // Dashes are removed from the NIP, so 123-456-78-90 becomes 1234567890.
            gev_platnik["platnik_nip"] = sNIP.Replace("-", "");
            gev_platnik["platnik_rodzaj"] = cRodzaj == 'f' ? "1" : "2";
            gev_platnik["platnik_nazwa"] = sNazwa;
            gev_platnik["platnik_nazwa_skrocona"] = sNazwaSkr;
            gev_platnik["platnik_regon"] = sREGON;
            gev_platnik["platnik_adres_kraj"] = sKraj;
            gev_platnik["platnik_adres_kod_kraju"] = sKodKraju;
            gev_platnik["platnik_adres_wojewodztwo"] = sWojew;
            gev_platnik["platnik_adres_powiat"] = sPowiat;
            gev_platnik["platnik_adres_gmina"] = sGmina;
            gev_platnik["platnik_adres_ulica"] = sUlica;
            gev_platnik["platnik_adres_nr_domu"] = sDom;
            gev_platnik["platnik_adres_nr_lokalu"] = sLokal;
            gev_platnik["platnik_adres_miejscowosc"] = sMiejscowosc;
            gev_platnik["platnik_adres_kod_pocztowy"] = sKodpocztowy;
            gev_platnik["platnik_adres_poczta"] = sPoczta;
            gev_platnik["platnik_adres_telefon"] = sTelefon;
            gev_platnik["platnik_adres_faks"] = sFaks;
            gev_platnik["platnik_adres_email"] = sEmail;
            // A KlientData(-1) is created when there is no owner. The firmaWlasciciel* tokens then
            // take that object's values, and firmaWlascicielId is "-1".
            KlientData w = new KlientData(idWlasciciela);
            dane_wlasciciela["firmaWlascicielId"] = idWlasciciela.ToString();
            dane_wlasciciela["firmaWlascicielImie"] = w.sImie;
            dane_wlasciciela["firmaWlascicielNazwisko"] = w.sNazwisko;
            dane_wlasciciela["firmaWlascicielNIP"] = w.sNIP.Replace("-", "");
            dane_wlasciciela["firmaWlascicielPesel"] = w.sPesel;
            dane_wlasciciela["firmaWlascicielDataUrodzenia"] = w.sDataUrodz;
            dane_wlasciciela["firmaWlascicielAdresUlica"] = w.sUlica;
            dane_wlasciciela["firmaWlascicielAdresDom"] = w.sDom;
            dane_wlasciciela["firmaWlascicielAdresLokal"] = w.sLokal;
            dane_wlasciciela["firmaWlascicielAdresMiejscowosc"] = w.sMiejscowosc;
            dane_wlasciciela["firmaWlascicielAdresKod"] = w.sKodpocztowy;
            dane_wlasciciela["firmaWlascicielAdresPoczta"] = w.sPoczta;
            dane_wlasciciela["firmaWlascicielAdresPowiat"] = w.sPowiat;
            dane_wlasciciela["firmaWlascicielAdresGmina"] = w.sGmina;
            dane_wlasciciela["firmaWlascicielAdresWojewodztwo"] = w.sWojew;
            dane_wlasciciela["firmaWlascicielAdresKraj"] = w.sKraj;
        }

        /// <summary>
        /// Saves every field through spFirma and rewrites the company's tFirmaKlient rows from
        /// klienci_baza in the same transaction; after an insert id holds the new key.
        /// </summary>
        public void SetDbData()
        {
            SqlConnection cs = DBAccess.Wspolne.GetConnection();
            if (cs == null)
            {
                return;
            }
            // The company and its links commit together; any SqlException rolls both back.
            SqlTransaction myTran = cs.BeginTransaction();
            try
            {
                SqlCommand cmd = new SqlCommand("spFirma", cs, myTran);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // An id of 0 or less is sent as NULL.
                cmd.Parameters.AddWithValue("@id", id > 0 ? (object)id : DBNull.Value);
                cmd.Parameters.AddWithValue("@snazwa", DBAccess.Wspolne.SetSpar(sNazwa));
                cmd.Parameters.AddWithValue("@snazwaskr", DBAccess.Wspolne.SetSpar(sNazwaSkr));
                cmd.Parameters.AddWithValue("@snip", DBAccess.Wspolne.SetSpar(sNIP));
                cmd.Parameters.AddWithValue("@sregon", DBAccess.Wspolne.SetSpar(sREGON));
                cmd.Parameters.AddWithValue("@cformaprawna", DBAccess.Wspolne.SetSpar(sFormaPrawna));
                // cRodzaj is sent as a one-character string; the cleared default is a space.
                cmd.Parameters.AddWithValue("@crodzaj", DBAccess.Wspolne.SetSpar(cRodzaj.ToString()));
                cmd.Parameters.AddWithValue("@simie", DBAccess.Wspolne.SetSpar(sImie));
                cmd.Parameters.AddWithValue("@snazwisko", DBAccess.Wspolne.SetSpar(sNazwisko));
                cmd.Parameters.AddWithValue("@sdataurodz", DBAccess.Wspolne.SetSpar(sDataUrodz));
                cmd.Parameters.AddWithValue("@simiereprezentant", DBAccess.Wspolne.SetSpar(sImieReprezentant));
                cmd.Parameters.AddWithValue("@snazwiskoreprezentant", DBAccess.Wspolne.SetSpar(sNazwiskoReprezentant));
                cmd.Parameters.AddWithValue("@skomentarz", DBAccess.Wspolne.SetSpar(sKomentarz));
                cmd.Parameters.AddWithValue("@skodus", DBAccess.Wspolne.SetSpar(sKodUS));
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
                // Only a positive idWojew is stored; -1 goes as NULL.
                cmd.Parameters.AddWithValue("@idwojew", idWojew > 0 ? (object)idWojew : DBNull.Value);
                SqlParameter mypkout = cmd.Parameters.Add("@idfout", System.Data.SqlDbType.Int);
                mypkout.Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add("@idaout", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                // id takes the key from @idfout, so after an insert the link rows below are
                // written under the new company's key.
                id = Convert.ToInt32(mypkout.Value);

                // Links are replaced as a whole: all rows for the company are deleted and
                // klienci_baza is inserted again. For example, a list of two persons leaves
                // exactly two rows after the save, whatever was there before, and an item removed
                // from the list loses its link.
                cmd = new SqlCommand("DELETE FROM tFirmaKlient WHERE id_firma=@id_firma", cs, myTran);
                cmd.Parameters.AddWithValue("@id_firma", id);
                cmd.ExecuteNonQuery();
                foreach (Klient_base kb in klienci_baza)
                {
                    cmd = new SqlCommand("INSERT INTO tFirmaKlient (id_klient,id_firma,sPowiazanie) VALUES (@id_klient,@id_firma,@sPowiazanie)", cs, myTran);
                    cmd.Parameters.AddWithValue("@id_klient", kb.id);
                    cmd.Parameters.AddWithValue("@id_firma", id);
                    // The link text goes through SetSpar like the company fields.
                    cmd.Parameters.AddWithValue("@sPowiazanie", DBAccess.Wspolne.SetSpar(kb.powiazanie));
                    cmd.ExecuteNonQuery();
                }
                myTran.Commit();
            }
            catch (SqlException Sqlex)
            {
                // The rollback runs before the handler, so the transaction is closed by the time
                // the error is reported.
                myTran.Rollback();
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
                // Stored before loading because GetDbData reads the field; the setter always
                // queries again, even when the value is unchanged.
                id = value;
                GetDbData();
            }
        }
    }
}

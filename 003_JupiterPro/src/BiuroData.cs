/*
 * Holds the program's single office record in public fields and moves it between those fields and
 * the database over a shared connection from DBAccess.Wspolne. Each assignment to Id runs a load,
 * including the one in the int constructor. GetDbData resets every field, finds the first active
 * row of tbiuro, reads its name and tax numbers, then fetches the linked tadres row joined to its
 * region name. SetDbData sends all fields to the spBiuro stored procedure and keeps the key it
 * returns, and DeleteBiuro marks the row inactive rather than removing it. SQL errors in all three
 * go to DBAccess.Wspolne.HandleException instead of being thrown to the caller.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace JupiterPro
{
    public class BiuroData
    {
        public string sNazwa;
        public string sNIP;
        /// <summary>
        /// Key of the linked tadres row, kept as text. An empty string means the office has no
        /// address, and GetDbData turns it into a NULL parameter.
        /// </summary>
        public string idAdres;
        public string sREGON;
        public string sUlica;
        public string sDom;
        public string sLokal;
        public string sMiejscowosc;
        public string sKodpocztowy;
        public string sPoczta;
        public string sPowiat;
        public string sGmina;
        public string sKraj;
        public string sTelefon;
        public string sFaks;
        public string sEmail;
        /// <summary>
        /// Region key. ClearData sets it to 1, and it stays 1 after a load whose address has no
        /// region, so SetDbData then sends 1 rather than NULL.
        /// </summary>
        public int idWojew;
        public string sWojew;
        protected int id = -1;

        /// <summary>
        /// Assigns through the Id property, so construction already queries the database and fills
        /// the fields.
        /// </summary>
        public BiuroData(int idbiura)
        {
            Id = idbiura;
        }

        /// <summary>
        /// Leaves every string field null rather than empty, because ClearData runs only inside
        /// GetDbData; id stays -1.
        /// </summary>
        public BiuroData()
        {
        }

        /// <summary>
        /// Uses empty strings rather than nulls, so the fields hold no nulls after a load, even
        /// when the connection is closed or a query finds nothing.
        /// </summary>
        private void ClearData()
        {
            sNazwa = "";
            sNIP = "";
            idAdres = "";
            sREGON = "";
            sUlica = "";
            sDom = "";
            sLokal = "";
            sMiejscowosc = "";
            sKodpocztowy = "";
            sPoczta = "";
            sPowiat = "";
            sGmina = "";
            sKraj = "";
            sTelefon = "";
            sFaks = "";
            sEmail = "";
            idWojew = 1;
            sWojew = "";
        }
        /// <summary>
        /// Soft delete: the row stays in tbiuro, but caktywny='d' hides it from both tbiuro queries
        /// in GetDbData. The fields and id of this object are left unchanged.
        /// </summary>
        public void DeleteBiuro()
        {
            // A record that was never loaded or saved has no key to update.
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
                // id is positive at this point, so the text appended to the statement is plain
                // digits, for example "where id=12".
                SqlCommand cmd = new SqlCommand("Update tbiuro set caktywny='d' where id="+System.Convert.ToString(id) , cs);
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.ExecuteNonQuery();
            }
            catch (SqlException Sqlex)
            {
                DBAccess.Wspolne.HandleException(Sqlex);
            }
        }
        /// <summary>
        /// Reads in three steps on one connection and closes each reader before the next
        /// ExecuteReader, because a SqlConnection without multiple active result sets allows only
        /// one open reader. The fields are cleared first, so when the connection is not open the
        /// object ends up holding only empty values.
        /// </summary>
        protected void GetDbData()
        {
            string sSQL;
            SqlCommand cmd = null;
            SqlDataReader dr = null;

            ClearData();
            if (DBAccess.Wspolne.IsConnOpen())
            {
                SqlConnection cs = DBAccess.Wspolne.GetConnection();
                if (cs == null)
                {
                    return;
                }
                try
                {
                    // The key from this query replaces whatever Id was set to: setting Id = 5
                    // while the first active row has id 2 loads row 2, and Id then reads back 2.
                    sSQL = "SELECT id FROM tbiuro where caktywny<>'d'";
                    cmd = new SqlCommand(sSQL, cs);
                    dr = cmd.ExecuteReader();
                    // Only the first active row of tbiuro is used; the office is kept as a single
                    // record. If there is none, id keeps the value it had before.
                    if (dr.Read())
                    {
                        if (!dr.IsDBNull(0))
                        {
                            id = dr.GetInt32(0);
                        }
                        else
                        {
                            // A NULL key becomes -1, which skips the two detail queries below.
                            id = -1;
                        }
                    }
                    dr.Close();
                    // Without a positive key nothing more is read, and the fields keep the empty
                    // values from ClearData.
                    if (id > 0)
                    {
                        sSQL = "SELECT sNazwa,sNip,idAdres,sRegon FROM tbiuro where caktywny<>'d' and id=" + id;
                        cmd = new SqlCommand(sSQL, cs);
                        dr = cmd.ExecuteReader();
                        if (dr.Read())
                        {
                            sNazwa = dr.GetString(0).Trim();
                            if (!dr.IsDBNull(1))
                            {
                                sNIP = dr.GetString(1);
                            }
                            if (!dr.IsDBNull(2))
                            {
                                // The address key is kept as text; the address query below takes
                                // it as a parameter.
                                idAdres = System.Convert.ToString(dr.GetInt32(2));
                            }
                            if (!dr.IsDBNull(3))
                            {
                                sREGON = dr.GetString(3);
                            }
                        }
                        dr.Close();
                        // The LEFT JOIN keeps the address row even when its region key matches no
                        // twojewodztwa row.
                        sSQL = "SELECT t.id,sUlica,sDom,sLokal,sMiejscowosc,sKodpocztowy,sPoczta,sPowiat,sGmina,sKraj,sTelefon,sFaks,sEmail,idWojew,sNazwa as sWojew FROM tadres t LEFT JOIN twojewodztwa w on t.idwojew=w.id where t.id=@idadres";
                        cmd = new SqlCommand(sSQL, cs);
                        // An office without an address key matches no address row.
                        cmd.Parameters.AddWithValue("@idadres", idAdres == "" ? (object)DBNull.Value : System.Convert.ToInt32(idAdres));
                        dr = cmd.ExecuteReader();
                        if (dr.Read())
                        {
                            // Column 0, the address key, is selected but not read. Each text
                            // column is copied only when it is not NULL; otherwise the field stays
                            // empty.
                            if (!dr.IsDBNull(1))
                            {
                                sUlica = dr.GetString(1);
                            }
                            if (!dr.IsDBNull(2))
                            {
                                sDom = dr.GetString(2);
                            }
                            if (!dr.IsDBNull(3))
                            {
                                sLokal = dr.GetString(3);
                            }
                            if (!dr.IsDBNull(4))
                            {
                                sMiejscowosc = dr.GetString(4);
                            }
                            if (!dr.IsDBNull(5))
                            {
                                sKodpocztowy = dr.GetString(5);
                            }
                            if (!dr.IsDBNull(6))
                            {
                                sPoczta = dr.GetString(6);
                            }
                            if (!dr.IsDBNull(7))
                            {
                                sPowiat = dr.GetString(7);
                            }
                            if (!dr.IsDBNull(8))
                            {
                                sGmina = dr.GetString(8);
                            }
                            if (!dr.IsDBNull(9))
                            {
                                sKraj = dr.GetString(9);
                            }
                            if (!dr.IsDBNull(10))
                            {
                                sTelefon = dr.GetString(10);
                            }
                            if (!dr.IsDBNull(11))
                            {
                                sFaks = dr.GetString(11);
                            }
                            if (!dr.IsDBNull(12))
                            {
                                sEmail = dr.GetString(12);
                            }
                            // The region name is read only together with its key. With a NULL key,
                            // idWojew stays 1 and sWojew stays empty.
                            if (!dr.IsDBNull(13))
                            {
                                idWojew = dr.GetInt32(13);
                                sWojew = dr.GetString(14);
                            }
                        }
                    }
                }
                catch (SqlException Sqlex)
                {
                    DBAccess.Wspolne.HandleException(Sqlex);
                }
                finally
                {
                    // Closes whichever reader is still open when a query throws, because the
                    // explicit Close calls above are skipped in that case.
                    if (dr != null)
                    {
                        if (!dr.IsClosed)
                        {
                            dr.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves every field in one stored procedure call. The office key and region key are sent
        /// as NULL when they are not positive, and the text fields are sent as they are.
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
                SqlCommand cmd = new SqlCommand("spBiuro", cs);
                cmd.CommandType= System.Data.CommandType.StoredProcedure;
                SqlParameter myparm = cmd.Parameters.Add("@id", System.Data.SqlDbType.Int);
                if (id>0)
                {
                    myparm.Value = id;
                }
                else
                {
                    myparm.Value = System.DBNull.Value;
                }
                myparm = cmd.Parameters.Add("@snazwa", System.Data.SqlDbType.NVarChar);
                myparm.Value = sNazwa;
                myparm = cmd.Parameters.Add("@snip", System.Data.SqlDbType.NVarChar);
                myparm.Value = sNIP;
                myparm = cmd.Parameters.Add("@sregon", System.Data.SqlDbType.NVarChar);
                myparm.Value = sREGON;
                myparm = cmd.Parameters.Add("@sulica", System.Data.SqlDbType.NVarChar);
                myparm.Value = sUlica;
                myparm = cmd.Parameters.Add("@sdom", System.Data.SqlDbType.NVarChar);
                myparm.Value = sDom;
                myparm = cmd.Parameters.Add("@slokal", System.Data.SqlDbType.NVarChar);
                myparm.Value = sLokal;
                myparm = cmd.Parameters.Add("@smiejscowosc", System.Data.SqlDbType.NVarChar);
                myparm.Value = sMiejscowosc;
                myparm = cmd.Parameters.Add("@skodpocztowy", System.Data.SqlDbType.NVarChar);
                myparm.Value = sKodpocztowy;
                myparm = cmd.Parameters.Add("@spoczta", System.Data.SqlDbType.NVarChar);
                myparm.Value = sPoczta;
                myparm = cmd.Parameters.Add("@spowiat", System.Data.SqlDbType.NVarChar);
                myparm.Value = sPowiat;
                myparm = cmd.Parameters.Add("@sgmina", System.Data.SqlDbType.NVarChar);
                myparm.Value = sGmina;
                myparm = cmd.Parameters.Add("@skraj", System.Data.SqlDbType.NVarChar);
                myparm.Value = sKraj;
                myparm = cmd.Parameters.Add("@stelefon", System.Data.SqlDbType.NVarChar);
                myparm.Value = sTelefon;
                myparm = cmd.Parameters.Add("@sfaks", System.Data.SqlDbType.NVarChar);
                myparm.Value = sFaks;
                myparm = cmd.Parameters.Add("@semail", System.Data.SqlDbType.NVarChar);
                myparm.Value = sEmail;
                myparm = cmd.Parameters.Add("@idwojew", System.Data.SqlDbType.Int);
                if (idWojew>0)
                {
                    myparm.Value = idWojew;
                }
                else
                {
                    myparm.Value = System.DBNull.Value;
                }
                // @idkout returns the office key. It is stored in id, so later saves and
                // DeleteBiuro work on the same row.
                SqlParameter mypkout = cmd.Parameters.Add("@idkout", System.Data.SqlDbType.Int);
                mypkout.Direction = System.Data.ParameterDirection.Output;
                myparm = cmd.Parameters.Add("@idaout", System.Data.SqlDbType.Int);
                myparm.Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                id = System.Convert.ToInt32(mypkout.Value);
            }
            catch (SqlException Sqlex)
            {
                DBAccess.Wspolne.HandleException(Sqlex);
            }
        }

        /// <summary>
        /// Reading returns the key last set by a load or save. Assigning reloads every field from
        /// the database, and the value read back can differ from the one assigned.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                // When tbiuro has no active row, the value set here survives the load. The detail
                // query also filters on caktywny, though, so it finds nothing and the fields stay
                // empty.
                id = value;
                GetDbData();
            }
        }

    }
}

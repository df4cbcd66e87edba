/*
 * Loads one settlement's name/value rows from the tDaneRozliczenia table into a case-insensitive
 * string dictionary and gives them back by name. Load must run first: it reads each row's type
 * code to pick the text, integer or money column. GetDane and ShowDane only read what Load has
 * stored in the shared sdExport field.
 */
namespace JupiterPro
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    public class ArchExport
    {
        /// <summary>
        /// Keyed by s_nazwa and shared by Load, GetDane and ShowDane; it starts empty, so a lookup
        /// before Load returns null.
        /// </summary>
        StringDictionary sdExport = new StringDictionary();

        public ArchExport()
        {
        }

        public void Load(string idArch)
        {
            // An empty id, like a missing connection below, returns at once and leaves the
            // dictionary unchanged.
            if (idArch == "")
            {
                return;
            }
            SqlCommand sqlCommand = null;
            SqlDataReader dataReader = null;
            SqlConnection Cnx = DBAccess.Wspolne.GetConnection();
            string svalue = "";
            string skey = "";
            string typ = "";
            if (Cnx == null)
            {
                return;
            }
            try
            {
                // Convert.ToInt32 turns idArch into a number before it is appended, so a
                // non-numeric id throws FormatException, which the SqlException handler below does
                // not catch. The integer and money columns are cast to text in SQL, so every value
                // can be read with GetString.
                String SqlQuery = "SELECT c_typ,s_nazwa,s_wartosc,cast(i_wartosc as varchar(100)) i,cast(m_wartosc as varchar(100)) m FROM tDaneRozliczenia where id_rozl=" + Convert.ToInt32(idArch);
                sqlCommand = new SqlCommand(SqlQuery, Cnx);
                dataReader = sqlCommand.ExecuteReader();
                while (dataReader.Read())
                {
                    skey = dataReader.GetString(1);
                    typ = dataReader.GetString(0);
                    // Trimming and lower-casing lets codes such as "T " or "M" still match the
                    // cases below.
                    typ = typ.Trim().ToLower();
                    switch (typ)
                    {
                        case "t":
                            if (dataReader.IsDBNull(2))
                            {
                                svalue = "";
                            }
                            else
                            {
                                svalue = dataReader.GetString(2);
                            }
                            break;
                        case "i":
                            if (dataReader.IsDBNull(3))
                            {
                                svalue = "";
                            }
                            else
                            {
                                svalue = dataReader.GetString(3);
                                // Integer and money values are trimmed and lower-cased, while text
                                // values in case "t" are kept exactly as stored.
                                svalue = svalue.Trim().ToLower();
                            }
                            break;
                        case "m":
                            if (dataReader.IsDBNull(4))
                            {
                                svalue = "";
                            }
                            else
                            {
                                svalue = dataReader.GetString(4);
                                svalue = svalue.Trim().ToLower();
                            }
                            break;
                    }
                    // A repeated s_nazwa, or calling Load again, overwrites the value; the key is
                    // stored lower-cased.
                    sdExport[skey] = svalue;
                }
            }
            catch (SqlException e)
            {
                // A database error goes to the shared handler and Load returns, keeping any rows
                // already stored before the failure.
                DBAccess.Wspolne.HandleException(e);
                return;
            }
            finally
            {
                try
                {
                    // This runs on success and on failure: it closes the reader, then detaches the
                    // command from the connection. Errors raised here are only reported, not
                    // rethrown.
                    if ((!(dataReader == null)) && (!dataReader.IsClosed))
                    {
                        dataReader.Close();
                    };
                    dataReader = null;
                    if (sqlCommand != null)
                    {
                        sqlCommand.Connection = null;
                    };
                    sqlCommand = null;
                    Cnx = null;
                }
                catch (Exception e)
                {
                    DBAccess.Wspolne.HandleException(e);
                }
            }
        }

        public string GetDane(string sid)
        {
            // The lookup ignores case, so "Total" and "total" find the same entry, and an unknown
            // name yields null.
            return sdExport[sid];
        }
        public string ShowDane()
        {
            string sD = "";                       
            // Each entry becomes one "key:value" line, in the dictionary's own order and with the
            // key lower-cased. For example, key Total with value 5 gives "total:5\n", and an empty
            // dictionary gives an empty string.
            foreach(DictionaryEntry de in sdExport)
                sD += de.Key + ":" + de.Value + "\n"; 
            return sD;
        }
    }
}

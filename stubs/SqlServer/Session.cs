// Stand-in for Microsoft SQL Server: one client connection (PRELOGIN, LOGIN7, SQL batches, RPC,
// transaction-manager requests), served on its own PostgreSQL connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Npgsql;

namespace SqlServerStandIn
{
    class Session
    {
        readonly Stream s; readonly int spid;
        int packetSize = 4096, packetId;
        NpgsqlConnection pg; string login;
        bool inTran; long tranId;
        // relation (lower case) -> its columns (lower case -> name as created)
        Dictionary<string, Dictionary<string, string>> catalog;

        public Session(Stream s, int spid) { this.s = s; this.spid = spid; }

        public void Run()
        {
            try
            {
                for (byte[] msg; (msg = Read(out int type)) != null;)
                {
                    var o = new TdsOut();
                    bool keep = true;
                    try
                    {
                        switch (type)
                        {
                            case 0x12: Prelogin(o); break;
                            case 0x10: keep = Login(new TdsIn(msg), o); break;
                            case 0x01: Batch(new TdsIn(msg), o); break;
                            case 0x03: Rpc(new TdsIn(msg), o); break;
                            case 0x0E: Tm(new TdsIn(msg), o); break;
                            case 0x06: o.Done(0xFD, TdsOut.Attn, 0, 0); break;
                        }
                    }
                    catch (SqlError e) { o.Message(true, e.Number, 16, e.Message); o.Done(0xFD, TdsOut.Error, 0, 0); }
                    catch (Exception e) when (e is not IOException)
                    {
                        Program.Log("error: " + e);
                        o = new TdsOut(); o.Message(true, 50000, 16, e.Message); o.Done(0xFD, TdsOut.Error, 0, 0);
                    }
                    Send(o);
                    if (!keep) return;
                }
            }
            finally { pg?.Dispose(); }
        }

        byte[] Read(out int type)
        {
            var body = new MemoryStream(); type = 0; byte[] h = new byte[8];
            while (true)
            {
                if (!Fill(h)) return null;
                type = h[0];
                byte[] b = new byte[(h[2] << 8 | h[3]) - 8];
                if (!Fill(b)) return null;
                body.Write(b);
                if ((h[1] & 1) != 0) return body.ToArray();
            }
        }

        bool Fill(byte[] b)
        {
            for (int n = 0, r; n < b.Length; n += r)
                if ((r = s.Read(b, n, b.Length - n)) == 0) return false;
            return true;
        }

        void Send(TdsOut o)
        {
            byte[] d = o.Ms.ToArray(); int max = packetSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, d.Length - off);
                bool last = off + n >= d.Length;
                s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, (byte)++packetId, 0 });
                s.Write(d, off, n); off += n;
            } while (off < d.Length);
            s.Flush();
        }

        void Prelogin(TdsOut o)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
            int[] len = { 6, 1, 1, 0, 1 }; int off = 5 * 5 + 1;
            for (int i = 0; i < 5; i++) { o.U8(i); o.U8(off >> 8); o.U8(off); o.U8(0); o.U8(len[i]); off += len[i]; }
            o.U8(0xFF);
            o.Bytes(new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }); o.U8(2); o.U8(0); o.U8(0);
        }

        bool Login(TdsIn r, TdsOut o)
        {
            uint ver = BitConverter.ToUInt32(r.D, 4);
            packetSize = Math.Clamp(BitConverter.ToInt32(r.D, 8), 512, 32767);
            string F(int at) { r.P = r.D[at] | r.D[at + 1] << 8; return r.Uni(r.D[at + 2] | r.D[at + 3] << 8); }
            login = F(40);
            r.P = r.D[44] | r.D[45] << 8;
            byte[] pw = r.Take((r.D[46] | r.D[47] << 8) * 2);
            for (int i = 0; i < pw.Length; i++) { int b = pw[i] ^ 0xA5; pw[i] = (byte)(b << 4 & 0xF0 | b >> 4); }
            string db = F(68); if (db == "") db = "master";
            if (!Program.CheckLogin(login, Encoding.Unicode.GetString(pw)))
            {
                o.Message(true, 18456, 14, "Login failed for user '" + login + "'."); o.Done(0xFD, TdsOut.Error, 0, 0);
                return false;
            }
            try { Open(db); }
            catch (Exception e)
            {
                bool missing = e is PostgresException pe && pe.SqlState == "3D000";
                o.Message(true, missing ? 4060 : 17, missing ? 11 : 20, missing ? "Cannot open database \"" + db + "\" requested by the login. The login failed." : "SQL Server does not exist or access denied. " + e.Message);
                o.Done(0xFD, TdsOut.Error, 0, 0);
                return false;
            }
            o.EnvChange(1, db, "master");
            o.Message(false, 5701, 0, "Changed database context to '" + db + "'.");
            o.EnvChangeBytes(7, TdsOut.Collation, new byte[0]);
            // The language is always reported as polski, whereas SQL Server reports the login's
            // default language.
            o.EnvChange(2, "polski", "");
            o.EnvChange(4, packetSize.ToString(), "4096");
            o.LoginAck(ver);
            o.Done(0xFD, 0, 0, 0);
            return true;
        }

        void Open(string db)
        {
            var b = new NpgsqlConnectionStringBuilder(Program.PgConn) { Database = db.Equals("master", StringComparison.OrdinalIgnoreCase) ? "postgres" : db, Pooling = false };
            pg?.Dispose();
            pg = new NpgsqlConnection(b.ConnectionString);
            pg.Open();
            Exec(TSql.Helpers + "; set DateStyle = 'ISO, DMY'");
            LoadCatalog();
        }

        void LoadCatalog()
        {
            catalog = new Dictionary<string, Dictionary<string, string>>();
            using var c = new NpgsqlCommand(@"select c.relname, a.attname from pg_class c join pg_namespace n on n.oid = c.relnamespace
                join pg_attribute a on a.attrelid = c.oid where n.nspname in ('public','dbo') and c.relkind in ('r','v','m','p','f')
                and a.attnum > 0 and not a.attisdropped", pg);
            using var rd = c.ExecuteReader();
            while (rd.Read())
            {
                string rel = rd.GetString(0).ToLowerInvariant();
                if (!catalog.TryGetValue(rel, out var cols)) catalog[rel] = cols = new Dictionary<string, string> { ["\0"] = rd.GetString(0) };
                cols[rd.GetString(1).ToLowerInvariant()] = rd.GetString(1);
            }
        }

        /// <summary>Spelling of a name as created, when it differs from PostgreSQL's folding, among the relations the statement names.</summary>
        Func<string, string> Names(List<Tok> t)
        {
            var map = new Dictionary<string, string>();
            foreach (Tok x in t)
                if ((x.K == K.Word || x.K == K.QId) && catalog.TryGetValue(x.T.ToLowerInvariant(), out var cols))
                    foreach (var c in cols) map.TryAdd(c.Key == "\0" ? c.Value.ToLowerInvariant() : c.Key, c.Value);
            return w => map.TryGetValue(w.ToLowerInvariant(), out string n) && n != TSql.Fold(w) ? n : null;
        }

        void Exec(string sql) { using var c = new NpgsqlCommand(sql, pg); c.ExecuteNonQuery(); }

        void Batch(TdsIn r, TdsOut o)
        {
            r.SkipAllHeaders();
            RunText(Encoding.Unicode.GetString(r.D, r.P, r.D.Length - r.P), null, o, 0xFD);
            o.Done(0xFD, 0, 0, 0);
        }

        /// <summary>Runs the statements of a batch; stops at the first error.</summary>
        void RunText(string text, Dictionary<string, object> pars, TdsOut o, int done)
        {
            foreach (var st in TSql.Split(TSql.Lex(text)))
            {
                try { Statement(TSql.Inline(st, pars), o, done); }
                catch (SqlError e)
                {
                    Program.Log("error " + e.Number + ": " + e.Message + "\nT-SQL: " + text + (e.Sql != null ? "\nPostgreSQL: " + e.Sql : ""));
                    o.Message(true, e.Number, 16, e.Message); o.Done(done, TdsOut.Error | TdsOut.More, 0, 0);
                    return;
                }
            }
        }

        void Statement(List<Tok> t, TdsOut o, int done)
        {
            string w0 = t[0].T.ToLowerInvariant(), w1 = t.Count > 1 ? t[1].T.ToLowerInvariant() : "";
            // SET and USE are acknowledged without effect, whereas SQL Server applies the option
            // or switches the database.
            if (w0 is "set" or "use") { o.Done(done, TdsOut.More, 0, 0); return; }
            if (w0 == "begin" && w1.StartsWith("tran") || w0 is "commit" or "rollback") { Tran(w0 == "begin" ? 5 : w0 == "commit" ? 7 : 8, o); o.Done(done, TdsOut.More, 0, 0); return; }
            if (w0 is "exec" or "execute")
            {
                int i = 1; var args = new List<RpcPar>();
                if (t.Count > 3 && t[1].K == K.Param && t[2].Is("=")) i = 3;
                string name = t[i].T; i++;
                while (i < t.Count && t[i].Is(".")) { name += "." + t[i + 1].T; i += 2; }
                for (; i < t.Count; i++)
                {
                    string pn = "";
                    if (t[i].K == K.Param && i + 1 < t.Count && t[i + 1].Is("=")) { pn = t[i].T; i += 2; }
                    bool neg = t[i].Is("-"); if (neg) i++;
                    object v = t[i].Is("null") ? null : t[i].K == K.Num ? (neg ? "-" : "") + t[i].T : t[i].T;
                    args.Add(new RpcPar { Name = pn, Value = v, Type = 0xE7 });
                    while (i + 1 < t.Count && !t[i + 1].Is(",")) i++;
                    i++;
                }
                Proc(name, args, o, done);
                return;
            }
            if (w0 == "alter" && w1 == "login")
            {
                int p = t.FindIndex(x => x.Is("password")), q = t.FindIndex(x => x.Is("old_password"));
                Program.SetPassword(t[2].T, q > 0 ? t[q + 2].T : null, t[p + 2].T);
                o.Done(done, TdsOut.More, 0, 0); return;
            }
            if (w0 is "backup" or "restore" && w1 == "database")
            {
                int d = t.FindIndex(x => x.Is("disk"));
                Program.BackupRestore(w0 == "backup", t[2].T, t[d + 2].T);
                if (w0 == "restore") LoadCatalog();
                o.Done(done, TdsOut.More, 0, 0); return;
            }
            bool xml = TSql.StripForXml(t);
            List<string> tables = null;
            var items = xml ? TSql.SelectList(t, out tables) : null;
            string sql = TSql.Rewrite(t, Names(t));
            Run(sql, o, done, rows =>
            {
                var x = new Col("XML_F52E2B61-18A1-11d1-B105-00805F49916B", Typ.NText);
                o.ColMetadata(new[] { x });
                o.Row(new[] { x }, new object[] { TSql.AutoXml(items, rows, tables) });
            }, xml);
        }

        /// <summary>Runs one PostgreSQL statement and sends its result; inside a transaction an error undoes only this statement.</summary>
        List<object[]> Run(string sql, TdsOut o, int done, Action<List<object[]>> xml = null, bool collect = false, bool send = true)
        {
            if (inTran) Exec("savepoint s");
            List<object[]> all = null;
            try
            {
                using var c = new NpgsqlCommand(sql, pg);
                using var rd = c.ExecuteReader();
                do
                {
                    if (rd.FieldCount == 0) continue;
                    var cols = Enumerable.Range(0, rd.FieldCount).Select(i => Column(rd, i)).ToList();
                    all = new List<object[]>();
                    bool stream = send && !collect;
                    if (stream) o.ColMetadata(cols);
                    long n = 0;
                    while (rd.Read())
                    {
                        object[] v = new object[rd.FieldCount];
                        for (int i = 0; i < v.Length; i++) v[i] = Value(rd, i);
                        if (stream) o.Row(cols, v); else all.Add(v);
                        n++;
                    }
                    if (collect && xml != null) xml(all);
                    if (send) o.Done(done, TdsOut.More | TdsOut.Count, 0xC1, collect ? 1 : n);
                    all.Insert(0, cols.Select(x => (object)x.Name).ToArray());
                } while (rd.NextResult());
                rd.Close();
                if (all == null && send) o.Done(done, TdsOut.More | TdsOut.Count, 0xC3, Math.Max(rd.RecordsAffected, 0));
                if (inTran) Exec("release savepoint s");
                return all;
            }
            catch (PostgresException e)
            {
                if (inTran) Exec("rollback to savepoint s");
                throw new SqlError(Number(e.SqlState), e.MessageText) { Sql = sql };
            }
        }

        /// <summary>
        /// Any PostgreSQL state not listed becomes error 50000, whereas SQL Server raises its own
        /// specific error number.
        /// </summary>
        static int Number(string state) => state switch
        {
            "42P01" => 208, "42703" => 207, "42601" => 102, "42883" => 195, "23505" => 2627, "23503" => 547,
            "22P02" or "22007" or "22008" => 245, "21000" => 512, "22001" => 8152, "23502" => 515, "22012" => 8134, "40P01" => 1205,
            _ => 50000
        };

        static Col Column(NpgsqlDataReader rd, int i)
        {
            Type t = rd.GetFieldType(i); string n = rd.GetName(i);
            if (t == typeof(int)) return new Col(n, Typ.Int);
            if (t == typeof(long)) return new Col(n, Typ.BigInt);
            if (t == typeof(short) || t == typeof(byte)) return new Col(n, Typ.SmallInt);
            if (t == typeof(bool)) return new Col(n, Typ.Bit);
            if (t == typeof(double)) return new Col(n, Typ.Float);
            if (t == typeof(float)) return new Col(n, Typ.Real);
            if (t == typeof(DateTime) || t == typeof(DateOnly) || t == typeof(DateTimeOffset)) return new Col(n, Typ.DateTime);
            if (t == typeof(byte[])) return new Col(n, Typ.VarBinary);
            if (t == typeof(decimal))
            {
                string d = rd.GetDataTypeName(i); int c = d.IndexOf(',');
                return new Col(n, Typ.Decimal, (byte)(c > 0 ? int.Parse(d[(c + 1)..d.IndexOf(')')]) : 4));
            }
            return new Col(n, Typ.NVarChar);
        }

        static object Value(NpgsqlDataReader rd, int i)
        {
            if (rd.IsDBNull(i)) return DBNull.Value;
            object v = rd.GetValue(i);
            return v switch
            {
                DateTime d when d.Kind == DateTimeKind.Utc => d.ToLocalTime(),
                DateOnly d => d.ToDateTime(TimeOnly.MinValue),
                DateTimeOffset d => d.LocalDateTime,
                _ => v
            };
        }

        // ---- RPC ----

        class RpcPar { public string Name; public bool Output; public object Value; public int Type, Len; }

        void Rpc(TdsIn r, TdsOut o)
        {
            r.SkipAllHeaders();
            while (r.P < r.D.Length)
            {
                int nl = r.U16();
                // Only procedure id 10 is recognised, as sp_executesql. Other ids, such as
                // sp_prepexec, are looked up under the name sp_unknown, whereas SQL Server runs
                // them.
                string name = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_unknown") : r.Uni(nl);
                r.U16();
                var pars = new List<RpcPar>();
                while (r.P < r.D.Length && r.D[r.P] != 0x80 && r.D[r.P] != 0xFF)
                {
                    var p = new RpcPar { Name = r.BVarChar() };
                    p.Output = (r.U8() & 1) != 0;
                    p.Type = r.D[r.P]; p.Len = r.D[r.P + 1];
                    p.Value = r.TypedValue();
                    pars.Add(p);
                }
                try
                {
                    if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    {
                        var d = pars.Skip(2).ToDictionary(p => p.Name.ToLowerInvariant(), p => p.Value);
                        RunText((string)pars[0].Value, d, o, 0xFF);
                        o.ReturnStatus(0);
                    }
                    else Proc(name, pars, o, 0xFF);
                }
                catch (SqlError e)
                {
                    Program.Log("error " + e.Number + ": " + e.Message + "\nRPC " + name + "(" + string.Join(", ", pars.Select(p => p.Name)) + ")" + (e.Sql != null ? "\nPostgreSQL: " + e.Sql : ""));
                    o.Message(true, e.Number, 16, e.Message);
                }
                o.Done(0xFE, r.P < r.D.Length ? TdsOut.More : 0, 0xE0, 0);
                if (r.P < r.D.Length) r.P++;
            }
        }

        /// <summary>A stored procedure: a PostgreSQL function (select * from f(a => v, ...)) or procedure (call);
        /// output parameters are read from the first row by name and echoed as sent.</summary>
        void Proc(string name, List<RpcPar> pars, TdsOut o, int done)
        {
            name = name.Split('.').Last().Trim('[', ']');
            if (name.Equals("sp_password", StringComparison.OrdinalIgnoreCase))
            {
                object P(string n, int i) => (pars.FirstOrDefault(p => p.Name.Equals(n, StringComparison.OrdinalIgnoreCase)) ?? (i < pars.Count && pars[i].Name == "" ? pars[i] : null))?.Value;
                Program.SetPassword((string)P("@loginame", 2) ?? login, (string)P("@old", 0), (string)P("@new", 1));
                o.ReturnStatus(0); return;
            }
            string kind; string[] names; char[] modes; string pgName;
            using (var c = new NpgsqlCommand(@"select p.prokind, p.proargnames, p.proargmodes, p.proname from pg_proc p join pg_namespace n on n.oid = p.pronamespace
                where n.nspname in ('public','dbo') and lower(p.proname) = lower(@n)", pg))
            {
                c.Parameters.AddWithValue("n", name);
                using var rd = c.ExecuteReader();
                if (!rd.Read()) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
                kind = rd.GetChar(0).ToString();
                names = rd.IsDBNull(1) ? new string[0] : (string[])rd.GetValue(1);
                modes = rd.IsDBNull(2) ? null : (char[])rd.GetValue(2);
                pgName = rd.GetString(3);
            }
            char Mode(int i) => modes == null ? 'i' : modes[i];
            var args = new List<string>();
            foreach (var p in pars)
            {
                if (p.Name == "") { args.Add(TSql.Literal(p.Value)); continue; }
                int i = Array.FindIndex(names, n => n.Equals(p.Name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
                if (i < 0) throw new SqlError(8145, p.Name + " is not a parameter for procedure " + name + ".");
                if (Mode(i) is 'i' or 'b' || Mode(i) == 'o' && kind == "p") args.Add("\"" + names[i] + "\" => " + TSql.Literal(Mode(i) == 'o' ? null : p.Value));
            }
            if (kind == "p")
                for (int i = 0; i < names.Length; i++)
                    if (Mode(i) == 'o' && !pars.Any(p => p.Name.TrimStart('@').Equals(names[i], StringComparison.OrdinalIgnoreCase))) args.Add("\"" + names[i] + "\" => NULL");
            string sql = (kind == "p" ? "call \"" : "select * from \"") + pgName + "\"(" + string.Join(", ", args) + ")";
            var outs = pars.Where(p => p.Output).ToList();
            var rows = Run(sql, o, done, collect: outs.Count > 0, send: outs.Count == 0);
            // The return status is always 0, whereas SQL Server sends the value the procedure
            // returned.
            o.ReturnStatus(0);
            for (int k = 0; k < pars.Count; k++)
            {
                var p = pars[k];
                if (!p.Output) continue;
                object v = p.Value;
                if (rows != null && rows.Count > 1)
                {
                    int i = Array.FindIndex(rows[0], n => ((string)n).Equals(p.Name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
                    if (i < 0 && rows[0].Length == 1 && outs.Count == 1) i = 0;
                    if (i >= 0) v = rows[1][i];
                }
                o.ReturnValue(k, p.Name, OutCol(p), v is DBNull ? null : v);
            }
        }

        static Col OutCol(RpcPar p) => p.Type switch
        {
            0x26 or 0x38 => new Col("", p.Len == 8 ? Typ.BigInt : p.Len == 2 ? Typ.SmallInt : Typ.Int),
            0x7F => new Col("", Typ.BigInt),
            0x68 or 0x32 => new Col("", Typ.Bit),
            0x6D or 0x3E => new Col("", Typ.Float),
            0x6A or 0x6C or 0x6E => new Col("", Typ.Decimal, 4),
            0x6F or 0x2A or 0x28 => new Col("", Typ.DateTime),
            0xA5 or 0xAD or 0x22 => new Col("", Typ.VarBinary),
            _ => new Col("", Typ.NVarChar)
        };

        // ---- transactions ----

        void Tm(TdsIn r, TdsOut o)
        {
            r.SkipAllHeaders();
            int req = r.U16();
            // Only begin, commit and rollback requests act. Others, such as save transaction, get
            // just a DONE, whereas SQL Server performs them.
            Tran(req, o);
            o.Done(0xFD, 0, 0, 0);
        }

        void Tran(int req, TdsOut o)
        {
            byte[] cur = BitConverter.GetBytes(tranId);
            if (req == 5)
            {
                // A second begin does not nest, and one commit or rollback ends everything. SQL
                // Server instead counts nested BEGIN TRAN in @@TRANCOUNT and commits only at the
                // outermost COMMIT.
                if (!inTran) Exec("begin");
                inTran = true;
                o.EnvChangeBytes(8, BitConverter.GetBytes(++tranId), new byte[0]);
            }
            else if (req == 7 || req == 8)
            {
                if (inTran) Exec(req == 7 ? "commit" : "rollback");
                inTran = false;
                o.EnvChangeBytes(req == 7 ? 9 : 10, new byte[0], cur);
            }
        }
    }
}

// Stand-in for Microsoft SQL Server: the TDS wire format (MS-TDS 7.x) of the requests Mono's
// System.Data.SqlClient sends and of the tokens it reads back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Column or output-parameter type as sent to the client.</summary>
    enum Typ { Int, BigInt, SmallInt, Bit, Decimal, Float, Real, DateTime, NVarChar, VarBinary, NText }

    /// <summary>
    /// Precision is always sent as 38 whatever the column was declared with, while SQL Server sends
    /// the column's declared precision, so a client always sees 38 here.
    /// </summary>
    class Col
    {
        public string Name; public Typ Typ; public byte Scale;
        public Col(string name, Typ typ, byte scale = 0) { Name = name; Typ = typ; Scale = scale; }
    }

    /// <summary>Builds the tokens of one response message.</summary>
    class TdsOut
    {
        // Polish_CI_AS: LCID 0x0415, ignore case/kana/width, sort id 0 (code page 1250).
        public static readonly byte[] Collation = { 0x15, 0x04, 0xD0, 0x00, 0x00 };
        public readonly MemoryStream Ms = new MemoryStream();

        public void U8(int v) => Ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void I32(int v) => Ms.Write(BitConverter.GetBytes(v));
        public void I64(long v) => Ms.Write(BitConverter.GetBytes(v));
        public void Bytes(byte[] b) => Ms.Write(b);
        public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        // Token with a 2-byte length: body written by f.
        void Sized(int token, Action f)
        {
            U8(token); long at = Ms.Position; U16(0); f();
            long end = Ms.Position; Ms.Position = at; U16((int)(end - at - 2)); Ms.Position = end;
        }

        public void EnvChange(int type, string nv, string ov) => Sized(0xE3, () => { U8(type); BVarChar(nv); BVarChar(ov); });
        public void EnvChangeBytes(int type, byte[] nv, byte[] ov) =>
            Sized(0xE3, () => { U8(type); U8(nv.Length); Bytes(nv); U8(ov.Length); Bytes(ov); });

        public void LoginAck(uint tdsVersion) => Sized(0xAD, () =>
        {
            U8(1); U8((int)(tdsVersion >> 24)); U8((int)(tdsVersion >> 16)); U8((int)(tdsVersion >> 8)); U8((int)tdsVersion);
            BVarChar("Microsoft SQL Server"); U8(11); U8(0); U8(0x0C); U8(0x38);
        });

        public void Message(bool error, int number, int cls, string text) => Sized(error ? 0xAA : 0xAB, () =>
        {
            // The state is always 1, the server name is always JUPITER, the procedure name is
            // empty and the line number is always 1, whereas SQL Server reports the message's real
            // state, its own server name, and the procedure and line that raised it.
            I32(number); U8(1); U8(cls); UsVarChar(text.Length > 4000 ? text.Substring(0, 4000) : text);
            BVarChar("JUPITER"); BVarChar(""); I32(1);
        });

        public const int More = 1, Error = 2, Count = 0x10, Attn = 0x20;
        public void Done(int token, int status, int curCmd, long rows) { U8(token); U16(status); U16(curCmd); I64(rows); }
        public void ReturnStatus(int v) { U8(0x79); I32(v); }

        void TypeInfo(Col c)
        {
            switch (c.Typ)
            {
                case Typ.Int: U8(0x26); U8(4); break;
                case Typ.BigInt: U8(0x26); U8(8); break;
                case Typ.SmallInt: U8(0x26); U8(2); break;
                case Typ.Bit: U8(0x68); U8(1); break;
                case Typ.Decimal: U8(0x6A); U8(17); U8(38); U8(c.Scale); break;
                case Typ.Float: U8(0x6D); U8(8); break;
                case Typ.Real: U8(0x6D); U8(4); break;
                case Typ.DateTime: U8(0x6F); U8(8); break;
                // nvarchar columns are always described as nvarchar(max), with length 0xFFFF and
                // values sent as PLP chunks, while SQL Server sends the declared length for
                // nvarchar(n) columns and plain length-prefixed values.
                case Typ.NVarChar: U8(0xE7); U16(0xFFFF); Bytes(Collation); break;
                case Typ.VarBinary: U8(0xA5); U16(0xFFFF); break;
                case Typ.NText: U8(0x63); I32(0x7FFFFFFE); Bytes(Collation); break;
            }
        }

        public void ColMetadata(IList<Col> cols)
        {
            U8(0x81); U16(cols.Count);
            foreach (Col c in cols)
            {
                // Every column gets user type 0 and the same flags, while SQL Server sets the
                // flags for each column, such as its nullability.
                I32(0); U16(c.Typ == Typ.NText ? 0x09 : 0x09); TypeInfo(c);
                // The table name of an ntext column is always "t", where SQL Server gives the
                // column's real table name.
                if (c.Typ == Typ.NText) { U8(1); UsVarChar("t"); }
                BVarChar(c.Name);
            }
        }

        public void Row(IList<Col> cols, object[] vals)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], vals[i]);
        }

        public void ReturnValue(int ordinal, string name, Col c, object v)
        {
            U8(0xAC); U16(ordinal); BVarChar(name); U8(1); I32(0); U16(0x09); TypeInfo(c); Value(c, v);
        }

        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        void Value(Col c, object v)
        {
            bool nul = v == null || v is DBNull;
            switch (c.Typ)
            {
                case Typ.Int: if (nul) U8(0); else { U8(4); I32(Convert.ToInt32(v)); } break;
                case Typ.BigInt: if (nul) U8(0); else { U8(8); I64(Convert.ToInt64(v)); } break;
                case Typ.SmallInt: if (nul) U8(0); else { U8(2); U16(Convert.ToInt16(v)); } break;
                case Typ.Bit: if (nul) U8(0); else { U8(1); U8(Convert.ToBoolean(v) ? 1 : 0); } break;
                case Typ.Float: if (nul) U8(0); else { U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); } break;
                case Typ.Real: if (nul) U8(0); else { U8(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); } break;
                case Typ.Decimal:
                    if (nul) { U8(0); break; }
                    {
                        decimal d = Math.Round(Convert.ToDecimal(v), c.Scale);
                        BigInteger n = new BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, c.Scale));
                        byte[] b = new byte[16]; n.ToByteArray(true).CopyTo(b, 0);
                        U8(17); U8(d < 0 ? 0 : 1); Bytes(b);
                    }
                    break;
                case Typ.DateTime:
                    if (nul) { U8(0); break; }
                    {
                        DateTime dt = (DateTime)v;
                        int days = (dt.Date - Base1900).Days;
                        long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        if (ticks >= 25920000) { days++; ticks = 0; }
                        U8(8); I32(days); I32((int)ticks);
                    }
                    break;
                case Typ.NVarChar: case Typ.VarBinary:
                    if (nul) { I64(-1); break; }
                    {
                        byte[] b = v as byte[] ?? Encoding.Unicode.GetBytes(Text(v));
                        I64(b.Length); if (b.Length > 0) { I32(b.Length); Bytes(b); } I32(0);
                    }
                    break;
                case Typ.NText:
                    if (nul) { U8(0); break; }
                    {
                        byte[] b = Encoding.Unicode.GetBytes(Text(v));
                        U8(16); Bytes(new byte[16]); Bytes(new byte[8]); I32(b.Length); Bytes(b);
                    }
                    break;
            }
        }

        public static string Text(object v) => v switch
        {
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff"),
            bool b => b ? "1" : "0",
            IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
            _ => v.ToString()
        };
    }

    /// <summary>Reads the fields of a request message.</summary>
    class TdsIn
    {
        public readonly byte[] D; public int P;
        static readonly Encoding Cp1250;
        static TdsIn() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); Cp1250 = Encoding.GetEncoding(1250); }
        public TdsIn(byte[] d) { D = d; }

        public int U8() => D[P++];
        public int U16() { int v = D[P] | D[P + 1] << 8; P += 2; return v; }
        public int I32() { int v = BitConverter.ToInt32(D, P); P += 4; return v; }
        public long I64() { long v = BitConverter.ToInt64(D, P); P += 8; return v; }
        public byte[] Take(int n) { byte[] b = new byte[n]; Array.Copy(D, P, b, 0, n); P += n; return b; }
        public string Uni(int chars) { string s = Encoding.Unicode.GetString(D, P, chars * 2); P += chars * 2; return s; }
        public string BVarChar() => Uni(U8());
        public void SkipAllHeaders() { if (D.Length - P >= 4) P += BitConverter.ToInt32(D, P); }

        byte[] Plp()
        {
            long total = I64(); if (total == -1) return null;
            var ms = new MemoryStream();
            for (int n; (n = I32()) != 0;) ms.Write(Take(n));
            return ms.ToArray();
        }

        static long Le(byte[] b) { long v = 0; for (int i = b.Length - 1; i >= 0; i--) v = v << 8 | b[i]; return v; }

        /// <summary>Reads TYPE_INFO and the value of one RPC parameter.</summary>
        public object TypedValue()
        {
            int t = U8(), len;
            switch (t)
            {
                case 0x30: return (long)U8();
                case 0x34: return (long)(short)U16();
                case 0x38: return (long)I32();
                case 0x7F: return I64();
                case 0x32: return U8() != 0;
                case 0x3E: return BitConverter.Int64BitsToDouble(I64());
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    U8(); len = U8(); if (len == 0) return null;
                    byte[] f = Take(len);
                    switch (t)
                    {
                        case 0x26: return len == 1 ? f[0] : len == 2 ? BitConverter.ToInt16(f) : len == 4 ? BitConverter.ToInt32(f) : (object)BitConverter.ToInt64(f);
                        case 0x68: return f[0] != 0;
                        case 0x6D: return len == 4 ? BitConverter.ToSingle(f) : BitConverter.ToDouble(f);
                        case 0x6E: return (len == 4 ? BitConverter.ToInt32(f) : (long)BitConverter.ToUInt32(f, 4) | (long)BitConverter.ToInt32(f) << 32) / 10000m;
                        case 0x6F: return len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(f)).AddMinutes(BitConverter.ToUInt16(f, 2))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(f)).AddTicks((long)Math.Round(BitConverter.ToUInt32(f, 4) * (TimeSpan.TicksPerSecond / 300.0)));
                        default: return new Guid(f);
                    }
                case 0x6A: case 0x6C:
                    {
                        U8(); U8(); int scale = U8(); len = U8(); if (len == 0) return null;
                        int sign = U8(); decimal m = (decimal)new BigInteger(Take(len - 1), true);
                        for (int i = 0; i < scale; i++) m /= 10;
                        return sign == 0 ? -m : m;
                    }
                case 0x28: case 0x29: case 0x2A: case 0x2B:
                    {
                        int scale = t == 0x28 ? 0 : U8(); len = U8(); if (len == 0) return null;
                        byte[] b = Take(len);
                        int tl = t == 0x28 ? 0 : t == 0x2B ? len - 5 : t == 0x2A ? len - 3 : len;
                        long time = tl > 0 ? Le(b[..tl]) : 0; for (int i = scale; i < 7; i++) time *= 10;
                        if (t == 0x29) return new TimeSpan(time);
                        return new DateTime(1, 1, 1).AddDays(Le(b[tl..(tl + 3)])).AddTicks(time);
                    }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                    {
                        // The five collation bytes are skipped and non-Unicode text is always
                        // decoded as code page 1250, whereas SQL Server decodes such text by the
                        // collation sent with it.
                        int max = U16(); if (t != 0xA5 && t != 0xAD) P += 5;
                        byte[] b;
                        if (max == 0xFFFF) b = Plp();
                        else { len = U16(); b = len == 0xFFFF ? null : Take(len); }
                        if (b == null) return null;
                        return t == 0xA5 || t == 0xAD ? b : (object)(t == 0xE7 || t == 0xEF ? Encoding.Unicode : Cp1250).GetString(b);
                    }
                case 0x23: case 0x63: case 0x22:
                    {
                        I32(); if (t != 0x22) P += 5;
                        len = I32(); if (len == -1) return null;
                        byte[] b = Take(len);
                        return t == 0x22 ? b : (object)(t == 0x63 ? Encoding.Unicode : Cp1250).GetString(b);
                    }
                case 0xF1:
                    if (U8() != 0) { BVarChar(); BVarChar(); Uni(U16()); }
                    { byte[] b = Plp(); return b == null ? null : Encoding.Unicode.GetString(b); }
                default: throw new NotSupportedException("TDS type 0x" + t.ToString("X2"));
            }
        }
    }
}

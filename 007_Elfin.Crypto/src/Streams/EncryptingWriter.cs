/*
 * Encrypts everything written through it with the key's encryptor. Whole 8-byte groups are passed
 * on at once, and the remainder is held back until disposal pads it and writes it out.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Elfin.Crypto.Classes;

namespace Elfin.Crypto.Streams
{
	/// <summary>
	/// Szyfruje kolejne pełne bloki w jeden ciąg CBC; Close dopisuje ostatni, dopełniony blok.
	/// </summary>
	public class EncryptingWriter : StrumienPosredni
	{
		ICryptoTransform enc;
		byte[] reszta = new byte[0];

		public EncryptingWriter(Key k, Stream inner) : base(inner)
		{
			enc = k.Szyfrator();
		}

		public override bool CanWrite { get { return true; } }

		public override void Write(byte[] buffer, int offset, int count)
		{
			byte[] dane = new byte[reszta.Length + count];
			Array.Copy(reszta, dane, reszta.Length);
			Array.Copy(buffer, offset, dane, reszta.Length, count);
			// Example: 3 held bytes plus a 10-byte write make 13; 8 are encrypted and written, and
			// 5 are kept.
			int pelne = dane.Length / 8 * 8;
			if( pelne > 0 )
			{
				byte[] szyfr = new byte[pelne];
				int n = enc.TransformBlock(dane, 0, pelne, szyfr, 0);
				inner.Write(szyfr, 0, n);
			}
			reszta = new byte[dane.Length - pelne];
			Array.Copy(dane, pelne, reszta, 0, reszta.Length);
		}

		protected override void Dispose(bool disposing)
		{
			if( enc != null )
			{
				byte[] szyfr = enc.TransformFinalBlock(reszta, 0, reszta.Length);
				inner.Write(szyfr, 0, szyfr.Length);
				inner.Flush();
				enc.Dispose();
				// Clearing enc makes a second Dispose write nothing more.
				enc = null;
			}
			base.Dispose(disposing);
		}
	}
}

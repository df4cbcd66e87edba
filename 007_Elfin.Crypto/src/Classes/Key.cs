using System;
using System.Security.Cryptography;
using Elfin.Crypto.Structs;

namespace Elfin.Crypto.Classes
{
	/// <summary>
	/// Klucz 3DES wyprowadzony ze skrótu tak jak CryptDeriveKey: z wartości skrótu H powstają dwa
	/// bufory po 64 bajty (0x36 i 0x5C, na początku XOR z H), każdy skrócony tym samym algorytmem;
	/// klucz to pierwsze 24 bajty ich złączenia. Szyfr jak domyślny w CryptoAPI: CBC, IV z zer,
	/// dopełnienie PKCS#5.
	/// </summary>
	public class Key : IDisposable
	{
		/// <summary>
		/// Flagi CryptDeriveKey; starsze słowo to długość klucza w bitach (dla 3DES zawsze 192).
		/// </summary>
		public enum KeyFlags
		{
		}

		TripleDES tdes;

		public Key(Hash baseHash, Algorithm alg, KeyFlags flags)
		{
			if( alg != Algorithm.TripleDES )
				throw new CryptographicException("Nieobsługiwany algorytm klucza: " + alg);
			byte[] h = baseHash.GetParam(Hash.HashParam.Value);
			byte[] b1 = new byte[64], b2 = new byte[64];
			for( int i = 0; i < 64; i++ )
			{
				b1[i] = (byte)(0x36 ^ (i < h.Length ? h[i] : 0));
				b2[i] = (byte)(0x5C ^ (i < h.Length ? h[i] : 0));
			}
			byte[] k1 = Hash.Compute(baseHash.Alg, b1), k2 = Hash.Compute(baseHash.Alg, b2);
			byte[] klucz = new byte[24];
			Array.Copy(k1, klucz, Math.Min(24, k1.Length));
			if( k1.Length < 24 )
				Array.Copy(k2, 0, klucz, k1.Length, 24 - k1.Length);
			tdes = TripleDES.Create();
			tdes.Mode = CipherMode.CBC;
			tdes.IV = new byte[8];
			tdes.Key = klucz;
		}

		internal ICryptoTransform Szyfrator()
		{
			tdes.Padding = PaddingMode.PKCS7;
			return tdes.CreateEncryptor();
		}

		// Dopełnienie zdejmuje DecryptingReader.
		internal ICryptoTransform Deszyfrator()
		{
			tdes.Padding = PaddingMode.None;
			return tdes.CreateDecryptor();
		}

		public void Dispose()
		{
			tdes.Clear();
		}
	}
}

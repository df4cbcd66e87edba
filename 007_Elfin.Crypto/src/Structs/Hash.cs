/*
 * Feeds data incrementally into an MD5 or SHA-1 digest chosen by the algorithm. The first
 * GetParam(Value) finalizes the digest and caches it, after which any further data is refused.
 */
using System;
using System.Security.Cryptography;
using Elfin.Crypto.Classes;

namespace Elfin.Crypto.Structs
{
	/// <summary>
	/// Skrót liczony przyrostowo (CryptCreateHash / CryptHashData / CryptGetHashParam).
	/// Po odczycie wartości skrót jest zamknięty.
	/// </summary>
	public class Hash : IDisposable
	{
		public enum HashParam
		{
			Value = 2,
			Size = 4
		}

		internal readonly Algorithm Alg;
		HashAlgorithm ha;
		byte[] wartosc;

		public Hash(Context cc, Algorithm alg)
		{
			Alg = alg;
			ha = Utworz(alg);
		}

		static HashAlgorithm Utworz(Algorithm alg)
		{
			if( alg == Algorithm.MD5 ) return MD5.Create();
			if( alg == Algorithm.SHA ) return SHA1.Create();
			// Any other algorithm fails already in the constructor.
			throw new CryptographicException("Nieobsługiwany algorytm skrótu: " + alg);
		}

		internal static byte[] Compute(Algorithm alg, byte[] dane)
		{
			using( HashAlgorithm h = Utworz(alg) )
				return h.ComputeHash(dane);
		}

		public void AddDataToHash(byte[] dane)
		{
			AddDataToHash(dane, 0, dane.Length);
		}

		internal void AddDataToHash(byte[] dane, int offset, int count)
		{
			if( wartosc != null )
				throw new CryptographicException("Skrót jest już zamknięty.");
			ha.TransformBlock(dane, offset, count, null, 0);
		}

		public uint GetIntParam(HashParam param)
		{
			if( param != HashParam.Size )
				throw new ArgumentException("param");
			// HashSize is in bits: MD5 gives 128 / 8 = 16 bytes and SHA-1 gives 160 / 8 = 20.
			return (uint)(ha.HashSize / 8);
		}

		public byte[] GetParam(HashParam param)
		{
			if( param != HashParam.Value )
				throw new ArgumentException("param");
			if( wartosc == null )
			{
				ha.TransformFinalBlock(new byte[0], 0, 0);
				wartosc = ha.Hash;
			}
			// A copy is returned so callers cannot alter the cached value seen by later calls.
			return (byte[])wartosc.Clone();
		}

		public void Dispose()
		{
			ha.Clear();
		}
	}
}

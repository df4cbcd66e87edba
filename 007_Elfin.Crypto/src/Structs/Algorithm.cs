using System;

namespace Elfin.Crypto.Structs
{
	/// <summary>
	/// Identyfikatory algorytmów CryptoAPI (ALG_ID); SHA zapisuje się w każdym pliku.
	/// </summary>
	public enum Algorithm : uint
	{
		MD5 = 0x8003,
		SHA = 0x8004,
		TripleDES = 0x6603
	}
}

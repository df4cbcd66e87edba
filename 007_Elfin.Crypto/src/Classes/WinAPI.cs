using System;

namespace Elfin.Crypto.Classes
{
	/// <summary>
	/// Nazwy z CryptoAPI.
	/// </summary>
	public class WinAPI
	{
		public const string MS_ENHANCED_PROV = "Microsoft Enhanced Cryptographic Provider v1.0";
	}
}

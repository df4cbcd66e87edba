using System;

namespace Elfin.Crypto.Classes
{
	/// <summary>
	/// Kontekst dostawcy (CryptAcquireContext). Algorytmy daje System.Security.Cryptography,
	/// więc kontekst niczego nie trzyma.
	/// </summary>
	public class Context : IDisposable
	{
		public enum ProviderType
		{
			RSA_FULL = 1
		}

		public Context(string providerName, ProviderType type)
		{
		}

		public void Dispose()
		{
		}
	}
}

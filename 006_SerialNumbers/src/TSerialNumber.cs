using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SerialNumbers
{
	/// <summary>
	/// Licencja programu. Numer seryjny i NIP licencjobiorcy leżą pod kluczem programu
	/// HKLM\SOFTWARE\Elfin\&lt;ProductName&gt; (wartości "SerialNumber" i "NIP"). Numer ma postać
	/// "WW-podpis": WW to dwie cyfry szesnastkowe wariantu (1 demo, 2 ekspert, 4 strona partnera),
	/// podpis to RSA (PKCS#1, SHA-256) w base64 nad "JupiterPro|&lt;NIP bez kresek&gt;|WW",
	/// sprawdzany kluczem publicznym producenta. Klucz prywatny nie należy do programu, więc
	/// program umie numer tylko sprawdzić. Brak numeru, zła postać albo numer niezgodny z NIP-em
	/// dają IsValid() == false i żadnego wariantu.
	/// </summary>
	public class TSerialNumber
	{
		const string kluczPubliczny = "<RSAKeyValue><Modulus>Y1IPIIeJxo6R6iWNOzrrslFNtXnojOne6MjZ0sYNFW50hlE1y+mvral47vNJ+8bfxfW0VdbBVgAVbX49zNUkkn5kOOA1Zi1ov7v4W8c0BYLMUQH3nKmmphceZv1zZQ4vR6TCl+9A8RsdyMOBbi3IkLd60uHELyUECniHnqZWViwWFRcyF+xL0v0+pH09DhaRhP17bGvpKTUO598dxI6q6V48mO1Wq5lXoBsfdZgl4u445fYcY1qpN5/xIolIarqHPfc3UsXjBHmIl/saXNGZEcqLMTlveE9XNhz+jezkGP6du0BbjEOB+L7d8ofXer+dy8wQkgxVSxR35K0hL3fTCw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		bool valid;
		int wariant;

		/// <summary>
		/// Pokazywać obrazek ze stroną partnera.
		/// </summary>
		public bool showHP;

		public TSerialNumber()
		{
			string numer = null, nip = null;
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Elfin\\" + Application.ProductName, false);
			if( rk != null )
			{
				numer = rk.GetValue("SerialNumber") as string;
				nip = rk.GetValue("NIP") as string;
				rk.Close();
			}
			valid = Sprawdz(numer, nip);
			showHP = valid && (wariant & 4) != 0;
		}

		bool Sprawdz(string numer, string nip)
		{
			if( numer == null || nip == null ) return false;
			nip = nip.Replace("-","").Trim();
			string[] czesci = numer.Trim().Split(new char[]{'-'}, 2);
			if( nip.Length != 10 || czesci.Length != 2 || czesci[0].Length != 2 ) return false;
			byte[] podpis;
			try
			{
				wariant = Convert.ToInt32(czesci[0], 16);
				podpis = Convert.FromBase64String(czesci[1]);
			}
			catch( FormatException )
			{
				return false;
			}
			byte[] dane = Encoding.ASCII.GetBytes("JupiterPro|" + nip + "|" + czesci[0].ToUpper());
			using( RSACryptoServiceProvider rsa = new RSACryptoServiceProvider() )
			{
				rsa.FromXmlString(kluczPubliczny);
				return podpis.Length == 256 && rsa.VerifyData(dane, "SHA256", podpis);
			}
		}

		public bool IsValid()
		{
			return valid;
		}

		public bool IsDemo()
		{
			return valid && (wariant & 1) != 0;
		}

		public bool IsExpert()
		{
			return valid && (wariant & 2) != 0;
		}
	}
}

using System;

namespace Kontrolki
{
	/// <summary>
	/// Numer NIP osoby. Value pokazuje numer w postaci 123-456-78-90; GetNIP oddaje same cyfry,
	/// gdy numer ma 10 cyfr i zgodną cyfrę kontrolną, w przeciwnym razie null.
	/// </summary>
	public class NIPctrl : EditCtrl
	{
		static readonly int[] wagi = {6,5,7,2,3,4,5,6,7};

		public NIPctrl()
		{
			tb.MaxLength = 13;
		}

		/// <summary>
		/// Cyfry NIP bez kresek albo null, gdy numer jest niepoprawny.
		/// </summary>
		public string GetNIP()
		{
			string nip = Cyfry(Value);
			if( nip == null ) return null;
			int suma = 0;
			for( int i = 0; i < 9; i++ )
				suma += wagi[i] * (nip[i] - '0');
			return suma % 11 == nip[9] - '0' ? nip : null;
		}

		/// <summary>
		/// Wpisuje NIP podany z kreskami lub bez; pusty czyści pole, inny niż 10 cyfr rzuca FormatException.
		/// </summary>
		public void SetNIP(string nip)
		{
			if( nip == null || nip.Trim().Length == 0 )
			{
				Value = "";
				return;
			}
			string cyfry = Cyfry(nip);
			if( cyfry == null )
				throw new FormatException("Niepoprawny numer NIP: " + nip);
			Value = cyfry.Substring(0,3) + "-" + cyfry.Substring(3,3) + "-" + cyfry.Substring(6,2) + "-" + cyfry.Substring(8,2);
		}

		static string Cyfry(string nip)
		{
			string s = nip.Replace("-","").Replace(" ","").Trim();
			if( s.Length != 10 ) return null;
			foreach( char c in s )
				if( c < '0' || c > '9' ) return null;
			return s;
		}
	}
}

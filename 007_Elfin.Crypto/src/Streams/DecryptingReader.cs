using System;
using System.IO;
using System.Security.Cryptography;
using Elfin.Crypto.Classes;

namespace Elfin.Crypto.Streams
{
	/// <summary>
	/// Odszyfrowuje ciąg CBC zapisany przez EncryptingWriter. Read oddaje tyle bajtów, o ile
	/// proszono, chyba że skończył się strumień. Ostatni blok szyfrogramu czeka, aż wiadomo, że
	/// kończy strumień; wtedy zdejmuje się z niego dopełnienie (złe dopełnienie to wyjątek).
	/// </summary>
	public class DecryptingReader : StrumienPosredni
	{
		ICryptoTransform dec;
		byte[] jawne = new byte[0], zalegly = new byte[0];
		int poz;
		bool koniec;

		public DecryptingReader(Key k, Stream inner) : base(inner)
		{
			dec = k.Deszyfrator();
		}

		public override bool CanRead { get { return true; } }

		public override int Read(byte[] buffer, int offset, int count)
		{
			while( jawne.Length - poz < count && !koniec )
				Doczytaj(count - (jawne.Length - poz));
			int n = Math.Min(count, jawne.Length - poz);
			Array.Copy(jawne, poz, buffer, offset, n);
			poz += n;
			return n;
		}

		void Doczytaj(int potrzeba)
		{
			byte[] szyfr = new byte[zalegly.Length + (potrzeba + 7) / 8 * 8 + 8];
			Array.Copy(zalegly, szyfr, zalegly.Length);
			int ile = zalegly.Length, n;
			while( ile < szyfr.Length && (n = inner.Read(szyfr, ile, szyfr.Length - ile)) > 0 )
				ile += n;
			koniec = ile < szyfr.Length;
			int bloki = koniec ? ile : ile - 8;
			if( bloki % 8 != 0 || (koniec && bloki == 0) )
				throw new CryptographicException("Niepełny blok szyfrogramu.");
			byte[] odszyfr = new byte[bloki];
			if( bloki > 0 )
				dec.TransformBlock(szyfr, 0, bloki, odszyfr, 0);
			zalegly = new byte[ile - bloki];
			Array.Copy(szyfr, bloki, zalegly, 0, zalegly.Length);
			if( koniec )
			{
				int pad = odszyfr[bloki - 1];
				bool zle = pad < 1 || pad > 8;
				for( int i = 1; !zle && i <= pad; i++ )
					zle = odszyfr[bloki - i] != pad;
				if( zle )
					throw new CryptographicException("Niepoprawne dopełnienie.");
				bloki -= pad;
			}
			byte[] nowe = new byte[jawne.Length - poz + bloki];
			Array.Copy(jawne, poz, nowe, 0, jawne.Length - poz);
			Array.Copy(odszyfr, 0, nowe, jawne.Length - poz, bloki);
			jawne = nowe;
			poz = 0;
		}
	}
}

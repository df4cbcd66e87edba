using System;
using System.IO;
using Elfin.Crypto.Structs;

namespace Elfin.Crypto.Streams
{
	/// <summary>
	/// Czyta ze strumienia pod spodem bez czytania naprzód i dopisuje do skrótu dokładnie to, co oddał.
	/// </summary>
	public class HashingReader : StrumienPosredni
	{
		Hash ha;

		public HashingReader(Hash ha, Stream inner) : base(inner)
		{
			this.ha = ha;
		}

		public override bool CanRead { get { return true; } }

		public override int Read(byte[] buffer, int offset, int count)
		{
			int n = inner.Read(buffer, offset, count);
			if( n > 0 )
				ha.AddDataToHash(buffer, offset, n);
			return n;
		}
	}
}

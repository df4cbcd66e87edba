using System;
using System.IO;
using Elfin.Crypto.Structs;

namespace Elfin.Crypto.Streams
{
	/// <summary>
	/// Dopisuje każdy zapisany bajt do skrótu i przekazuje go dalej.
	/// </summary>
	public class HashingWriter : StrumienPosredni
	{
		Hash ha;

		public HashingWriter(Hash ha, Stream inner) : base(inner)
		{
			this.ha = ha;
		}

		public override bool CanWrite { get { return true; } }

		public override void Write(byte[] buffer, int offset, int count)
		{
			ha.AddDataToHash(buffer, offset, count);
			inner.Write(buffer, offset, count);
		}
	}
}

/*
 * Base class for one-way wrappers over another stream. Every capability is reported off, and
 * reads, seeks and length operations throw, so a subclass enables only what it implements.
 */
using System;
using System.IO;

namespace Elfin.Crypto.Streams
{
	/// <summary>
	/// Strumień jednokierunkowy nałożony na inny; zamknięcie nie zamyka strumienia pod spodem.
	/// </summary>
	public abstract class StrumienPosredni : Stream
	{
		/// <summary>
		/// Never closed or disposed here; the owner of the inner stream keeps that duty.
		/// </summary>
		protected Stream inner;

		protected StrumienPosredni(Stream inner)
		{
			this.inner = inner;
		}

		public override bool CanRead { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		/// <summary>
		/// Does nothing to the inner stream; subclasses flush it themselves where needed.
		/// </summary>
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
	}
}

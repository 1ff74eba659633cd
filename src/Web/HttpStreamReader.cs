using System;
using System.IO;
using System.Linq;
using System.Text;
using Windows.Networking.Sockets;
using System.Threading.Tasks;

namespace TelriTra.Web
{
	/// <summary>
	/// The HTTP protocol specifies that every line of an HTTP request is terminated
	/// by a two-octet CR-LF (Windows-style line break) pair. This class partitions
	/// an arbitrary data stream into lines delimited by the CR-LF pairs.
	///
	/// Be extraordinarily careful:
	///    1. The socket can return bytes of data in unpredictable chunk sizes that
	///       do not match line delimiters.
	///    2. The body of an HTTP message can be line-delimited or fixed-length
	///       content, which cannot be read by line-at-a-time.
	/// </summary>
	internal class HttpStreamReader : IDisposable
	{
		/// <summary>
		/// Owned by this reader and disposed with it; the socket itself is not disposed here.
		/// </summary>
		private readonly Stream m_stream;
		/// <summary>
		/// Ring buffer; its length must stay 4096 because wrapPointer masks with 0xFFF.
		/// </summary>
		private readonly byte[] buff = new byte[ 4096 ];
		private readonly StringBuilder lineBuilder = new StringBuilder(2048);
		/// <summary>
		/// ptrFirst is the index of the oldest unread byte; cbLength is how many unread bytes
		/// follow it, wrapping at the end.
		/// </summary>
		private int ptrFirst;
		private int cbLength;

		#region IDisposable Members

		public void Dispose()
		{
			m_stream.Dispose();
		}

		#endregion

		/// <summary>
		/// Valid only because the buffer length is a power of two: 4100 &amp; 0xFFF gives 4.
		/// </summary>
		private int wrapPointer(int p)	{ return p & 0xFFF; }

		public HttpStreamReader(StreamSocket socket)
		{
			m_stream = socket.InputStream.AsStreamForRead();
		}

		/// <summary>
		/// Blocks until at least cb bytes are buffered; throws EndOfStreamException if the stream
		/// ends first.
		/// </summary>
		private async Task ensureBytes(int cb)
		{
			if (cb > this.buff.Length) throw new ArgumentException("Insufficient buffer", "cb");

			while (this.cbLength < cb){
				// Compute the position and number of bytes that can be buffered
				int ptrLast = this.wrapPointer(this.ptrFirst + this.cbLength);
				// Fill only up to the physical end of the array, or up to ptrFirst if the free
				// space has wrapped, so unread bytes are never overwritten.
				int cbAvail = this.buff.Length - ptrLast;
				if (ptrFirst > ptrLast) cbAvail = Math.Min(cbAvail, this.ptrFirst - ptrLast);

				// Read the bytes into the buffer
				int cbRead = await this.m_stream.ReadAsync(this.buff, ptrLast, cbAvail);
				if (cbRead <= 0) throw new EndOfStreamException();

				// Adjust the buffer counters
				this.cbLength += cbRead;
			}
		}

		private bool isLineBreakNext()
		{
			return this.cbLength >= 2
				&& this.buff[ this.ptrFirst ] == 0x0d
				&& this.buff[ this.wrapPointer(this.ptrFirst + 1) ] == 0x0a;
		}

		private void skipLineBreak()
		{
			if (!this.isLineBreakNext()) throw new Exception();

			this.cbLength -= 2;
			this.ptrFirst = this.wrapPointer(this.ptrFirst + 2);
		}

		public async Task<string> ReadLineAsync()
		{
			this.lineBuilder.Clear();
			while (true)
			{
				// A CR-LF check needs two bytes, so a line break split across two socket reads is
				// still detected.
				await this.ensureBytes(2);

				while (this.cbLength >= 2)
				{
					if (this.isLineBreakNext())
					{
						this.skipLineBreak();

						string s = this.lineBuilder.ToString();
						this.lineBuilder.Clear();
						return s;
					}

					// Each byte maps to one char, so only single-byte text decodes correctly; CR
					// and LF are kept if they are not a pair.
					char c = (char)this.buff[ this.ptrFirst ];
					this.lineBuilder.Append(c);
					this.ptrFirst = this.wrapPointer(this.ptrFirst + 1);
					this.cbLength--;
				}
			}
		}

		public async Task<byte[]> readBytesAsync(int cb)
		{
			// Returns null rather than an empty array when cb is zero or negative.
			if (cb <= 0) return null;

			byte[] result = new byte[ cb ];
			int ndx = 0;

			// Read from buffer
			while (this.cbLength > 0)
			{
				int cbCopy = Math.Min(cb, this.cbLength);
				// A copy stops at the physical end of the ring; the loop picks up the wrapped part
				// on the next pass.
				cbCopy = Math.Min(cbCopy, this.buff.Length - this.ptrFirst);

				System.Buffer.BlockCopy(this.buff, this.ptrFirst, result, ndx, cbCopy);

				this.cbLength -= cbCopy;
				this.ptrFirst = this.wrapPointer(this.ptrFirst + cbCopy);
				ndx += cbCopy;
				cb -= cbCopy;
				if (cb < 0) throw new Exception();
				if (0 == cb) return result;
			}

			// Read from stream if required
			while (cb > 0)
			{
				// Bytes left over after the buffer is drained go straight into the result array,
				// bypassing the ring buffer.
				int cbRead = await m_stream.ReadAsync(result, ndx, cb);
				if (cbRead <= 0) throw new EndOfStreamException();

				ndx += cbRead;
				cb -= cbRead;
			}

			return result;
		}
	}
}

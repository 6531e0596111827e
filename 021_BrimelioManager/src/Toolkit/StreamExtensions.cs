using System;
using System.IO;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.IO.Stream"/>.
	/// </summary>
	public static class StreamExtensions
	{
		/// <summary>
		/// Copies the bytes from one stream to another.
		/// </summary>
		/// <param name="srcStream">The source stream.</param>
		/// <param name="dstStream">The destination stream.</param>
		/// <param name="bufferSize">Size of the buffer.</param>
		public static void CopyTo(this Stream srcStream, Stream dstStream, int bufferSize)
		{
			// A buffer size of zero or less falls back to 64 KiB.
			Byte[] buffer = new Byte[(bufferSize > 0 ? bufferSize : 65536)];
			Array.Clear(buffer, 0, buffer.Length);
			int bytesRead = 0;
			// A Read result of 0 marks the end of the source.
			while (0 < (bytesRead = srcStream.Read(buffer, 0, buffer.Length)))
			{
				dstStream.Write(buffer, 0, bytesRead);
				Array.Clear(buffer, 0, buffer.Length);
			}
		}

		/// <summary>
		/// Copies the bytes from one stream to another.  Makes a guess at the best buffer size to use.
		/// </summary>
		/// <param name="srcStream">The source stream.</param>
		/// <param name="dstStream">The destination stream.</param>
		public static void CopyTo(this Stream srcStream, Stream dstStream)
		{
			// For a seekable source, the buffer is capped at the bytes remaining and at most 8192.
			var bufferSize = (srcStream.CanSeek ? ((int)Math.Min(srcStream.Length - srcStream.Position, 8192L)) : 8192);
			var buffer = new byte[bufferSize];
			var read = 0;
			while ((read = srcStream.Read(buffer, 0, buffer.Length)) > 0)
				dstStream.Write(buffer, 0, read);
		}

		/// <summary>
		/// Copies the bytes from a <see cref="System.IO.MemoryStream"/> to a <see cref="System.IO.Stream"/>.
		/// </summary>
		/// <param name="srcStream">The source stream.</param>
		/// <param name="dstStream">The destination stream.</param>
		public static void CopyTo(this MemoryStream srcStream, Stream dstStream)
		{
			// GetBuffer exposes the backing array without a copy; when it is not exposed, ToArray
			// supplies a copy. Writes the bytes from Position up to Length and does not advance
			// srcStream.Position.
			byte[] data;
			try
			{
				data = srcStream.GetBuffer();
			}
			catch (UnauthorizedAccessException)
			{
				data = srcStream.ToArray();
			}
			dstStream.Write(data, (int)srcStream.Position, (int)(srcStream.Length - srcStream.Position));
		}

		/// <summary>
		/// Copies the bytes from a <see cref="System.IO.Stream"/> to a <see cref="System.IO.MemoryStream"/>.
		/// </summary>
		/// <param name="srcStream">The source stream.</param>
		/// <param name="dstStream">The destination stream.</param>
		public static void CopyTo(this Stream srcStream, MemoryStream dstStream)
		{
			if (srcStream.CanSeek)
			{
				int pos = (int)dstStream.Position;
				// Reads land straight in dstStream's backing array from its current position. With
				// position 10 and 100 bytes left, length is 110, and SetLength grows the buffer to
				// fit.
				int length = (int)(srcStream.Length - srcStream.Position) + pos;
				dstStream.SetLength(length);

				// Read may return fewer bytes than asked, so this loops until the range is filled.
				// dstStream.Position is not advanced.
				while (pos < length)
					pos += srcStream.Read(dstStream.GetBuffer(), pos, length - pos);
			}
			else
				srcStream.CopyTo((System.IO.Stream)dstStream);
		}
	}
}

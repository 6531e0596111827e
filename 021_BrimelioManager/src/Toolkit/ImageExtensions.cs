using System;
using System.IO;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with image related objects  (<see cref="System.Drawing.Image"/> and string based, base64 image formats like (<c>data:image/..;base64</c>)).
	/// </summary>
	public static class ImageExtensions
	{
		/// <summary>
		/// Converts an image in base64 string format, based on the <see cref="System.Drawing.Imaging.ImageFormat"/>.
		/// </summary>
		/// <param name="image">The image to convert.</param>
		/// <param name="format">The to format to convert it to.</param>
		/// <returns>The base64 string representation of the image passed in the specified format type.</returns>
		public static string ToBase64(this System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format)
		{
			using (var ms = new MemoryStream())
			{
				// Convert Image to byte[]
				image.Save(ms, format);
				// ToArray copies only the bytes written, not the stream's spare buffer capacity.
				byte[] imageBytes = ms.ToArray();

				// Convert byte[] to Base64 String
				return Convert.ToBase64String(imageBytes);
			}
		}

		/// <summary>
		/// Converts a base64 string formatted image (<c>data:image/..;base64</c>) into a <see cref="System.Drawing.Image"/> type using <see cref="System.IO.MemoryStream"/>.
		/// </summary>
		/// <param name="base64String">The base64 string formatted image.</param>
		/// <returns>An equivalent <see cref="System.Drawing.Image"/> type.</returns>
		public static System.Drawing.Image FromBase64(string base64String)
		{
			// Expects bare base64; a "data:image/...;base64," prefix makes FromBase64String throw
			// FormatException.
			byte[] imageBytes = Convert.FromBase64String(base64String);
			// The stream must stay open for the lifetime of the image.
			var ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
			ms.Write(imageBytes, 0, imageBytes.Length);
			// Passing true makes GDI+ validate the data, and bytes that are not an image throw
			// ArgumentException. The stream is left open because the image needs it.
			return System.Drawing.Image.FromStream(ms, true);
		}
	}
}

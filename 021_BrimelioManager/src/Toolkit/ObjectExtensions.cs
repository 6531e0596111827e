using System;
using System.IO;
using System.Runtime.Serialization;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.Object"/>.
	/// </summary>
	public static class ObjectExtensions
	{
		/// <summary>
		/// Indicates whether the specified object is a numeric value.
		/// </summary>
		/// <param name="Expression">Expression to test</param>
		public static bool IsNumeric(this object Expression)
		{
			// Is it null or a DateTime?
			if (Expression == null || Expression is DateTime)
				return false;

			// Is it a numeric value?
			if (Expression is short || Expression is int || Expression is long ||
				Expression is decimal || Expression is float || Expression is double ||
				Expression is bool || Expression is uint || Expression is ulong ||
				Expression is ushort || Expression is byte || Expression is sbyte)
				return true;

			// Is it a string?
			// Define variable
			string strValue = Expression is string ? Expression as string : Convert.ToString(Expression);

			// Return value
			return strValue.IsNumeric();
		}

		/// <summary>
		/// Performs a deep recursive copy on an object.
		/// </summary>
		/// <typeparam name="T">The type to convert the results to.</typeparam>
		/// <param name="objectToCopy">The object to copy.</param>
		/// <returns>A clone of the object.</returns>
		public static T DeepCopy<T>(this object objectToCopy)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// The serializer is built for the runtime type, so fields of a derived type are
				// copied too. PreserveObjectReferences keeps shared references and cycles intact
				// instead of duplicating them or failing. A null object throws at GetType.
				var serializer = new DataContractSerializer(objectToCopy.GetType(), new DataContractSerializerSettings { PreserveObjectReferences = true });
				serializer.WriteObject(memoryStream, objectToCopy);
				// Rewind so ReadObject starts at the data just written.
				memoryStream.Seek(0, SeekOrigin.Begin);
				// The cast throws if T is not compatible with the runtime type.
				return (T)serializer.ReadObject(memoryStream);
			}
		}
	}
}

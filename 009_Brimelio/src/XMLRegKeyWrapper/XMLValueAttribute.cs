namespace XMLRegKeyWrapper
{
	using System;

	/// <summary>
	/// Describes one XML value. The defaults are an empty name and description and the type
	/// "string", with no encoding.
	/// </summary>
	public class XMLValueAttribute
	{
		/// <summary>
		/// This is the discription of the variable input.
		/// </summary>
		public string Description { get; set; }
		/// <summary>
		/// This is the name of the variable output.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// This is the type of the variable in the output. (bool, string, int...)
		/// </summary>
		public string Type { get; set; }

		public XMLEncryptionType EncryptionType { get; set; }

		public bool ValuePassedAsBase64 { get; set; }

		public XMLValueAttribute()
		{
			// Setup defaults
            Description = "";
			Name = "";
			Type = "string";
			ValuePassedAsBase64 = false;
			// EncryptionType is never null after construction, but a caller can still set it to
			// null.
			EncryptionType = new XMLEncryptionType { IsBase64 = false, IsEncoded = false, IsBlured = false };
		}
	}
}

namespace XMLRegKeyWrapper
{
	/// <summary>
	/// Like XMLValueAttribute, but the key is in ValueName and MultipleValues can mark a value as
	/// repeated.
	/// </summary>
	public class XMLValueTypeAttribute
	{
		/// <summary>
		/// This is the discription of the variable input.
		/// </summary>
		public string Description { get; set; }
		public string ValueName { get; set; }
		/// <summary>
		/// This is the type of the variable in the output. (bool, string, int...)
		/// </summary>
		public string Type { get; set; }
		
		/// <summary>
		/// Defaults to false, so a value is single unless this is set.
		/// </summary>
		public bool MultipleValues { get; set; }


		public XMLEncryptionType EncryptionType { get; set; }

		public bool ValuePassedAsBase64 { get; set; }

		public XMLValueTypeAttribute()
		{
			// Setup defaults
			Description = "";
			ValueName = "";
			Type = "string";
			MultipleValues = false;

			ValuePassedAsBase64 = false;
			EncryptionType = new XMLEncryptionType { IsBase64 = false, IsEncoded = false, IsBlured = false };
		}
	}
}

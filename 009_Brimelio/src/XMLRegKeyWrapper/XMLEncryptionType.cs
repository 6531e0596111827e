/*
 * Three flags naming how a value is stored, all cleared to false by the constructor.
 */
namespace XMLRegKeyWrapper
{
	public class XMLEncryptionType
	{
		public bool IsBase64 { get; set; }
		public bool IsEncoded { get; set; }
		public bool IsBlured { get; set; }

		public XMLEncryptionType()
		{
			IsBase64 = false;
			IsEncoded = false;
			IsBlured = false;
		}
	}
}

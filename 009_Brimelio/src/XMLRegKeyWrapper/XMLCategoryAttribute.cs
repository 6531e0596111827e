namespace XMLRegKeyWrapper
{
	// This is used to create a category for the XML and commands.
	public class XMLCategoryAttribute
	{
		public string CategoryName { get; set; }

		/// <summary>
		/// A null or whitespace-only name becomes an empty string. For example, "  " is stored as
		/// "".
		/// </summary>
		public XMLCategoryAttribute(string catName)
		{
			CategoryName = !string.IsNullOrWhiteSpace(catName) ? catName : "";
		}
    }
}

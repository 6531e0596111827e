namespace XMLRegKeyWrapper
{
	/// <summary>
	/// Used on an object to describe what to do w/ the object.
	/// </summary>
	public class XMLDataAttributes
	{
		/// <summary>
		/// This will create the incoming variables if they dont exist. (It will not create the main "resultFileRootNode")
		/// </summary>
		public bool CreateValuesIfDoesntExist { get; set; }
		/// <summary>
		/// These flags are set by the class that owns them; with the defaults, values are read
		/// singly and are not nested, indexed or cleared.
		/// </summary>
		public bool GetValuesAsObjectArray { get; set; }

		public bool HasNestedValues { get; set; }
		public bool HasIndexedName { get; set; }
		
		/// <summary>
		/// Only meaningful when HasIndexedName is true, as in the network share class with
		/// "sharedfolder".
		/// </summary>
		public string IndexBaseName { get; set; }

        /// <summary>
        /// When true, values already in the file are removed first; the network share class uses
        /// this so its list is rewritten in full.
        /// </summary>
        public bool RemoveAllExistingValues { get; set; }

        public string SaveFileName { get; set; }

		public XMLDataAttributes()
		{
			// Setup defaults
			CreateValuesIfDoesntExist = false;
			GetValuesAsObjectArray = false;
			HasNestedValues = false;
			HasIndexedName = false;
			IndexBaseName = "";
			RemoveAllExistingValues = false;
            // By default every category saves to "config.xml" unless this is set otherwise.
            SaveFileName = "config.xml";
		}
	}
}

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Defines the various resource display types, such as workgroup, server
	/// or share an empty string for no display type information
	/// </summary>
	public enum ResourceDisplaytype
	{
		/// <summary>
		/// Generic
		/// </summary>
		Generic = 0x0,
		/// <summary>
		/// Domain
		/// </summary>
		Domain = 0x1,
		/// <summary>
		/// Server
		/// </summary>
		Server = 0x2,
		/// <summary>
		/// Share
		/// </summary>
		Share = 0x3,
		/// <summary>
		/// File
		/// </summary>
		File = 0x4,
		/// <summary>
		/// Group
		/// </summary>
		Group = 0x5,
		/// <summary>
		/// Network
		/// </summary>
		Network = 0x6,
		/// <summary>
		/// Root
		/// </summary>
		Root = 0x7,
		/// <summary>
		/// Shareadmin
		/// </summary>
		Shareadmin = 0x8,
		/// <summary>
		/// Directory
		/// </summary>
		Directory = 0x9,
		/// <summary>
		/// Tree
		/// </summary>
		Tree = 0xa,
		/// <summary>
		/// Ndscontainer
		/// </summary>
		Ndscontainer = 0xb
	}

}

using System;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
	/// <summary>
	/// Defines the information need to identify a property in terms of the Windows OS registry
	/// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false), Serializable]
	public class RegistrySubkeyInfoAttribute : Attribute 
	{
        public readonly bool CreateSubkey;
        public string ParentKeyPath
        {
            get { return parentKeyPath; }
            set { parentKeyPath = value; }
        }
        /// <summary>
        /// Starts as an empty string, so an unset ParentKeyPath reads as empty rather than null.
        /// </summary>
        private string parentKeyPath = string.Empty;

		 
		/// <summary>
		/// CreateSubkey can only be given through the constructor, because the field is readonly.
		/// </summary>
		public RegistrySubkeyInfoAttribute(bool createSubkey)
		{
            CreateSubkey = createSubkey;
		}
	}
}

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// The IConfigObject interface provides methods for Configuration objects such as
    /// NodePanel. Implementing classes should only provide basic properties like
    /// Id(int), Name, Description, Os, and similar items. 
    /// </summary>
    public interface IConfigObject
    {
        /// <summary>
        /// Id is an int while UID is a string; both identify the object.
        /// </summary>
        int Id { get; set; }
        string UID { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        string Description { get; set; }
        /// <summary>
        /// Read-only: the group type is fixed by the implementing class.
        /// </summary>
        ConfigGroupType CfgGroupType { get; }
    }
}

using System;
using System.ComponentModel;
using System.Linq;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    ///  Enums with this attribute are part of the PrivilleCategory to which they belong.
    /// </summary>
    [Serializable]
    public class PrivilegeCategoryAttribute : Attribute
    {
        /// <summary>
        /// value of this is the controlGroup-tag (from POLICY_Privilege.xml) associated with the privilege (the set of policy tags that will be applied/removed 
        /// if the privilege is applied/removed. 
        /// </summary>
        public PrivilegeCategory Category { get; private set; }

        /// <summary>
        /// Applied to Privilege enum fields to group them by category.
        /// </summary>
        public PrivilegeCategoryAttribute(PrivilegeCategory category )
        {
            this.Category = category;
        }

        /// <summary>
        /// Reads the attribute from the enum field named by the value; values with no defined name,
        /// such as combined or out-of-range numbers, have no field and fall back to None.
        /// </summary>
        public static PrivilegeCategory GetPrivilegeGroup(Privilege priv)
        {
            System.Reflection.FieldInfo fi = null;
            if (null != (fi = priv.GetType().GetField(priv.ToString())))
            {
                // Only the first attribute is used if several are present.
                PrivilegeCategoryAttribute[] atts = (PrivilegeCategoryAttribute[])fi.GetCustomAttributes(typeof(PrivilegeCategoryAttribute), false);
                if (atts != null && atts.Length > 0)
                {
                    return atts[0].Category;
                }
            }
            return PrivilegeCategory.None;
        }
    }
}

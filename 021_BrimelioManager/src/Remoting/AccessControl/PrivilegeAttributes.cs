/*
 * Defines two attributes for the privilege model. PrivilegeAttribute lists the privileges attached
 * to the member it decorates, and PrivilegeCategoryAttribute marks individual Privilege enum
 * members with a category. GetPrivilegeGroup reads that category back by reflection on the enum
 * field and falls back to PrivilegeCategory.None.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Brimelio.Manager.Remoting.AccessControl
{
    //*******************************************************************
    //      PrivilegeAttribute (public class)
    //
    //*******************************************************************
    [Serializable]
    public class PrivilegeAttribute : Attribute
    {
        private bool requireAll = false;        //  all specified Privileges are required and enforced.
        public bool RequireAll
        {
            get { return requireAll; }
            set { requireAll = value; }
        }

        public List<Privilege> Privileges { get; private set; } = new List<Privilege>();

        private string description = string.Empty;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public PrivilegeAttribute(params Privilege[] privilegeNames)
        {
            // A call with no arguments and an explicit null array both give an empty list, so
            // Privileges is never null after construction.
            if (privilegeNames == null || privilegeNames.Length == 0)
            {
                Privileges = new List<Privilege>();
            }
            else
            {
                // The list copies the array, so later changes to the caller's array do not reach
                // the attribute.
                Privileges = new List<Privilege>(privilegeNames);
            }
        }
    }

    //*******************************************************************
    //      PrivilegeCategoryAttribute (public class)
    //
    //*******************************************************************
    [Serializable]
    public class PrivilegeCategoryAttribute : Attribute
    {
        public PrivilegeCategory Category { get; private set; }

        public PrivilegeCategoryAttribute(PrivilegeCategory category)
        {
            this.Category = category;
        }

        public static PrivilegeCategory GetPrivilegeGroup(Privilege priv)
        {
            FieldInfo fi;
            PrivilegeCategoryAttribute[] categoryAttributes = null;

            // Looks up the enum field named after the value; when no field of that name exists the
            // method returns None.
            if (null != (fi = priv.GetType().GetField(Brimelio.Manager.Toolkit.EnumHelper.GetName(priv))))
            {
                var attributes = fi.GetCustomAttributes(typeof(PrivilegeCategoryAttribute), false) as PrivilegeCategoryAttribute[];
                categoryAttributes = attributes;
                // Inherited attributes are not searched, and only the first category attribute
                // counts if several were applied.
                if (categoryAttributes != null && categoryAttributes.Length > 0)
                    return categoryAttributes[0].Category;
            }
            return PrivilegeCategory.None;
        }
    }
}

/*
 * Defines three attributes that EnumHelper and EnumTag read by reflection from enum fields: a
 * display name with an optional description, a string value, and an arbitrary tag object.
 */
using System;

namespace Brimelio.Manager.Toolkit
{
    [Serializable]
    public class EnumDisplayAttribute : Attribute
    {
        public string DisplayName { get { return displayName; } }

        /// <summary>
        /// Set through a named argument; GetDescription prefers it over DisplayName when it is not
        /// empty.
        /// </summary>
        public string Description { get { return description; } set { description = value; } }

        private string displayName = "";
        private string description = "";
        public EnumDisplayAttribute(string displayName)
        {
            this.displayName = displayName;
        }
    }
    [Serializable]
    public class EnumStringValueAttribute : Attribute
    {
        public string Value { get { return value; } }
        
        private string value = "";
        public EnumStringValueAttribute(string value)
        {
            this.value = value;
        }
    }
    [Serializable]
    public class EnumTagAttribute : Attribute
    {        
        public object Tag { get { return tag; } }

        /// <summary>
        /// May be any object; EnumTag.ParseEnum matches it with object.Equals.
        /// </summary>
        private object tag;
        public EnumTagAttribute(object tag)
        {
            this.tag = tag;
        }
    }
}

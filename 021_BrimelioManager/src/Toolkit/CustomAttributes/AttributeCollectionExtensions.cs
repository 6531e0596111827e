using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
    /// <summary>
    /// The Add and Remove helpers work on copies and return the resulting array. The array passed
    /// in is never modified, and exceptions are swallowed and turned into the documented fallback
    /// results.
    /// </summary>
    public static class AttributeCollectionExtensions
    {
        /// <summary>
        /// Converts the AttributeCollection to an array of Attributes
        /// </summary>
        /// <param name="collection">the AttributeCollection to convert</param>
        /// <returns>an array of Attributes, including the null Attribute, if any</returns>
        public static Attribute[] ToArray(this AttributeCollection collection)
        {
            // A null or empty collection, or any failure while copying, gives an empty array,
            // never null.
            try
            {
                if (collection != null && collection.Count > 0)
                {
                    Attribute[] array = new Attribute[collection.Count];
                    collection.CopyTo(array, 0);
                    return array;
                }
            }
            catch
            { }
            return new Attribute[0];
        }

        /// <summary>
        /// Searches an Attribute collection, as an array, for a matching Attribute type
        /// </summary>
        /// <param name="list">the collection to search, as an array</param>
        /// <param name="attrType">the Attribute type to search for</param>
        /// <returns>the attribute requested; null, if not found or on error</returns>
        public static Attribute FindAttribute(this List<Attribute> list, Type attrType)
        {
            try
            {
                if (list != null && list.Count > 0)
                {
                    // FindAttribute matches the exact runtime type only. An attribute derived from
                    // attrType is not found.
                    int index = FindAttributeIndex(list, attrType);
                    if (-1 < index) return list[index];
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Searches an Attribute collection, as an array, for a matching Attribute type
        /// </summary>
        /// <param name="list">the collection to search, as an array</param>
        /// <param name="attrType">the Attribute type to search for</param>
        /// <returns>the index of the attribute requested; -1, if not found or on error</returns>
        public static int FindAttributeIndex(this List<Attribute> list, Type attrType)
        {
            try
            {
                if (list != null && list.Count > 0)
                {
                    // Compares exact runtime types, so a subclass does not match its base
                    // attribute type. The first match wins when a type occurs more than once.
                    return list.FindIndex(attr => attr.GetType().Equals(attrType));
                }
            }
            catch
            { }
            return -1;
        }

        /// <summary>
        /// Adds or replaces a specific Attribute type within the Attribute array
        /// </summary>
        /// <param name="array">the Attribute array to be modified</param>
        /// <param name="attr">the Attribute to be added to the list; if a matching type already exists in the list, it
        /// will be replaced with the supplied type</param>
        public static Attribute[] AddAttribute(this Attribute[] array, Attribute attr)
        {
            try
            {
                if (attr != null)
                {
                    if (array != null && array.Length > 0)
                    {
                        List<Attribute> list = new List<Attribute>(array);
                        // An existing attribute of the same type keeps its position and is
                        // overwritten. A new type is appended at the end.
                        int index = FindAttributeIndex(list, attr.GetType());
                        if (-1 < index)
                        {
                            list[index] = attr;
                        }
                        else
                        {
                            list.Add(attr);
                        }
                        // ToArray builds a new array, so the caller's array still holds the old
                        // set.
                        return list.ToArray();
                    }
                    else
                    {
                        // With no existing attributes, the result holds attr alone.
                        return new Attribute[] { attr };
                    }
                }
            }
            catch
            { }
            return new Attribute[0];
        }

        /// <summary>
        /// Adds or replaces a specific Attribute type within an AttributeCollection
        /// </summary>
        /// <param name="collection">the AttributeCollection to be modified as an array</param>
        /// <param name="attr">the Attribute to be added to the collection; if a matching type already exists in the
        /// collection, it will be replaced with the supplied type</param>
        public static Attribute[] AddAttribute(this AttributeCollection collection, Attribute attr)
        {
            // ToArray turns a null collection into an empty array, so a null collection is
            // accepted here.
            return AddAttribute(collection.ToArray(), attr);
        }

        /// <summary>
        /// Adds or replaces multiple Attribute types within the Attribute array
        /// </summary>
        /// <param name="array">the Attribute array to be modified</param>
        /// <param name="attrs">the Attributes to be added to the list; if a matching type already exists in the list, it
        /// will be replaced with the supplied type</param>
        public static Attribute[] AddAttributes(this Attribute[] array, Attribute[] attrs)
        {
            // Attributes are applied one at a time against the growing list, so a later entry in
            // attrs overrides an earlier one of the same type. Example: adding {Category("A"),
            // Category("B")} to an array without a category leaves one CategoryAttribute, "B".
            try
            {
                if (attrs != null && attrs.Length > 0)
                {
                    if (array != null && array.Length > 0)
                    {
                        List<Attribute> list = new List<Attribute>(array);
                        foreach (Attribute attr in attrs)
                        {
                            int index = FindAttributeIndex(list, attr.GetType());
                            if (-1 < index)
                            {
                                list[index] = attr;
                            }
                            else
                            {
                                list.Add(attr);
                            }
                        }
                        return list.ToArray();
                    }
                    else
                    {
                        // The attrs array itself is returned here, not a copy, so later changes to
                        // it are seen by the caller.
                        return attrs;
                    }
                }
                else if (array != null)
                {
                    return array;
                }
            }
            catch
            { }
            return new Attribute[0];
        }

        /// <summary>
        /// Adds or replaces multiple Attribute types within an AttributeCollection
        /// </summary>
        /// <param name="collection">the AttributeCollection to be modified as an array</param>
        /// <param name="attrs">the Attributes to be added to the list; if a matching type already exists in the list, it
        /// will be replaced with the supplied type</param>
        public static Attribute[] AddAttributes(this AttributeCollection collection, Attribute[] attrs)
        {
            return AddAttributes(collection.ToArray(), attrs);
        }

        /// <summary>
        /// Removes a specific Attribute type from the Attribute array
        /// </summary>
        /// <param name="array">the Attribute array to be modified</param>
        /// <param name="attrType">the type of Attribute to be removed from the array</param>
        public static Attribute[] RemoveAttribute(this Attribute[] array, Type attrType)
        {
            try
            {
                // Only the first attribute of the given type is removed.
                if (array != null && array.Length > 0 && attrType != null)
                {
                    List<Attribute> list = new List<Attribute>(array);
                    int index = FindAttributeIndex(list, attrType);
                    if (-1 < index)
                    {
                        list.RemoveAt(index);
                    }
                    return list.ToArray();
                }
            }
            catch { }
            // Returns the very same array instance when there is nothing to remove from or no type
            // was given.
            return array;
        }

        /// <summary>
        /// Removes a specific Attribute type from an AttributeCollection
        /// </summary>
        /// <param name="collection">the AttributeCollection to be modified as an Attribute array</param>
        /// <param name="attrType">the type of Attribute to be removed from the collection</param>
        public static Attribute[] RemoveAttribute(this AttributeCollection collection, Type attrType)
        {
            return RemoveAttribute(collection.ToArray(), attrType);
        }

        /// <summary>
        /// Removes a specific Attribute type from the Attribute array
        /// </summary>
        /// <param name="array">the Attribute array to be modified</param>
        /// <param name="attrTypeName">the type name of the Attribute to be removed from the array</param>
        public static Attribute[] RemoveAttribute(this Attribute[] array, string attrTypeName)
        {
            // Type.GetType with a name that is not assembly-qualified only searches the calling
            // assembly and mscorlib. Attribute types from other assemblies need their
            // assembly-qualified name. An unresolved name gives null, and the array comes back
            // unchanged.
            return RemoveAttribute(array, Type.GetType(attrTypeName));
        }

        /// <summary>
        /// Removes a specific Attribute type from an AttributeCollection
        /// </summary>
        /// <param name="collection">the AttributeCollection to be modified as an Attribute array</param>
        /// <param name="attrTypeName">the name of the Attribute type to be removed from the collection</param>
        public static Attribute[] RemoveAttribute(this AttributeCollection collection, string attrTypeName)
        {
            // Forwards to the Type overload for AttributeCollection, which converts through
            // ToArray.
            return RemoveAttribute(collection, Type.GetType(attrTypeName));
        }
    }
}

/*
 * Turns XProp XML text into an object model. Parse checks the text first, and only then runs the
 * protected constructor. That constructor walks the root's direct children once. It files enum and
 * image elements under their name attribute and keeps a configuration element as Configuration,
 * passing this document as the owner of each child object. Clone rebuilds a full model from a copy
 * of the XDocument, so the copy does not share nodes with the original. Parse logs and rethrows
 * any failure, and returns null when the text is empty or fails a check.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Plugins.XmlConfig
{
    [Serializable]
    public class XPropDocument
    {
        /// <summary>
        /// Parse accepts a document only when its root version attribute equals this string
        /// exactly, so "0.10" or " 0.1" yields null.
        /// </summary>
        public const string CURRENT_VERSION = "0.1";

        protected string signature = "";

        public String Signature
        {
            get
            {
                return signature;
            }
            set
            {
                signature = !value.IsEmpty() ? value : ""; //String.Empty, if value is null Or empty; otherwise, value
            }
        }

        public XDocument xDocument { get; set; }

        public Dictionary<string, XPropEnum> Enums
        {
            get { return enums; }
        }
        /// <summary>
        /// Keyed by each enum element's name attribute, in document order.
        /// </summary>
        protected Dictionary<string, XPropEnum> enums = new Dictionary<string, XPropEnum>();

        public Dictionary<String, XPropElement> Images
        {
            get { return images; }
        }
        protected Dictionary<string, XPropElement> images = new Dictionary<string, XPropElement>();

        public XPropConfiguration Configuration
        {
            get { return config; }
            set { config = value; }
        }

        protected XPropConfiguration config;

        /// <summary>
        /// Children are read only when the document and its root exist; otherwise signature stays
        /// empty and both maps stay empty. Element names match case-insensitively, and an enum or
        /// image with no name attribute is skipped. A repeated name makes Dictionary.Add throw.
        /// With several configuration elements the last one read becomes Configuration. The field
        /// is assigned directly, bypassing the Signature setter.
        /// </summary>
        protected XPropDocument(string signature, XDocument document)
        {
            this.xDocument = document;
            if (xDocument != null && xDocument.Root != null)
            {
                this.signature = signature;
                foreach (var element in xDocument.Root.Elements())
                {
                    XAttribute elementNameAttribute = element.Attribute("name");
                    if (element.Name.LocalName.EqualsIgnoreCase("enum"))
                    {
                        if (elementNameAttribute != null)
                        {
                            enums.Add(elementNameAttribute.Value, new XPropEnum(element, this));
                        }
                    }
                    else if (element.Name.LocalName.EqualsIgnoreCase("image"))
                    {
                        if (elementNameAttribute != null)
                        {
                            images.Add(elementNameAttribute.Value, new XPropElement(element, this));
                        }
                    }
                    else if (element.Name.LocalName.EqualsIgnoreCase("configuration"))
                    {
                        Configuration = new XPropConfiguration(element, this);
                    }
                }
            }
        }

        public static XPropDocument Parse(string signature, string xmlContent)
        {
            XPropDocument document = null;
            try
            {
                if (!xmlContent.IsEmpty())
                {
                    XDocument xDocument = XDocument.Parse(xmlContent);
                    XAttribute documentVersionAttribute = xDocument.Root.Attribute("version");
                    // All three checks must pass before a model is built. The DOCTYPE name is
                    // compared case-insensitively, but the version is compared exactly.
                    if (xDocument.DocumentType.Name.EqualsIgnoreCase("xprop") 
                        && documentVersionAttribute != null && CURRENT_VERSION.Equals(documentVersionAttribute.Value)
                        && xDocument.Root.HasElements)
                    {
                        document = new XPropDocument(signature, xDocument);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the signature for context and then rethrown with its
                // original stack, so callers see the exception rather than a null result.
                Log.LogException(ex, true, "(Xprop: {0})", signature);
                throw;
            }
            return document;
        }

        public static XPropDocument Parse(string xmlContent)
        {
            return Parse("", xmlContent);
        }

        public XPropDocument Clone()
        {
            if (xDocument != null)
            {
                // The copied XDocument is handed straight to the constructor, which skips Parse's
                // doctype and version checks and builds new enum, image and configuration objects
                // bound to the clone.
                return new XPropDocument(signature, new XDocument(xDocument));
            }
            return null;
        }

        public String ToFormattedString()
        {
            return xDocument.ToString();
        }

        public override string ToString()
        {
            // The signature doubles as the display text.
            return this.Signature;
        }
    }
}

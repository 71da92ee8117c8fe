/*
 * Builds an in-memory description of one configuration attribute from an XML attribute node. The
 * constructor reads the required name and then hands the node to AddToAttribute, which decodes the
 * type, the key and requirement flags, the default value, the validation settings and the
 * extension. AddToAttribute can be called again with another node for the same attribute. Each
 * call overwrites only the fields whose XML attributes are present, so later nodes add to or
 * override earlier ones. For enum and flags types the child nodes are collected as name/value
 * pairs, and read-only properties expose the result.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Xml;

#endregion

namespace AppcmdUI
{
    // the attribute metadata is initialized by the XmlMetadataParser
    // it is currently only calibrated to read the xml metadata exposed
    // by Appcmd.exe
    // there is:
    // 1) an <attribute name="name"> node
    public class Attribute
    {
        public const ClassType CType = ClassType.Attribute;

        private string m_name;
        private string m_extension;
        private AttributeType m_type;
        private bool m_required;
        private bool m_isUniqueKey;
        private bool m_isCombinedKey;
        private string m_defaultValue;
        private bool m_encrypted;
        private bool m_allowInfinite;
        private string m_timespanFormat;
        private ValidationTypeType m_validationType;
        private string m_validationParameter;
        /// <summary>
        /// Holds the name/value pairs from the child nodes of enum and flags attributes. It is
        /// created empty in the constructor, so it is never null, and it stays empty for every
        /// other type.
        /// </summary>
        private Dictionary<string, string> m_enumflagDictionary;

        /// <summary>
        /// The node must carry name and type attributes, because GetNamedItem returns null for a
        /// missing one and reading Value from it throws a NullReferenceException.
        /// </summary>
        public Attribute(XmlNode childNode)
        {
            m_enumflagDictionary = new Dictionary<string, string>();

            m_name = childNode.Attributes.GetNamedItem("name").Value;
            AddToAttribute(childNode);
        }

        public void AddToAttribute(XmlNode childNode)
        {
            // The type is upper-cased with the invariant culture so matching ignores case; for
            // example type="enum" becomes "ENUM" and selects AttributeType.Enum. A type that
            // matches none of the branches leaves m_type as it was, which is the enum's default
            // value on the first call or the type set by an earlier call.
            string attributeType = childNode.Attributes.GetNamedItem("type").Value.ToUpperInvariant();

            if (attributeType == "BOOL")
            {
                m_type = AttributeType.Bool;
            }
            else if (attributeType == "ENUM")
            {
                m_type = AttributeType.Enum;
                // Enum and flags share the same child-node format, so both fill the one
                // dictionary.
                FillEnumFlagDictionary(childNode);
            }
            else if (attributeType == "FLAGS")
            {
                m_type = AttributeType.Flags;
                FillEnumFlagDictionary(childNode);
            }
            else if (attributeType == "UINT")
            {
                m_type = AttributeType.UInt;
            }
            else if (attributeType == "INT")
            {
                m_type = AttributeType.Int;
            }
            else if (attributeType == "INT64")
            {
                m_type = AttributeType.Int64;
            }
            else if (attributeType == "STRING")
            {
                m_type = AttributeType.String;
            }
            else if (attributeType == "TIMESPAN")
            {
                m_type = AttributeType.TimeSpan;
            }
            
            // Each flag is set only when its XML attribute is present, so a later node that omits
            // it keeps the earlier value. The comparison is case-sensitive: only the exact text
            // "true" gives true, and "True" gives false.
            if (childNode.Attributes.GetNamedItem("isUniqueKey") != null)
            {
                m_isUniqueKey = 
                    (childNode.Attributes.GetNamedItem("isUniqueKey").Value == "true");
            }
            
            if (childNode.Attributes.GetNamedItem("isCombinedKey") != null)
            {
                m_isCombinedKey =
                    (childNode.Attributes.GetNamedItem("isCombinedKey").Value == "true");
            }

            if (childNode.Attributes.GetNamedItem("required") != null)
            {
                m_required =
                    (childNode.Attributes.GetNamedItem("required").Value == "true");
            }

            // The default value, timespan format, validation parameter and extension are kept as
            // raw strings, with no parsing or checking here.
            if (childNode.Attributes.GetNamedItem("defaultValue") != null)
            {
                m_defaultValue = childNode.Attributes.GetNamedItem("defaultValue").Value;
            }

            if (childNode.Attributes.GetNamedItem("encrypted") != null)
            {
                m_encrypted =
                    (childNode.Attributes.GetNamedItem("encrypted").Value == "true");
            }

            if (childNode.Attributes.GetNamedItem("allowInfinite") != null)
            {
                m_allowInfinite =
                    (childNode.Attributes.GetNamedItem("allowInfinite").Value == "true");
            }

            if (childNode.Attributes.GetNamedItem("timeSpanFormat") != null)
            {
                m_timespanFormat = childNode.Attributes.GetNamedItem("timeSpanFormat").Value;
            }

            if (childNode.Attributes.GetNamedItem("validationType") != null)
            {
                // Validation type names are matched case-insensitively, like the type, and an
                // unrecognised name leaves m_validationType unchanged.
                string validationType = childNode.Attributes.GetNamedItem("validationType").Value.ToUpperInvariant();

                if (validationType == "APPLICATIONPOOLNAME")
                {
                    m_validationType = ValidationTypeType.ApplicationPoolName;
                }
                else if (validationType == "SITENAME")
                {
                    m_validationType = ValidationTypeType.SiteName;
                }
                else if (validationType == "APPLICATIONPATH")
                {
                    m_validationType = ValidationTypeType.ApplicationPath;
                }
                else if (validationType == "VIRTUALDIRECTORYPATH")
                {
                    m_validationType = ValidationTypeType.VirtualDirectoryPath;
                }
                else if (validationType == "NONEMPTYSTRING")
                {
                    m_validationType = ValidationTypeType.NonEmptyString;
                }
                else if (validationType == "REQUIRETRIMMEDSTRING")
                {
                    m_validationType = ValidationTypeType.RequireTrimmedString;
                }
                else if (validationType == "TIMESPANRANGE")
                {
                    m_validationType = ValidationTypeType.TimeSpanRange;
                }
                else if (validationType == "INTEGERRANGE")
                {
                    m_validationType = ValidationTypeType.IntegerRange;
                }
            }

            if (childNode.Attributes.GetNamedItem("validationParameter") != null)
            {
                m_validationParameter = childNode.Attributes.GetNamedItem("validationParameter").Value;
            }
            
            if (childNode.Attributes.GetNamedItem("extension") != null)
            {
                m_extension = childNode.Attributes.GetNamedItem("extension").Value;
            }
        }

        /// <summary>
        /// Every child node of the attribute node must have name and value attributes.
        /// Dictionary.Add throws ArgumentException on a repeated name. The same happens if one enum
        /// or flags attribute is passed to AddToAttribute twice, since entries are never cleared.
        /// </summary>
        private void FillEnumFlagDictionary(XmlNode attributeNode)
        {
            foreach (XmlNode childNode in attributeNode.ChildNodes)
            {
                string name = childNode.Attributes.GetNamedItem("name").Value;
                string value = childNode.Attributes.GetNamedItem("value").Value;

                m_enumflagDictionary.Add(name, value);
            }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Extension
        {
            get { return m_extension; }
        }

        public AttributeType Type
        {
            get { return m_type; }
        }

        public bool Required
        {
            get { return m_required; }
        }

        public bool IsUniqueKey
        {
            get { return m_isUniqueKey; }
        }

        public bool IsCombinedKey
        {
            get { return m_isCombinedKey; }
        }

        public string DefaultValue
        {
            get { return m_defaultValue; }
        }

        public bool Encrypted
        {
            get { return m_encrypted; }
        }

        public bool AllowInfinite
        {
            get { return m_allowInfinite; }
        }

        public string TimespanFormat
        {
            get { return m_timespanFormat; }
        }

        public ValidationTypeType ValidationType
        {
            get { return m_validationType; }
        }

        public string ValidationParameter
        {
            get { return m_validationParameter; }
        }

        /// <summary>
        /// Returns the dictionary field itself rather than a copy, so changes made by callers show
        /// up in this Attribute.
        /// </summary>
        public Dictionary<string, string> EnumOrFlagDictionary
        {
            get { return m_enumflagDictionary; }
        }
    }
}

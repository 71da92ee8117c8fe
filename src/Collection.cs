/*
 * Builds an in-memory model of one collection definition from a schema XML node and lets later
 * nodes for the same collection merge into it. AddToCollection copies the optional scalar
 * attributes, then walks the child nodes. For each child it either creates an Attribute, Element,
 * nested Collection or Method and stores it in a dictionary, or passes the node to the existing
 * object's merge method. SectionSchema and nested collections use this same constructor and merge
 * path, so a tree of these objects follows the schema's nesting.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AppcmdUI
{
    public class Collection
    {
        public const ClassType CType = ClassType.Collection;
        /// <summary>
        /// Holds the addElement attribute's value, which is also the key under which a parent
        /// section or collection stores this object.
        /// </summary>
        private string m_addElement;
        private string m_removeElement;
        private string m_clearElement;
        private string m_defaultElement;
        /// <summary>
        /// Each flag is false unless its attribute's value is exactly "true", compared
        /// case-sensitively, so "True" or "1" reads as false.
        /// </summary>
        private bool m_mergeAppend;
        private bool m_allowDuplicates;
        private bool m_allowUnrecognizedAttributes;
        /// <summary>
        /// Children are keyed by their name attribute, except nested collections, which are keyed
        /// by their addElement value.
        /// </summary>
        private Dictionary<string, Attribute> m_attributes;
        private Dictionary<string, Element> m_elements;
        private Dictionary<string, Collection> m_collections;
        private Dictionary<string, Method> m_methods;

        /// <summary>
        /// The dictionaries must exist before AddToCollection runs, because it adds to them and
        /// would throw on a null dictionary.
        /// </summary>
        public Collection(XmlNode collectionNode)
        {
            this.m_attributes = new Dictionary<string, Attribute>();
            this.m_elements = new Dictionary<string, Element>();
            this.m_collections = new Dictionary<string, Collection>();
            this.m_methods = new Dictionary<string, Method>();
            this.AddToCollection(collectionNode);
        }

        /// <summary>
        /// Merges one collection node into this object. Each scalar changes only when its attribute
        /// is present, so a later node overrides the values it names and keeps the rest. For
        /// example, a first node with allowDuplicates="true" followed by a second node without it
        /// leaves AllowDuplicates true.
        /// </summary>
        public void AddToCollection(XmlNode collectionNode)
        {
            if (collectionNode.Attributes.GetNamedItem("addElement") != null)
            {
                this.m_addElement = collectionNode.Attributes.GetNamedItem("addElement").Value;
            }
            if (collectionNode.Attributes.GetNamedItem("removeElement") != null)
            {
                this.m_removeElement = collectionNode.Attributes.GetNamedItem("removeElement").Value;
            }
            if (collectionNode.Attributes.GetNamedItem("clearElement") != null)
            {
                this.m_clearElement = collectionNode.Attributes.GetNamedItem("clearElement").Value;
            }
            if (collectionNode.Attributes.GetNamedItem("defaultElement") != null)
            {
                this.m_defaultElement = collectionNode.Attributes.GetNamedItem("defaultElement").Value;
            }
            if (collectionNode.Attributes.GetNamedItem("mergeAppend") != null)
            {
                this.m_mergeAppend = collectionNode.Attributes.GetNamedItem("mergeAppend").Value == "true";
            }
            if (collectionNode.Attributes.GetNamedItem("allowDuplicates") != null)
            {
                this.m_allowDuplicates = collectionNode.Attributes.GetNamedItem("allowDuplicates").Value == "true";
            }
            if (collectionNode.Attributes.GetNamedItem("allowUnrecognizedAttributes") != null)
            {
                this.m_allowUnrecognizedAttributes = collectionNode.Attributes.GetNamedItem("allowUnrecognizedAttributes").Value == "true";
            }
            // Child node names are compared upper-cased, so "attribute" and "ATTRIBUTE" take the
            // same branch. Comments, text and any other node names fall through the switch and are
            // ignored.
            foreach (XmlNode collectionProperty in collectionNode.ChildNodes)
            {
                string collectionPropertyName = collectionProperty.Name.ToUpperInvariant();
                switch (collectionPropertyName)
                {
                    case "ATTRIBUTE":
                        // Attribute, element and method nodes need a name attribute, and nested
                        // collection nodes need an addElement attribute. GetNamedItem returns null
                        // when the attribute is missing, and reading Value then throws.
                        string attributeName = collectionProperty.Attributes.GetNamedItem("name").Value;
                        Attribute attribute = null;
                        // A repeated key merges into the existing object instead of calling
                        // Dictionary.Add again, which would throw on a duplicate key.
                        if (!m_attributes.ContainsKey(attributeName))
                        {
                            attribute = new Attribute(collectionProperty);
                            m_attributes.Add(attributeName, attribute);
                        }
                        else
                        {
                            attribute = m_attributes[attributeName];
                            attribute.AddToAttribute(collectionProperty);
                        }
                        break;

                    case "COLLECTION":
                        string addElement = collectionProperty.Attributes.GetNamedItem("addElement").Value;
                        Collection collection = null;
                        if (!m_collections.ContainsKey(addElement))
                        {
                            // Nested collections recurse through this same constructor and merge
                            // path, so the depth of the model follows the depth of the XML.
                            collection = new Collection(collectionProperty);
                            m_collections.Add(addElement, collection);
                        }
                        else
                        {
                            collection = m_collections[addElement];
                            collection.AddToCollection(collectionProperty);
                        }
                        break;
                    case "ELEMENT":
                        string elementName = collectionProperty.Attributes.GetNamedItem("name").Value;
                        Element element = null;
                        if (!m_elements.ContainsKey(elementName))
                        {
                            element = new Element(collectionProperty);
                            m_elements.Add(elementName, element);
                        }
                        else
                        {
                            element = m_elements[elementName];
                            element.AddToElement(collectionProperty);
                        }
                        break;
                    case "METHOD":
                        string methodName = collectionProperty.Attributes.GetNamedItem("name").Value;
                        Method method = null;
                        if (!m_methods.ContainsKey(methodName))
                        {
                            method = new Method(collectionProperty);
                            m_methods.Add(methodName, method);
                        }
                        else
                        {
                            method = m_methods[methodName];
                            method.AddToMethod(collectionProperty);
                        }
                        break;
                }
            }
        }

        public string AddElement
        {
            get { return this.m_addElement; }
        }

        public string RemoveElement
        {
            get { return this.m_removeElement; }
        }

        public string ClearElement
        {
            get { return this.m_clearElement; }
        }

        public string DefaultElement
        {
            get { return this.m_defaultElement; }
        }

        public bool MergeAppend
        {
            get { return this.m_mergeAppend; }
        }

        public bool AllowDuplicates
        {
            get { return this.m_allowDuplicates; }
        }

        public bool AllowUnrecognizedAttributes
        {
            get { return this.m_allowUnrecognizedAttributes; }
        }

        /// <summary>
        /// The getters return the live dictionaries, so changes a caller makes to them change this
        /// collection's definition.
        /// </summary>
        public Dictionary<string, Attribute> Attributes
        {
            get { return this.m_attributes; }
        }

        public Dictionary<string, Element> Elements
        {
            get { return this.m_elements; }
        }

        public Dictionary<string, Collection> Collections
        {
            get { return this.m_collections; }
        }

        public Dictionary<string, Method> Methods
        {
            get { return this.m_methods; }
        }

    }
}

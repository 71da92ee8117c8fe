/*
 * Builds a tree of configuration elements from XML, where each Element holds its own attributes,
 * child elements, collections and methods in dictionaries keyed by name. AddToElement walks the
 * child nodes of an element node. For each one it either creates a new entry or merges the node
 * into the existing entry with the same key, so one element can be fed several nodes and their
 * contents are unioned. Child elements are built recursively through the constructor, which itself
 * calls AddToElement, so a whole subtree is read in one call.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Xml;

#endregion

namespace AppcmdUI
{
    public class Element
    {
        public const ClassType CType = ClassType.Element;

        private string m_name;
        private string m_extension;
        private bool m_isCollectionDefault;
        /// <summary>
        /// Keys in these dictionaries are compared case-sensitively by the default comparer, while
        /// child node names are matched ignoring case. As a result, attributes named "Name" and
        /// "name" become separate entries.
        /// </summary>
        private Dictionary<string, Attribute> m_attributes;
        private Dictionary<string, Element> m_elements;
        private Dictionary<string, Collection> m_collections;
        private Dictionary<string, Method> m_methods;

        // since elements are declared globally in schema.xml and then
        // used in a tree fashion in command-specific nodes, the element
        // may be recreated as the tree is generated. the 1st element
        // received represents the root element.
        public Element(XmlNode elementNode)
        {
            // Reading Value throws if the node has no name attribute, since GetNamedItem then
            // returns null.
            m_name = elementNode.Attributes.GetNamedItem("name").Value;
            m_attributes = new Dictionary<string, Attribute>();
            m_elements = new Dictionary<string, Element>();
            m_collections = new Dictionary<string, Collection>();
            m_methods = new Dictionary<string, Method>();

            AddToElement(elementNode);
        }

        /// <summary>
        /// Works like the first constructor but takes the name from the caller instead of the
        /// node's name attribute, so the node need not have one.
        /// </summary>
        public Element(XmlNode elementNode, string name)
        {
            m_name = name;
            m_attributes = new Dictionary<string, Attribute>();
            m_elements = new Dictionary<string, Element>();
            m_collections = new Dictionary<string, Collection>();
            m_methods = new Dictionary<string, Method>();

            AddToElement(elementNode);
        }

        public void AddToElement(XmlNode elementNode)
        {
            // note: the element information found in schema.xml is universal
            //       across all commands; likewise, the element information
            //       found in command-specific XML nodes must be unioned
            //       into the existing Element.

            if (elementNode.Attributes.GetNamedItem("isCollectionDefault") != null)
            {
                // As in Attribute, the flag is set only when present and only the exact text
                // "true" counts, so an omitted flag keeps the value from an earlier node.
                m_isCollectionDefault =
                    (elementNode.Attributes.GetNamedItem("isCollectionDefault").Value == "true");
            }

            if (elementNode.Attributes.GetNamedItem("extension") != null)
            {
                m_extension = elementNode.Attributes.GetNamedItem("extension").Value;
            }

            foreach (XmlNode childNode in elementNode.ChildNodes)
            {
                // Child nodes whose names match none of the four branches, such as comments or
                // unknown tags, are skipped without error.
                string upperCaseNodeName = childNode.Name.ToUpperInvariant();
                if (upperCaseNodeName == "ATTRIBUTE")
                {
                    string name = childNode.Attributes.GetNamedItem("name").Value;
                    
                    Attribute attribute = null;
                    
                    // attributes are declared globally, but not always used
                    if (!m_attributes.ContainsKey(name))
                    {
                        attribute = new Attribute(childNode);
                        m_attributes.Add(name, attribute);
                    }
                    else
                    {
                        attribute = m_attributes[name];
                        attribute.AddToAttribute(childNode);
                    }
                }
                else if (upperCaseNodeName == "COLLECTION")
                {
                    // Collections are keyed by their addElement attribute rather than a name
                    // attribute, so two collection nodes with the same addElement value merge into
                    // one entry.
                    string name = childNode.Attributes.GetNamedItem("addElement").Value;
                    
                    Collection collection = null;
                    
                    // collections are declared globally, but not always used
                    if (!m_collections.ContainsKey(name))
                    {
                        collection = new Collection(childNode);
                        m_collections.Add(name, collection);
                    }
                    else
                    {
                        collection = m_collections[name];
                        collection.AddToCollection(childNode);
                    }
                }
                else if (upperCaseNodeName == "ELEMENT")
                {
                    string name = childNode.Attributes.GetNamedItem("name").Value;
                    
                    Element element = null;
                    
                    // elements are declared globally, but not always used
                    if (!m_elements.ContainsKey(name))
                    {
                        // The new child's constructor calls AddToElement on the child node, so
                        // nested elements, attributes, collections and methods are read
                        // recursively to any depth.
                        element = new Element(childNode);
                        m_elements.Add(name, element);
                    }
                    else
                    {
                        element = m_elements[name];
                        // Merging into an existing child recurses the same way, so a second node
                        // can add new grandchildren or override flags without replacing what was
                        // read before.
                        element.AddToElement(childNode);
                    }
                }
                else if (upperCaseNodeName == "METHOD")
                {
                    string name = childNode.Attributes.GetNamedItem("name").Value;

                    Method method = null;

                    // methods are declared globally, but not always used
                    if (!m_methods.ContainsKey(name))
                    {
                        method = new Method(childNode);
                        m_methods.Add(name, method);
                    }
                    else
                    {
                        method = m_methods[name];
                        method.AddToMethod(childNode);
                    }
                }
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

        public bool IsCollectionDefault
        {
            get { return m_isCollectionDefault; }
        }

        public Dictionary<string, Attribute> Attributes
        {
            get { return m_attributes; }
        }

        public Dictionary<string, Element> Elements
        {
            get { return m_elements; }
        }

        public Dictionary<string, Collection> Collections
        {
            get { return m_collections; }
        }

        public Dictionary<string, Method> Methods
        {
            get { return m_methods; }
        }
    }
}

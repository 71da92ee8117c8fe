/*
 * Models one configuration section definition from a sectionSchema XML node as dictionaries of
 * attributes, elements, collections and methods. The constructor takes the section name and
 * creates empty dictionaries before AddToSection fills them. ConfigSchema calls AddToSection again
 * whenever the same section name reappears, so definitions spread over several nodes or files
 * merge into one object. Each child kind is built by its own class from its child node, and those
 * classes recurse for nested elements and collections.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AppcmdUI
{
    public class SectionSchema
    {
        public const ClassType CType = ClassType.Section;
        private string m_name;
        private Dictionary<string, Attribute> m_attributes;
        private Dictionary<string, Element> m_elements;
        private Dictionary<string, Collection> m_collections;
        private Dictionary<string, Method> m_methods;

        public SectionSchema(XmlNode sectionSchema)
        {
            // The name comes only from the first node, and later merged nodes never change it.
            this.m_name = sectionSchema.Attributes.GetNamedItem("name").Value;
            this.m_attributes = new Dictionary<string, Attribute>();
            this.m_elements = new Dictionary<string, Element>();
            this.m_collections = new Dictionary<string, Collection>();
            this.m_methods = new Dictionary<string, Method>();
            this.AddToSection(sectionSchema);
        }

        public void AddToSection(XmlNode sectionSchema)
        {
            XmlNodeList sectionProperties = sectionSchema.ChildNodes;
            foreach (XmlNode sectionProperty in sectionProperties)
            {
                // Node names are matched upper-cased. Comments, text and unknown nodes fall
                // through the switch and are ignored.
                string sectionPropertyName = sectionProperty.Name.ToUpperInvariant();
                switch (sectionPropertyName)
                {
                    case "ATTRIBUTE":
                        
                        // The node needs a name attribute; GetNamedItem returns null when it is
                        // missing, and reading Value then throws.
                        string attributeName = sectionProperty.Attributes.GetNamedItem("name").Value;
                        Attribute attribute = null;
                        // A repeated attribute name merges into the existing Attribute rather than
                        // being added, since Dictionary.Add throws on a duplicate key.
                        if (!m_attributes.ContainsKey(attributeName))
                        {
                            attribute = new Attribute(sectionProperty);
                            m_attributes.Add(attributeName, attribute);
                        }
                        else
                        {
                            attribute = m_attributes[attributeName];
                            attribute.AddToAttribute(sectionProperty);
                        }
                        break;

                    case "COLLECTION":
                        // Collections are keyed by their addElement value, not by a name, in the
                        // same way Collection keys its nested collections. A collection node
                        // without addElement throws here.
                        string addElement = sectionProperty.Attributes.GetNamedItem("addElement").Value;
                        Collection collection = null;
                        if (!m_collections.ContainsKey(addElement))
                        {
                            collection = new Collection(sectionProperty);
                            m_collections.Add(addElement, collection);
                        }
                        else
                        {
                            collection = m_collections[addElement];
                            collection.AddToCollection(sectionProperty);
                        }
                        break;
                    case "ELEMENT":
                        string elementName = sectionProperty.Attributes.GetNamedItem("name").Value;
                        Element element = null;
                        if (!m_elements.ContainsKey(elementName))
                        {
                            // Element builds its own nested children from this node, and a
                            // repeated element name merges through AddToElement.
                            element = new Element(sectionProperty);
                            m_elements.Add(elementName, element);
                        }
                        else
                        {
                            element = m_elements[elementName];
                            element.AddToElement(sectionProperty);
                        }
                        break;
                    case "METHOD":
                        string methodName = sectionProperty.Attributes.GetNamedItem("name").Value;
                        Method method = null;
                        if (!m_methods.ContainsKey(methodName))
                        {
                            // A repeated method name goes through AddToMethod, which replaces the
                            // earlier extension and any input or output element.
                            method = new Method(sectionProperty);
                            m_methods.Add(methodName, method);
                        }
                        else
                        {
                            method = m_methods[methodName];
                            method.AddToMethod(sectionProperty);
                        }
                        break;
                }
            }
        }

        public string Name
        {
            get { return this.m_name; }
        }

        /// <summary>
        /// Returns the live dictionaries. CurrentData reads Attributes, Elements and Collections to
        /// walk paths, and any change a caller makes alters this section.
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

/*
 * Holds one method definition from a schema node: its name, its extension attribute, and optional
 * input and output element definitions. The constructor reads the name once. AddToMethod, which
 * parents also call when the same method name appears again, overwrites the extension and
 * replaces, rather than merges, any input or output element found in the node.
 */
using System;
using System.Xml;

namespace AppcmdUI
{
    public class Method
    {
        public const ClassType CType = ClassType.Method;
        private string m_name;
        private string m_extension;
        private Element m_inputElement;
        private Element m_outputElement;

        public Method(XmlNode methodNode)
        {
            this.m_name = methodNode.Attributes.GetNamedItem("name").Value;
            this.AddToMethod(methodNode);
        }

        public void AddToMethod(XmlNode methodNode)
        {
            // The node must have an extension attribute, or reading Value throws; each merged node
            // overwrites the previous value.
            this.m_extension = methodNode.Attributes.GetNamedItem("extension").Value;
            foreach (XmlNode methodProperty in methodNode.ChildNodes)
            {
                // Child names are matched upper-cased, and any other child node is ignored.
                string methodPropertyName = methodProperty.Name.ToUpperInvariant();
                switch (methodPropertyName)
                {
                    case "INPUTELEMENT":
                        // Builds a new Element each time, so a later node's input element replaces
                        // the earlier one.
                        this.m_inputElement = new Element(methodProperty, "inputElement");
                        break;
                    case "OUTPUTELEMENT":
                        this.m_outputElement = new Element(methodProperty, "outputElement");
                        break;
                }
            }
        }

        public string Name
        {
            get { return this.m_name; }
        }

        public string Extension
        {
            get { return this.m_extension; }
        }

        public Element InputElement
        {
            get { return this.m_inputElement; }
        }

        public Element OutputElement
        {
            get { return this.m_outputElement; }
        }

    }
}

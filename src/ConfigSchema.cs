/*
 * Loads IIS configuration schema XML, either from a single file or from every file directly inside
 * a folder, and indexes each sectionSchema element by its name attribute. When the same section
 * name appears again, in the same file or another one, it is merged into the first SectionSchema
 * through AddToSection. The result holds one definition per section name.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace AppcmdUI
{
    public class ConfigSchema
    {
        private Dictionary<string, SectionSchema> m_sections;

        public ConfigSchema(string schemaPath)
        {
            // A path that is neither a folder nor a file fails at once with FileNotFoundException.
            if (!Directory.Exists(schemaPath) && !File.Exists(schemaPath))
            {
                throw new FileNotFoundException("Schema folder/file " + schemaPath + " not found");
            }
            string[] schemaFileNames = null;
            if (Directory.Exists(schemaPath))
            {
                // Only files directly in the folder are read, not subfolders, and each must be
                // well-formed XML or Load throws.
                schemaFileNames = Directory.GetFiles(schemaPath);
            }
            else
            {
                schemaFileNames = new string[] { schemaPath };
            }
            m_sections = new Dictionary<string, SectionSchema>();
            foreach (string schemaFileName in schemaFileNames)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(schemaFileName);
                // Every sectionSchema element anywhere in the document is picked up, at any depth.
                XmlNodeList sectionSchemaNodes = doc.GetElementsByTagName("sectionSchema");
                SectionSchema section = null;
                foreach (XmlNode sectionSchema in sectionSchemaNodes)
                {
                    // Each sectionSchema element needs a name attribute, or reading Value throws.
                    string sectionName = sectionSchema.Attributes.GetNamedItem("name").Value;
                    if (!m_sections.ContainsKey(sectionName))
                    {
                        section = new SectionSchema(sectionSchema);
                        m_sections.Add(sectionName, section);
                    }
                    else
                    {
                        section = m_sections[sectionName];
                        section.AddToSection(sectionSchema);
                    }
                }
            }
        }

        public Dictionary<string, SectionSchema> Sections
        {
            get
            {
                return m_sections;
            }
        }

    }
}

/*
 * Checks configuration-path completions built from the IIS schema through the window, and checks
 * ConfigSchema and CurrentData directly on schema files written to a temporary folder. xUnit
 * creates a new instance for each test, so the constructor gives each test its own empty folder,
 * and Dispose deletes it with its contents. Tests that change the culture or the schema folder
 * reparse the schema in finally, so later tests see the usual schema again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace AppcmdUI.Tests
{
    /// <summary>
    /// Configuration paths from the schema in %windir%\system32\inetsrv\config\schema, and the rules
    /// of reading schema files, on small files written to a temporary folder.
    /// </summary>
    public class SchemaTests : IDisposable
    {
        /// <summary>
        /// The GUID in the name keeps folders of separate instances and runs from clashing.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "AppcmdUI.Tests." + Guid.NewGuid().ToString("N"));

        public SchemaTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private void Write(string fileName, string sections)
        {
            // Each file gets the configSchema root around the sections it is given.
            File.WriteAllText(Path.Combine(m_folder, fileName), "<configSchema>" + sections + "</configSchema>");
        }

        [Fact]
        public void SectionNamesAndConfigPathsComplete()
        {
            using (Form1 form = Window.Open())
            {
                // The command prefix is cut off, so only the section names and their order are
                // compared.
                Assert.Equal(new[] { "applicationPools", "sites", "modules", "defaultDocument", "directoryBrowse" },
                    Array.ConvertAll(Window.Type(form, "appcmd list config /section:"), s => s.Substring("appcmd list config /section:".Length)));

                string[] offered = Window.Type(form, "appcmd set config /section:defaultDocument ");
                Assert.Contains("appcmd set config /section:defaultDocument /enabled", offered);
                Assert.Contains("appcmd set config /section:defaultDocument /files", offered);
                // After a collection name and a dot, only the position filters and the value
                // filter are offered, in this order.
                Assert.Equal(new[] { "[@start", "[@end", "[value='" }.Select(f => "appcmd set config /section:defaultDocument /files." + f),
                    Window.Type(form, "appcmd set config /section:defaultDocument /files."));

                offered = Window.Type(form, "appcmd set apppool Pool1 ");
                Assert.Contains("appcmd set apppool Pool1 /managedPipelineMode", offered);
                Assert.Contains("appcmd set apppool Pool1 /processModel", offered);
                // Defaults for all pools are not offered when setting a single pool.
                Assert.DoesNotContain("appcmd set apppool Pool1 /applicationPoolDefaults", offered);

                // A quoted identifier containing a slash still leads to the vdir's attributes.
                Assert.Contains("appcmd set vdir \"Site1/\" /physicalPath", Window.Type(form, "appcmd set vdir \"Site1/\" "));

                offered = Window.Type(form, "appcmd list site -text:");
                Assert.Contains("appcmd list site -text:site.name", offered);
                Assert.Contains("appcmd list site -text:serverAutoStart", offered);
                Assert.Contains("appcmd list site -text:bindings", offered);
                // -text: offers the site's own attributes; physicalPath, an attribute of virtual
                // directories, is not among them.
                Assert.DoesNotContain("appcmd list site -text:physicalPath", offered);

                Assert.Empty(CurrentData.GetSchemaElementsWithPrefixAndDefaultDepth("directoryBrowse", "", 1));
            }
        }

        [Fact]
        public void ConfigPathsCompleteUnderATurkishCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under tr-TR, upper-casing "i" gives a dotted capital I, so any matching that
            // depended on the current culture would miss names such as enabled or files. The
            // schema is reparsed under this culture before the window opens.
            CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                CurrentData.ReparseConfigSchema();
                using (Form1 form = Window.Open())
                {
                    Assert.Contains("appcmd set config /section:defaultDocument /enabled", Window.Type(form, "appcmd set config /section:defaultDocument "));
                    Assert.Equal(new[] { "[@start", "[@end", "[value='" }.Select(f => "appcmd set config /section:defaultDocument /files." + f),
                        Window.Type(form, "appcmd set config /section:defaultDocument /files."));
                }
            }
            finally
            {
                // The culture is restored and the schema reparsed, so later tests see names parsed
                // under the original culture.
                CultureInfo.CurrentCulture = culture;
                CurrentData.ReparseConfigSchema();
            }
        }

        [Fact]
        public void ASectionNamedInTwoFilesIsMerged()
        {
            Write("a.xml", "<sectionSchema name='system.webServer/x'><attribute name='one' type='bool' /></sectionSchema>");
            Write("b.xml", "<sectionSchema name='system.webServer/x'><attribute name='two' type='string' /></sectionSchema>");
            SectionSchema section = new ConfigSchema(m_folder).Sections["system.webServer/x"];
            // Attributes from both files end up under the one section name.
            Assert.Equal(new[] { "one", "two" }, section.Attributes.Keys.OrderBy(k => k));
        }

        [Fact]
        public void AMissingSchemaFolderThrows()
        {
            // The test expects FileNotFoundException, not DirectoryNotFoundException, for a folder
            // that does not exist.
            Assert.Throws<FileNotFoundException>(() => new ConfigSchema(Path.Combine(m_folder, "missing")));
        }

        [Fact]
        public void SectionsSharingAShortNameAreKeptUnderTheirFullNames()
        {
            Write("schema.xml", "<sectionSchema name='system.webServer/x' /><sectionSchema name='system.ftpServer/x' />" +
                "<sectionSchema name='system.webServer/y' /><sectionSchema name='system.webServer/' />");
            // CONFIGDIR is a private static field, so reflection points CurrentData at the
            // temporary folder. Finally sets it back and reparses.
            FieldInfo folder = typeof(CurrentData).GetField("CONFIGDIR", BindingFlags.NonPublic | BindingFlags.Static);
            object schemaFolder = folder.GetValue(null);
            folder.SetValue(null, m_folder);
            try
            {
                CurrentData.ReparseConfigSchema();
                // y occurs once, so it is keyed by its short name. x occurs under two parents, so
                // both keep their full names. "system.webServer/" has an empty short name and adds
                // no entry, which makes three entries in all.
                Assert.Equal("system.webServer/y", CurrentData.ShortSectionNames["y"]);
                Assert.Equal("system.webServer/x", CurrentData.ShortSectionNames["system.webServer/x"]);
                Assert.Equal("system.ftpServer/x", CurrentData.ShortSectionNames["system.ftpServer/x"]);
                Assert.Equal(3, CurrentData.ShortSectionNames.Count);
            }
            finally
            {
                folder.SetValue(null, schemaFolder);
                CurrentData.ReparseConfigSchema();
            }
        }
    }
}

// Stand-in for IIS's appcmd.exe, which cannot run here. AppcmdUI starts it as
// %windir%\system32\inetsrv\appcmd.exe. It keeps its own state (application pools, sites with their
// applications and virtual directories, modules) in %windir%\system32\inetsrv\config\applicationHost.config,
// keeps backups as folders under %windir%\system32\inetsrv\backup, and lists trace logs from
// %windir%\system32\LogFiles\FailedReqLogFiles. Everything, errors too, goes to standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace AppcmdStub
{
    /// <summary>
    /// One listed object: its type (APPPOOL, SITE, ...), the state node behind it and its attributes,
    /// the first of which is its name. An attribute left unset has an empty value and is not shown.
    /// </summary>
    public class Record
    {
        public string Type;
        public XmlElement Node;
        public List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();

        public Record(string type, XmlElement node, params string[] keysAndValues)
        {
            this.Type = type;
            this.Node = node;
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                this.Attributes.Add(new KeyValuePair<string, string>(keysAndValues[i], keysAndValues[i + 1]));
            }
        }

        public string Name
        {
            get { return this.Attributes[0].Value; }
        }

        public string Get(string key)
        {
            foreach (KeyValuePair<string, string> attribute in this.Attributes)
            {
                if (string.Equals(attribute.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return attribute.Value;
                }
            }
            return null;
        }
    }

    public static class Program
    {
        static readonly string WINDIR = Environment.GetEnvironmentVariable("windir") ?? "";
        static readonly string INETSRV = Path.Combine(WINDIR, "system32", "inetsrv");
        static readonly string STATEFILE = Path.Combine(INETSRV, "config", "applicationHost.config");
        static readonly string BACKUPDIR = Path.Combine(INETSRV, "backup");
        static readonly string TRACEDIR = Path.Combine(WINDIR, "system32", "LogFiles", "FailedReqLogFiles");

        static Dictionary<string, string[]> s_verbs = new Dictionary<string, string[]>
        {
            { "apppool", new[] { "list", "add", "delete" } },
            { "site", new[] { "list", "add", "delete" } },
            { "app", new[] { "list", "add", "delete" } },
            { "vdir", new[] { "list", "add", "delete" } },
            { "module", new[] { "list", "add", "delete", "install", "uninstall" } },
            { "backup", new[] { "list", "add", "delete", "restore" } },
            { "trace", new[] { "list" } },
        };

        public static int Main(string[] args)
        {
            try
            {
                Run(args);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR ( message:" + ex.Message + " )");
                return 1;
            }
        }

        static void Run(string[] args)
        {
            if (WINDIR.Length == 0)
            {
                throw new Exception("The environment variable windir is not set.");
            }
            string verb = args.Length > 0 ? args[0].ToLower() : "";
            string obj = args.Length > 1 ? args[1].ToLower() : "";
            // Only the seven object types in s_verbs are accepted, each with only the verbs listed
            // there. Real appcmd also handles CONFIG, WP and REQUEST objects and verbs such as
            // set, start, stop and recycle, all of which this stub rejects with an error.
            if (!s_verbs.ContainsKey(obj))
            {
                throw new Exception("The object type \"" + obj + "\" is unknown to this stand-in for appcmd.");
            }
            if (!s_verbs[obj].Contains(verb))
            {
                throw new Exception("The verb \"" + verb + "\" is not supported on " + obj.ToUpper() + " objects.");
            }

            // "/key:value" and "-key:value" are switches, a lone "-" reads input like -in, and the
            // first other word is the object's identifier.
            Dictionary<string, string> switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string identifier = null;
            for (int i = 2; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg == "-")
                {
                    switches["in"] = "";
                }
                else if (arg.StartsWith("/") || arg.StartsWith("-"))
                {
                    int colon = arg.IndexOf(':');
                    string key = colon == -1 ? arg.Substring(1) : arg.Substring(1, colon - 1);
                    switches[key] = colon == -1 ? "" : Unquote(arg.Substring(colon + 1));
                }
                else if (identifier == null)
                {
                    identifier = Unquote(arg);
                }
            }
            string idKey = obj + ".name";
            if (identifier == null && switches.ContainsKey(idKey))
            {
                identifier = switches[idKey];
            }

            XmlDocument state = LoadState();
            List<Record> records = Records(obj, state);
            HashSet<string> names = null;
            if (identifier != null)
            {
                names = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { identifier };
            }
            if (switches.ContainsKey("in"))
            {
                names = NamesFromInput(obj.ToUpper() + ".NAME");
            }

            if (verb == "list")
            {
                List<Record> found = records.Where(r => (names == null || names.Contains(r.Name)) && Matches(r, switches)).ToList();
                Print(found, switches);
            }
            else if (verb == "add" || verb == "install")
            {
                Add(obj, state, records, switches);
            }
            else
            {
                if (names == null)
                {
                    throw new Exception("Give the " + obj.ToUpper() + " object to " + verb + " by name.");
                }
                foreach (string name in names)
                {
                    Record record = Find(records, name, obj.ToUpper());
                    if (obj == "backup" && verb == "restore")
                    {
                        // Restore copies back only applicationHost.config, whereas real appcmd
                        // restores every configuration file saved in the backup.
                        File.Copy(Path.Combine(BACKUPDIR, record.Name, "applicationHost.config"), STATEFILE, true);
                        Console.WriteLine("Restored configuration from backup \"" + record.Name + "\"");
                        continue;
                    }
                    if (obj == "backup")
                    {
                        Directory.Delete(Path.Combine(BACKUPDIR, record.Name), true);
                    }
                    else
                    {
                        record.Node.ParentNode.RemoveChild(record.Node);
                        SaveState(state, STATEFILE);
                    }
                    Console.WriteLine(record.Type + " object \"" + record.Name + "\" deleted");
                }
            }
        }

        static string Unquote(string text)
        {
            return text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        /// <summary>
        /// State is read from a root element named appcmdState, with apppool, site and module
        /// children and apps and vdirs nested under sites. Real appcmd reads and writes
        /// applicationHost.config in the configuration/system.applicationHost layout.
        /// </summary>
        static XmlDocument LoadState()
        {
            XmlDocument state = new XmlDocument();
            if (File.Exists(STATEFILE))
            {
                state.Load(STATEFILE);
            }
            else
            {
                state.AppendChild(state.CreateElement("appcmdState"));
            }
            return state;
        }

        static void SaveState(XmlDocument state, string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            state.Save(fileName);
        }

        static List<Record> Records(string obj, XmlDocument state)
        {
            List<Record> records = new List<Record>();
            XmlElement root = state.DocumentElement;
            switch (obj)
            {
                case "apppool":
                    foreach (XmlElement pool in root.SelectNodes("apppool"))
                    {
                        records.Add(new Record("APPPOOL", pool, "APPPOOL.NAME", pool.GetAttribute("name")));
                    }
                    break;
                case "site":
                    foreach (XmlElement site in root.SelectNodes("site"))
                    {
                        records.Add(new Record("SITE", site, "SITE.NAME", site.GetAttribute("name"),
                            "id", site.GetAttribute("id"), "bindings", site.GetAttribute("bindings")));
                    }
                    break;
                case "app":
                    foreach (XmlElement app in root.SelectNodes("site/app"))
                    {
                        string siteName = ((XmlElement)app.ParentNode).GetAttribute("name");
                        records.Add(new Record("APP", app, "APP.NAME", siteName + app.GetAttribute("path"),
                            "APPPOOL.NAME", app.GetAttribute("applicationPool"), "SITE.NAME", siteName, "path", app.GetAttribute("path")));
                    }
                    break;
                case "vdir":
                    foreach (XmlElement vdir in root.SelectNodes("site/app/vdir"))
                    {
                        XmlElement app = (XmlElement)vdir.ParentNode;
                        string appName = ((XmlElement)app.ParentNode).GetAttribute("name") + app.GetAttribute("path");
                        records.Add(new Record("VDIR", vdir, "VDIR.NAME", appName.TrimEnd('/') + vdir.GetAttribute("path"),
                            "APP.NAME", appName, "path", vdir.GetAttribute("path"), "physicalPath", vdir.GetAttribute("physicalPath")));
                    }
                    break;
                case "module":
                    foreach (XmlElement module in root.SelectNodes("module"))
                    {
                        records.Add(new Record("MODULE", module, "MODULE.NAME", module.GetAttribute("name"),
                            "type", module.GetAttribute("type"), "image", module.GetAttribute("image")));
                    }
                    break;
                case "backup":
                    if (Directory.Exists(BACKUPDIR))
                    {
                        foreach (string folder in Directory.GetDirectories(BACKUPDIR).OrderBy(f => f))
                        {
                            records.Add(new Record("BACKUP", null, "BACKUP.NAME", Path.GetFileName(folder)));
                        }
                    }
                    break;
                case "trace":
                    if (Directory.Exists(TRACEDIR))
                    {
                        foreach (string file in Directory.GetFiles(TRACEDIR).OrderBy(f => f))
                        {
                            records.Add(new Record("TRACE", null, "TRACE.NAME", Path.GetFileNameWithoutExtension(file)));
                        }
                    }
                    break;
            }
            return records;
        }

        /// <summary>
        /// The names of the objects that a piped -xml document holds, read from the attribute
        /// (APPPOOL.NAME, ...) that names objects of the listed type.
        /// </summary>
        static HashSet<string> NamesFromInput(string nameAttribute)
        {
            if (!Console.IsInputRedirected)
            {
                throw new Exception("-in reads the output of another command with -xml from standard input.");
            }
            XmlDocument input = new XmlDocument();
            input.LoadXml(Console.In.ReadToEnd());
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlElement element in input.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                string name = element.GetAttribute(nameAttribute);
                if (name.Length > 0)
                {
                    names.Add(name);
                }
            }
            return names;
        }

        /// <summary>
        /// A switch that names an attribute of the record (such as /site.name: on list app) keeps only
        /// the records whose attribute has that value.
        /// </summary>
        static bool Matches(Record record, Dictionary<string, string> switches)
        {
            foreach (KeyValuePair<string, string> filter in switches)
            {
                string value = record.Get(filter.Key);
                if (value != null && !string.Equals(value, filter.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        static void Print(List<Record> records, Dictionary<string, string> switches)
        {
            if (switches.ContainsKey("xml"))
            {
                XmlDocument output = new XmlDocument();
                XmlElement root = (XmlElement)output.AppendChild(output.CreateElement("appcmd"));
                foreach (Record record in records)
                {
                    XmlElement element = (XmlElement)root.AppendChild(output.CreateElement(record.Type));
                    foreach (KeyValuePair<string, string> attribute in Shown(record.Attributes))
                    {
                        element.SetAttribute(attribute.Key, attribute.Value);
                    }
                }
                Console.WriteLine(output.OuterXml.Replace("><", ">\n<"));
                return;
            }
            foreach (Record record in records)
            {
                if (!switches.ContainsKey("text"))
                {
                    IEnumerable<string> rest = Shown(record.Attributes.Skip(1)).Select(a => a.Key + ":" + a.Value);
                    Console.WriteLine(record.Type + " \"" + record.Name + "\" (" + string.Join(",", rest) + ")");
                }
                else if (switches["text"] == "*")
                {
                    foreach (KeyValuePair<string, string> attribute in Shown(record.Attributes))
                    {
                        Console.WriteLine(attribute.Key + ":\"" + attribute.Value + "\"");
                    }
                }
                else if (!string.IsNullOrEmpty(record.Get(switches["text"])))
                {
                    Console.WriteLine(record.Get(switches["text"]));
                }
            }
        }

        static IEnumerable<KeyValuePair<string, string>> Shown(IEnumerable<KeyValuePair<string, string>> attributes)
        {
            return attributes.Where(a => a.Value.Length > 0);
        }

        static string Value(Dictionary<string, string> switches, string key)
        {
            return switches.ContainsKey(key) ? switches[key] : "";
        }

        static string Required(Dictionary<string, string> switches, string key)
        {
            if (Value(switches, key).Length == 0)
            {
                throw new Exception("Missing required attribute /" + key + ".");
            }
            return switches[key];
        }

        static Record Find(List<Record> records, string name, string type)
        {
            Record record = records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            if (record == null)
            {
                throw new Exception("Cannot find " + type + " object with identifier \"" + name + "\".");
            }
            return record;
        }

        static XmlElement NewNode(XmlNode parent, string tag, params string[] keysAndValues)
        {
            XmlElement node = parent.OwnerDocument.CreateElement(tag);
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(keysAndValues[i + 1]))
                {
                    node.SetAttribute(keysAndValues[i], keysAndValues[i + 1]);
                }
            }
            return (XmlElement)parent.AppendChild(node);
        }

        static void Add(string obj, XmlDocument state, List<Record> records, Dictionary<string, string> switches)
        {
            string physicalPath = Value(switches, "physicalPath");
            HashSet<XmlNode> before = new HashSet<XmlNode>(state.SelectNodes("//*").Cast<XmlNode>());
            XmlElement parent = state.DocumentElement;
            switch (obj)
            {
                case "backup":
                    string backupName = switches.ContainsKey("name") ? switches["name"] : "CFGBACKUP-" + DateTime.Now.ToString("yyyyMMdd-HHmmss");
                    string folder = Path.Combine(BACKUPDIR, backupName);
                    if (Directory.Exists(folder))
                    {
                        throw new Exception("BACKUP object \"" + backupName + "\" already exists.");
                    }
                    // Only the stub's own state file is written into the backup folder. Real
                    // appcmd backups also hold other IIS configuration files, such as
                    // administration.config and redirection.config.
                    SaveState(state, Path.Combine(folder, "applicationHost.config"));
                    Console.WriteLine("BACKUP object \"" + backupName + "\" added");
                    return;
                case "apppool":
                    NewNode(parent, "apppool", "name", Unique(records, Required(switches, "name"), "APPPOOL"));
                    break;
                case "module":
                    NewNode(parent, "module", "name", Unique(records, Required(switches, "name"), "MODULE"),
                        "type", Value(switches, "type"), "image", Value(switches, "image"));
                    break;
                case "site":
                    string id = switches.ContainsKey("id") ? switches["id"] :
                        (records.Select(r => int.Parse(r.Get("id"))).DefaultIfEmpty(0).Max() + 1).ToString();
                    parent = NewNode(parent, "site", "name", Unique(records, Required(switches, "name"), "SITE"),
                        "id", id, "bindings", Value(switches, "bindings"));
                    if (physicalPath.Length > 0)
                    {
                        NewNode(NewNode(parent, "app", "path", "/"), "vdir", "path", "/", "physicalPath", physicalPath);
                    }
                    break;
                case "app":
                    XmlElement site = Find(Records("site", state), Required(switches, "site.name"), "SITE").Node;
                    string path = Required(switches, "path");
                    Unique(records, site.GetAttribute("name") + path, "APP");
                    parent = NewNode(site, "app", "path", path, "applicationPool", Value(switches, "applicationPool"));
                    if (physicalPath.Length > 0)
                    {
                        NewNode(parent, "vdir", "path", "/", "physicalPath", physicalPath);
                    }
                    break;
                case "vdir":
                    Record app = Find(Records("app", state), Required(switches, "app.name"), "APP");
                    Unique(records, app.Name.TrimEnd('/') + Required(switches, "path"), "VDIR");
                    NewNode(app.Node, "vdir", "path", switches["path"], "physicalPath", physicalPath);
                    break;
            }
            SaveState(state, STATEFILE);
            foreach (string type in new[] { "site", "app", "vdir", "apppool", "module" })
            {
                foreach (Record record in Records(type, state))
                {
                    if (!before.Contains(record.Node))
                    {
                        Console.WriteLine(record.Type + " object \"" + record.Name + "\" added");
                    }
                }
            }
        }

        static string Unique(List<Record> records, string name, string type)
        {
            if (records.Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception(type + " object \"" + name + "\" already exists.");
            }
            return name;
        }
    }
}

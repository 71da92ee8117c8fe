/*
 * Keeps cached lists of names for app pools, sites, applications, virtual directories, trace
 * files, modules and backups, plus the IDs of w3wp processes. It also builds candidate
 * configuration-path strings from the parsed IIS schema. Each list property builds its list on
 * first read through its Rebuild method, and a rebuild clears and refills the same static list.
 * Trace files refresh after 10 seconds and worker processes on every read.
 * GetSchemaElementsWithPrefixAndDefaultDepth finds a section through ShortSectionNames, whose
 * first read loads schema. It walks the prefix, split by SplitButPreserveStrings, through elements
 * and collections, then hands the node it reaches to AddElementsToCollection to list candidates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace AppcmdUI
{
    public class CurrentData
    {
        /// <summary>
        /// Both paths are expanded once from the windir environment variable when the type is
        /// initialized. BACKUPDIR is scanned by RebuildBackupsList, and CONFIGDIR is loaded as a
        /// schema folder by ReparseConfigSchema.
        /// </summary>
        private static string BACKUPDIR = Environment.ExpandEnvironmentVariables(@"%windir%\system32\inetsrv\backup");
        private static string CONFIGDIR = Environment.ExpandEnvironmentVariables(@"%windir%\system32\inetsrv\config\schema");
        /// <summary>
        /// Stays null until ReparseConfigSchema runs, which happens on the first read of
        /// ShortSectionNames. GetSchemaElementsWithPrefixAndDefaultDepth depends on that read
        /// happening before it uses schema.
        /// </summary>
        public static ConfigSchema schema;
        /// <summary>
        /// Each cache stays null until first built, and the properties treat null as "not built
        /// yet". A rebuild clears and refills the same list object instead of replacing it, so a
        /// reference obtained earlier sees the new contents.
        /// </summary>
        private static List<string> _appPoolsList = null;
        private static List<string> _sitesList = null;
        private static List<string> _applicationsList = null;
        private static List<string> _virtualDirectoriesList = null;
        private static List<string> _traceFilesList = null;
        private static List<string> _workerProcesses = null;
        private static List<string> _backupsList = null;
        private static Dictionary<string, string> _shortSectionNames = null;
        private static List<string> _modulesList = null;
        /// <summary>
        /// Records when the trace list was last built; it starts at type initialization, but the
        /// first read still builds because the list is null.
        /// </summary>
        private static DateTime _traceTime = DateTime.Now;

        public static List<string> AppPoolsList
        {
            get 
            {
                if (_appPoolsList == null)
                {
                    RebuildAppPoolList();
                }
                return _appPoolsList;
            }
        }

        public static List<string> SitesList
        {
            get
            {
                if (_sitesList == null)
                {
                    RebuildSiteList();
                }
                return _sitesList;
            }
        }

        public static List<string> ApplicationsList
        {
            get
            {
                if (_applicationsList == null)
                {
                    RebuildApplicationsList();
                }
                return _applicationsList;
            }
        }

        public static List<string> VirtualDirectoriesList
        {
            get
            {
                if (_virtualDirectoriesList == null)
                {
                    RebuildVirtualDirectoriesList();
                }
                return _virtualDirectoriesList;
            }
        }

        public static List<string> TraceFilesList
        {
            get 
            { 
                // Rebuilds when the list is null or more than 10 seconds have passed since the
                // last build. For example, a read at 0 s builds, a read at 5 s returns the cached
                // list, and a read at 12 s rebuilds and restarts the clock.
                TimeSpan secondsPast = DateTime.Now.Subtract(_traceTime);
                if (_traceFilesList == null || secondsPast.TotalSeconds > 10)
                {
                    _traceTime = DateTime.Now;
                    RebuildTraceFilesList();
                }
                return _traceFilesList;
            }
        }

        public static List<string> WorkerProcesses
        {
            get
            {
                // There is no cache check here: every read enumerates the processes again and
                // refills the same list object.
                RebuildWorkerProcessesList();
                return _workerProcesses;
            }
        }

        public static List<string> BackupsList
        {
            get
            {
                if (_backupsList == null)
                {
                    RebuildBackupsList();
                }
                return _backupsList;
            }
        }

        public static Dictionary<string, string> ShortSectionNames
        {
            get
            {
                // Reading this property is what loads schema, because a null map means
                // ReparseConfigSchema has not run yet.
                if (_shortSectionNames == null)
                {
                    ReparseConfigSchema();
                }
                return _shortSectionNames;
            }
        }

        public static List<string> ModulesList
        {
            get
            {
                if (_modulesList == null)
                {
                    RebuildModulesList();
                }
                return _modulesList;
            }
        }

        /// <summary>
        /// Reloads every schema file from CONFIGDIR, then rebuilds the map from a section's last
        /// path segment to its full name. For example, "a/b/c" is stored under the key "c" with the
        /// value "a/b/c".
        /// </summary>
        public static void ReparseConfigSchema()
        {
            schema = new ConfigSchema(CONFIGDIR);
            // The dictionary is cleared rather than replaced, so ShortSectionNames keeps returning
            // the same object.
            if (_shortSectionNames == null)
            {
                _shortSectionNames = new Dictionary<string, string>();
            }
            else
            {
                _shortSectionNames.Clear();
            }
            foreach (string sectionFullName in schema.Sections.Keys)
            {
                // Names ending in '/' and names with no '/' at all get no entry, so
                // GetSchemaElementsWithPrefixAndDefaultDepth cannot find them.
                if (!sectionFullName.EndsWith("/"))
                {
                    string sectionName = sectionFullName;
                    int slashIndex = sectionName.LastIndexOf("/");
                    if (slashIndex != -1 && slashIndex < sectionName.Length - 1)
                    {
                        sectionName = sectionName.Substring(slashIndex + 1);
                        // On a short-name clash, the earlier entry is re-keyed under its own full
                        // name and the new section is added under its full name as well. For
                        // example, "a/x" followed by "b/x" leaves the keys "a/x" and "b/x" and no
                        // key "x".
                        if (_shortSectionNames.ContainsKey(sectionName))
                        {
                            string existingSectionFullName = _shortSectionNames[sectionName];
                            _shortSectionNames.Remove(sectionName);
                            _shortSectionNames.Add(existingSectionFullName, existingSectionFullName);
                            _shortSectionNames.Add(sectionFullName, sectionFullName);
                        }
                        else
                        {
                            _shortSectionNames.Add(sectionName, sectionFullName);
                        }
                    }
                }
            }
        }

        public static List<string> GetSchemaElementsWithPrefix(string sectionName, string prefix)
        {
            // Passing a depth of 0 makes the walk start at the section itself.
            return GetSchemaElementsWithPrefixAndDefaultDepth(sectionName, prefix, 0);
        }

        /// <summary>
        /// Returns candidate strings for the path typed so far in prefix, within the section whose
        /// short name is sectionName. The walk first descends collectionDepth collection levels
        /// before reading the prefix. An empty list means the section is unknown, the prefix lacks
        /// its leading '/', or the path cannot be followed.
        /// </summary>
        public static List<string> GetSchemaElementsWithPrefixAndDefaultDepth(string sectionName, string prefix, int collectionDepth)
        {
            List<string> elements = new List<string>();
            // A non-empty prefix must start with '/'. An empty prefix goes on and lists the
            // section's top level.
            if (prefix.Length > 0)
            {
                if (!prefix.StartsWith("/"))
                {
                    return elements;
                }
            }
            // This read also loads schema on first use, so it must come before schema.Sections is
            // used below.
            if (!ShortSectionNames.ContainsKey(sectionName))
            {
                return elements;
            }
            string sectionFullName = ShortSectionNames[sectionName];
            // Every value in ShortSectionNames is a key of schema.Sections, because
            // ReparseConfigSchema built the map from those keys.
            SectionSchema section = schema.Sections[sectionFullName];
            Element topElement = null;
            Collection topCollection = null;
            object topObject = section;
            ClassType topType = ClassType.Section;
            // On each level the walk moves to the last child collection in the dictionary's
            // enumeration order. A collection without child collections stays where it is, because
            // the foreach assigns nothing.
            for (; collectionDepth != 0; collectionDepth--)
            {
                if (topType == ClassType.Section)
                {
                    section = (SectionSchema)topObject;
                    // A section with no collection has nothing at this depth to complete.
                    if (section.Collections.Count == 0)
                    {
                        return elements;
                    }
                    foreach (Collection collection in section.Collections.Values)
                    {
                        topObject = collection;
                    }
                }
                else if (topType == ClassType.Collection)
                {
                    topCollection = (Collection)topObject;
                    foreach (Collection collection in topCollection.Collections.Values)
                    {
                        topObject = collection;
                    }
                }
                // Once any depth has been taken, the prefix is read relative to a collection
                // rather than the section.
                topType = ClassType.Collection;
            }
            // SplitButPreserveStrings always returns at least one part, so leadingChars[0] exists
            // even for an empty prefix. A '.' inside quotes does not split.
            List<string> leadingChars = SplitButPreserveStrings(prefix, '.');
            string processedSoFar = "";
            // Moves the leading '/' and an optional '+' or '-' into processedSoFar, leaving only
            // the name or bracket in the first part. For example, "/+[name='a'" leaves the part
            // "[name='a'" and sets processedSoFar to "/+".
            if (leadingChars[0].StartsWith("/"))
            {
                processedSoFar += "/";
                leadingChars[0] = leadingChars[0].Substring(1);
            }
            if (leadingChars[0].StartsWith("+") || leadingChars[0].StartsWith("-"))
            {
                processedSoFar += leadingChars[0][0];
                leadingChars[0] = leadingChars[0].Substring(1);
            }
            // processedSoFar gathers every part except the last, each followed by '.', and becomes
            // the text that candidates are built on. The last part is the partial word still being
            // typed.
            for (int i = 0; i < leadingChars.Count; i++)
            {
                string nextPart = leadingChars[i];
                // A part starting with '[' moves into the single child collection of the current
                // node. Zero or several child collections make the bracket ambiguous and return an
                // empty list.
                if (nextPart.StartsWith("["))
                {
                    if (topType == ClassType.Section)
                    {
                        section = (SectionSchema)topObject;
                        if (section.Collections.Count == 0 || section.Collections.Count > 1)
                        {
                            return elements;
                        }
                        foreach (Collection collection in section.Collections.Values)
                        {
                            topObject = collection;
                        }
                    }
                    else if (topType == ClassType.Element)
                    {
                        topElement = (Element)topObject;
                        if (topElement.Collections.Count == 0 || topElement.Collections.Count > 1)
                        {
                            return elements;
                        }
                        foreach (Collection collection in topElement.Collections.Values)
                        {
                            topObject = collection;
                        }
                    }
                    else if (topType == ClassType.Collection)
                    {
                        topCollection = (Collection)topObject;
                        if (topCollection.Collections.Count == 0 || topCollection.Collections.Count > 1)
                        {
                            return elements;
                        }
                        foreach (Collection collection in topCollection.Collections.Values)
                        {
                            topObject = collection;
                        }
                    }
                    topType = ClassType.Collection;
                    // An open bracket in the last part, either ending in ',' or consisting of just
                    // "[", is kept whole and stops the walk inside the collection. For example,
                    // "/[name='x'," makes processedSoFar "/[name='x',", so the candidates become
                    // the collection's other attributes.
                    if (i == leadingChars.Count - 1 &&
                        (nextPart.TrimEnd().EndsWith(",") || nextPart.Trim() == "["))
                    {
                        processedSoFar += nextPart;
                        break; //found the thing we're looking for
                    }
                    // When exactly one more part follows the bracket, a '+' or '-' path into a
                    // collection with no child collections or elements has nothing to offer.
                    if (i == leadingChars.Count - 2)
                    {
                        topCollection = (Collection)topObject;
                        if ((processedSoFar.StartsWith("/+") || processedSoFar.StartsWith("/-")) &&
                            topCollection.Collections.Count == 0 && topCollection.Elements.Count == 0)
                        {
                            return elements;
                        }
                    }
                }
                else if (nextPart.Length > 0)
                {
                    if (topType == ClassType.Section)
                    {
                        section = (SectionSchema)topObject;
                        if (!section.Elements.ContainsKey(nextPart))
                        {
                            break;
                        }
                        topObject = section.Elements[nextPart];
                    }
                    else if (topType == ClassType.Element)
                    {
                        topElement = (Element)topObject;
                        if (!topElement.Elements.ContainsKey(nextPart))
                        {
                            break;
                        }
                        topObject = topElement.Elements[nextPart];
                    }
                    else if (topType == ClassType.Collection)
                    {
                        topCollection = (Collection)topObject;
                        if (!topCollection.Elements.ContainsKey(nextPart))
                        {
                            break;
                        }
                        topObject = topCollection.Elements[nextPart];
                    }
                    topType = ClassType.Element;
                }
                // For example, "/a.b" splits into "/a" and "b". processedSoFar becomes "/" and
                // then "/a." after element a is entered, leaving "b" as the partial word, so the
                // candidates are a's children prefixed with "/a.".
                if (i < leadingChars.Count - 1)
                {
                    processedSoFar += nextPart + ".";
                }
            }
            // partsCount tells AddElementsToCollection whether the prefix had more than one part.
            AddElementsToCollection(topObject, topType, processedSoFar, elements, leadingChars.Count);
            return elements;
        }

        /// <summary>
        /// Appends candidate strings for the node where the walk stopped. prefix is the text built
        /// so far, and partsCount is the number of parts in the original prefix.
        /// </summary>
        private static void AddElementsToCollection(object currentObject, ClassType currentType, string prefix, List<string> elementsList, int partsCount)
        {
            // At section level the prefix is ignored and every candidate carries its own leading
            // '/'.
            if (currentType == ClassType.Section)
            {
                SectionSchema section = (SectionSchema)currentObject;
                foreach (Attribute attribute in section.Attributes.Values)
                {
                    elementsList.Add("/" + attribute.Name);
                }
                // Each collection adds "[@start" and "[@end", plus one "[attr='" filter opener per
                // collection attribute, each in plain, '+' and '-' forms.
                foreach (Collection collection in section.Collections.Values)
                {
                    elementsList.Add("/[@start");
                    elementsList.Add("/+[@start");
                    elementsList.Add("/-[@start");
                    elementsList.Add("/[@end");
                    elementsList.Add("/+[@end");
                    elementsList.Add("/-[@end");
                    foreach (Attribute attribute in collection.Attributes.Values)
                    {
                        elementsList.Add("/[" + attribute.Name + "='");
                        elementsList.Add("/+[" + attribute.Name + "='");
                        elementsList.Add("/-[" + attribute.Name + "='");
                    }
                }
                foreach (Element element in section.Elements.Values)
                {
                    elementsList.Add("/" + element.Name);
                    // The '+' and '-' forms are offered only for elements that have child elements
                    // or collections.
                    if (element.Collections.Count > 0 || element.Elements.Count > 0)
                    {
                        elementsList.Add("/+" + element.Name);
                        elementsList.Add("/-" + element.Name);
                    }
                }
            }
            else if (currentType == ClassType.Element)
            {
                Element element = (Element)currentObject;
                // Under a '+' or '-' path an element's attributes are not offered; only its
                // collections and child elements are.
                if (!prefix.StartsWith("/+") && !prefix.StartsWith("/-"))
                {
                    foreach (Attribute attribute in element.Attributes.Values)
                    {
                        elementsList.Add(prefix + attribute.Name);
                    }
                }
                foreach (Collection collection in element.Collections.Values)
                {
                    elementsList.Add(prefix + "[@start");
                    elementsList.Add(prefix + "[@end");
                    foreach (Attribute attribute in collection.Attributes.Values)
                    {
                        elementsList.Add(prefix + "[" + attribute.Name + "='");
                    }
                }
                foreach (Element childElement in element.Elements.Values)
                {
                    elementsList.Add(prefix + childElement.Name);
                }
            }
            else if (currentType == ClassType.Collection)
            {
                Collection collection = (Collection)currentObject;
                // One part and no '[' in prefix, as when collectionDepth alone reached the
                // collection, lists the collection like a top level with its own leading '/'.
                if (partsCount <= 1 && prefix.IndexOf("[") == -1)
                {
                    foreach (Attribute attribute in collection.Attributes.Values)
                    {
                        elementsList.Add("/" + attribute.Name);
                    }
                    foreach (Collection childCollection in collection.Collections.Values)
                    {
                        elementsList.Add("/[@start");
                        elementsList.Add("/+[@start");
                        elementsList.Add("/-[@start");
                        elementsList.Add("/[@end");
                        elementsList.Add("/+[@end");
                        elementsList.Add("/-[@end");
                        foreach (Attribute attribute in childCollection.Attributes.Values)
                        {
                            elementsList.Add("/[" + attribute.Name + "='");
                            elementsList.Add("/+[" + attribute.Name + "='");
                            elementsList.Add("/-[" + attribute.Name + "='");
                        }
                    }
                    foreach (Element childElement in collection.Elements.Values)
                    {
                        elementsList.Add("/" + childElement.Name);
                        if (childElement.Collections.Count > 0 || childElement.Elements.Count > 0)
                        {
                            elementsList.Add("/+" + childElement.Name);
                            elementsList.Add("/-" + childElement.Name);
                        }
                    }
                }
                else
                {
                    string lastPart = "";
                    // lastPart is empty when prefix ends with '.', and it holds the open filter
                    // when the walk stopped at a ',' or a bare '['.
                    List<string> parts = SplitButPreserveStrings(prefix, '.');
                    if (parts.Count > 0)
                    {
                        lastPart = parts[parts.Count - 1];
                    }
                    // A prefix ending in "[." comes from a bracket part that was followed by
                    // another part, and it is offered "@start" and "@end".
                    if (prefix.EndsWith("[."))
                    {
                        elementsList.Add(prefix + "@start");
                        elementsList.Add(prefix + "@end");
                    }
                    foreach (Attribute attribute in collection.Attributes.Values)
                    {
                        // Attributes already written in the open filter are skipped, matched
                        // case-insensitively as "attr=". For example, with the prefix
                        // "/[name='x'," only the other attributes are offered, each as "attr='".
                        if (lastPart.IndexOf(attribute.Name + "=", StringComparison.CurrentCultureIgnoreCase) == -1)
                        {
                            if (lastPart.StartsWith("[") || lastPart.StartsWith("/[") ||
                                lastPart.StartsWith("/+[") || lastPart.StartsWith("/-["))
                            {
                                elementsList.Add(prefix + attribute.Name + "='");
                            }
                            else
                            {
                                // Outside a bracket, attributes are offered bare, except under a
                                // '+' or '-' path.
                                if (!prefix.StartsWith("/+") && !prefix.StartsWith("/-"))
                                {
                                    elementsList.Add(prefix + attribute.Name);
                                }
                            }
                        }
                    }
                    foreach (Collection childCollection in collection.Collections.Values)
                    {
                        // Nested collection openers are offered only right after a closed bracket,
                        // when prefix ends in "]."; their attribute openers carry no "='".
                        if (prefix.EndsWith("]."))
                        {
                            elementsList.Add(prefix + "[@start");
                            elementsList.Add(prefix + "[@end");
                            foreach (Attribute attribute in childCollection.Attributes.Values)
                            {
                                elementsList.Add(prefix + "[" + attribute.Name);
                            }
                        }
                    }
                    foreach (Element childElement in collection.Elements.Values)
                    {
                        elementsList.Add(prefix + childElement.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Splits on the delimiter except inside quotes. Quote characters stay in the parts, and
        /// only the kind of quote that opened a string closes it, so "a'b" counts as one string.
        /// Repeated delimiters produce no empty part between them, and a trailing delimiter leaves
        /// a final empty part.
        /// </summary>
        public static List<string> SplitButPreserveStrings(string prefix, char delimiter)
        {
            List<string> parts = new List<string>();
            // Starting at -1 makes the first part begin at index 0.
            int nextPartIndex = -1;
            bool insideString = false;
            char quote = '\0';
            prefix = prefix.TrimStart();
            for (int i = 0; i < prefix.Length; i++)
            {
                // A quote character toggles string mode, and while inside a string only the same
                // quote character ends it. Quote characters are never treated as delimiters but
                // stay in the substrings.
                if ((prefix[i] == '\'' || prefix[i] == '"') && (!insideString || prefix[i] == quote))
                {
                    insideString = !insideString;
                    quote = prefix[i];
                    continue;
                }
                if (prefix[i] == delimiter && !insideString)
                {
                    // A delimiter at index 0 or right after another delimiter adds no part but
                    // still moves the start. For example, "a..b." gives "a", "b" and a final empty
                    // part.
                    if (i > 0 && prefix[i - 1] != delimiter)
                    {
                        parts.Add(prefix.Substring(nextPartIndex + 1, i - nextPartIndex - 1));
                    }
                    nextPartIndex = i;
                }
            }
            // The remainder is always added, so the result has at least one part, which is empty
            // for an empty input.
            parts.Add(prefix.Substring(nextPartIndex + 1));
            return parts;
        }

        public static void RebuildAppPoolList()
        {
            if (_appPoolsList == null)
            {
                _appPoolsList = new List<string>();
            }
            else
            {
                _appPoolsList.Clear();
            }
            // Uses the text that Appcmd.RunCommandAndCaptureOutput returns for the app pool list,
            // expecting one name per line.
            string commandOut = Appcmd.RunCommandAndCaptureOutput("list apppool /text:apppool.name");
            // Lines are split on '\n' only; Trim then removes any trailing '\r' and surrounding
            // spaces. A name containing a space is wrapped in double quotes, so My Pool is stored
            // as "My Pool".
            string[] items = commandOut.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                string itemTemp = item.Trim();
                if (itemTemp.IndexOf(" ") != -1)
                {
                    itemTemp = "\"" + itemTemp + "\"";
                }
                _appPoolsList.Add(itemTemp);
            }
        }

        public static void RebuildSiteList()
        {
            if (_sitesList == null)
            {
                _sitesList = new List<string>();
            }
            else
            {
                _sitesList.Clear();
            }
            // Follows the same steps as RebuildAppPoolList, for site names.
            string commandOut = Appcmd.RunCommandAndCaptureOutput("list site /text:site.name");
            string[] items = commandOut.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                string itemTemp = item.Trim();
                if (itemTemp.IndexOf(" ") != -1)
                {
                    itemTemp = "\"" + itemTemp + "\"";
                }
                _sitesList.Add(itemTemp);
            }
        }

        public static void RebuildApplicationsList()
        {
            if (_applicationsList == null)
            {
                _applicationsList = new List<string>();
            }
            else
            {
                _applicationsList.Clear();
            }
            // Follows the same steps as RebuildAppPoolList, for application names.
            string commandOut = Appcmd.RunCommandAndCaptureOutput("list app /text:app.name");
            string[] items = commandOut.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                string itemTemp = item.Trim();
                if (itemTemp.IndexOf(" ") != -1)
                {
                    itemTemp = "\"" + itemTemp + "\"";
                }
                _applicationsList.Add(itemTemp);
            }
        }

        public static void RebuildVirtualDirectoriesList()
        {
            if (_virtualDirectoriesList == null)
            {
                _virtualDirectoriesList = new List<string>();
            }
            else
            {
                _virtualDirectoriesList.Clear();
            }
            // Follows the same steps as RebuildAppPoolList, for virtual directory names.
            string commandOut = Appcmd.RunCommandAndCaptureOutput("list vdir /text:vdir.name");
            string[] items = commandOut.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                string itemTemp = item.Trim();
                if (itemTemp.IndexOf(" ") != -1)
                {
                    itemTemp = "\"" + itemTemp + "\"";
                }
                _virtualDirectoriesList.Add(itemTemp);
            }
        }

        public static void RebuildTraceFilesList()
        {
            if (_traceFilesList == null)
            {
                _traceFilesList = new List<string>();
            }
            else
            {
                _traceFilesList.Clear();
            }
            // Follows the same steps as RebuildAppPoolList, for trace names; TraceFilesList also
            // calls this when its cached list is older than 10 seconds.
            string commandOut = Appcmd.RunCommandAndCaptureOutput("list trace /text:trace.name");
            string[] items = commandOut.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                string itemTemp = item.Trim();
                if (itemTemp.IndexOf(" ") != -1)
                {
                    itemTemp = "\"" + itemTemp + "\"";
                }
                _traceFilesList.Add(itemTemp);
            }
        }

        public static void RebuildWorkerProcessesList()
        {
            if (_workerProcesses == null)
            {
                _workerProcesses = new List<string>();
            }
            else
            {
                _workerProcesses.Clear();
            }
            // Stores the IDs of running processes named w3wp as decimal strings, and the list is
            // left empty when none are running.
            Process[] processes = Process.GetProcessesByName("w3wp");
            foreach (Process p in processes)
            {
                _workerProcesses.Add(p.Id.ToString());
            }
        }

        public static void RebuildModulesList()
        {
            if (_modulesList == null)
            {
                _modulesList = new List<string>();
            }
            else
            {
                _modulesList.Clear();
            }
            // Follows the same steps as RebuildAppPoolList, for module names.
            string commandOut = Appcmd.RunCommandAndCaptureOutput("list module /text:module.name");
            string[] items = commandOut.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                string itemTemp = item.Trim();
                if (itemTemp.IndexOf(" ") != -1)
                {
                    itemTemp = "\"" + itemTemp + "\"";
                }
                _modulesList.Add(itemTemp);
            }
        }

        public static void RebuildBackupsList()
        {
            if (_backupsList == null)
            {
                _backupsList = new List<string>();
            }
            else
            {
                _backupsList.Clear();
            }
            // The list is cleared before the existence check, so a missing backup folder leaves it
            // empty rather than stale.
            DirectoryInfo backupDir = new DirectoryInfo(BACKUPDIR);
            if (!backupDir.Exists)
            {
                return;
            }
            // Uses the names of the backup folder's immediate subfolders, quoting any name that
            // contains a space.
            DirectoryInfo[] backupDirs = backupDir.GetDirectories();
            foreach (DirectoryInfo dirInfo in backupDirs)
            {
                string item = dirInfo.Name.Trim();
                if (item.IndexOf(" ") != -1)
                {
                    item = "\"" + item + "\"";
                }
                _backupsList.Add(item);
            }
        }
    }
}

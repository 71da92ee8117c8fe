/*
 * Wraps the IIS appcmd.exe tool by running commands as child processes and returning their
 * standard output as a string, and by reading a command catalogue from an XML file. The catalogue
 * is read on first use and cached in static fields. Objects, Parameters and HelpText each call
 * BuildCommandList when their backing field is unset, and one build fills all three fields.
 * IndexOfAppcmdPipe finds the last pipe character outside quotes. The two-argument run method can
 * also feed text to the process's standard input.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace AppcmdUI
{
    public class Appcmd
    {
        /// <summary>
        /// Filled together by BuildCommandList; null means the catalogue has not been read yet.
        /// Object keys are lower-cased names.
        /// </summary>
        private static Dictionary<string, AppcmdObject> _objects = null;
        private static List<string> _parameters = null;
        private static string _helpText = null;       

        /// <summary>
        /// %windir% is expanded once, when the class is first used.
        /// </summary>
        static string APPCMDEXE = Environment.ExpandEnvironmentVariables("%windir%\\system32\\inetsrv\\appcmd.exe");
        public static int CommandCount = 1;

        
        #region Static Properties

        public static Dictionary<string, AppcmdObject> Objects
        {
            get
            {
                if (_objects == null)
                {
                    BuildCommandList();
                }
                return (_objects);
            }
        }

        public static List<string> Parameters
        {
            get
            {
                if (_parameters == null)
                {
                    BuildCommandList();
                }
                return (_parameters);
            }
        }

        public static string HelpText
        {
            get
            {
                // Unlike the other two properties, an empty help text also counts as unset. A
                // catalogue with no top-level HELPTEXT, or an empty one, is therefore reloaded
                // from disk on every access.
                if(_helpText == null || _helpText.Length == 0)
                {
                    BuildCommandList();
                }
                return (_helpText);
            }
        }
        #endregion

        #region Static Methods
        public static string RunCommandAndCaptureOutput(string command)
        {
            return (RunCommandAndCaptureOutput(command, ""));
        }

        public static string RunCommandAndCaptureOutput(string command, string input)
        {
            // A missing executable is reported as returned text rather than as an exception, so
            // callers get it in the same string as normal results.
            if (!File.Exists(APPCMDEXE))
            {
                return (APPCMDEXE + " does not exist.");
            }

            // The longer prefix is tested first, because testing "appcmd" first would leave ".exe"
            // in the arguments. For example, "appcmd.exe list site" becomes "list site".
            if (command.StartsWith("appcmd.exe", StringComparison.CurrentCultureIgnoreCase))
            {
                command = command.Substring(10).Trim();
            }
            else if (command.StartsWith("appcmd", StringComparison.CurrentCultureIgnoreCase))
            {
                command = command.Substring(6).Trim();
            }

            Process process = new Process();
            process.StartInfo.FileName = APPCMDEXE;
            process.StartInfo.Arguments = command;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;

            // Standard input is redirected only when there is input to send.
            if (input.Length > 0)
            {
                process.StartInfo.RedirectStandardInput = true;
            }
            process.Start();
            if (input.Length > 0)
            {
                StreamWriter standardInput = process.StandardInput;
                standardInput.Write(input);
                // Closing the writer ends the child's input, so a process that reads until end of
                // input can finish.
                standardInput.Close();
            }
            StreamReader standardOutput = process.StandardOutput;
            // All output is read before WaitForExit so the child does not block on a full output
            // pipe while this side waits for it to exit. Standard error is not redirected, so it
            // is not captured.
            string capturedOutput = standardOutput.ReadToEnd();
            process.WaitForExit();
            standardOutput.Close();
            process.Dispose();

            return (capturedOutput);
        }

        public static void BuildCommandList()
        {
            XmlDocument doc = new XmlDocument();
            // The catalogue is expected beside the executable, in the application's base folder.
            string catalogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppcmdUI.xml");
            // Throws if the file is missing or is not well-formed XML, before any cache is
            // touched.
            doc.Load(catalogPath);

            XmlNodeList nodes = null;
            XmlNodeList appcmdUINodes = doc.GetElementsByTagName("AppcmdUI");
            _parameters = new List<string>();
            // Only the first AppcmdUI element is read. If there is none, the indexer yields null
            // and this line throws.
            nodes = appcmdUINodes[0].ChildNodes;
            foreach (XmlNode appcmdNode in nodes)
            {
                // Upper-casing makes the element-name checks case-insensitive; other child
                // elements are ignored.
                string name = appcmdNode.Name.ToUpper();

                if (name == "HELPTEXT")
                {
                    _helpText = appcmdNode.InnerText;
                }

                else if (name == "PARAMETER")
                {
                    // Parameters are stored with "-" in place of "/"
                    _parameters.Add(appcmdNode.InnerText.Replace("/", "-").ToLower());
                }
            }

            _objects = new Dictionary<string, AppcmdObject>();
            // Object elements are collected from anywhere in the document and matched by tag
            // case-sensitively, unlike the child elements tested below.
            XmlNodeList objectNodeList = doc.GetElementsByTagName("Object");
            foreach (XmlNode objectNode in objectNodeList)
            {
                nodes = objectNode.ChildNodes;
                string objectName = "";
                string objectHelpText = "";
                Dictionary<string, AppcmdVerb> verbs = new Dictionary<string, AppcmdVerb>();
                foreach (XmlNode objectSubNode in nodes)
                {
                    string name = objectSubNode.Name.ToUpper();
                    if (name == "NAME")
                    {
                        objectName = objectSubNode.InnerText.ToLower();
                    }
                    else if (name == "HELPTEXT")
                    {
                        objectHelpText = objectSubNode.InnerText;
                    }
                    else if (name == "VERB")
                    {
                        XmlNodeList verbNodes = objectSubNode.ChildNodes;
                        string verbName = "";
                        string verbHelpText = "";
                        List<string> verbParms = new List<string>();
                        foreach (XmlNode verbNode in verbNodes)
                        {
                            name = verbNode.Name.ToUpper();
                            if (name == "NAME")
                            {
                                verbName = verbNode.InnerText.ToLower();
                            }
                            else if (name == "HELPTEXT")
                            {
                                verbHelpText = verbNode.InnerText;
                            }
                            else if (name == "PARAMETER")
                            {
                                // Verb parameters are only lower-cased; unlike top-level
                                // parameters, "/" is kept.
                                verbParms.Add(verbNode.InnerText.ToLower());
                            }
                        }
                        AppcmdVerb verb = new AppcmdVerb(verbName, verbHelpText);
                        verb.Parameters = verbParms;
                        // Dictionary.Add throws on a repeated verb name within one object. This
                        // includes two verbs without NAME, since both are keyed by the empty
                        // string.
                        verbs.Add(verbName, verb);
                    }
                }
                AppcmdObject appcmdObject = new AppcmdObject(objectName, objectHelpText);
                appcmdObject.Verbs = verbs;
                // A duplicate object name also throws here, leaving _objects partly filled.
                _objects.Add(objectName, appcmdObject);
            }
        }

        /// <summary>
        /// Returns the index of the last '|' outside quotes, or -1. For "list site /xml | set site
        /// /in" it returns the position of the '|'. For set x /v:"a|b" the pipe is inside quotes,
        /// so it returns -1.
        /// </summary>
        public static int IndexOfAppcmdPipe(string command)
        { 
            bool foundQuotes = false;
            char quote = '\0';
            // Need to iterate backwards in case old command pipes to new appcmd result instead
            for (int i = command.Length -1; i >=0; i--)
            {
                // Because the scan runs backward, quotes are paired from the end, so an unmatched
                // quote makes everything before it count as quoted.
                if ((command[i] == '\'' || command[i] == '\"') && (!foundQuotes || command[i] == quote))
                {
                    // Only the kind of quote that opened a string closes it, so the other kind
                    // inside it is plain text.
                    foundQuotes = !foundQuotes;
                    quote = command[i];
                }
                else if (!foundQuotes)
                {
                    // only a pipe outside of quotes counts
                    if (command[i] == '|')
                    {
                        return (i);
                    }
                }
            }

            return (-1);  // Pipe not found
        }


        #endregion
    }
}

/*
 * Plain holder for a named command object, with optional help text and a map of its verbs keyed by
 * name.
 */
using System.Collections.Generic;

namespace AppcmdUI
{
    public class AppcmdObject
    {
        private string name;
        private string helpText;
        /// <summary>
        /// Stays null until the Verbs setter is called, because neither constructor creates it.
        /// </summary>
        private Dictionary<string, AppcmdVerb> verbs;

        public AppcmdObject(string objectName)
        {
            this.name = objectName;
        }

        public AppcmdObject(string objectName, string help)
        {
            this.name = objectName;
            this.helpText = help;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string HelpText
        {
            get { return this.helpText; }
            set { this.helpText = value; }
        }

        public Dictionary<string, AppcmdVerb> Verbs
        {
            get { return this.verbs; }
            set { this.verbs = value; }
        }
    }
}

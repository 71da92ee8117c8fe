/*
 * Plain holder for a named verb, with optional help text and a list of parameter strings.
 */
using System;
using System.Collections.Generic;

namespace AppcmdUI
{
    public class AppcmdVerb
    {
        private string name;
        private string helpText;
        /// <summary>
        /// Stays null until the Parameters setter is called, because neither constructor creates
        /// it.
        /// </summary>
        private List<String> parameters;

        public AppcmdVerb(string verbName)
        {
            this.name = verbName;
        }

        public AppcmdVerb(string verbName, string help)
        {
            this.name = verbName;
            this.helpText = help;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Help
        {
            get { return this.helpText; }
            set { this.helpText = value; }
        }

        public List<string> Parameters
        {
            get { return this.parameters; }
            set { this.parameters = value; }
        }
    }
}

/*
 * Gives a window where the user types appcmd command lines with autocomplete, runs them, and reads
 * the echoed command and its captured output in a scrolling log. Each keystroke in the command box
 * goes to textBox1_TextChanged. It separates any text before an appcmd pipe and, at word
 * boundaries or after a deletion, asks FillCollectionForPrefix to rebuild the suggestion list from
 * the Appcmd object and verb tables and the CurrentData lists. Execute splits the line on pipes
 * and passes each part's output into the next run. It then refreshes the CurrentData lists after
 * commands that add or remove items and appends the results to the log. The verbObject flag, set
 * while the third word is completed, decides how later words are read as object and verb, and the
 * Configure menu sets the fonts, colours and word order used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AppcmdUI {
    public class Form1 : Form {
        private IContainer components;
        private SplitContainer splitContainer3;
        private Button button1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem configureToolStripMenuItem;
        private FontDialog commandFont;
        private FontDialog outputFont;
        private TextBox textBox1;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutAppcmdToolStripMenuItem;
        private ToolStripMenuItem aboutAppcmdUIToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem fontsToolStripMenuItem;
        private ToolStripMenuItem commandToolStripMenuItem;
        private ToolStripMenuItem appcmdOutputToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem backgroundColorToolStripMenuItem;
        private ColorDialog colorDialog1;
        private ToolStripMenuItem forceUpdateToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem verbobjectToolStripMenuItem;
        private SplitContainer splitContainer2;
        private RichTextBox richTextBox2;
        private RichTextBox richTextBox1;
        /// <summary>
        /// Set in the three-word branch of FillCollectionForPrefix and read by its four-plus-word
        /// branch. False means the second word was an object name, so words[1] is the object and
        /// words[2] the verb. True means words[1] is the verb and words[2] the object. It starts
        /// false.
        /// </summary>
        private bool verbObject;
        /// <summary>
        /// Text of the box at the last suggestion rebuild. If the current text is shorter, the user
        /// deleted characters, and that also triggers a rebuild.
        /// </summary>
        private string lastCommand = "";

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the menu strip, then a top-docked split holding the command box and
        /// the Execute button, then a fill split. In the fill split, richTextBox2 on the left logs
        /// commands and output, and richTextBox1 on the right shows help examples. The fill split
        /// is added first and the menu last, so docking places the menu and the command strip at
        /// the top before the fill area takes the rest. The box starts with the single suggestion
        /// appcmd, and AcceptButton makes Enter run Execute. The &lt;verb&gt; &lt;object&gt; item
        /// has no handler; only its Checked state is read.
        /// </summary>
        private void InitializeComponent() {
            this.splitContainer3 = new SplitContainer();
            this.textBox1 = new TextBox();
            this.button1 = new Button();
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.forceUpdateToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.configureToolStripMenuItem = new ToolStripMenuItem();
            this.verbobjectToolStripMenuItem = new ToolStripMenuItem();
            this.fontsToolStripMenuItem = new ToolStripMenuItem();
            this.commandToolStripMenuItem = new ToolStripMenuItem();
            this.appcmdOutputToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.backgroundColorToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutAppcmdToolStripMenuItem = new ToolStripMenuItem();
            this.aboutAppcmdUIToolStripMenuItem = new ToolStripMenuItem();
            this.commandFont = new FontDialog();
            this.outputFont = new FontDialog();
            this.colorDialog1 = new ColorDialog();
            this.splitContainer2 = new SplitContainer();
            this.richTextBox2 = new RichTextBox();
            this.richTextBox1 = new RichTextBox();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = DockStyle.Top;
            this.splitContainer3.Location = new Point(0, 24);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1.Controls.Add(this.textBox1);
            this.splitContainer3.Panel2.Controls.Add(this.button1);
            this.splitContainer3.Panel2MinSize = 10;
            this.splitContainer3.Size = new Size(919, 27);
            this.splitContainer3.SplitterDistance = 815;
            this.splitContainer3.TabIndex = 0;
            // 
            // textBox1
            // 
            this.textBox1.AutoCompleteCustomSource.AddRange(new string[] { "appcmd" });
            this.textBox1.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.textBox1.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.textBox1.Dock = DockStyle.Fill;
            this.textBox1.Font = new Font("Microsoft Sans Serif", 10F);
            this.textBox1.Location = new Point(0, 0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(815, 23);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextChanged += new EventHandler(this.textBox1_TextChanged);
            // 
            // button1
            // 
            this.button1.Dock = DockStyle.Fill;
            this.button1.Location = new Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new Size(100, 27);
            this.button1.TabIndex = 1;
            this.button1.Text = "Execute";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
                this.fileToolStripMenuItem,
                this.configureToolStripMenuItem,
                this.helpToolStripMenuItem});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(919, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.forceUpdateToolStripMenuItem,
                this.toolStripSeparator2,
                this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // forceUpdateToolStripMenuItem
            // 
            this.forceUpdateToolStripMenuItem.Name = "forceUpdateToolStripMenuItem";
            this.forceUpdateToolStripMenuItem.Size = new Size(144, 22);
            this.forceUpdateToolStripMenuItem.Text = "Force Update";
            this.forceUpdateToolStripMenuItem.Click += new EventHandler(this.forceUpdateToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(141, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new Size(144, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // configureToolStripMenuItem
            // 
            this.configureToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.verbobjectToolStripMenuItem,
                this.fontsToolStripMenuItem,
                this.toolStripSeparator1,
                this.backgroundColorToolStripMenuItem});
            this.configureToolStripMenuItem.Name = "configureToolStripMenuItem";
            this.configureToolStripMenuItem.Size = new Size(72, 20);
            this.configureToolStripMenuItem.Text = "Configure";
            // 
            // verbobjectToolStripMenuItem
            // 
            this.verbobjectToolStripMenuItem.CheckOnClick = true;
            this.verbobjectToolStripMenuItem.Name = "verbobjectToolStripMenuItem";
            this.verbobjectToolStripMenuItem.Size = new Size(170, 22);
            this.verbobjectToolStripMenuItem.Text = "<verb> <object>";
            // 
            // fontsToolStripMenuItem
            // 
            this.fontsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.commandToolStripMenuItem,
                this.appcmdOutputToolStripMenuItem});
            this.fontsToolStripMenuItem.Name = "fontsToolStripMenuItem";
            this.fontsToolStripMenuItem.Size = new Size(170, 22);
            this.fontsToolStripMenuItem.Text = "Fonts";
            // 
            // commandToolStripMenuItem
            // 
            this.commandToolStripMenuItem.Name = "commandToolStripMenuItem";
            this.commandToolStripMenuItem.Size = new Size(131, 22);
            this.commandToolStripMenuItem.Text = "Command";
            this.commandToolStripMenuItem.Click += new EventHandler(this.commandToolStripMenuItem_Click);
            // 
            // appcmdOutputToolStripMenuItem
            // 
            this.appcmdOutputToolStripMenuItem.Name = "appcmdOutputToolStripMenuItem";
            this.appcmdOutputToolStripMenuItem.Size = new Size(131, 22);
            this.appcmdOutputToolStripMenuItem.Text = "Output";
            this.appcmdOutputToolStripMenuItem.Click += new EventHandler(this.appcmdOutputToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(167, 6);
            // 
            // backgroundColorToolStripMenuItem
            // 
            this.backgroundColorToolStripMenuItem.Name = "backgroundColorToolStripMenuItem";
            this.backgroundColorToolStripMenuItem.Size = new Size(170, 22);
            this.backgroundColorToolStripMenuItem.Text = "Background Color";
            this.backgroundColorToolStripMenuItem.Click += new EventHandler(this.backgroundColorToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.aboutAppcmdToolStripMenuItem,
                this.aboutAppcmdUIToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutAppcmdToolStripMenuItem
            // 
            this.aboutAppcmdToolStripMenuItem.Name = "aboutAppcmdToolStripMenuItem";
            this.aboutAppcmdToolStripMenuItem.Size = new Size(167, 22);
            this.aboutAppcmdToolStripMenuItem.Text = "About Appcmd";
            this.aboutAppcmdToolStripMenuItem.Click += new EventHandler(this.aboutAppcmdToolStripMenuItem_Click);
            // 
            // aboutAppcmdUIToolStripMenuItem
            // 
            this.aboutAppcmdUIToolStripMenuItem.Name = "aboutAppcmdUIToolStripMenuItem";
            this.aboutAppcmdUIToolStripMenuItem.Size = new Size(167, 22);
            this.aboutAppcmdUIToolStripMenuItem.Text = "About AppcmdUI";
            this.aboutAppcmdUIToolStripMenuItem.Click += new EventHandler(this.aboutAppcmdUIToolStripMenuItem_Click);
            // 
            // commandFont
            // 
            this.commandFont.Color = Color.White;
            this.commandFont.Font = new Font("Lucida Console", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.commandFont.ShowColor = true;
            // 
            // outputFont
            // 
            this.outputFont.Color = Color.Silver;
            this.outputFont.Font = new Font("Lucida Console", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.outputFont.ShowColor = true;
            // 
            // colorDialog1
            // 
            this.colorDialog1.AnyColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Location = new Point(0, 51);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.richTextBox2);
            this.splitContainer2.Panel2.Controls.Add(this.richTextBox1);
            this.splitContainer2.Size = new Size(919, 613);
            this.splitContainer2.SplitterDistance = 627;
            this.splitContainer2.TabIndex = 0;
            // 
            // richTextBox2
            // 
            this.richTextBox2.BackColor = Color.Black;
            this.richTextBox2.Dock = DockStyle.Fill;
            this.richTextBox2.Font = new Font("Lucida Console", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox2.Location = new Point(0, 0);
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.ReadOnly = true;
            this.richTextBox2.Size = new Size(627, 613);
            this.richTextBox2.TabIndex = 2;
            this.richTextBox2.TabStop = false;
            this.richTextBox2.Text = "";
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = Color.Black;
            this.richTextBox1.Dock = DockStyle.Fill;
            this.richTextBox1.Location = new Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new Size(288, 613);
            this.richTextBox1.TabIndex = 3;
            this.richTextBox1.TabStop = false;
            this.richTextBox1.Text = "";
            // 
            // Form1
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new Size(919, 664);
            this.Controls.Add(this.splitContainer2);
            this.Controls.Add(this.splitContainer3);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "AppcmdUI";
            this.Shown += new EventHandler(this.Form1_Shown);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel1.PerformLayout();
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public Form1() {
            InitializeComponent();
        }

        private void textBox1_TextChanged(object sender, EventArgs e) {
            try {

                // Leading blanks are dropped, so an empty or all-blank box returns here and later
                // reading of the last character always has one to read.
                string s = textBox1.Text.TrimStart();
                if (s.Length == 0)
                    return;
                string commandBeforePipe = "";
                // A value of -1 means no pipe. Otherwise the text up to the pipe is kept verbatim,
                // so each suggestion is the whole line with only the current segment completed.
                int pipeNum = Appcmd.IndexOfAppcmdPipe(s);
                if (pipeNum != -1) {
                    commandBeforePipe = s.Substring(0, pipeNum);
                    // A pipe as the very last character leaves an empty segment after it.
                    if (pipeNum < s.Length - 1)
                        s = s.Substring(pipeNum + 1);
                    else
                        s = "";
                    // Nothing typed after the pipe yet, so the only suggestion is the whole line
                    // plus appcmd, with a space added only when the pipe is the final character.
                    // Example: "appcmd list app -xml |" becomes "appcmd list app -xml | appcmd",
                    // while "... | " becomes "... | appcmd".
                    if (s.Trim().Length == 0) {
                        AutoCompleteStringCollection col = new AutoCompleteStringCollection();
                        if (s.Length == 0)
                            col.Add(textBox1.Text + " appcmd");
                        else
                            col.Add(textBox1.Text + "appcmd");
                        textBox1.AutoCompleteCustomSource = col;
                        return;
                    }
                    // The pipe and the blanks right after it move into commandBeforePipe, so
                    // suggestions keep the user's spacing. s keeps only the segment from its first
                    // non-blank character.
                    commandBeforePipe += "|";
                    for (int j = 0; j < s.Length; j++) {
                        if (!Char.IsWhiteSpace(s, j))
                            break;
                        commandBeforePipe += s[j];
                    }
                    s = s.TrimStart();
                }
                // Suggestions are rebuilt only at a space, colon, dot or comma, or when the text
                // got shorter, so the list stays put while a word is typed. Example: typing
                // "appcmd list " rebuilds at the space, while "appcmd lis" does not.
                char c = s[s.Length - 1];
                if (c == ' ' || c == ':' || c == '.' || c == ',' || (textBox1.Text.Length < lastCommand.Length)) {
                    // lastCommand changes only on a rebuild, so the deletion check compares with
                    // the text of the last rebuild, not of the last keystroke.
                    lastCommand = textBox1.Text;
                    FillCollectionForPrefix(s, commandBeforePipe);
                }
            }
            catch (Exception ex) {
                // Any exception while completing is shown in full in a message box and does not
                // leave the event handler.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Builds a fresh suggestion set and puts it into the box's custom source at the end. Each
        /// entry is a full line: commandBeforePipe, the words so far and one candidate. The branch
        /// is chosen by the word count from CurrentData.SplitButPreserveStrings. The last word is
        /// treated as the one being completed, and the four-word help branch checks whether it is
        /// blank.
        /// </summary>
        private void FillCollectionForPrefix(string prefix, string commandBeforePipe) {
            AutoCompleteStringCollection col = new AutoCompleteStringCollection();
            List<string> words = CurrentData.SplitButPreserveStrings(prefix, ' ');
            int numWords = words.Count;
            // A single word, or a segment whose first word is not appcmd, gets only the appcmd
            // suggestion.
            if (numWords == 1 || (numWords > 1 && !words[0].StartsWith("appcmd", StringComparison.CurrentCultureIgnoreCase)))
                col.Add(commandBeforePipe + "appcmd");
            else if (numWords == 2) {
                // For the second word, object names are offered by default. When Configure >
                // <verb> <object> is checked, every verb name of every object is offered, with
                // duplicates skipped by the Contains check.
                string newPrefix = commandBeforePipe + words[0] + " ";
                if (!verbobjectToolStripMenuItem.Checked)
                    foreach (AppcmdObject ac in Appcmd.Objects.Values)
                        col.Add(newPrefix + ac.Name);
                else
                    foreach (AppcmdObject ac in Appcmd.Objects.Values)
                        foreach (AppcmdVerb av in ac.Verbs.Values) {
                            string verb = newPrefix + av.Name;
                            if (!col.Contains(verb))
                                col.Add(verb);
                        }
            }
            else if (numWords == 3) {
                // For the third word: if the lower-cased second word is an object name, its verbs
                // are offered and verbObject is cleared. Otherwise the second word is taken as a
                // verb, verbObject is set, and every object that has that verb is offered.
                string verb = words[1].Trim().ToLower();
                if (verb.Length > 0) {
                    string s = "";
                    // s rebuilds every word but the last, each followed by one space, as the fixed
                    // part of each suggestion; this also evens out the spacing the user typed.
                    for (int i = 0; i < numWords - 1; i++)
                        s = s + words[i] + " ";
                    AppcmdObject ao = null;
                    if (Appcmd.Objects.ContainsKey(verb)) {
                        verbObject = false;
                        ao = Appcmd.Objects[verb];
                        foreach (AppcmdVerb av in ao.Verbs.Values)
                            col.Add(commandBeforePipe + s + av.Name);
                    } else {
                        verbObject = true;
                        foreach (AppcmdObject ac in Appcmd.Objects.Values)
                            if (ac.Verbs.ContainsKey(verb))
                                col.Add(commandBeforePipe + s + ac.Name);
                    }
                }
            }
            else {
                // For four or more words, verbObject from the last three-word pass picks which of
                // words[1] and words[2] is the object and which is the verb. Both must be
                // non-blank to go on.
                string obj = "";
                if (!verbObject)
                    obj = words[1].Trim();
                else
                    obj = words[2].Trim();
                if (obj.Length > 0) {
                    string verb = "";
                    if (!verbObject)
                        verb = words[2].Trim();
                    else
                        verb = words[1].Trim();
                    if (verb.Length > 0) {
                        string s = "";
                        for (int i = 0; i < numWords - 1; i++)
                            s = s + words[i] + " ";

                        // autocomplete help example text
                        if (numWords == 4 && words[3].Trim().Length == 0) {
                            // Once a space follows object and verb, that verb's help text is
                            // looked up and the part after "Examples" is shown in the right pane.
                            // Lines starting with appcmd get the command font and colour; other
                            // lines get the output font and colour.
                            string help = "";
                            if (Appcmd.Objects.ContainsKey(obj)) {
                                AppcmdObject ao = Appcmd.Objects[obj];
                                if (ao.Verbs.ContainsKey(verb))
                                    help = ao.Verbs[verb].Help;
                            }
                            string examples = "";
                            if (help.IndexOf("Examples", StringComparison.CurrentCultureIgnoreCase) != -1)
                                examples = help.Substring(help.IndexOf("Examples", StringComparison.CurrentCultureIgnoreCase) + 9).Trim();
                            richTextBox1.Text = "";
                            // Doubled carriage returns are collapsed, so "\r\r\n" line ends become
                            // CRLF before the split.
                            examples = examples.Replace("\r\r", "\r");
                            string[] exampleWords = examples.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                            foreach (string s1 in exampleWords) {
                                if (s1.TrimStart().StartsWith("appcmd", StringComparison.CurrentCultureIgnoreCase)) {
                                    // Font and colour are set on the selection just before
                                    // AppendText, so each appended line carries its own style.
                                    richTextBox1.SelectionFont = commandFont.Font;
                                    richTextBox1.SelectionColor = commandFont.Color;
                                    richTextBox1.AppendText(s1.TrimStart() + "\r\n");
                                }
                                else {
                                    richTextBox1.SelectionFont = outputFont.Font;
                                    richTextBox1.SelectionColor = outputFont.Color;
                                    richTextBox1.AppendText(s1 + "\r\n");
                                }

                            }
                        }

                        // This branch handles config set when /section is the fourth or fifth
                        // word. The section name after the last colon of that argument is passed,
                        // with the last word, to CurrentData.GetSchemaElementsWithPrefix. Results
                        // already present in the line are skipped.
                        if (obj.ToLower() == "config" && verb.ToLower() == "set" &&
                            ((numWords > 5 && words[4].StartsWith("/section", StringComparison.CurrentCultureIgnoreCase)) ||
                            (numWords > 4 && words[3].StartsWith("/section", StringComparison.CurrentCultureIgnoreCase)))) {
                            string rsec = words[3];
                            // When words[3] holds something other than /section, such as a path,
                            // the section is read from words[4].
                            if (rsec.IndexOf("/section", StringComparison.CurrentCultureIgnoreCase) == -1 && numWords > 5)
                                rsec = words[4];
                            int pos = rsec.LastIndexOf(":");
                            // A /section with nothing after its last colon adds no attributes.
                            if (pos != -1 && rsec.Length > pos + 1) {
                                rsec = rsec.Substring(pos + 1);
                                List<string> AttributeNames = CurrentData.GetSchemaElementsWithPrefix(rsec, words[numWords - 1]);
                                foreach (string attr in AttributeNames)
                                    if (s.IndexOf(attr) == -1)
                                        col.Add(commandBeforePipe + s + attr);
                            }
                        }
                        else
                            if (numWords > 4 && (obj.ToLower() == "apppool" || obj.ToLower() == "site"
                                || obj.ToLower() == "app" || obj.ToLower() == "vdir" || obj.ToLower() == "module")
                                && verb.ToLower() == "set") {

                                string sectionName = "";
                                int sectionNameDepth = 0;


                                // Each object maps to the section holding its settings and the
                                // depth of its element there. app and vdir share sites, at depths
                                // 2 and 3.
                                switch (obj.ToLower()) {
                                    case "apppool":
                                        sectionName = "applicationPools";
                                        sectionNameDepth = 1;
                                        break;
                                    case "site":
                                        sectionName = "sites";
                                        sectionNameDepth = 1;
                                        break;
                                    case "app":
                                        sectionName = "sites";
                                        sectionNameDepth = 2;
                                        break;
                                    case "vdir":
                                        sectionName = "sites";
                                        sectionNameDepth = 3;
                                        break;
                                    case "module":
                                        sectionName = "modules";
                                        sectionNameDepth = 1;
                                        break;
                                }
                                string rsec = words[numWords - 1];
                                // A lone "/" is passed as an empty prefix. An attribute is offered
                                // only if the line does not already hold it followed by a colon.
                                List<string> AttributeNames = CurrentData.GetSchemaElementsWithPrefixAndDefaultDepth(sectionName, rsec == "/" ? "" : rsec, sectionNameDepth);
                                foreach (string attr in AttributeNames)
                                    if (s.IndexOf(attr + ":") == -1)
                                        col.Add(commandBeforePipe + s + attr);
                            } else
                                if (words[numWords - 1].IndexOf(":") != -1) {
                                    string word = words[numWords - 1];
                                    int pos = word.IndexOf(":");
                                    if (pos != -1)
                                        word = word.Substring(0, pos);
                                    s = s + word + ":";
                                    string wordLower = word.ToLower();
                                    string objLower = obj.ToLower();
                                    string verbLower = verb.ToLower();
                                    // Value suggestions are made for vdir add, app add and any
                                    // verb other than add and install.
                                    if ((objLower == "vdir" && verbLower == "add") || (objLower == "app" && verbLower == "add")
                                        || ((verbLower != "add") && verbLower != "install")) {
                                        // Each name parameter takes its values from its matching
                                        // CurrentData list; /section takes the keys of
                                        // ShortSectionNames.
                                        if (wordLower == "/apppool.name")
                                            foreach (string apppoolName in CurrentData.AppPoolsList)
                                                col.Add(commandBeforePipe + s + apppoolName);
                                        else if (wordLower == "/site.name")
                                            foreach (string sitevalue in CurrentData.SitesList)
                                                col.Add(commandBeforePipe + s + sitevalue);
                                        else if (wordLower == "/app.name")
                                            foreach (string appvalue in CurrentData.ApplicationsList)
                                                col.Add(commandBeforePipe + s + appvalue);
                                        else if (wordLower == "/vdir.name")
                                            foreach (string vdirvalue in CurrentData.VirtualDirectoriesList)
                                                col.Add(commandBeforePipe + s + vdirvalue);
                                        else if (wordLower == "/section")
                                            foreach (string key in CurrentData.ShortSectionNames.Keys)
                                                col.Add(commandBeforePipe + s + key);
                                        else if (wordLower == "/trace.name")
                                            foreach (string tracevalue in CurrentData.TraceFilesList)
                                                col.Add(commandBeforePipe + s + tracevalue);
                                        else if (wordLower == "/wp.name")
                                            foreach (string wpName in CurrentData.WorkerProcesses)
                                                col.Add(commandBeforePipe + s + wpName);
                                        else if (wordLower == "/module.name")
                                            foreach (string moduleName in CurrentData.ModulesList)
                                                col.Add(commandBeforePipe + s + moduleName);
                                        else if (wordLower == "/backup.name")
                                            foreach (string backupName in CurrentData.BackupsList)
                                                col.Add(commandBeforePipe + s + backupName);
                                        else if (objLower == "backup" && verbLower == "restore" && wordLower == "/stop") {
                                            // Boolean parameters get true and false only for the
                                            // object, verb and parameter combinations tested here.
                                            col.Add(commandBeforePipe + s + "true");
                                            col.Add(commandBeforePipe + s + "false");
                                        }
                                        else if (objLower == "apppool" && (verbLower == "start" || verbLower == "stop") && wordLower == "/wait")
                                        {
                                            col.Add(commandBeforePipe + s + "true");
                                            col.Add(commandBeforePipe + s + "false");
                                        }
                                        else if (objLower == "module" && verbLower == "uninstall" && wordLower == "/remove")
                                        {
                                            col.Add(commandBeforePipe + s + "true");
                                            col.Add(commandBeforePipe + s + "false");
                                        }
                                        else if (objLower == "config" && (verbLower == "clear" || verbLower == "migrate") && (wordLower == "/delete" || wordLower == "/clear" || wordLower == "/recurse"))
                                        {
                                            col.Add(commandBeforePipe + s + "true");
                                            col.Add(commandBeforePipe + s + "false");
                                        }
                                        else if (wordLower == "-text") {
                                            // -text: always offers *. For config list, and for
                                            // list with one of the five named objects, it also
                                            // offers attribute names of the matching section
                                            // without their leading slash. Example: "appcmd list
                                            // apppool -text:" offers "*", "apppool.name" and the
                                            // applicationPools attributes.
                                            col.Add(commandBeforePipe + s + "*");
                                            bool addAllSections = true;
                                            string word1 = words[words.Count - 1];
                                            // Drops the 6 characters of "-text:" and adds a
                                            // leading slash, so "-text:st" becomes "/st" for the
                                            // schema lookup.
                                            word1 = "/" + word1.Substring(6);
                                            string sectionName = "";
                                            int sectionNameDepth = 0;
                                            // For config list, the section comes from a /section
                                            // argument in the fourth or fifth word, cut to the
                                            // part after its last colon.
                                            if (objLower == "config" && verbLower == "list") {
                                                col.Add(commandBeforePipe + s + "config.section");
                                                if (words.Count > 4) {
                                                    sectionName = words[3];
                                                    bool dontAddConfigSection = true;
                                                    if (sectionName.IndexOf("/section", StringComparison.CurrentCultureIgnoreCase) == -1) {
                                                        if (numWords > 5)
                                                            sectionName = words[4];
                                                        if (sectionName.IndexOf("/section", StringComparison.CurrentCultureIgnoreCase) == -1)
                                                            dontAddConfigSection = false;
                                                    }
                                                    int indexPos = sectionName.LastIndexOf(":");
                                                    if (dontAddConfigSection && indexPos != -1 && sectionName.Length > indexPos + 1) {
                                                        sectionName = sectionName.Substring(indexPos + 1);
                                                    }
                                                }
                                            } else if ((objLower == "apppool" || objLower == "site" || objLower == "app"
                                                        || objLower == "vdir" || objLower == "module")
                                                        && verbLower == "list") {
                                                switch (objLower) {
                                                    case "apppool":
                                                        col.Add(commandBeforePipe + s + "apppool.name");
                                                        sectionName = "applicationPools";
                                                        sectionNameDepth = 1;
                                                        break;
                                                    case "site":
                                                        col.Add(commandBeforePipe + s + "site.name");
                                                        sectionName = "sites";
                                                        sectionNameDepth = 1;
                                                        break;
                                                    case "app":
                                                        col.Add(commandBeforePipe + s + "app.name");
                                                        sectionName = "sites";
                                                        sectionNameDepth = 2;
                                                        break;
                                                    case "vdir":
                                                        col.Add(commandBeforePipe + s + "vdir.name");
                                                        sectionName = "sites";
                                                        sectionNameDepth = 3;
                                                        break;
                                                    case "module":
                                                        col.Add(commandBeforePipe + s + "module.name");
                                                        sectionName = "modules";
                                                        sectionNameDepth = 1;
                                                        break;
                                                }
                                            } else
                                                addAllSections = false;
                                            if (addAllSections) {
                                                List<string> AttributeNames = CurrentData.GetSchemaElementsWithPrefixAndDefaultDepth(sectionName, word1, sectionNameDepth);
                                                foreach (string attr in AttributeNames) {
                                                    // Entries starting with /+ or /- are skipped, and so
                                                    // are names already written after -text: in the
                                                    // line.
                                                    if (!attr.StartsWith("/+") && !attr.StartsWith("/-") && s.IndexOf("-text:" + attr) == -1)
                                                        col.Add(commandBeforePipe + s + attr.Substring(1));
                                                }
                                            }
                                        } else if (wordLower == "-config")
                                            col.Add(commandBeforePipe + s + "*");
                                    }
                                } else {

                                    // With no colon in the last word, the verb's own parameters
                                    // are offered first and then the general Appcmd.Parameters.
                                    // Any parameter already in the line, compared
                                    // case-insensitively, is left out.
                                    if (Appcmd.Objects.ContainsKey(obj)) {
                                        AppcmdObject ao = Appcmd.Objects[obj];
                                        if (ao.Verbs.ContainsKey(verb)) {
                                            string s1 = s.ToLower();
                                            foreach (string param in ao.Verbs[verb].Parameters) {
                                                if (s1.IndexOf(param.ToLower()) == -1)
                                                    col.Add(commandBeforePipe + s + param);
                                            }
                                        }
                                    }
                                    // A -? entry is left out if /? or -? was already added. A
                                    // parameter containing -in is offered only in a segment after
                                    // a pipe, matching the piped example in the usage text.
                                    foreach (string param in Appcmd.Parameters) {
                                        string lowercase = param.ToLower();
                                        if (!param.StartsWith("-?")
                                           || (!col.Contains(commandBeforePipe + s + "/?") && !col.Contains(commandBeforePipe + s + "-?"))) {
                                            if (commandBeforePipe.IndexOf("|") != -1 || lowercase.IndexOf("-in") == -1) {
                                                if (s.ToLower().IndexOf(lowercase) == -1)
                                                    col.Add(commandBeforePipe + s + param);
                                            }
                                        }
                                    }

                                }
                    }
                }
            }
            // Every branch ends here, including those that added nothing, so stale suggestions are
            // always replaced.
            textBox1.AutoCompleteCustomSource = col;
        }

        /// <summary>
        /// Each piped part must start with appcmd, or nothing more runs and the usage message is
        /// shown. output carries what one part prints into the next call, which is how piping
        /// works here.
        /// </summary>
        private void button1_Click(object sender, EventArgs e) {
            string text = textBox1.Text;
            // text is rebuilt below from the commands actually run, so the echo shows any object
            // and verb swap.
            List<string> pipes = CurrentData.SplitButPreserveStrings(text, '|');
            string output = "";
            text = "";
            for (int i = 0; i < pipes.Count; i++) {
                string command = pipes[i].Trim();
                // For a part that doesn't start with appcmd, the echo is the raw line and the
                // usage text replaces any output gathered so far.
                if (!command.StartsWith("appcmd", StringComparison.CurrentCultureIgnoreCase)) {
                    text = textBox1.Text;
                    output = "AppcmdUI can only be used to execute appcmd commands.\r\n";
                    output += "Examples:\r\n";
                    output += "appcmd list app\r\n";
                    output += "appcmd list app -xml | appcmd list apppool -in";
                    break;
                }
                // Counted once for each piped part that gets run.
                Appcmd.CommandCount++;
                List<string> words = CurrentData.SplitButPreserveStrings(command, ' ');
                int count = words.Count;
                // When the second word is an object name, object and verb are swapped before
                // running, so "appcmd app list" runs as "appcmd list app". words is swapped too,
                // so the refresh check reads the verb from words[1] and the object from words[2].
                if (count > 2 && Appcmd.Objects.ContainsKey(words[1].ToLower())) {
                    command = words[0] + " ";
                    command += words[2] + " " + words[1];
                    string temp = words[2];
                    words[2] = words[1];
                    words[1] = temp;
                    for (int j = 3; j < count; j++)
                        command += " " + words[j];
                }
                // The previous part's output goes in with this command, and the result replaces it
                // for the next part.
                output = Appcmd.RunCommandAndCaptureOutput(command, output);
                if (count > 2) {
                    string obj = words[2].ToLower();
                    string verb = words[1].ToLower();
                    // After add, delete, install or uninstall, the cached lists behind value
                    // suggestions are rebuilt. A site change also rebuilds the app and vdir lists,
                    // and an app change rebuilds the vdir list.
                    if (verb == "add" || verb == "delete" || verb == "install" || verb == "uninstall") {
                        if (obj == "apppool")
                            CurrentData.RebuildAppPoolList();
                        else if (obj == "site") {
                            CurrentData.RebuildSiteList();
                            CurrentData.RebuildApplicationsList();
                            CurrentData.RebuildVirtualDirectoriesList();
                        }
                        else if (obj == "app") {
                            CurrentData.RebuildApplicationsList();
                            CurrentData.RebuildVirtualDirectoriesList();
                        }
                        else if (obj == "vdir")
                            CurrentData.RebuildVirtualDirectoriesList();
                        else if (obj == "backup")
                            CurrentData.RebuildBackupsList();
                        else if (obj == "module")
                            CurrentData.RebuildModulesList();
                    }
                }
                text += command;
                if (i < pipes.Count - 1)
                    text += " | ";
            }
            // Doubled carriage returns are collapsed before the output is appended to the log.
            output = output.Replace("\r\r", "\r");
            richTextBox2.SelectionFont = commandFont.Font;
            richTextBox2.SelectionColor = commandFont.Color;
            richTextBox2.AppendText(text + "\r\n\r\n");
            // Output longer than 20000 characters is appended in 20000-character pieces, each with
            // the output style. Example: 45000 characters go as two pieces of 20000, then the last
            // 5000 with the closing blank lines.
            for (int i = output.Length; i > 20000; i -= 20000) {
                richTextBox2.SelectionFont = outputFont.Font;
                richTextBox2.SelectionColor = outputFont.Color;
                richTextBox2.AppendText(output.Substring(0, 20000));
                output = output.Substring(20000);
            }
            richTextBox2.SelectionFont = outputFont.Font;
            richTextBox2.SelectionColor = outputFont.Color;
            richTextBox2.AppendText(output + "\r\n\r\n");
            // The log scrolls to its end and takes focus briefly. Focus then returns to the
            // command box with its text selected, so the next command overwrites it.
            richTextBox2.ScrollToCaret();
            richTextBox2.Focus();
            textBox1.Focus();
            textBox1.SelectAll();
        }

        private void aboutAppcmdUIToolStripMenuItem_Click(object sender, EventArgs e) {
            System.Windows.Forms.MessageBox.Show("AppcmdUI provides autocomplete feature for Appcmd tools which ships with IIS7. Go to http://blogs.example/appcmdui to report bugs.", "About AppcmdUI");
        }

        private void aboutAppcmdToolStripMenuItem_Click(object sender, EventArgs e) {
            System.Windows.Forms.MessageBox.Show("Appcmd is the command-line tool for viewing and configuring objects in IIS 7.0. Read more about Appcmd and IIS7 at http://www.iis.net.", "About Appcmd");
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
            Application.Exit();
        }

        private void appcmdOutputToolStripMenuItem_Click(object sender, EventArgs e) {
            // Mono's FontDialog disposes the font it held once another is picked; text already drawn keeps this copy.
            outputFont.Font = (Font)outputFont.Font.Clone();
            // The dialog result is not checked. Later appended text uses whatever Font and Color
            // the dialog holds afterwards, while text already shown keeps its style.
            outputFont.ShowDialog();
        }

        private void commandToolStripMenuItem_Click(object sender, EventArgs e) {
            // Mono's FontDialog disposes the font it held once another is picked; text already drawn keeps this copy.
            commandFont.Font = (Font)commandFont.Font.Clone();
            // Same as the output font: later command echoes and example lines use the dialog's
            // Font and Color after it closes.
            commandFont.ShowDialog();
        }

        private void backgroundColorToolStripMenuItem_Click(object sender, EventArgs e) {
            // The result is not checked, so the colour the dialog holds after closing is applied
            // to both panes either way.
            colorDialog1.ShowDialog();
            richTextBox1.BackColor = colorDialog1.Color;
            richTextBox2.BackColor = colorDialog1.Color;
        }

        private void forceUpdateToolStripMenuItem_Click(object sender, EventArgs e) {
            // Every cached suggestion list is rebuilt at once under a wait cursor, not just the
            // ones tied to one object.
            this.Cursor = Cursors.WaitCursor;
            CurrentData.RebuildAppPoolList();
            CurrentData.RebuildSiteList();
            CurrentData.RebuildApplicationsList();
            CurrentData.RebuildVirtualDirectoriesList();
            CurrentData.RebuildModulesList();
            CurrentData.RebuildBackupsList();
            this.Cursor = Cursors.Default;
        }

        private void Form1_Shown(object sender, EventArgs e) {
            // The command box gets focus as soon as the window first appears.
            textBox1.Focus();
        }
    }
}

using System.Linq;
using System.Windows.Forms;
using Xunit;

// The caches in Appcmd and CurrentData are static and the forms share one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppcmdUI.Tests
{
    /// <summary>
    /// Drives Form1 as a person does: it is built and shown as Program does, text is typed into the
    /// command box word by word, and Execute is clicked.
    /// </summary>
    public static class Window
    {
        public static Form1 Open()
        {
            Form1 form = new Form1();
            form.Show();
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Types the text one word at a time, each step ending in the space that rebuilds the
        /// suggestions, and returns the suggestions for the whole text.
        /// </summary>
        public static string[] Type(Form form, string text)
        {
            TextBox box = Find<TextBox>(form, "textBox1");
            box.Text = "";
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ')
                {
                    box.Text = text.Substring(0, i + 1);
                }
            }
            box.Text = text;
            return box.AutoCompleteCustomSource.Cast<string>().ToArray();
        }

        /// <summary>
        /// Types the command, runs it and returns what the output pane gained.
        /// </summary>
        public static string Execute(Form form, string command)
        {
            RichTextBox output = Find<RichTextBox>(form, "richTextBox2");
            int before = output.Text.Length;
            Find<TextBox>(form, "textBox1").Text = command;
            Find<Button>(form, "button1").PerformClick();
            return output.Text.Substring(before);
        }

        public static ToolStripMenuItem Menu(Form form, string menu, string item)
        {
            ToolStripMenuItem top = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(m => m.Text == menu);
            return top.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == item);
        }
    }
}

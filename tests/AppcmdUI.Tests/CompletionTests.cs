/*
 * Checks, through the opened window, which completions are offered for partly typed commands and
 * what the examples pane shows, and calls the static splitting helpers on Appcmd and CurrentData
 * directly. Most lists are compared with Assert.Equal, so both their order and their length count.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AppcmdUI.Tests
{
    public class CompletionTests
    {
        [Fact]
        public void WindowOpensAndOffersAppcmdAfterAPipeOrAnotherFirstWord()
        {
            using (Form1 form = Window.Open())
            {
                Assert.Equal("AppcmdUI", form.Text);
                Assert.Equal(new[] { "File", "Configure", "Help" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
                // After a pipe, only the word appcmd is offered, with the text before it kept. A
                // first word other than appcmd, such as dir, is answered the same way.
                Assert.Equal(new[] { "appcmd list app | appcmd" }, Window.Type(form, "appcmd list app |"));
                Assert.Equal(new[] { "appcmd" }, Window.Type(form, "dir "));
            }
        }

        [Fact]
        public void ObjectsAndVerbsComeFromTheCatalogueInEitherOrder()
        {
            using (Form1 form = Window.Open())
            {
                string[] objects = { "site", "app", "vdir", "apppool", "config", "wp", "request", "module", "backup", "trace" };
                // The objects come in catalogue order, and the same order holds when the verb is
                // typed first.
                Assert.Equal(objects.Select(o => "appcmd " + o), Window.Type(form, "appcmd "));
                Assert.Equal(new[] { "list", "set", "add", "delete", "start", "stop", "recycle" }.Select(v => "appcmd apppool " + v),
                    Window.Type(form, "appcmd apppool "));
                Assert.Equal(objects.Select(o => "appcmd list " + o), Window.Type(form, "appcmd list "));
                // With the verb typed first, only objects that support that verb are offered. For
                // restore, that is backup alone.
                Assert.Equal(new[] { "appcmd restore backup" }, Window.Type(form, "appcmd restore "));

                // This menu item switches completion to verb-first mode. It is clicked again in
                // finally, so the mode is switched back even when an assert fails.
                ToolStripMenuItem verbObject = Window.Menu(form, "Configure", "<verb> <object>");
                verbObject.PerformClick();
                try
                {
                    string[] verbs = Window.Type(form, "appcmd ");
                    Assert.Contains("appcmd recycle", verbs);
                    Assert.Contains("appcmd inspect", verbs);
                    // A verb shared by several objects must be offered only once.
                    Assert.Equal(verbs.Distinct().Count(), verbs.Length);
                    Assert.DoesNotContain("appcmd apppool", verbs);
                }
                finally
                {
                    verbObject.PerformClick();
                }
            }
        }

        [Fact]
        public void ParametersOfTheVerbAndGeneralOnesWithInOnlyAfterAPipe()
        {
            using (Form1 form = Window.Open())
            {
                string[] offered = Window.Type(form, "appcmd list apppool ");
                string[] expected = { "/apppool.name", "-?", "-text", "-xml", "-config", "-metadata", "-commit", "-debug" };
                // Both sides are sorted, so only the set of parameters is checked. The expected
                // set has no -in, because nothing is piped in here.
                Assert.Equal(expected.Select(p => "appcmd list apppool " + p).OrderBy(p => p), offered.OrderBy(p => p));

                // Once a pipe feeds this command, -in is offered alongside the usual parameters.
                offered = Window.Type(form, "appcmd list app -xml | appcmd list apppool ");
                Assert.Contains("appcmd list app -xml | appcmd list apppool -in", offered);
                Assert.Contains("appcmd list app -xml | appcmd list apppool /apppool.name", offered);
            }
        }

        [Fact]
        public void ExamplesPaneShowsTheVerbsExamplesOneLineEach()
        {
            using (Form1 form = Window.Open())
            {
                Window.Type(form, "appcmd apppool list ");
                RichTextBox examples = Window.Find<RichTextBox>(form, "richTextBox1");
                // Typed in object-verb order, the pane still shows the list apppool examples,
                // written verb first. Blank lines are dropped before comparing.
                Assert.Equal(new[] { "appcmd list apppool", "Lists every application pool.",
                    "appcmd list apppool /apppool.name:Pool1", "Lists the pool named Pool1." },
                    examples.Lines.Where(l => l.Length > 0));
            }
        }

        [Fact]
        public void SwitchesThatTakeTrueOrFalseOfferThem()
        {
            using (Form1 form = Window.Open())
            {
                Assert.Equal(new[] { "appcmd stop apppool Pool1 /wait:true", "appcmd stop apppool Pool1 /wait:false" },
                    Window.Type(form, "appcmd stop apppool Pool1 /wait:"));
                // A switch that has no fixed set of values offers nothing.
                Assert.Empty(Window.Type(form, "appcmd stop apppool Pool1 /timeout:"));
            }
        }

        [Fact]
        public void PipesAndSpacesInsideQuotesDoNotSplitACommand()
        {
            // The result -1 means there is no pipe outside quotes.
            Assert.Equal(-1, Appcmd.IndexOfAppcmdPipe("appcmd list apppool \"a|b\""));
            // 16 is the index of the first "|", right after "appcmd list app ". The pipe inside
            // the quotes is skipped.
            Assert.Equal(16, Appcmd.IndexOfAppcmdPipe("appcmd list app | appcmd list apppool \"a|b\""));
            // The double space after appcmd yields no empty entry, yet the trailing space yields a
            // final empty one. The quoted name keeps its quotes and its inner space.
            Assert.Equal(new[] { "appcmd", "delete", "apppool", "\"My Pool\"", "" },
                CurrentData.SplitButPreserveStrings("appcmd  delete apppool \"My Pool\" ", ' '));
        }
    }
}

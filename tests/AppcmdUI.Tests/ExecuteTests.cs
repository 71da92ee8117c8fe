using Xunit;

namespace AppcmdUI.Tests
{
    /// <summary>
    /// Execute and live values, through the stand-in appcmd.exe that %windir% points at. Each test
    /// removes what it adds.
    /// </summary>
    public class ExecuteTests
    {
        [Fact]
        public void ExecuteShowsTheCommandAndItsOutputInVerbObjectOrder()
        {
            using (Form1 form = Window.Open())
            {
                try
                {
                    // The output begins with the command line as it was typed.
                    string output = Window.Execute(form, "appcmd add apppool /name:XunitExecute");
                    Assert.StartsWith("appcmd add apppool /name:XunitExecute", output);
                    Assert.Contains("APPPOOL object \"XunitExecute\" added", output);

                    output = Window.Execute(form, "appcmd apppool list");
                    Assert.StartsWith("appcmd list apppool", output);
                    Assert.Contains("APPPOOL \"XunitExecute\"", output);
                }
                finally
                {
                    Window.Execute(form, "appcmd delete apppool XunitExecute");
                }
            }
        }

        [Fact]
        public void TextThatIsNotAnAppcmdCommandShowsTheUsage()
        {
            using (Form1 form = Window.Open())
            {
                // A pipe into anything other than appcmd is refused with the usage text, and the
                // typed line is still echoed.
                string output = Window.Execute(form, "appcmd list apppool | dir");
                Assert.StartsWith("appcmd list apppool | dir", output);
                Assert.Contains("AppcmdUI can only be used to execute appcmd commands.", output);
            }
        }

        [Fact]
        public void APipeHandsTheOutputOfOneCommandToTheNext()
        {
            using (Form1 form = Window.Open())
            {
                try
                {
                    Window.Execute(form, "appcmd add apppool /name:XunitUsed");
                    Window.Execute(form, "appcmd add apppool /name:XunitIdle");
                    Window.Execute(form, "appcmd add site /name:XunitSite /bindings:http/*:8081:");
                    Window.Execute(form, "appcmd add app /site.name:XunitSite /path:/a /applicationPool:XunitUsed");

                    // list app -xml writes APP elements that carry an APPPOOL.NAME attribute. With
                    // -in, the second command reads those names from standard input, so only
                    // XunitUsed, the pool the app uses, is listed.
                    string output = Window.Execute(form, "appcmd list app /site.name:XunitSite -xml | appcmd list apppool -in");
                    Assert.StartsWith("appcmd list app /site.name:XunitSite -xml | appcmd list apppool -in", output);
                    Assert.Contains("APPPOOL \"XunitUsed\"", output);
                    Assert.DoesNotContain("XunitIdle", output);
                }
                finally
                {
                    Window.Execute(form, "appcmd delete site XunitSite");
                    Window.Execute(form, "appcmd delete apppool XunitUsed");
                    Window.Execute(form, "appcmd delete apppool XunitIdle");
                }
            }
        }

        [Fact]
        public void AddingOrDeletingAPoolThroughExecuteUpdatesItsQuotedName()
        {
            using (Form1 form = Window.Open())
            {
                // The offered value keeps the quotes around a name that holds a space.
                const string offer = "appcmd list apppool /apppool.name:\"Xunit Pool\"";
                try
                {
                    Window.Execute(form, "appcmd add apppool /name:\"Xunit Pool\"");
                    // The pool added through Execute is offered without a Force Update.
                    Assert.Contains(offer, Window.Type(form, "appcmd list apppool /apppool.name:"));
                }
                finally
                {
                    Window.Execute(form, "appcmd delete apppool \"Xunit Pool\"");
                }
                // After the delete through Execute, the quoted name is no longer offered.
                Assert.DoesNotContain(offer, Window.Type(form, "appcmd list apppool /apppool.name:"));
            }
        }

        [Fact]
        public void ASiteAddedOutsideTheWindowIsOfferedOnlyAfterForceUpdate()
        {
            using (Form1 form = Window.Open())
            {
                const string offer = "appcmd list site /site.name:XunitOutside";
                // Names are asked for before the outside add, so the names the window holds
                // predate it.
                Window.Type(form, "appcmd list site /site.name:");
                try
                {
                    // This runs appcmd directly, past the window, so the window's names are not
                    // updated.
                    Appcmd.RunCommandAndCaptureOutput("appcmd add site /name:XunitOutside");
                    Assert.DoesNotContain(offer, Window.Type(form, "appcmd list site /site.name:"));

                    Window.Menu(form, "File", "Force Update").PerformClick();
                    Assert.Contains(offer, Window.Type(form, "appcmd list site /site.name:"));
                }
                finally
                {
                    Appcmd.RunCommandAndCaptureOutput("appcmd delete site XunitOutside");
                    // Refreshing after the delete keeps the removed site out of the names offered
                    // later.
                    Window.Menu(form, "File", "Force Update").PerformClick();
                }
            }
        }

        [Fact]
        public void ABackupAddedThroughExecuteIsOffered()
        {
            using (Form1 form = Window.Open())
            {
                try
                {
                    Assert.Contains("BACKUP object \"XunitBackup\" added", Window.Execute(form, "appcmd add backup /name:XunitBackup"));
                    Assert.Contains("appcmd restore backup /backup.name:XunitBackup", Window.Type(form, "appcmd restore backup /backup.name:"));
                }
                finally
                {
                    Window.Execute(form, "appcmd delete backup XunitBackup");
                }
            }
        }
    }
}

/*
 * Runs the program with a fresh home and checks that it starts as the trial edition: the main
 * window title is ConstantsDll.PRODUCTNAMEDEMO, the input table is empty, the licence dialog opens
 * and closes, and closing reaches the exit alert with no exception printed or logged.
 */
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheProgramOpensItsWindowAsTheTrialEdition()
        {
            var runner = new ProgramRunner();
            string output = runner.Run("show Tab1Table", "show ActLic", "click ActLic", "close", "close");

            Assert.Contains("WINDOW OPEN main ViewController: " + ConstantsDll.PRODUCTNAMEDEMO, output);
            Assert.Contains("SHOW Tab1Table: 0 rows", output);
            Assert.Matches("SHOW ActLic: [^\n(]*\n", output);
            Assert.Contains("WINDOW OPEN modal ActivateLicDlg", output);
            Assert.Contains("WINDOW CLOSE modal ActivateLicDlg", output);
            Assert.Contains("ALERT Critical: Exit Application", output);
            Assert.DoesNotContain("EXCEPTION", output);
            Assert.DoesNotContain("NullReferenceException", runner.ErrorLog());
        }
    }
}

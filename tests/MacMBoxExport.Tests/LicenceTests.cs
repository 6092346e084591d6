/*
 * Checks licence activation in-process and through the running program. The first and last tests
 * call ActivateLic directly, so the record lands in the single temp home that TestHome.Use sets
 * for the whole process, and the Engine collection keeps them from running in parallel with other
 * tests in it. The UI tests script the program through ProgramRunner, each with its own home, and
 * match the alert, window and show lines it prints.
 */
using System;
using System.IO;
using System.Linq;
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
    [Collection("Engine")]
    public class LicenceTests
    {
        static LicenceTests()
        {
            TestHome.Use();
        }

        [Fact]
        public void ActivateLicWritesTheRecordThatReadLicFromConfigFileReadsBack()
        {
            var exporter = new MboxExporter();
            Assert.True(exporter.ActivateLic(ConstantsDll.NORMAL_LIC, "user@example.com", "KEY-123", 0));

            string type = null, email = null, lic = null;
            // The record reads back with NORMAL_LIC stored as ConstantsDll.Four, and the static
            // LabelText is left at NINE24.
            Assert.Equal((int)TExceptionError.NO_ERROR, exporter.ReadLicFromConfigFile(ref type, ref email, ref lic));
            Assert.Equal(ConstantsDll.Four, type);
            Assert.Equal("user@example.com", email);
            Assert.Equal("KEY-123", lic);
            Assert.Equal(ConstantsDll.NINE24, ConstantsDll.LabelText);

            // Writing again (the trial reset of the start-up check) replaces the record.
            Assert.True(exporter.ActivateLic(ConstantsDll.TRIAL_LIC, "", "", 1));
            Assert.Equal((int)TExceptionError.NO_ERROR, exporter.ReadLicFromConfigFile(ref type, ref email, ref lic));
            Assert.Equal(ConstantsDll.Three, type);
            Assert.Equal(ConstantsDll.NINE23, ConstantsDll.LabelText);
        }

        [Fact]
        public void ActivationAlertsOnBadInputTheHelperRefusesAndTheProgramStaysTrial()
        {
            var runner = new ProgramRunner();
            // Apply is clicked with no details, with only the email and with a wrong key; the
            // offline path then gets an empty email, a filled one and a code.
            string output = runner.Run("click ActLic", "click Apply", "type EmailText user@example.com", "click Apply",
                "type LicText WRONG-KEY", "click Apply",
                "click Offline activation", "type EmailText", "click Apply", "type EmailText user@example.com", "click Apply",
                "type _codeView CODE-123", "click Activate", "click OK", "show ActLic");

            Assert.Contains("ALERT Warning: Error | " + ConstantsDll.TwoEight + " [OK]", output);
            Assert.Contains("ALERT Warning: Error | " + ConstantsDll.TwoNine + " [OK]", output);
            Assert.Contains("ALERT Warning: Error | Wrong Email id or License key. Please enter the correct details. [OK]", output);
            // Counts occurrences by splitting: two matches give three pieces, so this alert
            // appears exactly twice.
            Assert.Equal(2, output.Split("ALERT Warning: Error | " + ConstantsDll.TwoEight).Length - 1);
            Assert.Contains("ALERT Warning: Activation failed | " + ConstantsDll.TENTHREEEIGHT + " [OK]", output);
            // The offline install reached the helper (no start failure logged), which refused it.
            Assert.Contains("ALERT Warning: Activation failed | " + ConstantsDll.TENTHREEEIGHTONE + " [OK]", output);
            Assert.DoesNotContain("RunMsapp", runner.ErrorLog());
            Assert.Contains("WINDOW CLOSE modal ActivateLicDlg", output);
            // No "(" on the ActLic line: the button is listed without a bracketed state such as
            // the "(disabled)" shown for other controls.
            Assert.Matches("SHOW ActLic: [^\n(]*\n", output);
            Assert.DoesNotContain("WINDOW TITLE", output);
            // Every file the run wrote under its home lies under Desktop.
            Assert.All(Directory.GetFiles(runner.Home, "*", SearchOption.AllDirectories), f => Assert.StartsWith(runner.Desktop, f));
        }

        [Fact]
        public void TheHeaderLicenceItemOpensActivationForTheTrialEdition()
        {
            string output = new ProgramRunner().Run("click " + ConstantsDll.titles[5], "click OK");

            // The dialog opens as the very next output line after the echoed click.
            Assert.Contains("> click " + ConstantsDll.titles[5] + "\nWINDOW OPEN modal ActivateLicDlg", output);
            Assert.Contains("WINDOW CLOSE modal ActivateLicDlg", output);
        }

        [Fact]
        public void LicenceDetailsReachTheHelperAndGiveItsRefusal()
        {
            // Fetch runs after Constants.class1Obj holds an exporter with an activated record.
            Constants.class1Obj = new MboxExporter();
            Assert.True(Constants.class1Obj.ActivateLic(ConstantsDll.NORMAL_LIC, "user@example.com", "KEY-123", 0));

            var result = LicenseDetailsService.Fetch();

            Assert.StartsWith("The licence server refused the request.", result.ErrorMessage);
        }
    }
}

using System;
using System.IO;
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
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
    }
}

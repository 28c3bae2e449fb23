/*
 * Tests the string encryption, enum listing, joining, random-string and error-reporting helpers.
 * ReportAndReadLog catches what ReportErrors writes to Trace. A WinForms timer closes any form the
 * report opens, so the call returns without a user.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Helpers;
using Xunit;

namespace Tests
{
    public class GeneralTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            string secret = new Encryption("key").EncryptData("Shipment 42");
            Assert.NotEqual("Shipment 42", secret);
            Assert.Equal("Shipment 42", new Encryption("key").DecryptData(secret));
        }

        [Fact]
        public void DecryptOfTextThatIsNotValidThrowsAndSafeDecryptGivesEmpty()
        {
            Encryption e = new Encryption("key");
            Assert.Throws<FormatException>(() => e.DecryptData("not base64!"));
            Assert.Equal("", e.SafeDecryptData("not base64!"));
            // A wrong key also gives an empty string instead of an exception.
            Assert.Equal("", e.SafeDecryptData(new Encryption("other").EncryptData("Shipment 42")));
        }

        [Fact]
        public void NamesAndValuesListEveryEnumMember()
        {
            var list = EnumHelper.GetNamesAndValues(typeof(Mode));
            Assert.Equal(new[] { "One", "Two" }, list.Select(n => n.Name));
            Assert.Equal(new object[] { Mode.One, Mode.Two }, list.Select(n => n.Value));
        }

        [Fact]
        public void CollectionToStringJoinsWithDelimiterPrefixAndSuffix()
        {
            Assert.Equal("'a', 'b'", General.CollectionToString(new[] { "a", "b" }, ", ", "'", "'"));
        }

        [Fact]
        public void RandomStringUsesOnlyAllowedCharactersAndNeedsSome()
        {
            string s = General.RandomString("xy", 30);
            Assert.Equal(30, s.Length);
            Assert.All(s, c => Assert.Contains(c, "xy"));
            // Assert.Throws matches the exact type, so an empty alphabet must raise a plain
            // Exception.
            Assert.Throws<Exception>(() => General.RandomString("", 5));
        }

        private static string ReportAndReadLog(Exception ex)
        {
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            // A WinForms timer ticks inside the message loop of any modal dialog ReportErrors
            // shows, closing it within about 200 ms.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                // Copied with ToList because closing a form removes it from OpenForms while the
                // loop runs.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    f.Close();
                }
            };
            closer.Start();
            try
            {
                General.ReportErrors(ex);
            }
            finally
            {
                closer.Dispose();
                Trace.Listeners.Remove(listener);
            }
            // Flushing pushes buffered trace output into the StringWriter before it is read.
            listener.Flush();
            return log.ToString();
        }

        [Fact]
        public void ReportErrorsLogsTheCallStackOrHandsToTheController()
        {
            Exception ex;
            try
            {
                // Thrown and caught so the exception carries a stack trace naming this test
                // method.
                throw new InvalidOperationException("no invoice");
            }
            catch (Exception thrown)
            {
                ex = thrown;
            }

            try
            {
                General.Accpac = null;
                string log = ReportAndReadLog(ex);
                Assert.Contains("Error: no invoice", log);
                Assert.Contains("Call Stack Follows:", log);
                Assert.Contains(nameof(ReportErrorsLogsTheCallStackOrHandsToTheController), log);

                General.Accpac = new Accpac.Controller();
                log = ReportAndReadLog(ex);
                Assert.Contains(ex.ToString(), log);
                Assert.DoesNotContain("Call Stack Follows:", log);
            }
            finally
            {
                // Reset so later tests in the assembly see no controller.
                General.Accpac = null;
            }
        }
    }
}

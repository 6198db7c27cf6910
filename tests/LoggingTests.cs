using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    /// <summary>
    /// Checks that logging follows the Logging value in the registry and that file maintenance
    /// deletes only a file larger than the limit.
    /// </summary>
    public class LoggingTests
    {
        /// <summary>
        /// The key under the current user where the test writes the Logging value before creating a
        /// logger.
        /// </summary>
        private const string AdapterKey = "Software\\BelneLia\\PimsWin\\Adapter";

        /// <summary>
        /// Sets Logging, creates a logger on a fresh file and logs two messages, then removes the
        /// key tree and returns the path.
        /// </summary>
        private static string LogWith(string logging)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".log");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AdapterKey))
            {
                key.SetValue("Logging", logging);
            }
            try
            {
                ILogging logger = LoggingFactory.CreateLogger(file);
                logger.LogMsg("first");
                logger.LogMsg("second");
            }
            finally
            {
                // Deleting in finally leaves the registry as it was even if logging throws.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\BelneLia");
            }
            return file;
        }

        [Fact]
        public void MessagesAreLoggedOnlyWhileLoggingIsOn()
        {
            string file = LogWith("Yes");
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            // Each line is a stamp of five dot-separated number groups, four digits and then four
            // of two, followed by the message set off by spaces.
            Assert.Matches(new Regex(@"^\d{4}\.\d{2}\.\d{2}\.\d{2}\.\d{2} first $"), lines[0]);
            Assert.EndsWith(" second ", lines[1]);

            // With Logging set to Off, the log file is never created.
            Assert.False(File.Exists(LogWith("Off")));
        }

        [Fact]
        public void OversizedLogIsDeleted()
        {
            // The file passed here is never written by the maintenance calls below.
            ILogging logger = LoggingFactory.CreateLogger("unused.log");
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "0123456789");
            // A 10-byte file at a limit of 10 is kept; at a limit of 9 it is deleted.
            logger.FileMaintenance(file, 10);
            Assert.True(File.Exists(file));
            logger.FileMaintenance(file, 9);
            Assert.False(File.Exists(file));

            File.WriteAllText(file, "");
            // DeleteFile removes the file even when it is empty.
            logger.DeleteFile(file);
            Assert.False(File.Exists(file));
        }
    }
}

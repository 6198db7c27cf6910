/*
 * Saves values of five types into a settings file whose folder does not exist yet, then opens a
 * second manager on the same path and expects each value back with its type.
 */
using System;
using System.IO;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ValuesAreSavedIntoANewFolderAndLoadedWithTheirTypes()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string file = Path.Combine(folder, "user.settings");
            DateTime when = new DateTime(2026, 3, 4, 5, 6, 7);

            ISettings settings = SettingsFactory.CreateSettingsManager(file);
            settings["Periods"] = 12;
            settings["Margin"] = 2.5;
            settings["Since"] = when;
            settings["Enabled"] = true;
            settings["Unit"] = "bbl";
            settings.Save("user settings");
            Assert.True(Directory.Exists(folder));

            ISettings loaded = SettingsFactory.CreateSettingsManager(file);
            // A count of 5 shows nothing extra was persisted; comparing boxed 12 and 2.5 also
            // checks the types, since a boxed long 12 would not equal a boxed int 12.
            Assert.Equal(5, loaded.Count);
            Assert.Equal(12, loaded["Periods"]);
            Assert.Equal(2.5, loaded["Margin"]);
            Assert.Equal(when, loaded["Since"]);
            Assert.Equal(true, loaded["Enabled"]);
            Assert.Equal("bbl", loaded["Unit"]);
            Assert.True(loaded.ContainsKey("Unit"));
            // An unknown key is expected to read as null rather than throw.
            Assert.Null(loaded["Missing"]);
        }
    }
}

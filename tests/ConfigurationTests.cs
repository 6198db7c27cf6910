using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    /// <summary>
    /// Builds a configuration, saves it to a fresh temp file, and checks both the XML on disk and
    /// what the facade reads back after reloading it.
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void SettingsAreWrittenUnderTheRootAndReadBack()
        {
            // A random name keeps runs from reading each other's files.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            DotNetUtil util = new DotNetUtil();
            util.CreateConfiguration("Plant");
            util.SetConfigureSetting("Unit", "bbl");
            util.SetConfigureSettingInt("Periods", 12);
            util.SetConfigureSettingDouble("Margin", 2.5);
            util.SetConfigureSetting("Mode", "fast", "General");
            util.SaveConfigureFile(file);

            XElement root = XDocument.Load(file).Root;
            Assert.Equal("Plant", root.Name.LocalName);
            // The three settings given without a category are counted here; Mode went to General
            // instead.
            Assert.Equal(3, root.Element("Settings").Elements("Setting").Count());
            // a category not ending in "s" holds flat Name/Value pairs
            Assert.Equal("Mode", (string)root.Element("General").Element("Name"));
            Assert.Equal("fast", (string)root.Element("General").Element("Value"));

            Assert.True(util.LoadConfigureFile(file));
            Assert.Equal("12", util.GetConfigureSetting("Periods"));
            // A name never set reads back as null, not as an empty string.
            Assert.Null(util.GetConfigureSetting("Missing"));
            Assert.Equal(3, util.GetCategorySettingCount("Settings"));
            // The arrays are allocated by the caller and filled in place.
            string[] names = new string[3], values = new string[3];
            Assert.Equal(3, util.GetConfigureCategorySettings(ref names, ref values, "Settings"));
            // The order of the pairs is not fixed by the assertion, so they are sorted before
            // being compared.
            Assert.Equal(new[] { "Margin=2.5", "Periods=12", "Unit=bbl" },
                names.Zip(values, (n, v) => n + "=" + v).OrderBy(s => s));
            File.Delete(file);
        }
    }
}

using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    /// <summary>
    /// Exercises the DotNetUtil file jobs against a machine isolated store keyed by a model path
    /// and against a temp analytics folder holding WhatIf.xlsx. It covers template and user copies,
    /// rename, delete, simple copies and listings, seeding, opening a template, and closing. Each
    /// test builds its own model path and folder, so the tests do not depend on each other or on
    /// earlier runs.
    /// </summary>
    public class IsoStorageTests
    {
        /// <summary>
        /// The action numbers that the tests pass as copyAction and openAction.
        /// </summary>
        private const int UserCopy = 1, TemplateCopy = 2, TemplateOpen = 3;

        // the machine store is shared between runs, so each test keeps to a model of its own
        private static string NewModel()
        {
            // A new GUID per call gives each test an empty part of the shared store.
            return "/models/" + Guid.NewGuid() + ".pimsui";
        }

        private static string NewAnalyticsFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The template is 1300 bytes whose values wrap at 256, so a copy can be compared byte
            // for byte.
            File.WriteAllBytes(Path.Combine(folder, "WhatIf.xlsx"), Enumerable.Range(0, 1300).Select(i => (byte)i).ToArray());
            return folder;
        }

        [Fact]
        public void TemplateIsCopiedIntoTheModelsStore()
        {
            DotNetUtil util = new DotNetUtil();
            string model = NewModel();
            // Action 2 takes the template from the analytics folder into the model's store under
            // the new name, and the store's listing then shows only that file.
            Assert.True(util.Copy(model, NewAnalyticsFolder(), false, "WhatIf.xlsx", "Mine.xlsx", TemplateCopy));
            Assert.Equal(new[] { "Mine.xlsx" }, util.GetFileList(model, false, "*.xlsx"));
        }

        [Fact]
        public void StoredFileIsCopiedRenamedAndDeleted()
        {
            DotNetUtil util = new DotNetUtil();
            string model = NewModel();
            string analytics = NewAnalyticsFolder();
            util.Copy(model, analytics, false, "WhatIf.xlsx", "Mine.xlsx", TemplateCopy);

            // Action 1 copies within the store, leaving the source in place.
            Assert.True(util.Copy(model, analytics, false, "Mine.xlsx", "Copy.xlsx", UserCopy));
            // Listing order is not fixed, so the names are sorted before comparing.
            Assert.Equal(new[] { "Copy.xlsx", "Mine.xlsx" }, util.GetFileList(model, false, "*.xlsx").OrderBy(f => f));
            Assert.True(util.Rename(model, analytics, false, "Copy.xlsx", "Renamed.xlsx"));
            Assert.Equal(new[] { "Mine.xlsx", "Renamed.xlsx" }, util.GetFileList(model, false, "*.xlsx").OrderBy(f => f));
            Assert.True(util.Delete(model, analytics, false, "Renamed.xlsx"));
            Assert.Equal(new[] { "Mine.xlsx" }, util.GetFileList(model, false, "*.xlsx"));
        }

        [Fact]
        public void CopySimpleCopiesTheFileWithinItsFolder()
        {
            DotNetUtil util = new DotNetUtil();
            string folder = NewAnalyticsFolder();
            // CopySimple and CopySimpleAFAM both write their copy next to the source in the same
            // folder.
            Assert.True(util.CopySimple(folder, folder, true, "WhatIf.xlsx", "Copy.xlsx"));
            Assert.True(util.CopySimpleAFAM(folder, folder, true, "WhatIf.xlsx", "Afam.xlsx"));
            // the copy is confirmed in the folder itself, not in the store's listing
            Assert.True(util.CopySimple(folder, folder, false, "WhatIf.xlsx", "Plain.xlsx"));
            byte[] original = File.ReadAllBytes(Path.Combine(folder, "WhatIf.xlsx"));
            // Content is checked byte for byte against the template.
            Assert.Equal(original, File.ReadAllBytes(Path.Combine(folder, "Copy.xlsx")));
            Assert.Equal(original, File.ReadAllBytes(Path.Combine(folder, "Afam.xlsx")));
        }

        [Fact]
        public void AbsoluteListIsTheAnalyticsFolder()
        {
            string folder = NewAnalyticsFolder();
            File.WriteAllText(Path.Combine(folder, "Notes.txt"), "");
            // An absolute listing reads the folder itself, and the test expects Notes.txt in it
            // alongside WhatIf.xlsx under the filter *.xlsx.
            Assert.Equal(new[] { "Notes.txt", "WhatIf.xlsx" }, new DotNetUtil().GetFileList(folder, true, "*.xlsx").OrderBy(f => f));
        }

        [Fact]
        public void SeedingPutsTestDataIntoTheStore()
        {
            string model = NewModel();
            IsoStorage isoStorage = new IsoStorage(model, "", false);
            // Seeding writes Test.xlsx with the text TEST DATA into the model's part of the store.
            Assert.True(isoStorage.SeedIsoStorage());
            Assert.Equal(new[] { "Test.xlsx" }, new DotNetUtil().GetFileList(model, false, "*.xlsx"));

            // the store belongs to the library's assembly, so it is read through the library's own handle,
            // in the folder named by the MD5 hash of the model path
            IsolatedStorageFile store = (IsolatedStorageFile)typeof(IsoStorage).GetField("isf", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(isoStorage);
            // BitConverter gives hex pairs joined by dashes, such as "AB-CD", and dropping the
            // dashes gives the folder name "ABCD".
            string folder = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.Default.GetBytes(model))).Replace("-", "");
            using (StreamReader reader = new StreamReader(new IsolatedStorageFileStream(Path.Combine(folder, "Test.xlsx"), FileMode.Open, store)))
            {
                Assert.Equal("TEST DATA", reader.ReadToEnd());
            }
        }

        [Fact]
        public void OpenedTemplateLandsUnderTheNextFreeName()
        {
            DotNetUtil util = new DotNetUtil();
            string model = NewModel();
            string analytics = NewAnalyticsFolder();
            // binding the workbook needs Excel's COM, which Mono lacks
            Assert.Throws<NotImplementedException>(() => util.Open(model, analytics, false, "WhatIf.xlsx", TemplateOpen));
            Assert.Throws<NotImplementedException>(() => util.Open(model, analytics, false, "WhatIf.xlsx", TemplateOpen));
            // Each open lands under "My" plus the template's name plus the first free number, so
            // two opens give 1 and 2.
            Assert.Equal(new[] { "MyWhatIf1.xlsx", "MyWhatIf2.xlsx" }, util.GetFileList(model, false, "*.xlsx").OrderBy(f => f));
            // an action that opens nothing gives no file to bind
            Assert.Equal("", util.Open(model, analytics, false, "WhatIf.xlsx", UserCopy));
        }

        [Fact]
        public void ClosingWithNoExcelRunningSucceeds()
        {
            DotNetUtil util = new DotNetUtil();
            string model = NewModel();
            // Seeding gives the store a file for the close calls to look at.
            new IsoStorage(model, "", false).SeedIsoStorage();
            // With no Excel running, the tests expect both close calls to succeed.
            Assert.True(util.CloseAnalyticsFiles(model, "", false));
            Assert.True(util.CloseExcel(model, "", false, "Test.xlsx"));
        }
    }
}

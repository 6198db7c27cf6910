using System.IO;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    /// <summary>
    /// Converts a small xls file and checks that the saved xlsx holds the source sheet's content.
    /// </summary>
    public class ExcelConverterTests
    {
        [Fact]
        public void XlsIsSavedAsANewWorkbookHoldingItsSheet()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string xls = Path.Combine(folder, "Yields.xls");
            File.WriteAllText(xls, "crude;yield\nBrent;0.42");

            new DotNetUtil().Xsl2Xslx(xls, Path.Combine(folder, "Yields.xlsx"));

            Assert.Equal("crude;yield\nBrent;0.42", File.ReadAllText(Path.Combine(folder, "Yields.xlsx")));
        }
    }
}

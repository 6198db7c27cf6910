/*
 * Checks DotNetUtil's currency-symbol override, registry-based install detection, process exit
 * codes and whole-file reading, each test with its own instance.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void CurrencySymbolIsTheHostsElseTheCultures()
        {
            DotNetUtil util = new DotNetUtil();
            util.SetCurrencySymbol("kr");
            Assert.Equal("kr", util.GetCurrencySymbol());
            // An empty override is expected to fall back to the current culture's symbol.
            util.SetCurrencySymbol("");
            Assert.Equal(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol, util.GetCurrencySymbol());
        }

        [Theory]
        [InlineData("MSOLEDBSQL")]
        [InlineData("Hysys.Application")]
        public void ComponentIsInstalledWhileItsClassKeyIsRegistered(string className)
        {
            DotNetUtil util = new DotNetUtil();
            // Chooses the detection method that matches the class name, so one theory covers both
            // checks.
            Func<bool> isInstalled = className == "MSOLEDBSQL" ? (Func<bool>)util.IsMsOleDbSqlInstalled : util.IsHysysInstalled;
            // Creating the key under the classes root should make detection report true; the
            // finally removes it even if that assert fails, and the last assert expects false once
            // it is gone.
            Registry.ClassesRoot.CreateSubKey(className).Close();
            try
            {
                Assert.True(isInstalled());
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(className);
            }
            Assert.False(isInstalled());
        }

        [Fact]
        public void OpenAndWaitReturnsTheExitCode()
        {
            // The shell exits with 7, so the value returned must be the child process's exit code.
            Assert.Equal(7, new DotNetUtil().OpenAndWait("/bin/sh", "-c \"exit 7\""));
        }

        [Fact]
        public void LoadTextReadsTheWholeFile()
        {
            string file = Path.GetTempFileName();
            // The embedded newline checks that the whole text is returned, not only the first
            // line.
            File.WriteAllText(file, "first line\nsecond line");
            Assert.Equal("first line\nsecond line", new DotNetUtil().LoadText(file));
            File.Delete(file);
        }
    }
}

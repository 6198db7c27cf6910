using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// Helpers behind the DotNetUtil facade and the settings file
    /// </summary>
    public static class Utilities
    {
        //symbol given by the host, if any
        private static string currencySymbol;

        /// <summary>
        /// the symbol given to SetCurrencySymbol, else the current culture's
        /// </summary>
        public static string GetCurrencySymbol()
        {
            if (string.IsNullOrEmpty(currencySymbol))
                return CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
            return currencySymbol;
        }

        public static void SetCurrencySymbol(string symbol)
        {
            currencySymbol = symbol;
        }

        public static bool IsMsOleDbSqlInstalled()
        {
            return IsClassRegistered("MSOLEDBSQL");
        }

        public static bool IsHysysInstalled()
        {
            return IsClassRegistered("Hysys.Application");
        }

        private static bool IsClassRegistered(string className)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(className))
            {
                return key != null;
            }
        }

        /// <summary>
        /// start the program with its arguments and wait for it to end
        /// </summary>
        /// <returns>exit code</returns>
        public static int OpenAndWait(string pathFilename, string parameters)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(pathFilename, parameters);
            startInfo.UseShellExecute = false;
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static string LoadText(string pathFileName)
        {
            return File.ReadAllText(pathFileName);
        }

        /// <summary>
        /// create the folder of the file with full control for Everyone, inherited by its files and folders
        /// </summary>
        public static void CreateSetAccessRuleAllowEveryone(string pathFilename)
        {
            DirectorySecurity security = new DirectorySecurity();
            security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            Directory.CreateDirectory(Path.GetDirectoryName(pathFilename), security);
        }
    }
}

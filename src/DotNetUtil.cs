using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// COM clients see only the members of IDotNetUtil, because ClassInterfaceType.None suppresses
    /// the generated class interface. The Guid is the class id that registered clients bind to.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9F53FD9D-2F21-47e4-AC44-B0D3A5A1D1A9")]
    [ComSourceInterfaces(typeof(IDotNetUtil))]
    [ComVisible(true)]
    public class DotNetUtil : IDotNetUtil
    {
        #region DotNetUtil World

        /// <summary>
        /// COM activation needs a public parameterless constructor.
        /// </summary>
        public DotNetUtil()
        {
        }

        public string TestString { get; set; }

        /// <summary>
        /// Wraps a raw window handle in the IWin32Window type that WinForms accepts as an owner
        /// window.
        /// </summary>
        public class Win32Wrapper : IWin32Window
        {
            IntPtr _hwnd;
            public Win32Wrapper(IntPtr handle)
            {
                _hwnd = handle;
            }
            public IntPtr Handle
            {
                get { return _hwnd; }
            }
        }

        #endregion

        #region Public Members

        public void CreateConfiguration(string rootElm)
        {
            Configuration.Instance.Clear();
            // Clear runs first, so settings from earlier calls are dropped. Only an empty string
            // keeps the root name left after Clear; null differs from string.Empty and is
            // assigned.
            if (rootElm != string.Empty) Configuration.Instance.XmlRootElment = rootElm;
        }

        public void SetConfigureSetting(string element, string value, string category = null)
        {
            Configuration.Instance.AddSetting(element, value, category);
        }

        public void SetConfigureSettingInt(string element, int value, string category = null)
        {
            Configuration.Instance.AddSetting(element, value, category);
        }

        public void SetConfigureSettingDouble(string element, double value, string category = null)
        {
            Configuration.Instance.AddSetting(element, value, category);
        }

        public string GetConfigureSetting(string settingName, string category = null)
        {
            return Configuration.Instance.GetSetting(settingName, category);
        }

        public void SaveConfigureFile(string fname)
        {
            Configuration.Instance.WriteXmlFile(fname);
        }

        public bool LoadConfigureFile(string fname)
        {
            return Configuration.Instance.LoadXmlFile(fname);
        }

        public int GetCategorySettingCount(string category)
        {
            return Configuration.Instance.GetCategorySettingCount(category);
        }

        /// <summary>
        /// The caller must allocate names and values with at least as many elements as the category
        /// holds, for example from GetCategorySettingCount. The arrays are never resized, so
        /// shorter arrays throw IndexOutOfRangeException.
        /// </summary>
        public int GetConfigureCategorySettings(ref string[] names, ref string[] values, string category)
        {
            int n;
            string[,] cat = Configuration.Instance.GetCategorySettings(category, out n);
            for (var i = 0; i < n; i++)
            {
                // Column 0 of each row is the setting name and column 1 is its value.
                names[i] = cat[i, 0];
                values[i] = cat[i, 1];
            }
            return n;
        }

        public int Interpolate(ref double[] xArray, ref double[] yArray, int nCount, double dX, ref double dY, ref double dYbydX)
        {
            // The arrays and results are passed by ref so that COM callers get dY and dYbydX
            // written back.
            return (int)MathLib.Interpolate(xArray, yArray, nCount, dX, out dY, out dYbydX);
        }

        /// <summary>
        /// This function returns the system currency sumbol or the user defined currency symbol set in Optimizer >> Edit >> Options >> General
        /// </summary>
        /// <returns>system or user defined currency symbol</returns>
        public string GetCurrencySymbol()
        {
            return Utilities.GetCurrencySymbol();
        }

        public void SetCurrencySymbol(string currencySymbol)
        {
            Utilities.SetCurrencySymbol(currencySymbol);
        }



        /// <summary>
        /// This function will return if MsOleDb SQL client is installed in the system or not
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsMsOleDbSqlInstalled()

        {
            return Utilities.IsMsOleDbSqlInstalled();
        }

        /// <summary>
        /// This function will return if Hysys is installed in the system or not
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsHysysInstalled()
        {
            return Utilities.IsHysysInstalled();
        }

        /// <summary>
        /// This fucntion starts a process with the specified arguments and will wait for it to be completed before continue
        /// </summary>
        /// <returns>exit code</returns>
        public int OpenAndWait(string pathFilename, string parameters)
        {
            return Utilities.OpenAndWait(pathFilename, parameters);
        }

        /// <summary>
        /// This function returns the user local account name
        /// </summary>
        /// <returns>user name</returns>
        public string GetEnvUserName()
        {
            return Environment.UserName;
        }

        /// <summary>
        /// This function returns the machine's networking domain name
        /// </summary>
        public string GetEnvMachineDomain()
        {
            // This is the host's DNS domain. It can differ from the logon domain returned by
            // GetEnvUserDomain.
            return IPGlobalProperties.GetIPGlobalProperties().DomainName;
        }

        /// <summary>
        /// This function returns the machine name
        /// </summary>
        public string GetEnvMachineName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// This functiongets the user domain name
        /// </summary>
        public string GetEnvUserDomain()
        {
            return Environment.UserDomainName;

        }

        /// <summary>
        /// Letters shift 12 places within their own case and digits shift 12 mod 10. Other
        /// characters, including non-ASCII letters, are copied unchanged. Null input throws.
        /// </summary>
        public string CaesarCipher12Net(string strInText, bool bEncrypt)
        {
            //
            // encrypt or decrypt a string using a Caesar Cipher
            //

            StringBuilder strCipherText = new StringBuilder();

            int asciiCharSetStartA = 'A';
            int asciiCharSetStarta = 'a';
            int asciiBase;

            int asciiCodeOffsetNumber = 48; // '0'
            int intCaesarCipherChar = 12;

            int asciiCurrentCharacterNumber;

            // Decryption applies the negated shift, so decrypting the encrypted text restores the
            // input.
            if (!bEncrypt) intCaesarCipherChar *= -1;

            for (var i = 0; i < strInText.Length; i++)
            {
                char currentChar = strInText[i];
                if (strInText[i] >= 'A' && strInText[i] <= 'Z')
                {
                    asciiBase = asciiCharSetStartA;
                    // Adding 26 keeps the operand of % non-negative for shifts up to 26. For
                    // example, decrypting 'A' gives (0 - 12 + 26) % 26 = 14, which is 'O'.
                    asciiCurrentCharacterNumber = ((strInText[i] - asciiBase + intCaesarCipherChar + 26) % 26) + asciiBase;
                }
                else if (strInText[i] >= 'a' && strInText[i] <= 'z')
                {
                    asciiBase = asciiCharSetStarta;
                    asciiCurrentCharacterNumber = ((strInText[i] - asciiBase + intCaesarCipherChar + 26) % 26) + asciiBase;
                }
                else if (strInText[i] >= '0' && strInText[i] <= '9')
                {
                    asciiBase = asciiCodeOffsetNumber;
                    // Adding 10 does not cover a shift of 12, and C# % keeps the sign. Decrypting
                    // '1' gives (1 - 12 + 10) % 10 = -1, so the value is 47.
                    asciiCurrentCharacterNumber = ((strInText[i] - asciiBase + intCaesarCipherChar + 10) % 10) + asciiBase;
                    // Here 47 becomes 57, which is '9', matching the encryption of '9': (9 + 12 +
                    // 10) % 10 = 1, which is '1'.
                    if (asciiCurrentCharacterNumber < asciiCodeOffsetNumber) asciiCurrentCharacterNumber += 10;
                    if (asciiCurrentCharacterNumber > 57) asciiCurrentCharacterNumber -= 10;
                }
                else
                {
                    asciiCurrentCharacterNumber = currentChar;
                }
                strCipherText.Append((char)asciiCurrentCharacterNumber);
            }

            return strCipherText.ToString();
        }

        public string DcryptString(string encrypted, string key)
        {
            Crypto crypt = new Crypto();
            return crypt.DcryptString(encrypted, key);
        }

        public string EcryptString(string plainText, string key)
        {
            Crypto crypt = new Crypto();
            return crypt.EcryptString(plainText, key);
        }



        /// <summary>
        /// This function copies a file between two locations managed by IsoStorage
        /// </summary>
        public bool Copy(string modelPath, string analyticsPath, bool isAbsolute, string sourcePathFileName, string targetPathFileName, int copyAction)
        {
            IsoStorage isoStorage = new IsoStorage(modelPath, analyticsPath, isAbsolute);
            // The enum cast does not validate its input, so copyAction must equal a defined
            // SourceAction value.
            IsoStorage.SourceAction sourceAction = (IsoStorage.SourceAction)copyAction;
            return isoStorage.Copy(sourcePathFileName, targetPathFileName, sourceAction);
        }

        /// <summary>
        /// This routine is copied from existing function in adopttool  for copying java file declarations.  
        /// The adopttool will be in the future converted to
        /// C#, and that tool will use this function.
        /// </summary>
        public bool CopySimple(string basePath, string copyPath, bool isAbsolute, string sourcePathFileName, string targetPathFileName)
        {
            IsoStorage isoStorage = new IsoStorage(basePath, copyPath, isAbsolute);
            return isoStorage.Copy(sourcePathFileName, targetPathFileName, basePath);
        }

        /// <summary>
        /// Copy the xml file in a directory using IsoStorage to the target location
        /// </summary>
        public bool CopySimpleAFAM(string basePath, string copyPath, bool isAbsolute, string sourcePathFileName, string targetPathFileName)
        {
            Win32Wrapper win32Wrapper = null;
            
            // The main window of the first matching process, if one is running, is handed to Copy.
            // Otherwise null is passed. MainWindowHandle is IntPtr.Zero when that process has no
            // main window.
            Process[] proc = Process.GetProcessesByName("AfamShell");

            if (proc.Length!=0)
            {
                win32Wrapper = new Win32Wrapper(proc[0].MainWindowHandle);
            }
            // Disposing a Process releases only that object's process handle. The window handle
            // already copied stays usable.
            foreach (Process p in proc)
                p.Dispose();

            IsoStorage isoStorage = new IsoStorage(basePath, copyPath, isAbsolute);
            return isoStorage.Copy(sourcePathFileName, targetPathFileName, basePath, win32Wrapper);
        }


        /// <summary>
        /// Delete a file from location manages by IsoStorage
        /// </summary>
        public bool Delete(string modelPath, string analyticsPath, bool isAbsolute, string targetPathFileName)
        {
            IsoStorage isoStorage = new IsoStorage(modelPath, analyticsPath, isAbsolute);
            return isoStorage.Delete(targetPathFileName);
        }

        /// <summary>
        /// Rename a file
        /// </summary>
        public bool Rename(string modelPath, string analyticsPath, bool isAbsolute, string sourcePathFileName, string targetPathFileName)
        {
            IsoStorage isoStorage = new IsoStorage(modelPath, analyticsPath, isAbsolute);
            return isoStorage.Rename(sourcePathFileName, targetPathFileName);
        }

        /// <returns>fileName the obtained and local or transient copy of the file specified by user</returns>
        public string Open(string modelPath, string analyticsPath, bool isAbsolute, string targetPathFileName, int openAction)
        {
            IsoStorage isoStorage = new IsoStorage(modelPath, analyticsPath, isAbsolute);
            // openAction must match a defined SourceAction value, because the cast does not check
            // it.
            IsoStorage.SourceAction sourceAction = (IsoStorage.SourceAction)openAction;
            return isoStorage.Open(targetPathFileName, sourceAction);
        }

        public string[] GetFileList(string targetPath, bool isAbsolute, string filter)
        {
            IsoStorage isoStorage = new IsoStorage(targetPath, targetPath, isAbsolute);
            return isoStorage.GetFileList(filter);
        }

        /// <summary>
        /// Method to be called from Economics MFT to terminate an Excel.exe process
        /// </summary>
        /// <param name="moniker">The mondiker of the Excel application already launch by the tool that is being cloaed</param>
        public bool CloseExcel(string modelPath, string analyticsPath, bool isAbsolute, string moniker)
        {
            IsoStorage isoStorage = new IsoStorage(modelPath, analyticsPath, isAbsolute);
            return isoStorage.CloseExcel(moniker);
        }
        #endregion
        /// <summary>
        /// Method will shall be called from Optimizer/InformIQ when are about to shutdown and the Excel Application needs to be closed
        /// </summary>
        public bool CloseAnalyticsFiles(string modelPath, string analyticsPath, bool isAbsolute)
        {
            IsoStorage isoStorage = new IsoStorage(modelPath, analyticsPath, isAbsolute);
            return isoStorage.CloseAnalyticsFiles();
        }

        public void TestMessageBox(string msg)
        {
            MessageBox.Show(msg, "Hello from Dot Net Util");
        }


        public void Xsl2Xslx(string fromFnam, string toFname)
        {
            // Any failure, including Excel being unavailable, is swallowed. The caller cannot tell
            // whether toFname was written.
            try
            {
                ExcelConverter xlsConverter = new ExcelConverter();
                xlsConverter.Xls2Xlsx(fromFnam, toFname);                    
            }
            catch (Exception ) { }
        }

        public string LoadText(string pathFileName)
        {
            return Utilities.LoadText(pathFileName);
        }
    }
}

/*
 * Declares the contract that COM hosts call on DotNetUtil. It covers a settings document saved to
 * and loaded from XML, interpolation, currency and install checks, process launch, environment
 * names, string ciphers, file jobs between a model's store and an analytics folder, and Excel
 * closing and conversion. Parameters with defaults let COM callers leave out the category.
 */
using System.Runtime.InteropServices;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// COM interface of DotNetUtil, which exposes no class interface of its own
    /// </summary>
    [Guid("8A6D442D-4EB8-4EC7-8D95-D1886B514EDE")]
    [ComVisible(true)]
    public interface IDotNetUtil
    {
        string TestString { get; set; }
        void CreateConfiguration(string rootElm);
        /// <summary>
        /// The tests show that, with no category, settings become Setting elements under Settings,
        /// while a category not ending in "s" holds flat Name and Value elements.
        /// </summary>
        void SetConfigureSetting(string element, string value, string category = null);
        void SetConfigureSettingInt(string element, int value, string category = null);
        void SetConfigureSettingDouble(string element, double value, string category = null);
        /// <summary>
        /// The tests expect null for a name that is not present and the stored text otherwise, for
        /// example "12" for an int set as 12.
        /// </summary>
        string GetConfigureSetting(string settingName, string category = null);
        void SaveConfigureFile(string fname);
        /// <summary>
        /// The tests expect true after reading back a file that SaveConfigureFile wrote.
        /// </summary>
        bool LoadConfigureFile(string fname);
        int GetCategorySettingCount(string category);
        /// <summary>
        /// In the tests the caller sizes both arrays from GetCategorySettingCount first; the return
        /// is the number of pairs filled.
        /// </summary>
        int GetConfigureCategorySettings(ref string[] names, ref string[] values, string category);
        /// <summary>
        /// Returns an InterpolationResult as an int, 0 for NoError; nCount bounds how many array
        /// entries are used, and dY and dYbydX receive the value and the slope at dX.
        /// </summary>
        int Interpolate(ref double[] xArray, ref double[] yArray, int nCount, double dX, ref double dY, ref double dYbydX);
        string GetCurrencySymbol();
        void SetCurrencySymbol(string currencySymbol);
        bool IsMsOleDbSqlInstalled();
        bool IsHysysInstalled();
        int OpenAndWait(string pathFilename, string parameters);
        string GetEnvUserName();
        string GetEnvMachineDomain();
        string GetEnvMachineName();
        string GetEnvUserDomain();
        /// <summary>
        /// bEncrypt picks the direction; the tests show letters and digits moving by twelve places,
        /// and other characters unchanged.
        /// </summary>
        string CaesarCipher12Net(string strInText, bool bEncrypt);
        string DcryptString(string encrypted, string key);
        /// <summary>
        /// The tests expect Base64 of whole 8-byte blocks, which DcryptString turns back only under
        /// the same key.
        /// </summary>
        string EcryptString(string plainText, string key);
        /// <summary>
        /// The tests pass copyAction 1 to copy within the model's store and 2 to copy a template
        /// from the analytics folder into the store.
        /// </summary>
        bool Copy(string modelPath, string analyticsPath, bool isAbsolute, string sourcePathFileName, string targetPathFileName, int copyAction);
        bool CopySimple(string basePath, string copyPath, bool isAbsolute, string sourcePathFileName, string targetPathFileName);
        bool CopySimpleAFAM(string basePath, string copyPath, bool isAbsolute, string sourcePathFileName, string targetPathFileName);
        bool Delete(string modelPath, string analyticsPath, bool isAbsolute, string targetPathFileName);
        bool Rename(string modelPath, string analyticsPath, bool isAbsolute, string sourcePathFileName, string targetPathFileName);
        /// <summary>
        /// The tests expect an empty string for an action that opens nothing.
        /// </summary>
        string Open(string modelPath, string analyticsPath, bool isAbsolute, string targetPathFileName, int openAction);
        /// <summary>
        /// With isAbsolute true the tests list the analytics folder itself.
        /// </summary>
        string[] GetFileList(string targetPath, bool isAbsolute, string filter);
        bool CloseExcel(string modelPath, string analyticsPath, bool isAbsolute, string moniker);
        bool CloseAnalyticsFiles(string modelPath, string analyticsPath, bool isAbsolute);
        void TestMessageBox(string msg);
        void Xsl2Xslx(string fromFnam, string toFname);
        string LoadText(string pathFileName);
    }
}

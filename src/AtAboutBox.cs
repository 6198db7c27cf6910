using System;
using System.Linq;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// This class shows the standard "About AssetStudio" or more generally "About [Application Name]" only difference is the name set in the title will appear in here
    /// accordingly.
    /// </summary>
    public class AtAboutBox
    {
        private System.Reflection.Assembly curAssembly;
        private System.Diagnostics.FileVersionInfo fileVersionInfo;

        /// <summary>
        /// The assembly must have a file location, because the version info is read from that file
        /// once, here, and reused by every Show call.
        /// </summary>
        public AtAboutBox(System.Reflection.Assembly executingAssembly)
        {
            curAssembly = executingAssembly;
            //Get the version information
            fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(curAssembly.Location);
        }

        /// <summary>
        /// Shows the About Dialog
        /// </summary>
        /// <param name="strTitle">Application name to be displayed in the Dialog Title as well as the text</param>
        /// <param name="copyrightFrom">Copyright from</param>
        /// <param name="strLegal">Legal/trademark information</param>
        public void Show(string strTitle, string copyrightFrom, string strLegal = "")
        {
            //Note!! The file version/assembly information has to change by the time the build is complete because of other assembly file dependency. Due to this
            //the About Box Endcopyright year is not updated during build but because the assemblyInfo.cs is updated and modified we can still extract
            //the current copyright year from the Copyright attribute.
            //LegalCopyright is expected to hold the year as its third space-separated word.
            int currYear;
            // Takes the third space-separated word of LegalCopyright as the year. Fewer than three
            // words throws IndexOutOfRangeException, a non-numeric word throws FormatException,
            // and a null LegalCopyright throws before either.
            int dllYear = Int32.Parse(fileVersionInfo.LegalCopyright.Split(' ')[2]);
            currYear = DateTime.Now.Year;
            // The end year is the later of the clock year and the DLL year. For example, a clock
            // year of 2023 with a DLL year of 2024 gives 2024.
            if (currYear < dllYear)
            {
                currYear = dllYear;
            }

            //If copyrightFrom is bigger than the current year then default copyrightFrom to 1985. This can happen due to two many products been built to the same
            //AssemblyInfo.cs file and version is different.
            if (Int32.Parse(copyrightFrom) > currYear)
                copyrightFrom = "1985";

            //Run the COM AboutBox from the HLPToolkit
            ASPENABOUTBOXLib.AspenAboutBox aboutBox = (ASPENABOUTBOXLib.AspenAboutBox) Activator.CreateInstance(
                Type.GetTypeFromCLSID(new Guid("55E3D11A-F9BB-4C89-B8B8-1344CB67F182")));
            // All values are set on the COM object before Show. EndCopyDate is the adjusted
            // year computed above, not the raw clock year.
            aboutBox.AppName = strTitle;
            aboutBox.AppVersion = fileVersionInfo.FileVersion;
            aboutBox.ExternalVersion = fileVersionInfo.ProductVersion;
            aboutBox.BeginCopyDate = copyrightFrom;
            aboutBox.EndCopyDate = currYear.ToString();

            // An empty string and the default argument both leave Legal at whatever the COM object
            // starts with.
            if (strLegal != String.Empty)
                aboutBox.Legal = strLegal;

            aboutBox.Show();

        }
    }
}

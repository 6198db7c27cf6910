using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// Class uses the HtmlHelpInvoker to wrap the COM HtmlHelp interface.
    /// This Html5Help class is the safe and efficient way to show html help,
    /// it will only init the html interface once per session, and it will
    /// prevent the 'help file not found' dialog*
    /// </summary>
    /// <remarks>*the 'help file not found' dialog is avoided by checking that the
    /// HTML help index page is installed before the help viewer is used.</remarks>
    public class Html5Help : IDisposable
    {
        private readonly String AppName_PSCP = "Petroleum Supply Chain Planner";
        private readonly String AppName_MapBuilder = "MapBuilder";

        /// <summary>
        /// Members are bound at run time, so a missing or mismatched member throws only when it is
        /// called. Each such call sits inside a try block.
        /// </summary>
        private dynamic comObject;
        private bool htmlHelpInited;

        /// <summary>
        /// Displays HTML help file topics for all DPO help topics
        /// </summary>
        /// <param name="topic">The topic to be displayed.</param>
        /// <param name="topicChm">The CHM file to be displayed (as a fallback for systems without HtmlHelp1 object).</param>
        /// <param name="helpFolder"> This value is used to specify the help folder containing the index pages for HTML help.</param>
        public void ShowHelpDPO(String topic, String topicChm = "", String helpFolder = "PSCP")
        {
            // Only an empty string is replaced. In that case the CHM page uses the same name as
            // the HTML topic.
            if (topicChm == String.Empty)
            {
                topicChm = topic;            	
            }
            
            ShowHelpTopic(topic, topicChm, helpFolder, AppName_PSCP);
        }

        /// <summary>
        /// Displays HTML help file topics for all Map Builder Help Topics
        /// </summary>
        /// <param name="topic">The topic to be displayed.</param>
        /// <param name="topicChm">The CHM file to be displayed (as a fallback for systems without HtmlHelp1 object).</param>
        /// <param name="helpFolder"> This value is used to specify the help folder containing the index pages for HTML help.</param>
        public void ShowHelpMapBuilder(String topic, String topicChm="", String helpFolder = "MapBuilder")
        {
            // Only an empty string is replaced. In that case the CHM page uses the same name as
            // the HTML topic.
            if (topicChm == String.Empty)
            {
                topicChm = topic;
            }
            
            ShowHelpTopic(topic, topicChm, helpFolder, AppName_MapBuilder);
        }
        
        /// <summary>
        /// Displays HTML help file topic from all DPO help topics
        /// This method is to be used only to call WinForms help topics calling
        /// from the DPO product.
        /// </summary>
        /// <param name="iAdjustedHelpID"></param>
        /// <param name="helpFolder"></param>
        /// <returns></returns>
        public bool ShowHelpTopicDPO(uint iAdjustedHelpID, String helpFolder = "PSCP")
        {
        	return ShowHelpTopic(iAdjustedHelpID, helpFolder, AppName_PSCP);
        }
        
        #region Constructor

        /// <summary>
        /// The constructor for HtmlHelp is private for singleton reasons.
        /// </summary>
        private Html5Help()
        {
            try
            {
                // try to create an HtmlHelp invoker object
                comObject = Activator.CreateInstance(typeof(BelneLia.HtmlHelp.StrongNameInvoke.HtmlHelpStrongNameInvoker));
            }
            catch (Exception e)
            {
                Debug.WriteLine("Error getting Html5Help object: "+e.Message);
            }
        }

        #endregion

        #region Singleton

        private static volatile Html5Help instance = null;
        private static object syncRoot = new object();
        public static Html5Help Instance
        {
            get
            {
                if (instance == null)
                {
                    // This is double-checked locking. Because the field is volatile, a thread that
                    // sees it non-null also sees a fully constructed instance.
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new Html5Help();
                    }
                }

                return instance;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Displays HTML help file topic from the locally installed HTML help by context id.
        /// This method is to be used only to call WinForms help topics calling
        /// from the DPO product.
        /// </summary>
        /// <param name="iAdjustedHelpID"></param>
        /// <param name="helpFolder"></param>
        /// <returns></returns>
        public bool ShowHelpTopic(uint iAdjustedHelpID, String helpFolder, string appName)
        {
            if (! Initialize(helpFolder, appName))
            {
                return false;
            }
            string topicString = iAdjustedHelpID.ToString();
            string homePage = HomePage(helpFolder);

            try
            {
                // For context id 1042, the resulting URL is the home page followed by
                // "#cshid=1042".
                string topicUrl = homePage + "#cshid=" + topicString;
                comObject.HtmlHelpDisplayTopicWrap(topicUrl);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception in Html5Help.ShowHelpTopic: "+e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Displays HTML help file topic using locally bundled html
        /// </summary>
        /// <param name="topic">The topic to be displayed.</param>
        /// <param name="topicChm">The CHM file to be displayed (as a fallback for systems without HtmlHelp1 object).</param>
        /// <param name="helpFolder"> This value is used to specify the help folder containing the index pages for HTML help.</param>
        /// <param name="appName"> This value is used to specify the product name in HTML help.</param>
        public void ShowHelpTopic(String topic, String topicChm, String helpFolder, string appName)
        {
        	// This falls back to the compiled help whenever HTML help cannot be shown, whether the
        	// index page is missing, the viewer could not be created or the display call threw.
        	if (! ShowHtmlHelp(topic, helpFolder, appName))
        	{
        		// couldn't show Html help, but there is also a compiled help (chm) file
		        // so display the compiled help
                Help.ShowHelp(null, Path.ChangeExtension(Application.ExecutablePath, ".chm"), HelpNavigator.Topic, "html/" + topicChm + ".htm");
        	}	
        }
	
        #endregion

        private bool ShowHtmlHelp(String htmlTopic, String helpFolder, string appName)
        {
            if (! Initialize(helpFolder, appName))
            {
                return false;
            }
            
            string homePage = HomePage(helpFolder);
            try
            {
                // For topic "Intro", the resulting URL is the home page followed by
                // "#html/Intro.htm".
                string url = homePage + "#html/" + htmlTopic + ".htm";
                comObject.HtmlHelpDisplayTopicWrap(url);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception in Html5Help.ShowHelpTopic: "+e.Message);
                return false;
            }
        	

        	// if we get here, it worked
        	return true;
        }
        
        #region Garbage Collection

        /// <summary>
        /// Releases the pointers to HTML Help components.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed;

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls are ignored. The viewer is closed only on an explicit
            // Dispose, never from a finalizer path.
            if (disposed) return;
            if (disposing)
            {
                try
                {
                    if (comObject != null)
                    {
                        comObject.HtmlHelpCloseWrap();
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Exception in Html5Help.Dispose: "+e.Message);
                }
            }

            disposed = true;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Internal method to init the HtmlHelp COM module.  Checks for existence of
        /// the specified html help file and initializes the Html Help COM module.
        /// </summary>
        /// <param name="helpFolder">This value is used to specify the help folder containing the index pages for HTML help.</param>
        /// <param name="appName">This value is used to specify the product name in HTML help.</param>
        /// <returns>false if something went wrong and we're unable to init Html5Help.</returns>
        private bool Initialize(String helpFolder, string appName)
        {
            // find the index page in the folder supplied in the argument list
            String indexPage = IndexPage(helpFolder);

            // does the HTML help file exist, i.e. have we successfully installed some HTML help?
            if (!File.Exists(Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), indexPage)))
            {
                // Returning before the viewer is touched keeps its 'file not found' dialog from
                // appearing. The caller gets false and can fall back to the CHM.
                return false;
            }

            if (comObject == null)
            {
                return false;
            }
            // init htmlhelp only once per session        
            string homePage = HomePage(helpFolder);
            try
            {
                if (! htmlHelpInited)
                {
                    // The viewer is set up only once per instance, with the first caller's appName
                    // and home page. Later calls with another appName or helpFolder reuse that
                    // setup. The flag is set only after the call returns, so a setup that throws
                    // is tried again on the next request.
                    comObject.HtmlHelpInitWrap(appName, "", "", homePage, appName, "", true);
                    htmlHelpInited = true;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception in Html5Help.Initialize: "+e.Message);
                return false;
            }

            // if we get here, it worked
            return true;
        }

        #endregion

        #region Private Helpers

        private string IndexPage(string helpFolder)
        {
            // The path is relative to the application folder, for example
            // HtmlHelp\MapBuilder\Default.htm.
            return "HtmlHelp\\" + helpFolder + "\\Default.htm";
        }

        private string HomePage(string helpFolder)
        {
            string indexPage = IndexPage(helpFolder);
            // When BaseDirectory ends with a separator, GetDirectoryName strips only that
            // separator, which leaves the application folder. The Uri turns the local path into a
            // file URI, so for helpFolder "PSCP" the home page is the file URI of <app
            // folder>\HtmlHelp\PSCP\Default.htm.
            Uri indexPageUri = new Uri(Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), indexPage));
            return indexPageUri.AbsoluteUri;
        }

        #endregion
    }
}

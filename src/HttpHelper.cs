using System;
using System.IO;
using System.Net;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// This class retrieves cookie which were put by help browse.
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// Number of cookies put by the webserver on the client machine.
        /// </summary>
        public int CookieCount { get; private set; }
        public bool ShowStartPage { get; private set; }

        /// <summary>
        /// Returns a cookies folder.
        /// </summary>
        public string CookieLocation
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
            }
        }

        /// <summary>
        /// Returns a value of showstartpage cookie.
        /// </summary>
        /// <returns></returns>
        public bool ShowStartPageValue()
        {
            string cookieName = "showStartPage";
            bool showStartPage = false;

            // The cookie container starts empty for each call, so only cookies set by this
            // response to localhost are counted. Earlier cookies are not carried over.
            HttpWebRequest myHttpWebRequest = (HttpWebRequest) WebRequest.Create("http://localhost");
            myHttpWebRequest.CookieContainer = new CookieContainer();
            // GetResponse throws WebException if nothing is listening on localhost or an error
            // status comes back. The response is closed once its cookies are read.
            HttpWebResponse myHttpWebResponse = (HttpWebResponse) myHttpWebRequest.GetResponse();
            myHttpWebResponse.Cookies = myHttpWebRequest.CookieContainer.GetCookies(myHttpWebRequest.RequestUri);
            CookieCount = myHttpWebResponse.Cookies.Count;
            foreach (Cookie cookie in myHttpWebResponse.Cookies)
            {
                // Only the exact name "showStartPage" counts, and its value must be the lowercase
                // "true". Any other value leaves the result false.
                if ((cookieName == cookie.Name) && (cookie.Value=="true"))
                {
                    showStartPage = true;
                }
            }
            myHttpWebResponse.Close();

            // The property is set only after a successful request, so a failure keeps the previous
            // value.
            ShowStartPage = showStartPage;

             return showStartPage;

        }
    }
}

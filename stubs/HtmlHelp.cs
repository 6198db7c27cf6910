// Stand-in for the HTML help viewer that Html5Help creates. The viewer is a host program; this one shows
// nothing and writes one line to standard output for each call, naming what it was asked to set up or show.
using System;

namespace BelneLia.HtmlHelp.StrongNameInvoke
{
    public class HtmlHelpStrongNameInvoker
    {
        public void HtmlHelpInitWrap(string appName, string arg2, string arg3, string homePage, string title, string arg6, bool flag)
        {
            Console.WriteLine("HtmlHelpInit " + appName + " " + homePage);
        }

        public void HtmlHelpDisplayTopicWrap(string url)
        {
            Console.WriteLine("HtmlHelpDisplayTopic " + url);
        }

        public void HtmlHelpCloseWrap()
        {
            Console.WriteLine("HtmlHelpClose");
        }
    }
}

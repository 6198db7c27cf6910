using System;
using System.IO;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    public class Html5HelpTests
    {
        [Fact]
        public void ViewerShowsTopicsOfAnInstalledHelpFolder()
        {
            // the application folder as Html5Help takes it: a host's BaseDirectory ends with a separator,
            // the test host's does not, and either way this is the folder Html5Help looks in
            string applicationFolder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
            // The test expects Html5Help to take its home page from HtmlHelp/PSCP/Default.htm in
            // that folder.
            string index = Path.Combine(applicationFolder, "HtmlHelp", "PSCP", "Default.htm");
            Directory.CreateDirectory(Path.GetDirectoryName(index));
            File.WriteAllText(index, "<html></html>");
            // The viewer is given the page as a file URI.
            string homePage = new Uri(index).AbsoluteUri;

            TextWriter console = Console.Out;
            StringWriter viewer = new StringWriter();
            Console.SetOut(viewer);
            try
            {
                // The first call sets up the viewer; a topic name becomes the anchor
                // #html/Intro.htm.
                Html5Help.Instance.ShowHelpDPO("Intro");
                Assert.True(Html5Help.Instance.ShowHelpTopicDPO(1042));
                // A help folder that does not exist gives false and prints nothing.
                Assert.False(Html5Help.Instance.ShowHelpTopicDPO(1042, "NotInstalled"));
                // Disposing closes the viewer.
                Html5Help.Instance.Dispose();
            }
            finally
            {
                // Restored in finally so that later output is not captured even if an assertion
                // fails.
                Console.SetOut(console);
            }

            Assert.Equal(new[]
            {
                "HtmlHelpInit Petroleum Supply Chain Planner " + homePage,
                "HtmlHelpDisplayTopic " + homePage + "#html/Intro.htm",
                "HtmlHelpDisplayTopic " + homePage + "#cshid=1042",
                "HtmlHelpClose"
            }, viewer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}

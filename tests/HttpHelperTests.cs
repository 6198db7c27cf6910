using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    public class HttpHelperTests
    {
        // answers one request on localhost:80 with the start-page cookie and one more
        private static Task ServeOnce(TcpListener listener, string showStartPage)
        {
            return Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream);
                    while (reader.ReadLine().Length > 0) { }
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write("HTTP/1.1 200 OK\r\nSet-Cookie: showStartPage=" + showStartPage + "\r\nSet-Cookie: theme=dark\r\n"
                        + "Content-Length: 0\r\nConnection: close\r\n\r\n");
                    writer.Flush();
                }
            });
        }

        [Fact]
        public async Task StartPageIsShownOnlyForTheCookieTrue()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 80);
            listener.Start();
            try
            {
                HttpHelper helper = new HttpHelper();
                Task served = ServeOnce(listener, "true");
                Assert.True(helper.ShowStartPageValue());
                Assert.Equal(2, helper.CookieCount);
                await served;

                served = ServeOnce(listener, "True");
                Assert.False(helper.ShowStartPageValue());
                await served;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    /// <summary>
    /// Runs a minimal HTTP server on the loopback port 80 and checks how HttpHelper reads the
    /// showStartPage cookie. It also checks that HttpHelper counts cookies and gives connections
    /// back between calls.
    /// </summary>
    public class HttpHelperTests
    {
        /// <summary>
        /// Written by the test thread and read by the server tasks, hence volatile.
        /// </summary>
        private volatile string showStartPage;

        // answers every request on localhost:80 with the start-page cookie and one more, keeping each
        // connection open for the next request as HTTP/1.1 allows
        private void Serve(TcpListener listener)
        {
            // The accept loop runs on its own task so that the test thread can go on to make
            // requests.
            Task.Run(() =>
            {
                while (true)
                {
                    TcpClient client;
                    // AcceptTcpClient throws once the listener is stopped, which ends the loop.
                    try { client = listener.AcceptTcpClient(); }
                    catch (SocketException) { return; }
                    // Each connection gets its own task, so a kept-open connection does not block
                    // new accepts.
                    Task.Run(() =>
                    {
                        using (client)
                        using (NetworkStream stream = client.GetStream())
                        {
                            StreamReader reader = new StreamReader(stream);
                            StreamWriter writer = new StreamWriter(stream);
                            string line;
                            // Each pass reads one request line, skips the headers up to the blank
                            // line and sends one response.
                            while ((line = reader.ReadLine()) != null)
                            {
                                while (line.Length > 0) line = reader.ReadLine();
                                // Content-Length 2 matches "ok", so the client can tell where the
                                // body ends and reuse the connection.
                                writer.Write("HTTP/1.1 200 OK\r\nSet-Cookie: showStartPage=" + showStartPage
                                    + "\r\nSet-Cookie: theme=dark\r\nContent-Length: 2\r\n\r\nok");
                                writer.Flush();
                            }
                        }
                    });
                }
            });
        }

        [Fact]
        public void StartPageIsShownOnlyForTheCookieTrue()
        {
            // Port 80 is where the server above answers HttpHelper's requests.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 80);
            listener.Start();
            try
            {
                Serve(listener);
                HttpHelper helper = new HttpHelper();
                showStartPage = "true";
                Assert.True(helper.ShowStartPageValue());
                // Both Set-Cookie headers are counted.
                Assert.Equal(2, helper.CookieCount);

                showStartPage = "True";
                // "True" with a capital T reads as false, so the comparison is case-sensitive.
                Assert.False(helper.ShowStartPageValue());

                // each call gives its connection back, so calls beyond the connection limit still get through
                Task<bool> more = Task.Run(() => helper.ShowStartPageValue() | helper.ShowStartPageValue() | helper.ShowStartPageValue());
                // The timeout makes a hung call fail the test instead of blocking it.
                Assert.True(more.Wait(TimeSpan.FromSeconds(10)));
                // Each call sees "True", so all three are false and so is their OR.
                Assert.False(more.Result);
            }
            finally
            {
                // Stopping the listener frees the port and ends the accept loop.
                listener.Stop();
            }
        }
    }
}

/*
 * Runs a loopback HTTP server to show that GetRemoteFileSize returns the Content-Length only for a
 * successful response, and 0 for a 404 or when no server answers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class NetworkUtilityTests
{
    [Fact]
    public void RemoteFileSizeIsTheContentLengthElseZero()
    {
        // Binding to port 0 lets the OS pick a free port, which is read back and released for
        // HttpListener to use.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        Task.Run(() =>
        {
            // Serves exactly two requests, one for each call made inside the try block.
            for (int i = 0; i < 2; i++)
            {
                HttpListenerContext context = listener.GetContext();
                byte[] body = Encoding.ASCII.GetBytes("twelve bytes");
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/file" ? 200 : 404;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });

        try
        {
            Assert.Equal(12L, NetworkUtility.GetRemoteFileSize(root + "file"));
            // The 404 response still sends 12 bytes, so 0 means the status, not the length,
            // decided the result.
            Assert.Equal(0L, NetworkUtility.GetRemoteFileSize(root + "missing"));
        }
        finally
        {
            listener.Close();
        }
        // The listener is closed, so the connection fails and the result is again 0.
        Assert.Equal(0L, NetworkUtility.GetRemoteFileSize(root + "file"));
    }
}

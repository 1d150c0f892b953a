/*
 * Starts the test server as a separate `dotnet` process on a free loopback port and stops it again
 * on `Dispose`, so each test gets its own server. A test creates it with `using`, passes `Url` to
 * the app or to the `Gate`, and may post forms to it through `Post`.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>
    /// The server stand-in on a free port of 127.0.0.1, for one test.
    /// </summary>
    public class Backend : IDisposable
    {
        /// <summary>
        /// Base address without a trailing slash, so paths such as "/Pics/Shot.png" are appended to
        /// it directly.
        /// </summary>
        public readonly string Url;
        private readonly Process process;

        /// <summary>
        /// A non-null `catalog` is passed as --catalog; null starts the server without that option.
        /// </summary>
        public Backend(string catalog = null)
        {
            // Binding to port 0 lets the OS choose an unused port, which is read back and released
            // before the server is told to use it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(Session.Root, "build/Server/Server.dll"));
            start.ArgumentList.Add("--port");
            start.ArgumentList.Add(port.ToString());
            if (catalog != null) { start.ArgumentList.Add("--catalog"); start.ArgumentList.Add(catalog); }
            process = Process.Start(start);
            // Blocks until the server writes its first line, so the constructor returns only once
            // the process has produced output.
            process.StandardOutput.ReadLine();
            // The empty handler with `BeginErrorReadLine` keeps reading standard error, so a full
            // error pipe cannot stall the server.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            Url = "http://127.0.0.1:" + port;
        }

        public string Post(string path, Dictionary<string, string> form)
        {
            using var client = new HttpClient();
            // Blocks on both tasks and returns the response body whatever the status code is.
            return client.PostAsync(Url + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            // The process is killed and then awaited, so the port and files are released before
            // the next test starts.
            process.Kill();
            process.WaitForExit();
        }
    }
}

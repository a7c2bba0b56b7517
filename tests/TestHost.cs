/*
 * Test doubles. One service discovery returns whatever offer the test sets. One local HTTP server
 * answers every request with the same installer bytes and counts the requests, so tests can tell
 * how many downloads happened.
 */
namespace Foundation.Update
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using Vpn.ServiceDiscovery;

    internal sealed class FixedServiceDiscovery : IServiceDiscovery
    {
        public UpdateInfo UpdateInfo { get; set; }

        public Task<UpdateInfo> GetUpdateInfo() => Task.FromResult(UpdateInfo);
    }

    /// <summary>
    /// Serves one installer on 127.0.0.1, as the update server does.
    /// </summary>
    internal sealed class InstallerServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly byte[] _installer;
        public int Requests;

        public InstallerServer(byte[] installer)
        {
            _installer = installer;
            // A TcpListener on port 0 gets a free port from the system; it is stopped before
            // HttpListener binds that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _listener.Prefixes.Add($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
            probe.Stop();
            _listener.Start();
            // The serve loop is discarded and runs in the background for the server's lifetime.
            _ = Serve();
        }

        /// <summary>
        /// Size and hash come from the served bytes, so a download passes CheckUpdateFile unless
        /// the test alters the offer.
        /// </summary>
        public UpdateInfo UpdateInfo(Version version) => new UpdateInfo
        {
            Version = version,
            UpdateUrl = new Uri(_listener.Prefixes.Single() + "installer"),
            FileSize = _installer.Length,
            FileHash = Convert.ToHexString(SHA256.HashData(_installer))
        };

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (true)
            {
                // Any request path gets the installer; only the count differs between requests.
                var context = await _listener.GetContextAsync();
                Interlocked.Increment(ref Requests);
                await context.Response.OutputStream.WriteAsync(_installer);
                context.Response.Close();
            }
        }
    }
}

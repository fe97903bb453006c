using System;
using System.Net;
using System.Net.Sockets;
using Talrotro.SmartClient.Hosting;
using Talrotro.SmartClient.Util;
using Xunit;

// All tests share the one host stand-in of this process: its IPC channel name is fixed.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.SmartClient.RemoteServices.Tests
{
    /// <summary>
    /// Starts the host stand-in in the test process, with its deployment service on free ports.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        public HostFixture()
        {
            ConfigSettings.Instance.UserTerminal.ProxyPort = FreePort();
            ConfigSettings.Instance.HFNProxyPort = FreePort();
            SmartClientHost.Start();
        }

        private static uint FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (uint)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public uint Port
        {
            get { return ConfigSettings.Instance.UserTerminal.ProxyPort; }
        }

        public void Dispose()
        {
            SmartClientHost.Stop();
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}

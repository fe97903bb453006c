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
    /// Starts the host stand-in in the test process, with its deployment service on a free port.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        public HostFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ConfigSettings.Instance.UserTerminal.ProxyPort = (uint)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SmartClientHost.Start();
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

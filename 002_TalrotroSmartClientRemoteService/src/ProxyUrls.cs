/*
 * Singleton that gives loopback URLs for the host's local proxies. Secure reads its port from the
 * UserTerminal ProxyPort setting, while Web and HFN ask the host service for their ports. Each
 * property reads its port anew on every access, so a changed setting shows up on the next read.
 */
using System;


namespace Talrotro.SmartClient.RemoteServices
{
    public class ProxyUrls
    {
        private static readonly ProxyUrls _instance = new ProxyUrls();
        private ProxyUrls() { }
        internal static ProxyUrls Instance { get { return _instance; } }

        public Uri Secure
        {
            get
            {
                uint port;
                SmartHost.Service.GetConfigSetting<uint>(out port, "UserTerminal", "ProxyPort");
                return new Uri("http://127.0.0.1:" + port);
            }
        }

        public Uri Web
        {
            get
            {
                return new Uri("http://127.0.0.1:" + SmartHost.Service.GetHttpProxyPort());
            }
        }

        public Uri HFN
        {
            get
            {
                return new Uri("http://127.0.0.1:" + SmartHost.Service.GetHFNProxyPort());
            }
        }
    }
}

/*
 * Singleton that picks the address of the deployment web service and the proxy used to reach it,
 * re-reading the UseHFNProxy setting on each access. With the flag on, Root is the fixed hfnServer
 * address and Proxy is the host's HFN proxy. With the flag off, Root is the loopback URL on the
 * UserTerminal ProxyPort, the same URL ProxyUrls.Secure gives, and Proxy is null. MetadataCache
 * reads both when it is built.
 */
using System;

namespace Talrotro.SmartClient.RemoteServices
{
    public class ServiceUrls
    {
        private static readonly ServiceUrls _instance = new ServiceUrls();
        private static String hfnServer = "http://sc.prod.example";
        private ServiceUrls() { }
        internal static ServiceUrls Instance { get { return _instance; } }

        public Uri Root
        {
            get
            {
                bool useHFNProxy = false;
                SmartHost.Service.GetConfigSetting<bool>(out useHFNProxy, "UseHFNProxy");
                
                if (useHFNProxy)
                {
                 return new Uri(hfnServer);
                }
                else
                {
                uint port;
                SmartHost.Service.GetConfigSetting<uint>(out port, "UserTerminal", "ProxyPort");
                return new Uri("http://127.0.0.1:" + port);
                }
            }
        }

        public Uri Proxy
        {
            get
            {
                bool useHFNProxy = false;
                SmartHost.Service.GetConfigSetting<bool>(out useHFNProxy, "UseHFNProxy");
                if (useHFNProxy)
                {
                return SmartHost.ProxyUrls.HFN;
                }
                return null;
            }
        }
    }
}

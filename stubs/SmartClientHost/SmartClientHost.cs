// Stands in for the desktop host program (winterm.exe), which this machine lacks. It publishes the
// library's own HostingService over .NET Remoting IPC, makes the host types that the library
// resolves by name findable, and answers the deployment web service at the proxy port. Runs as a
// plain exe under Mono, or in the caller's process through Start and Stop.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using Talrotro.SmartClient.Util;

namespace Talrotro.SmartClient.Hosting
{
    public static class SmartClientHost
    {
        private static readonly object _sync = new object();
        private static IpcServerChannel _channel;
        private static ServiceProvider _provider;
        private static DeploymentEndpoint _deployment;
        private static IpcClientChannel _client;

        /// <summary>
        /// Optional argument: the settings file to use instead of the one beside the exe.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length > 0)
                ConfigSettings.FilePath = Path.GetFullPath(args[0]);
            Start();
            Console.WriteLine("SmartClientHost stand-in: ipc://{0}/RemoteServices.rem, deployment service at http://127.0.0.1:{1}/, UseHFNProxy {2}",
                ChannelName, ConfigSettings.Instance.UserTerminal.ProxyPort, ConfigSettings.Instance.UseHFNProxy);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// The IPC port that the library tries first.
        /// </summary>
        public static string ChannelName
        {
            get { return "Talrotro.SmartClient." + Process.GetCurrentProcess().SessionId; }
        }

        public static void Start()
        {
            lock (_sync)
            {
                AppDomain.CurrentDomain.TypeResolve -= OnTypeResolve;
                AppDomain.CurrentDomain.TypeResolve += OnTypeResolve;
                HostData.Load();
                // The library in this process (HostingService among it) reaches the host through
                // IPC too; with a server channel registered, no client channel is loaded on demand.
                if (_client == null)
                    ChannelServices.RegisterChannel(_client = new IpcClientChannel(new Hashtable { { "name", "ipc client" } }, null), false);
                _deployment = new DeploymentEndpoint(ConfigSettings.Instance.UserTerminal.ProxyPort, ConfigSettings.Instance.HFNProxyPort);
                _channel = new IpcServerChannel(new Hashtable { { "name", "ipc server" }, { "portName", ChannelName } }, null);
                ChannelServices.RegisterChannel(_channel, false);
                _provider = new ServiceProvider();
                RemotingServices.Marshal(_provider, "RemoteServices.rem");
                using (var started = new EventWaitHandle(false, EventResetMode.ManualReset, "blpsmarthost-remoting-started"))
                    started.Set();
            }
        }

        public static void Stop()
        {
            lock (_sync)
            {
                if (_channel == null)
                    return;
                RemotingServices.Disconnect(_provider);
                _channel.StopListening(null);
                ChannelServices.UnregisterChannel(_channel);
                _deployment.Stop();
                _channel = null;
            }
        }

        /// <summary>
        /// Shutdown of the real host: here it stops and starts again once the call has returned.
        /// </summary>
        internal static void Restart()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                Thread.Sleep(200);
                Stop();
                Start();
                Console.WriteLine("SmartClientHost stand-in restarted");
            });
        }

        /// <summary>
        /// Host types are asked for by name alone; they live in this assembly and in
        /// Talrotro.SmartClient.Util.
        /// </summary>
        private static Assembly OnTypeResolve(object sender, ResolveEventArgs args)
        {
            foreach (var assembly in new[] { typeof(SmartClientHost).Assembly, typeof(ConfigSettings).Assembly })
            {
                if (assembly.GetType(args.Name) != null)
                    return assembly;
            }
            return null;
        }

        /// <summary>
        /// Published at RemoteServices.rem; hands out the library's own HostingService, created in
        /// this process.
        /// </summary>
        private class ServiceProvider : MarshalByRefObject, IServiceProvider
        {
            private static readonly Type _hostingService = Type.GetType("Talrotro.SmartClient.RemoteServices.HostingService, Talrotro.SmartClient.RemoteServices", true);

            public object GetService(Type serviceType)
            {
                return serviceType == _hostingService ? Activator.CreateInstance(_hostingService, true) : null;
            }

            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}

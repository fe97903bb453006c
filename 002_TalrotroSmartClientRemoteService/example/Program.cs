/*
 * Drives the client library against a running host. It prints the host's version, time, login
 * state, terminal and user ids, and its proxy and service URLs. It then lists every WinTrv,
 * package and Excel application with their versions, launches the first WinTrv application out of
 * panel, and exports the first Excel application into a temporary folder. The run throws if either
 * of those lists is empty, since First is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talrotro.SmartClient.RemoteServices;

namespace Talrotro.SmartClient.RemoteServices.Example
{
    /// <summary>
    /// Talks to the running host (or its stand-in, stubs/SmartClientHost) through SmartHost.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Console.WriteLine("Host {0}, time {1:u}, anywhere {2}, logged in {3}",
                SmartHost.Version, SmartHost.DateTime, SmartHost.IsTalrotroAnywhere, SmartHost.GetUserLoginStatus());
            Console.WriteLine("Terminal {0} firm {1}; user {2} firm {3}",
                SmartHost.TerminalInfo.SerialNo, SmartHost.TerminalInfo.FirmId, SmartHost.UserInfo.Uuid, SmartHost.UserInfo.FirmId);
            Console.WriteLine("Proxies: secure {0}, web {1}, HFN {2}", SmartHost.ProxyUrls.Secure, SmartHost.ProxyUrls.Web, SmartHost.ProxyUrls.HFN);
            Console.WriteLine("Service: root {0}, proxy {1}", SmartHost.ServiceUrls.Root, SmartHost.ServiceUrls.Proxy);

            var applications = SmartHost.Applications;
            List("WinTrv", applications.WinTrv);
            List("Packages", applications.Packages);
            List("Excel", applications.Excel);

            var winTrv = applications.WinTrv.First();
            // The second argument reaches the host as the launch's arguments, as
            // SmartHostTests.LaunchOutOfPanel checks.
            winTrv.LaunchOutOfPanel(winTrv.Versions.Latest, "example");
            Console.WriteLine("Launched {0} {1} out of panel; installed {2}", winTrv.ProgId, winTrv.Versions.Latest.Number, winTrv.Versions.Latest.IsInstalled);

            var excel = applications.Excel.First();
            var path = Path.Combine(Path.GetTempPath(), "smartclient-example-export");
            // Removing an earlier export first means the file list printed below shows only what
            // this export wrote.
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            excel.Export(excel.Versions.Default, path);
            Console.WriteLine("Exported {0} {1} to {2}: {3}", excel.ProgId, excel.Versions.Default.Number, path,
                string.Join(", ", Directory.GetFiles(path).Select(Path.GetFileName)));
        }

        private static void List(string type, IEnumerable<SmartApplication> applications)
        {
            foreach (var application in applications)
            {
                Console.WriteLine("{0}: {1} ({2})", type, application.Name, application.ProgId);
                // Each line shows the version's number and release type, followed by " latest" and
                // " default" when those flags are set.
                foreach (var version in application.Versions)
                    Console.WriteLine("    {0} {1}{2}{3}", version.Number, version.ReleaseType,
                        version.IsLatest ? " latest" : "", version.IsDefault ? " default" : "");
            }
        }
    }
}

// Stands in for the desktop host's HostAccess, which the library's HostingService invokes by name.
// Keeps in memory the default version of each application, what is installed, launches, Excel
// hits, dev-app loads and CAS policies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talrotro.SmartClient.RemoteServices.Deployment;
using Talrotro.SmartClient.Util;

namespace Talrotro.SmartClient.Hosting.Remoting
{
    public static class HostAccess
    {
        private static readonly object _sync = new object();
        private static readonly Dictionary<string, string> _defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static readonly HashSet<Guid> Installed = new HashSet<Guid>();
        public static readonly List<Dictionary<string, object>> Launches = new List<Dictionary<string, object>>();
        public static readonly List<string> Hits = new List<string>();
        public static readonly Dictionary<string, byte> CasPolicies = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
        public static int DevAppLoads;

        public static Version Version
        {
            get { return typeof(HostAccess).Assembly.GetName().Version; }
        }

        public static DateTime WinTrvTime
        {
            get { return DateTime.Now; }
        }

        public static bool IsTalrotroAnywhere
        {
            get { return ConfigSettings.Instance.IsTalrotroAnywhere; }
        }

        public static bool GetUserLoginStatus()
        {
            return ConfigSettings.Instance.UserLoggedIn;
        }

        /// <summary>
        /// Launches the version (the default one when version is null) and so installs it. The
        /// rows of data are [name, value] pairs.
        /// </summary>
        public static void CreateApplication2(string progId, string version, object[,] data, object arg4, object arg5, object arg6, object[,] arg7)
        {
            lock (_sync)
            {
                var found = Find(progId, version ?? Default(progId));
                var launch = new Dictionary<string, object> { { "Version", Number(found) } };
                for (int i = 0; i < data.GetLength(0); i++)
                    launch[(string)data[i, 0]] = data[i, 1];
                Launches.Add(launch);
                Installed.Add(new Guid(found.Id));
            }
        }

        /// <summary>
        /// One row [id, Version]: the version set as default, else the newest production release.
        /// </summary>
        public static object[,] GetDefaultVersion2(string progId)
        {
            lock (_sync)
            {
                var version = Find(progId, Default(progId));
                return new object[,] { { version.Id, Number(version) } };
            }
        }

        public static void SetDefaultVersion2(string progId, string version)
        {
            lock (_sync)
                _defaults[progId] = Number(Find(progId, version)).ToString();
        }

        public static bool IsDefaultVersion2(string progId, string version)
        {
            lock (_sync)
                return Default(progId) == Number(Find(progId, version)).ToString();
        }

        public static bool IsVersionInstalled(Guid application, Guid version)
        {
            lock (_sync)
                return Installed.Contains(version);
        }

        /// <summary>
        /// Writes the application's files, here its metadata, to the folder given.
        /// </summary>
        public static void Export2(string progId, string version, string path)
        {
            Directory.CreateDirectory(path);
            WriteMetadata(progId, version, Path.Combine(path, progId + ".xml"));
        }

        public static string GetMetadataFile2(string progId, string version)
        {
            var path = Path.Combine(Path.GetTempPath(), "SmartClientHost", progId + "-" + version + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            WriteMetadata(progId, version, path);
            return path;
        }

        public static void ReportHit2(string progId, string version, string source)
        {
            lock (_sync)
                Hits.Add(string.Join(" ", progId, Number(Find(progId, version)), source));
        }

        public static void Shutdown()
        {
            SmartClientHost.Restart();
        }

        public static void RefreshMetadata2()
        {
            HostData.Load();
        }

        public static void LoadDevApps()
        {
            lock (_sync)
                DevAppLoads++;
        }

        public static void RemoveDevAppCasPolicy()
        {
            lock (_sync)
                CasPolicies.Clear();
        }

        public static void SetDevAppCasPolicy(string asmPath, byte trustLevel)
        {
            lock (_sync)
                CasPolicies[asmPath] = trustLevel;
        }

        private static string Default(string progId)
        {
            string version;
            if (_defaults.TryGetValue(progId, out version))
                return version;
            var versions = HostData.Current.Find(progId).Versions.OrderByDescending(Number);
            return Number(versions.FirstOrDefault(v => v.ReleaseType == RemoteServices.ReleaseType.Production) ?? versions.First()).ToString();
        }

        /// <summary>
        /// A number listed twice stands for its later entry, as in the library's cache.
        /// </summary>
        private static BlpVersion Find(string progId, string version)
        {
            var found = HostData.Current.Find(progId).Versions.LastOrDefault(v => Number(v).ToString() == version);
            if (found == null)
                throw new ArgumentException("No version " + version + " of " + progId, "version");
            return found;
        }

        private static Version Number(BlpVersion version)
        {
            var v = version.Version;
            return new Version(v.Major, v.Minor, v.Build, v.Private);
        }

        private static void WriteMetadata(string progId, string version, string path)
        {
            var application = HostData.Current.Find(progId);
            HostData.Write(path, new BlpAppVersions { Application = application.Application, Versions = new[] { Find(progId, version) } });
        }
    }
}

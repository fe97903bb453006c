/*
 * Caches application and version metadata from the deployment web service and turns it into
 * row-and-column object tables for the public wrapper types. Current creates one shared instance
 * on demand. It holds two indexes over the same entries: one by application GUID and one by
 * case-insensitive ProgId. Lookups take the static reader lock and upgrade it to a writer lock
 * only while they call the service and fill the indexes, so reads of cached data can run in
 * parallel. Clear disposes the instance, and OnMetadataRefreshed drops one that is older than five
 * minutes; either way, the next Current call builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Talrotro.SmartClient.RemoteServices.Deployment;

namespace Talrotro.SmartClient.RemoteServices
{
    class MetadataCache : IDisposable
    {
        /// <summary>
        /// Shared instance, read and replaced only while holding _lock.
        /// </summary>
        private static MetadataCache _current;
        /// <summary>
        /// One lock guards both the static instance and every instance's indexes; ReaderLock and
        /// its Upgrade wrap it.
        /// </summary>
        private static readonly ReaderWriterLock _lock = new ReaderWriterLock();

        /// <summary>
        /// Both indexes point at the same AppEntry objects, so an entry stored by LoadApp is
        /// visible through either key.
        /// </summary>
        private readonly Dictionary<Guid, AppEntry> _byAppId;
        private readonly SortedDictionary<string, AppEntry> _byProgId;
        /// <summary>
        /// Creation time, compared in OnMetadataRefreshed to decide whether the instance is old
        /// enough to drop.
        /// </summary>
        private readonly DateTime _created;

        private DeploymentService _service;
        /// <summary>
        /// Application types whose full list has already been fetched by this instance.
        /// </summary>
        private HashSet<ApplicationType> _loadedTypes;

        private MetadataCache()
        {
            _created = DateTime.Now;
            _loadedTypes = new HashSet<ApplicationType>();
            _byAppId = new Dictionary<Guid, AppEntry>();
            // Case-insensitive, so FindApplication finds an entry whatever casing the ProgId is
            // given in.
            _byProgId = new SortedDictionary<string, AppEntry>(StringComparer.InvariantCultureIgnoreCase);

            _service = new DeploymentService();
            // Root's string form ends with a slash after the host and port, so the endpoint path
            // is appended directly.
            _service.Url = SmartHost.ServiceUrls.Root.ToString() + "SmartClient/Deployment/v_2004_07_15.asmx";
            // The proxy follows the same UseHFNProxy setting that chose Root.
            _service.Proxy = new System.Net.WebProxy(SmartHost.ServiceUrls.Proxy);
        }

        public static MetadataCache Current
        {
            get
            {
                using (var reader = new ReaderLock())
                {
                    // Checked under the reader lock; the lock is upgraded only when an instance
                    // must be built.
                    if (_current == null)
                    {
                        using (reader.Upgrade())
                            _current = new MetadataCache();
                    }

                    return _current;
                }
            }
        }

        public static void Clear()
        {
            using (var reader = new ReaderLock())
            {
                if (_current != null)
                {
                    using (reader.Upgrade())
                    {
                        _current.Dispose();
                        _current = null;
                    }
                }
            }
        }

        /// <summary>
        /// Forgets the instance only when it is more than five minutes old. For example, an
        /// instance created at 10:00 is kept by a refresh at 10:03 and dropped by one at 10:06, so
        /// the next Current call reloads.
        /// </summary>
        public static void OnMetadataRefreshed(object sender, EventArgs e)
        {
            using (var reader = new ReaderLock())
            {
                if (_current != null && DateTime.Now - _current._created > TimeSpan.FromMinutes(5))
                {
                    using (reader.Upgrade())
                        _current = null;
                }
            }
        }

        public BlpApplication[] GetApplications(ApplicationType type)
        {
            using (var reader = new ReaderLock())
            {
                // Each type is fetched once per cache instance. _byProgId is shared across types, so
                // only the entries of the requested type are listed.
                if (!_loadedTypes.Contains(type)) LoadAllByType(reader, type);
                return _byProgId.Values.Where(delegate(AppEntry entry) { return entry.Application.AppType == type; }).Select(delegate(AppEntry entry) { return entry.Application; }).ToArray();
            }
        }

        public BlpApplication GetApplication(Guid applicationId)
        {
            // GetAppEntry throws ArgumentException when the service does not know the id, unlike
            // FindApplication, which returns null.
            return GetAppEntry(applicationId).Application;
        }

        public BlpApplication FindApplication(string progId)
        {
            using (var reader = new ReaderLock())
            {
                AppEntry cached;
                // On a miss, LoadApp queries by ProgId. When the service returns nothing, it
                // yields an entry with a null application, so the result is null rather than an
                // exception.
                return _byProgId.TryGetValue(progId, out cached) ? cached.Application : 
                    LoadApp(reader, _service.GetAppAndVersionsByProgId, progId).Application;
            }
        }

        public ReleaseType GetVersionReleaseType(Guid applicationId, Guid versionId)
        {
            var version = GetVersion(applicationId, versionId);
            // Unknown covers an application that exists but has no version with this id; an
            // unknown application still throws.
            return version == null ? ReleaseType.Unknown : version.ReleaseType;
        }

        public object[,] GetLatestVersionData(Guid applicationId)
        {
            BlpVersion[] versions = GetVersions(applicationId);
            // LoadApp stores versions newest first, so index 0 is the latest; the result is a
            // one-row table.
            return versions == null || versions.Length == 0 ? null : GetData(versions[0]);
        }

        public object[,] FindApplicationData(string progId)
        {
            BlpApplication application = FindApplication(progId);
            return application == null ? null : GetData(application);
        }

        public BlpVersion[] GetVersions(Guid applicationId)
        {
            return GetAppEntry(applicationId).Versions;
        }

        public object[,] GetVersionsData(Guid applicationId)
        {
            return GetData(GetVersions(applicationId));
        }

        public BlpVersion FindVersion(Guid applicationId, Version number)
        {
            return GetAppEntry(applicationId).Versions.FirstOrDefault(delegate(BlpVersion blpVer)
            {
                return Convert(blpVer.Version) == number;
            });
        }

        public static Version Convert(BlpVersionNumber v)
        {
            // Maps the four parts of the service's number onto System.Version so that versions
            // compare numerically.
            return v == null ? null : new Version(v.Major, v.Minor, v.Build, v.Private);
        }

        public bool IsLatestVersion(Guid applicationId, Guid versionId)
        {
            BlpVersion latest = GetLatestVersion(applicationId);
            // Compared case-insensitively as strings, since the service holds ids as text while
            // callers pass a Guid.
            return latest != null && String.Compare(latest.Id, versionId.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public BlpVersion GetLatestVersion(Guid applicationId)
        {
            // Null when the application has no versions, like GetLatestVersionData.
            return GetAppEntry(applicationId).Versions.FirstOrDefault();
        }

        public object[,] FindVersionData(Guid applicationId, Version version)
        {
            BlpVersion blpVer = FindVersion(applicationId, version);
            return blpVer == null ? null : GetData(blpVer);
        }

        public BlpVersion GetVersion(Guid applicationId, Guid versionId)
        {
            // Matches the id text against the lowercase, hyphenated form that Guid.ToString
            // produces.
            return GetAppEntry(applicationId).Versions.FirstOrDefault(delegate(BlpVersion blpVer) { return blpVer.Id == versionId.ToString(); });
        }

        /// <summary>
        /// Pairs an application with its versions; Versions is null when only the application list
        /// was loaded.
        /// </summary>
        private class AppEntry
        {
            public BlpApplication Application { get; private set; }
            public BlpVersion[] Versions { get; private set; }
            public AppEntry(BlpApplication application, BlpVersion[] versions)
            {
                Application = application;
                Versions = versions;
            }
            public AppEntry(BlpApplication application)
            {
                Application = application;
            }
        }

        private void LoadAllByType(ReaderLock reader, ApplicationType type)
        {
            // The service call and the index updates both run under writer access. Listing a type
            // again overwrites earlier entries, including ones that already had versions.
            using (reader.Upgrade())
            {
                BlpApplication[] apps = _service.GetApplicationsByType(type);
                foreach (BlpApplication application in apps)
                {
                    var entry = new AppEntry(application);
                    _byProgId[application.ProgId] = entry;
                    _byAppId[new Guid(application.AppId)] = entry;
                }
                _loadedTypes.Add(type);
            }
        }

        /// <summary>
        /// Lets LoadApp query by either ProgId or application id with the same code.
        /// </summary>
        delegate BlpAppVersions AppInfoGetter(string key);

        private AppEntry LoadApp(ReaderLock reader, AppInfoGetter getter, string key)
        {
            using (reader.Upgrade())
            {
                BlpAppVersions info = getter(key);
                // For an unknown key, an empty entry is returned and is not stored in either
                // index.
                if (info == null) return new AppEntry(null, null);

                // Sorting by System.Version gives numeric order, such as 1.2, 1.9, 1.10; reversing
                // yields 1.10, 1.9, 1.2, so index 0 is the newest. Of two versions with the same
                // number, only the later one is kept.
                var sorted = new SortedList<Version, BlpVersion>();
                foreach (BlpVersion v in info.Versions)
                    sorted[Convert(v.Version)] = v;
                info.Versions = sorted.Values.Reverse().ToArray();

                var entry = new AppEntry(info.Application, info.Versions);

                // Applications without a ProgId can be reached only by id. AppId must parse as a
                // GUID, or new Guid throws.
                if (!String.IsNullOrEmpty(entry.Application.ProgId)) 
                    _byProgId[entry.Application.ProgId] = entry;
                _byAppId[new Guid(entry.Application.AppId)] = entry;
                return entry;
            }
        }

        private AppEntry GetAppEntry(Guid applicationId)
        {
            using (var reader = new ReaderLock())
            {
                AppEntry entry;
                // Entries from LoadAllByType have no versions, so they fall through to a full load
                // by id.
                if (_byAppId.TryGetValue(applicationId, out entry) && entry.Versions != null)
                    return entry;

                entry = LoadApp(reader, _service.GetAppAndVersionsByAppId, applicationId.ToString());
                if (entry.Application != null)
                    return entry;

                throw new ArgumentException("Application not found", "applicationId");
            }
        }

        public static object[,] GetData(params BlpApplication[] applications)
        {
            // The column layout (0 type code, 1 AppId, 2 Name, 3 ProgId) is what SmartApplication
            // and SmartApplications.GetFactory read back.
            var data = new object[applications.Length, 4];
            for (int i = 0; i < applications.Length; i++)
            {
                data[i, 0] = (short)applications[i].AppType;
                data[i, 1] = applications[i].AppId;
                data[i, 2] = applications[i].Name;
                data[i, 3] = applications[i].ProgId;
            }
            return data;
        }


        public static object[,] GetData(params BlpVersion[] versions)
        {
            // The columns are 0 id, 1 System.Version and 2 release type code; SmartVersion reads
            // the first two.
            var data = new object[versions.Length, 3];
            for (int i = 0; i < versions.Length; i++)
            {
                data[i, 0] = versions[i].Id;
                data[i, 1] = Convert(versions[i].Version);
                data[i, 2] = (short)versions[i].ReleaseType;
            }
            return data;
        }

        #region Misc
        static int ByVersionNumberDescending(BlpVersion x, BlpVersion y)
        {
            return -Convert(x.Version).CompareTo(Convert(y.Version));
        }

        #endregion Misc

        /// <summary>
        /// Holds a reader lock for its lifetime, and -1 waits without a timeout. Upgrade must be
        /// disposed before the ReaderLock so that the writer lock is downgraded back to a reader
        /// lock before release.
        /// </summary>
        private class ReaderLock : IDisposable
        {
            public ReaderLock()
            {
                _lock.AcquireReaderLock(-1);
            }

            public IDisposable Upgrade()
            {
                return new UpgradedLock();
            }

            private class UpgradedLock : IDisposable
            {
                LockCookie _cookie;

                public UpgradedLock()
                {
                    // The cookie records the reader state so that Dispose can restore the reader
                    // lock.
                    _cookie = _lock.UpgradeToWriterLock(-1);
                }

                public void Dispose()
                {
                    _lock.DowngradeFromWriterLock(ref _cookie);
                }
            }
            public void Dispose()
            {
                _lock.ReleaseReaderLock();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the web service proxy; Clear calls this before discarding the instance.
        /// </summary>
        public void Dispose()
        {
            _service.Dispose();
        }

        #endregion
    }
}

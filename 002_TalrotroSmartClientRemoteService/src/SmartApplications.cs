/*
 * Singleton entry point to the user's applications, offering three typed collections and a ProgId
 * lookup across all types. Each typed collection fills a dictionary keyed by lowercase ProgId,
 * either one application at a time through its indexer or all at once on first enumeration. It
 * builds objects from MetadataCache rows through the factory given at construction. Refresh
 * empties the collections and the cache before asking the host to refresh, so later reads fetch
 * fresh metadata.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Talrotro.SmartClient.RemoteServices.Deployment;

namespace Talrotro.SmartClient.RemoteServices
{
    public class SmartApplications
    {
        private static readonly SmartApplications _instance = new SmartApplications();
        private SmartApplications() 
        {
            _winTrv = new ByType<WinTrvApplication>(Deployment.ApplicationType.Application, WinTrvApplication.Create);
            _packages = new ByType<SmartPackage>(Deployment.ApplicationType.Package, SmartPackage.Create);
            _excel = new ByType<ExcelApplication>(Deployment.ApplicationType.ExcelApp, ExcelApplication.Create);
        }

        internal static SmartApplications Instance { get { return _instance; } }

        private readonly ByType<WinTrvApplication> _winTrv;
        private readonly ByType<SmartPackage> _packages;
        private readonly ByType<ExcelApplication> _excel;

        
        public ByType<WinTrvApplication> WinTrv { get { return _winTrv; } }
        public ByType<SmartPackage> Packages { get { return _packages; } }
        public ByType<ExcelApplication> Excel { get { return _excel; } }
        public DevApplications Development { get { return DevApplications.Instance; } }

        public SmartApplication this[string progId]
        {
            get
            {
                object[,] data = MetadataCache.Current.FindApplicationData(progId);

                Factory factory;
                // Returns null when the ProgId is unknown or its type code has no factory.
                return data != null && (factory = GetFactory(data, 0)) != null ? factory(data, 0) : null;
            }
        }

        public void Refresh()
        {
            // The typed collections are reset first and the cache is cleared after, so the next
            // enumeration fetches its list from a new cache rather than from type lists already
            // loaded.
            _excel.Reset();
            _winTrv.Reset();
            _packages.Reset();
            MetadataCache.Clear();
            SmartHost.Service.RefreshMetadata();
        }

        internal delegate SmartApplication Factory(object[,] data, int row);

        /// <summary>
        /// Indexed by the type code in column 0: 0 builds a WinTrvApplication, 2 a SmartPackage and
        /// 3 an ExcelApplication; code 1 has no class.
        /// </summary>
        private static readonly Factory[] _factories = new Factory[] 
        {
            WinTrvApplication.Create, null, SmartPackage.Create, ExcelApplication.Create
        };

        private static Factory GetFactory(object[,] data, int row)
        {
            short type = (short)data[row, 0];
            // Codes at or above the table length, such as 4, yield null instead of an index error.
            return type >= _factories.Length ? null : _factories[type];
        }

        public class ByType<T> : IEnumerable<T> where T : SmartApplication 
        {
            private readonly ApplicationType _type;
            private readonly Dictionary<string, T> _applications = new Dictionary<string, T>();
            private readonly Factory _factory;
            /// <summary>
            /// True once the full list for this type has been loaded; single lookups by ProgId do
            /// not set it.
            /// </summary>
            private bool _enumerated;
            
            internal ByType(ApplicationType type, Factory factory)
            {
                _type = type;
                _factory = factory;
            }

            internal void Reset()
            {
                _enumerated = false;
                _applications.Clear();
            }

            private void EnsureEnumeration()
            {
                if (!_enumerated)
                {
                    BlpApplication[] appInfos = MetadataCache.Current.GetApplications(_type);
                    if (appInfos != null)
                    {
                        foreach (BlpApplication appInfo in appInfos)
                        {
                            var data = MetadataCache.GetData(appInfo);
                            // The cache returns the apps of this type only.
                            var app = _factory(data, 0) as T;
                            if (app != null)
                                _applications[appInfo.ProgId.ToLower()] = app;
                        }
                    }
                    _enumerated = true;
                }
            }
            public T this[string progId]
            {
                get
                {
                    string key = progId.ToLower();
                    // Lowercasing the key makes the lookup case-insensitive, matching the cache's
                    // ProgId index.
                    if (_applications.ContainsKey(key))
                        return _applications[key];

                    object[,] data = MetadataCache.Current.FindApplicationData(progId);
                    if (data == null) 
                        return null;
                    // FindApplicationData is not type-filtered, so an app of another type yields
                    // null. That null is returned and not cached.
                    var app = (short)data[0, 0] == (short)_type ? _factory(data, 0) as T : null;
                    if (app != null)
                        _applications[key] = app;
                    return app;
                }
            }
            public IEnumerator<T> GetEnumerator() 
            {
                // Runs on the first MoveNext rather than when GetEnumerator is called, because the
                // method is an iterator.
                EnsureEnumeration();
                foreach (var app in _applications.Values)
                    yield return app;
            }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }
}

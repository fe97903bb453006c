/*
 * Lazy view of an application's versions. It keeps only the owner, asks MetadataCache or the host
 * service on each access, and builds new SmartVersion objects every time. Latest and the
 * enumeration follow the cache's newest-first order, Default reads and sets the host's default,
 * and the indexer finds a version by number.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Talrotro.SmartClient.RemoteServices
{
    public class SmartVersions : IEnumerable<SmartVersion>
    {
        private readonly SmartApplication _application;
        internal SmartVersions(SmartApplication application)
        {
            _application = application;
        }

        /// <summary>
        /// Reads row 0 of a one-row table, which the cache takes from the newest version.
        /// </summary>
        public SmartVersion Latest { get { return new SmartVersion(_application, MetadataCache.Current.GetLatestVersionData(_application._id), 0); } }

        public SmartVersion Default 
        { 
            get
            {
                return new SmartVersion(_application, SmartHost.Service.GetDefaultVersion(_application._id), 0);
            }
            set
            {
                SmartHost.Service.SetDefaultVersion(_application._id, value._id);
            }
        }

        public SmartVersion this[Version number]
        {
            get
            {
                object[,] data = MetadataCache.Current.FindVersionData(_application._id, number);
                if (data != null)
                    return new SmartVersion(_application, data, 0);
                return null;
            }
        }

        public IEnumerator<SmartVersion> GetEnumerator()
        {
            object[,] data = MetadataCache.Current.GetVersionsData(_application._id);
            // The table is fetched once when iteration starts and is yielded newest first.
            for (int i = 0; i < data.GetLength(0); i++)
                yield return new SmartVersion(_application, data, i);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

/*
 * Represents one version of an application, built from a row of the version table, where column 0
 * is the id and column 1 the System.Version. Only the id, number and owning application are
 * stored. IsLatest and ReleaseType ask MetadataCache on each access, and IsDefault and IsInstalled
 * ask the host service each time, so all four reflect current state. Equality and hashing use the
 * version id alone.
 */
using System;
using Talrotro.SmartClient.RemoteServices.Deployment;


namespace Talrotro.SmartClient.RemoteServices
{
    public class SmartVersion : IEquatable<SmartVersion>
    {
        private readonly Version _number;
        private readonly SmartApplication _application;
        internal readonly Guid _id;

        internal SmartVersion(SmartApplication application, object[,] data, int row)
        {
            _id = new Guid((string)data[row, 0]);
            _number = (Version)data[row, 1];
            _application = application;
        }

        public Version Number { get { return _number; } }
        public SmartApplication Application { get { return _application; } }
        /// <summary>
        /// Throws ArgumentException when the cache cannot find the application.
        /// </summary>
        public bool IsLatest { get { return MetadataCache.Current.IsLatestVersion(_application._id, _id); } }
        public bool IsDefault { get { return SmartHost.Service.IsDefaultVersion(_application._id, _id); } }
        public bool IsInstalled { get { return SmartHost.Service.IsVersionInstalled(_application._id, _id); } }
        public ReleaseType ReleaseType { get { return MetadataCache.Current.GetVersionReleaseType(_application._id, _id); } }

        #region IEquatable<SmartVersion> Members
        public bool Equals(SmartVersion other)
        {
            // The owning application is not compared; version ids alone decide equality.
            return other != null && _id == other._id;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as SmartVersion);
        }
        #endregion
        #region Operator overloads
        public static bool operator ==(SmartVersion left, SmartVersion right)
        {
            return Object.Equals(left, right);
        }
        public static bool operator !=(SmartVersion left, SmartVersion right)
        {
            return !Object.Equals(left, right);
        }
        #endregion
        #region Override methods
        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }
        #endregion

    }
}

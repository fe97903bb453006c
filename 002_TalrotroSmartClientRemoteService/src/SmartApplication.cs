/*
 * Base class for applications built from one row of the table that MetadataCache.GetData produces:
 * column 1 is the id, column 2 the name and column 3 the ProgId, while column 0 chooses the
 * subclass in SmartApplications. Identity is the id alone: Equals, both operators and GetHashCode
 * use it, so separate lookups of the same application compare equal. Versions fetches its data
 * from the cache lazily.
 */
using System;
using Talrotro.SmartClient.RemoteServices.Deployment;

namespace Talrotro.SmartClient.RemoteServices
{
    public abstract class SmartApplication : IEquatable<SmartApplication>
    {
        private readonly String _name;
        private readonly String _progId;
        private readonly SmartVersions _versions;
        internal readonly Guid _id;

        internal SmartApplication(object[,] data, int row)
        {
            _id = new Guid((string)data[row, 1]);
            _name = (string)data[row, 2];
            _progId = (string)data[row, 3];
            _versions = new SmartVersions(this);
        }

        #region IEquatable<SmartApplication> Members
        public bool Equals(SmartApplication other)
        {
            return other != null && _id.Equals(other._id);
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as SmartApplication);
        }
        #endregion
        #region Operator overloads
        public static bool operator ==(SmartApplication left, SmartApplication right)
        {
            // Object.Equals returns true for two nulls and false for one null before it calls
            // Equals.
            return Object.Equals(left, right);
        }
        public static bool operator !=(SmartApplication left, SmartApplication right)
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


        public string Name { get { return _name; } }

        public string ProgId { get { return _progId; } }

        public SmartVersions Versions { get { return _versions; } }
    }
}

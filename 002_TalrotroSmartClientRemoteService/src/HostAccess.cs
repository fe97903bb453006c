using System;

namespace Talrotro.SmartClient.RemoteServices
{
    /// <summary>
    /// Resolved once with throwOnError set, so a missing host type fails at first use with a type
    /// initialization error.
    /// </summary>
    internal static class HostAccess
    {
        /// <summary>
        /// Cached instance of HostAccess type.
        /// </summary>
        private static readonly Type _type = Type.GetType("Talrotro.SmartClient.Hosting.Remoting.HostAccess", true);

        /// <summary>
        /// HostAccess type
        /// </summary>
        public static Type Type { get { return _type; } }
    }
}

using System.Diagnostics.Contracts;

namespace Talrotro.SmartClient.RemoteServices
{
    /// <summary>
    /// Dev applications management.
    /// </summary>
    public class DevApplications
    {
        /// <summary>
        /// Private constructor. Using Singleton pattern to make sure that only one instance is created.
        /// </summary>
        private DevApplications()
        {
            // The static field initializer is the only caller, so _instance is still null here; a
            // second construction would break this precondition.
            Contract.Requires(_instance == null);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        internal static DevApplications Instance
        {
            // Never null, since the static initializer creates the instance before any access.
            get { return _instance; }
        }

        /// <summary>
        /// Loads the dev applications added with CreateApplication method.
        /// </summary>
        public void Load()
        {
            // Forwards to the host service; any failure to reach the host surfaces here.
            SmartHost.Service.LoadDevApps();
        }

        /// <summary>
        /// The only instance of DevApplications
        /// </summary>
        private static readonly DevApplications _instance = new DevApplications();
    }
}

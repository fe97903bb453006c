/*
 * Implements IHostingService by forwarding members by name, through reflection, to public static
 * members of HostAccess.Type. Calls that take application and version Guids mostly first map them
 * through MetadataCache to a ProgId and version string, which is what the host's "2"-suffixed
 * methods receive. Config reads go to ConfigAccess, proxy ports to WinTrvHelper and image lookups
 * to ImageSourceService. A MissingMethodException from Invoke, ConfigAccess or WinTrvHelper is
 * rethrown as NotSupportedException. As a MarshalByRefObject, an instance is reached by reference
 * when used across remoting boundaries.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Talrotro.SmartClient.RemoteServices
{
    /// <summary>
    /// Service contained in the host.
    /// This class by necessity uses interface duck-typing and reflection because of sizeof(wchar_t) inconsistency.
    /// </summary>
    internal class HostingService : MarshalByRefObject, IHostingService
    {
        public Version Version
        {
            // Lets the debugger step over these reflective getters.
            [DebuggerStepThrough]
            get { return (Version)Invoke(BindingFlags.GetProperty, "Version"); }
        }

        public DateTime WinTrvTime
        {
            [DebuggerStepThrough]
            get { return (DateTime)Invoke(BindingFlags.GetProperty, "WinTrvTime"); }
        }

        public bool IsTalrotroAnywhere
        {
            [DebuggerStepThrough]
            get { return (bool)Invoke(BindingFlags.GetProperty, "IsTalrotroAnywhere"); }
        }

        public void LaunchOutOfPanel(string progId, string tail, string language, uint uiThreadId)
        {
            // This overload passes a null version string, where the Guid overload passes the
            // resolved one.
            LaunchOutOfPanelImpl(progId, null, tail, language, uiThreadId);
        }

        public void LaunchOutOfPanel(Guid applicationId, Guid versionId, string tail, string language, uint uiThreadId)
        {
            string progId;
            string versionString;

            GetProgIdAndVersion(applicationId, versionId, out progId, out versionString);

            LaunchOutOfPanelImpl(progId, versionString, tail, language, uiThreadId);
        }

        /// <summary>
        /// Builds a two-column name/value table for the host. UserTime is filled by reading
        /// WinTrvTime, which is a separate reflective call to the host made before
        /// CreateApplication2.
        /// </summary>
        private void LaunchOutOfPanelImpl(string progId, string versionString, string tail, string language, uint uiThreadId)
        {
            // Security credentials for Appactivator
            // RevertoLocalSystem -> false
            // Launch as localsystem -> false  
            object[,] data =
            {
                {"ProgID", progId},
                {"Arguments", tail},
                {"LaunchMode", "OutOfPanel"},
                {"Security1", String.Empty},
                {"Security2", String.Empty},
                {"Language", language},
                {"UserTime", WinTrvTime},
                {"UIThreadId", uiThreadId},
            };

            // CreateApplication2 receives the ProgId, the version string, the table, three null
            // arguments and an empty 0x0 array, in that order.
            Invoke(BindingFlags.InvokeMethod, "CreateApplication2", progId, versionString, data, null, null, null, new object[0, 0]);
        }

        /// <summary>
        /// Does no work, so a call that completes shows only that this object was reached.
        /// </summary>
        public void Ping()
        {
            // nothing here
        }

        public Object[,] GetDefaultVersion(Guid application)
        {
            // Resolves only the ProgId, because no version Guid is given.
            return (Object[,])Invoke(BindingFlags.InvokeMethod, "GetDefaultVersion2",
                MetadataCache.Current.GetApplication(application).ProgId);
        }

        public void SetDefaultVersion(Guid application, Guid version)
        {
            string progId;
            string versionString;

            GetProgIdAndVersion(application, version, out progId, out versionString);

            Invoke(BindingFlags.InvokeMethod, "SetDefaultVersion2", progId, versionString);
        }

        public bool IsDefaultVersion(Guid application, Guid version)
        {
            string progId;
            string versionString;

            GetProgIdAndVersion(application, version, out progId, out versionString);

            return (bool)Invoke(BindingFlags.InvokeMethod, "IsDefaultVersion2", progId, versionString);
        }

        public bool IsVersionInstalled(Guid application, Guid version)
        {
            // Passes both Guids to the host unchanged instead of mapping them to a ProgId and
            // version string.
            return (bool)Invoke(BindingFlags.InvokeMethod, "IsVersionInstalled", application, version);
        }

        /// <summary>
        /// Looks up the application and version in the current MetadataCache and formats the
        /// version after MetadataCache.Convert. It is shared by the Guid launch, set/is-default,
        /// export and metadata-file calls.
        /// </summary>
        private void GetProgIdAndVersion(Guid applicationId, Guid versionId, out string progId, out string versionString)
        {
            // ProgId lets us be backwards compatible with old App activator
            var application = MetadataCache.Current.GetApplication(applicationId);
            var version = MetadataCache.Current.GetVersion(applicationId, versionId);

            progId = application.ProgId;
            versionString = MetadataCache.Convert(version.Version).ToString();
        }

        public void Export(Guid application, Guid version, string path)
        {
            string progId;
            string versionString;

            GetProgIdAndVersion(application, version, out progId, out versionString);

            Invoke(BindingFlags.InvokeMethod, "Export2", progId, versionString, path);
        }

        public string GetMetadataFile(Guid application, Guid version)
        {
            string progId;
            string versionString;

            GetProgIdAndVersion(application, version, out progId, out versionString);

            return (string)Invoke(BindingFlags.InvokeMethod, "GetMetadataFile2", progId, versionString);
        }

        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods",
                         Justification = "ReportHit2 doesn't actually use them as a format string")]
        public void ReportExcelHit(Guid application, Version version)
        {
            // Receives a Version object, so it is formatted with ToString directly and skips
            // GetProgIdAndVersion; the last argument tags the hit as coming from Excel.
            Invoke(BindingFlags.InvokeMethod, "ReportHit2",
                   MetadataCache.Current.GetApplication(application).ProgId,
                   version.ToString(),
                   "Excel");
        }

        public void Shutdown()
        {
            Invoke(BindingFlags.InvokeMethod, "Shutdown");
        }

        public void RefreshMetadata()
        {
            Invoke(BindingFlags.InvokeMethod, "RefreshMetadata2");
        }

        public void LoadDevApps()
        {
            Invoke(BindingFlags.InvokeMethod, "LoadDevApps");
        }

        public void RemoveDevAppCasPolicy()
        {
            Invoke(BindingFlags.InvokeMethod, "RemoveDevAppCasPolicy");
        }

        public void SetDevAppCasPolicy(string asmPath, byte trustLevel)
        {
            Invoke(BindingFlags.InvokeMethod, "SetDevAppCasPolicy", asmPath, trustLevel);
        }

        /// <summary>
        /// Reads from ConfigAccess in this process rather than through HostAccess, with the same
        /// MissingMethodException translation as Invoke.
        /// </summary>
        public void GetConfigSetting<T>(out T value, params string[] names)
        {
            try
            {
                ConfigAccess.GetValue(out value, names);
            }
            catch (MissingMethodException e)
            {
                // the method is not supported by the running version of SmartClient
                throw CreateNotSupportedException(e);
            }
        }

        /// <summary>
        /// Both proxy-port calls go to WinTrvHelper and translate MissingMethodException the same
        /// way.
        /// </summary>
        public uint GetHttpProxyPort()
        {
            try
            {
                return WinTrvHelper.GetHttpProxyPort();
            }
            catch (MissingMethodException error)
            {
                // the method is not supported by the running version of SmartClient
                throw CreateNotSupportedException(error);
            }
        }

        public uint GetHFNProxyPort()
        {
            try
            {
                return WinTrvHelper.GetHFNProxyPort();
            }
            catch (MissingMethodException error)
            {
                // the method is not supported by the running version of SmartClient
                throw CreateNotSupportedException(error);
            }
        }

        /// <summary>
        /// Goes straight to ImageSourceService, so failures here are not translated to
        /// NotSupportedException.
        /// </summary>
        public void GetImageById(uint imageId, out string imagePath, out string errorMessage)
        {
            ImageSourceService.GetImageById(imageId, out imagePath, out errorMessage);
        }

        public void GetImageByIdBulk(uint[] imageIds, out string[] imagePaths, out string[] errorMessages)
        {
            ImageSourceService.GetImageByIdBulk(imageIds, out imagePaths, out errorMessages);
        }

        public bool GetUserLoginStatus()
        {
            return (bool)Invoke(BindingFlags.InvokeMethod, "GetUserLoginStatus");
        }

        /// <summary>
        /// Binds a public static member of HostAccess.Type with a null target. The what argument
        /// selects a property read or a method call, and InvokeMember picks the overload from the
        /// runtime types of args.
        /// </summary>
        static object Invoke(BindingFlags what, string name, params object[] args)
        {
            try
            {
                var hostAccessType = HostAccess.Type;

                return hostAccessType.InvokeMember(name,
                                               BindingFlags.Static | BindingFlags.Public | what,
                                               null, null, args);
            }
            catch (MissingMethodException e)
            {
                // the method is not supported by the running version of SmartClient
                throw CreateNotSupportedException(e);
            }
        }

        /// <summary>
        /// Keeps the original exception as InnerException.
        /// </summary>
        static NotSupportedException CreateNotSupportedException(Exception error)
        {
            return new NotSupportedException("This method or property is not supported by the running version Talrotro", error);
        }
    }
}

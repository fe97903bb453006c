/*
 * Wraps another IHostingService and calls each member by name on it, through reflection on the
 * IHostingService interface. Any exception from an attempt triggers one repeat, so each call is
 * made at most twice, and the second failure propagates to the caller. The names used are the
 * interface's own; the wrapped service decides what each one forwards to. GetConfigSetting alone
 * calls the wrapped service directly, with its own copy of the same retry loop.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Talrotro.SmartClient.RemoteServices
{
    /// <summary>
    /// Proxy for the IHostingService. Masks dead proxy communication by retrying each call once.
    /// </summary>
    internal class HostingServiceProxy : IHostingService
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="HostingServiceProxy"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public HostingServiceProxy(IHostingService service)
        {
            Service = service;
            // Members are looked up on the interface type, not on the runtime type of the wrapped
            // object, so only interface members can be reached.
            ServiceType = typeof(IHostingService);
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <value>The service.</value>
        IHostingService Service { get; set; }

        Type ServiceType { get; set; }

        public Version Version
        {
            get { return (Version)Invoke(BindingFlags.GetProperty, "Version"); }
        }

        public DateTime WinTrvTime
        {
            get { return (DateTime)Invoke(BindingFlags.GetProperty, "WinTrvTime"); }
        }

        public bool IsTalrotroAnywhere
        {
            get { return (bool)Invoke(BindingFlags.GetProperty, "IsTalrotroAnywhere"); }
        }

        public void LaunchOutOfPanel(string progId, string tail, string language, uint uiThreadId)
        {
            // Both LaunchOutOfPanel overloads use the same name; InvokeMember tells them apart by
            // the type of the first argument, string or Guid.
            Invoke(BindingFlags.InvokeMethod, "LaunchOutOfPanel", progId, tail, language, uiThreadId);
        }

        public void Ping()
        {
            Invoke(BindingFlags.InvokeMethod, "Ping");
        }

        public Object[,] GetDefaultVersion(Guid application)
        {
            return (Object[,])Invoke(BindingFlags.InvokeMethod, "GetDefaultVersion", application);
        }

        public void SetDefaultVersion(Guid application, Guid version)
        {
            Invoke(BindingFlags.InvokeMethod, "SetDefaultVersion", application, version);
        }

        public bool IsDefaultVersion(Guid application, Guid id)
        {
            return (bool)Invoke(BindingFlags.InvokeMethod, "IsDefaultVersion", application, id);
        }

        public bool IsVersionInstalled(Guid application, Guid id)
        {
            return (bool)Invoke(BindingFlags.InvokeMethod, "IsVersionInstalled", application, id);
        }

        public void LaunchOutOfPanel(Guid application, Guid version, string tail, string language, uint uiThreadId)
        {
            Invoke(BindingFlags.InvokeMethod, "LaunchOutOfPanel",
                application, version, tail, language, uiThreadId);
        }

        public void Export(Guid application, Guid version, string path)
        {
            Invoke(BindingFlags.InvokeMethod, "Export", application, version, path);
        }

        public string GetMetadataFile(Guid applicationId, Guid versionId)
        {
            return (string)Invoke(BindingFlags.InvokeMethod, "GetMetadataFile", applicationId, versionId);
        }

        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods",
            Justification = "The ReportHit2 doesn't actually use them as a format string.")]
        public void ReportExcelHit(Guid applicationId, Version version)
        {
            Invoke(BindingFlags.InvokeMethod, "ReportExcelHit", applicationId, version);
        }

        public void Shutdown()
        {
            Invoke(BindingFlags.InvokeMethod, "Shutdown");
        }

        public void RefreshMetadata()
        {
            Invoke(BindingFlags.InvokeMethod, "RefreshMetadata");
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

        public void GetConfigSetting<T>(out T value, params string[] names)
        {
            // Allows one retry after the first failure.
            var count = 1;

            while (true)
            {
                try
                {
                    // This generic method with an out parameter is called directly rather than
                    // through Invoke.
                    Service.GetConfigSetting(out value, names);
                }
                catch
                {
                    if (count-- == 0)
                        throw;

                    continue;
                }

                // Reached only after a successful call, which has assigned value.
                break;
            }
        }

        public uint GetHttpProxyPort()
        {
            return (uint)Invoke(BindingFlags.InvokeMethod, "GetHttpProxyPort");
        }

        public uint GetHFNProxyPort()
        {
            return (uint)Invoke(BindingFlags.InvokeMethod, "GetHFNProxyPort");
        }

        public void GetImageById(uint imageId, out string imagePath, out string errorMessage)
        {
            // Reflection copies out-parameter results back into the argument array, so the results
            // are read from outArgs after the call.
            var imagePathHolder = string.Empty;
            var errorMessageHolder = string.Empty;

            // we need to get an object into the variables in case the outer
            // method doesn't get updated
            var outArgs = new object[] { imageId, imagePathHolder, errorMessageHolder };

            // outArgs is already an object[], so it becomes the params array unchanged and is the
            // very array InvokeMember writes the out values into.
            Invoke(BindingFlags.InvokeMethod, "GetImageById", outArgs);

            // If the call leaves a slot unchanged, the empty-string holder is what gets returned.
            imagePath = outArgs[1].ToString();
            errorMessage = outArgs[2].ToString();
        }

        public void GetImageByIdBulk(uint[] imageIds, out string[] imagePaths, out string[] errorMessages)
        {
            string[] imagePathsHolder = null;
            string[] errorMessagesHolder = null;

            // we need to get an object into the variables in case the outer
            // method doesn't get updated
            var outArgs = new object[] { imageIds, imagePathsHolder, errorMessagesHolder };

            Invoke(BindingFlags.InvokeMethod, "GetImageByIdBulk", outArgs);

            // The as cast leaves a null holder null, so each output is null if no array came back.
            imagePaths = outArgs[1] as string[];
            errorMessages = outArgs[2] as string[];
        }

        public bool GetUserLoginStatus()
        {
            return (bool)Invoke(BindingFlags.InvokeMethod, "GetUserLoginStatus");
        }

        /// <summary>
        /// Uses the same two-attempt loop as GetConfigSetting, and a successful return ends it.
        /// Exceptions thrown by the wrapped member arrive wrapped by reflection, and the rethrow
        /// keeps that wrapping.
        /// </summary>
        object Invoke(BindingFlags what, string name, params object[] args)
        {
            var count = 1;

            while (true)
            {
                try
                {
                    return ServiceType.InvokeMember(name,
                                                    BindingFlags.Instance | BindingFlags.Public | what,
                                                    null, Service, args);
                }
                catch
                {
                    // For example, count starts at 1: the first failure tests 1 == 0, which is
                    // false, leaves 0 and loops; the second failure tests 0 == 0 and rethrows.
                    if (count-- == 0)
                        throw;
                }
            }
        }
    }
}

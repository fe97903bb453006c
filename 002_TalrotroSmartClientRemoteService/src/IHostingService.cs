/*
 * Declares every operation a client can ask of the host: facts about the host, launching out of
 * panel, per-version default and install queries, Excel export and metadata, host control and
 * development-app policy, configuration and proxy ports, image lookup and login status. Calls that
 * return several values use out parameters.
 */
using System;

namespace Talrotro.SmartClient.RemoteServices
{
    /// <summary>
    /// Contract of the service published by the host. HostingService implements it inside the
    /// host; HostingServiceProxy wraps the remote instance on the client side.
    /// </summary>
    internal interface IHostingService
    {
        Version Version { get; }
        DateTime WinTrvTime { get; }
        bool IsTalrotroAnywhere { get; }

        void LaunchOutOfPanel(string progId, string tail, string language, uint uiThreadId);
        void LaunchOutOfPanel(Guid applicationId, Guid versionId, string tail, string language, uint uiThreadId);
        void Ping();

        Object[,] GetDefaultVersion(Guid application);
        void SetDefaultVersion(Guid application, Guid version);
        bool IsDefaultVersion(Guid application, Guid version);
        bool IsVersionInstalled(Guid application, Guid version);

        void Export(Guid application, Guid version, string path);
        string GetMetadataFile(Guid application, Guid version);
        void ReportExcelHit(Guid application, Version version);

        void Shutdown();
        void RefreshMetadata();
        void LoadDevApps();
        void RemoveDevAppCasPolicy();
        void SetDevAppCasPolicy(string asmPath, byte trustLevel);

        void GetConfigSetting<T>(out T value, params string[] names);
        uint GetHttpProxyPort();
        uint GetHFNProxyPort();

        void GetImageById(uint imageId, out string imagePath, out string errorMessage);
        /// <summary>
        /// Returns parallel arrays; CacheAndProxyTests expects one path or one error per requested
        /// id, in request order.
        /// </summary>
        void GetImageByIdBulk(uint[] imageIds, out string[] imagePaths, out string[] errorMessages);

        bool GetUserLoginStatus();
    }
}

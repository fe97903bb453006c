namespace Talrotro.SmartClient.RemoteServices
{
    /// <summary>
    /// Indicating the release type of a service.
    /// </summary>
    public enum ReleaseType
    {
        /// <summary>
        /// Default value when the service information has not been properly obtained.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Production quality.
        /// </summary>
        Production = 0,

        /// <summary>
        /// Close to production ready.
        /// </summary>
        Beta = 1,

        /// <summary>
        /// Early development quality.
        /// </summary>
        Alpha = 2
    }
}

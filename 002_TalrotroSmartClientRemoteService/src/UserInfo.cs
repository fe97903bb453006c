/*
 * Singleton exposing the logged-on user's Uuid and firm id, read on every access from the host's
 * UserTerminal User settings.
 */
namespace Talrotro.SmartClient.RemoteServices
{
    public class UserInfo
    {
        private static readonly UserInfo _instance = new UserInfo();
        private UserInfo() { }
        internal static UserInfo Instance { get { return _instance; } }

        public int Uuid
        {
            get
            {
                uint userUuid;
                SmartHost.Service.GetConfigSetting<uint>(out userUuid, "UserTerminal", "User", "Uuid");
                // The uint setting is cast unchecked, so values above int.MaxValue come back
                // negative.
                return (int)userUuid;
            }
        }

        public int FirmId
        {
            get
            {
                uint firmId;
                SmartHost.Service.GetConfigSetting<uint>(out firmId, "UserTerminal", "User", "FirmId");
                return (int)firmId;
            }
        }
    }
}

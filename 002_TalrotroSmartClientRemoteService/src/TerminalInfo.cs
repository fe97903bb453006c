/*
 * Singleton exposing the terminal's serial number and firm id. Each is read afresh from the host's
 * UserTerminal Terminal settings as a uint and returned as an int.
 */
namespace Talrotro.SmartClient.RemoteServices
{
    public class TerminalInfo
    {
        private static readonly TerminalInfo _instance = new TerminalInfo();
        private TerminalInfo() { }
        internal static TerminalInfo Instance { get { return _instance; } }

        public int SerialNo
        {
            get
            {
                uint terminalSerial;
                SmartHost.Service.GetConfigSetting<uint>(out terminalSerial, "UserTerminal", "Terminal", "SerialNumber");
                // Unchecked cast: values above int.MaxValue wrap, so 4294967295 becomes -1.
                return (int)terminalSerial;
            }
        }

        public int FirmId
        {
            get
            {
                uint firmId;
                SmartHost.Service.GetConfigSetting<uint>(out firmId, "UserTerminal", "Terminal", "FirmId");
                return (int)firmId;
            }
        }
    }
}

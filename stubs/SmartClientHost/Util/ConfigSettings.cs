// Stands in for the desktop host's settings (Talrotro.SmartClient.Util.ConfigSettings): the members
// that the library reads by name, plus the ports and flags of the host stand-in, all read from
// SmartClientHost.settings.xml.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Talrotro.SmartClient.Util
{
    [XmlRoot("Settings")]
    public class ConfigSettings
    {
        private static readonly object _sync = new object();
        private static ConfigSettings _instance;

        /// <summary>
        /// The settings file; by default the one beside this assembly.
        /// </summary>
        public static string FilePath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ConfigSettings).Assembly.CodeBase).LocalPath), "SmartClientHost.settings.xml");

        public static ConfigSettings Instance
        {
            get
            {
                lock (_sync)
                {
                    if (_instance == null)
                    {
                        using (var stream = File.OpenRead(FilePath))
                            _instance = (ConfigSettings)new XmlSerializer(typeof(ConfigSettings)).Deserialize(stream);
                    }
                    return _instance;
                }
            }
        }

        public bool UseHFNProxy { get; set; }
        public bool IsTalrotroAnywhere { get; set; }
        public bool UserLoggedIn { get; set; }
        public uint HttpProxyPort { get; set; }
        public uint HFNProxyPort { get; set; }
        public UserTerminalSettings UserTerminal { get; set; }
    }

    public class UserTerminalSettings
    {
        /// <summary>
        /// Port of the secure local proxy, where the host answers the deployment service.
        /// </summary>
        public uint ProxyPort { get; set; }
        public TerminalSettings Terminal { get; set; }
        public UserSettings User { get; set; }
    }

    public class TerminalSettings
    {
        public uint SerialNumber { get; set; }
        public uint FirmId { get; set; }
    }

    public class UserSettings
    {
        public uint Uuid { get; set; }
        public uint FirmId { get; set; }
    }
}

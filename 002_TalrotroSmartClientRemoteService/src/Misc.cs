/*
 * Builds the full display name of the Talrotro.SmartClient.Util assembly. It takes the host
 * assembly's name and swaps only the simple name, keeping the version, culture and key token.
 */
using System;
using System.Reflection;

namespace Talrotro.SmartClient.RemoteServices
{
    internal static class Misc
    {
        public static string UtilAssemblyName
        {
            get
            {
                var name = HostAccess.Type.Assembly.GetName();
                name.Name = "Talrotro.SmartClient.Util";
                return name.FullName;
            }
        }
    }
}

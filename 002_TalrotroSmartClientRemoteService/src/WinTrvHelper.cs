/*
 * Reads the host's HTTP and HFN proxy ports by calling public static methods, without arguments,
 * on a type looked up by name through reflection.
 */
using System;
using System.Reflection;

namespace Talrotro.SmartClient.RemoteServices
{
    internal static class WinTrvHelper
    {
        /// <summary>
        /// Looked up with throwOnError set, so a missing type makes the type initializer fail on
        /// first use.
        /// </summary>
        private static readonly Type _type = Type.GetType("Talrotro.SmartClient.Hosting.WintrvHelperSvcWrapper", true);

        public static uint GetHttpProxyPort()
        {
            return (uint)_type.InvokeMember("GetHttpProxyPort", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, null);
        }
        public static uint GetHFNProxyPort()
        {
            return (uint)_type.InvokeMember("GetHFNProxyPort", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, null);
        }
    }
}

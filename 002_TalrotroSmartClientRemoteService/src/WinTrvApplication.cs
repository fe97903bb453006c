/*
 * Application type that can be launched outside a panel by asking the host service. It passes its
 * id, the chosen version's id, a tail string, the current UI culture name and the calling thread's
 * id.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Talrotro.SmartClient.RemoteServices
{
    public class WinTrvApplication : SmartApplication
    {
        private WinTrvApplication(object[,] data, int row) : base(data, row) { }
        internal static WinTrvApplication Create(object[,] data, int row)
        {
            return new WinTrvApplication(data, row);
        }

        public void LaunchOutOfPanel(SmartVersion version, string tail)
        {
            SmartHost.Service.LaunchOutOfPanel(_id, version._id, tail, CultureInfo.CurrentUICulture.Name, GetCurrentThreadId());
        }

        /// <summary>
        /// Gives the operating system thread id, which is distinct from the managed thread id.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern UInt32 GetCurrentThreadId();
    }
}

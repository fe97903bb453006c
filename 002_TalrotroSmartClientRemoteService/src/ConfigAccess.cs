/*
 * Reads configuration values from a settings object found by reflection. The type is resolved
 * once, its static Instance property is read and cached, and GetValue walks a chain of public
 * instance properties from that object down to the requested value.
 */
using System;
using System.Reflection;

namespace Talrotro.SmartClient.RemoteServices
{
    internal static class ConfigAccess
    {
        /// <summary>
        /// Cached instance of ConfigAccess type.
        /// </summary>
        private readonly static object _config = GetConfigInstance();

        /// <summary>
        /// Gets the config instance.
        /// </summary>
        /// <returns></returns>
        static object GetConfigInstance()
        {
            // Tries the bare type name first, then the name qualified with Misc.UtilAssemblyName;
            // the second lookup throws if the type is still not found.
            var type = Type.GetType("Talrotro.SmartClient.Util.ConfigSettings")
                       ?? Type.GetType("Talrotro.SmartClient.Util.ConfigSettings, " + Misc.UtilAssemblyName, true);

            return type.InvokeMember("Instance",
                BindingFlags.Static | BindingFlags.Public |
                BindingFlags.GetProperty,
                null, null, null);
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The value.</param>
        /// <param name="names">The names.</param>
        public static void GetValue<T>(out T value, params string[] names)
        {
            object current = _config;

            for (int i = 0; i < names.Length; i++)
            {
                // Each name reads one property of the previous result, so names "A", "B" yield
                // Instance.A.B; with no names, the cached instance itself is cast to T.
                current = current.GetType().InvokeMember(names[i],
                    BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.GetProperty,
                    null, current, null);
            }

            value = (T)current;
        }
    }
}

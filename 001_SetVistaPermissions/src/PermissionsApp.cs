using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace SetVistaPermissions
{
    /// <summary>
    /// Grants accounts the product's permissions and clears wintrv's run-as-administrator flag.
    /// </summary>
    public class PermissionsApp
    {
        /// <summary>The product's install folder.</summary>
        public const string InstallFolder = @"C:\Talrotro";

        /// <summary>The product's registry key, under HKEY_LOCAL_MACHINE.</summary>
        public const string RegistryKeyName = @"SOFTWARE\Talrotro";

        /// <summary>Where Windows keeps each program's compatibility flags, under HKEY_CURRENT_USER.</summary>
        public const string LayersKeyName = @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers";

        private const string RunAsAdmin = "RUNASADMIN";

        /// <summary>Where every step is logged.</summary>
        public static string LogPath
        {
            get { return Path.Combine(Path.GetTempPath(), "SetVistaPermissions.log"); }
        }

        private Logger m_logger;

        public PermissionsApp(Logger logger)
        {
            m_logger = logger;
        }

        /// <summary>
        /// Grants the account full control, inherited by children, on the install folder and on
        /// the product's registry key. A null folder or registryKey (under HKEY_LOCAL_MACHINE)
        /// means InstallFolder or RegistryKeyName. Returns false, after logging it, on any failure.
        /// </summary>
        public bool SetTalrotroPermissions(string account, bool isGroup, string folder, string registryKey)
        {
            folder = folder ?? InstallFolder;
            registryKey = registryKey ?? RegistryKeyName;
            m_logger.Log("---- Setting permissions for " + (isGroup ? "group" : "user") + " '" + account + "'");
            try
            {
                NTAccount identity = new NTAccount(account);
                InheritanceFlags inherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;

                m_logger.Log("---- Granting full control on folder '" + folder + "'");
                DirectoryInfo directory = new DirectoryInfo(folder);
                DirectorySecurity directorySecurity = directory.GetAccessControl();
                directorySecurity.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl,
                    inherit, PropagationFlags.None, AccessControlType.Allow));
                directory.SetAccessControl(directorySecurity);

                m_logger.Log("---- Granting full control on registry key 'HKEY_LOCAL_MACHINE\\" + registryKey + "'");
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKey, RegistryKeyPermissionCheck.ReadWriteSubTree,
                    RegistryRights.ReadPermissions | RegistryRights.ChangePermissions))
                {
                    if (key == null)
                        throw new IOException("Registry key 'HKEY_LOCAL_MACHINE\\" + registryKey + "' not found");
                    RegistrySecurity registrySecurity = key.GetAccessControl();
                    registrySecurity.AddAccessRule(new RegistryAccessRule(identity, RegistryRights.FullControl,
                        inherit, PropagationFlags.None, AccessControlType.Allow));
                    key.SetAccessControl(registrySecurity);
                }
                return true;
            }
            catch (Exception ex)
            {
                WindowsUtils.LogException(m_logger, ex);
                return false;
            }
        }

        /// <summary>
        /// For the current user, removes the RUNASADMIN token from the compatibility flags of every
        /// wintrv.exe; a value left with no token is deleted. Throws on failure.
        /// </summary>
        public void RemoveWintrvRunAsAdministrator()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LayersKeyName, true))
            {
                if (key == null)
                    return;
                foreach (string name in key.GetValueNames())
                {
                    string value = key.GetValue(name) as string;
                    if (!name.EndsWith(@"\wintrv.exe", StringComparison.OrdinalIgnoreCase) || value == null)
                        continue;

                    List<string> tokens = new List<string>(value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    if (tokens.RemoveAll(token => token.Equals(RunAsAdmin, StringComparison.OrdinalIgnoreCase)) == 0)
                        continue;

                    // "~" only marks the flags as set by the user; it is no token of its own.
                    if (tokens.TrueForAll(token => token == "~"))
                    {
                        key.DeleteValue(name);
                        m_logger.Log("---- Removed value '" + name + "'");
                    }
                    else
                    {
                        key.SetValue(name, string.Join(" ", tokens.ToArray()));
                        m_logger.Log("---- Removed " + RunAsAdmin + " from value '" + name + "'");
                    }
                }
            }
        }
    }
}

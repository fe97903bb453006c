using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace SetVistaPermissions
{
    public static class WindowsUtils
    {
        /// <summary>
        /// The account name of the built-in Users group, from its well-known SID, so that it is
        /// right in any language.
        /// </summary>
        public static string GetNameOfUsersGroup()
        {
            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            return sid.Translate(typeof(NTAccount)).Value;
        }

        /// <summary>
        /// True when the name maps to an account; false otherwise, never throwing.
        /// </summary>
        public static bool ValidateName(string name)
        {
            try
            {
                new NTAccount(name).Translate(typeof(SecurityIdentifier));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when the name is a group's; false for a user or an unknown name, never throwing.
        /// </summary>
        public static bool IsNameAGroup(string name)
        {
            try
            {
                byte[] sid = new byte[SecurityIdentifier.MaxBinaryLength];
                uint sidLength = (uint)sid.Length;
                StringBuilder domain = new StringBuilder(256);
                uint domainLength = (uint)domain.Capacity;
                SidNameUse use;
                if (!LookupAccountName(null, name, sid, ref sidLength, domain, ref domainLength, out use))
                    return false;
                return use == SidNameUse.Group || use == SidNameUse.Alias || use == SidNameUse.WellKnownGroup;
            }
            catch
            {
                return false;
            }
        }

        public static void LogException(Logger logger, Exception ex)
        {
            logger.Log("Received exception: " + ex.ToString());
        }

        private enum SidNameUse
        {
            User = 1,
            Group,
            Domain,
            Alias,
            WellKnownGroup,
            DeletedAccount,
            Invalid,
            Unknown,
            Computer,
            Label
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupAccountName(string systemName, string accountName, byte[] sid, ref uint sidLength,
            StringBuilder referencedDomainName, ref uint referencedDomainNameLength, out SidNameUse use);
    }
}

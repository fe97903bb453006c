/*
 * Runs the permission setup unattended from a single command-line argument. Initialize picks an
 * action and fills the account list: "none" does nothing, "default" targets the current domain
 * user and the users group, and anything else is treated as a path to a file with one account name
 * per line. Execute relies on that state, so it must follow Initialize. It applies the permissions
 * to each account, then removes the run-as-administrator setting for wintrv, logging every
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SetVistaPermissions
{
    public class AutomateApp
    {
        private AutomateAction m_action;
        private Logger m_logger;
        private List<string> m_accounts = new List<string>();

        public AutomateApp()
        {
            m_logger = new Logger(PermissionsApp.LogPath);
        }

        public bool Initialize(string inputArgs)
        {
            m_logger.Log("--Starting in automation mode");
            m_accounts.Clear();
            m_action = AutomateAction.None;

            // Quotes are stripped before the comparisons, so a quoted "default" still matches, and
            // ToLower makes the keywords case-insensitive.
            string args = NormalizeArgs(inputArgs);

            if (args.ToLower() == "none")
            {
                m_logger.Log("--Automation Action = None");
                m_action = AutomateAction.None;
            }
            else if (args.ToLower() == "default")
            {
                m_logger.Log("--Automation Action = Default");
                m_action = AutomateAction.Default;
                m_accounts.Add(Path.Combine(Environment.UserDomainName, Environment.UserName));
                m_accounts.Add(WindowsUtils.GetNameOfUsersGroup());
            }
            else
            {
                try
                {
                    m_logger.Log("--Automation Action = FromFile");
                    m_action = AutomateAction.FromFile;
                    TextReader tr = new StreamReader(args);
                    // ReadLine returns null at end of file and NormalizeArgs passes null through
                    // unchanged, which is what ends the loop.
                    string account = NormalizeArgs(tr.ReadLine());
                    while (account != null)
                    {
                        if (WindowsUtils.ValidateName(account))
                        {
                            m_accounts.Add(account);
                            m_logger.Log("---- Read account '" + account + "'");
                        }
                        else
                        {
                            m_logger.Log("---- Error validating account '" + account + "'");
                        }
                        account = NormalizeArgs(tr.ReadLine());
                    }
                    tr.Close();
                }
                catch (Exception ex)
                {
                    // Accounts already read are discarded and the action is reset, so a later
                    // Execute does nothing.
                    m_action = AutomateAction.None;
                    m_logger.Log("**ERROR processing file '" + args + "'");
                    m_logger.Log("Received exception: " + ex.ToString());
                    m_accounts.Clear();
                    return false;
                }
            }
            return true;
        }

        public bool Execute()
        {
            if (m_action == AutomateAction.None)
                return true;  // nothing to do so don't print anything

            PermissionsApp app = new PermissionsApp(m_logger);

            bool success = true;
            // A failure for one account does not stop the loop, and the remaining accounts are
            // still processed.
            foreach (string account in m_accounts)
            {
                if (app.SetTalrotroPermissions(account, WindowsUtils.IsNameAGroup(account), null, null))
                {
                    m_logger.Log("-- Success for account '" + account + "'");
                }
                else
                {
                    success = false;
                    m_logger.Log("-- ERROR for account '" + account + "'");
                }
            }
            // This step runs even when some accounts failed, and its own failure also makes the
            // result false.
            try
            {
                app.RemoveWintrvRunAsAdministrator();
                m_logger.Log("-- Changed wintrv to run WITHOUT administrator privileges for current user");
            }
            catch (Exception ex)
            {
                m_logger.Log("-- ERROR when changing wintrv to run WITHOUT administrator privileges for current user");
                WindowsUtils.LogException(m_logger, ex);
                success = false;
            }
            if (success)
            {
                m_logger.Log("-- Success!  Closing application");
            }
            else
            {
                m_logger.Log("-- Errors occurred...  Closing application");
            }
            return success;
        }

        /// <summary>
        /// Removes at most one leading and one trailing double quote, each independently, so
        /// "\"a.txt" becomes "a.txt".
        /// </summary>
        private string NormalizeArgs(string args)
        {
            if (args == null)
                return null;
            if (args.StartsWith("\""))
            {
                args = args.Substring(1);
            }
            if (args.EndsWith("\""))
            {
                args = args.Substring(0, args.Length - 1);
            }
            return args;
        }
    }
}

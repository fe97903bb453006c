/*
 * Runs automation mode end to end through Program.Main and AutomateApp, and judges each run only
 * by the text it added to the shared log file. The constructor records the log's length before the
 * test runs, and NewLog reads from that offset. The registry test writes compatibility flags under
 * the current user and removes them in a finally block.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace SetVistaPermissions.Tests
{
    // Each test reads what it added to the log at PermissionsApp.LogPath.
    public class AutomateAppTests : IDisposable
    {
        /// <summary>
        /// Byte offset where this test's log output begins; zero when no log exists yet, so the
        /// whole file counts.
        /// </summary>
        private readonly long m_logStart;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "svp-tests-" + Guid.NewGuid().ToString("N"));

        public AutomateAppTests()
        {
            Directory.CreateDirectory(m_folder);
            // Taken before any code under test runs, so that lines from earlier tests are not read
            // back as this test's.
            m_logStart = File.Exists(PermissionsApp.LogPath) ? new FileInfo(PermissionsApp.LogPath).Length : 0;
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private string NewLog()
        {
            using (var stream = new FileStream(PermissionsApp.LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(m_logStart, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void NoneDoesNothingAndSucceeds()
        {
            // The upper-case argument must still select None: the log names that action and shows
            // no account or wintrv step.
            Assert.Equal(0, Program.Main(new[] { "NONE" }));
            string log = NewLog();
            Assert.Contains("--Automation Action = None", log);
            Assert.DoesNotContain("for account", log);
            Assert.DoesNotContain("wintrv", log);
        }

        [Fact]
        public void DefaultTriesTheCurrentUserAndTheUsersGroupThenWintrv()
        {
            var app = new AutomateApp();
            Assert.True(app.Initialize("default"));
            bool success = app.Execute();
            string log = NewLog();
            Assert.Contains("--Automation Action = Default", log);
            Assert.Contains("for account '" + Path.Combine(Environment.UserDomainName, Environment.UserName) + "'", log);
            Assert.Contains("for account '" + WindowsUtils.GetNameOfUsersGroup() + "'", log);
            Assert.Contains("-- Changed wintrv to run WITHOUT administrator privileges", log);
            // Granting permissions can fail without rights to the folder or the key, so the test
            // only requires that the success line appears exactly when Execute returned true.
            Assert.Equal(success, log.Contains("-- Success!  Closing application"));
        }

        [Fact]
        public void AccountFileReadsValidNamesStripsQuotesAndSkipsTheRest()
        {
            string users = WindowsUtils.GetNameOfUsersGroup();
            string file = Path.Combine(m_folder, "accounts.txt");
            // Four lines: a valid group, a quoted valid name, an unknown name, and a lone quote
            // that is stripped to an empty name and must be reported as invalid.
            File.WriteAllLines(file, new[] { users, "\"Everyone\"", "no-such-account-here", "\"" });

            Assert.True(new AutomateApp().Initialize("\"" + file + "\""));
            string log = NewLog();
            Assert.Contains("--Automation Action = FromFile", log);
            Assert.Contains("---- Read account '" + users + "'", log);
            Assert.Contains("---- Read account 'Everyone'", log);
            Assert.Contains("---- Error validating account 'no-such-account-here'", log);
            Assert.Contains("---- Error validating account ''", log);
        }

        [Fact]
        public void MissingAccountFileFailsAndNothingIsDone()
        {
            var app = new AutomateApp();
            // A missing file makes Initialize fail, yet Execute afterwards still returns true and
            // the log shows no account or wintrv step; Program.Main turns the failed Initialize
            // into exit code 1.
            Assert.False(app.Initialize(Path.Combine(m_folder, "missing.txt")));
            Assert.True(app.Execute());
            string log = NewLog();
            Assert.Contains("**ERROR processing file", log);
            Assert.DoesNotContain("for account", log);
            Assert.DoesNotContain("wintrv", log);
            Assert.Equal(1, Program.Main(new[] { Path.Combine(m_folder, "missing.txt") }));
        }

        [Fact]
        public void RemoveWintrvRunAsAdministratorClearsOnlyTheToken()
        {
            string mixed = m_folder + @"\a\wintrv.exe", only = m_folder + @"\b\WINTRV.EXE", other = m_folder + @"\c\other.exe";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PermissionsApp.LayersKeyName))
            {
                key.SetValue(mixed, "~ RUNASADMIN WIN7RTM");
                key.SetValue(only, "~ RUNASADMIN");
                key.SetValue(other, "RUNASADMIN");
            }
            try
            {
                new PermissionsApp(new Logger(PermissionsApp.LogPath)).RemoveWintrvRunAsAdministrator();
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PermissionsApp.LayersKeyName))
                {
                    // Traced: "~ RUNASADMIN WIN7RTM" loses the token and becomes "~ WIN7RTM"; "~
                    // RUNASADMIN" keeps only "~", so that value is deleted; other.exe fails the
                    // name match and keeps "RUNASADMIN".
                    Assert.Equal("~ WIN7RTM", key.GetValue(mixed));
                    Assert.Null(key.GetValue(only));
                    Assert.Equal("RUNASADMIN", key.GetValue(other));
                }
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PermissionsApp.LayersKeyName, true))
                {
                    // Passing false lets DeleteValue skip the value that the code under test has
                    // already deleted.
                    foreach (string name in new[] { mixed, only, other })
                        key.DeleteValue(name, false);
                }
            }
        }
    }
}

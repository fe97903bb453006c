/*
 * Calls each public feature of SmartHost against the host that HostFixture starts in this process.
 * Results are checked through SmartHost itself or through what HostAccess records of launches,
 * Excel hits, development loads and CAS policies. The tests that switch on the HFN proxy or stop
 * the host undo that in finally blocks, because all tests in the Host collection share one host
 * and run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Talrotro.SmartClient.Hosting;
using Talrotro.SmartClient.RemoteServices.Deployment;
using Talrotro.SmartClient.Util;
using Xunit;
using StandIn = Talrotro.SmartClient.Hosting.Remoting.HostAccess;

namespace Talrotro.SmartClient.RemoteServices.Tests
{
    /// <summary>
    /// Each feature of SmartHost, called as a client calls it.
    /// </summary>
    [Collection("Host")]
    public class SmartHostTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        private readonly HostFixture _host;

        public SmartHostTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public void HostFacts()
        {
            // The host reports the version of the assembly that holds HostAccess, so the test
            // compares against that.
            Assert.Equal(typeof(StandIn).Assembly.GetName().Version, SmartHost.Version);
            Assert.InRange(SmartHost.DateTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.False(SmartHost.IsTalrotroAnywhere);
            Assert.True(SmartHost.GetUserLoginStatus());
        }

        [Fact]
        public void TerminalAndUser()
        {
            Assert.Equal(712345, SmartHost.TerminalInfo.SerialNo);
            Assert.Equal(9001, SmartHost.TerminalInfo.FirmId);
            Assert.Equal(4200042, SmartHost.UserInfo.Uuid);
            Assert.Equal(9002, SmartHost.UserInfo.FirmId);
        }

        [Fact]
        public void UrlsWithHFNProxyOffAndOn()
        {
            // With the HFN proxy off, both the secure proxy and the service root point at the
            // loopback port that HostFixture picked, and no service proxy is set.
            var secure = new Uri("http://127.0.0.1:" + _host.Port);
            Assert.Equal(secure, SmartHost.ProxyUrls.Secure);
            Assert.Equal(new Uri("http://127.0.0.1:28302"), SmartHost.ProxyUrls.Web);
            Assert.Equal(new Uri("http://127.0.0.1:" + ConfigSettings.Instance.HFNProxyPort), SmartHost.ProxyUrls.HFN);
            Assert.Equal(secure, SmartHost.ServiceUrls.Root);
            Assert.Null(SmartHost.ServiceUrls.Proxy);

            // Switching the setting on moves the service root to the fixed server name and sends
            // requests through the HFN proxy URL.
            ConfigSettings.Instance.UseHFNProxy = true;
            try
            {
                Assert.Equal(new Uri("http://sc.prod.example"), SmartHost.ServiceUrls.Root);
                Assert.Equal(SmartHost.ProxyUrls.HFN, SmartHost.ServiceUrls.Proxy);
                // The fixed server's name resolves nowhere here: the catalogue comes through the proxy.
                SmartHost.Applications.Refresh();
                Assert.Equal(new[] { "Talrotro.Core" }, SmartHost.Applications.Packages.Select(a => a.ProgId));
            }
            finally
            {
                // Restores the setting and reloads the catalogue, so later tests see the one
                // fetched without the proxy.
                ConfigSettings.Instance.UseHFNProxy = false;
                SmartHost.Applications.Refresh();
            }
        }

        [Fact]
        public void Catalogue()
        {
            var applications = SmartHost.Applications;
            // Names are sorted before comparing, since the service's order is not part of the
            // contract tested.
            Assert.Equal(new[] { "Chart", "News" }, applications.WinTrv.Select(a => a.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Talrotro.Core" }, applications.Packages.Select(a => a.ProgId));
            Assert.Equal(new[] { "Talrotro.ExcelTools" }, applications.Excel.Select(a => a.ProgId));
            // ProgId lookup ignores case and returns the same object that enumeration yields.
            Assert.Same(applications.WinTrv.Single(a => a.Name == "News"), applications.WinTrv["TALROTRO.NEWS"]);
            Assert.IsType<SmartPackage>(applications["talrotro.core"]);

            // Refresh replaces HostData.Current with a new instance rather than updating the
            // loaded one.
            var loaded = HostData.Current;
            applications.Refresh();
            Assert.NotSame(loaded, HostData.Current);
        }

        [Fact]
        public void Versions()
        {
            var chart = SmartHost.Applications.WinTrv["Talrotro.Chart"];
            Assert.Equal(4, chart.Versions.Count());
            // Latest is the highest number, 3.0, even though it is an alpha release.
            Assert.Equal(new Version(3, 0, 0, 0), chart.Versions.Latest.Number);
            Assert.True(chart.Versions.Latest.IsLatest);
            Assert.Equal(ReleaseType.Alpha, chart.Versions.Latest.ReleaseType);
            var beta = chart.Versions[new Version(2, 2, 0, 0)];
            Assert.False(beta.IsLatest);
            Assert.Equal(ReleaseType.Beta, beta.ReleaseType);
            Assert.Null(chart.Versions[new Version(9, 9, 0, 0)]);
            Assert.False(chart.Versions[new Version(1, 5, 0, 0)].IsInstalled);

            var news = SmartHost.Applications.WinTrv["Talrotro.News"];
            var newsBeta = news.Versions[new Version(1, 2, 0, 0)];
            Assert.Equal(new Version(1, 0, 0, 0), news.Versions.Default.Number);
            Assert.False(newsBeta.IsDefault);
            // Assigning Default makes newsBeta report IsDefault and read back as Default; this
            // test does not undo the change.
            news.Versions.Default = newsBeta;
            Assert.True(newsBeta.IsDefault);
            Assert.Equal(newsBeta, news.Versions.Default);
        }

        [Fact]
        public void LaunchOutOfPanel()
        {
            var chart = SmartHost.Applications.WinTrv["Talrotro.Chart"];
            var version = chart.Versions[new Version(2, 2, 0, 0)];
            chart.LaunchOutOfPanel(version, "--symbol ABC");

            var launch = StandIn.Launches.Last();
            Assert.Equal("Talrotro.Chart", launch["ProgID"]);
            Assert.Equal(version.Number, launch["Version"]);
            Assert.Equal("--symbol ABC", launch["Arguments"]);
            Assert.Equal("OutOfPanel", launch["LaunchMode"]);
            // A zero here would mean the launch carried no UI thread id.
            Assert.NotEqual(0u, launch["UIThreadId"]);
            Assert.True(version.IsInstalled);
        }

        [Fact]
        public void ExcelExportMetadataAndHit()
        {
            var excel = SmartHost.Applications.Excel["Talrotro.ExcelTools"];
            var version = excel.Versions.Latest;
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            excel.Export(version, folder);
            // The export writes a file named after the ProgId, with an .xml extension, into the
            // given folder.
            Assert.True(File.Exists(Path.Combine(folder, "Talrotro.ExcelTools.xml")));
            Directory.Delete(folder, true);

            using (var metadata = excel.OpenMetadata(version))
            {
                // The metadata is XML in the deployment service's namespace, and its Id element
                // holds the version's id.
                Assert.True(metadata.ReadToFollowing("Id", DeploymentService.Namespace));
                Assert.Equal(version._id.ToString(), metadata.ReadElementContentAsString());
            }

            excel.ReportHit(version);
            // The hit is recorded as the ProgId, the version number and "Excel".
            Assert.Equal("Talrotro.ExcelTools 1.1.0.0 Excel", StandIn.Hits.Last());
        }

        [Fact]
        public void Development()
        {
            // Compared against the count taken before the call, since other tests may already have
            // loaded development apps.
            var loads = StandIn.DevAppLoads;
            SmartHost.Applications.Development.Load();
            Assert.Equal(loads + 1, StandIn.DevAppLoads);

            SmartHost.SetDevAppCasPolicy("/apps/dev/Tool.dll", 3);
            Assert.Equal((byte)3, StandIn.CasPolicies["/apps/dev/Tool.dll"]);
            SmartHost.RemoveDevAppCasPolicy();
            // RemoveDevAppCasPolicy clears every policy, not only the one set here.
            Assert.Empty(StandIn.CasPolicies);
        }

        [Fact]
        public void Restart()
        {
            // Restart runs on another task, so a hang fails the test after Wait instead of
            // blocking it; the version call then has to reach the restarted host.
            Assert.True(Task.Run(() => SmartHost.Restart()).Wait(Wait));
            Assert.Equal(typeof(StandIn).Assembly.GetName().Version, SmartHost.Version);
        }

        [Fact]
        public void GetImageById()
        {
            var done = new TaskCompletionSource<GetImageByIdResult>();
            SmartHost.GetImageById(2, done.SetResult);
            Assert.True(done.Task.Wait(Wait));
            Assert.True(done.Task.Result.Success);
            Assert.True(File.Exists(done.Task.Result.ImagePath));

            // With the host gone, the callback still gets a failed result. In this process the
            // library would keep the host's own object, so its connection is dropped too.
            SmartClientHost.Stop();
            // Clears SmartHost's private static _service by reflection, so the next call has to
            // connect again and fails against the stopped host.
            typeof(SmartHost).GetField("_service", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            try
            {
                var failed = new TaskCompletionSource<GetImageByIdResult>();
                SmartHost.GetImageById(2, failed.SetResult);
                Assert.True(failed.Task.Wait(Wait));
                Assert.False(failed.Task.Result.Success);
                Assert.NotEmpty(failed.Task.Result.ErrorMessage);
            }
            finally
            {
                // Starts the host again for the tests that follow, whatever the assertions did.
                SmartClientHost.Start();
            }
        }
    }
}

/*
 * Checks behaviour that lies behind SmartHost: the metadata cache orders versions and merges
 * duplicates, each typed collection holds only its own application type, unknown ids and ProgIds
 * are refused, HostingServiceProxy retries a failed call exactly once, and bulk image results pair
 * each id with its path or its error. The proxy test needs no host, because a RealProxy fakes the
 * remoting failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Xunit;

namespace Talrotro.SmartClient.RemoteServices.Tests
{
    /// <summary>
    /// How the metadata cache, the typed collections, the hosting proxy and the image results behave.
    /// </summary>
    [Collection("Host")]
    public class CacheAndProxyTests
    {
        [Fact]
        public void VersionsComeNewestFirstAndDuplicateNumbersCollapse()
        {
            // The service lists Chart as 2.1, 3.0, 1.5, 2.2 and News as 1.0, 1.2, 1.0 again.
            var applications = SmartHost.Applications;
            // Versions come out in descending order of number, whatever order the service lists
            // them in.
            Assert.Equal(new[] { "3.0.0.0", "2.2.0.0", "2.1.0.0", "1.5.0.0" },
                applications.WinTrv["Talrotro.Chart"].Versions.Select(v => v.Number.ToString()));
            var news = applications.WinTrv["Talrotro.News"].Versions;
            // News's two 1.0 entries collapse into one, leaving two versions.
            Assert.Equal(new[] { "1.2.0.0", "1.0.0.0" }, news.Select(v => v.Number.ToString()));
            // The id check pins which of the duplicate 1.0 entries survives the collapse.
            Assert.Equal(new Guid("a96ff9f5-a4b4-4ad4-9c48-7dcf093fbda9"), news[new Version(1, 0, 0, 0)]._id);
        }

        [Fact]
        public void TypedCollectionsHoldOnlyTheirType()
        {
            var applications = SmartHost.Applications;
            applications.Refresh();
            Assert.Equal(2, applications.WinTrv.Count());
            Assert.Equal(new[] { "Talrotro.Core" }, MetadataCache.Current.GetApplications(Deployment.ApplicationType.Package).Select(a => a.ProgId));
            Assert.Equal(new[] { "Talrotro.Core" }, applications.Packages.Select(a => a.ProgId));
            Assert.Equal(new[] { "Talrotro.ExcelTools" }, applications.Excel.Select(a => a.ProgId));
            // A typed collection gives null for a ProgId of another type, while the untyped
            // indexer below returns the application as its own class.
            Assert.Null(applications.WinTrv["Talrotro.ExcelTools"]);
            Assert.Null(applications.Excel["Talrotro.Chart"]);
            Assert.IsType<ExcelApplication>(applications["Talrotro.ExcelTools"]);
        }

        [Fact]
        public void UnknownApplicationIsRefused()
        {
            // The cache throws for an unknown application id, whereas the ProgId indexers return
            // null.
            Assert.Throws<ArgumentException>(() => MetadataCache.Current.GetVersions(Guid.NewGuid()));
            Assert.Null(SmartHost.Applications["Talrotro.Missing"]);
            Assert.Null(SmartHost.Applications.WinTrv["Talrotro.Missing"]);
        }

        [Fact]
        public void ProxyRetriesAFailingCallOnceAndNoMore()
        {
            // FailingService(1) fails only the first call, so the proxy's retry succeeds and two
            // calls reach it in all.
            var failsOnce = new FailingService(1);
            Assert.Equal(new Version(4, 2), new HostingServiceProxy(failsOnce.Service).Version);
            Assert.Equal(2, failsOnce.Calls);

            var failsAlways = new FailingService(int.MaxValue);
            // When every call fails, the proxy lets the exception out after its one retry, still
            // after exactly two calls.
            Assert.ThrowsAny<Exception>(() => new HostingServiceProxy(failsAlways.Service).Version);
            Assert.Equal(2, failsAlways.Calls);
        }

        [Fact]
        public void ImageBulkMapsPathsAndErrors()
        {
            var done = new TaskCompletionSource<List<GetImageByIdResult>>();
            // Id 99 is unknown to the host, so the middle result carries an error and no path;
            // results keep the order of the ids.
            SmartHost.GetImageByIdBulk(new uint[] { 1, 99, 3 }, done.SetResult);
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)));

            var results = done.Task.Result;
            Assert.Equal(new[] { true, false, true }, results.Select(r => r.Success));
            Assert.EndsWith("1.png", results[0].ImagePath);
            Assert.Null(results[0].ErrorMessage);
            Assert.Null(results[1].ImagePath);
            Assert.Equal("Unknown image id 99", results[1].ErrorMessage);
            Assert.EndsWith("3.png", results[2].ImagePath);
        }

        /// <summary>
        /// A host service whose first calls fail as a dead remoting proxy would; later ones
        /// return a version.
        /// </summary>
        private class FailingService : RealProxy
        {
            private readonly int _failures;
            public int Calls;

            public FailingService(int failures) : base(typeof(IHostingService))
            {
                _failures = failures;
            }

            public IHostingService Service
            {
                get { return (IHostingService)GetTransparentProxy(); }
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                // Calls counts every invocation: while it is at most _failures, the call ends in a
                // RemotingException; after that, Version 4.2 is returned as the result of
                // whichever member was called.
                return ++Calls <= _failures
                    ? new ReturnMessage(new RemotingException("Connection refused"), call)
                    : new ReturnMessage(new Version(4, 2), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}

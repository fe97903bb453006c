using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Security.Permissions;
using System.Security.Policy;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;

namespace Talrotro.SmartClient.RemoteServices
{
    /// <summary>
    /// Entry point to the Fundamental Desktop. Provides a way for client applications to communicate with the host.
    /// </summary>
    public static class SmartHost
    {
        private static readonly Object _synch = new Object();

        private static IHostingService _service;

        /// <summary>
        /// Gets the version of winterm.
        /// </summary>        
        public static Version Version
        {
            get
            {
                return Service.Version;
            }
        }

        /// <summary>
        /// Gets the date time of the current winterm environment.
        /// </summary>
        public static DateTime DateTime
        {
            get
            {
                return Service.WinTrvTime;
            }
        }

        /// <summary>
        /// Gets a list of applications available for a given user
        /// </summary>
        public static SmartApplications Applications
        {
            get
            {
                return SmartApplications.Instance;
            }
        }


        /// <summary>
        /// Gets the flag whether this is a Talrotro Anywhere session
        /// </summary>
        public static bool IsTalrotroAnywhere
        {
            get
            {
                return Service.IsTalrotroAnywhere;
            }
        }

        /// <summary>
        /// Shutdown and restart winterm.exe
        /// </summary>
        public static void Restart()
        {
            // The named event is expected to be set once the restarted host has its remoting
            // channel up. Resetting it before Shutdown keeps a stale signal from ending the wait
            // early.
            using (var gotIt = new EventWaitHandle(false, EventResetMode.ManualReset, "blpsmarthost-remoting-started"))
            {
                gotIt.Reset();
                Service.Shutdown();
                // Waits with no timeout, so this blocks until the host signals.
                gotIt.WaitOne();
            }
        }
        /// <summary>
        /// Resets development application code access security policy applied at winterm.exe startup. Normally this should never be needed as winterm.exe
        /// monitors changes in development applications folders and updates CAS security sets automatically. Manually calling this method will produces same result,
        /// but might help if changes of HKLM hive are not reflected with changes in the security policy.
        /// </summary>
        public static void RemoveDevAppCasPolicy()
        {
            Service.RemoveDevAppCasPolicy();
        }
        /// <summary>
        /// Allows specifying additional development application and it's trust level in addition to those that were determined by startup check.
        /// </summary>
        /// <param name="asmPath">Full path to the main assembly of the application</param>
        /// <param name="trustLevel">BIS trust level</param>
        public static void SetDevAppCasPolicy(String asmPath, byte trustLevel)
        {
            Service.SetDevAppCasPolicy(asmPath, trustLevel);
        }
        /// <summary>
        /// User Login status
        /// </summary>
        public static bool GetUserLoginStatus()
        {
            return Service.GetUserLoginStatus();
        }

        /// <summary>
        /// For internal use only
        /// </summary>
        internal static IHostingService Service
        {
            get
            {
                try
                {
                    return GetService();
                }
                catch (FileNotFoundException e)
                {
                    // Accessing service caused exception which specifies remote services API assembly among 
                    // assemblies to load. Check if the loaded assembly is this version otherwise - report.
                    Assembly myAssembly = Assembly.GetExecutingAssembly();
                    if (e.FileName == myAssembly.FullName)
						throw new NotSupportedException("This version (" + myAssembly.GetName().Version + ") of remote services API is not supported for currently logged on user", e);
                    else
						throw;
                }
                catch (RemotingException e)
                {
                    // Win32 error 2 (file not found) after a remoting failure is reported as an
                    // unsupported host or no logged-on user.
                    if (Marshal.GetLastWin32Error() == 2)
                    {
                        throw new NotSupportedException("Remote services API is not supported by this version of Talrotro, or there is no logged on user", e);
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Unified way retrieving information about logged on terminal
        /// </summary>
        public static TerminalInfo TerminalInfo
        {
            get { return TerminalInfo.Instance; }
        }

        /// <summary>
        /// Unified way retrieving information about currently logged in user
        /// </summary>
        public static UserInfo UserInfo
        {
            get { return UserInfo.Instance; }
        }

        /// <summary>
        /// Provides information about the local Talrotro (winterm.exe) proxies
        /// </summary>
        public static ProxyUrls ProxyUrls
        {
            get { return ProxyUrls.Instance; }
        }

        /// <summary>
        /// Provides information about the Talrotro Web service accessible via the secure local proxy.
        /// </summary>
        public static ServiceUrls ServiceUrls
        {
            get { return ServiceUrls.Instance; }
        }

        /// <summary>
        /// Obtains an image from WinTRV asynchronously
        /// </summary>
        /// <param name="imageId">the id of the image</param>
        /// <param name="onGetImageById">action that will be invoked when the async call is completed</param>
        public static void GetImageById(uint imageId, Action<GetImageByIdResult> onGetImageById)
        {
            ImageSourceServiceProxy.GetImageById(imageId, onGetImageById);
        }

        /// <summary>
        /// Obtains multiple images from WinTRV asynchronously
        /// </summary>
        /// <param name="imageIds">the array of ids of the images</param>
        /// <param name="onGetImageByIdBulk">action that will be invoked when the async call is completed</param>
        public static void GetImageByIdBulk(uint[] imageIds, Action<List<GetImageByIdResult>> onGetImageByIdBulk)
        {
            ImageSourceServiceProxy.GetImageByIdBulk(imageIds, onGetImageByIdBulk);
        }

        private static IHostingService GetService()
        {
            // Double-checked connection. The ping outside the lock avoids locking on the usual
            // path, and the ping inside prevents two threads from both reconnecting.
            if (!StillConnected(_service))
            {
                lock (_synch)
                {
                    if (!StillConnected(_service))
                        _service = ConnectToService();
                }
            }

            return _service;
        }

        private static IHostingService ConnectToService()
        {
            string url;

            // The channel name includes the session id, so each logon session reaches its own
            // host.
            url = string.Format("ipc://Talrotro.SmartClient.{0}/RemoteServices.rem", GetSessionId());

            const int MAX_RETRIES = 2;
            
            // Tries the session channel twice, then the default channel twice. Only the last
            // failure propagates.
            for (int retries = MAX_RETRIES ; ; )
            {
                try
                {
                    return Connect(url);
                }
                catch
                {
                    if (--retries == 0)
                    {
                        //If we were unable to verify the logon data based on Session we use the default channel name
                        url = "ipc://Talrotro.SmartClient/RemoteServices.rem";
                        for (retries = MAX_RETRIES; ; )
                        {
                            try
                            {
                                return Connect(url);
                            }
                            catch
                            {
                                if (--retries == 0) throw;
                            }
                        }
                    }
                    continue;
                }
            }
        }

        private static IHostingService Connect(string url)
        {
            var service = (IServiceProvider)Activator.GetObject(typeof(IServiceProvider), url);
            // The proxy is wrapped around the remote service object obtained through
            // IServiceProvider.
            return new HostingServiceProxy((IHostingService)service.GetService(typeof(HostingService)));
        }

        private static Int32 GetSessionId()
        {
            try
            {
                // If the session cannot be read, this falls back to 0, which then names the
                // channel for session 0.
                return Process.GetCurrentProcess().SessionId;
            }
            catch
            {
            }
            return 0;
        }

        private static bool StillConnected(IHostingService service)
        {
            if (service == null)
                return false;
            try
            {
                // Any exception from Ping counts as disconnected and triggers a reconnect.
                service.Ping();
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}

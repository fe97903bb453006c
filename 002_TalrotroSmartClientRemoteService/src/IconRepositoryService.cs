/*
 * Offers asynchronous image lookups. Each request is queued to the thread pool, calls
 * SmartHost.Service there, turns the returned paths and error text into GetImageByIdResult objects
 * and hands them to the caller's callback. A null callback makes the method return without queuing
 * work or calling the service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Talrotro.SmartClient.RemoteServices
{
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    public class GetImageByIdResult
    {
        /// <summary>
        /// Success is true exactly when ImagePath holds a non-empty path; otherwise only
        /// ErrorMessage is set.
        /// </summary>
        public bool Success { get; set; }
        public string ImagePath { get; set; }
        public string ErrorMessage { get; set; }
    }

    internal class ImageSourceServiceProxy
    {
        public static void GetImageById(uint imageId, Action<GetImageByIdResult> onGetImageById)
        {
            if (onGetImageById == null)
                return;

            // Runs on a pool thread, so the callback is not on the caller's thread; a failed call
            // reaches it as a failed result.
            ThreadPool.QueueUserWorkItem(o =>
            {
                string iconPath, errorMessage;

                try
                {
                    SmartHost.Service.GetImageById(imageId, out iconPath, out errorMessage);
                }
                catch (Exception error)
                {
                    iconPath = null;
                    errorMessage = error.Message;
                }

                var imageResult = GetImageByIdResult(iconPath, errorMessage);

                onGetImageById(imageResult);
            });
        }

        /// <summary>
        /// A null or empty path counts as failure. For example, ("", "not found") gives Success
        /// false and ErrorMessage "not found", while the error text is dropped on success.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private static GetImageByIdResult GetImageByIdResult(string path, string error)
        {
            var imgResult = new GetImageByIdResult();

            if (string.IsNullOrEmpty(path))
            {
                imgResult.Success = false;
                imgResult.ErrorMessage = error;
            }
            else
            {
                imgResult.Success = true;
                imgResult.ImagePath = path;
            }

            return imgResult;
        }

        public static void GetImageByIdBulk(uint[] imageIds, Action<List<GetImageByIdResult>> onGetImageByIdBulk)
        {
            if (onGetImageByIdBulk == null)
                return;

            ThreadPool.QueueUserWorkItem(o =>
            {
                string[] iconPaths, errorMessages;

                try
                {
                    SmartHost.Service.GetImageByIdBulk(imageIds, out iconPaths, out errorMessages);
                }
                catch (Exception error)
                {
                    // Each requested image fails with the call's error.
                    iconPaths = new string[imageIds.Length];
                    errorMessages = Array.ConvertAll(imageIds, delegate(uint id) { return error.Message; });
                }

                var imageResults = new List<GetImageByIdResult>();

                // Produces one result per returned path, in path order. After a failed call the
                // paths array is all null, so every result carries the error.
                for (var i = 0; i < iconPaths.Length; i++)
                {
                    imageResults.Add(GetImageByIdResult(iconPaths[i], errorMessages[i]));
                }

                onGetImageByIdBulk(imageResults);
            });
        }
    }

}

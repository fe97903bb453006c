/*
 * Calls the host's image-source instance methods through delegates bound by reflection, so the out
 * parameters come back as ordinary C# out arguments. The type and its static Instance are resolved
 * once, at type initialization.
 */
using System;
using System.Reflection;

namespace Talrotro.SmartClient.RemoteServices
{
    internal class ImageSourceService
    {
        private delegate void GetImageByIdDelegate(uint imageId, out string imagePath, out string errorMessage);
        private delegate void GetImageByIdBulkDelegate(uint[] imageIds, out string[] imagePaths, out string[] errorMessages);

        static object GetInstance()
        {
            return Type.InvokeMember("Instance", BindingFlags.Static |
                                                  BindingFlags.Public |
                                                  BindingFlags.GetProperty, null, null, null);
        }

        /// <summary>
        /// Must stay declared before Instance, because static initializers run in textual order and
        /// GetInstance reads this field.
        /// </summary>
        private static readonly Type Type = Type.GetType("Talrotro.SmartClient.Hosting.ImageSourceService", true);
        private static readonly object Instance = GetInstance();

        public static void GetImageById(uint imageId, out string imagePath, out string errorMessage)
        {
            // The parameter list built with MakeByRefType selects the overload whose last two
            // parameters are out strings. The method and the delegate are rebuilt on every call.
            var methodInfo = Type.GetMethod("GetImageById", BindingFlags.Public | BindingFlags.Instance, null,
                                                        new[] { typeof(uint), typeof(string).MakeByRefType(), typeof(string).MakeByRefType() }, null);

            var del = (GetImageByIdDelegate)Delegate.CreateDelegate(typeof(GetImageByIdDelegate), Instance, methodInfo);

            del(imageId, out imagePath, out errorMessage);
        }

        public static void GetImageByIdBulk(uint[] imageIds, out string[] imagePaths, out string[] errorMessages)
        {
            var methodInfo = Type.GetMethod("GetImageByIdBulk", BindingFlags.Public | BindingFlags.Instance, null,
                                                        new[] { typeof(uint[]), typeof(string[]).MakeByRefType(), typeof(string[]).MakeByRefType() }, null);

            var del = (GetImageByIdBulkDelegate)Delegate.CreateDelegate(typeof(GetImageByIdBulkDelegate), Instance, methodInfo);

            del(imageIds, out imagePaths, out errorMessages);
        }
    }
}

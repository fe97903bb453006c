// Stands in for two services of the desktop host that the library resolves by name: the image
// source (images are blank placeholder files) and the helper service that knows the proxy ports.
using System.IO;
using System.Linq;
using Talrotro.SmartClient.Util;

namespace Talrotro.SmartClient.Hosting
{
    public class ImageSourceService
    {
        private static readonly ImageSourceService _instance = new ImageSourceService();

        public static ImageSourceService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// A known id gives the path of its image and an empty error; an unknown one an empty path
        /// and an error message.
        /// </summary>
        public void GetImageById(uint imageId, out string imagePath, out string errorMessage)
        {
            imagePath = string.Empty;
            errorMessage = string.Empty;
            if (HostData.Current.Images == null || !HostData.Current.Images.Contains(imageId))
            {
                errorMessage = "Unknown image id " + imageId;
                return;
            }
            imagePath = Path.Combine(Path.GetTempPath(), "SmartClientHost", "images", imageId + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(imagePath));
            File.WriteAllBytes(imagePath, new byte[0]);
        }

        public void GetImageByIdBulk(uint[] imageIds, out string[] imagePaths, out string[] errorMessages)
        {
            imagePaths = new string[imageIds.Length];
            errorMessages = new string[imageIds.Length];
            for (int i = 0; i < imageIds.Length; i++)
                GetImageById(imageIds[i], out imagePaths[i], out errorMessages[i]);
        }
    }

    public static class WintrvHelperSvcWrapper
    {
        public static uint GetHttpProxyPort()
        {
            return ConfigSettings.Instance.HttpProxyPort;
        }

        public static uint GetHFNProxyPort()
        {
            return ConfigSettings.Instance.HFNProxyPort;
        }
    }
}

using System.Diagnostics.Contracts;
using System.IO;
using System.Xml;

namespace Talrotro.SmartClient.RemoteServices
{
    /// <summary>
    /// Excel application.
    /// </summary>
    public class ExcelApplication : SmartApplication
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelApplication" /> class.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        internal static ExcelApplication Create(object[,] data, int row)
        {
            // Factory kept internal so only this library builds instances from host data rows.
            return new ExcelApplication(data, row);
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="ExcelApplication" /> class from being created.
        /// </summary>
        private ExcelApplication(object[,] data, int row)
            : base(data, row)
        {
        }

        /// <summary>
        /// Export Excel files.
        /// </summary>
        /// <param name="version"></param>
        /// <param name="path"></param>
        public void Export(SmartVersion version, string path)
        {
            // The path is made absolute here because a relative path would be resolved against the
            // host's working directory, not the caller's.
            SmartHost.Service.Export(_id, version._id, Path.GetFullPath(path));
        }

        /// <summary>
        /// Open metadata as an XML document.
        /// </summary>
        /// <returns></returns>
        public XmlReader OpenMetadata(SmartVersion version)
        {
            // The host returns a file path rather than content, so the file must be readable from
            // this process.
            string path = SmartHost.Service.GetMetadataFile(_id, version._id);
            // The returned reader wraps an open file stream; the caller must dispose it to release
            // the file.
            return XmlReader.Create(File.OpenRead(path), new XmlReaderSettings { CloseInput = true });
        }

        /// <summary>
        /// Reports that the version has been hit through the Excel button.
        /// </summary>
        /// <param name="version">The version of the application to launch.</param>
        public void ReportHit(SmartVersion version)
        {
            // Passes the version number, not its id, because the host call takes a version string.
            SmartHost.Service.ReportExcelHit(_id, version.Number);
        }
    }
}

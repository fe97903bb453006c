using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Talrotro.SmartClient.RemoteServices.Deployment
{
    /// <summary>
    /// SOAP client of the deployment web service (SmartClient/Deployment/v_2004_07_15.asmx).
    /// MetadataCache sets Url and Proxy.
    /// </summary>
    [WebServiceBinding(Name = "DeploymentServiceSoap", Namespace = Namespace)]
    public class DeploymentService : SoapHttpClientProtocol
    {
        /// <summary>
        /// XML namespace of the service's messages and types.
        /// </summary>
        public const string Namespace = "urn:Talrotro.SmartClient.Deployment.v_2004_07_15";

        [SoapDocumentMethod(Namespace + "/GetApplicationsByType", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public BlpApplication[] GetApplicationsByType(ApplicationType type)
        {
            return (BlpApplication[])Invoke("GetApplicationsByType", new object[] { type })[0];
        }

        /// <summary>
        /// Null when no application has that ProgId.
        /// </summary>
        [SoapDocumentMethod(Namespace + "/GetAppAndVersionsByProgId", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public BlpAppVersions GetAppAndVersionsByProgId(string progId)
        {
            return (BlpAppVersions)Invoke("GetAppAndVersionsByProgId", new object[] { progId })[0];
        }

        /// <summary>
        /// Null when no application has that id.
        /// </summary>
        [SoapDocumentMethod(Namespace + "/GetAppAndVersionsByAppId", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public BlpAppVersions GetAppAndVersionsByAppId(string appId)
        {
            return (BlpAppVersions)Invoke("GetAppAndVersionsByAppId", new object[] { appId })[0];
        }
    }

    /// <summary>
    /// The numbers index SmartApplications._factories.
    /// </summary>
    [XmlType(Namespace = DeploymentService.Namespace)]
    public enum ApplicationType
    {
        Application = 0,
        Package = 2,
        ExcelApp = 3
    }

    [XmlType(Namespace = DeploymentService.Namespace)]
    public class BlpApplication
    {
        /// <summary>
        /// A Guid as a string.
        /// </summary>
        public string AppId { get; set; }
        public string Name { get; set; }
        public string ProgId { get; set; }
        public ApplicationType AppType { get; set; }
    }

    [XmlType(Namespace = DeploymentService.Namespace)]
    public class BlpVersion
    {
        /// <summary>
        /// A Guid as a string.
        /// </summary>
        public string Id { get; set; }
        public BlpVersionNumber Version { get; set; }
        public ReleaseType ReleaseType { get; set; }
    }

    [XmlType(Namespace = DeploymentService.Namespace)]
    public class BlpVersionNumber
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Private { get; set; }
    }

    [XmlType(Namespace = DeploymentService.Namespace)]
    public class BlpAppVersions
    {
        public BlpApplication Application { get; set; }
        public BlpVersion[] Versions { get; set; }
    }
}

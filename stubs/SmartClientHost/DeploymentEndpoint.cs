// Stands in for the deployment web service that the desktop host's proxy reaches: answers its
// three SOAP calls at /SmartClient/Deployment/v_2004_07_15.asmx on 127.0.0.1, also when asked
// through the secure or HFN proxy port as a proxy, from SmartClientHost.data.xml.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Talrotro.SmartClient.RemoteServices.Deployment;

namespace Talrotro.SmartClient.Hosting
{
    /// <summary>
    /// Serves the deployment calls from one HttpListener on every given port. OnRequest asks for
    /// the next request before it handles the current one, so requests can overlap, and closing the
    /// listener ends that loop. Any other path gets 404. Answer picks the call by the local name of
    /// the first body element and reads HostData.Current, so HostData.Load must have run first. Any
    /// exception, such as a bad enum name, a bad GUID or a body with no argument, comes back as a
    /// 500 SOAP fault carrying the escaped message.
    /// </summary>
    internal class DeploymentEndpoint
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Proxied requests carry another host name, so the prefix takes any host; Mono then
        /// listens on every address of this machine.
        /// </summary>
        public DeploymentEndpoint(params uint[] ports)
        {
            foreach (uint port in ports)
                _listener.Prefixes.Add("http://*:" + port + "/");
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (HttpListenerException)
            {
                return;
            }

            using (var response = context.Response)
            {
                if (!context.Request.Url.AbsolutePath.Equals("/SmartClient/Deployment/v_2004_07_15.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    response.StatusCode = 404;
                    return;
                }
                response.ContentType = "text/xml; charset=utf-8";
                try
                {
                    Answer(XDocument.Load(context.Request.InputStream), response.OutputStream);
                }
                catch (Exception error)
                {
                    response.StatusCode = 500;
                    using (var writer = new StreamWriter(response.OutputStream))
                        writer.Write("<soap:Envelope xmlns:soap='{0}'><soap:Body><soap:Fault><faultcode>soap:Server</faultcode><faultstring>{1}</faultstring></soap:Fault></soap:Body></soap:Envelope>",
                            SoapNamespace, System.Security.SecurityElement.Escape(error.Message));
                }
            }
        }

        /// <summary>
        /// The call is the first element of the body, its one argument the first element of that.
        /// </summary>
        private static void Answer(XDocument request, Stream output)
        {
            var call = request.Root.Element(XName.Get("Body", SoapNamespace)).Elements().First();
            var argument = call.Elements().First().Value;
            object result;
            switch (call.Name.LocalName)
            {
                case "GetApplicationsByType":
                    var type = (ApplicationType)Enum.Parse(typeof(ApplicationType), argument);
                    result = HostData.Current.Applications.Select(a => a.Application).Where(a => a.AppType == type).ToArray();
                    break;
                case "GetAppAndVersionsByProgId":
                    result = HostData.Current.ByProgId(argument);
                    break;
                case "GetAppAndVersionsByAppId":
                    result = HostData.Current.Applications.FirstOrDefault(a => new Guid(a.Application.AppId) == new Guid(argument));
                    break;
                default:
                    throw new InvalidOperationException("Unknown call " + call.Name.LocalName);
            }

            using (var writer = XmlWriter.Create(output))
            {
                writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                writer.WriteStartElement("soap", "Body", SoapNamespace);
                writer.WriteStartElement(call.Name.LocalName + "Response", DeploymentService.Namespace);
                if (result != null)
                    new XmlSerializer(result.GetType(), new XmlRootAttribute(call.Name.LocalName + "Result") { Namespace = DeploymentService.Namespace }).Serialize(writer, result);
                writer.WriteEndDocument();
            }
        }
    }

    /// <summary>
    /// The stand-in's data file: applications with their versions, and the known image ids.
    /// </summary>
    [XmlRoot("SmartClientHostData", Namespace = DeploymentService.Namespace)]
    public class HostData
    {
        private static readonly string _path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(HostData).Assembly.CodeBase).LocalPath), "SmartClientHost.data.xml");

        public static HostData Current { get; private set; }

        [XmlElement("App")]
        public BlpAppVersions[] Applications { get; set; }

        [XmlElement("Image")]
        public uint[] Images { get; set; }

        public static void Load()
        {
            using (var stream = File.OpenRead(_path))
                Current = (HostData)new XmlSerializer(typeof(HostData)).Deserialize(stream);
        }

        public static void Write(string path, BlpAppVersions application)
        {
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(BlpAppVersions)).Serialize(stream, application);
        }

        public BlpAppVersions ByProgId(string progId)
        {
            return Applications.FirstOrDefault(a => string.Equals(a.Application.ProgId, progId, StringComparison.OrdinalIgnoreCase));
        }

        public BlpAppVersions Find(string progId)
        {
            var application = ByProgId(progId);
            if (application == null)
                throw new ArgumentException("No application " + progId, "progId");
            return application;
        }
    }
}

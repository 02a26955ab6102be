// Stand-in for the server that hosts the SalesAnywhere web service (Service1.asmx on IIS): an HttpListener on
// 127.0.0.1 that answers SOAP 1.1 document/literal calls at /MS/Service1.asmx and serves the files the service
// writes (reports, receipts, offline bundles) as plain GETs under /MS/.
// Usage: Service1.exe PORT [DBFILE]   (DBFILE defaults to ./service1.db and is built from seed.sql if missing)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using SalesAnywhere.Droid.localhost;

namespace SalesAnywhere.Service1StandIn
{
    static class Program
    {
        const string Ns = "http://tempuri.org/";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        class Operation
        {
            public XmlSerializer Request, Response;
            public ParameterInfo[] Parameters;
            public bool HasResult;
        }

        static readonly Dictionary<string, Operation> operations = new Dictionary<string, Operation>();

        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Service1.exe PORT [DBFILE]");
                return 2;
            }
            string dbFile = Path.GetFullPath(args.Length > 1 ? args[1] : "service1.db");
            var service = new Service(dbFile, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.sql"));
            BuildOperations();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/MS/");
            listener.Start();
            Console.WriteLine("Service1 stand-in on http://127.0.0.1:" + port + "/MS/Service1.asmx, data " + dbFile);
            // Requests are served one after another on this one thread, so a slow call holds up
            // all the others, unlike IIS, which serves requests to the service concurrently.
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    string path = context.Request.Url.AbsolutePath;
                    if (context.Request.HttpMethod == "POST" && path.Equals("/MS/Service1.asmx", StringComparison.OrdinalIgnoreCase))
                        Soap(context, service);
                    else if (context.Request.HttpMethod == "GET")
                        SendFile(context, service.FilesRoot, Uri.UnescapeDataString(path.Substring("/MS/".Length)));
                    else
                        context.Response.StatusCode = 404;
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    try { context.Response.Close(); } catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// The request and response shapes come from the app's own proxy methods, imported the way
        /// SoapHttpClientProtocol imports them (wrapped; the result element is NameResult).
        /// </summary>
        static void BuildOperations()
        {
            var importer = new XmlReflectionImporter();
            var mappings = new List<XmlMembersMapping>();
            var methods = typeof(Service1).GetMethods().Where(m => m.GetCustomAttribute<SoapDocumentMethodAttribute>() != null).ToList();
            foreach (var method in methods)
            {
                var inputs = method.GetParameters().Select(p => new XmlReflectionMember { MemberName = p.Name, MemberType = p.ParameterType }).ToArray();
                var outputs = method.ReturnType == typeof(void) ? new XmlReflectionMember[0]
                    : new[] { new XmlReflectionMember { MemberName = method.Name + "Result", MemberType = method.ReturnType } };
                var request = importer.ImportMembersMapping(method.Name, Ns, inputs, true);
                var response = importer.ImportMembersMapping(method.Name + "Response", Ns, outputs, true);
                request.SetKey(method.Name + ":Request");
                response.SetKey(method.Name + ":Response");
                mappings.Add(request);
                mappings.Add(response);
            }
            var serializers = XmlSerializer.FromMappings(mappings.ToArray());
            for (int i = 0; i < methods.Count; i++)
                operations[methods[i].Name] = new Operation
                {
                    Request = serializers[2 * i],
                    Response = serializers[2 * i + 1],
                    Parameters = methods[i].GetParameters(),
                    HasResult = methods[i].ReturnType != typeof(void)
                };
        }

        static void Soap(HttpListenerContext context, Service service)
        {
            var envelope = new XmlDocument();
            envelope.Load(context.Request.InputStream);
            var names = new XmlNamespaceManager(envelope.NameTable);
            names.AddNamespace("soap", SoapNs);
            // The operation is picked by the local name of the body's first element, and the
            // SOAPAction header is never read, unlike ASMX, which by default routes a call on that
            // header.
            var call = envelope.SelectSingleNode("/soap:Envelope/soap:Body/*", names) as XmlElement;
            var header = envelope.SelectSingleNode("/soap:Envelope/soap:Header/*[local-name()='AuthHeader']", names) as XmlElement;
            string name = call == null ? "" : call.LocalName;
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + name);

            byte[] reply;
            try
            {
                Operation operation;
                if (!operations.TryGetValue(name, out operation))
                    throw new SoapException("Unknown operation " + name, SoapException.ClientFaultCode);
                var args = (object[])operation.Request.Deserialize(new XmlNodeReader(call));
                for (int i = 0; i < args.Length; i++)
                    if (args[i] == null && operation.Parameters[i].ParameterType.IsValueType)
                        args[i] = Activator.CreateInstance(operation.Parameters[i].ParameterType);
                var implementation = typeof(Service).GetMethod(name);
                if (implementation == null)
                    throw new SoapException(name + ": not implemented yet", SoapException.ServerFaultCode);
                service.Auth = header == null ? null : new AuthHeader { User = Child(header, "User"), Key = Child(header, "Key"), UUID = Child(header, "UUID") };
                object result;
                try
                {
                    result = implementation.Invoke(service, args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
                reply = Envelope(w => operation.Response.Serialize(w, operation.HasResult ? new[] { result } : new object[0]));
            }
            catch (Exception e)
            {
                Console.WriteLine("  fault: " + e.Message);
                var code = e is SoapException ? ((SoapException)e).Code : SoapException.ServerFaultCode;
                // A fault carries the exception's own message as faultstring. ASMX keeps a
                // SoapException's message as it is, but it wraps any other exception as "Server
                // was unable to process request. --->" followed by that exception's message.
                reply = Envelope(w =>
                {
                    w.WriteStartElement("soap", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "soap:" + code.Name);
                    w.WriteElementString("faultstring", e.Message);
                    w.WriteElementString("detail", "");
                    w.WriteEndElement();
                });
                context.Response.StatusCode = 500;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
        }

        static string Child(XmlElement parent, string name)
        {
            var node = parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
            return node == null ? null : node.InnerText;
        }

        static byte[] Envelope(Action<XmlWriter> body)
        {
            var stream = new MemoryStream();
            using (var w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartDocument();
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                w.WriteStartElement("soap", "Body", SoapNs);
                body(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return stream.ToArray();
        }

        static void SendFile(HttpListenerContext context, string root, string relative)
        {
            string full = Path.GetFullPath(Path.Combine(root, relative));
            if (!full.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(full))
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(full);
            switch (Path.GetExtension(full).ToLowerInvariant())
            {
                case ".pdf": context.Response.ContentType = "application/pdf"; break;
                case ".bmp": context.Response.ContentType = "image/bmp"; break;
                case ".zip": context.Response.ContentType = "application/zip"; break;
                case ".png": context.Response.ContentType = "image/png"; break;
                // A file with any other extension is served as application/octet-stream, whereas
                // IIS by default answers 404 for an extension it has no MIME mapping for.
                default: context.Response.ContentType = "application/octet-stream"; break;
            }
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}

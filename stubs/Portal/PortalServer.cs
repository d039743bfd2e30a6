// Stand-in for the online portal's SOAP web services (the servers behind EvvoVan's 11 portal clients).
// A plain SOAP 1.1 responder on 127.0.0.1: it reads the SOAPAction, finds the operation in EvvoVan's
// service contracts, reads the request with the contract's own types and answers with the response type.
// The answers come from PortalStore; the activation portal always refuses. Videos are served by VideoFiles,
// the update check by UpdateService and error reports by ReportService.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace Stubs.Portal
{
    public class PortalServer : IDisposable
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        private class Operation
        {
            public string Portal;
            public string Name;
            public string ContractNamespace;
            public Type RequestType;
            public Type ResponseType;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Operation> operations = new Dictionary<string, Operation>();
        private readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();
        private Thread thread;

        public PortalStore Store { get; } = new PortalStore();

        /// <summary>The update server beside the portal (under update/).</summary>
        public UpdateService Updates { get; } = new UpdateService();

        /// <summary>The error report service on the same host.</summary>
        public ReportService Reports { get; } = new ReportService();

        /// <summary>Base address, e.g. http://127.0.0.1:port/ (every path answers; the SOAPAction picks the operation).</summary>
        public string BaseAddress { get; private set; }

        public PortalServer()
        {
            foreach (Type t in typeof(EvvoVan.Sync.SyncPortalSoap).Assembly.GetTypes())
            {
                ServiceContractAttribute sc = t.GetCustomAttribute<ServiceContractAttribute>();
                if (!t.IsInterface || sc == null)
                    continue;
                foreach (MethodInfo m in t.GetMethods())
                {
                    OperationContractAttribute oc = m.GetCustomAttribute<OperationContractAttribute>();
                    if (oc == null || !m.Name.StartsWith("Begin"))
                        continue;
                    string name = m.Name.Substring(5);
                    operations[oc.Action] = new Operation
                    {
                        Portal = t.Name,
                        Name = name,
                        ContractNamespace = sc.Namespace,
                        RequestType = m.GetParameters()[0].ParameterType,
                        ResponseType = t.GetMethod("End" + name).ReturnType
                    };
                }
            }
        }

        /// <summary>Starts on the port given, or on a free one (0).</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = "http://127.0.0.1:" + port + "/";
            Store.VideoAddress = BaseAddress + "rlv/";
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            thread = new Thread(Run) { IsBackground = true, Name = "PortalServer" };
            thread.Start();
        }

        /// <summary>Address for one portal, e.g. Address("syncportal.asmx").</summary>
        public System.ServiceModel.EndpointAddress Address(string path)
        {
            return new System.ServiceModel.EndpointAddress(BaseAddress + path);
        }

        private void Run()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        private XmlSerializer Serializer(Type type, string element, string ns)
        {
            string key = type.FullName + "|" + element + "|" + ns;
            lock (serializers)
            {
                if (!serializers.TryGetValue(key, out XmlSerializer s))
                {
                    s = new XmlSerializer(type, new XmlRootAttribute(element) { Namespace = ns });
                    serializers[key] = s;
                }
                return s;
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            try
            {
                if (Updates.Answer(ctx, BaseAddress))
                    return;
                if (VideoFiles.Serve(ctx, Store.RLVFolder))
                    return;
                string action = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
                if (Reports.Answer(action, ctx))
                    return;
                if (!operations.TryGetValue(action, out Operation op))
                {
                    ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                    return;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(ctx.Request.InputStream);
                XmlElement body = doc.DocumentElement.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == "Body");
                XmlElement wrapper = body.ChildNodes.OfType<XmlElement>().First();
                XmlElement reqElement = wrapper.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                object request = reqElement == null ? null
                    : Serializer(op.RequestType, reqElement.LocalName, reqElement.NamespaceURI).Deserialize(new XmlNodeReader(reqElement));

                object response = Store.Handle(op.Portal, op.Name, request, op.ResponseType);

                MemoryStream ms = new MemoryStream();
                using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) }))
                {
                    w.WriteStartElement("s", "Envelope", SoapNs);
                    w.WriteStartElement("s", "Body", SoapNs);
                    w.WriteStartElement(op.Name + "Response", op.ContractNamespace);
                    Serializer(op.ResponseType, op.Name + "Result", op.ContractNamespace).Serialize(w, response);
                    w.WriteEndElement();
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                byte[] bytes = ms.ToArray();
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                try
                {
                    ctx.Response.StatusCode = 500;
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}

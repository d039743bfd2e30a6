// Stand-in for the error report web service (ReportService.asmx, the server behind ELLATOR's ReportServiceSoapClient).
// Its one operation, reportProblem, keeps the report it was sent (the report element as the client wrote it),
// prints its program and the type and message of each exception in it, and answers the empty reportProblemResponse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Stubs.Portal
{
    public class ReportService
    {
        public const string Namespace = "http://reports.example/ErrorReport";

        private readonly List<XElement> reports = new List<XElement>();

        /// <summary>The reports received so far, oldest first.</summary>
        public XElement[] Reports
        {
            get { lock (reports) return reports.ToArray(); }
        }

        /// <summary>Answers the request when its SOAPAction is reportProblem; false for any other.</summary>
        internal bool Answer(string action, HttpListenerContext ctx)
        {
            if (action != Namespace + "/reportProblem")
                return false;
            XElement report = XDocument.Load(ctx.Request.InputStream).Descendants(XName.Get("report", Namespace)).FirstOrDefault();
            if (report != null)
            {
                lock (reports)
                    reports.Add(report);
                XNamespace ns = Namespace;
                XElement app = report.Element(ns + "Application");
                Console.WriteLine("report from " + (string)app?.Element(ns + "Name") + " " + (string)app?.Element(ns + "Version") + ":");
                for (XElement e = report.Element(ns + "Exception"); e != null && e.HasElements; e = e.Element(ns + "InnerException"))
                    Console.WriteLine("    " + (string)e.Element(ns + "ExceptionType") + ": " + (string)e.Element(ns + "Message"));
            }
            byte[] bytes = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                "<reportProblemResponse xmlns=\"" + Namespace + "\"/></s:Body></s:Envelope>");
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
            return true;
        }
    }
}

/*
 * Defines the data contracts of an error report and a SOAP client that sends one. A Report bundles
 * the application, the environment, an exception chain, the loaded assemblies and a trace text.
 * reportProblem wraps the report in a request message and sends it over the channel synchronously,
 * discarding the empty response. The client's address and binding security follow from the
 * configured portal address at construction.
 */
namespace GARVATRO.ErrorReport {
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel;

    [DataContract(Namespace="http://reports.example/ErrorReport")]
    public class Report {
        /// <summary>
        /// Order fixes the sequence in which members are written into the serialized message.
        /// </summary>
        [DataMember(Order=0)] public AppInfo Application { get; set; }
        [DataMember(Order=1)] public DateTime ProblemDate { get; set; }
        [DataMember(Order=2)] public EnvironmentInfo Environment { get; set; }
        [DataMember(Order=3)] public ExceptionInfo Exception { get; set; }
        [DataMember(Order=4)] public List<AssemblyInfo> LoadedAssemblies { get; set; }
        [DataMember(Order=5)] public string Trace { get; set; }
    }

    [DataContract(Namespace="http://reports.example/ErrorReport")]
    public class AppInfo {
        [DataMember(Order=0)] public string Name { get; set; }
        [DataMember(Order=1)] public string Filename { get; set; }
        [DataMember(Order=2)] public string Version { get; set; }
    }

    [DataContract(Namespace="http://reports.example/ErrorReport")]
    public class EnvironmentInfo {
        [DataMember(Order=0)] public string CLRVersion { get; set; }
        [DataMember(Order=1)] public int CPUCount { get; set; }
        [DataMember(Order=2)] public string MachineName { get; set; }
        [DataMember(Order=3)] public bool OS64Bit { get; set; }
        [DataMember(Order=4)] public string OSVersion { get; set; }
        [DataMember(Order=5)] public int SysPageSize { get; set; }
        [DataMember(Order=6)] public int SystemRuntime { get; set; }
        [DataMember(Order=7)] public string UserDomain { get; set; }
        [DataMember(Order=8)] public string Username { get; set; }
        [DataMember(Order=9)] public long WorkingSet { get; set; }
    }

    [DataContract(Namespace="http://reports.example/ErrorReport")]
    public class ExceptionInfo {
        [DataMember(Order=0)] public string ExceptionType { get; set; }
        [DataMember(Order=1)] public string Message { get; set; }
        [DataMember(Order=2)] public string StackTrace { get; set; }
        [DataMember(Order=3)] public string Source { get; set; }
        [DataMember(Order=4)] public string TargetSite { get; set; }
        [DataMember(Order=5)] public string ArgumentExceptionParamName { get; set; }
        /// <summary>
        /// The exception's Data entries as key/value text pairs.
        /// </summary>
        [DataMember(Order=6)] public List<ExceptionData> Data { get; set; }
        /// <summary>
        /// Nested to carry the inner exception chain, one ExceptionInfo per level, until a level
        /// has none.
        /// </summary>
        [DataMember(Order=7)] public ExceptionInfo InnerException { get; set; }
    }

    [DataContract(Namespace="http://reports.example/ErrorReport")]
    public class ExceptionData {
        [DataMember(Order=0)] public string Key { get; set; }
        [DataMember(Order=1)] public string Value { get; set; }
    }

    [DataContract(Namespace="http://reports.example/ErrorReport")]
    public class AssemblyInfo {
        [DataMember(Order=0)] public string FullName { get; set; }
        [DataMember(Order=1)] public bool GAC { get; set; }
        [DataMember(Order=2)] public string CLRVersion { get; set; }
        [DataMember(Order=3)] public string Codebase { get; set; }
    }

    /// <summary>
    /// IsWrapped=false puts the body member directly into the SOAP body as the element named
    /// reportProblem, with no extra wrapper element.
    /// </summary>
    [MessageContract(IsWrapped=false)]
    public class reportProblemRequest {
        [MessageBodyMember(Name="reportProblem", Namespace="http://reports.example/ErrorReport", Order=0)]
        public reportProblemRequestBody Body;

        public reportProblemRequest() {
        }

        public reportProblemRequest(reportProblemRequestBody Body) {
            this.Body = Body;
        }
    }

    [DataContract(Namespace="http://reports.example/ErrorReport")]
    public class reportProblemRequestBody {
        /// <summary>
        /// EmitDefaultValue=false leaves the element out of the message when report is null.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public Report report;
    }

    [MessageContract(IsWrapped=false)]
    public class reportProblemResponse {
        [MessageBodyMember(Name="reportProblemResponse", Namespace="http://reports.example/ErrorReport", Order=0)]
        public reportProblemResponseBody Body;
    }

    /// <summary>
    /// Has no members, so a successful call brings back no data.
    /// </summary>
    [DataContract]
    public class reportProblemResponseBody {
    }

    /// <summary>
    /// Client of the report web service. The parameterless constructor takes its address from the
    /// settings as the portal clients do: ReportService.asmx on the host of Config.PortalAddress;
    /// without one no report is sent.
    /// </summary>
    public class ReportServiceSoapClient : ClientBase<ReportServiceSoap>, ReportServiceSoap {
        public static string EndpointAddress {
            get {
                // A slash is added only when the configured address lacks one, so an address with
                // or without a trailing slash gives the same service path.
                string address = GARVATRO.DataModel.Config.Instance.PortalAddress;
                return address + (address.EndsWith("/") ? "" : "/") + "ReportService.asmx";
            }
        }

        /// <summary>
        /// The scheme decides the binding: an https address uses transport security and any other
        /// uses none. The address is read from the settings twice, once for each argument.
        /// </summary>
        public ReportServiceSoapClient() :
                base(new BasicHttpBinding(EndpointAddress.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None), new System.ServiceModel.EndpointAddress(EndpointAddress)) {
        }

        /// <summary>
        /// For callers that supply their own binding and address.
        /// </summary>
        public ReportServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// Explicit interface member that forwards the message to the channel created by
        /// ClientBase.
        /// </summary>
        reportProblemResponse ReportServiceSoap.reportProblem(reportProblemRequest request) {
            return Channel.reportProblem(request);
        }

        /// <summary>
        /// Builds the request around report and calls the interface member. The response is
        /// discarded.
        /// </summary>
        public void reportProblem(Report report) {
            reportProblemRequest inValue = new reportProblemRequest();
            inValue.Body = new reportProblemRequestBody();
            inValue.Body.report = report;
            ((ReportServiceSoap)this).reportProblem(inValue);
        }

        /// <summary>
        /// Asynchronous form, also forwarded to the channel unchanged.
        /// </summary>
        System.Threading.Tasks.Task<reportProblemResponse> ReportServiceSoap.reportProblemAsync(reportProblemRequest request) {
            return Channel.reportProblemAsync(request);
        }
    }
}

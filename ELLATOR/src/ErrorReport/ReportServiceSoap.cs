namespace GARVATRO.ErrorReport {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://reports.example/ErrorReport", ConfigurationName="ErrorReport.ReportServiceSoap")]
    public interface ReportServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://reports.example/ErrorReport/reportProblem", ReplyAction="*")]
        reportProblemResponse reportProblem(reportProblemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://reports.example/ErrorReport/reportProblem", ReplyAction="*")]
        System.Threading.Tasks.Task<reportProblemResponse> reportProblemAsync(reportProblemRequest request);
    }
}

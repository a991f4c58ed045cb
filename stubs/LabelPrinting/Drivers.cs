// Stand-in for the maker's label printing engine (CylaLia.LabelPrinting.Drivers), which is outside this
// project: the driver contract and the order types, with only the members that this project calls.
using System.Collections.Generic;

namespace CylaLia.LabelPrinting.Drivers
{
    public interface IDriverProperty
    {
        string ParameterName { get; }
        object Value { get; set; }
        object ItemSourceValue { get; set; }
    }

    public interface IDriver
    {
        string DriverName { get; }
        string TestReportFile { get; }
        IList<IDriverProperty> DriverSettings { get; }
        PrintResult Print(Report report, RunParameters parameters);
        PrintResult Print(Report report, RunParameters parameters, IList<IDriverProperty> settings);
        PrintResult Print(Report report, RunParameters parameters, List<KeyValuePair<string, string>> reportParameters, string connection);
    }

    /// <summary>An order's _Rep.dat: ReportFile holds the bytes of the report file's name.</summary>
    public class Report
    {
        public byte[] ReportFile { get; set; }
        public string ReportName { get; set; }
    }

    /// <summary>An order's _Run.da1.</summary>
    public class RunParameters
    {
        public long RequestId { get; set; }
        public string PrinterCode { get; set; }
        public string TemplateCode { get; set; }
        public string StringPar1 { get; set; }
    }

    public class PrintResult
    {
        public bool Sucess { get; private set; } = true;

        public void AddError(int code, string message) => Sucess = false;
    }
}

// Stand-in printer driver (a printer is a device): each print is written to a new file in the folder
// that its OutputFolder setting names, holding what the driver received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CylaLia.LabelPrinting.Drivers.FilePrinter
{
    public class FilePrinterDriver : IDriver
    {
        private class Setting : IDriverProperty
        {
            public string ParameterName { get; set; }
            public object Value { get; set; }
            public object ItemSourceValue { get; set; }
        }

        public string DriverName => "FilePrinterDriver";

        public string TestReportFile => "FilePrinterTest.rpt";

        public IList<IDriverProperty> DriverSettings { get; } = new List<IDriverProperty>
        {
            new Setting { ParameterName = "OutputFolder", Value = "" },
            new Setting { ParameterName = "PhysicalName", Value = "" },
        };

        public PrintResult Print(Report report, RunParameters parameters) => Print(report, parameters, DriverSettings);

        public PrintResult Print(Report report, RunParameters parameters, IList<IDriverProperty> settings)
            => Write(report, parameters, settings, new List<KeyValuePair<string, string>>(), null);

        public PrintResult Print(Report report, RunParameters parameters, List<KeyValuePair<string, string>> reportParameters, string connection)
            => Write(report, parameters, DriverSettings, reportParameters, connection);

        private static PrintResult Write(Report report, RunParameters parameters, IList<IDriverProperty> settings, List<KeyValuePair<string, string>> reportParameters, string connection)
        {
            var result = new PrintResult();
            try
            {
                var reportFile = Encoding.UTF8.GetString(report.ReportFile);
                if (!File.Exists(reportFile))
                    throw new FileNotFoundException("Report file not found", reportFile);
                var folder = Convert.ToString(settings.First(s => s.ParameterName == "OutputFolder").Value);
                Directory.CreateDirectory(folder);
                var lines = new List<string>
                {
                    "PrinterCode=" + parameters.PrinterCode,
                    "RequestId=" + parameters.RequestId,
                    "TemplateCode=" + parameters.TemplateCode,
                    "StringPar1=" + parameters.StringPar1,
                    "ReportFile=" + reportFile,
                    "ReportName=" + report.ReportName,
                };
                lines.AddRange(reportParameters.Select(p => "Parameter " + p.Key + "=" + p.Value));
                if (connection != null)
                    lines.Add("Connection=" + connection);
                File.WriteAllLines(Path.Combine(folder, parameters.RequestId + "_" + Guid.NewGuid().ToString("N") + ".txt"), lines);
            }
            catch (Exception ex)
            {
                result.AddError(1, ex.Message);
            }
            return result;
        }
    }
}

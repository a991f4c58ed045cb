/*
 * Carries one print job, or one failure, to PrintingManager.SetToPrint: the template and printer
 * codes, the Report, the RunParameters, and optionally report parameters with a connection string.
 * Each constructor sets only the fields it takes and leaves the rest null or false. The two error
 * constructors set Error to true and store the message.
 */
using System.Collections.Generic;

namespace CylaLia.LabelPrintingProxy.Core
{
    public class Result
    {
        public string TemplateCode;
        public string PrinterCode;
        public LabelPrinting.Drivers.Report ReportFile;
        public bool Error;
        public string ErrorMessage;
        public LabelPrinting.Drivers.RunParameters RunParameters;
        public string Connection;
        public List<KeyValuePair<string, string>> ReportParameters;

        public Result(string printer, LabelPrinting.Drivers.Report report)
        {
            PrinterCode = printer;
            ReportFile = report;
        }

        public Result(string templatecode, string printer, LabelPrinting.Drivers.Report report, LabelPrinting.Drivers.RunParameters rp)
        {
            TemplateCode = templatecode;
            PrinterCode = printer;
            ReportFile = report;
            RunParameters = rp;
        }

        /// <summary>
        /// This is the only constructor that sets ReportParameters and Connection, which SetToPrint
        /// needs, both non-empty, to use the report-parameter print path.
        /// </summary>
        public Result(string templatecode, string printer, LabelPrinting.Drivers.Report report, LabelPrinting.Drivers.RunParameters rp, List<KeyValuePair<string, string>> repPar, string conn)
        {
            TemplateCode = templatecode;
            PrinterCode = printer;
            ReportFile = report;
            RunParameters = rp;
            ReportParameters = repPar;
            Connection = conn;
        }

        public Result(string errormessage)
        {
            Error = true;
            ErrorMessage = errormessage;
        }

        public Result(string errormessage, LabelPrinting.Drivers.RunParameters rp)
        {
            Error = true;
            ErrorMessage = errormessage;
            RunParameters = rp;
        }

        public Result()
        {
        }
    }
}

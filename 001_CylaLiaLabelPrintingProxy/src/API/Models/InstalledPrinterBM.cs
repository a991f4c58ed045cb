/*
 * Wraps one label driver for one configured printer and routes print requests to it. AssignADriver
 * stores the driver and copies configured values onto the driver's matching settings. Each Print
 * overload returns an error if there is no driver, logs the report path held in the Report bytes,
 * and then calls the driver. On the plain overload, a RunParameters.RequestId of -1 triggers a
 * test print built from the driver's own test report. The report-parameter overload decrypts the
 * connection text before handing it on.
 */
using CylaLia.LabelPrintingProxy.Core;
using CylaLia.LabelPrintingProxy.Core.tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CylaLia.LabelPrintingProxy.API.Models
{
    public class InstalledPrinterBM
    {
        /// <summary>
        /// Null until AssignADriver runs. Both Print overloads check for null and return error 1
        /// instead of calling it.
        /// </summary>
        private LabelPrinting.Drivers.IDriver driver;

        /// <summary>
        /// Builds a fresh wrapper around the same driver and prints the driver's test report. The
        /// Report bytes hold the UTF-8 path rather than the file contents, matching how Print
        /// decodes them. With DriversPath C:\App\Drivers, the path becomes C:\App\Reports plus
        /// TestReportFile. Exceptions from the driver come back as a PrintResult with error 1.
        /// </summary>
        private LabelPrinting.Drivers.PrintResult ExecTestPrinter(string PrinterCode, object p)
        {
            InstalledPrinterBM printer = new InstalledPrinterBM();
            printer.AssignADriver(driver, null);

            var parameters = new LabelPrinting.Drivers.RunParameters
            {
                PrinterCode = PrinterCode,
                StringPar1 = "Test"
            };

            string DriversPath = Path.Combine(Directory.GetParent(LabelPrinting.Core.SingletonBaseClass<LabelPrinting.API.DriverManager>.Instance.DriversPath).FullName, "Reports");
            var file = System.Text.Encoding.UTF8.GetBytes(Path.Combine(DriversPath, driver.TestReportFile));

            var reportFile = new LabelPrinting.Drivers.Report
            {
                ReportFile = file,
                ReportName = "TestReport"
            };

            try
            {
                // Passing the driver's own DriverSettings makes Print take the driver call that
                // includes a settings list.
                return printer.Print(PrinterCode, parameters, reportFile, driver.DriverSettings);
            }
            catch (Exception ex)
            {
                var result = new LabelPrinting.Drivers.PrintResult();
                result.AddError(1, ex.Message);
                return result;
            }
        }

        /// <summary>
        /// A null dpList selects the two-argument driver call; a non-null list is passed through to
        /// the overload that also takes settings.
        /// </summary>
        public LabelPrinting.Drivers.PrintResult Print(string printercode, LabelPrinting.Drivers.RunParameters parameters, LabelPrinting.Drivers.Report reportfile, IList<LabelPrinting.Drivers.IDriverProperty> dpList = null)
        {
                if (driver == null)
                {
                    LabelPrinting.Drivers.PrintResult result = new LabelPrinting.Drivers.PrintResult();
                    result.AddError(1, "Driver not found");
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace("Driver not found");
                    return result;
                }

                // ReportFile holds the UTF-8 bytes of a file path, decoded here only for the trace
                // line. A null ReportFile makes GetString throw before the driver is reached.
                var reportPath = System.Text.Encoding.UTF8.GetString(reportfile.ReportFile);

                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace($"Execute Driver.Print. Report file: {reportPath}, Printer: {printercode}, FileExists {File.Exists(reportPath)}");

                // -1 marks a test request. The test print uses parameters.PrinterCode, which
                // PrintingManager has already replaced with the physical name.
                if (parameters.RequestId == -1)
                {
                    return ExecTestPrinter(parameters.PrinterCode, null);
                }

                if (dpList == null)
                    return driver.Print(reportfile, parameters);
                return driver.Print(reportfile, parameters, dpList);
           
        }

        /// <summary>
        /// This overload has no test-print check, so a RequestId of -1 goes to the driver like any
        /// other request.
        /// </summary>
        public LabelPrinting.Drivers.PrintResult Print(string printercode, LabelPrinting.Drivers.RunParameters parameters, LabelPrinting.Drivers.Report reportfile, List<KeyValuePair<string, string>> repParameters, string connection)
        {
            if (driver == null)
            {
                LabelPrinting.Drivers.PrintResult result = new LabelPrinting.Drivers.PrintResult();
                result.AddError(1, "Driver not found");
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace("Driver not found");
                return result;
            }

            var reportPath = System.Text.Encoding.UTF8.GetString(reportfile.ReportFile);

            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace($"Execute Driver.Print. SAP Report file: {reportPath}, Printer: {printercode}, FileExists {File.Exists(reportPath)}");

            // The connection must be in the Base64 form CryptorEngine produces. Malformed input
            // makes Decrypt throw, and the exception reaches the catch in
            // PrintingManager.SetToPrint through the faulted task.
            var conn = License.Data.Tools.CryptorEngine.Decrypt(connection, "", true);

            return driver.Print(reportfile, parameters, repParameters, conn);
        }

        /// <summary>
        /// The driver reference is stored first, so it is kept even if applying the settings
        /// throws. Settings are matched by ParameterName, ignoring case under the current culture,
        /// and keys with no match are skipped. Example: {"darkness": 20} sets the value of a
        /// setting named Darkness.
        /// </summary>
        public void AssignADriver(LabelPrinting.Drivers.IDriver driver, Dictionary<string, object> driverSettings = null)
        {
            this.driver = driver;

            if (driverSettings != null)
            {
                foreach (var pair in driverSettings)
                {
                    var driverProperty = this.driver.DriverSettings.FirstOrDefault(k => k.ParameterName.Equals(pair.Key, StringComparison.CurrentCultureIgnoreCase));
                    if (driverProperty != null)
                        driverProperty.Value = pair.Value;
                }
            }
        }
    }
}

/*
 * Loads the configured label printers into thread-safe lookups and sends print jobs to them in
 * parallel. The constructor turns the configuration tuples into PrinterConfig entries and resolves
 * each driver by file name through the shared DriverManager. It then stores an InstalledPrinterBM
 * under the printer code, along with a map from code to physical name. SetToPrint runs one task
 * per Result; each task looks up the printer, puts the physical name into the run parameters and
 * calls the matching Print overload. Most failures are logged and turned into PrintResult errors
 * rather than thrown.
 */
using CylaLia.LabelPrintingProxy.API.Models;
using CylaLia.LabelPrintingProxy.Core;
using CylaLia.LabelPrintingProxy.Core.tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.LabelPrintingProxy.API.Managers.Print_Managers
{
    public class PrintingManager
    {
        private SystemPrinters systemPrinters;
        /// <summary>
        /// Keyed by printer code. It holds one InstalledPrinterBM for each configured code,
        /// including printers whose driver lookup threw; their driver stays null, so Print reports
        /// "Driver not found".
        /// </summary>
        private ConcurrentDictionary<string, InstalledPrinterBM> Printers;
        /// <summary>
        /// Maps the same printer codes to physical printer names. It is filled alongside Printers,
        /// so the two maps always hold the same set of codes.
        /// </summary>
        private ConcurrentDictionary<string, string> PrinterCodeToName;
        /// <summary>
        /// Folder under the machine-wide application data root (C:\ProgramData on a default Windows
        /// install), which the constructor creates if it is missing.
        /// </summary>
        public string ConfDirectoryPathConfig => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\CylaLia\CT Label Proxy Printing" + @"\Config";
        /// <summary>
        /// Static path to a separate folder under the same root. It ends in a backslash, so a file
        /// name can be appended directly.
        /// </summary>
        public static string ConfDirectoryPath => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\CylaLia\WeightScaleConfig" + @"\";

        /// <summary>
        /// Copies each (code, physical name, driver file name, settings) tuple into a
        /// PrinterConfig. A null list or a null tuple throws inside the try; the error is logged
        /// and the entries built so far are returned, so the caller gets an empty or partial list
        /// instead of an exception.
        /// </summary>
        private List<PrinterConfig> GetPrintersFromConfig(List<Tuple<string, string, string, Dictionary<string, object>>> printers)
        {
            var printerConfigs = new List<PrinterConfig>();

            try
            {
                foreach (var t in printers)
                {
                    // Item4 replaces the empty dictionary that PrinterConfig's constructor
                    // creates, so parameters can end up null; AssignADriver skips null settings.
                    printerConfigs.Add(new PrinterConfig()
                    {
                        PrinterCode = t.Item1,
                        PhysicalName = t.Item2,
                        PrinterDriverName = t.Item3,
                        parameters = t.Item4,
                    });
                }
            }
            catch (Exception ex)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex), "An error ocurred while getting printers from config");
            }

            return printerConfigs;
        }

        /// <summary>
        /// Each loading step has its own catch, so a bad driver affects only that printer. An error
        /// elsewhere in the outer block stops the remaining printers from loading, and the
        /// constructor still returns.
        /// </summary>
        public PrintingManager(List<Tuple<string, string, string, Dictionary<string, object>>> printerConf)
        {
            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Info("Hello, this is printing proxy manager here");
            // Create does nothing when the folder already exists. It runs outside the try, so an
            // access error here escapes the constructor.
            new DirectoryInfo(ConfDirectoryPathConfig).Create();
            try
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Initializing System Printers...", "SysPrinters Init"));
                systemPrinters = new SystemPrinters();
                try
                {
                    // A failure here is logged, and loading continues with the configured
                    // printers.
                    systemPrinters.InitializeSystemPrinters();
                }
                catch (Exception ex)
                {
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, "An error ocurred while initializing system printers"));
                }
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Initializing Drivers and Printers...", "Driver Init"));

                Printers = new ConcurrentDictionary<string, InstalledPrinterBM>();
                PrinterCodeToName = new ConcurrentDictionary<string, string>();

                var printers = GetPrintersFromConfig(printerConf);
                foreach (var printer in printers)
                {
                    InstalledPrinterBM temp = new InstalledPrinterBM();
                    try
                    {
                        // The driver is fetched by its file name and then given this printer's
                        // settings. If the lookup throws, the printer is still registered below,
                        // with no driver.
                        temp.AssignADriver(LabelPrinting.Core.SingletonBaseClass<LabelPrinting.API.DriverManager>.Instance.GetDriverFromFilename(printer.PrinterDriverName), printer.parameters);
                    }
                    catch (Exception ex)
                    {
                        SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, "An error ocurred while loading the driver of printer " + printer.PrinterCode));
                    }
                    // TryAdd keeps the first entry for a code. A later config entry with the same
                    // code is dropped from both maps without being logged.
                    Printers.TryAdd(printer.PrinterCode, temp);
                    PrinterCodeToName.TryAdd(printer.PrinterCode, printer.PhysicalName);
                }
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Drivers and Printers Initialized", "Driver Exec"));
            }
            catch (Exception ex)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex), "An error ocurred while initializing printers");
            }
        }

        public ConcurrentDictionary<string, InstalledPrinterBM> InstalledPrinters { get { return Printers; } }

        /// <summary>
        /// Runs every Result concurrently and returns one PrintResult per item, in completion order
        /// rather than input order. Example: for three Results where the second names an unknown
        /// code, the list holds two driver results and one "Printer not found" error, in whatever
        /// order they finished.
        /// </summary>
        public List<LabelPrinting.Drivers.PrintResult> SetToPrint(IList<Result> result)
        {
            var printerResults = new List<LabelPrinting.Drivers.PrintResult>();

            // Each iteration blocks its worker on job.Wait, so the parallelism comes from
            // Parallel.ForEach itself; Task.Run in GetPrintTask only moves the work to another
            // pool thread.
            Parallel.ForEach(result, (i) =>
            {
                try
                {
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace($"Start print task for printer {i.PrinterCode}");
                    Task<LabelPrinting.Drivers.PrintResult> job;
                    // The report-parameter path needs both a non-empty parameter list and a
                    // connection string. If either is missing, the item falls back to the plain
                    // overload and whichever of the two was supplied is ignored.
                    if (i.ReportParameters != null && i.ReportParameters.Count > 0 && !string.IsNullOrEmpty(i.Connection))
                    {
                        job = GetPrintTask(i.PrinterCode, i.RunParameters, i.ReportFile, i.ReportParameters, i.Connection);
                    }
                    else
                    {
                        job = GetPrintTask(i.PrinterCode, i.RunParameters, i.ReportFile);
                    }
                    // Wait rethrows a faulted task's exception wrapped in an AggregateException,
                    // which the catch below handles.
                    job.Wait();
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace($"Print task finished for printer {i.PrinterCode}");
                    // List<T> is not thread-safe, so every add from the parallel workers goes
                    // through this lock.
                    lock (printerResults)
                    {
                        printerResults.Add(job.Result);
                    }
                }
                catch (Exception ex)
                {
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, "Error setting to print"));
                    // A thrown error becomes a failed PrintResult with code 1, so the returned
                    // list still has an entry for this item.
                    var failed = new LabelPrinting.Drivers.PrintResult();
                    failed.AddError(1, ex.Message);
                    lock (printerResults)
                    {
                        printerResults.Add(failed);
                    }
                }
            });
            // This runs after Parallel.ForEach has returned, so all workers are done and the list
            // can be read without the lock.
            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace($"SetToPrint finished. Error Count: {printerResults.Count(c => !c.Sucess)}, Passed Count: {printerResults.Count(c => c.Sucess)}");
            return printerResults;
        }

        /// <summary>
        /// Looks up the printer on a pool thread. An unknown code returns a PrintResult carrying
        /// error 1, "Printer not found", rather than throwing.
        /// </summary>
        private Task<LabelPrinting.Drivers.PrintResult> GetPrintTask(string printerCode, LabelPrinting.Drivers.RunParameters parameters, LabelPrinting.Drivers.Report reportfile)
        {
            return Task.Run(() =>
            {
                InstalledPrinterBM c;
                var result = new LabelPrinting.Drivers.PrintResult();

                if (Printers.TryGetValue(printerCode, out c))
                {
                    string name;
                    PrinterCodeToName.TryGetValue(printerCode, out name);

                    // Overwrites the caller's RunParameters.PrinterCode with the physical name.
                    // The driver therefore receives the device name, while printerCode still
                    // carries the configured code for the trace log.
                    parameters.PrinterCode = name;
                    result = c.Print(printerCode, parameters, reportfile);
                }
                else
                    result.AddError(1, "Printer not found");
                return result;
            });
        }

        /// <summary>
        /// Same lookup as the three-argument overload, but it forwards the report parameters and
        /// the connection text, which InstalledPrinterBM decrypts before calling the driver.
        /// </summary>
        private Task<LabelPrinting.Drivers.PrintResult> GetPrintTask(string printerCode, LabelPrinting.Drivers.RunParameters parameters, LabelPrinting.Drivers.Report reportfile, List<KeyValuePair<string, string>> repParameters, string connection)
        {
            return Task.Run(() =>
            {
                InstalledPrinterBM c;
                var result = new LabelPrinting.Drivers.PrintResult();

                if (Printers.TryGetValue(printerCode, out c))
                {
                    string name;
                    PrinterCodeToName.TryGetValue(printerCode, out name);

                    parameters.PrinterCode = name;
                    result = c.Print(printerCode, parameters, reportfile, repParameters, connection);
                }
                else
                    result.AddError(1, "Printer not found");
                return result;
            });
        }
    }
}

using CylaLia.LabelPrintingProxy.API.Managers.File_Manager;
using CylaLia.LabelPrintingProxy.API.Managers.Print_Managers;
using CylaLia.LabelPrintingProxy.Core;
using CylaLia.LabelPrintingProxy.Core.tools;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace CylaLia.LabelPrintingProxy.WinService
{
    /// <summary>
    /// The Windows service: OnStart runs the service loop on its own thread, OnStop ends it.
    /// </summary>
    public class LabelPrintingService : ServiceBase
    {
        protected override void OnStart(string[] args)
        {
            new Thread(LabelServiceExecution.GetInstance().StartServiceExecution).Start();
        }

        protected override void OnStop()
        {
            LabelServiceExecution.GetInstance().StopServiceExecution();
        }
    }

    public static class Program
    {
        /// <summary>
        /// Gives the service its RequestManager with the printers of Configuration.json, then runs it as a
        /// service, or in the foreground with --console.
        /// </summary>
        public static void Main(string[] args)
        {
            var service = LabelServiceExecution.GetInstance();
            service.RM = new RequestManager(ReadPrinters(PrintingManager.ConfDirectoryPath + "Configuration.json"));
            RequestManager.RemoveFilesOlderThanOneWeek();
            if (args.Contains("--console"))
                service.JustMock();
            else
                ServiceBase.Run(new LabelPrintingService());
        }

        /// <summary>
        /// Each of the configuration manager's "Printers" gives PrinterCode = its Name, PhysicalName = its
        /// "PhysicalName" parameter, PrinterDriverName = its "Driver" parameter + ".dll", and all its parameters.
        /// </summary>
        public static List<Tuple<string, string, string, Dictionary<string, object>>> ReadPrinters(string configurationFile)
        {
            var printers = new List<Tuple<string, string, string, Dictionary<string, object>>>();
            if (!File.Exists(configurationFile))
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Warn("No printers: there is no " + configurationFile);
                return printers;
            }
            foreach (var printer in JObject.Parse(File.ReadAllText(configurationFile))["Printers"])
            {
                var parameters = printer["parameters"].ToDictionary(p => (string)p["Name"], p => (object)(string)p["Value"]);
                parameters.TryGetValue("PhysicalName", out var physicalName);
                parameters.TryGetValue("Driver", out var driver);
                printers.Add(Tuple.Create((string)printer["Name"], (string)physicalName, driver + ".dll", parameters));
            }
            return printers;
        }
    }
}

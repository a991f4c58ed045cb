/*
 * Helpers that act as the outside side of the file exchange. They clear the RequestManager's IN
 * and OUT folders, write an order into IN as an XML-serialized report and run-parameter pair, and
 * poll for results. A test calls Reset first, writes with Write, and then waits with WaitFor or
 * Printed against the folder that Reset returned.
 */
using CylaLia.LabelPrinting.Drivers;
using CylaLia.LabelPrintingProxy.API.Managers.File_Manager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Xunit;

namespace Tests
{
    /// <summary>Writes order files into IN as other programs do, and reads what the stand-in printer printed.</summary>
    static class Orders
    {
        public const string TestReport = "FilePrinterTest.rpt";

        public static string In(string name) => Path.Combine(RequestManager.ConfDirectoryPathIN, name);

        public static string Out(string name) => Path.Combine(RequestManager.ConfDirectoryPathOUT, name);

        /// <summary>Empties IN and OUT and returns a new folder for the stand-in printer's output.</summary>
        public static string Reset()
        {
            // Only files are deleted; subfolders and the folders themselves stay, and a folder
            // that does not exist is skipped.
            foreach (var dir in new[] { RequestManager.ConfDirectoryPathIN, RequestManager.ConfDirectoryPathOUT })
                if (Directory.Exists(dir))
                    foreach (var file in Directory.GetFiles(dir))
                        File.Delete(file);
            // The folder is only named here, not created; a new GUID per call means Printed sees
            // only this test's print.
            return Path.Combine(Path.GetTempPath(), "prints-" + Guid.NewGuid().ToString("N"));
        }

        public static List<Tuple<string, string, string, Dictionary<string, object>>> Printers(string outputFolder)
        {
            return new List<Tuple<string, string, string, Dictionary<string, object>>>
            {
                Tuple.Create("P1", "Physical1", "FilePrinterDriver.dll", new Dictionary<string, object> { { "OutputFolder", outputFolder } })
            };
        }

        /// <summary>
        /// An order named G becomes G_Rep.dat, holding the report file name as UTF-8 bytes, and
        /// G_Run.da1, holding the request id, printer code and template code.
        /// </summary>
        public static void Write(string name, long requestId, string printerCode = "P1", string reportFile = TestReport)
        {
            Directory.CreateDirectory(RequestManager.ConfDirectoryPathIN);
            Serialize(In(name + "_Rep.dat"), new Report { ReportFile = Encoding.UTF8.GetBytes(reportFile), ReportName = "Label" });
            Serialize(In(name + "_Run.da1"), new RunParameters { RequestId = requestId, PrinterCode = printerCode, TemplateCode = "T1" });
        }

        static void Serialize<T>(string path, T value)
        {
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(T)).Serialize(stream, value);
        }

        public static void ProcessAll(IRequestManager rm)
        {
            // Keeps calling ProcessRequest for as long as the manager reports pending requests.
            while (rm.AreThereRequests)
                rm.ProcessRequest();
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls up to 200 times at 50 ms, about ten seconds in all, then asserts once more so
            // a condition that is still false fails the test.
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>Waits for the single print in the folder and returns its lines.</summary>
        public static string[] Printed(string outputFolder)
        {
            // Waiting for a non-empty file avoids reading a print that has only just been created;
            // Single then fails if the folder holds more than one file.
            WaitFor(() => Directory.Exists(outputFolder) && Directory.GetFiles(outputFolder).Any(f => new FileInfo(f).Length > 0));
            return File.ReadAllLines(Directory.GetFiles(outputFolder).Single());
        }
    }
}

/*
 * Drives the proxy's RequestManager and PrintingManager over orders written to the in folder. The
 * printers' driver writes each print as NAME=VALUE lines in the output folder, and Orders.Printed
 * reads those lines back. An order is a _Rep.dat and a _Run.da1, with an optional _Run.da2.
 * QueryRequests queues the orders it finds, ProcessAll prints them, and then the order's files
 * move to the out folder.
 */
using CylaLia.LabelPrinting.Drivers;
using CylaLia.LabelPrintingProxy.API.Managers.File_Manager;
using CylaLia.LabelPrintingProxy.API.Managers.Print_Managers;
using CylaLia.LabelPrintingProxy.Core;
using CylaLia.License.Data.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class LabelPrintingProxyTests
    {
        [Fact]
        public void AnOrderIsPrintedOnItsPrinterAndMovedToOut()
        {
            var output = Orders.Reset();
            Orders.Write("A", 11);
            var rm = new RequestManager(Orders.Printers(output));

            rm.QueryRequests();
            Orders.ProcessAll(rm);

            var printed = Orders.Printed(output);
            // The code that reaches the driver is the printer's physical name, Physical1, not its
            // code P1.
            Assert.Contains("PrinterCode=Physical1", printed);
            Assert.Contains("RequestId=11", printed);
            Assert.Contains("TemplateCode=T1", printed);
            Assert.Contains(printed, l => l.StartsWith("ReportFile=") && l.EndsWith(Orders.TestReport));
            // The move to out is polled for, as it need not be finished when ProcessAll returns.
            Orders.WaitFor(() => File.Exists(Orders.Out("A_Rep.dat")) && File.Exists(Orders.Out("A_Run.da1")));
            Assert.False(File.Exists(Orders.In("A_Rep.dat")));
        }

        [Fact]
        public void ReportParametersAndTheDecryptedConnectionReachTheDriver()
        {
            var output = Orders.Reset();
            Orders.Write("B", 12);
            // A _Run.da2 holds one NAME=VALUE report parameter per line, split at the first "=" as
            // "Note=a=b" shows. Here they are followed by the connection, encrypted with
            // CryptorEngine; the driver must receive it decrypted.
            File.WriteAllLines(Orders.In("B_Run.da2"), new[] { "Lot=L7", "Note=a=b", CryptorEngine.Encrypt("Server=db;User=u", "", true) });
            var rm = new RequestManager(Orders.Printers(output));

            rm.QueryRequests();
            Orders.ProcessAll(rm);

            var printed = Orders.Printed(output);
            Assert.Contains("Parameter Lot=L7", printed);
            Assert.Contains("Parameter Note=a=b", printed);
            Assert.Contains("Connection=Server=db;User=u", printed);
            Orders.WaitFor(() => File.Exists(Orders.Out("B_Run.da2")));
        }

        [Fact]
        public void RequestIdMinusOnePrintsThePrintersTestPage()
        {
            var output = Orders.Reset();
            // RequestId -1 asks for the printer's test page. The order's own report file is
            // ignored, and the test report of the Reports folder is printed with StringPar1
            // "Test".
            Orders.Write("C", -1, reportFile: "unused.rpt");
            var rm = new RequestManager(Orders.Printers(output));

            rm.QueryRequests();
            Orders.ProcessAll(rm);

            var printed = Orders.Printed(output);
            Assert.Contains("PrinterCode=Physical1", printed);
            Assert.Contains("StringPar1=Test", printed);
            Assert.Contains(printed, l => l.StartsWith("ReportFile=") && l.EndsWith(Path.Combine("Reports", Orders.TestReport)));
        }

        [Fact]
        public void AnOrderWithoutItsRunFileIsNotQueued()
        {
            Orders.Reset();
            Orders.Write("D", 14);
            // Without its _Run.da1 the order is not queued, and its files are left in the in
            // folder.
            File.Delete(Orders.In("D_Run.da1"));
            var rm = new RequestManager(Orders.Printers(Path.GetTempPath()));

            rm.QueryRequests();

            Assert.False(rm.AreThereRequests);
            Assert.True(File.Exists(Orders.In("D_Rep.dat")));
        }

        [Fact]
        public void AnUnreadableOrderIsSkippedWhileTheOthersPrint()
        {
            var output = Orders.Reset();
            Orders.Write("E", 15);
            // E's report is not XML, so reading it fails. F is still printed and moved, while E's
            // run file stays in the in folder.
            File.WriteAllText(Orders.In("E_Rep.dat"), "not xml");
            Orders.Write("F", 16);
            var rm = new RequestManager(Orders.Printers(output));

            rm.QueryRequests();
            Orders.ProcessAll(rm);

            Assert.Contains("RequestId=16", Orders.Printed(output));
            Orders.WaitFor(() => File.Exists(Orders.Out("F_Run.da1")));
            Assert.True(File.Exists(Orders.In("E_Run.da1")));
        }

        [Fact]
        public void APrinterAfterOneWhoseDriverIsMissingStillPrints()
        {
            var output = Orders.Reset();
            Orders.Write("G", 17);
            var printers = Orders.Printers(output);
            // An empty driver name gives ".dll", as ReadPrinters builds it for a printer without a
            // "Driver" parameter. This first printer's driver can't be loaded, yet the next
            // printer still prints.
            printers.Insert(0, Tuple.Create("P0", "New", ".dll", new Dictionary<string, object>()));
            var rm = new RequestManager(printers);

            rm.QueryRequests();
            Orders.ProcessAll(rm);

            Assert.Contains("RequestId=17", Orders.Printed(output));
        }

        class RequestManagerWhosePrintingThrows : RequestManager
        {
            /// <summary>
            /// With PM cleared, every print through this manager throws, yet the order's files must
            /// still reach out.
            /// </summary>
            public RequestManagerWhosePrintingThrows() : base(Orders.Printers(Path.GetTempPath())) { PM = null; }
        }

        [Fact]
        public void AnOrderWhosePrintingThrowsIsStillMovedToOut()
        {
            Orders.Reset();
            Orders.Write("H", 18);
            var rm = new RequestManagerWhosePrintingThrows();

            rm.QueryRequests();
            Orders.ProcessAll(rm);

            Orders.WaitFor(() => File.Exists(Orders.Out("H_Rep.dat")) && File.Exists(Orders.Out("H_Run.da1")));
        }

        [Fact]
        public void EveryJobThatFailsGetsAFailedResult()
        {
            // A temporary file used as a folder name makes the driver's Directory.CreateDirectory
            // fail, so even a well-formed job gets a failed result.
            var blocked = Path.GetTempFileName();
            var pm = new PrintingManager(Orders.Printers(Path.Combine(blocked, "prints")));
            var report = new Report { ReportFile = Encoding.UTF8.GetBytes(Path.Combine(RequestManager.ConfDirectoryReports, Orders.TestReport)), ReportName = "Label" };

            // Each call takes one job and returns one PrintResult. The test page fails at the
            // output folder, the second job has no report file bytes, and the third names a
            // printer that is not configured.
            var testPage = pm.SetToPrint(new[] { new Result("T1", "P1", report, new RunParameters { RequestId = -1 }) });
            var noReportFile = pm.SetToPrint(new[] { new Result("T1", "P1", new Report { ReportName = "Label" }, new RunParameters { RequestId = 19 }) });
            var unknownPrinter = pm.SetToPrint(new[] { new Result("T1", "P9", report, new RunParameters { RequestId = 20 }) });

            Assert.False(testPage.Single().Sucess);
            Assert.False(noReportFile.Single().Sucess);
            Assert.False(unknownPrinter.Single().Sucess);
            File.Delete(blocked);
        }
    }
}

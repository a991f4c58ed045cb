using CylaLia.LabelPrintingProxy.API.Managers.File_Manager;
using CylaLia.License.Data.Tools;
using System.IO;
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
            Assert.Contains("PrinterCode=Physical1", printed);
            Assert.Contains("RequestId=11", printed);
            Assert.Contains("TemplateCode=T1", printed);
            Assert.Contains(printed, l => l.StartsWith("ReportFile=") && l.EndsWith(Orders.TestReport));
            Orders.WaitFor(() => File.Exists(Orders.Out("A_Rep.dat")) && File.Exists(Orders.Out("A_Run.da1")));
            Assert.False(File.Exists(Orders.In("A_Rep.dat")));
        }

        [Fact]
        public void ReportParametersAndTheDecryptedConnectionReachTheDriver()
        {
            var output = Orders.Reset();
            Orders.Write("B", 12);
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
            File.WriteAllText(Orders.In("E_Rep.dat"), "not xml");
            Orders.Write("F", 16);
            var rm = new RequestManager(Orders.Printers(output));

            rm.QueryRequests();
            Orders.ProcessAll(rm);

            Assert.Contains("RequestId=16", Orders.Printed(output));
            Orders.WaitFor(() => File.Exists(Orders.Out("F_Run.da1")));
            Assert.True(File.Exists(Orders.In("E_Run.da1")));
        }
    }
}

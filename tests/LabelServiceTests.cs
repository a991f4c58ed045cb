/*
 * Runs the label service end to end against a Configuration.json written to the temp folder.
 * Program.ReadPrinters turns that file into printer entries, which feed a RequestManager. The
 * service loop then runs on its own thread while an order is dropped into IN. The test waits for
 * both the printed file and the OUT folder before it stops the service, so the stop follows a
 * handled order.
 */
using CylaLia.LabelPrintingProxy.API.Managers.File_Manager;
using CylaLia.LabelPrintingProxy.WinService;
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    public class LabelServiceTests
    {
        /// <summary>A Configuration.json as the configuration manager saves it, with one stand-in printer.</summary>
        static string WriteConfiguration(string outputFolder)
        {
            // A fresh GUID name per call keeps repeated tests from reading each other's
            // configuration; the file is left in the temp folder afterwards.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, @"{""weightScales"":[],""Printers"":[{""parameters"":[{""Name"":""Driver"",""Value"":""FilePrinterDriver""},
                {""Name"":""OutputFolder"",""Value"":""" + outputFolder + @"""},{""Name"":""PhysicalName"",""Value"":""Physical1""}],""Id"":""1"",""Name"":""P1""}],""WebAddress"":null}");
            return file;
        }

        [Fact]
        public void TheServiceLoopPrintsAnOrderDroppedInInThroughAConfiguredPrinterUntilStopped()
        {
            var output = Orders.Reset();
            var service = new LabelServiceExecution { RM = new RequestManager(Program.ReadPrinters(WriteConfiguration(output))) };
            var loop = new Thread(service.StartServiceExecution);
            loop.Start();

            Orders.Write("G", 21);

            Assert.Contains("PrinterCode=Physical1", Orders.Printed(output));
            // Waiting for G_Run.da1 to reach OUT before stopping means the request has been
            // handled first, so the join below checks shutdown rather than an interrupted order.
            Orders.WaitFor(() => File.Exists(Orders.Out("G_Run.da1")));
            service.StopServiceExecution();
            Assert.True(loop.Join(5000));
            Assert.Equal(State.Stopped, service.CurrentState);
        }

        [Fact]
        public void PrintersAreReadFromTheConfigurationAndThereAreNoneWithoutIt()
        {
            // The test expects the Driver value to gain a .dll suffix and all three parameters,
            // Driver included, to be kept in Item4; a missing configuration file yields an empty
            // list rather than an error.
            var printer = Assert.Single(Program.ReadPrinters(WriteConfiguration("/prints")));

            Assert.Equal("P1", printer.Item1);
            Assert.Equal("Physical1", printer.Item2);
            Assert.Equal("FilePrinterDriver.dll", printer.Item3);
            Assert.Equal("/prints", printer.Item4["OutputFolder"]);
            Assert.Equal(3, printer.Item4.Count);
            Assert.Empty(Program.ReadPrinters(Path.Combine(Path.GetTempPath(), "none", "Configuration.json")));
        }
    }
}

/*
 * Checks the configuration manager's models: how Configuration completes a web address, how a
 * saved Configuration.json is loaded, and how setting a "Driver" parameter rebuilds the selected
 * scale's or printer's parameters. BaseModel's SelectedPrinter, SelectedWeightScale and driver
 * lists are static and shared by all tests, so each test sets the ones it depends on before it
 * acts.
 */
using Cylalia.WeightScale;
using CylaLia.LabelPrinting.API;
using CylaLia.LabelPrinting.Core;
using CylaLia.LabelPrinting.Drivers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using WeightScaleConfigurationManager.Models;
using Xunit;

namespace Tests
{
    public class ConfigurationManagerTests
    {
        [Fact]
        public void WebAddressGetsHttpAndPort8080WhenTheyAreMissing()
        {
            var configuration = new Configuration { WebAddress = "scales" };
            Assert.Equal("http://scales:8080", configuration.WebAddress);

            configuration.WebAddress = "https://scales:9000";
            Assert.Equal("https://scales:9000", configuration.WebAddress);

            configuration.WebAddress = "https://scales";
            Assert.Equal("https://scales:8080", configuration.WebAddress);
        }

        [Fact]
        public void ASavedConfigurationIsLoaded()
        {
            var model = new BaseModel();
            var file = model.ConfDirectoryPath + "Configuration.json";
            // Any Configuration.json already in the folder is kept here and written back in
            // finally, so the test leaves the machine's configuration as it found it.
            var saved = File.Exists(file) ? File.ReadAllText(file) : null;
            var configuration = new Configuration { WebAddress = "scales" };
            // The object initializer sets Name before Value, so building this "Driver" setting
            // already calls BaseModel.ChangeDriverForPrinter.
            configuration.Printers.Add(new PrinterModel { Name = "P1", parameters = new ObservableCollection<PrinterSetting> { new PrinterSetting { Name = "Driver", Value = "FilePrinterDriver" } } });
            try
            {
                Directory.CreateDirectory(model.ConfDirectoryPath);
                File.WriteAllText(file, JsonConvert.SerializeObject(configuration));
                // The file is written before the static selection is cleared, and only then is it
                // loaded.
                BaseModel.SelectedPrinter = null;

                model.LoadConfiguration();

                Assert.Equal("http://scales:8080", BaseModel.Configuration.WebAddress);
                Assert.Equal("FilePrinterDriver", BaseModel.Configuration.Printers.Single().parameters.Single().Value);
            }
            finally
            {
                if (saved == null)
                    File.Delete(file);
                else
                    File.WriteAllText(file, saved);
            }
        }

        [Fact]
        public void ChoosingAScaleDriverRebuildsTheParametersFromItsDefaults()
        {
            BaseModel.DriverList = WeightScaleHelper.GetAllControlers();
            var driver = new WeightScaleSetting { Name = "Driver" };
            BaseModel.SelectedWeightScale = new WieghtScaleModel { parameters = new ObservableCollection<WeightScaleSetting> { driver, new WeightScaleSetting { Name = "Old" } } };

            // The driver is chosen by the plug-in's full name. "File weight scale" belongs to
            // FileWeightScale, whose default settings hold one parameter, "File" = "weights.txt".
            // The setting starts with a null value, so this counts as a change.
            driver.Value = "File weight scale";

            // "Driver" stays first, "Old" is dropped, and the driver's default parameters follow
            // it.
            Assert.Equal(new[] { "Driver", "File" }, BaseModel.SelectedWeightScale.parameters.Select(p => p.Name));
            Assert.Equal("weights.txt", BaseModel.SelectedWeightScale.parameters[1].Value);
        }

        [Fact]
        public void ChoosingAPrinterDriverRebuildsTheParametersFromItsSettings()
        {
            BaseModel.PrinterDriverList = new List<IDriver> { SingletonBaseClass<DriverManager>.Instance.GetDriverFromFilename("FilePrinterDriver.dll") };
            var driver = new PrinterSetting { Name = "Driver" };
            BaseModel.SelectedPrinter = new PrinterModel { parameters = new ObservableCollection<PrinterSetting> { driver, new PrinterSetting { Name = "Old" } } };

            // The printer driver is chosen by its DriverName.
            driver.Value = "FilePrinterDriver";

            // The driver's DriverSettings follow "Driver" in their own order, OutputFolder and
            // then PhysicalName, and "Old" is dropped.
            Assert.Equal(new[] { "Driver", "OutputFolder", "PhysicalName" }, BaseModel.SelectedPrinter.parameters.Select(p => p.Name));
        }
    }
}

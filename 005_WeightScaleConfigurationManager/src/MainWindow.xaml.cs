/*
 * Prepares the window's data context at startup. It gathers weight-scale controllers and printer
 * drivers into static BaseModel lists and fills the instance's device-name list. It then loads the
 * saved configuration and substitutes a new Configuration when none results. DataContext is
 * assigned last, after the lists and configuration are in place.
 */
using CylaLia.LabelPrinting.API;
using CylaLia.LabelPrinting.Core;
using CylaLia.LabelPrinting.Drivers;
using CylaLia.ProcessForce.WeightScaleBase;
using CylaLia.WeightService.ProxyClient.Models;
using Cylalia.WeightScale;
using System.Linq;
using System.Windows;
using WeightScaleConfigurationManager.Models;

namespace WeightScaleConfigurationManager {
    public partial class MainWindow : Window {
        public MainWindow() {
            InitializeComponent();

            var driverList = WeightScaleHelper.GetAllControlers();
            BaseModel b = new BaseModel();
            BaseModel.DriverList = driverList;
            BaseModel.PrinterDevices = SingletonBaseClass<DriverManager>.Instance.GetDriverNames();
            BaseModel.PrinterDriverList = new System.Collections.Generic.List<IDriver>();
            foreach (var item in BaseModel.PrinterDevices)
            {
                // Each printer driver name becomes a file name by appending .dll, and that file
                // name is used to look up its driver.
                string fileName = item + ".dll";
                var d = SingletonBaseClass<DriverManager>.Instance.GetDriverFromFilename(fileName);
                BaseModel.PrinterDriverList.Add(d);
            }

            b.Devices = driverList.Select(p => p.WeightScaleInfoAttribute.WeightScaleComponentFullName).ToList();
            b.LoadConfiguration();
            if (BaseModel.Configuration==null)
            {
                BaseModel.Configuration = new WeightScaleConfigurationManager.Models.Configuration();
            }
            DataContext = b;
        }

    }
}

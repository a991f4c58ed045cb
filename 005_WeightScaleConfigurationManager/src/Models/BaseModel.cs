/*
 * View model for editing a JSON configuration of weight scales and label printers, with commands
 * to add, remove, save, load and test entries. Configuration, the two selections and the driver
 * lists are static, so every instance and the static driver-change methods share one state and
 * announce changes through StaticPropertyChanged. Each scale or printer keeps a parameter list
 * whose first item is named "Driver". The driver-change and test methods find the driver by that
 * item's value. Configuration must be set, by LoadConfiguration or its setter, before the add,
 * remove or save commands run.
 */
using CylaLia.LabelPrinting.API;
using CylaLia.LabelPrinting.Core;
using CylaLia.LabelPrinting.Drivers;
using CylaLia.LabelPrintingProxy.API.Models;
using CylaLia.ProcessForce.WeightScaleBase;
using CylaLia.Gateway.Plugin.Interfaces.Models.Weight;
using CylaLia.WeightService.ProxyClient;
using CylaLia.WeightService.WeightClientAPI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using WeightScaleConfigurationManager.Command;
using WeightScaleConfigurationManager.Forms;

namespace WeightScaleConfigurationManager.Models
{
    public class BaseModel : INotifyPropertyChanged
    {

        #region Properties

        /// <summary>
        /// Static, so every BaseModel instance, the static driver-change methods and static
        /// bindings all see one configuration. The setters raise StaticPropertyChanged instead of
        /// PropertyChanged.
        /// </summary>
        private static Configuration _configuration;

        static WieghtScaleModel _SelectedWeightScale;

        static PrinterModel _SelectedPrinter;

        /// <summary>
        /// Scale drivers are matched by WeightScaleComponentFullName and printer drivers by
        /// DriverName. These lists are read here but not assigned, so they must be filled before a
        /// driver change or test.
        /// </summary>
        private static List<WeightScale> _driverList;

        private static List<IDriver> _printerDriverList;

        /// <summary>
        /// Instance fields, unlike the static ones above, so they notify through the ordinary
        /// PropertyChanged event.
        /// </summary>
        private List<string> _testList;

        private List<string> _devices;

        private static List<string> _printerDevices;

        public BaseModel()
        {
            AddWeightScale = new BaseCommand(CanAdd, ExecAddWeightScale);

            RemoveWeightScale = new BaseCommand(CanRemove, ExecRemoveWeightScale);

            TestDriver = new BaseCommand(CanTest, ExecTest);

            AddPrinter = new BaseCommand(CanAddPrinter, ExecAddPrinter);

            RemovePrinter = new BaseCommand(CanRemovePrinter, ExecRemovePrinter);

            TestPrinter = new BaseCommand(CanTestPrinter, ExecTestPrinter);

            TestAvailableScales = new BaseCommand(ExecTestAvailableScales);

            Save = new BaseCommand(CanSave, ExecSave);

            // Fills TestList once with the installed printer names. A later refresh must go
            // through the TestList setter so that bindings are notified.
            _testList = SystemPrinterSettings.GetInstalledPrinters();
        }

        public String ConfDirectoryPath
        {
            // Built on each read from the machine-wide common application-data folder plus a fixed
            // subfolder. The trailing backslash lets callers append only the file name.
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\CylaLia\\WeightScaleConfig\\"; }

        }

        /// <summary>
        /// Resets the selected scale's parameters to the defaults of the driver named by its
        /// "Driver" entry, keeping that entry itself.
        /// </summary>
        internal static void ChangeDriverForWeightScale()
        {
            if (SelectedWeightScale!=null)
            {
                var driver = DriverList.Where(p => p.WeightScaleInfoAttribute.WeightScaleComponentFullName.Equals(SelectedWeightScale.parameters.Where(t => t.Name == "Driver").First().Value)).FirstOrDefault();
                var driverSetting = driver.GetDefaultSettings();

                // Removes index 1 until one item is left. With 4 parameters, i runs 4, 3, 2, so
                // three removals leave only index 0. This relies on "Driver" being first, as the
                // add command creates it.
                for (int i = SelectedWeightScale.parameters.Count,j=1; i > j; i--)
                {
                    SelectedWeightScale.parameters.RemoveAt(1);
                }

                // Appends the new driver's default parameters after the kept "Driver" entry.
                foreach (var item in driverSetting.Parameters)
                {
                    SelectedWeightScale.parameters.Add(new WeightScaleSetting() { Name = item.Name, Value = item.Value });
                }

            }
        }

        /// <summary>
        /// Same reset as for scales, but the printer driver is matched on DriverName and its
        /// DriverSettings become the new parameters.
        /// </summary>
        internal static void ChangeDriverForPrinter()
        {
            if (SelectedPrinter!=null)
            {
                var driver = PrinterDriverList.Where(p => p.DriverName.Equals(SelectedPrinter.parameters.Where(t => t.Name == "Driver").First().Value)).FirstOrDefault();
                var driverSettings = driver.DriverSettings;
                for (int i = SelectedPrinter.parameters.Count,j=1; i > j; i--)
                {
                    SelectedPrinter.parameters.RemoveAt(1);
                    
                }

                foreach (var item in driverSettings)
                {
                    // Values are stored through Convert.ToString. ExecTestPrinter later writes
                    // them back into the driver's settings by matching on the parameter name.
                    SelectedPrinter.parameters.Add(new PrinterSetting() { Name = item.ParameterName, Value = Convert.ToString(item.Value)});

                }

            }
        }




        public static Configuration Configuration
        {
            get
            {
                return _configuration;
            }
            set
            {
                _configuration = value;
                OnStaticPropertyChanged("Configuration");
            }
        }

        public static WieghtScaleModel SelectedWeightScale
        {
            get
            {
                return _SelectedWeightScale;
            }
            set
            {
                _SelectedWeightScale = value;
                OnStaticPropertyChanged("SelectedWeightScale");
            }
        }

        public static PrinterModel SelectedPrinter
        {
            get
            {
                return _SelectedPrinter;
            }
            set
            {
                _SelectedPrinter = value;
                OnStaticPropertyChanged("SelectedPrinter");
            }
        }

        public static List<WeightScale> DriverList
        {
            get
            {
                return _driverList;
            }
            set
            {
                _driverList = value;
                OnStaticPropertyChanged("DriverList");

            }
        }

        public static List<IDriver> PrinterDriverList
        {
            get { return _printerDriverList; }
            set
            {
                _printerDriverList = value;
                OnStaticPropertyChanged("PrinterDriverList");

            }
        }

        public List<string> TestList
        {
            get
            {
                return _testList;
            }
            set
            {
                _testList = value;
                OnPropertyChanged("TestList");
            }
        }

        public List<string> Devices
        {
            get
            {
                return _devices;

            }
            set
            {
                _devices = value;
                OnPropertyChanged("Devices");
            }
        }

        public static List<string> PrinterDevices
        {
            get { return _printerDevices; }
            set
            {
                _printerDevices = value;
                OnStaticPropertyChanged("PrinterDevices");
            }
        }

        #endregion

        #region Commands

        public BaseCommand AddWeightScale { get; set; }
        public BaseCommand RemoveWeightScale { get; set; }

        public BaseCommand Save { get; set; }

        public BaseCommand TestDriver { get; set; }

        public BaseCommand AddPrinter { get; set; }
        public BaseCommand RemovePrinter { get; set; }

        public BaseCommand TestPrinter { get; set; }

        public BaseCommand TestAvailableScales { get; set; }


        #endregion

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        public void LoadConfiguration()
        {
            // When the file is missing, Configuration is left unchanged, so it stays null on a
            // first run unless it is set elsewhere.
            if (File.Exists(ConfDirectoryPath + @"Configuration.json"))
            {
                using (StreamReader file = File.OpenText(ConfDirectoryPath + @"Configuration.json"))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // Assigning through the property raises StaticPropertyChanged, so bindings
                    // pick up the whole new configuration at once.
                    Configuration = (Configuration)serializer.Deserialize(file, typeof(Configuration));
                }
                return;
            }
        }

        #region Remove

        private bool CanRemove(object o)
        {
            if (SelectedWeightScale != null) return true;
            return false;
        }

        private void ExecRemoveWeightScale(object p)
        {
            // Removes the shared selection. If it is not in the list, Remove returns false and
            // nothing changes.
            Configuration.weightScales.Remove(SelectedWeightScale);
        }
        #endregion

        #region Add
        private bool CanAdd(object o)
        {
            return true;
        }

        private void ExecAddWeightScale(object p)
        {

            // Names the new scale from the current count, so with two scales it becomes "Device3".
            // A fresh GUID string is its ID, which ExecTest later matches against the scales the
            // connector reports.
            Configuration.weightScales.Add(new WieghtScaleModel() { ID = Guid.NewGuid().ToString(), Name = "Device" + (Configuration.weightScales.Count + 1), Localization = "", Barcode = "", SessionLifeTime = 900});
            Configuration.weightScales.Last().parameters = new System.Collections.ObjectModel.ObservableCollection<WeightScaleSetting>();
            // Every new scale starts with a single "Driver" parameter with no value. The
            // driver-change methods keep it at index 0 and look it up by this name.
            Configuration.weightScales.Last().parameters.Add(new WeightScaleSetting() { Name = "Driver" });

        }
        #endregion Add

        #region Save
        private bool CanSave(object o)
        {
            return true;
        }

        private void ExecSave(object p)
        {
            // Creates the folder on the first save, because File.CreateText does not create
            // missing directories and would throw.
            if (!Directory.Exists(ConfDirectoryPath))
                Directory.CreateDirectory(ConfDirectoryPath);

            // CreateText overwrites any existing file, so each save replaces the whole
            // configuration.
            using (StreamWriter file = File.CreateText(ConfDirectoryPath + @"Configuration.json"))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, Configuration);
            }

            MessageBox.Show("Configuration Saved");
        }


        #endregion


        #region Test

        private bool CanTest(object o)
        {
            if (SelectedWeightScale != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs as async void from a command. Every exception is caught below and shown in a
        /// message box instead of escaping, including First finding no "Driver" parameter or no
        /// matching driver.
        /// </summary>
        private async void ExecTest(object o)
        {
            try
            {
                // Resolved before the local or remote choice, so a driver missing from DriverList
                // aborts the test on either path.
                var selectedDriver = DriverList.Where(p => p.WeightScaleInfoAttribute.WeightScaleComponentFullName == SelectedWeightScale.parameters.Where(t => t.Name == "Driver").First().Value).First();
                var model = new TestDriverModel(this);
                model.Title = SelectedWeightScale.Name;
                await model.Initialize();

                // Remote testing is chosen only when the connector exists, is connected and
                // reports a scale with the selected scale's ID. Otherwise the driver runs locally.
                if (model.Connector != null && model.Connector.IsConnected &&
                    model.AvailableScales.Any(w => w.ID == SelectedWeightScale.ID))
                {
                    //remote
                    model.IsTestingByProxy = true;

                    model.SelectedScale = model.AvailableScales.Where(w => w.ID == SelectedWeightScale.ID)
                        .FirstOrDefault();
                    // Removing the handler before adding it ensures it is attached to this
                    // connector only once.
                    model.Connector.weightReaded -= model.OnProxyScaleReaded;
                    model.Connector.weightReaded += model.OnProxyScaleReaded;

                }
                else
                {
                    //local
                    model.Scale = selectedDriver;

                    var settings = new CustomWeightScaleSettings();

                    foreach (var item in SelectedWeightScale.parameters)
                    {
                        // Every saved parameter, the "Driver" entry included, is passed to the
                        // local driver with System scope.
                        settings.Parameters.Add(new CustomWeightScaleSetting() { Scope = SettingScope.System, Name = item.Name, Value = item.Value });
                    }

                    model.ScaleSettings = settings;
                    model.SelectedScaleModel = SelectedWeightScale;
                }
                TestDriverForm form = new TestDriverForm();

                form.DataContext = model;
                // ShowDialog blocks until the test window closes.
                form.ShowDialog();



            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message);
            }


        }

        #endregion

        #region AddPrinter

        private bool CanAddPrinter(object o)
        {
            return true;
        }

        private void ExecAddPrinter(object p)
        {

            // Follows the same pattern as scales: a GUID Id, a count-based "Device" name and a
            // lone "Driver" parameter. ChangeDriverForPrinter and ExecTestPrinter depend on that
            // parameter.
            Configuration.Printers.Add(new PrinterModel() { Id = Guid.NewGuid().ToString(), Name = "Device" + (Configuration.Printers.Count + 1)});
            Configuration.Printers.Last().parameters = new System.Collections.ObjectModel.ObservableCollection<PrinterSetting>();
            Configuration.Printers.Last().parameters.Add(new PrinterSetting() { Name = "Driver" });
        }
        #endregion Add

        #region Remove
        /// <summary>
        /// Always enabled. With no selection, the Remove call below finds nothing to remove.
        /// </summary>
        private bool CanRemovePrinter(object o)
        {
            return true;
        }

        private void ExecRemovePrinter(object p)
        {
            Configuration.Printers.Remove(SelectedPrinter);
        }
        #endregion



        /// <summary>
        /// WPF listens to a static event with this name and signature to refresh bindings on static
        /// properties.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        public static void OnStaticPropertyChanged(string name)
        {
            // The sender is null because the changed properties are static.
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));


        }

        #region TestPrinter

        private bool CanTestPrinter(object o)
        {
            if (SelectedPrinter != null) return true;
            return false;
        }

        /// <summary>
        /// Connects through a new TestDriverModel only to list the scales the connector reports,
        /// one "ID - Name" line each. A missing or disconnected connector is reported instead.
        /// </summary>
        private async void ExecTestAvailableScales(object p)
        {
            try
            {
                var model = new TestDriverModel(this);
                await model.Initialize();
                if (model.Connector == null || model.Connector.IsConnected == false)
                {
                    MessageBox.Show("Can't connect to AppEngine");
                }
                else
                {
                    var scales = await model.Connector.GetDevices();
                    var scalesString = string.Join("\n", scales.Select(s => string.Format("{0} - {1}", s.ID, s.Name)));
                    MessageBox.Show(string.Format("Available Scales\n{0}", scalesString));

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
           
        }


        /// <summary>
        /// Prints the driver's test report on the selected printer. The driver is loaded from the
        /// "Driver" value plus ".dll", the saved parameters are written into its settings, and the
        /// "PhysicalName" parameter selects the target printer.
        /// </summary>
        private void ExecTestPrinter(object p)
        {
            // Read outside the try block. CanTestPrinter keeps this command disabled while
            // SelectedPrinter is null.
            var localizationName = SelectedPrinter.Name;
            try
            {
                var installedPrinter = new InstalledPrinterBM();

                var driver = CylaLia.LabelPrinting.Core.SingletonBaseClass<DriverManager>.Instance.GetDriverFromFilename(SelectedPrinter.parameters.Where(q => q.Name.Equals("Driver")).FirstOrDefault().Value + ".dll");
                installedPrinter.AssignADriver(driver);

                RunParameters par = new RunParameters();
                par.StringPar1 = "Test";

                // Reports are looked for in a "Reports" folder under the parent of DriversPath,
                // beside the drivers folder.
                var ReportsDir = Path.Combine(Directory.GetParent(SingletonBaseClass<DriverManager>.Instance.DriversPath).FullName, "Reports");

                // ReportFile receives the UTF-8 bytes of the report path string, and ReportName
                // receives the same path.
                var reportFile = Encoding.UTF8.GetBytes(Path.Combine(ReportsDir, driver.TestReportFile));
                Report rp = new Report()
                {
                    ReportFile = reportFile,
                    ReportName = Path.Combine(ReportsDir,driver.TestReportFile)


                };

                var availableDriverProps = driver.DriverSettings;

                List<IDriverProperty> drvSet = new List<IDriverProperty>();
                // Each driver property is passed on whether or not a saved value matches it. If a
                // property rejects a value, the error is shown and the loop continues with the
                // remaining properties.
                foreach (IDriverProperty drv in availableDriverProps)
                {
                    // The saved values are written into the driver's own settings.
                    var ap = SelectedPrinter.parameters.Where(x => x.Name.Equals(drv.ParameterName)).FirstOrDefault();

                    if (ap != null)
                    {
                        drv.ItemSourceValue = ap.Value;
                        try
                        {
                            drv.Value = ap.Value;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(@"Error during change a.value : " + ex.Message);
                        }

                    }

                    drvSet.Add(drv);
                }

                // If no "PhysicalName" parameter exists, reading Value throws, and the catch below
                // shows the error.
                par.PrinterCode = SelectedPrinter.parameters.Where(q => q.Name.Equals("PhysicalName")).FirstOrDefault().Value;

                // The printer's Name is passed as the localization name.
                installedPrinter.Print(localizationName, par, rp, drvSet);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }

        }

        #endregion


    }
}

using CylaLia.Gateway.Plugin.Interfaces.Models.Weight;
using CylaLia.ProcessForce.WeightScaleBase;
using CylaLia.WeightService.WeightClientAPI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace WeightScaleConfigurationManager.Models
{
    /// <summary>
    /// View model of the test dialog: shows the weights of the selected scale, read through the weight service
    /// (IsTestingByProxy) or by its local driver.
    /// </summary>
    public class TestDriverModel : INotifyPropertyChanged
    {
        private CustomWeightScaleSettings _scaleSettings;
        private decimal? _weight;

        public TestDriverModel(BaseModel baseModel)
        {
        }

        public string Title { get; set; }

        public WeightClient Connector { get; private set; }

        public List<WeightScaleDevice> AvailableScales { get; private set; } = new List<WeightScaleDevice>();

        public bool IsTestingByProxy { get; set; }

        public WeightScaleDevice SelectedScale { get; set; }

        public WeightScale Scale { get; set; }

        public WieghtScaleModel SelectedScaleModel { get; set; }

        /// <summary>
        /// Applies the settings to the local Scale, whose readings then show as Weight.
        /// </summary>
        public CustomWeightScaleSettings ScaleSettings
        {
            get { return _scaleSettings; }
            set
            {
                _scaleSettings = value;
                Scale.DataReaded -= OnScaleReaded;
                Scale.DataReaded += OnScaleReaded;
                Scale.ChangeSettings(value);
            }
        }

        public decimal? Weight
        {
            get { return _weight; }
            private set
            {
                _weight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Weight"));
            }
        }

        /// <summary>
        /// Connects to the weight service at the configuration's WebAddress and lists its scales.
        /// </summary>
        public async Task Initialize()
        {
            Connector = new WeightClient(BaseModel.Configuration.WebAddress);
            if (Connector.IsConnected)
                AvailableScales = await Connector.GetDevices();
        }

        public void OnProxyScaleReaded(WeightScaleDevice scale, decimal weight)
        {
            if (scale.ID == SelectedScale.ID)
                Weight = weight;
        }

        private void OnScaleReaded(decimal weight)
        {
            Weight = weight;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

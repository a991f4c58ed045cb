/*
 * Adds an observable collection of weight-scale settings to WeightScaleModel, so bound views track
 * added or removed entries.
 */
using CylaLia.WeightService.ProxyClient.Models;
using System.Collections.ObjectModel;

namespace WeightScaleConfigurationManager.Models {
    public class WieghtScaleModel : WeightScaleModel {
        public ObservableCollection<WeightScaleSetting> parameters { get; set; }
    }
}

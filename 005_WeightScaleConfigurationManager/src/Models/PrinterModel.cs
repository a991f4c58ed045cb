/*
 * Adds an observable collection of printer settings to BasePrintModel, so bound views track
 * changes.
 */
using CylaLia.WeightService.ProxyClient.Models;
using System.Collections.ObjectModel;

namespace WeightScaleConfigurationManager.Models {
    public class PrinterModel : BasePrintModel {
        public ObservableCollection<PrinterSetting> parameters { get; set; }
    }
}

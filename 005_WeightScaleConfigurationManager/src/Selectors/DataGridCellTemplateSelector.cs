/*
 * Picks a grid cell template from a setting's type and Name. Settings named Driver get a driver
 * template, and printer settings named PhysicalName get the physical-printer template. Every other
 * setting uses the string template.
 */
using System.Windows;
using System.Windows.Controls;
using WeightScaleConfigurationManager.Models;

namespace WeightScaleConfigurationManager.Selectors {
    public class DataGridCellTemplateSelector : DataTemplateSelector {
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate DriverTemplate { get; set; }
        public DataTemplate PrinterDriverTemplate { get; set; }
        public DataTemplate PhysicalPrintersNameTemplate { get; set; }
        /// <summary>
        /// Any item that is neither setting type returns null, which leaves no template chosen by
        /// this selector.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is WeightScaleSetting)
            {
                // The == match is exact and case-sensitive, so a setting named "driver" gets
                // StringTemplate.
                if ((item as WeightScaleSetting).Name == "Driver")
                    return DriverTemplate;
                return StringTemplate;
            }
            else if (item is PrinterSetting)
            {
                if ((item as PrinterSetting).Name == "Driver")
                    return PrinterDriverTemplate;
                if ((item as PrinterSetting).Name == "PhysicalName")
                    return PhysicalPrintersNameTemplate;
                return StringTemplate;
            }
            else
                return null;
        }
    }
}

/*
 * Converts a bool to a WPF Visibility for bindings. True gives Visible, and anything else,
 * including null or a non-bool, gives Collapsed. A converter parameter of "!" swaps the two
 * results.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WeightScaleConfigurationManager.Converters
{
    class BoolToVisibilityConverter : IValueConverter
    {
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            var invert = parameter != null && parameter.ToString() == "!";
            if (value is bool && (bool)value != false)
            {                
                return invert ? Visibility.Collapsed : Visibility.Visible;
            }
            return invert ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Ignores the parameter when mapping back: only Visible yields true, so Hidden and
            // Collapsed both give false.
            if (value is Visibility && (Visibility)value == Visibility.Visible)
            {
                return true;
            }
            return false;
        }
    }
}

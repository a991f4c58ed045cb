using System.Windows;

namespace WeightScaleConfigurationManager {
    public partial class App : Application {
    }
}

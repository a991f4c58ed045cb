/*
 * Window code-behind that only loads its XAML; callers set the DataContext before showing it.
 */
using System.Windows;

namespace WeightScaleConfigurationManager.Forms
{
    using WeightScaleConfigurationManager.Models;

    /// <summary>
    /// Interaction logic for TestDriverForm.xaml
    /// </summary>
    public partial class TestDriverForm : Window
    {
        public TestDriverForm()
        {
            InitializeComponent();
        }
    }
}

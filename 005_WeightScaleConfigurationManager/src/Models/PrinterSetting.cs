namespace WeightScaleConfigurationManager.Models
{
    /// <summary>
    /// One parameter of a printer. Choosing another "Driver" rebuilds the selected printer's parameters from the
    /// driver's settings.
    /// </summary>
    public class PrinterSetting
    {
        private string _value;

        public string Name { get; set; }

        public string Value
        {
            get { return _value; }
            set
            {
                var changed = _value != value;
                _value = value;
                if (changed && Name == "Driver")
                    BaseModel.ChangeDriverForPrinter();
            }
        }
    }
}

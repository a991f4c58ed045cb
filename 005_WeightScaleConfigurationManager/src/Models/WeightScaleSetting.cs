namespace WeightScaleConfigurationManager.Models
{
    /// <summary>
    /// One parameter of a scale. Choosing another "Driver" rebuilds the selected scale's parameters from the
    /// driver's default settings.
    /// </summary>
    public class WeightScaleSetting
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
                    BaseModel.ChangeDriverForWeightScale();
            }
        }
    }
}

// Stand-in for the maker's weight-scale plug-in base (CylaLia.ProcessForce.WeightScaleBase), which is outside
// this project: only the members that the scale library and the configuration manager call.
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.WeightScaleBase
{
    public delegate void WeightReaded(decimal weight);

    /// <summary>A scale plug-in: raises DataReaded for each weight it reads once its settings are applied.</summary>
    public abstract class WeightScale : IDisposable
    {
        public WeightScaleInfoAttribute WeightScaleInfoAttribute { get; set; }

        public WeightScaleInfo WeightScaleInfo { get; set; }

        public event WeightReaded DataReaded;

        protected void OnDataReaded(decimal weight) => DataReaded?.Invoke(weight);

        public abstract CustomWeightScaleSettings GetDefaultSettings();

        public abstract void ChangeSettings(CustomWeightScaleSettings settings);

        public abstract void Dispose();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class WeightScaleInfoAttribute : Attribute
    {
        public string ComponentUniqueIUD { get; set; }

        public string WeightScaleComponentFullName { get; set; }
    }

    public class WeightScaleInfo
    {
    }

    [Serializable]
    public class CustomWeightScaleSettings
    {
        public List<CustomWeightScaleSetting> Parameters { get; set; } = new List<CustomWeightScaleSetting>();
    }

    [Serializable]
    public class CustomWeightScaleSetting
    {
        public SettingScope Scope { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    public enum SettingScope
    {
        System
    }
}

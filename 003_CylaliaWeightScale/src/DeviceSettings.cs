/*
 * Pairs a device identifier with its CustomWeightScaleSettings in a serializable holder; the
 * parameterless constructor leaves both null, and the other sets both from its arguments.
 */
using System;
using CylaLia.ProcessForce.WeightScaleBase;

namespace Cylalia.WeightScale
{
    [Serializable]
    public class DeviceSettings
    {
        public string deviceID { get; set; }

        public CustomWeightScaleSettings settings { get; set; }

        public DeviceSettings(string deviceID, CustomWeightScaleSettings settings)
        {
            this.deviceID = deviceID;
            this.settings = settings;
        }

        public DeviceSettings()
        {
            deviceID = null;
            settings = null;
        }
    }
}

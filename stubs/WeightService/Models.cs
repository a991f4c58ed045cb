// Stand-in for the weight service's client models (CylaLia.WeightService.ProxyClient.Models and
// CylaLia.Gateway.Plugin.Interfaces.Models.Weight), which are outside this project: only the members that the
// configuration manager calls.
namespace CylaLia.WeightService.ProxyClient.Models
{
    public class BasePrintModel
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class WeightScaleModel
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Localization { get; set; }

        public string Barcode { get; set; }

        public int SessionLifeTime { get; set; }
    }
}

namespace CylaLia.Gateway.Plugin.Interfaces.Models.Weight
{
    /// <summary>A scale that the weight service serves.</summary>
    public class WeightScaleDevice
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}

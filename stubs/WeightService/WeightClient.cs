// Stand-in for the weight service's client (CylaLia.WeightService.WeightClientAPI). The AppEngine weight service
// that it talks to is a host outside this project and is not rebuilt: this client never connects.
using CylaLia.Gateway.Plugin.Interfaces.Models.Weight;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CylaLia.WeightService.WeightClientAPI
{
    public class WeightClient
    {
        public WeightClient(string webAddress)
        {
        }

        public bool IsConnected => false;

        /// <summary>A weight read by one of the service's scales; never raised, as there is no service.</summary>
        public event Action<WeightScaleDevice, decimal> weightReaded { add { } remove { } }

        public Task<List<WeightScaleDevice>> GetDevices()
            => Task.FromException<List<WeightScaleDevice>>(new InvalidOperationException("Not connected to the weight service"));
    }
}

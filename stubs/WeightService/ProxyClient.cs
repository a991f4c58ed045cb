// Stand-in for the weight service's proxy client (CylaLia.WeightService.ProxyClient), which is outside this
// project: only the flag that the label printing service sets when it stops.
namespace CylaLia.WeightService.ProxyClient
{
    public static class ProxyClient
    {
        public static bool ApplicationClosed { get; set; }
    }
}

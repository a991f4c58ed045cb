namespace CylaLia.LabelPrintingProxy.Core.tools
{
    /// <summary>
    /// The proxy's name for the label printing engine's singleton: both names give the same instance.
    /// </summary>
    public class SingletonBaseClass<T> : CylaLia.LabelPrinting.Core.SingletonBaseClass<T> where T : class, new()
    {
    }
}

using NLog;
using System;

namespace CylaLia.LabelPrintingProxy.Core
{
    /// <summary>
    /// The proxy's log: Logger takes the service's lines, RequestTimer one line per finished request.
    /// </summary>
    public class PrintingServiceLog
    {
        public Logger Logger { get; } = LogManager.GetLogger("PrintingService");

        public Logger RequestTimer { get; } = LogManager.GetLogger("RequestTimer");

        public string PrepareStatement(Exception ex, string message = null)
        {
            return (message == null ? "" : message + ": ") + ex;
        }

        public string PrepareTraceStatement(string message, string title, int code = 0, string location = null, string method = null)
        {
            return title + ": " + message + (method == null ? "" : string.Format(" [{0}] {1} {2}", code, location, method));
        }
    }
}

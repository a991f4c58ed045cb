/*
 * Lists the stages of a queued print request; the request manager starts only requests still
 * Awaiting.
 */
using CylaLia.LabelPrintingProxy.Core;
using CylaLia.LabelPrinting.Core; using CylaLia.LabelPrintingProxy.Core.tools;
using CylaLia.LabelPrintingProxy.API.Models;

namespace CylaLia.LabelPrintingProxy.API.Utilities
{
    public enum RequestStatusEnum
    {
        Awaiting,
        Executing,
        Finished
    }
}

using CylaLia.LabelPrintingProxy.Core;
using System.Collections.Generic;

namespace CylaLia.LabelPrintingProxy.API.Models
{
    public static class SystemPrinterSettings
    {
        /// <summary>
        /// The names of the printers installed on this machine, read as the printing manager reads them.
        /// </summary>
        public static List<string> GetInstalledPrinters()
        {
            return new SystemPrinters().InitializeSystemPrinters();
        }
    }
}

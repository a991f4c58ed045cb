using CylaLia.LabelPrintingProxy.Core.tools;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace CylaLia.LabelPrintingProxy.Core
{
    public class SystemPrinters
    {
        /// <summary>
        /// Reads the names of the printers installed on this machine.
        /// </summary>
        public List<string> InitializeSystemPrinters()
        {
            var names = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace("Installed printers: " + string.Join(", ", names));
            return names;
        }
    }
}

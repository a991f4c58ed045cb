/*
 * Describes one configured printer: its code, the physical device name, the driver file name, and
 * a settings dictionary that AssignADriver copies onto the driver's matching settings.
 */
using System.Collections.Generic;

namespace CylaLia.LabelPrintingProxy.API.Models
{
    public class PrinterConfig
    {
        /// <summary>
        /// Starts parameters as an empty dictionary. It is a public field, though, and
        /// PrintingManager replaces it with the configured dictionary, which may be null.
        /// </summary>
        public PrinterConfig()
        {
            parameters = new Dictionary<string, object>();
        }

        private string printerCode;
        private string physicalName;
        private string printerDriverName;
        public Dictionary<string, object> parameters;

        public string PrinterCode
        {
            get
            {
                return printerCode;
            }

            set
            {
                printerCode = value;
            }
        }

        public string PhysicalName
        {
            get
            {
                return physicalName;
            }

            set
            {
                physicalName = value;
            }
        }

        public string PrinterDriverName
        {
            get
            {
                return printerDriverName;
            }

            set
            {
                printerDriverName = value;
            }
        }
    }
}

/*
 * Holds two strings for an order, FileOrder and FileToPrint, as plain get/set properties with no
 * validation; both start as null and stay null until a caller sets them.
 */
using System.Xml.Serialization;
using IO = System.IO;

namespace CylaLia.LabelPrintingProxy.API.Models
{
    public class Order
    {
        private string fileOrder;
        private string fileToPrint;

        public string FileOrder
        {
            get
            {
                return fileOrder;
            }

            set
            {
                fileOrder = value;
            }
        }

        public string FileToPrint
        {
            get
            {
                return fileToPrint;
            }

            set
            {
                fileToPrint = value;
            }
        }
    }
}

/*
 * Bundles what one order print needs: the three file names FileNameReport, FileNameRunParameters
 * and FileNameRapParameters, the loaded Report and RunParameters, and a report-parameter list with
 * its connection text. The four-argument constructor is for plain prints and leaves the Rap file
 * name, the connection and the list at their empty defaults. The seven-argument constructor sets
 * every field. The report, run parameters, report parameters and connection are the same data that
 * Result's six-argument constructor carries to PrintingManager.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using IO = System.IO;

namespace CylaLia.LabelPrintingProxy.API.Models
{
    internal class OrderPrint
    {
        /// <summary>
        /// The string fields start empty rather than null, so an instance built with the shorter
        /// constructor returns empty strings for the file name and connection it never set.
        /// </summary>
        private string fileNameReport = string.Empty;
        private string fileNameRunParameters = string.Empty;
        private string fileNameRapParameters = string.Empty;
        private LabelPrinting.Drivers.Report report;
        private LabelPrinting.Drivers.RunParameters runParameters;
        /// <summary>
        /// Starts as an empty list; the long constructor replaces it with the caller's list, which
        /// may be null.
        /// </summary>
        private List<KeyValuePair<string, string>> repParameters = new List<KeyValuePair<string, string>>();
        private string connection = string.Empty;

        public OrderPrint(string fileNameReport, string fileNameRunParameters, LabelPrinting.Drivers.Report report, LabelPrinting.Drivers.RunParameters runParameters)
        {
            FileNameReport = fileNameReport;
            FileNameRunParameters = fileNameRunParameters;
            Report = report;
            RunParameters = runParameters;
        }

        /// <summary>
        /// The caller's list is stored by reference, so later changes to that list show through
        /// RepParameters.
        /// </summary>
        public OrderPrint(string fileNameReport, string fileNameRunParameters, string fileNameRapParameters, LabelPrinting.Drivers.Report report, LabelPrinting.Drivers.RunParameters runParameters, List<KeyValuePair<string, string>> repParameters, string connection)
        {
            FileNameReport = fileNameReport;
            FileNameRunParameters = fileNameRunParameters;
            FileNameRapParameters = fileNameRapParameters;
            Report = report;
            RunParameters = runParameters;
            RepParameters = repParameters;
            Connection = connection;
        }

        public List<KeyValuePair<string, string>> RepParameters
        {
            get
            {
                return repParameters;
            }

            set
            {
                repParameters = value;
            }
        }

        public string Connection
        {
            get
            {
                return connection;
            }

            set
            {
                connection = value;
            }
        }

        public string FileNameReport
        {
            get
            {
                return fileNameReport;
            }

            set
            {
                fileNameReport = value;
            }
        }

        public string FileNameRunParameters
        {
            get
            {
                return fileNameRunParameters;
            }

            set
            {
                fileNameRunParameters = value;
            }
        }

        public string FileNameRapParameters
        {
            get
            {
                return fileNameRapParameters;
            }

            set
            {
                fileNameRapParameters = value;
            }
        }

        public LabelPrinting.Drivers.Report Report
        {
            get
            {
                return report;
            }

            set
            {
                report = value;
            }
        }

        public LabelPrinting.Drivers.RunParameters RunParameters
        {
            get
            {
                return runParameters;
            }

            set
            {
                runParameters = value;
            }
        }
    }
}

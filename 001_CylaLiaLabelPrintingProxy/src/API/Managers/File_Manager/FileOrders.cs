/*
 * Turns the order files dropped in an input folder into print orders. GetListToPrint lists the
 * "*.dat*" files in FolderIn sorted by name, pairs each report file with run-parameter files named
 * after it, deserializes the report and its run parameters, and points the report at the shared
 * reports directory. When a third file exists, getReportDataFromFile and LstToKeyValue read it as
 * key=value lines plus one final line. FolderIn must be set before the scan.
 */
using CylaLia.LabelPrinting.Core;
using CylaLia.LabelPrinting.Drivers;
using CylaLia.LabelPrintingProxy.Core;
using CylaLia.LabelPrintingProxy.API.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CylaLia.LabelPrintingProxy.API.Managers.File_Manager
{
    class FileOrders
    {
        private string folderIn;

        public string FolderIn
        {
            get { return folderIn; }
            set { folderIn = value; }
        }
        /// <summary>
        /// Splits each line at its first '=': "a=b=c" gives key "a" and value "b=c". A line without
        /// '=' makes IndexOf return -1, and Substring then throws.
        /// </summary>
        private List<KeyValuePair<string, string>> LstToKeyValue(List<string> lst)
        {

            List<KeyValuePair<string, string>> l = new List<KeyValuePair<string, string>>();
            foreach (string t in lst)
            {
                int index = t.IndexOf('=');
                string key = t.Substring(0, index);
                string value = t.Substring(index + 1, t.Length - index - 1);
                l.Add(new KeyValuePair<string, string>(key, value));
            }
            return l;
        }

        /// <summary>
        /// Treats the last line as one plain string and every earlier line as a key=value pair. The
        /// result holds the pair list first and the string second. An empty file throws when the
        /// last line is read.
        /// </summary>
        private List<object> getReportDataFromFile(string file)
        {
            List<string> l = File.ReadAllLines(file).ToList();
            List<object> lo = new List<object>();
            string connection = l[l.Count - 1];
            l.RemoveAt(l.Count - 1);
            lo.Add(LstToKeyValue(l));
            lo.Add(connection);

            return lo;
        }





        public List<OrderPrint> GetListToPrint()
        {
            List<OrderPrint> lst = new List<OrderPrint>();
            DirectoryInfo dir = new DirectoryInfo(FolderIn);
            FileInfo[] allRepFiles = dir.GetFiles("*.dat*");
            if (allRepFiles.Length > 0)
            {
                string[] filenames = allRepFiles.Select(e => e.Name).ToArray();
                Array.Sort(filenames);
                foreach (string name in filenames)
                {
                    string repFile = name;
                    // For "0001_Rep.dat" the partner names are "0001_Run.da1", which is required,
                    // and "0001_Run.da2", which is optional. A name without "_Rep.dat" is left
                    // unchanged by Replace.
                    string runFile = repFile.Replace("_Rep.dat", "_Run.da1");
                    string rapFile = repFile.Replace("_Rep.dat", "_Run.da2");
                    if (System.IO.File.Exists(FolderIn + "\\" + repFile) && System.IO.File.Exists(FolderIn + "\\" + runFile))
                    {
                        try
                        {
                            CylaLia.LabelPrinting.Core.Tools.Serializer s = new LabelPrinting.Core.Tools.Serializer();
                            Report r = s.DeSerializeObject<Report>(FolderIn + "\\" + repFile);
                            RunParameters rn = s.DeSerializeObject<RunParameters>(FolderIn + "\\" + runFile);
                            // The report's file field holds a UTF-8 file name, which is rewritten
                            // to a full path under ConfDirectoryReports. Each read of that
                            // property also copies the bundled reports into that folder.
                            string rFile = System.Text.Encoding.UTF8.GetString(r.ReportFile);
                            string newRepFile = RequestManager.ConfDirectoryReports + "\\" + rFile;
                            r.ReportFile = System.Text.Encoding.UTF8.GetBytes(newRepFile);
                            if (System.IO.File.Exists(FolderIn + "\\" + rapFile))
                            {
                                List<object> lo = getReportDataFromFile(FolderIn + "\\" + rapFile);
                                if (lo.Count == 2)
                                {
                                    List<KeyValuePair<string, string>> conn = (List<KeyValuePair<string, string>>)lo[0];
                                    string rap = (string)lo[1];
                                    lst.Add(new OrderPrint(repFile, runFile, rapFile, r, rn, conn, rap));
                                }
                                else throw new Exception("Error decode report file");
                            }
                            else
                            {
                                lst.Add(new OrderPrint(repFile, runFile, r, rn));
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure skips only this order, after logging it. Its files stay in
                            // the input folder, so a later scan picks the order up again.
                            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, "Error DeSerialize"));
                        }

                    }
                }
            }
            return lst;
        }
    }
}

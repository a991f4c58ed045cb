/*
 * Runs the proxy's print-order pipeline. QueryRequests scans the IN folder through FileOrders and
 * queues one request per order in a concurrent dictionary keyed by request id, skipping ids that
 * are already queued. ProcessRequest takes the same lock that AreThereRequests uses, picks an
 * Awaiting request and starts a worker thread. That thread prints the request through
 * PrintingManager, moves its files to OUT, removes it from the queue and lowers a shared thread
 * counter. Files leave IN before the request leaves the queue, so a scan never re-queues an order
 * that is running or already done.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CylaLia.LabelPrintingProxy.Core;
using NLog; using CylaLia.LabelPrintingProxy.Core.tools;
using CylaLia.LabelPrintingProxy.API.Models;
using CylaLia.LabelPrintingProxy.API.Utilities;
using CylaLia.LabelPrintingProxy.API.Managers.Print_Managers;
using CylaLia.LabelPrintingProxy.API.Threading;
using System.Threading;

namespace CylaLia.LabelPrintingProxy.API.Managers.File_Manager
{
    /// <summary>
    /// A caller drives this contract by calling QueryRequests to load orders, AreThereRequests to
    /// check for waiting work and ProcessRequest to start one. CloseThreads is called on shutdown.
    /// </summary>
    public interface IRequestManager
    {
        void AddRequest(RequestBM r);

        void RemoveRequest(long requestid);

        bool AreThereRequests { get; }

        void QueryRequests();

        void ProcessRequest();

        int GetRefreshRate();

        void CloseThreads();
    }


    public class RequestManager : IRequestManager
    {
        public static string ConfDirectoryPathIN
        {
            get
            {
                // This path differs from the "CylaLia" folders used for reports and PDFs below.
                return System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\CylaLia\CT Label Proxy Printing\Orders\IN";
            }
        }

        public static string ConfDirectoryPathOUT
        {
            get
            {
                return System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\CylaLia\CT Label Proxy Printing\Orders\OUT";
            }
        }
        /// <summary>
        /// The first pass copies every file with overwrite. The second pass copies the same list
        /// without overwrite, so each file already exists and throws an IOException, which is
        /// printed and skipped. Any other failure is logged and ends the copy.
        /// </summary>
        public static void CopyFiles(string sourceDir, string backupDir)
        {
            try
            {
                string[] pdfFiles = Directory.GetFiles(sourceDir, "*.*");
                string[] textFiles = Directory.GetFiles(sourceDir, "*.*");

                foreach (string pdfFile in pdfFiles)
                {
                    // Strips the source folder and its separator to get the bare name: with
                    // sourceDir "C:\R", the file "C:\R\a.rpt" becomes "a.rpt".
                    var fileName = pdfFile.Substring(sourceDir.Length + 1);
                    File.Copy(Path.Combine(sourceDir, fileName), Path.Combine(backupDir, fileName), true);
                }

                foreach (string textFile in textFiles)
                {
                    var fileName = textFile.Substring(sourceDir.Length + 1);
                    try
                    {
                        File.Copy(Path.Combine(sourceDir, fileName), Path.Combine(backupDir, fileName));
                    }
                    catch (System.IO.IOException ex)
                    {
                        Console.WriteLine(ex.Message);
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, string.Format("Error while copying reports from {0} to {1} ", sourceDir, backupDir)));
                return;
            }
        }
        /// <summary>
        /// Each read makes sure the ProgramData Reports folder and the Reports folder beside the
        /// running assembly exist, then copies the assembly's files over the ProgramData ones with
        /// overwrite. The ProgramData path is returned even when creating or copying fails, because
        /// those errors are only logged.
        /// </summary>
        public static string ConfDirectoryReports
        {
            get
            {           
                string ProgramData = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string PDReports = Path.Combine(ProgramData, "CylaLia", "CT Label Proxy Printing", "Reports");
                if (!System.IO.File.Exists(PDReports)) { System.IO.Directory.CreateDirectory(PDReports); }
                var AssemblyLocation = string.Empty;
                try
                {
                    var assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    AssemblyLocation = System.IO.Path.Combine(assemblyPath, "Reports");
                    if (!System.IO.File.Exists(AssemblyLocation)) { System.IO.Directory.CreateDirectory(AssemblyLocation); }
                    CopyFiles(AssemblyLocation, PDReports);
                }
                catch (Exception ex)
                {
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, string.Format("Error while moving reports from {0} to {1} ", AssemblyLocation, PDReports)));
                }
                    return PDReports;
            }
        }
        /// <summary>
        /// Each read makes sure the PDF folder exists. A failure to create it is logged, and the
        /// path is still returned.
        /// </summary>
        public static string ConfDirectoryPDF
        {
            get
            {
                string ProgramData = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string PDPDF = Path.Combine(ProgramData, "CylaLia", "CT Label Proxy Printing", "PDF");
                try
                {
                    if (!System.IO.File.Exists(PDPDF)) System.IO.Directory.CreateDirectory(PDPDF);
                }
                catch (Exception ex)
                {
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, string.Format("Error create folder reports from {0} ", PDPDF)));
                }
                    return PDPDF;
            }
        }


        protected PrintingManager PM = null;
        private FileOrders FO = null;
        /// <summary>
        /// Holds the known requests keyed by request id. An entry stays from the moment
        /// QueryRequests adds it until its worker thread calls ThreadFinished.
        /// </summary>
        protected ConcurrentDictionary<long, RequestPR> RequestsQueue = null;
        /// <summary>
        /// Makes AreThereRequests and ProcessRequest take turns, so the check for waiting work and
        /// the pick-and-start step don't interleave.
        /// </summary>
        protected object _lock = null;
        /// <summary>
        /// Counts worker threads that have started and not yet finished. SetRequestInMotion raises
        /// it, ThreadFinished lowers it, and ProcessRequest reads it to cap new threads.
        /// </summary>
        private long threadCounter = 0;

        List<Tuple<string, string, string, Dictionary<string, object>>> printerConf = new List<Tuple<string, string, string, Dictionary<string, object>>>();

        /// <summary>
        /// Creates the IN and OUT folders, which does nothing when they already exist, before
        /// anything reads them, then points FileOrders at IN.
        /// </summary>
        public RequestManager(List<Tuple<string, string, string, Dictionary<string, object>>> printerConf)
        {
            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Info("Initializing RequestManager");
            DirectoryInfo Din = new DirectoryInfo(ConfDirectoryPathIN);
            Din.Create();
            DirectoryInfo Dout = new DirectoryInfo(ConfDirectoryPathOUT);
            Dout.Create();
            _lock = new object();
            this.printerConf = printerConf;
            RequestsQueue = new ConcurrentDictionary<long, RequestPR>();
            PM = new PrintingManager(printerConf);
            FO = new FileOrders();
            FO.FolderIn = RequestManager.ConfDirectoryPathIN;
            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Info("RequestManager Initialized");
        }

        public int GetRefreshRate()
        {
            return 5;
        }

        public void AddRequest(RequestBM r)
        {
            // The key is the id converted to int, and that conversion throws OverflowException for
            // ids outside the int range. TryAdd leaves an existing entry with the same id
            // untouched.
            RequestsQueue.TryAdd(Convert.ToInt32(r.TDT.RequestId), new RequestPR(r));
        }

        public void SetRequestInMotion(long requestid, Thread thread)
        {
            // The request must already be queued, because the dictionary indexer throws
            // KeyNotFoundException otherwise.
            RequestsQueue[requestid].InMotion(thread);
            System.Threading.Interlocked.Increment(ref threadCounter);
        }

        public RequestPR GetRequestFromQueue()
        {
         
           // Returns the first Awaiting entry in the dictionary's enumeration order, which is not
           // necessarily the oldest. When nothing is waiting, FirstOrDefault yields a default pair
           // whose Value is null.
           return RequestsQueue.Where(w => w.Value.Status == RequestStatusEnum.Awaiting).FirstOrDefault().Value;                
        } 

        public void RemoveRequest(long requestid)
        {
            RequestPR request;

            // A missing id is only traced, not thrown.
            if (!RequestsQueue.TryRemove(requestid, out request))
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Error while trying to dequeue a request", "Error", -1, System.Reflection.Assembly.GetExecutingAssembly().Location, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }

        public bool AreThereRequests
        {
            get
            {

                lock (_lock)
                {
                    return (RequestsQueue.Any(c => c.Value.Status == RequestStatusEnum.Awaiting));
                }
            }
        }
        public void QueryRequests()
        {
            // Each scan re-reads every order still in IN, including ones already queued, and the
            // id check below drops those.
            List<OrderPrint> o = FO.GetListToPrint();

            IList<RequestBM> rl = new List<RequestBM>();
            foreach (OrderPrint op in o)
            {
                RequestBM r = new RequestBM();
               
                // Each request carries one Result built from the order. It also carries the names
                // of its three files, so the worker can move them to OUT afterwards.
                r.procRes.Clear();
                r.TDT.RequestId = op.RunParameters.RequestId;
                r.procRes.Add(
                     new Result(
                         op.RunParameters.TemplateCode,
                         op.RunParameters.PrinterCode,
                         op.Report,
                         op.RunParameters,
                         op.RepParameters,
                         op.Connection
                         )
                     );
                r.Files.Add(op.FileNameReport);
                r.Files.Add(op.FileNameRunParameters);
                r.Files.Add(op.FileNameRapParameters);
                rl.Add(r);
            }
            for (int i = 0; i < rl.Count; i++)
            {
                if (!RequestsQueue.ContainsKey(Convert.ToInt32(rl[i].TDT.RequestId))) AddRequest(rl[i]);
            }
        }
        public void ProcessRequest()
        {
            lock (_lock)
            {
                RequestPR rp = GetRequestFromQueue();
                try
                {
                    // The check and the increment in SetRequestInMotion both happen under _lock.
                    // At 100 running threads the check passes and the count becomes 101. After
                    // that, calls return without starting anything until a thread finishes.
                    if (Interlocked.Read(ref threadCounter) > 100)
                    {
                        SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Thread count for handling requests has reached its limit. Please wait until threads become available", "Limit reached"));
                        return;
                    }
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Creating new request thread. Request ID = " + rp.RequestBM.TDT.RequestId.ToString(), "New Request Thread"));
                    CreateWorkerThread(rp);
                }
                catch (Exception ex)
                {
                    // A failure while starting still calls JobWellDone, as ThreadFinished does,
                    // but the request is not removed from the queue here.
                    rp.JobWellDone();
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, "Error while processing request"));
                }
            }
        }
        protected virtual bool CreateWorkerThread(RequestPR request)
        {
             // If LockHolder reports failure, no thread is created and false is returned.
             // ProcessRequest ignores that result, and the request stays queued for a later call.
             using (LockHolder<RequestPR> lockholder = new LockHolder<RequestPR>(request, 1000))
            {
                if (lockholder.LockSuccessful)
                {
                    Thread t = new Thread(() =>
                    {
                        Stopwatch processTimer = new Stopwatch();
                        processTimer.Start();
                        
                        IList<LabelPrinting.Drivers.PrintResult> response = new List<LabelPrinting.Drivers.PrintResult>();
                        // Results flagged with Error are left out, so
                        // NumberOfTemplatesGoingToPrint counts only the results sent to the
                        // printer.
                        List<Result> toBePrinted = request.RequestBM.procRes.Where(c => c.Error == false).ToList();

                        request.NumberOfTemplatesGoingToPrint = toBePrinted.Count;

                        try
                        {
                            if (toBePrinted.Count > 0)
                            {
                                Stopwatch printTimer = new Stopwatch();
                                printTimer.Start();
                                //This stopwatch is used just to test how long does it take to communicate with external programs (e.g. printer server).
                                response = PM.SetToPrint(toBePrinted);
                                printTimer.Stop();
                                // The cast binds before the division, so this gives whole seconds
                                // rounded down: 2,500 ms gives 2.
                                request.PrintingInSeconds = (int)printTimer.ElapsedMilliseconds / 1000;

                                // Each result reported as unsuccessful counts as one template not
                                // printed.
                                foreach (var item in response)
                                    if (!item.Sucess)
                                        request.NumberOfTemplatesNotPrinted++;
                            }
                        }
                        catch (Exception ex)
                        {
                            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, "Error @Processing Request"));
                        }
                        finally
                        {
                            // This runs even when printing threw, so a failed order is still moved
                            // to OUT and is not retried. Moving the files before ThreadFinished
                            // removes the queue entry keeps a concurrent scan from re-queuing the
                            // order.
                            MoveFilesToOut(request);
                            processTimer.Stop();
                            request.ProcessedTime = (int)processTimer.ElapsedMilliseconds / 1000;
                            ThreadFinished(request);
                        }
                    }
                    );

                    // Marks the request in motion and raises the thread counter before the thread
                    // starts, so the decrement in ThreadFinished always follows the increment.
                    SetRequestInMotion(Convert.ToInt32(request.RequestBM.TDT.RequestId), t);
                    t.Start();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public void CloseThreads()
        {
            foreach (KeyValuePair<long, RequestPR> r in RequestsQueue)
                r.Value.Thread.Abort();
        }

        public void MoveFilesToOut(RequestPR request)
        {
            try
            {
                foreach (string r in request.RequestBM.Files)
                {
                    string source = RequestManager.ConfDirectoryPathIN + "\\" + r;
                    string target = RequestManager.ConfDirectoryPathOUT + "\\" + r;

                    // File.Move fails when the target exists, so an older copy in OUT is deleted
                    // first, and names whose source is missing are skipped. One try block covers
                    // the whole loop, so an error stops the remaining files.
                    if (System.IO.File.Exists(target)) { System.IO.File.Delete(target); }

                    if (System.IO.File.Exists(source)) { System.IO.File.Move(source, target); }
                }
            }
            catch (Exception ex)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, "Error Moving file to OUT"));
            }
        }

        public static void RemoveFilesOlderThanOneWeek()
        {
            try
            {

                // Deletes files in OUT that have not been accessed for more than seven days. The
                // list is built before any deletion, and a failure stops the rest and is logged.
                Directory.GetFiles(ConfDirectoryPathOUT).Select(f => new FileInfo(f))
                                                     .Where(f => f.LastAccessTime < DateTime.Now.AddDays(-7))
                                                     .ToList()
                                                     .ForEach(f => f.Delete());
            }
            catch (Exception ex)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex, "Error Deleting file from OUT"));
            }
        }
        /// <summary>
        /// Marks the request done, logs its timing, removes it from the queue and then frees its
        /// thread slot. The files were already moved by then, so a later scan cannot re-add this id
        /// from IN.
        /// </summary>
        public void ThreadFinished(RequestPR request)
        {
            long reqid = request.RequestBM.TDT.RequestId;
            request.JobWellDone();
            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace(string.Format("Request {0} has finished. Thread: {1} Time: {2}", reqid, request.Thread.Name, request.timer.Elapsed));
            SingletonBaseClass<PrintingServiceLog>.Instance.RequestTimer.Info(request.LogRequest());
            RemoveRequest(reqid);
            Interlocked.Decrement(ref threadCounter);
        }
    }
}

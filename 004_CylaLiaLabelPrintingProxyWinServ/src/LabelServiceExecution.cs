/*
 * Runs the label proxy's request loop. A polling loop on the caller's thread asks RM every 500 ms
 * whether requests are pending and processes them. A background check thread calls
 * RM.QueryRequests when the refresh interval has passed or when a file is created or changed in
 * the request-in directory. The watcher raises NewRequest, and the check thread clears it after
 * each query. RM must be assigned before either start method runs. StopServiceExecution moves the
 * state to Shutting_Down, which ends the polling loop; the loop then closes RM's threads, aborts
 * the check thread and ends in Stopped.
 */
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using CylaLia.LabelPrintingProxy.API.Managers.File_Manager;
using System;
using CylaLia.LabelPrintingProxy.Core;
using CylaLia.LabelPrintingProxy.Core.tools;
using CylaLia.WeightService.ProxyClient;
using NLog;
using System.Data.Odbc;

namespace CylaLia.LabelPrintingProxy.WinService
{
    /// <summary>
    /// Stopped is the initial and final state. Running keeps the polling loop alive, and
    /// Shutting_Down makes it run the cleanup once.
    /// </summary>
    public enum State
    {
        Running,
        Shutting_Down,
        Stopped
    }
    public class LabelServiceExecution

    {
        private State currentState = State.Stopped;
        public State CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }

        /// <summary>
        /// Written by FileSystemWatcher event threads and cleared by the check thread, so both
        /// accessors take the lock. That lock is the static one also used by GetInstance.
        /// </summary>
        private bool newRequest = false;
        public bool NewRequest
        {
            get
            {
                lock (myInstanceLock)
                {
                    return newRequest;
                }

            }
            set
            {
                lock (myInstanceLock)
                {
                    newRequest = value;
                }

            }
        }

        public IRequestManager RM { get; set; }
        private static readonly object myInstanceLock = new object();
        private static LabelServiceExecution instance;

        /// <summary>
        /// Double-checked creation of the shared instance. The constructor is public, so other
        /// instances can exist; this method only ever returns the cached one.
        /// </summary>
        public static LabelServiceExecution GetInstance()
        {
            if (instance == null)
            {
                lock (myInstanceLock)
                {
                    if (instance == null)
                        instance = new LabelServiceExecution();
                }
            }
            return instance;
        }


        /// <summary>
        /// Compared against the stopwatch's TotalSeconds, so it is read as seconds. It is 0 until a
        /// start method loads it from RM.
        /// </summary>
        private int refreshrate;
        Thread RequestCheckThread;
        FileSystemWatcher watcher;


        /// <summary>
        /// Creates the check thread without starting it, because a start method starts it. A Thread
        /// can be started only once, so only one start call per instance can succeed. If
        /// construction throws, the error is logged and RequestCheckThread stays null.
        /// </summary>
        public LabelServiceExecution()
        {
            
            try
            {
              SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Info("Initializing Service Execution");
                RequestCheckThread = new Thread(new ThreadStart(this.ProcessCheckThread));

            }
            catch (Exception ex)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex), "Printining Service Error");
            }

        }

        /// <summary>
        /// Collects up to depth inner-exception messages and leaves out the outer one. Example:
        /// with depth 4 and chain A→B→C, it returns "[B][C]", using the messages of B and C.
        /// </summary>
        private string getInnerException(Exception ex, int depth)
        {
            string r = "";
            var e = ex;
            for (int i = 0; i < depth; i++)
            {
                var ie = e.InnerException;
                if (ie != null)
                {
                    r += "[" + ie.Message + "]";
                    e = ie;
                }
                else
                    break;

            }
            return r;

        }

        /// <summary>
        /// Same loop as StartServiceExecution, but GetRefreshRate and Start run inside the try.
        /// Their failures are therefore logged rather than thrown, and there is no process-exit
        /// path.
        /// </summary>
        public void JustMock()
        {
            currentState = State.Running;


            try
            {
                refreshrate = RM.GetRefreshRate();

                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace("Starting request check thread");
                RequestCheckThread.Start();

                while (currentState == State.Running)
                {
                    if (RM.AreThereRequests)
                    {
                        RM.ProcessRequest();

                        SingletonBaseClass<PrintingServiceLog>.Instance.Logger.
                        Trace(
                            SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Creating a new thread for a request ", "New Request Thread"));

                    }
                    Thread.Sleep(500);

                }

                // Runs at most once, because its body sets Stopped.
                while (currentState == State.Shutting_Down)
                {
                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace("Shutting down the service. Closing all threads..");

                    RequestCheckThread.Abort();
                    RM.CloseThreads();
                    currentState = State.Stopped;
                }

            }
            catch (Exception ex)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.
                Logger
                    .Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex), "Label Service Error");

            }
        }


        /// <summary>
        /// GetRefreshRate and Thread.Start run outside any try, so a failure there propagates to
        /// the caller before the loop begins.
        /// </summary>
        public void StartServiceExecution()
        {
            currentState = State.Running;
            refreshrate = RM.GetRefreshRate();

            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace("Starting request check thread");
            RequestCheckThread.Start();

            bool closeMean = false;

            try
            {
                closeMean = true;

            }
            catch (Exception ex)
            {

                var innter = getInnerException(ex, 4);
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error("Error while initializing license server client. Exception: " + ex.Message + innter);
                currentState = State.Shutting_Down;
            }


            try
            {

            while (currentState == State.Running)
            {
                if (RM.AreThereRequests)
                {
                    RM.ProcessRequest();

                    SingletonBaseClass<PrintingServiceLog>.Instance.Logger.
                    Trace(
                        SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Creating a new thread for a request ", "New Request Thread"));

                }
                Thread.Sleep(500);

            }

            // Here RM's threads are closed before the check thread is aborted, which is the
            // reverse of JustMock's order.
            while (currentState == State.Shutting_Down)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Trace("Shutting down the service. Closing all threads..");

                    RM.CloseThreads(); 
                    RequestCheckThread.Abort();
                currentState = State.Stopped;
                    if (!closeMean)
                        System.Environment.Exit(0);
            }

            }
            catch (Exception ex)
            {
                SingletonBaseClass<PrintingServiceLog>.Instance.
                Logger
                    .Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex), "Label Service Error");

            }
        }


        private void pipeServer_PipeMessage(string Reply)
        {

            NewRequest = true;
        }

        public void ProcessCheckThread()
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Backslashes in the configured path become the platform separator before watching.
            // Creation and change events both go to OnChanged.
            watcher = new FileSystemWatcher(RequestManager.ConfDirectoryPathIN.Replace('\\', Path.DirectorySeparatorChar)) { EnableRaisingEvents = true };
            watcher.Created += OnChanged;
            watcher.Changed += OnChanged;

            while (true)
            {
                // The body runs once the interval has passed or a file event arrived. Example:
                // with refreshrate 30, a query runs after just over 30 s; a file event at 10 s
                // triggers an immediate query and restarts the 30 s count. After a query both
                // conditions are normally false, so the inner loop exits unless another event
                // arrived meanwhile.
                while ((stopWatch.Elapsed.TotalSeconds > refreshrate) || NewRequest)
                {
                    {
                        try
                        {
                            RM.QueryRequests();
                        }
                        catch(OdbcException ex)
                        {
                            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex), "Label Proxy Service Error OdbcException");
                            
                        }
                        catch(InvalidOperationException ex)
                        {
                            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex), "Label Proxy Service Error InvalidOperationException");
                        }
                        catch (Exception ex)
                        {
                            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Error(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareStatement(ex), "Label Proxy Service Exception");
                            // Any other exception is rethrown and ends the check thread, while the
                            // polling loop keeps running without new queries.
                            throw;
                            
                        }
                        
                        // Reached after logged ODBC or InvalidOperation errors too. A failed query
                        // is therefore not retried until the next interval or file event.
                        NewRequest = false;
                        
                        stopWatch.Stop();
                        stopWatch.Reset();
                        stopWatch.Start();
                    }
                }
                try
                {
                    Thread.Sleep(50);
                }
                catch (ThreadAbortException e)
                {
                    Console.WriteLine("Thread - caught ThreadAbortException - resetting.");
                    Console.WriteLine("Exception message: {0}", e.Message);
                }

            }
        }

        /// <summary>
        /// Only signals shutdown and does not wait for the loop. Disposing the watcher stops
        /// further file events, and the shared ProxyClient.ApplicationClosed flag is set.
        /// </summary>
        public void StopServiceExecution()
        {
            SingletonBaseClass<PrintingServiceLog>.Instance.Logger.Info(SingletonBaseClass<PrintingServiceLog>.Instance.PrepareTraceStatement("Stopping Service Proxy Executiong", "Stop"));

            currentState = State.Shutting_Down;
            watcher?.Dispose();
            CylaLia.WeightService.ProxyClient.ProxyClient.ApplicationClosed = true;

        }

        /// <summary>
        /// The path is passed along but ignored. Any create or change in the folder only raises
        /// NewRequest.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
            => pipeServer_PipeMessage(e.FullPath);
    }

}

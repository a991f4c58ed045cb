/*
 * Tracks one RequestBM through its run. The status moves from Awaiting to Executing when InMotion
 * records the thread and starts the stopwatch. It moves to Finished when JobWellDone stops the
 * stopwatch and stores the whole elapsed seconds. LogRequest then formats the counters and timings
 * into a single semicolon-separated line. ProcessedTime and PrintingInSeconds are not set inside
 * this class.
 */
using CylaLia.LabelPrintingProxy.API.Models;
using System;
using System.Diagnostics;
using System.Threading;

namespace CylaLia.LabelPrintingProxy.API.Utilities
{
    public class RequestPR
    {
        public RequestPR(RequestBM request)
        {
            RequestBM = request;
            Status = RequestStatusEnum.Awaiting;
            Thread = null;
        }

        public RequestBM RequestBM { get; set; }
        public RequestStatusEnum Status { get; set; }
        public Thread Thread { get; set; }

        public int NumberOfTemplatesGoingToPrint { get; set; }

        public int NumberOfTemplatesPrintedSuccessfully
        {
            // Derived rather than stored: 10 templates going to print with 3 not printed gives 7.
            get { return NumberOfTemplatesGoingToPrint - NumberOfTemplatesNotPrinted; }
        }

        public int NumberOfTemplatesNotPrinted { get; set; }

        public int ProcessedTime = 0, PrintingInSeconds = 0, RequestInSeconds = 0;

        public Stopwatch timer = new Stopwatch();

        public void InMotion(Thread thread)
        {
            Status = RequestStatusEnum.Executing;
            Thread = thread;
            timer.Start();
        }

        public void JobWellDone()
        {
            Status = RequestStatusEnum.Finished;
            timer.Stop();
            // Integer division truncates, so 2,900 ms gives 2.
            RequestInSeconds = (int)(timer.ElapsedMilliseconds / 1000);
        }

        public string LogRequest()
        {
            // The fields are not padded, so March 5 at 09:07 becomes "3-5-9:7".
            var dateTimeString = string.Format("{0}-{1}-{2}:{3}", DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute);
            var numberOfReportsString = string.Format("{0}\\{1}", NumberOfTemplatesPrintedSuccessfully, NumberOfTemplatesNotPrinted);
            var requestString = RequestBM.GetRequestString();

            // Nine fields, for example ";42;3-5-9:7;10;0;7\3;0;2;". The first field is always
            // empty and the last is GetRequestString.
            return string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}", "", RequestBM.TDT.RequestId, dateTimeString, NumberOfTemplatesGoingToPrint, ProcessedTime, numberOfReportsString, PrintingInSeconds, RequestInSeconds, requestString);
        }
    }
}

/*
 * Holds a print request: its file list, a RequestTR carrying the numeric RequestId, and the list
 * of Results produced for it. A new instance starts with an empty file list, RequestId 0, and one
 * Result built by the parameterless constructor, whose fields are all null or false.
 */
using CylaLia.LabelPrintingProxy.Core;
using System.Collections.Generic;

namespace CylaLia.LabelPrintingProxy.API.Models
{
    public class RequestBM
    {
        private RequestTR tdt;
        public IList<Result> procRes { get; private set; }

        internal RequestTR TDT
        {
            get
            {
                return tdt;
            }

            set
            {
                tdt = value;
            }
        }

        public IList<string> Files
        {
            get
            {
                return files;
            }

            set
            {
                files = value;
            }
        }

        private IList<string> files = null;

        public RequestBM()
        {
            Files = new List<string>();
            TDT = new RequestTR();
            procRes = new List<Result>();
            procRes.Add(new Result());
        }

        /// <summary>
        /// Returns an empty string, which RequestPR.LogRequest writes as the last field of its log
        /// line.
        /// </summary>
        internal object GetRequestString()
        {
            return "";
        }
    }

    internal class RequestTR
    {
        private long requestId;

        public long RequestId
        {
            get
            {
                return requestId;
            }

            set
            {
                requestId = value;
            }
        }
    }
}

/*
 * Holds one report file's template code, printer code, file name and raw bytes as a settable
 * record that can be shallowly copied.
 */
using System;

namespace CylaLia.LabelPrintingProxy.Core.Database.DataStructure.TableRepresentation
{
    public class ReportFileTR: ICloneable 
    {
        private string _Info;
        private string _TemplateCode;
        private string _TemplateName;
        private string _PrinterCode;
        private string _PrinterName;
        private byte[] _Blobdata;
        private string _File;

        public ReportFileTR() { }

        public string TemplateCode { set { _TemplateCode = value; } get { return _TemplateCode; } }
        public byte[] Blobdata { set { _Blobdata = value; } get { return _Blobdata; } }
        public string PrinterCode { set { _PrinterCode = value; } get { return _PrinterCode; } }
        public string FileName { set { _File = value; } get { return _File; } }
        
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so both objects share one Blobdata array: changing
        /// its bytes through either affects both, but assigning a new array to one leaves the other
        /// unchanged.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}

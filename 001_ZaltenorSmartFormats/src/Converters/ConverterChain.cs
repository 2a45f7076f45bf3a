/*
 * Runs converters in sequence, each one taking the previous output, and forwards the temp folder
 * and the last converter's properties. Converters are added in order through AddConverter before
 * Convert is called. After a multi-step Convert every converter in the chain has been disposed.
 */
using System;
using System.Collections.Generic;

using Redemption;
using Zaltenor.SmartFormats.Converters.MSOffice;

namespace Zaltenor.SmartFormats.Converters
{
    internal sealed class ConverterChain : IConverter, IDisposable
    {
        /// <summary>
        /// The order of this list is the order of conversion.
        /// </summary>
        List<IConverter> converters = new List<IConverter>();
        internal ConverterChain()
        {
        }
        #region IConverter Members
        string _tempFolder;
        public string TempFolder
        {
            get
            {
                return _tempFolder;
            }
            set
            {
                // Only converters already added receive the folder; any added afterwards keep
                // their own.
                this._tempFolder = value;
                foreach (IConverter c in converters)
                    c.TempFolder = value;
            }
        }
        /// <summary>
        /// These Outlook and Redemption hooks are only stored; the chain passes none of them to its
        /// converters.
        /// </summary>
        public Microsoft.Office.Interop.Outlook._Application App	{
		    get;
		    set;
        }
        public RDOSession RdoSession { get; set; }
        public ExportToHTMLDelegate ExportToHTML { get; set; }
        public Func<string, RDOMail, List<AttachmentInfo>> SaveAttachments { get; set; }
        public string PdfFileName { get; set; }
        public Func<IConvData, string, List<AttachmentInfo>, RDOMail,  IConvData> IncludeAttachments { get; set; }
        
        public Zaltenor.Toys.PropertyStorage Properties
        {
            get
            {
                // Settings belong to the last converter, the one producing the final format. With
                // no converters, get returns a fresh empty storage and set is dropped.
                if (converters.Count > 0)
                    return converters[converters.Count - 1].Properties;
                return new Toys.PropertyStorage();
            }
            set
            {
                if (converters.Count > 0)
                    converters[converters.Count - 1].Properties = value;
            }
        }

        public IConvData Convert(IConvData data)
        {
            // A single converter is called directly and, unlike the loop, is not disposed here.
            if (converters.Count == 1)
                return converters[0].Convert(data);

            // begin marks the caller's input, which is never disposed; only intermediate results
            // owned by the chain are.
            bool begin = true;
            foreach (IConverter ic in converters)
            {
                try
                {
                    IConvData converted = ic.Convert(data);
                    if (converted != null)
                    {
                        // The breadcrumb is copied from each step's input, so the original one
                        // carries through every step.
                        converted.BrCumbElem = data.BrCumbElem;
                        if (!begin)
                        {
                            data.Dispose();
                            data = null;
                        }
                        begin = false;
                        data = converted;
                    }
                    else
                    {
                        // A null result ends the chain with null after the last intermediate has
                        // been freed.
                        if (!begin)
                        {
                            data.Dispose();
                            data = null;
                        }
                        begin = false;
                        return null;
                    }
                }
                finally
                {
                    // Each converter is disposed right after its step, even when it throws, and a
                    // full collection is then forced to release what it held.
                    if (ic != null)
                    {
                        ic.Dispose();
                        System.GC.Collect();
                    }
                }
            }
            return data;
        }
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            foreach (IConverter ic in converters)
                ic.Dispose();
        }
        #endregion
        internal void AddConverter(IConverter ic)
        {
            converters.Add(ic);
        }
    }
}

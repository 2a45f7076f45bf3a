using System;
using System.Collections.Generic;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    /// <summary>
    /// Finds which presentation formats the installed PowerPoint can convert to PDF or XPS, and
    /// registers one agent per pair. The version is read once through MSAppHelper; a failure leaves
    /// it at 0, so no formats are listed and no agents are registered.
    /// </summary>
    internal class HelperPowerPoint : MSAppHelper<PowerPointVersionChecker>
    {
        // Only presentation formats: txt, rtf and html are converted by the library itself.
        static internal string[] pp12_ext = new string[] { "ppt", "pptx", "pptm", "pps", "ppsx", "potx", "odp" };

        public static void Register(Factory fac)
        {
            try
            {
                // A version of 0 means PowerPoint is absent or its version could not be read, so
                // nothing is registered.
                if (Version > 0)
                {
                    string[] fromFormats = GetInFormats();
                    foreach (string from in fromFormats)
                    {
                        if (IsSupportPDF)
                        {
                            RegisterConverterImpl(fac, from, "pdf");
                        }
                        if (IsSupportXPS)
                        {
                            RegisterConverterImpl(fac, from, "xps");
                        }
                    }
                }
            }
            catch
            { }
        }

        static void RegisterConverterImpl(Factory fac, string from, string to)
        {
            if (from != to)
            {
                fac.RegisterAgent(
                    new SmartFormats.Agents.MSOfficeAgent(
                        from, to
                    )
                );
            }
        }

        /// <summary>
        /// Returns null when from is not an input format. Below version 12 the list is empty, so
        /// every call returns null.
        /// </summary>
        public static IConverter Create(string from, string to)
        {
            List<string> lst = new List<string>(GetInFormats());
            if (lst.Contains(from))
            {
                return new PowerPointConverter(from, to);
            }
            else
            {
                return null;
            }
        }

        public static float Version
        {
            get
            {
                return AppVersion;
            }
        }

        /// <summary>
        /// Only version 12 and later get input formats; older versions get an empty array.
        /// </summary>
        internal static string[] GetInFormats()
        {
            if (Version >= 12.0)
            {//office 2007
                return pp12_ext;
            }
            else
            {
                return new string[] { };
            }
        }
    }

    /// <summary>
    /// Starts PowerPoint to read its version; GetVersion quits it again even when the query throws.
    /// </summary>
    internal class PowerPointVersionChecker : MSAppVersionChecker
    {
        private Microsoft.Office.Interop.PowerPoint.Application app;

        protected override string GetVersionInternal()
        {
            app = new Microsoft.Office.Interop.PowerPoint.ApplicationClass();
            return app.Version;
        }

        protected override void ReleaseAppInstance()
        {
            if (app != null)
            {
                app.Quit();
                app = null;
            }
        }
    }
}

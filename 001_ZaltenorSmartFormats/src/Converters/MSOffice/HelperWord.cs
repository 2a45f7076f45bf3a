using System;
using System.Collections.Generic;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    /// <summary>
    /// Finds which document formats the installed Word can convert to PDF or XPS, and registers
    /// one agent per pair. The version is read once through MSAppHelper; a failure leaves it at 0,
    /// so no formats are listed and no agents are registered.
    /// </summary>
    internal class HelperWord : MSAppHelper<WordVersionChecker>
    {
        // txt, rtf and html are left out: the library converts them itself.
        static internal string[] wd12_ext = new string[] { "doc", "docx", "docm", "dotx", "dot", "odt" };

        public static void Register(Factory fac)
        {
            try
            {
                // A version of 0 means Word is absent or its version could not be read, so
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
                return new WordConverter(from, to);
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
                return wd12_ext;
            }
            else
            {
                return new string[] { };
            }
        }
    }

    /// <summary>
    /// Starts Word to read its version; GetVersion quits it again even when the query throws.
    /// </summary>
    internal class WordVersionChecker : MSAppVersionChecker
    {
        private Microsoft.Office.Interop.Word.Application app;

        protected override string GetVersionInternal()
        {
            app = new Microsoft.Office.Interop.Word.ApplicationClass();
            return app.Version;
        }

        protected override void ReleaseAppInstance()
        {
            if (app != null)
            {
                app.Quit(false);
                app = null;
            }
        }
    }
}

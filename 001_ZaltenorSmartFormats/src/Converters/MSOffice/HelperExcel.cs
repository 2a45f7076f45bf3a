/*
 * Finds out once, in the static constructor, which Excel version is installed by starting Excel
 * and reading its version string. Version 12 or later enables the xl12_ext input formats. Register
 * adds an Office agent for each of them to PDF and XPS, and Create returns an ExcelConverter for a
 * supported input. Any failure during detection leaves the version at 0. Then there are no input
 * formats, nothing is registered and Create returns null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    internal class HelperExcel
    {
        /// <summary>
        /// 0 means Excel was not found or its version could not be read.
        /// </summary>
        static private float msexcel_version = 0;

        static internal string[] xl12_ext = new string[] { "xls", "xlsx", "xlsb", "xltx", "xlt", "ods" };

        static HelperExcel()
        {
            // Exceptions from detection are swallowed, leaving the version at 0.
            try
            {
                VersionChecker vc = new VersionChecker();
                msexcel_version = vc.GetVersion();
                vc = null;
            }
            catch { }
        }

        /// <summary>
        /// An exception from any registration ends the loop silently, and agents registered before
        /// it stay registered.
        /// </summary>
        public static void Register(Factory fac)
        {
            try
            {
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
            // No entry in xl12_ext equals "pdf" or "xps", so each call with the present list
            // registers an agent.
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
        /// Only the source format is checked, and the match is case-sensitive, so "XLS" gives null.
        /// The target is passed on unchecked, and the converter exports anything but "xps" as PDF.
        /// </summary>
        public static IConverter Create(string from, string to)
        {
            List<string> lst = new List<string>(GetInFormats());
            if (lst.Contains(from))
            {
                return new ExcelConverter(from, to);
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
                return msexcel_version;
            }
        }

        #region private

        internal static string[] GetInFormats()
        {
            if (Version >= 12.0)
            {//office 2007
                return xl12_ext;
            }
            else
            {
                return new string[] { };
            }
        }

        private static bool IsSupportPDF
        {
            get
            {
                return Version >= 12;
            }
        }

        private static bool IsSupportXPS
        {
            get
            {
                return Version >= 12;
            }
        }

        class VersionChecker
        {
            public float GetVersion()
            {
                float ver = 0;
                Microsoft.Office.Interop.Excel.Application app = null;
                // The thread culture is switched to en-US while Excel is started and read. The
                // finally block restores it, even on failure.
                CultureInfo save_culture = Thread.CurrentThread.CurrentCulture;
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    app = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    string str_ver = app.Version;
                    // A fixed "." separator makes the parse independent of culture, so "12.0"
                    // reads as 12.0. A string that does not parse gives 0.
                    System.Globalization.NumberFormatInfo num_fmt = new System.Globalization.NumberFormatInfo();
                    num_fmt.NumberDecimalSeparator = ".";
                    if (!float.TryParse(str_ver,
                        System.Globalization.NumberStyles.Float, num_fmt, out ver))
                    {
                        ver = 0;
                    }

                }
                catch (Exception) { }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = save_culture;
                    if (app != null)
                    {
                        // The probe instance is quit so that detection does not leave Excel
                        // running.
                        app.Quit();
                        app = null;
                    }
                }
                return ver;
            }
        }
        #endregion
    }
}

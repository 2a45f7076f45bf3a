/*
 * Reads and sets default file-extension handlers through the Windows application association
 * registration COM interface. That interface object is created lazily once and shared by all
 * instances, and every caller checks it for null first. GetProgIDbyExtension asks for the
 * effective default and cuts off the last dot-separated segment. IsAssociated compares against
 * that trimmed value. SetAssociation passes only the text after the last dot to SetAppAsDefault.
 */
using System;

namespace Zaltenor.Toys.FileAssociation
{
    public class VistaFileAssociation : IFileAssociation
    {
        //http://msdn.microsoft.com/en-us/library/bb761879.aspx
        //http://msdn.microsoft.com/en-us/library/ms648764.aspx
        //http://msdn.microsoft.com/en-us/library/ms819087.aspx
        //http://msdn.microsoft.com/en-us/library/ms761489.aspx

        static IApplicationAssociationRegistration _iappl;
        /// <summary>
        /// Set before the creation attempt, so a failed creation is never retried and _iappl stays
        /// null for the rest of the process.
        /// </summary>
        static bool _ischeked;

        internal static IApplicationAssociationRegistration _AppAssociation
        {
            get
            {
                if (!_ischeked)
                {
                    _ischeked = true;
                    try
                    {
                        _iappl = (IApplicationAssociationRegistration)new ApplicationAssociationRegistration();
                    }
                    catch 
                    {}
                }
                return _iappl;
            }
        }

        public string GetProgIdByExtension(string extension)
        {
            return GetProgIDbyExtension(extension);
        }

        private static string _GetAssociatedProgId(string progid)
        {
            //vista return progid for deffault with name started kind of FG.UR756Y.***Assoc***
            //xp return progid as it asoociasted
            int period = progid.LastIndexOf('.');
            // period > 0 skips ids with no dot (-1) and ids whose only dot is the first character
            // (0). For example, "App.Doc.1" becomes "App.Doc".
            if (0 < period && !string.IsNullOrEmpty(progid))
            {
                return progid.Substring(0, period);
            }
            return progid;
        }

        /// <summary>
        /// Return progid associated with profided extension
        /// </summary>
        /// <param name="extension">may be as .xml or xml</param>
        /// <returns>Progid for extension or string.Empty</returns>
        public static string GetProgIDbyExtension(string extension)
        {
            string progid = string.Empty;
            if (null != _AppAssociation)
            {
                try
                {
                    // Any exception from the query or the trimming is swallowed here.
                    _AppAssociation.QueryCurrentDefault(extension, ASSOCIATIONTYPE.AT_FILEEXTENSION, ASSOCIATIONLEVEL.AL_EFFECTIVE, out progid);
                    progid = _GetAssociatedProgId(progid);
                }
                catch 
                {}
            }
            return progid;
        }
        /// <summary>
        /// Passes the progid through untrimmed and without a try block, so COM errors reach the
        /// caller.
        /// </summary>
        public static void SetAppAsDefaultAll(string progid)
        {
            if (null != _AppAssociation)
            {
                _AppAssociation.SetAppAsDefaultAll(progid);
            }
        }

        //Converts the yyy like progID.yyy.xxx  to yyy
        private string _ConvertProgIdToRegistredApp(string progid)
        {
            int period = progid.LastIndexOf('.');
            // Returns the part after the last dot, for example "App.Doc.1" becomes "1". With a
            // trailing dot ("App.") period + 1 equals Length, so the input is returned unchanged.
            if (-1 != period && !string.IsNullOrEmpty(progid) && period + 1 < progid.Length)
            {
                return progid.Substring(period + 1); ;
            }
            return progid;
        }

        public bool IsAssociated(string progid, string extension)
        {
            // The value compared is the trimmed form, so a default of "App.Doc.1" matches only
            // progid "App.Doc".
            return progid == GetProgIDbyExtension(extension);
        }

        public void SetAssociation(string progid, string extension)
        {
            if (null != _AppAssociation)
            {
                string appRegistryName = string.Empty;
                try
                {
                    appRegistryName = _ConvertProgIdToRegistredApp(progid);
                    _AppAssociation.SetAppAsDefault(appRegistryName, extension, ASSOCIATIONTYPE.AT_FILEEXTENSION);
                }
                catch(Exception ex)
                {
                    // Failures are logged as warnings and not rethrown, so callers get no sign
                    // that the call failed.
                    Tracer.TraceException(ex, false, ErrorLevel.Warning);
                }
            }
        }
    }
}

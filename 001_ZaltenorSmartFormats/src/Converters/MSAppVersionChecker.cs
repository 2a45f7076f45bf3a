/*
 * Base class for reading an application's version: a subclass overrides GetVersionInternal to
 * supply a version string and ReleaseAppInstance to free what it opened, and GetVersion parses
 * that string as a float, returning 0 when it is empty or unparsable. Setlog must be called first,
 * since GetVersion logs on entry.
 */
using System;
using System.Diagnostics;
using log4net;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// класс для для получения версии MS приложения
    /// </summary>
    public class MSAppVersionChecker
    {
        #region internal data

        //лог
        private ILog log;
        #endregion

        #region Properties
        internal ILog Getlog()
        {
            return log;
        }

        internal void Setlog(ILog value)
        {
            log = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Type.Missing is what COM interop treats as an omitted optional argument, available to
        /// subclasses.
        /// </summary>
        protected object missing = System.Type.Missing;
        protected virtual string GetVersionInternal()
        {
            // With no override, the empty string fails to parse and GetVersion returns 0.
            return string.Empty;
        }

        protected virtual void ReleaseAppInstance()
        {
        }

        /// <summary>
        /// Получает версию
        /// </summary>
        /// <returns></returns>
        public float GetVersion()
        {
            log.Debug("Entered MSDCheckVersion.GetVersion()");

            float version = 0;

            // текущая локал пользователя
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;

            try
            {
                //версия приложения не локаланичана и имет вид Х.Х, становим ее
                string versionString = GetVersionInternal();

                //приводим все к одной локали
                System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                // A fixed '.' separator makes "12.0" parse as 12 even when the user's culture uses
                // a comma.
                nfi.NumberDecimalSeparator = ".";

                //парсим
                if (!float.TryParse(versionString, System.Globalization.NumberStyles.Float, nfi, out version))
                {
                    version = 0;
                }
            }
            catch (Exception e)
            {
                log.Error("Method GetVersion failed.", e);
            }
            finally
            {
                // Runs after a failure too, so the application is released and any culture change
                // made while it ran does not reach the caller.
                ReleaseAppInstance();

                //восстанавливаем курлторур
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }

            return version;
        }

        #endregion
    }
}

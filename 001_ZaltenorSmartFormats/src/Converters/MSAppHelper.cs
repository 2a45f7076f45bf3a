using System;
using log4net;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// класс для проверки версии MS приложения
    /// </summary>
    public class MSAppHelper<T> where T : MSAppVersionChecker, new()
    {
        #region Internal data
        //лог
        protected static ILog log;

        //версия приложения
        private static float appVersion;
        #endregion

        #region Initializing
        /// <summary>
        /// Runs once per closed generic type, so each checker T is created and queried only once
        /// per process. If the check throws, the error is logged and appVersion stays 0, which
        /// turns PDF and XPS support off.
        /// </summary>
        static MSAppHelper()
        {
            log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            try
            {
                //создаем объект проверки приложения
                T verChecker = new T();
                verChecker.Setlog(log);

                //получаем версию
                appVersion = verChecker.GetVersion();
            }
            catch (Exception e)
            {
                log.Error("Method MSAppHelper failed.", e);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// версия приложения
        /// </summary>
        internal static float AppVersion
        {
            get
            {
                return appVersion;
            }
        }

        /// <summary>
        /// возможна ли поддержка работы с PDF
        /// В 2007 вордах добавили возможность сохранять в pdf... из других приложений работать с этим макросом нельзя
        /// </summary>
        protected static bool IsSupportPDF
        {
            get
            {
                // Major version 12 and above; a failed or unparsed version reads as 0 and so
                // reports no support.
                return appVersion >= 12;
            }
        }

        /// <summary>
        /// возможна ли поддержка работы с xps
        /// (по идее если работает пдф то и это будет работать, если пдф не днл на компе, тогда нет)
        /// </summary>
        protected static bool IsSupportXPS
        {
            get
            {
                // Same threshold as PDF, so the two flags always agree.
                return appVersion >= 12;
            }
        }
        #endregion


    }
}

/*
 * Tells whether this is the only running copy of the application by creating a mutex named after
 * the ApplicationName property, then stores "Yes" or "No" under IsOnlyInstance. The first call
 * builds one static helper that owns the mutex. Later calls reuse the cached result without
 * checking again.
 */
using System;
using System.Threading;
using System.Security;
using Obrotro.Velbelia.Common;
using System.IO;


namespace Obrotro.Install.Utility
{
    public class SingleInstanceHelper
    {
        #region Private Members
        private const string AppNameProperty = "ApplicationName";
        private const string ResultProperty = "IsOnlyInstance";
        private const string trueValue = "Yes";
        private const string falseValue = "No";

        /// <summary>
        /// The static reference keeps the mutex alive for the process, because the finalizer that
        /// closes it cannot run while the helper is reachable.
        /// </summary>
        private static SingleInstanceHelper helper;
        private Mutex _appMutex;
        #endregion



        #region Public Methods
        public static void CheckForSingleInstance(IVelbeliaEngine engine)
        {
            bool singleInstance;

            if (helper == null)
            {
                string appName;
                // With no usable name, nothing is written, and the next call tries again because
                // helper is still null.
                if (!engine.PropertyStore.TryGetValue(AppNameProperty, out appName) || String.IsNullOrEmpty(appName))
                    return;

                helper = new SingleInstanceHelper(appName);
            }

            singleInstance = helper.IsOnlyInstance;
            engine.PropertyStore[ResultProperty] = singleInstance ? trueValue : falseValue;
        }
        #endregion



        #region Constructors
        private SingleInstanceHelper(string globalName)
        {
            bool firstInstance = false;

            try
            {
                // Asks for initial ownership. firstInstance comes back true only when this call
                // created the mutex.
                _appMutex = new Mutex(true, globalName, out firstInstance);
                if (!firstInstance)
                {
                    LogFailure("Another instance is already running.");
                }
            }
            catch (UnauthorizedAccessException unatherizedException)
            {
                LogFailure(unatherizedException.Message);
            }
            catch (IOException ioException)
            {
                LogFailure(ioException.Message);
            }
            catch (ApplicationException appException)
            {
                LogFailure(appException.Message);
            }
           
            // Any caught exception leaves firstInstance false, so a failure to create the mutex is
            // reported as not being the only instance.
            IsOnlyInstance = firstInstance;
        }
        #endregion



        #region Private Methods
        private void LogFailure(string message)
        {
            VelbeliaLog engineLog = VelbeliaLog.Instance;

            engineLog.Write(LogCategory.Warning, "Failed to grab mutex. {0} Application will soon exit.", message);
            
        }
        #endregion



        #region Destructors
        ~SingleInstanceHelper()
        {
            if(_appMutex != null)
            {
                _appMutex.Close();
            }
        }
        #endregion



        #region Public Properties
        public bool IsOnlyInstance { get; set; }
        #endregion
    }
}

/*
 * IAsyncResult for the update-configuration call, completed by hand. The code that runs the update
 * stores UpdateStatusResult or UpdateException and then calls OnCompleted, which signals the wait
 * handle and invokes the callback. IsCompleted polls the event without blocking,
 * CompletedSynchronously is always false, and Success means only that no exception was stored.
 */
using System;
using System.Threading;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus
{
    public class GetUpdateConfigurationAsyncResult : IAsyncResult, IDisposable
    {
        private System.AsyncCallback asyncCallback;
        private object state;
        private ManualResetEvent manualResetEvent;

        public GetUpdateConfigurationAsyncResult(AsyncCallback callback, object state)
        {
            asyncCallback = callback;
            this.state = state;
            manualResetEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// The event is set before the callback runs, so a callback that waits on AsyncWaitHandle
        /// or calls End returns at once instead of blocking. This must run before Dispose, which
        /// nulls the event.
        /// </summary>
        public virtual void OnCompleted()
        {
            manualResetEvent.Set();
            if (asyncCallback != null)
            {
                asyncCallback(this);
            }
        }

        public bool Success
        {
            get { return UpdateException == null; }
        }

        public UpdateStatus UpdateStatusResult { get; set; }
        public string ServerEndPoint { get; set; }

        public Exception UpdateException { get; set; }


        #region IAsyncResult Members

        public object AsyncState
        {
            get { return state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return manualResetEvent; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        /// <summary>
        /// A timeout of 0 makes WaitOne return the event's current state immediately, without
        /// waiting.
        /// </summary>
        public bool IsCompleted
        {
            get { return manualResetEvent.WaitOne(0, false); }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// After Dispose, AsyncWaitHandle returns null and the callback and state are gone. Dispose
        /// only once nothing is still waiting on, polling or completing this result.
        /// </summary>
        public void Dispose()
        {
            if (manualResetEvent != null)
            {
                manualResetEvent.Close();
                manualResetEvent = null;
            }
            state = null;
            asyncCallback = null;
        }

        #endregion
    }
}

/*
 * A key/value list view model that adds progress percent, completion and error flags. Each of
 * these raises a change notification for bindings.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    public class PropagationProgressViewModel : KeyValueListViewModel
    {
        public int ProgressPercent
        {
            get
            {
                return progressPercent;
            }
            set
            {
                // Notifications fire only on a real change, so setting the same percent again
                // raises nothing and does not trigger listeners that copy the value.
                if (progressPercent != value)
                {
                    progressPercent = value;
                    InvokePropertyChanged("ProgressPercent");
                }
            }
        }

        public bool IsCompleted
        {
            get
            {
                return isCompleted;
            }
            set
            {
                if (isCompleted != value)
                {
                    isCompleted = value;
                    InvokePropertyChanged("IsCompleted");
                }
            }
        }

        public bool IsErrored
        {
            get
            {
                return isErrored;
            }
            set
            {
                if (isErrored != value)
                {
                    isErrored = value;
                    InvokePropertyChanged("IsErrored");
                }
            }
        }

        private int progressPercent;
        private bool isCompleted;
        private bool isErrored;
    }
}

// Stand-in for the Windows PowerShell hosting API: one progress report of a running command.
namespace System.Management.Automation
{
    public class ProgressRecord
    {
        public ProgressRecord(int activityId, string activity, string statusDescription)
        {
            ActivityId = activityId;
            Activity = activity;
            StatusDescription = statusDescription;
        }

        public int ActivityId { get; private set; }

        public string Activity { get; set; }

        public string StatusDescription { get; set; }

        public int PercentComplete { get; set; }
    }
}

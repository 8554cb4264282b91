/*
 * Outcome of a machine power-off. Instances come only from the static factories, so only failed
 * results carry an error id.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class MachinePowerOffResult
    {
        private readonly ResultType resultType;
        private readonly string errorId;

        /// <summary>
        /// Success, Unavailable and Failed are 0, 1 and 2; the aliases reuse 1 and 2, and Pending
        /// follows Failure, so it takes 3 and stays distinct.
        /// </summary>
        public enum ResultType
        {
            Success,
            Unavailable,
            Failed,

            // The names other versions of the callers use for the same members.
            NotSupported = Unavailable,
            Failure = Failed,

            // A result only the PNA desktop control names; the blocking power-off never reports it.
            Pending
        }

        public static MachinePowerOffResult CreateSuccessful()
        {
            return new MachinePowerOffResult(ResultType.Success, null);
        }

        public static MachinePowerOffResult CreateUnavailable()
        {
            return new MachinePowerOffResult(ResultType.Unavailable, null);
        }

        /// <summary>
        /// A null argument is also replaced with "unspecified", so a failed result never has a null
        /// ErrorId.
        /// </summary>
        public static MachinePowerOffResult CreateFailed(string errorId = null)
        {
            return new MachinePowerOffResult(ResultType.Failed, errorId ?? "unspecified");
        }

        private MachinePowerOffResult(ResultType resultType, string errorId)
        {
            this.resultType = resultType;
            this.errorId = errorId;
        }

        public ResultType PowerOffResultType
        {
            get { return resultType; }
        }

        public string ErrorId
        {
            get { return errorId; }
        }
    }
}

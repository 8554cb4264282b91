/*
 * Describes a desktop assignment outcome as one of three kinds. Instances come only from the
 * static factories, so each kind carries just its own data: an error id when failed, a NetBIOS
 * name on success, neither when unavailable.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class DesktopAssignmentResult
    {
        private readonly DesktopAssignmentResultType resultType;
        private readonly string errorId;
        private readonly string netbiosName;

        public static DesktopAssignmentResult CreateUnavailable()
        {
            return new DesktopAssignmentResult(DesktopAssignmentResultType.Unavailable, null, null);
        }

        /// <summary>
        /// When the argument is omitted, ErrorId is the literal "unspecified"; passing null
        /// explicitly still gives a null ErrorId.
        /// </summary>
        public static DesktopAssignmentResult CreateFailed(string errorId = "unspecified")
        {
            return new DesktopAssignmentResult(DesktopAssignmentResultType.Failed, errorId, null);
        }

        public static DesktopAssignmentResult CreateSuccessful(string netbiosName)
        {
            return new DesktopAssignmentResult(DesktopAssignmentResultType.Success, null, netbiosName);
        }

        /// <summary>
        /// Private, so callers cannot pair a result type with the wrong fields.
        /// </summary>
        private DesktopAssignmentResult(DesktopAssignmentResultType resultType, string errorId, string netbiosName)
        {
            this.resultType = resultType;
            this.errorId = errorId;
            this.netbiosName = netbiosName;
        }

        public DesktopAssignmentResultType DesktopAssignmentResultType
        {
            get { return resultType; }
        }

        public string ErrorId
        {
            get { return errorId; }
        }

        public string NetBiosName
        {
            get { return netbiosName; }
        }
    }
}

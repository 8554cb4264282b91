using System;

namespace Obrotro.DeliveryServices.Workflow.Installer
{
    /// <summary>
    /// This class holds any constants required by this feature.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The class type id of the feature instance.
        /// </summary>
        public static readonly Guid FeatureClassId = new Guid("71AE07A3-5EC3-4ee4-9D12-1610266A9F41");

        /// <summary>
        /// The PoSh command noun used.
        /// </summary>
        public const string FeatureNoun = "DSWorkflowIntegration";
		
	/// <summary>
	/// The security group name used during installation.
	/// </summary>
	public const string SecurityGroupName = "ObrotroSubscriptionServerUsers";
	
    }
}

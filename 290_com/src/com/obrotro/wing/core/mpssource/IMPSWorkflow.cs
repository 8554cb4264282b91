using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.types;
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Represents MPS workflow Interface
    /// </summary>
    public interface IMPSWorkflow
    {
        /// <summary>
        /// Gets the WorkflowSupported property. 
        /// </summary>
        /// <returns>Returns true if workflow is supported.</returns>
        bool GetWorkflowSupported();

        /// <summary>
        /// Gets all the Subscription States associated with a user
        /// </summary>
        /// <param name="accessToken">AccessToken containing user information,as returned by token service.</param>
        /// <returns>A list of subscription states associated with the user.</returns>
        List<SubscriptionState> GetSubscriptionStates(AccessToken accessToken);

    }
}

/*
 * Declares the subscription workflow behaviour a resource can carry: running a subscription action
 * with an optional user answer, reading one or all subscription states for a Context, and a
 * support flag.
 */
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.mpssource
{
    public interface IMPSResourceWorkflow : Behavior
    {
        SubscriptionEventResponse PerformSubscriptionAction(Context env, SubscriptionAction action, string userWorkflowAnswer = null);

        SubscriptionState GetSubscriptionState(Context env);

        List<SubscriptionState> GetSubscriptionStates(Context env);

        bool IsWorkflowSupported();        
    }
}

/*
 * Checks that the workflow adaptor built from its configuration section keeps the configured
 * priority. After a subscription is executed, the adaptor must give the client the workflow
 * question URL as a redirect and remove the reason property from the subscription.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Workflow.Abstractions;
using Obrotro.DeliveryServices.Workflow.NFuse;
using Obrotro.DeliveryServices.Workflow.NFuse.Configuration;
using Xunit;

namespace StoreWing.Tests
{
    public class WorkflowTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file; the test overwrites it with the configuration and
        /// Dispose deletes it.
        /// </summary>
        private readonly string config = Path.GetTempFileName();

        public void Dispose()
        {
            // Resetting the override stops the file-based configuration from carrying over into
            // other tests.
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(config);
        }

        [Fact]
        public void NFuseAdaptorFromItsSectionRewritesTheSubscriptionWithTheWorkflowAnswer()
        {
            // Declares only the nfuseWorkflowAdaptors section and adds a single adaptor with
            // priority 5.
            File.WriteAllText(config, @"<configuration><configSections><sectionGroup name='obrotro.deliveryservices'><sectionGroup name='workflow'>
                <section name='nfuseWorkflowAdaptors' type='Obrotro.DeliveryServices.Workflow.NFuse.Configuration.NFuseWorkflowSection, Obrotro.DeliveryServices.Workflow.NFuse.Configuration' />
                </sectionGroup></sectionGroup></configSections>
                <obrotro.deliveryservices><workflow><nfuseWorkflowAdaptors><add name='NFuse' priority='5' /></nfuseWorkflowAdaptors></workflow></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(config);

            // Single fails the test unless exactly one adaptor is created from the section.
            var adaptor = (NFuseWorkflowAdaptor)new NFuseWorkflowConfigurationParser().CreateAdaptors().Single();
            Assert.Equal(5, adaptor.Priority);

            // The reason is stored as a one-element list under the adaptor's reason key.
            var subscription = new SubscriptionData("id", "pending", new ImmutableStringProperties()
                .Set(NFuseWorkflowAdaptor.SubscriptionReason, new List<string> { "for the report" }));
            var context = new WorkflowContext { Subscription = subscription, WorkflowQuestionUrl = "https://workflow.example/question", WorkflowSubscriptionId = "wf-1" };

            var result = adaptor.SubscribeExecuted(context, new SubscriptionResult(subscription, new ImmutableStringProperties()));

            // The redirect comes from the context's WorkflowQuestionUrl, not from the subscription
            // itself.
            Assert.Equal("https://workflow.example/question", result.ClientProperties[NFuseWorkflowAdaptor.SubscriptionRedirectUrl].Single());
            Assert.DoesNotContain(NFuseWorkflowAdaptor.SubscriptionReason, result.Subscription.Properties.Keys);
        }
    }
}

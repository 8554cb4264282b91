/*
 * Turns a configuration section into a collection of workflow adaptors. The section path starts as
 * a fixed default and can be replaced through SectionName before CreateAdaptors is called, while
 * CreateAdaptorsFromSection takes an explicit path instead. The section is looked up and must be
 * an NFuseWorkflowSection with an adaptor list. Each element then becomes one NFuseWorkflowAdaptor
 * through an NFuseWorkflowAdaptorConfiguration, in element order, and the adaptors are wrapped in
 * a WorkflowAdaptorCollection.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.DazzleResources.Workflow;
    using Obrotro.DeliveryServices.Workflow.NFuse.Properties;

    public class NFuseWorkflowConfigurationParser
    {
        public const string DefaultSectionName = "obrotro.deliveryservices/workflow/nfuseWorkflowAdaptors";

        private string sectionName;

        public NFuseWorkflowConfigurationParser()
        {
            this.sectionName = DefaultSectionName;
        }

        public string SectionName
        {
            get
            {
                return this.sectionName;
            }

            set
            {
                // Null or empty is rejected so that CreateAdaptors never looks up a blank path.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.sectionName = value;
            }
        }

        public IWorkflowAdaptorCollection CreateAdaptors()
        {
            return this.CreateAdaptorsFromSection(this.SectionName);
        }

        public IWorkflowAdaptorCollection CreateAdaptorsFromSection(string sectionPath)
        {
            Trace.WriteLine(string.Format("NFuseWorkflowConfigurationParser: creating adaptors from '{0}'", sectionPath));
            var section = GetConfigurationSection(sectionPath);
            // A section that exists but has no adaptor list fails with the same message as a
            // missing section.
            if (null == section.Adaptors)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.InvalidSection, sectionPath));
            }

            Trace.WriteLine(string.Format("NFuseWorkflowConfigurationParser: section had {0} definitions", section.Adaptors.Count));
            var adaptors = new List<IWorkflowAdaptor>();
            foreach (NFuseWorkflowAdaptorElement element in section.Adaptors)
            {
                Trace.WriteLine(string.Format("NFuseWorkflowConfigurationParser: adding adaptor '{0}'", element.Name));
                var config = new NFuseWorkflowAdaptorConfiguration(element);
                adaptors.Add(new NFuseWorkflowAdaptor(config));
            }

            var collection = new WorkflowAdaptorCollection(adaptors);
            Trace.WriteLine(string.Format("NFuseWorkflowConfigurationParser: resulting collection has {0} adaptors", collection.Count));
            return collection;
        }

        private static NFuseWorkflowSection GetConfigurationSection(string sectionPath)
        {
            // The as-cast turns both an absent section and a section of another type into null, so
            // both cases raise ConfigurationErrorsException with the path in the message.
            NFuseWorkflowSection section = ConfigurationUtil.GetSection(sectionPath) as NFuseWorkflowSection;
            if (null == section)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.InvalidSection, sectionPath));
            }

            return section;
        }
    }
}

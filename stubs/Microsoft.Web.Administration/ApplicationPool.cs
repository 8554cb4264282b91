// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An application pool. Start and Stop take effect at once, as in IIS, without CommitChanges.
    /// </summary>
    public class ApplicationPool : ConfigurationElement
    {
        private readonly ServerManager serverManager;

        internal ApplicationPool(XElement element, ServerManager serverManager)
            : base(element)
        {
            this.serverManager = serverManager;
        }

        public string Name
        {
            get { return Get("name", null); }
        }

        public bool AutoStart
        {
            get { return bool.Parse(Get("autoStart", "true")); }
            set { SetAttributeValue("autoStart", value); }
        }

        public string ManagedRuntimeVersion
        {
            get { return Get("managedRuntimeVersion", "v4.0"); }
            set { SetAttributeValue("managedRuntimeVersion", value); }
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return (ManagedPipelineMode)Enum.Parse(typeof(ManagedPipelineMode), Get("managedPipelineMode", "Integrated")); }
            set { SetAttributeValue("managedPipelineMode", value); }
        }

        public ApplicationPoolCpu Cpu
        {
            get { return new ApplicationPoolCpu(Element); }
        }

        public ApplicationPoolProcessModel ProcessModel
        {
            get { return new ApplicationPoolProcessModel(Element); }
        }

        public ObjectState State
        {
            get { return (ObjectState)Enum.Parse(typeof(ObjectState), Get("state", "Started")); }
        }

        public IList<WorkerProcess> WorkerProcesses
        {
            // Always empty in this stub; in IIS this lists the pool's running worker processes.
            get { return new List<WorkerProcess>(); }
        }

        public ObjectState Start()
        {
            return SetState(ObjectState.Started);
        }

        public ObjectState Stop()
        {
            return SetState(ObjectState.Stopped);
        }

        private ObjectState SetState(ObjectState state)
        {
            // Here Start and Stop only record the state in the file and element; IIS itself starts
            // or stops the pool.
            serverManager.SaveState(Name, state);
            SetAttributeValue("state", state);
            return state;
        }
    }
}

using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.InstallController.Interfaces;

namespace Obrotro.DeliveryServices.InstallController.Framework
{
    /// <summary>
    /// The framework repository (Framework.xml) of a version backup, read by the file-based framework
    /// controller from the folder named by the "DirectoryPath" setting.
    /// </summary>
    public class FrameworkVersionController : FrameworkController, IFrameworkVersionController
    {
        public FrameworkVersionController(IDictionary<string, object> registryData)
            : base(registryData)
        {
        }
    }
}

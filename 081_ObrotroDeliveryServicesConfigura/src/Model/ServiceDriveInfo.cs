/*
 * A PowerShell drive that copies an existing drive's info and builds a FeatureConfiguration from
 * the configuration it is given. It then resolves item paths through that FeatureConfiguration.
 * Root is exposed through an explicit interface implementation that returns the base drive's root.
 */
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public class ServiceDriveInfo : PSDriveInfo, IDriveWrapper
    {
        private readonly FeatureConfiguration featureConfig;
        public ServiceDriveInfo(PSDriveInfo driveInfo, IConfiguration configuration) : base(driveInfo)
        {
            featureConfig = new FeatureConfiguration(configuration);
        }

        public IItemWrapper GetObject(string path)
        {
            return featureConfig.GetObject(path);
        }

        string IDriveWrapper.Root
        {
            get { return base.Root; }
        }
    }
}

/*
 * Registers a PowerShell snap-in for the installer, and RunInstaller(true) lets installer tooling
 * register it. The name is fixed. Vendor and description come from localized resources, and each
 * *Resource property gives the "BaseName,ResourceName" form used to look that text up.
 */
using Obrotro.DeliveryServices.DazzleResources.Installer.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using System.ComponentModel;
using System.Management.Automation;
namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
	[RunInstaller(true)]
	public class DazzleResourcesSnapIn : PSSnapIn
	{
		public override string Name => "Obrotro.DeliveryServices.DazzleResources.Install";

		public override string Vendor => FrameworkStepsResources.VendorResource;

		public override string VendorResource => "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";

		public override string Description => Resources.DescriptionResource;

		public override string DescriptionResource => "Obrotro.DeliveryServices.DazzleResources.Installer.Properties.Resources,DescriptionResource";
	}
}

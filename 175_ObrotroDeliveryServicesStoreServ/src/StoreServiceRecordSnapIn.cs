/*
 * Registers these installer cmdlets as a PowerShell snap-in under a fixed name. Vendor and
 * Description return localized text from resource classes. VendorResource and DescriptionResource
 * give PowerShell the same text as "BaseName,ResourceName" strings so it can look the text up
 * itself.
 */
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties; using Obrotro.DeliveryServices.Framework.Diagnostics; using Obrotro.DeliveryServices.Framework.Properties; using System; using System.ComponentModel; using System.Management.Automation; using System.Management.Automation.Runspaces; using System.Reflection; 
namespace Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer
{
	/// <summary>
	/// RunInstaller(true) lets installer tools such as InstallUtil find this class and register the
	/// snap-in.
	/// </summary>
	[RunInstaller(true)]
	public class StoreServiceRecordSnapIn : PSSnapIn
	{
		public override string Name
		{
			get
			{
				return "Obrotro.DeliveryServices.StoreServiceRecordFeature.Install";
			}
		}

		public override string Vendor
		{
			get
			{
				return FrameworkStepsResources.VendorResource;
			}
		}

		public override string VendorResource
		{
			get
			{
				return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
			}
		}

		public override string Description
		{
			get
			{
				return Resources.DescriptionResource;
			}
		}

		public override string DescriptionResource
		{
			get
			{
				return "Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer.Properties.Resources,DescriptionResource";
			}
		}
	}
}
